/*
 * Tests the round trip between Revit models and the .tgl/XML exchange format. JalveFenModel builds
 * a fixed sample model in one transaction. Export runs that model and then the export command,
 * writing model.tgl into the run directory. ReadTgl turns the file back into an XmlDocument
 * through the plugin's own Utility methods. Export tests compare the floor table and the per-level
 * entity collections against the model's millimetre values. Import tests load either an exported
 * .tgl or hand-written XML (MepXml, or content wrapped by XmlFile) into a fresh project and check
 * elements, levels, positions, type names and connector links.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using JalveFen;
using Xunit;

namespace Tg.Tests
{
    /// <summary>
    /// 导出用的模型 (也可在宿主里运行: run out/tests/Tg.Tests.dll Tg.Tests.JalveFenModel): 标高 1 上 6000x4000 的四面墙 (高 3000, 上墙宽 240, 余者 200),
    /// 下墙 x=1500 一樘门, 上墙 x=3000 一樘窗 (窗台 900), 中间一个房间; 标高 2 上 (1000,1000) 一根柱, 高 2500 处
    /// y=6000/7000/8000 各一根 x 0~5000 的风管 (500x300), 水管 (DN100), 桥架 (200x100); 轴线 x=-1000, y -15000~20000
    /// </summary>
    public class JalveFenModel : IExternalCommand
    {
        /// <summary>
        /// Revit stores lengths in feet, so one millimetre is 1/304.8 ft; for example 6000 * mm is
        /// 6000 mm in internal units.
        /// </summary>
        const double mm = 1 / 304.8;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            // The door, window and column .rfa paths below are resolved under this family folder
            // and must exist there.
            string fam = Path.Combine(TgTestEnv.OutDir, "2019", "family");
            // Sorting by elevation makes lv[0] the lowest level and lv[1] the next one, so the
            // project needs at least two levels. The export test expects the second level at 3000.
            Level[] lv = TgRevit.All<Level>(doc).OrderBy(l => l.Elevation).ToArray();
            using (Transaction t = new Transaction(doc, "导出用的模型"))
            {
                t.Start();
                // Corners run counter-clockwise from the origin. Wall i goes from p[i] to p[(i +
                // 1) % 4], so w[0] is the bottom wall at y=0, w[1] is x=6000, w[2] is the top wall
                // at y=4000 and w[3] is x=0.
                XYZ[] p = { new XYZ(0, 0, 0), new XYZ(6000 * mm, 0, 0), new XYZ(6000 * mm, 4000 * mm, 0), new XYZ(0, 4000 * mm, 0) };
                // The first wall type serves three walls. Its duplicate gets only layer 0 resized
                // to 240 mm, and the export test reads Left_Width 120, half of 240, for that wall.
                WallType wt = TgRevit.All<WallType>(doc).First(), wt240 = (WallType)wt.Duplicate("砖墙 240");
                CompoundStructure cs = wt240.GetCompoundStructure();
                cs.SetLayerWidth(0, 240 * mm);
                wt240.SetCompoundStructure(cs);
                // Only i == 2, the top wall, uses the 240 type. The walls are 3000 mm high with
                // zero offset, not flipped and not structural.
                Wall[] w = Enumerable.Range(0, 4).Select(i => Wall.Create(doc, Line.CreateBound(p[i], p[(i + 1) % 4]), (i == 2 ? wt240 : wt).Id, lv[0].Id, 3000 * mm, 0, false, false)).ToArray();
                doc.LoadFamily(Path.Combine(fam, "建筑", "门窗", "门", "平开门", "单扇", "单扇平开木门1.rfa"), out Family door);
                doc.LoadFamily(Path.Combine(fam, "建筑", "门窗", "窗", "平开窗", "单扇平开窗1-带贴面.rfa"), out Family win);
                doc.LoadFamily(Path.Combine(fam, "建筑", "Tg建筑_矩形柱.rfa"), out Family col);
                // Takes the family's first symbol and activates it, because Revit refuses to place
                // an instance of an inactive symbol.
                Func<Family, FamilySymbol> sym = f => { FamilySymbol s = (FamilySymbol)doc.GetElement(f.GetFamilySymbolIds().First()); s.Activate(); return s; };
                // The door is hosted on the bottom wall w[0] at x=1500, and the window on the top
                // wall w[2] at x=3000.
                doc.Create.NewFamilyInstance(new XYZ(1500 * mm, 0, 0), sym(door), w[0], lv[0], StructuralType.NonStructural);
                FamilyInstance wi = doc.Create.NewFamilyInstance(new XYZ(3000 * mm, 4000 * mm, 0), sym(win), w[2], lv[0], StructuralType.NonStructural);
                // The sill height is set after placement; the export test expects Sill_height 900.
                wi.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).Set(900 * mm);
                // The column sits at level 2's elevation, so the export writes z=0 (relative to
                // that level) and the import restores it at z=3000.
                doc.Create.NewFamilyInstance(new XYZ(1000 * mm, 1000 * mm, lv[1].Elevation), sym(col), lv[1], StructuralType.NonStructural);
                doc.Create.NewGrid(Line.CreateBound(new XYZ(-1000 * mm, -15000 * mm, 0), new XYZ(-1000 * mm, 20000 * mm, 0)));
                // (3000, 2000) is the centre of the 6000x4000 enclosure, so the room is bounded by
                // the four walls.
                doc.Create.NewRoom(lv[0], new UV(3000 * mm, 2000 * mm));
                // z is absolute: level 2's elevation plus 2500. The export writes the duct, pipe
                // and tray heights as 2500, relative to level 2.
                double z = lv[1].Elevation + 2500 * mm;
                // The duct, pipe and tray all run from x=0 to x=5000, at y=6000, 7000 and 8000
                // respectively. Each uses the first matching type in the project.
                doc.Create.NewDuct(new XYZ(0, 6000 * mm, z), new XYZ(5000 * mm, 6000 * mm, z), TgRevit.All<DuctType>(doc).First(d => d.Shape == ConnectorProfileType.Rectangular));
                Pipe.Create(doc, TgRevit.All<PipingSystemType>(doc).First().Id, TgRevit.All<PipeType>(doc).First().Id, lv[1].Id, new XYZ(0, 7000 * mm, z), new XYZ(5000 * mm, 7000 * mm, z));
                CableTray.Create(doc, TgRevit.All<CableTrayType>(doc).First().Id, new XYZ(0, 8000 * mm, z), new XYZ(5000 * mm, 8000 * mm, z), lv[1].Id);
                t.Commit();
            }
            return Result.Succeeded;
        }
    }

    /// <summary>JalveFen: 模型导出为 .tgl, 再导入新项目</summary>
    public class JalveFenTests
    {
        // 读 .tgl 如导入那样: 每字节一个 Int16, 再经 RSA 解密成 XML
        static XmlDocument ReadTgl(string path)
        {
            // The Utility type is looked up by name in the plugin assembly. LoadFile's second
            // parameter is by-reference, so Invoke writes its output back into args[1], and that
            // text is then passed to Tgl2Xml.
            Type utility = typeof(JalveFenCommad).Assembly.GetType("JalveFen.Utility");
            object[] args = { path, "" };
            utility.GetMethod("LoadFile").Invoke(null, args);
            return (XmlDocument)utility.GetMethod("Tgl2Xml").Invoke(null, new[] { args[1] });
        }

        /// <summary>
        /// The same app first receives the sample model, then runs the export command. The
        /// command's confirm prompt is answered and its save dialog is given this path.
        /// </summary>
        static string Export(UIApplication app)
        {
            TgRevit.Run(new JalveFenModel(), app);
            string tgl = Path.Combine(TgTestEnv.RunDir, "model.tgl");
            // The old file is removed first, so a file left by an earlier run cannot satisfy the
            // checks if the export fails to write.
            File.Delete(tgl);
            Assert.Equal(Result.Succeeded, TgRevit.RunFilled(new JalveFenCommad(), app, "确定", "File name:=" + tgl, "Save"));
            return tgl;
        }

        /// <summary>
        /// Splits a comma-separated coordinate text; for example "6000,0,0" becomes {6000, 0, 0}.
        /// double.Parse uses the current culture.
        /// </summary>
        static double[] Pt(XmlNode n, string path) => n.SelectSingleNode(path).InnerText.Split(',').Select(double.Parse).ToArray();

        [Fact]
        public void Export_WallsDoorWindowColumnGridRoom_FloorTableAndEntitiesPerLevel()
        {
            UIApplication app = TgRevit.NewProject();
            XmlDocument x = ReadTgl(Export(app));

            // There is one Floor per level, and Entities_Index links each floor to an
            // Entity_Collection. coll[0] holds level 1 and coll[1] holds level 2.
            XmlNodeList floors = x.SelectNodes("/Tangent_obj_data/Floor_Table/Floor");
            Assert.Equal(2, floors.Count);
            Assert.Equal(new[] { "1", "2" }, floors.Cast<XmlNode>().Select(f => f["Floor_Num"].InnerText));
            Assert.Equal(new[] { "0", "3000" }, floors.Cast<XmlNode>().Select(f => f["Floor_Elevation"].InnerText));
            Assert.Equal(new[] { "1", "2" }, floors.Cast<XmlNode>().Select(f => f["Entities_Index"].InnerText));
            XmlNode[] coll = x.SelectNodes("/Tangent_obj_data/Entity_Table/Entity_Collection").Cast<XmlNode>().ToArray();
            Assert.Equal(2, coll.Length);

            XmlNode arch1 = coll[0].SelectSingleNode("Content"), arch2 = coll[1].SelectSingleNode("Content");
            XmlNode[] walls = arch1.SelectNodes("TCH_WALL").Cast<XmlNode>().ToArray();
            Assert.Equal(4, walls.Length);
            // The first wall ends at (6000,0,0), matching w[0], which runs from p[0] to p[1].
            Assert.Equal(new double[] { 6000, 0, 0 }, Pt(walls[0], "Baseline/End_point"));
            Assert.All(walls, w => Assert.Equal("3000", w.SelectSingleNode("Height/Net_height").InnerText));
            // Left_Width is half the wall width: 200 gives 100, and the 240 top wall gives 120.
            Assert.Equal(new[] { "100", "100", "120", "100" }, walls.Select(w => w.SelectSingleNode("Width/Left_Width").InnerText));
            XmlNode[] op = arch1.SelectNodes("TCH_OPENING").Cast<XmlNode>().ToArray();
            Assert.Equal(2, op.Length);
            // Doors and windows share TCH_OPENING and are told apart only by the Block_2d prefix.
            XmlNode door = op.Single(o => o.SelectSingleNode("Block_2d").InnerText.StartsWith("$DorLib2D$"));
            XmlNode win = op.Single(o => o.SelectSingleNode("Block_2d").InnerText.StartsWith("$WinLib2D$"));
            Assert.Equal(new double[] { 1500, 0, 0 }, Pt(door, "Position"));
            Assert.Equal("800", door["Width"].InnerText); Assert.Equal("2000", door["Height"].InnerText);
            Assert.Equal(new double[] { 3000, 4000, 0 }, Pt(win, "Position"));
            Assert.Equal("900", win["Sill_height"].InnerText);
            Assert.Equal(new double[] { 3000, 2000, 0 }, Pt(arch1.SelectSingleNode("TCH_SPACE"), "Position"));
            // 轴线两端各缩回 (导入时延伸的) 1:100 下 5000/38.1 mm 图面长度
            XmlNode axis = arch1.SelectSingleNode("TCH_AXIS_CURVE");
            // 100 * 5000 / 38.1 ≈ 13123.36, so the grid's y range -15000..20000 is written as
            // about -1876.64..6876.64, checked to 3 decimals.
            Assert.Equal(-15000 + 100 * 5000 / 38.1, Pt(axis, "Position/Start_Point")[1], 3);
            Assert.Equal(20000 - 100 * 5000 / 38.1, Pt(axis, "Position/End_Point")[1], 3);
            // The column is in level 2's collection with z=0, and level 2's collection has no
            // walls.
            XmlNode column = arch2.SelectSingleNode("TCH_COLUMN");
            Assert.Equal(new double[] { 1000, 1000, 0 }, Pt(column, "Position"));
            Assert.Equal("500", column["Width"].InnerText); Assert.Equal("400", column["Depth"].InnerText);
            Assert.Null(arch2.SelectSingleNode("TCH_WALL"));
            // 机电: 标高 2 上高 2500
            XmlNode duct = coll[1].SelectSingleNode("Content/TCH_DBHVACDUCT"), pipe = coll[1].SelectSingleNode("Content/TCH_PIPE"), tray = coll[1].SelectSingleNode("Content/TCH_CABLETRY");
            Assert.Equal(new double[] { 5000, 6000, 2500 }, Pt(duct, "End_point"));
            // SectionType 0 is written for the rectangular duct, followed by its width and height.
            Assert.Equal(new[] { "0", "500", "300" }, new[] { duct["SectionType"].InnerText, duct["Width"].InnerText, duct["Height"].InnerText });
            Assert.Equal(new double[] { 0, 7000, 2500 }, Pt(pipe, "Position/Start_point1"));
            Assert.Equal("100", pipe["Diameter"].InnerText);
            Assert.Equal(new double[] { 5000, 8000, 2500 }, Pt(tray, "End"));
            // The tray's normal 0,0,1 points straight up.
            Assert.Equal(new[] { "200", "100", "0,0,1" }, new[] { tray["B"].InnerText, tray["H"].InnerText, tray["Normal"].InnerText });
        }

        [Fact]
        public void Import_ExportedTgl_SameElementsOnSameLevelsAtSamePlaces()
        {
            // The file is exported from one project and imported into a second, fresh project, so
            // every element checked below was created by the import.
            string tgl = Export(TgRevit.NewProject());
            UIApplication app = TgRevit.NewProject();
            Document doc = app.ActiveUIDocument.Document;
            Assert.Equal(Result.Succeeded, TgRevit.RunFilled(new TangentImportCommad(), app, "File name:=" + tgl, "Open", "确定"));
            Level[] lv = TgRevit.All<Level>(doc).OrderBy(l => l.Elevation).ToArray();
            // Converts feet to millimetres rounded to 3 decimals, so a value such as 5999.99996
            // compares equal to 6000.
            Func<XYZ, double[]> mm = p => new[] { Math.Round(p.X * 304.8, 3), Math.Round(p.Y * 304.8, 3), Math.Round(p.Z * 304.8, 3) };
            Wall[] walls = TgRevit.All<Wall>(doc).ToArray();
            Assert.Equal(4, walls.Length);
            Assert.All(walls, w => Assert.Equal(lv[0].Id, w.LevelId));
            // The walls are expected in creation order, with the 240 mm wall third.
            Assert.Equal(new double[] { 200, 200, 240, 200 }, walls.Select(w => Math.Round(w.Width * 304.8, 3)));
            // walls[1] ends at the corner (6000, 4000), as in the source model.
            Assert.Equal(new double[] { 6000, 4000, 0 }, mm(((LocationCurve)walls[1].Location).Curve.GetEndPoint(1)));
            FamilyInstance[] fi = TgRevit.All<FamilyInstance>(doc).ToArray();
            FamilyInstance door = fi.Single(f => f.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors);
            FamilyInstance win = fi.Single(f => f.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows);
            FamilyInstance col = fi.Single(f => f.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns);
            Assert.Equal(new double[] { 1500, 0, 0 }, mm(((LocationPoint)door.Location).Point));
            // The door type is named from the exported 800 x 2000. Both openings are hosted on the
            // same walls as in the source.
            Assert.Equal("800 x 2000 mm", door.Name); Assert.Equal(walls[0].Id, door.Host.Id); Assert.Equal(walls[2].Id, win.Host.Id);
            Assert.Equal(new double[] { 3000, 4000, 0 }, mm(((LocationPoint)win.Location).Point));
            Assert.Equal(900, Math.Round(win.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).AsDouble() * 304.8, 3));
            Assert.Equal(new[] { lv[0].Id, lv[0].Id, lv[1].Id }, new[] { door.LevelId, win.LevelId, col.LevelId });
            // z is 3000 here because it is level 2's absolute elevation, while the export wrote it
            // as 0.
            Assert.Equal(new double[] { 1000, 1000, 3000 }, mm(((LocationPoint)col.Location).Point));
            // The exported Width 500 and Depth 400 come back as a type named "400 x 500 mm".
            Assert.Equal("400 x 500 mm", col.Name);
            Room room = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Rooms).Cast<Room>().Single();
            Assert.Equal(lv[0].Id, room.LevelId);
            Assert.Equal(new double[] { 3000, 2000, 0 }, mm(((LocationPoint)room.Location).Point));
            Curve axis = TgRevit.All<Grid>(doc).Single().Curve;
            // The grid regains its full -15000..20000 extent, undoing the shortening checked in
            // the export test.
            Assert.Equal(new double[] { -1000, -15000, 0 }, mm(axis.GetEndPoint(0)));
            Assert.Equal(new double[] { -1000, 20000, 0 }, mm(axis.GetEndPoint(1)));
            // 空的 .tgl: 报识别文件出错后结束
            string empty = Path.Combine(TgTestEnv.RunDir, "empty.tgl");
            // An empty file has no floor table or entities to read.
            File.WriteAllText(empty, "");
            Result r = Result.Failed;
            // CloseMessageBoxes returns the texts of the message boxes it closed. Exactly one must
            // appear, and its text must start with the file-recognition error.
            Assert.StartsWith("识别文件出错: 识别文件出错：", TgTestEnv.CloseMessageBoxes(() => r = TgRevit.RunFilled(new TangentImportCommad(), app, "File name:=" + empty, "Open")).Single());
            // Even after that error, the command reports Succeeded.
            Assert.Equal(Result.Succeeded, r);
        }

        // 标高 1 上高 2500: 水管 (y=0), 风管 (y=3000, 留出弯头处), 桥架 (y=6000, 同) 各两段在 x=2000 处拐向 +y, 各一个弯头
        const string MepXml = @"<Tangent_obj_data><Floor_Table><Floor><Entities_Index>1</Entities_Index><Floor_Num>1</Floor_Num><Floor_Elevation>0</Floor_Elevation></Floor></Floor_Table>
<Entity_Table><Entity_Collection><Collection_Index>1</Collection_Index><Content>
<TCH_PIPE><Diameter>100</Diameter><Position><Start_point1>0,0,2500</Start_point1><End_point1>2000,0,2500</End_point1></Position></TCH_PIPE>
<TCH_PIPE><Diameter>100</Diameter><Position><Start_point1>2000,0,2500</Start_point1><End_point1>2000,2000,2500</End_point1></Position></TCH_PIPE>
<TCH_PIPEFITTING><Location>2000,0,2500</Location><Interface><Point1>1900,0,2500</Point1><DN1>100</DN1><Point2>2000,100,2500</Point2><DN2>100</DN2></Interface></TCH_PIPEFITTING>
<TCH_DBHVACDUCT><SectionType>0</SectionType><Width>500</Width><Height>300</Height><Start_point>0,3000,2500</Start_point><End_point>1700,3000,2500</End_point></TCH_DBHVACDUCT>
<TCH_DBHVACDUCT><SectionType>0</SectionType><Width>500</Width><Height>300</Height><Start_point>2000,3300,2500</Start_point><End_point>2000,5000,2500</End_point></TCH_DBHVACDUCT>
<TCH_DBHFITTING name=""弯头""><Start_point>1700,3000,2500</Start_point><Inflection_point>2000,3000,2500</Inflection_point><End_point>2000,3300,2500</End_point></TCH_DBHFITTING>
<TCH_CABLETRY><Style>0</Style><Start>0,6000,2500</Start><End>1800,6000,2500</End><B>200</B><H>100</H></TCH_CABLETRY>
<TCH_CABLETRY><Style>0</Style><Start>2000,6200,2500</Start><End>2000,8000,2500</End><B>200</B><H>100</H></TCH_CABLETRY>
<TCH_EFITTING comment=""弯通""><Mid>2000,6000,2500</Mid><MajBr>1,0,0</MajBr><MinBr>0,1,0</MinBr><L>300</L><B>200</B></TCH_EFITTING>
</Content></Entity_Collection></Entity_Table></Tangent_obj_data>";

        [Fact]
        public void ImportXml_PipesDuctsTraysWithAutoTypes_RunsAndFittingsConnected()
        {
            // The import takes plain XML as well as .tgl, so MepXml is written to disk
            // unencrypted.
            string xml = Path.Combine(TgTestEnv.RunDir, "mep.xml");
            File.WriteAllText(xml, MepXml);
            UIApplication app = TgRevit.NewProject();
            Document doc = app.ActiveUIDocument.Document;
            // The extra input picks the automatic pipe type option. The Tg-named types checked
            // below come from that choice.
            Assert.Equal(Result.Succeeded, TgRevit.RunFilled(new TangentImportCommad(), app, "File name:=" + xml, "Open", "管道类型:=自动类型", "确定"));
            // OrderBy is stable, so within pipes, ducts and trays the collector's order is kept,
            // and runs[2i], runs[2i+1] are the two segments of kind i.
            MEPCurve[] runs = TgRevit.All<MEPCurve>(doc).OrderBy(r => r is Pipe ? 0 : r is Duct ? 1 : 2).ToArray();
            Assert.Equal(new[] { "TgPipe", "TgPipe", "TgRectDuct", "TgRectDuct", "TgChannelCableTray", "TgChannelCableTray" }, runs.Select(r => doc.GetElement(r.GetTypeId()).Name));
            FamilyInstance[] fit = TgRevit.All<FamilyInstance>(doc).ToArray();
            // There is one fitting per kind, in the order pipe elbow, duct elbow, tray bend.
            Assert.Equal(new[] { "TG水管弯头-螺纹", "1.0 W", "TG槽式桥架水平弯通" }, fit.Select(f => f.Name));
            // 每个弯头在拐点, 两端连着拐点处的两段管线
            for (int i = 0; i < 3; i++)
            {
                // i = 0, 1, 2 gives corners (2000,0), (2000,3000) and (2000,6000) at height 2500.
                // These match the pipe fitting Location, the duct Inflection_point and the tray
                // Mid.
                XYZ corner = new XYZ(2000, 3000 * i, 2500) / 304.8;
                Assert.True(((LocationPoint)fit[i].Location).Point.IsAlmostEqualTo(corner));
                // AllRefs on each fitting connector yields the connectors joined to it, whose
                // owners should be the two runs meeting at that corner.
                Connector[] ends = fit[i].MEPModel.ConnectorManager.Connectors.Cast<Connector>().SelectMany(c => c.AllRefs.Cast<Connector>()).ToArray();
                Assert.Equal(runs.Skip(2 * i).Take(2).Select(r => r.Id), ends.Select(c => c.Owner.Id).OrderBy(id => id.IntegerValue));
                // In the XML the duct segments stop at x=1700 and start at y=3300, and the trays
                // at 1800 and 6200. The joined connector origins must still be at the corner
                // itself.
                Assert.All(ends, c => Assert.True(c.Origin.IsAlmostEqualTo(corner)));
            }
        }

        [Fact]
        public void Export_StraightStair_BothRailingsWrittenWithNumbers()
        {
            // 导出用的模型外加标高 1~2 一跑直梯 (1000,1000)~(4000,1000), 两侧各一道栏杆扶手
            UIApplication app = TgRevit.NewProject();
            Document doc = app.ActiveUIDocument.Document;
            Level[] lv = TgRevit.All<Level>(doc).OrderBy(l => l.Elevation).ToArray();
            // Stairs can only be created inside a StairsEditScope. The run is added in its own
            // transaction inside the scope, and the scope is committed without a failure
            // preprocessor.
            using (StairsEditScope scope = new StairsEditScope(doc, "楼梯"))
            {
                ElementId id = scope.Start(lv[0].Id, lv[1].Id);
                using (Transaction t = new Transaction(doc, "梯段"))
                {
                    t.Start();
                    // A straight run, centre-justified on its path, from (1000,1000) to
                    // (4000,1000) mm between levels 1 and 2.
                    StairsRun.CreateStraightRun(doc, id, Line.CreateBound(new XYZ(1000, 1000, 0) / 304.8, new XYZ(4000, 1000, 0) / 304.8), StairsRunJustification.Center);
                    t.Commit();
                }
                scope.Commit(null);
            }
            // Export also builds the sample model into this document, so the file holds that model
            // plus the stair. Two handrails are expected.
            XmlNode[] rails = ReadTgl(Export(app)).SelectNodes("//TCH_HANDRAIL").Cast<XmlNode>().ToArray();
            Assert.Equal(2, rails.Length);
            // Every Baseline coordinate text must be free of NaN.
            Assert.All(rails.SelectMany(r => r.SelectNodes("Baseline/*").Cast<XmlNode>()), p => Assert.DoesNotContain("NaN", p.InnerText));
        }

        // 标高 1 上的图元 (content) 写成导入用的 XML 文件
        static string XmlFile(string name, string content)
        {
            // Keeps MepXml up to and including "<Content>" (9 characters): the level-1 floor table
            // at elevation 0 and the collection opening. It then appends content and the closing
            // tags.
            string xml = Path.Combine(TgTestEnv.RunDir, name);
            File.WriteAllText(xml, MepXml.Substring(0, MepXml.IndexOf("<Content>") + 9) + content + "</Content></Entity_Collection></Entity_Table></Tangent_obj_data>");
            return xml;
        }

        [Fact]
        public void Export_LadderElbowAndSlopedDuct_LadderStyleAndLowerEndFirst()
        {
            // 导入的梯式桥架两段与弯通, 另加 x 0~5000 由高 2000 升到 2100 的风管 (500x300)
            string trays = MepXml.Substring(MepXml.IndexOf("<TCH_CABLETRY>"), MepXml.IndexOf("</Content>") - MepXml.IndexOf("<TCH_CABLETRY>"));
            // Replacing Style 0 with 2 turns the trays into the ladder style that the export must
            // keep.
            string xml = XmlFile("ladder.xml", trays.Replace("<Style>0</Style>", "<Style>2</Style>"));
            UIApplication app = TgRevit.NewProject();
            Document doc = app.ActiveUIDocument.Document;
            Assert.Equal(Result.Succeeded, TgRevit.RunFilled(new TangentImportCommad(), app, "File name:=" + xml, "Open", "确定"));
            using (Transaction t = new Transaction(doc, "斜风管"))
            {
                t.Start();
                // The duct rises from z=2000 to z=2100 over x 0~5000.
                doc.Create.NewDuct(new XYZ(0, 9000, 2000) / 304.8, new XYZ(5000, 9000, 2100) / 304.8, TgRevit.All<DuctType>(doc).First(d => d.Shape == ConnectorProfileType.Rectangular));
                t.Commit();
            }
            string tgl = Path.Combine(TgTestEnv.RunDir, "ladder.tgl");
            File.Delete(tgl);
            // Export runs here without the sample model, so the file holds only the imported
            // trays, the bend and the new duct.
            Assert.Equal(Result.Succeeded, TgRevit.RunFilled(new JalveFenCommad(), app, "确定", "File name:=" + tgl, "Save"));
            XmlDocument x = ReadTgl(tgl);
            // The union selects the two tray Styles and the fitting's Style, so the fitting must
            // be written with Style too, each equal to 2.
            Assert.Equal(new[] { "2", "2", "2" }, x.SelectNodes("//TCH_CABLETRY/Style | //TCH_EFITTING/Style").Cast<XmlNode>().Select(n => n.InnerText));
            XmlNode duct = x.SelectSingleNode("//TCH_DBHVACDUCT");
            Assert.Equal(new double[] { 0, 9000 }, Pt(duct, "Start_point").Take(2));
            Assert.Equal(new double[] { 5000, 9000 }, Pt(duct, "End_point").Take(2));
            // The lower end is written first: Start z must be below End z.
            Assert.True(Pt(duct, "Start_point")[2] < Pt(duct, "End_point")[2]);
            // 截面方向不取侧面 (侧面的短边不等于宽度)
            Assert.Equal(0, Pt(duct, "NormalDir")[1]);
        }

        [Fact]
        public void ImportXml_CrossNotAlongAxes_CrossConnectsFourTrays()
        {
            // 高 2500 处四段桥架在 (2000,10000) 成四通, 主向 (0.6,0.8), 支向 (-0.8,0.6), L=400
            string xml = XmlFile("cross.xml", @"<TCH_CABLETRY><Style>0</Style><Start>1400,9200,2500</Start><End>1880,9840,2500</End><B>200</B><H>100</H></TCH_CABLETRY>
<TCH_CABLETRY><Style>0</Style><Start>2120,10160,2500</Start><End>2600,10800,2500</End><B>200</B><H>100</H></TCH_CABLETRY>
<TCH_CABLETRY><Style>0</Style><Start>2800,9400,2500</Start><End>2160,9880,2500</End><B>200</B><H>100</H></TCH_CABLETRY>
<TCH_CABLETRY><Style>0</Style><Start>1840,10120,2500</Start><End>1200,10600,2500</End><B>200</B><H>100</H></TCH_CABLETRY>
<TCH_EFITTING comment=""四通""><Mid>2000,10000,2500</Mid><MajBr>0.6,0.8,0</MajBr><MinBr>-0.8,0.6,0</MinBr><L>400</L><B>200</B></TCH_EFITTING>");
            // With L=400 each tray end lies 200 from the centre. For example 2000 - 0.6*200 = 1880
            // and 10000 - 0.8*200 = 9840 along the main direction, and 2000 + 0.8*200 = 2160,
            // 10000 - 0.6*200 = 9880 along the branch.
            UIApplication app = TgRevit.NewProject();
            Document doc = app.ActiveUIDocument.Document;
            Assert.Equal(Result.Succeeded, TgRevit.RunFilled(new TangentImportCommad(), app, "File name:=" + xml, "Open", "确定"));
            // The cross is the only family instance in the project.
            FamilyInstance cross = Assert.Single(TgRevit.All<FamilyInstance>(doc));
            Assert.Equal("TG槽式桥架水平四通", cross.Name);
            XYZ mid = new XYZ(2000, 10000, 2500) / 304.8;
            Assert.True(((LocationPoint)cross.Location).Point.IsAlmostEqualTo(mid));
            // 四个口各连着一段桥架, 都在四通中心
            Connector[] ends = cross.MEPModel.ConnectorManager.Connectors.Cast<Connector>().SelectMany(c => c.AllRefs.Cast<Connector>()).ToArray();
            // Each of the four trays must appear among the cross's connected owners.
            Assert.Equal(TgRevit.All<CableTray>(doc).Select(r => r.Id).OrderBy(id => id.IntegerValue), ends.Select(c => c.Owner.Id).OrderBy(id => id.IntegerValue));
            Assert.All(ends, c => Assert.True(c.Origin.IsAlmostEqualTo(mid)));
        }

        [Fact]
        public void ImportXml_StairWhoseNewTypeNameExists_ImportCompletes()
        {
            // 项目里已有导入要新建的楼梯类型名: 复制类型失败, 导入照常做完 (其后的轴线也建成)
            UIApplication app = TgRevit.NewProject();
            Document doc = app.ActiveUIDocument.Document;
            using (Transaction t = new Transaction(doc, "已有的楼梯类型"))
            {
                t.Start();
                // This name reproduces the one built from StepHeight 200 and StepWidth 280, so the
                // import's duplicate call collides with it.
                TgRevit.All<StairsType>(doc).First().Duplicate("200mm 最大踢面280mm 梯段");
                t.Commit();
            }
            // 15 steps of height 200; the path length 3920 is 14 × 280.
            string xml = XmlFile("stair.xml", "<TCH_LINESTAIR><StepHeight>200</StepHeight><StepWidth>280</StepWidth><StairWidth>1200</StairWidth><StepNum>15</StepNum><Elevation>0</Elevation><Path><Start_Point>0,0,0</Start_Point><End_Point>3920,0,0</End_Point></Path></TCH_LINESTAIR>"
                + "<TCH_AXIS_CURVE><Curve_type>直线</Curve_type><Position><Start_Point>6000,-5000,0</Start_Point><End_Point>6000,5000,0</End_Point></Position><Label>A_1</Label></TCH_AXIS_CURVE>");
            // No confirm answer is queued here, unlike the other imports.
            Assert.Equal(Result.Succeeded, TgRevit.RunFilled(new TangentImportCommad(), app, "File name:=" + xml, "Open"));
            // The grid follows the stair in the XML and takes its name from Label, so it exists
            // only if the import continued past the stair.
            Assert.Equal("A_1", TgRevit.All<Grid>(doc).Single().Name);
        }

        [Fact]
        public void TestCommand_BuildsTwoWallsWithWindows()
        {
            // 样板里的墙类型与窗类型 (TgWall-200mm, TgWin-1500x1800mm)
            UIApplication app = TgRevit.NewProject();
            Document doc = app.ActiveUIDocument.Document;
            using (Transaction t = new Transaction(doc, "样板类型"))
            {
                t.Start();
                // The wall type and window type are created under the names TangentTest looks for.
                TgRevit.All<WallType>(doc).First().Duplicate("TgWall-200mm");
                doc.LoadFamily(Path.Combine(TgTestEnv.OutDir, "2019", "family", "建筑", "门窗", "窗", "平开窗", "单扇平开窗1-带贴面.rfa"), out Family win);
                ((FamilySymbol)((FamilySymbol)doc.GetElement(win.GetFamilySymbolIds().First())).Duplicate("TgWin-1500x1800mm")).Activate();
                t.Commit();
            }
            Assert.Equal(Result.Succeeded, TgRevit.Run(new TangentTest(), app));
            Wall[] walls = TgRevit.All<Wall>(doc).ToArray();
            Assert.Equal(2, walls.Length);
            Assert.All(walls, w => Assert.Equal("TgWall-200mm", w.Name));
            FamilyInstance[] wins = TgRevit.All<FamilyInstance>(doc).ToArray();
            // There are exactly two windows, the first hosted on walls[0] and the second on
            // walls[1].
            Assert.Equal(new[] { walls[0].Id, walls[1].Id }, wins.Select(w => w.Host.Id));
        }
    }
}
