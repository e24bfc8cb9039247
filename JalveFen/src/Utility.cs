/*
 * Collects static helpers for a Revit add-in. They find or create wall, column, door/window and
 * piping system types, loading .rfa families from a "family" folder beside the assembly. They read
 * and write element parameters by name or built-in id, and build, order and measure geometry such
 * as lines, arcs, sketch planes, curve chains, solids and levels. They also write curves to XML
 * and pass XML text through a native RSA library, and read one INI file. The type helpers share
 * one pattern: look the type up by name, load the family if it is absent, duplicate a type inside
 * a transaction, then set sizes through SetPara. Methods that start their own transaction need the
 * document to have no transaction open, while Test, NewGrid, MakeLine and SetPara need the caller
 * to hold one.
 */
using System;
using Autodesk.Revit.DB;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.IFC;
using System.Reflection;
using Autodesk.Revit.DB.Architecture;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

namespace JalveFen
{
    static partial class Utility
    {
        /// <summary>
        /// Win32 INI reader. It copies the value of key in section from filePath into retVal, at
        /// most size chars including the terminator, and returns the number of chars copied without
        /// the terminator; when the key or file is missing it copies defVal instead.
        /// </summary>
        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, string defVal,
                                                      StringBuilder retVal, int size, string filePath);
        /// <summary>
        /// Static field initializers run once, in textual order, when Utility is first used, so
        /// this folder is fixed for the session; GetRfaFilePath builds every family file path from
        /// it.
        /// </summary>
        static public string g_sDLLPath = GetDLLPath();

        static public string ZIP_FILE_NAME = "family.lib";
        //文件名
        public static string CORNER_WIN_PATH = "转角凸窗-双层两列-直角.rfa";
        public static string OPENING_RFA_PATH = "TG单扇平开窗.rfa";
        public static string DOOR_RFA_PATH = "TG单开门.rfa";
        public static string DOOR2_RFA_PATH = "TG平开双扇门.rfa";
        public static string BAY_WIN_RFA_PATH = "TG凸窗.rfa";
        public static string WIN_TAG_RFA_PATH = "TG标记_窗.rfa";
        public static string DOOR_TAG_RFA_PATH = "TG标记_门.rfa";
        public static string RECT_CLOUMN_RFA_PATH = "TG-矩形柱.rfa";
        public static string CIRCLE_CLOUMN_RFA_PATH = "TG-圆柱.rfa";
        public static string RECT_BEAM_RFA_PATH = "混凝土-矩形梁.rfa";

        public static string PIPE_EBLOW_RFA_PATH = "TG水管弯头-螺纹.rfa";
        public static string PIPE_TEE_RFA_PATH = "TG水管T形三通-螺纹.rfa";
        public static string PIPE_CROSS_RFA_PATH = "TG水管四通-螺纹.rfa";
        public static string FITTING_TWO_DN_RFA_PATH = "TG水管变径-螺纹.rfa";
        public static string SPRINKLER_RFA_PATH = "TG喷头 - 直立型.rfa";
        public static string PIPE_VALVE_RFA_PATH = "TG闸阀.rfa";
        public static string PIPE_VALVE_RFA_PATH1 = "TG水流指示器.rfa";
        public static string FIRE_HYDRANT_RFA_PATH = "TG消火栓箱明装.rfa";
        public static string PIPE_DN_DIM_RFA_PATH = "TG管道尺寸标记.rfa";
        public static string WELL_MANHOLE_REA_PATH = "TG检查井.rfa";

        public static string RECT_DUCT_EBLOW_RFA_PATH = "TG矩形风管弯头.rfa";
        public static string RECT_DUCT_UNION_RFA_PATH = "TG矩形风管变径.rfa";
        public static string RECT_DUCT_TEE_RFA_PATH = "TG矩形风管T形三通-斜接.rfa";
        public static string RECT_DUCT_CROSS_RFA_PATH = "TG矩形风管四通.rfa";
        public static string CIRCLE_DUCT_EBLOW_RFA_PATH = "TG圆形风管弯头.rfa";
        public static string CIRCLE_DUCT_UNION_RFA_PATH = "TG圆形风管变径.rfa";
        public static string CIRCLE_DUCT_TEE_RFA_PATH = "TG圆形风管三通.rfa";
        public static string CIRCLE_DUCT_CROSS_RFA_PATH = "TG圆形风管四通.rfa";
        public static string RECT_DUCT_CROSS_ARC_RFA_PATH = "TG矩形风管四通-弧形.rfa";
        public static string RECT_DUCT_VALVE_RFA_PATH = "TG控制调节风阀.rfa";
        public static string RECT_DUCT_AIR_PORT_RFA_PATH = "TG送风散流器.rfa";
        public static string DUCT_RADIATOR_RFA_PATH = "TG散热器左上进左下出.rfa";

        public static string CHANNEL_CABLETRAY_HOR_EBLOW_RFA_PATH = "TG槽式桥架水平弯通.rfa";
        public static string CHANNEL_CABLETRAY_HOR_UNION_RFA_PATH = "TG槽式桥架异径接头.rfa";
        public static string CHANNEL_CABLETRAY_HOR_TEE_RFA_PATH = "TG槽式桥架水平三通.rfa";
        public static string CHANNEL_CABLETRAY_HOR_CROSS_RFA_PATH = "TG槽式桥架水平四通.rfa";
        public static string LADDER_CABLETRAY_HOR_EBLOW_RFA_PATH = "TG梯式桥架水平弯通.rfa";
        public static string LADDER_CABLETRAY_HOR_UNION_RFA_PATH = "TG梯式桥架异径接头.rfa";
        public static string LADDER_CABLETRAY_HOR_TEE_RFA_PATH = "TG梯式桥架水平三通.rfa";
        public static string LADDER_CABLETRAY_HOR_CROSS_RFA_PATH = "TG梯式桥架水平四通.rfa";
        public static string SQUARE_GRILLE_LAMP_RFA_PATH = "TG方格栅顶灯.rfa";
        public static string SINGLE_TUBE_FLUORESCENT_LAMP_RFA_PATH = "TG单管荧光灯.rfa";
        public static string DOUBLE_TUBE_FLUORESCENT_LAMP_RFA_PATH = "TG双管荧光灯.rfa";
        public static string THREE_TUBE_FLUORESCENT_LAMP_RFA_PATH = "TG三管荧光灯.rfa";
        public static string DOWNLIGHT_SPOT_LIGHT_RFA_PATH = "TG筒灯.rfa";
        public static string THREE_WAY_SWITCH_RFA_PATH = "TG三联开关.rfa";
        public static string FIVE_HOLE_SOCKET_RFA_PATH = "TG插座.rfa";

        /// <summary>
        /// Returns the folder holding this assembly with its trailing backslash, so file names can
        /// be appended directly.
        /// </summary>
        private static string GetDLLPath()
        {
            // Location is the full path of the loaded assembly file, for example
            // C:\Addins\JalveFen.dll, which yields C:\Addins\ with the separator kept.
            string assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // If Location is empty, as for an assembly loaded from bytes, LastIndexOf gives -1 and
            // Substring(0, 0) returns an empty string, so family paths become relative ones.
            int iPos = assemblyPath.LastIndexOf(Path.DirectorySeparatorChar);
            string sPath = assemblyPath.Substring(0, iPos + 1);
            return sPath;
        }

        /// <summary>
        /// Uses whichever level the collector returns first, and throws if the document has none.
        /// </summary>
        public static void Test(UIApplication revit)
        {
            // No transaction is started here, so the caller must already hold one on the active
            // document for Wall.Create and NewFamilyInstance to succeed.
            var doc = revit.ActiveUIDocument.Document;
            //*room - find level
            var collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Level));
            Level level = null;
            // Collector order is not sorted by elevation, so which level is used depends on
            // enumeration order; GetSortedLevel is the helper that gives elevation order.
            foreach (Element elem in collector)
            {
                level = elem as Level;
                break;
            }
            //*wall
            var wallType = GetWallType(revit, "TgWall-200mm");
            // Coordinates are internal Revit units (feet). Both walls start at (200,0,0) and run
            // 20 units, one along +X and one along +Y, so they meet in an L at that corner.
            var line = Line.CreateBound(new XYZ(200, 0000, 0), new XYZ(220, 0000, 0));
            var line1 = Line.CreateBound(new XYZ(200, 0000, 0), new XYZ(200, 20, 0));
            // The window points are the wall midpoints, (210,0,0) and (200,10,0), and each window
            // below is hosted on the wall whose midpoint it takes.
            var pt1 = MidPt(new XYZ(200, 0000, 0), new XYZ(220, 0000, 0));
            var pt2 = MidPt(new XYZ(200, 0000, 0), new XYZ(200, 20, 0));
            // The arguments after the ids are height 10, base offset 0, not flipped and not
            // structural. GetWallType returns null when no type has that name, and wallType.Id
            // then throws.
            var wall = Wall.Create(revit.ActiveUIDocument.Document, line,
                                    wallType.Id, level.Id, 10, 0, false, false);
            var wall1 = Wall.Create(revit.ActiveUIDocument.Document, line1,
                                   wallType.Id, level.Id, 10, 0, false, false);
            //*window
            var famSymbol = FindFamilySymbol(revit, "TgWin-1500x1800mm");
            if (famSymbol != null)
            {
                doc.Create.NewFamilyInstance(
                                             pt1,
                                             famSymbol,
                                             wall,
                                             level,
                                             StructuralType.NonStructural);
                doc.Create.NewFamilyInstance(
                                             pt2,
                                             famSymbol,
                                             wall1,
                                             level,
                                             StructuralType.NonStructural);
            }
        }

        /// <summary>
        /// Only the first id of the current selection is used; returns null when nothing is
        /// selected.
        /// </summary>
        public static Element SelectElement(UIApplication app)
        {
            var selection = app.ActiveUIDocument.Selection;
            Element elem = null;
            // GetElementIds returns a collection with no defined order, so with several elements
            // selected, which one comes back is not fixed.
            foreach (var id in selection.GetElementIds())
            {
                elem = app.ActiveUIDocument.Document.GetElement(id);
                break;
            }
            return elem;
        }

        /// <summary>
        /// Reads the first selected id the same way as SelectElement; if that element is not a Wall
        /// the result is null, even when another selected element is a wall.
        /// </summary>
        public static Wall SelectWall(UIApplication app)
        {
            var selection = app.ActiveUIDocument.Selection;
            Element elem = null;
            foreach (var id in selection.GetElementIds())
            {
                elem = app.ActiveUIDocument.Document.GetElement(id);
                break;
            }
            return elem as Wall;
        }

        /// <summary>
        /// Returns the origin when the wall has no location curve.
        /// </summary>
        public static XYZ GetWallStart(Wall wall)
        {
            // new XYZ() is (0,0,0), the value returned when the wall's Location is not a
            // LocationCurve.
            var pt = new XYZ();
            var location = wall.Location;
            var locCurve = location as LocationCurve;
            if (locCurve != null)
            {
                pt = locCurve.Curve.GetEndPoint(0);
            }
            return pt;
        }

        /// <summary>
        /// Mirror of GetWallStart using end index 1; GetOpeningWay subtracts the two to get the
        /// wall direction, so both must read the same curve.
        /// </summary>
        public static XYZ GetWallEnd(Wall wall)
        {
            var pt = new XYZ();
            var location = wall.Location;
            var locCurve = location as LocationCurve;
            if (locCurve != null)
            {
                pt = locCurve.Curve.GetEndPoint(1);
            }
            return pt;
        }

        /// <summary>
        /// Gets or creates a wall type named, for example, "TgOuterNonbearingWall-200mm". It
        /// duplicates the brick type "Tg-砖-200mm" and rebuilds its layers. If the brick type is
        /// missing, it returns null.
        /// </summary>
        public static WallType NewWallType(UIApplication app, double dWidth, double dLInsut = 0, double dRInsut = 0,
                                            bool bInnerWall = false, bool bLoadBearingWall = false)
        {
            // dWidth is formatted with F0, so it is rounded: 199.6 gives 200 and the same type
            // name as 200. An inner load-bearing wall of 240 is named
            // TgInnerLoadBearingWall-240mm.
            var sTypeName = string.Format("Tg{0}{1}Wall-", (bInnerWall ? "Inner" : "Outer"),
                                         (bLoadBearingWall ? "LoadBearing" : "Nonbearing")) + dWidth.ToString("F0") + "mm"; //墙名称
            // A type that already carries the name is returned as it is, with no check of its
            // layers, so the layer rebuild below runs at most once per name per document.
            var wallType = GetWallType(app, sTypeName); // 按墙名称查找墙类型

            if (wallType == null)
            {
                var sWallTypeName = "Tg-砖-200mm";
                var wT = GetWallType(app, sWallTypeName); //按名称查找砖墙

                if (wT != null)
                {
                    // One Transaction object covers two separate phases. Phase one commits before
                    // materials are looked up, so the duplicated type exists even if phase two
                    // later fails.
                    var tran = new Transaction(app.ActiveUIDocument.Document, "create");
                    CompoundStructure compoundstructure = null; //复合部分
                    // The core layer index is kept for phase two, which resizes the same layer
                    // again.
                    var clayer = 0;
                    try
                    {
                        // The first transaction only duplicates the type and sets the core width.
                        // A failure here rolls the transaction back and returns null.
                        tran.Start();
                        wallType = wT.Duplicate(sTypeName) as WallType; //赋默认墙
                        compoundstructure = wallType.GetCompoundStructure();

                        clayer = compoundstructure.GetFirstCoreLayerIndex();
                        // Only the core layer changes here; any other layers of the brick type
                        // keep their widths and add to the type's total width.
                        compoundstructure.SetLayerWidth(clayer, Unit.CovertToAPI(dWidth, app.ActiveUIDocument.Document));
                        wallType.SetCompoundStructure(compoundstructure);

                        tran.Commit();
                    }
                    catch (Exception)
                    {
                        tran.RollBack();
                        // The rollback also removes a duplicate created before the failure, so no
                        // half-made type is left behind when null is returned.
                        return null;
                    }


                    try
                    {
                        // Each list holds alternative material names; a material matches only if
                        // its name equals one entry exactly.
                        var cladMaterial = new List<string>();
                        cladMaterial.Add("砌体-普通砖 75x225mm");
                        cladMaterial.Add("砖，普通");

                        var claMateria2 = new List<string>();
                        claMateria2.Add("松散-石膏板");
                        claMateria2.Add("石膏墙板");

                        ElementId wallMateriaId2 = null;
                        ElementId wallMateriaId = null;
                        var filter = new FilteredElementCollector(app.ActiveUIDocument.Document);
                        filter.OfClass(typeof(Material));
                        // Each search stops at the first match in collector order, so when several
                        // listed names exist, that order decides which one wins, not the list
                        // order.
                        foreach (Material mat in filter)
                        {
                            if (claMateria2.Contains(mat.Name))
                            {
                                wallMateriaId2 = mat.Id;
                                break;
                            }
                        }

                        // The brick material is looked up for inner walls too, although only outer
                        // walls use it below.
                        foreach (Material mat in filter)
                        {
                            if (cladMaterial.Contains(mat.Name))
                            {
                                wallMateriaId = mat.Id;
                                break;
                            }
                        }

                        // When the required materials are missing, the type keeps only the core
                        // width set above. Inner walls need only the plaster material; outer walls
                        // also need the brick one.
                        if (wallMateriaId2 == null || (!bInnerWall && wallMateriaId == null))
                        {
                            // This return happens between the two transactions, so no transaction
                            // is left open.
                            return wallType;
                        }

                        ElementId featherId = null;
                        // featherId stays null for non-load-bearing walls or when no material has
                        // exactly that name; the structural layers then keep the brick type's
                        // material.
                        if (bLoadBearingWall)
                        {
                            foreach (Material mat in filter)
                            {
                                if (mat.Name == "钢")
                                {
                                    featherId = mat.Id;
                                    break;
                                }
                            }
                        }

                        // The same Transaction object is started a second time. This is allowed
                        // after Commit.
                        tran.Start();

                        // SetLayers takes layers from exterior to interior, so this list is built
                        // in that order: the first finish, then the existing layers, then the
                        // second finish.
                        List<CompoundStructureLayer> listCompoundStructureLayer = new List<CompoundStructureLayer>();
                        // The finish thickness of 5 goes through Unit.CovertToAPI in the same way
                        // as dWidth, so both values end up in the same units.
                        double dLayerWidth = Unit.CovertToAPI(5, app.ActiveUIDocument.Document);
                        // The core shrinks by two 5 mm finish layers so the total stays dWidth.
                        // For example, 200 mm gives a 5 + 190 + 5 mm structure.
                        compoundstructure.SetLayerWidth(clayer,
                            Unit.CovertToAPI(dWidth, app.ActiveUIDocument.Document) - dLayerWidth * 2);
                        // The first finish layer is plaster on inner walls and brick on outer
                        // walls. The layer added after the old layers is always plaster.
                        var compoundstructurelayerl =
                            new CompoundStructureLayer(dLayerWidth,
                                                   MaterialFunctionAssignment.Finish1, wallMateriaId2);
                        // For outer walls the exterior finish takes the brick material found
                        // above; inner walls keep plaster on both faces.
                        if (!bInnerWall)
                        {
                            compoundstructurelayerl.MaterialId = wallMateriaId;
                        }
                        listCompoundStructureLayer.Add(compoundstructurelayerl);

                        // The old layer objects are edited and then added to the new list, so the
                        // material change made below reaches SetLayers through that list.
                        IList<CompoundStructureLayer> oldlayer = compoundstructure.GetLayers();
                        foreach (var layer in oldlayer)
                        {
                            // Load-bearing walls have their structural layers switched to the
                            // material named "钢" when it exists.
                            if (featherId != null && layer.Function == MaterialFunctionAssignment.Structure)
                            {
                                layer.MaterialId = featherId;
                            }
                            listCompoundStructureLayer.Add(layer);
                        }

                        // The interior finish always uses wallMateriaId2, whatever bInnerWall is.
                        var compoundstructurelayer = new CompoundStructureLayer(dLayerWidth,
                            MaterialFunctionAssignment.Finish1, wallMateriaId2);
                        listCompoundStructureLayer.Add(compoundstructurelayer);

                        compoundstructure.SetLayers(listCompoundStructureLayer);

                        // Written inside the second transaction; phase one wrote the same
                        // structure object before it was extended with the finish layers.
                        wallType.SetCompoundStructure(compoundstructure);

                        // Load-bearing types also get the coarse-scale fill pattern "混凝土-钢砼", if
                        // the document has it.
                        if (bLoadBearingWall)
                        {
                            // A fresh collector is needed because the earlier one is filtered to
                            // Material.
                            filter = new FilteredElementCollector(app.ActiveUIDocument.Document);
                            filter.OfClass(typeof(FillPatternElement));
                            ElementId fetherH = null;
                            foreach (FillPatternElement mat in filter)
                            {
                                if (mat.Name == "混凝土-钢砼")
                                {
                                    fetherH = mat.Id;
                                    break;
                                }
                            }

                            if (fetherH != null)
                            {
                                // The SetPara result is ignored, so a missing or read-only
                                // parameter leaves the pattern unchanged without any error.
                                SetPara(wallType, BuiltInParameter.COARSE_SCALE_FILL_PATTERN_ID_PARAM, fetherH);
                            }
                        }

                        tran.Commit();
                    }
                    catch
                    {
                        // Only phase two is undone; the duplicated type from phase one stays in
                        // the document and is still returned below.
                        tran.RollBack();
                    }
                }
            }
            // Null comes back only when the brick type is missing or phase one failed.
            return wallType;
        }

        /// <summary>
        /// Gets or creates a column type. Rectangular names use the converted sizes, for example
        /// "300 x 400 mm"; circular names use "&lt;dD&gt;mm 直径".
        /// </summary>
        public static FamilySymbol NewColumnType(UIApplication app, double dD, double dW, bool bIsCir)
        {
            // In the rectangular case dD and dW come in internal units: CovertFromAPI turns them
            // into the numbers for the type name, and they are written to the depth and width
            // parameters unconverted.
            string sD = string.Format("{0:f0}", Unit.CovertFromAPI(app.ActiveUIDocument.Document, dD));
            string sW = string.Format("{0:f0}", Unit.CovertFromAPI(app.ActiveUIDocument.Document, dW));

            var sSymbolName = sD + " x " + sW + " mm";

            // These family names equal the .rfa base names, since a loaded family takes its file
            // name; the searches after LoadFamily depend on that.
            string sFamilyName = "TG-矩形柱";
            string sRfaFilePath = RECT_CLOUMN_RFA_PATH;

            if (bIsCir)
            {
                sRfaFilePath = CIRCLE_CLOUMN_RFA_PATH;
                sFamilyName = "TG-圆柱";
                // In the circular case dD is formatted as given, not through CovertFromAPI, and is
                // passed through CovertToAPI only when it is written to the diameter parameter.
                sD = string.Format("{0:f0}", dD);

                sSymbolName = sD + "mm 直径";
            }

            // The lookup order is: an existing type of this name; otherwise any type of the family
            // (loading the .rfa first if the family is absent); otherwise a duplicate of that type
            // with the sizes set.
            var columnFamilySymbol = FindFamilySymbol(app, sSymbolName, sFamilyName);
            if (columnFamilySymbol == null)
            {
                // Any existing type of the family serves as the template for Duplicate, so its
                // other parameter values carry over to the new type.
                FamilySymbol fs = GetFamilySymbol(app, sFamilyName);
                if (fs == null)
                {
                    // LoadFamily returns true whenever loading did not throw, so the searches that
                    // follow decide whether the family really arrived.
                    bool bResult = LoadFamily(app.ActiveUIDocument.Document, sRfaFilePath);
                    if (bResult == false)
                    {
                        return null;
                    }

                    // A freshly loaded family may already contain a type with the requested name,
                    // in which case that type is returned without duplicating.
                    columnFamilySymbol = FindFamilySymbol(app, sSymbolName, sFamilyName);
                    if (columnFamilySymbol != null)
                    {
                        return columnFamilySymbol;
                    }

                    // If the loaded family still has no type, fs stays null and the method returns
                    // null after this block.
                    fs = GetFamilySymbol(app, sFamilyName);
                }

                columnFamilySymbol = fs;

                if (fs != null)
                {
                    // This transaction has no try/catch, so an exception from Duplicate or SetPara
                    // propagates to the caller.
                    Transaction tr = new Transaction(app.ActiveUIDocument.Document, "create");

                    tr.Start();
                    columnFamilySymbol = fs.Duplicate(sSymbolName) as FamilySymbol;
                    if (bIsCir)
                    {
                        SetPara(columnFamilySymbol, "直径", Unit.CovertToAPI(dD, app.ActiveUIDocument.Document));
                    }
                    else
                    {
                        // SetPara returns false without error when the family lacks a parameter of
                        // that name, and the template's value then stays.
                        SetPara(columnFamilySymbol, "深度", dD);
                        SetPara(columnFamilySymbol, "宽度", dW);
                    }
                    tr.Commit();
                }
            }

            return columnFamilySymbol;
        }

        /// <summary>
        /// Measures the wall direction from +X, with the angle taken about -Z. It returns 1 when
        /// that angle lies strictly between 90 and 270 degrees, otherwise 0.
        /// </summary>
        public static int GetOpeningWay(Wall wall)
        {
            var ptS = GetWallStart(wall);
            var ptE = GetWallEnd(wall);
            var v = ptE - ptS;
            // Measuring from v to +X about -Z equals measuring from +X to v about +Z, a
            // counter-clockwise angle in [0, 2π). A wall along -X gives π and returns 1; along +Y
            // it gives exactly π/2 and returns 0; along -Y it gives exactly 3π/2 and returns 0.
            var angle = v.AngleOnPlaneTo(XYZ.BasisX, XYZ.BasisZ.Negate());

            if (angle > Math.PI / 2 && angle < Math.PI * 3 / 2)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Gets or creates a door or window type named "&lt;dL&gt; x &lt;dH&gt; mm". An empty
        /// strFamilyName selects a built-in family by eOpenType. Otherwise strFamilyName is a path
        /// without ".rfa", and its last segment is the family name.
        /// </summary>
        public static FamilySymbol NewOpeningType(UIApplication app, double dL, double dH, double dMainDoor, double dWinDoorWinHeight,//family 型命名
                                                  TgOpenType eOpenType, string strFamilyName = "")
        {
            // dL and dH appear unconverted in the name and go through CovertToAPI when written, so
            // 1500 and 2100 give 1500 x 2100 mm. Every family uses the same name pattern, so the
            // family name is part of the lookup below.
            string sTypeName = string.Format("{0:F0}", dL) + " x " + string.Format("{0:F0}", dH) + " mm";
            string strRfaName = ""; //family 命名
            string strFamilyKindName = ""; //Family
            if (strFamilyName == "")
            {
                // eWindoor sets no .rfa name, so it works only when its family is already in the
                // document. Otherwise LoadFamily gets an empty name, GetRfaFilePath points at the
                // folder itself, File.Exists fails, and the method returns null.
                switch (eOpenType)
                {
                    case TgOpenType.eWindow:
                        strRfaName = OPENING_RFA_PATH;
                        strFamilyKindName = "TG单扇平开窗";
                        break;
                    case TgOpenType.eDoor:
                        strRfaName = DOOR_RFA_PATH;
                        strFamilyKindName = "TG单开门";
                        break;
                    case TgOpenType.eDoorDouble:
                        strRfaName = DOOR2_RFA_PATH;
                        strFamilyKindName = "TG平开双扇门";
                        break;
                    case TgOpenType.eOutWindow:
                        strRfaName = BAY_WIN_RFA_PATH;
                        strFamilyKindName = "TG凸窗";
                        break;
                    case TgOpenType.eWindoor:
                        strFamilyKindName = "TG平开双扇门";
                        break;
                }
            }
            else
            {
                strRfaName = strFamilyName + ".rfa";
                // With no backslash, iPos is -1 and the whole string is the family name; that
                // string plus .rfa is then used as the path.
                var iPos = strFamilyName.LastIndexOf("\\");
                strFamilyKindName = strFamilyName.Substring(iPos + 1, strFamilyName.Length - iPos - 1);
            }
            // The type is matched by name and family together, so equal sizes in different
            // families give separate types.
            var familySymbol = FindFamilySymbol(app, sTypeName, strFamilyKindName);
            if (familySymbol == null)
            {
                FamilySymbol fs = GetFamilySymbol(app, strFamilyKindName);
                if (fs == null)
                {
                    // Custom families are loaded from the given path as is. Built-in ones are
                    // looked up in the add-in's family folder.
                    bool bResult = LoadFamily(app.ActiveUIDocument.Document, strRfaName, strFamilyName != "");
                    if (bResult == false)
                    {
                        return null;
                    }

                    // A newly loaded family may already hold a type with this size name; it is
                    // then used as it is, without any parameter being set.
                    familySymbol = FindFamilySymbol(app, sTypeName, strFamilyKindName);
                    if (familySymbol != null)
                    {
                        return familySymbol;
                    }
                    fs = GetFamilySymbol(app, strFamilyKindName);
                }

                familySymbol = fs;
                if (fs != null)
                {
                    var tr = new Transaction(app.ActiveUIDocument.Document, "create");
                    try
                    {
                        // Parameter writes need an open transaction, so they happen in the same
                        // one as Duplicate; a failure in any of them rolls back the new type as
                        // well.
                        tr.Start();
                        familySymbol = fs.Duplicate(sTypeName) as FamilySymbol;
                        //  以下设置参数
                        switch (eOpenType)
                        {
                            // Bay windows get width and height only; dMainDoor and
                            // dWinDoorWinHeight play no part for them.
                            case TgOpenType.eOutWindow:
                                {
                                    SetPara(familySymbol, "粗略宽度", Unit.CovertToAPI(dL, app.ActiveUIDocument.Document));
                                    SetPara(familySymbol, "高度", Unit.CovertToAPI(dH, app.ActiveUIDocument.Document));
                                }
                                break;
                            // All three kinds write the same three parameters; a family lacking
                            // one, such as a window without a main-leaf width, keeps its default
                            // because SetPara just returns false.
                            case TgOpenType.eDoor:
                            case TgOpenType.eDoorDouble:
                            case TgOpenType.eWindow:
                                {
                                    SetPara(familySymbol, "宽度", Unit.CovertToAPI(dL, app.ActiveUIDocument.Document));
                                    // The main leaf width is set as dL - dMainDoor. For example,
                                    // 1500 and 600 give 900.
                                    SetPara(familySymbol, "主门宽度",
                                            Unit.CovertToAPI(dL - dMainDoor, app.ActiveUIDocument.Document));
                                    SetPara(familySymbol, "高度", Unit.CovertToAPI(dH, app.ActiveUIDocument.Document));
                                }
                                break;
                            // For eWindoor, dMainDoor is the door part and the rest of dL is the
                            // window part. For example, dL 2400 and dMainDoor 900 give a 1500
                            // window width.
                            case TgOpenType.eWindoor:
                                {
                                    SetPara(familySymbol, "L_门高度", Unit.CovertToAPI(dH, app.ActiveUIDocument.Document));
                                    SetPara(familySymbol, "L_门宽度",
                                            Unit.CovertToAPI(dMainDoor, app.ActiveUIDocument.Document));
                                    SetPara(familySymbol, "L_窗宽度",
                                            Unit.CovertToAPI(dL - dMainDoor, app.ActiveUIDocument.Document));
                                    SetPara(familySymbol, "L_窗户高度",
                                            Unit.CovertToAPI(dWinDoorWinHeight, app.ActiveUIDocument.Document));

                                }
                                break;
                        }

                        tr.Commit();
                    }
                    catch (Exception)
                    {
                        tr.RollBack();
                    }
                }
            }

            // Null is returned when the family cannot be found or loaded, or has no types.
            return familySymbol;
        }

        //按名字查找族

        public static FamilySymbol FindFamilySymbol(UIApplication app, string symbolName)
        {
            // WhereElementIsElementType keeps every type element, such as wall, view-family and
            // family types, not only FamilySymbols.
            var filter = new FilteredElementCollector(app.ActiveUIDocument.Document);
            // Matches any element type by name, so a non-FamilySymbol match returns null.
            filter.WhereElementIsElementType();
            var elements = from element in filter where element.Name == symbolName select element;

            // Count() runs the query over the whole collector and First() runs it again. The name
            // comparison is exact and case-sensitive.
            if (elements.Count() < 1)
            {
                return null;
            }

            // Only the first match in collector order is looked at, so a FamilySymbol with the
            // same name further on is never reached.
            Element element1 = elements.First();
            return element1 as FamilySymbol;
        }

        //按名字查找族
        public static FamilySymbol FindFamilySymbol(UIApplication app, string sSymbolName, string sFamilyName)
        {
            var filter = new FilteredElementCollector(app.ActiveUIDocument.Document);
            filter.OfClass(typeof(FamilySymbol));
            foreach (Element element in filter)
            {
                FamilySymbol symbol = element as FamilySymbol;
                // Both names must match. string.CompareTo is culture-sensitive, so equality
                // follows current-culture comparison rather than the ordinal == used by
                // GetWallType.
                if (symbol.Name.CompareTo(sSymbolName) == 0 && symbol.Family.Name.CompareTo(sFamilyName) == 0)
                {
                    return symbol;
                }
            }
            // Null means that family has no type of that name; this overload never loads anything.
            return null;
        }

        /// <summary>
        /// Accepts a family name or an .rfa path and strips the directory and extension:
        /// "C:\\x\\Door.rfa" becomes "Door". If the family is absent, it loads it from the add-in's
        /// family folder. An empty sFamilySymbol returns the first type of the family.
        /// </summary>
        public static FamilySymbol FindFamilySymbol(UIApplication app, Document doc, string sFamilyName,
                                                     string sFamilySymbol = "")
        {
            // sRfaPath keeps the caller's text but is overwritten before any load, so a directory
            // in sFamilyName only affects which family name is sought.
            string sRfaPath = sFamilyName;
            int iPos = sFamilyName.LastIndexOf("\\");
            if (iPos != -1)
            {
                var iLen = sFamilyName.Count();
                string sTmp = sFamilyName.Substring(iPos + 1, iLen - iPos - 1);
                sFamilyName = sTmp;
            }

            // The extension is cut at the last dot, so A.B.rfa becomes A.B, but a bare name
            // containing a dot, such as Door.v2, also loses its tail and becomes Door.
            iPos = sFamilyName.LastIndexOf(".");
            if (iPos != -1)
            {
                var iLen = sFamilyName.Count();
                string sTmp = sFamilyName.Substring(0, iPos);
                sFamilyName = sTmp;
            }

            // The searches use the active document while loading uses doc, so both must be the
            // same document for the search after loading to see the new family.
            var filter = new FilteredElementCollector(app.ActiveUIDocument.Document);
            filter.OfClass(typeof(Family));
            Family family = null;
            foreach (Family f in filter)
            {
                if (f.Name.CompareTo(sFamilyName) == 0)
                {
                    family = f;
                    break;
                }
            }

            if (family == null)
            {
                // Only the add-in family folder is tried, with the stripped name plus .rfa.
                string rfaPath = GetRfaFilePath(sFamilyName + ".rfa");
                if (rfaPath == null)
                {
                    return null;
                }
                sRfaPath = rfaPath;

      
                    // This starts its own transaction, so no other transaction may be open on doc.
                    Transaction trans = new Transaction(doc, "Load rfa file");
                    bool bResult = false;
                try
                {
                    trans.Start();
                    // Document.LoadFamily returns false when the family was not loaded, for
                    // example when it is already present.
                    bResult = doc.LoadFamily(sRfaPath);
                    trans.Commit();
                }
                catch (Exception)
                {
                    trans.RollBack();
                    DeleteRfaFile(rfaPath);
                    return null;
                }

                // DeleteRfaFile is given the resolved path after every attempt, whether the load
                // succeeded or not.
                DeleteRfaFile(rfaPath);

                    // Unlike LoadFamily, this overload checks the Document.LoadFamily result and
                    // stops when it is false.
                    if (bResult == false)
                    {
                        return null;
                    }

                    filter = new FilteredElementCollector(app.ActiveUIDocument.Document);
                    filter.OfClass(typeof(Family));
                    // The family is searched again because LoadFamily(string) does not return the
                    // loaded family.
                    foreach (Family f in filter)
                    {
                        if (f.Name.CompareTo(sFamilyName) == 0)
                        {
                            family = f;
                            break;
                        }
                    }

                    if (family == null)
                    {
                        return null;
                    }
                
            }

            filter = new FilteredElementCollector(app.ActiveUIDocument.Document);
            filter.OfClass(typeof(FamilySymbol));
            FamilySymbol symbol = null;
            // With an empty sFamilySymbol, the first type of the family in collector order is
            // returned. Otherwise the type name must match exactly, and if it is missing the
            // result is null.
            foreach (FamilySymbol s in filter)
            {
                if (s.Family.Name.CompareTo(sFamilyName) == 0)
                {
                    if (sFamilySymbol == "" || sFamilySymbol == s.Name)
                    {
                        symbol = s;
                        break;
                    }
                }
            }

            return symbol;
        }

        //加载族

        public static bool LoadFamily(Document doc, string sRfa, bool isFullName = false)
        {
            // With isFullName true the path is used as given and not checked for existence.
            // Otherwise only the add-in family folder is tried, and a missing file returns false.
            string rfaPath = isFullName ? sRfa : GetRfaFilePath(sRfa);
            if (rfaPath == null)
            {
                return false;
            }
            string sRfaPath = rfaPath;
       

            Transaction trans = new Transaction(doc, "Load rfa file :" + sRfaPath);

        try
        {
            trans.Start();
            // The bool from Document.LoadFamily is not checked, so true here means no exception
            // was thrown, even when the family was already loaded; callers search again
            // afterwards.
            doc.LoadFamily(sRfaPath);
            trans.Commit();
        }
        catch (Exception)
        {
            trans.RollBack();
            DeleteRfaFile(rfaPath);
            return false;
        }

            DeleteRfaFile(rfaPath);
            return true;
        }

        //获取族
        public static FamilySymbol GetFamilySymbol(UIApplication app, string sFamilyName)
        {
            // Returns the first type of the family in collector order, or null. NewColumnType and
            // NewOpeningType duplicate it, so its parameter values seed the new type.
            var filter = new FilteredElementCollector(app.ActiveUIDocument.Document);
            filter.OfClass(typeof(FamilySymbol));
            foreach (Element element in filter)
            {
                FamilySymbol symbol = element as FamilySymbol;
                if (symbol.Family.Name.CompareTo(sFamilyName) == 0)
                {
                    return symbol;
                }
            }
            return null;
        }

        /// <summary>
        /// A family counts only if at least one of its types is in bltCate; the name comparison is
        /// exact and case-sensitive.
        /// </summary>
        public static bool IsIncludeFamily(Document doc, string sFamilyName, BuiltInCategory bltCate)
        {
            FilteredElementCollector filter = new FilteredElementCollector(doc);
            filter.OfClass(typeof(FamilySymbol));
            filter.OfCategory(bltCate);

            FilteredElementIterator fItera = filter.GetElementIterator();
            // Reset puts the iterator before the first element, so MoveNext starts from the
            // beginning.
            fItera.Reset();

            Element eFamily = null;
            Family family = null;
            while (fItera.MoveNext())
            {
                eFamily = fItera.Current;
                family = (eFamily as FamilySymbol).Family;

                if (family.Name == sFamilyName)
                    return true;
            }

            return false;
        }

        //获取柱的类型
        public static FamilySymbol GetColumnType(UIApplication app, string sTypeName)
        {
            var collectorall = new FilteredElementCollector(app.ActiveUIDocument.Document);
            var collectionmech =
                collectorall.OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_Columns)
                .ToElements();

            FamilySymbol cType = null;

            // There is no break: when several column families have a type with this name, the last
            // one in collector order is returned.
            foreach (Element element in collectionmech)
            {
                var symbol = element as FamilySymbol;
                if (symbol.Name == sTypeName)
                {
                    cType = symbol;
                }
            }

            return cType;
        }

        public static void NewGrid(UIApplication app, Line line, string sName)
        {
            // No transaction is started here; the caller must hold one for NewGrid and the rename
            // to succeed.
            var grid = app.ActiveUIDocument.Document.Create.NewGrid(line);
            grid.Name = sName;
        }

        public static void ShowElementInfo(Element element)
        {
            if (element == null)
            {
                Trace.WriteLine("null");
                return;
            }
            // IntegerValue gives the id as an int for display.
            int iId = element.Id.IntegerValue;
            int iFamilyId = element.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM).AsElementId().IntegerValue;

            string strType = null;
            string sName = null;

            sName = element.Name;

            Parameter p = element.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_NAME);
            if (p != null) strType = p.AsString();

            const BuiltInParameter value = BuiltInParameter.ELEM_CATEGORY_PARAM;
            // The category id is cast to BuiltInCategory, so built-in categories print as their
            // enum name and any other id prints as a number.
            var blType = (BuiltInCategory)element.get_Parameter(value).AsElementId().IntegerValue;

            string str = null;
            // str starts as null, and concatenation treats null as empty, so the text begins with
            // a newline.
            str = str + "\nType: " + element.GetType().FullName;
            str = str + "\nName: " + strType + ":" + sName;
            str = str + "\nId: " + iId;
            str = str + "\nCategory: " + blType;
            str = str + "\nFamilyId: " + iFamilyId;
            TaskDialog.Show("Revit", str);
        }

        public static WallType GetWallType(UIApplication app, string sTypeName)
        {
            var doc = app.ActiveUIDocument.Document;
            WallType wallType = null;
            var collectorall = new FilteredElementCollector(doc);
            var collectionmech = collectorall.OfClass(typeof(WallType)).ToElements();

            // Returns the first wall type whose name equals sTypeName using ordinal,
            // case-sensitive ==. NewWallType and Test treat null as "not found".
            foreach (Element element in collectionmech)
            {
                wallType = element as WallType;
                if (wallType.Name == sTypeName)
                {
                    return wallType;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a closed loop in the vertical plane of the centerline: bottom, up the right side,
        /// across the top, down the left. dHeight is an absolute Z, not an offset.
        /// </summary>
        public static CurveArray MakeCurves(UIApplication app, Line centerline, double dHeight)
        {
            // For a centerline (0,0,0)-(10,0,0) and dHeight 3, the array holds the centerline,
            // (10,0,0)-(10,0,3), (10,0,3)-(0,0,3) and (0,0,0)-(0,0,3); the last one runs upward
            // from the start point.
            var curveArray = app.Application.Create.NewCurveArray();

            var ptE = centerline.GetEndPoint(1);
            // A centerline already at Z = dHeight would make this line zero-length, which
            // Line.CreateBound rejects.
            var lineRight = Line.CreateBound(ptE, new XYZ(ptE.X, ptE.Y, dHeight));

            var ptS = centerline.GetEndPoint(0);
            var lineLeft = Line.CreateBound(ptS, new XYZ(ptS.X, ptS.Y, dHeight));

            var lineTop = Line.CreateBound(lineRight.GetEndPoint(1), lineLeft.GetEndPoint(1));

            curveArray.Append(centerline);
            curveArray.Append(lineRight);
            curveArray.Append(lineTop);
            curveArray.Append(lineLeft);

            return curveArray;
        }

        /// <summary>
        /// Offsets the line in plan to its left (rotating the direction +90 degrees about Z) by
        /// distance, keeping the Z values. For example, (0,0)-&gt;(10,0) with distance 2 gives
        /// (0,2)-&gt;(10,2). Distances below 0.001, including negatives, return the input line
        /// unchanged.
        /// </summary>
        public static Line GetOffsetLine(Line inLine, double distance)
        {
            if (distance < 0.001)
            {
                return inLine;
            }

            var temp = inLine.GetEndPoint(1) - inLine.GetEndPoint(0);
            // Only X and Y count toward the length, so a purely vertical line gives tempL = 0.
            var tempL = Math.Sqrt(-temp.Y * -temp.Y + temp.X * temp.X);
            // tempcosa is distance over the plan length, so (-dy, dx) times it is the
            // perpendicular of length distance. For (0,0)->(10,0) and 2, tempcosa is 0.2 and the
            // shift is (0,2,0).
            var tempcosa = distance / tempL;
            var tempxyz = new XYZ(-temp.Y * tempcosa, temp.X * tempcosa, 0);

            // Despite the names, ptE is the new start and ptS the new end, so the offset line
            // keeps the input's direction.
            var ptE = inLine.GetEndPoint(0) + tempxyz;
            var ptS = inLine.GetEndPoint(1) + tempxyz;

            var outLine = Line.CreateBound(ptE, ptS);

            return outLine;
        }

        /// <summary>
        /// Reads the key from WinDoorExport.ini in the parent of the add-in folder. The buffer is
        /// 100 chars, so longer values are cut. It returns false and leaves strValue unchanged when
        /// the result is empty, including when the default is empty.
        /// </summary>
        public static bool GetValueFromIni(string strKind, string strKey, string strDefault,//读配置文件
                                     ref string strValue)
        {
            // For an assembly in C:\A\B\x.dll this reads C:\A\WinDoorExport.ini.
            string path = GetTgRevitPath() + "\\WinDoorExport.ini";
            var temp = new StringBuilder(100);
            // A missing file or key copies strDefault into the buffer, so a non-empty default
            // still makes this return true.
            int i = GetPrivateProfileString(strKind, strKey, strDefault, temp, 100, path);
            if (i <= 0)
            {
                return false;
            }
            strValue = temp.ToString();
            return true;
        }

        /// <summary>
        /// Returns the parent of the folder holding this assembly, without a trailing backslash.
        /// </summary>
        public static string GetTgRevitPath()
        {
            string path = Assembly.GetExecutingAssembly().Location;
            // GetDirectoryName drops the file name, giving C:\A\B; cutting at the last separator
            // then gives C:\A.
            path = Path.GetDirectoryName(path);
            int iPos = path.LastIndexOf(Path.DirectorySeparatorChar);
            string sPath = path.Substring(0, iPos);
            return sPath;
        }


        public static string GetValueFromXml(XmlNode sXml, string sPath)
        {
            // sPath is an XPath relative to sXml; with several matches only the first is read.
            if (sXml.SelectSingleNode(sPath) == null)
            {
                return null;
            }
            string returnValue = null;
            // FirstChild is normally the text node, so Value is the element's text, which is then
            // trimmed; an element with no children returns null.
            XmlNode nextValue = sXml.SelectSingleNode(sPath).FirstChild;
            if (nextValue != null)
            {
                returnValue = nextValue.Value;
                returnValue = returnValue.Trim();
            }
            return returnValue;
        }

        public static List<string> GetValuesFromXml(XmlNode sXml, string sPath)
        {
            // With no match this returns null, not an empty list, so callers must test for null.
            if (sXml.SelectSingleNode(sPath) == null)
            {
                return null;
            }
            // Each match adds its first child's trimmed value, in document order.
            XmlNodeList nodeList = sXml.SelectNodes(sPath);
            if (nodeList == null)
            {
                return null;
            }
            var listVal = new List<string>();
            String sVal = null;
            foreach (XmlNode node in nodeList)
            {
                sVal = node.FirstChild.Value;
                sVal = sVal.Trim();
                listVal.Add(sVal);
            }
            return listVal;
        }

        /// <summary>
        /// Splits at the first comma only. For "1,2,3", the second value would be "2,3" and Convert
        /// throws.
        /// </summary>
        public static bool GetDoubleFromString(string sVal, ref double dVal1, ref double dVal2)
        {
            int iPos = sVal.IndexOf(',');
            if (iPos == -1)
            {
                return false;
            }
            string sTmp = sVal.Substring(0, iPos);
            int iEnd = sVal.Length;

            string sTmp1 = sVal.Substring(iPos + 1, iEnd - iPos - 1);
            dVal1 = Convert.ToDouble(sTmp);
            dVal2 = Convert.ToDouble(sTmp1);

            return true;
        }

        /// <summary>
        /// If several parameters share the name, the last one found is written. The GetPara by-name
        /// overloads take the first.
        /// </summary>
        public static bool SetPara(Element elem, string sParName, double value)
        {
            var parms = elem.Parameters;
            Parameter para = null;
            // All parameters are scanned because the match compares the display name of each
            // definition, which is not unique on every element.
            foreach (Parameter p in parms)
            {
                if (p.Definition.Name == sParName)
                {
                    para = p;
                }
            }

            if (para == null)
            {
                return false;
            }

            if (para.IsReadOnly == false)
            {
                // The result of Set is not checked, so true means a writable parameter was found,
                // not that the value was accepted. Set also needs an open transaction.
                para.Set(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same lookup as the double overload; the string is written as it is.
        /// </summary>
        public static bool SetPara(Element elem, string sParName, string value)
        {
            var parms = elem.Parameters;
            Parameter para = null;
            foreach (Parameter p in parms)
            {
                if (p.Definition.Name == sParName)
                {
                    para = p;
                }
            }

            if (para == null)
            {
                return false;
            }

            if (para.IsReadOnly == false)
            {
                para.Set(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stops at the first name match. AsDouble returns the value in Revit internal units, so
        /// lengths come back in feet.
        /// </summary>
        public static bool GetPara(Element elem, string sParName, ref double value)
        {
            var parms = elem.Parameters;
            Parameter para = null;
            foreach (Parameter p in parms)
            {
                if (p.Definition.Name == sParName)
                {
                    para = p;
                    break;
                }
            }

            if (para == null)
            {
                return false;
            }

            value = para.AsDouble();

            return true;
        }

        /// <summary>
        /// The built-in overloads look up by id instead of by display name, so localized or
        /// repeated names do not affect them; a missing parameter leaves value unchanged and
        /// returns false.
        /// </summary>
        public static bool GetPara(Element elem, BuiltInParameter parameterId, ref double value)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return false;
            }

            value = para.AsDouble();

            return true;
        }

        /// <summary>
        /// Same lookup as the double overload; integer storage also covers yes/no parameters, which
        /// take 0 or 1.
        /// </summary>
        public static bool SetPara(Element elem, string sParName, int value)
        {
            var parms = elem.Parameters;
            Parameter para = null;
            foreach (Parameter p in parms)
            {
                if (p.Definition.Name == sParName)
                {
                    para = p;
                }
            }

            if (para == null)
            {
                return false;
            }

            if (para.IsReadOnly == false)
            {
                para.Set(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// AsInteger returns the stored integer, such as 0 or 1 for a yes/no parameter.
        /// </summary>
        public static bool GetPara(Element elem, string sParName, ref int value)
        {
            var parms = elem.Parameters;
            Parameter para = null;
            foreach (Parameter p in parms)
            {
                if (p.Definition.Name == sParName)
                {
                    para = p;
                    break;
                }
            }

            if (para == null)
            {
                return false;
            }

            value = para.AsInteger();

            return true;
        }

        public static bool GetPara(Element elem, BuiltInParameter parameterId, ref int value)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return false;
            }

            value = para.AsInteger();

            return true;
        }

        public static bool GetPara(Element elem, BuiltInParameter parameterId, ref string value)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return false;
            }

            // value is overwritten with whatever AsString returns whenever the parameter exists.
            value = para.AsString();

            return true;
        }

        public static bool GetPara(Element elem, BuiltInParameter parameterId, ref ElementId value)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return false;
            }

            value = para.AsElementId();

            return true;
        }

        public static bool SetPara(Element elem, BuiltInParameter parameterId, double value)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return false;
            }

            if (para.IsReadOnly == false)
            {
                para.Set(value);
                return true;
            }

            return false;
        }

        public static bool SetPara(Element elem, BuiltInParameter parameterId, int value)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return false;
            }

            if (para.IsReadOnly == false)
            {
                para.Set(value);
                return true;
            }

            return false;
        }

        public static bool SetPara(Element elem, BuiltInParameter parameterId, string value)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return false;
            }

            if (para.IsReadOnly == false)
            {
                para.Set(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// NewWallType uses this overload to set the coarse fill pattern by element id.
        /// </summary>
        public static bool SetPara(Element elem, BuiltInParameter parameterId, ElementId value)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return false;
            }

            if (para.IsReadOnly == false)
            {
                para.Set(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stops at the first parameter with this name, like the GetPara by-name overloads, and
        /// returns null when none exists.
        /// </summary>
        public static ElementId GetParaElementId(Element elem, string sParName)
        {
            var parms = elem.Parameters;
            Parameter para = null;
            foreach (Parameter p in parms)
            {
                if (p.Definition.Name == sParName)
                {
                    para = p;
                    break;
                }
            }

            if (para == null)
            {
                return null;
            }

            return para.AsElementId();
        }

        public static ElementId GetParaElementId(Element elem, BuiltInParameter parameterId)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return null;
            }

            return para.AsElementId();
        }

        /// <summary>
        /// Parses "x,y,z" in display units and converts each part to internal units. If the first
        /// or second comma is missing or leads the string, the remaining values stay 0. Numbers are
        /// parsed with the current culture.
        /// </summary>
        public static XYZ GetptFormXml(string sSrc, Document doc)
        {
            String s = null;
            double dx = 0, dy = 0, dz = 0;
            sSrc = sSrc.Trim();
            // nPos > 0 also rejects a leading comma, so ",2,3" gives (0,0,0).
            int nPos = sSrc.IndexOf(",");
            if (nPos > 0)
            {
                s = sSrc.Substring(0, nPos);
                dx = Unit.CovertToAPI(Convert.ToDouble(s), doc);
                sSrc = sSrc.Substring(nPos + 1);
                nPos = sSrc.IndexOf(",");
                if (nPos > 0)
                {
                    s = sSrc.Substring(0, nPos);
                    dy = Unit.CovertToAPI(Convert.ToDouble(s), doc);
                    sSrc = sSrc.Substring(nPos + 1);
                    // Everything after the second comma is taken as z, so a fourth value, as in
                    // "1,2,3,4", makes Convert throw FormatException.
                    dz = Unit.CovertToAPI(Convert.ToDouble(sSrc), doc);
                }
            }

            var pt = new XYZ(dx, dy, dz);
            return pt;
        }

        /// <summary>
        /// Same as GetptFormXml, but with no unit conversion.
        /// </summary>
        public static XYZ StringToXYZ(string sXYZ)
        {
            String s = null;
            double dx = 0, dy = 0, dz = 0;
            sXYZ = sXYZ.Trim();
            // With only one comma, only x is parsed: "5,6" gives (5,0,0) because the 6 is never
            // read.
            int nPos = sXYZ.IndexOf(",");
            if (nPos > 0)
            {
                s = sXYZ.Substring(0, nPos);
                dx = Convert.ToDouble(s);
                sXYZ = sXYZ.Substring(nPos + 1);
                nPos = sXYZ.IndexOf(",");
                if (nPos > 0)
                {
                    s = sXYZ.Substring(0, nPos);
                    dy = Convert.ToDouble(s);
                    s = sXYZ.Substring(nPos + 1);
                    dz = Convert.ToDouble(s);
                }
            }

            var pt = new XYZ(dx, dy, dz);
            return pt;
        }

        public static ModelCurve MakeLine(UIApplication app, XYZ ptA, XYZ ptB)
        {
            var doc = app.ActiveUIDocument.Document;
            var line = Line.CreateBound(ptA, ptB); //创建线段
            var nor = ptA.CrossProduct(ptB);
            // The cross product is overwritten, so the sketch plane is always horizontal through
            // ptB.
            nor = XYZ.BasisZ;
            // The line must lie in this horizontal plane, so ptA and ptB need the same Z;
            // NewModelCurve rejects a curve that is off its sketch plane.
            var plane = app.Application.Create.NewPlane(nor, ptB);
            var sketch = SketchPlane.Create(doc, plane);
            // Family documents create through FamilyCreate and project documents through Create;
            // both need an open transaction.
            var aline = doc.IsFamilyDocument ? doc.FamilyCreate.NewModelCurve(line, sketch)
                                             : doc.Create.NewModelCurve(line, sketch);
            return aline;
        }

        public static XYZ MidPt(XYZ ptS, XYZ ptE)
        {
            // Componentwise average; GetArc computes the same point as (pt1 + pt2) * 0.5.
            return new XYZ((ptS.X + ptE.X) * 0.5, (ptS.Y + ptE.Y) * 0.5,
                               (ptS.Z + ptE.Z) * 0.5);
        }

        public static Arc CreateArc(UIApplication app, XYZ ptS, XYZ ptE, double dAngle)
        {
            // Only reorders the arguments for GetArc.
            return GetArc(ptS, ptE, dAngle, app);
        }

        /// <summary>
        /// Picks a plane normal to X when the ends share X, normal to Y when they share Y, and
        /// horizontal otherwise. Exact comparisons are used, with no tolerance.
        /// </summary>
        public static SketchPlane NewSketchPlanePassLine(Line aline, UIApplication app)
        {
            XYZ nor;
            // A vertical line shares both X and Y, so it takes this first branch and gets a plane
            // normal to X.
            if (aline.GetEndPoint(0).X == aline.GetEndPoint(1).X)
            {
                nor = new XYZ(1, 0, 0);
            }
            else if (aline.GetEndPoint(0).Y == aline.GetEndPoint(1).Y)
            {
                nor = new XYZ(0, 1, 0);
            }
            else
            {
                nor = new XYZ(0, 0, 1);
            }

            // The plane passes through the start point, so in the first two cases it contains the
            // whole line: (0,0,0)-(0,5,2) gives normal X, and (0,0,0)-(5,0,2) gives normal Y.
            var pt = aline.GetEndPoint(0);

            var plane = app.Application.Create.NewPlane(nor, pt);
            var sketch = SketchPlane.Create(app.ActiveUIDocument.Document, plane);
            return sketch;
        }

        /// <summary>
        /// Requires both "DORLIB2D" and a '0' in the upper-cased name. The 8 characters starting at
        /// the first '0' must parse as an integer, otherwise Convert or Substring throws.
        /// </summary>
        public static bool IsDoubleDoor(string sBlkNum)
        {
            // Upper-casing makes the prefix check case-insensitive.
            sBlkNum = sBlkNum.ToUpper();
            int iPos = sBlkNum.IndexOf("0");
            int iPos1 = sBlkNum.IndexOf("DORLIB2D");

            if (iPos == -1 || iPos1 == -1)
            {
                return false;
            }

            sBlkNum.Substring(iPos);
            // For DORLIB2D00000012 the first '0' is at index 8, the next 8 chars are 00000012,
            // which parses to 12, found in the table, so the result is true. The first '0'
            // anywhere in the string is used, even one before the prefix.
            int iBlkNum = Convert.ToInt32(sBlkNum.Substring(iPos, 8));
            int[] arrDoubleDoor = {
	                                  2, 4, 11, 12, 13, 15, 18, 21, 39, 116, 120, 141, 142, 144, 145, 231
	                              };

            // 16 is the length of arrDoubleDoor.
            for (int i = 0; i < 16; i++)
            {
                if (iBlkNum == arrDoubleDoor[i])
                {
                    return true;
                }
            }
            return false;
        }

        public static void SetAttribute(XmlDocument xmlDoc, XmlNode xmlNode, string sName, string sVal)
        {
            XmlAttribute att = xmlDoc.CreateAttribute(sName);
            att.Value = sVal;
            // Appending an attribute whose name already exists on the node replaces the old one,
            // so calling twice with the same name keeps only the last value.
            xmlNode.Attributes.Append(att);
        }

        public static void SetContent(XmlNode xmlNode, string sVal)
        {
            // InnerText replaces all child nodes with one text node and escapes markup characters.
            xmlNode.InnerText = sVal;
        }

        /// <summary>
        /// Values are formatted with the current culture, so the output is read back correctly only
        /// under the same culture.
        /// </summary>
        public static string XYZtoString(XYZ pt)
        {
            // The indexer reads X, Y and Z by index 0 to 2. Under a dot-decimal culture, (1, 2.5,
            // 0) prints as 1,2.5,0, which StringToXYZ parses back.
            string s = pt[0] + "," + pt[1] + "," + pt[2];

            return s;
        }

        public static XYZ TransformPoint(XYZ point, Transform transform)
        {
            double x = point.X;
            var y = point.Y;
            var z = point.Z;

            XYZ basisX = transform.get_Basis(0);
            XYZ basisY = transform.get_Basis(1);
            XYZ basisZ = transform.get_Basis(2);
            XYZ origin = transform.Origin;

            // Computes origin + x*BasisX + y*BasisY + z*BasisZ, the same result as
            // Transform.OfPoint. A 90-degree rotation about Z has BasisX (0,1,0) and BasisY
            // (-1,0,0), so (1,0,0) maps to (0,1,0).
            double resultX = x * basisX.X + y * basisY.X + z * basisZ.X + origin.X;
            double resultY = x * basisX.Y + y * basisY.Y + z * basisZ.Y + origin.Y;
            double resultZ = x * basisX.Z + y * basisY.Z + z * basisZ.Z + origin.Z;

            return new XYZ(resultX, resultY, resultZ);
        }

        public static XYZ RotateBy(XYZ vtDir, XYZ vtNor, double dAngle)
        {
            // Adding to XYZ.Zero gives a new XYZ equal to vtDir.
            XYZ vt = XYZ.Zero + vtDir;
            //旋转矩阵变换

            Transform tm = Transform.CreateRotationAtPoint(vtNor, dAngle, XYZ.Zero);

            vt = TransformPoint(vt, tm);

            var vt0 = vt;
            // The result is normalized, so the input length is lost: (2,0,0) turned π/2 about Z
            // returns (0,1,0).
            vt0 = vt0.Normalize();
            return vt0;
        }

        /// <summary>
        /// Builds an arc from pt1 to pt2 that sweeps |dAngle| radians. pt0 starts at the chord
        /// midpoint and is moved along the chord's left normal to the arc's midpoint, which
        /// Arc.Create then uses as the point on the arc. A dAngle below 0.001 (zero or negative)
        /// puts the bulge on the other side.
        /// </summary>
        public static Arc GetArc(XYZ pt1, XYZ pt2, double dAngle, UIApplication app)
        {
            double dAngleTmp = Math.Abs(dAngle);

            // pt0 begins as the chord midpoint and is moved to become the arc's middle point.
            XYZ pt0 = (pt1 + pt2) * 0.5;
            double dL = pt1.DistanceTo(pt2);

            // For sweeps of roughly pi or more, the supplement angle is used and the midpoint lies
            // beyond the centre. The offset is then r + r*cos(a/2) instead of the sagitta r -
            // r*cos(a/2).
            if (dAngleTmp + 0.001 > Math.PI)
            {
                // The 0.001 tolerance sends sweeps just under π into this branch too; at exactly π
                // both formulas give a shift equal to the radius.
                dAngleTmp = 2 * Math.PI - dAngleTmp;
                // Rotating pt1 by 90 degrees about +Z around the midpoint gives the shift
                // direction; for pt1 (0,0,0) and pt2 (2,0,0) it is (0,-1,0).
                Transform tm = Transform.CreateRotationAtPoint(XYZ.BasisZ, Math.PI / 2, pt0);
                XYZ pt = TransformPoint(pt1, tm);
                XYZ vt = pt - pt0;
                vt = vt.Normalize();
                // dl is the radius: half the chord over sin(half angle). For example, chord 2 and
                // angle pi/2 give r = 1/sin(pi/4), about 1.414, and a sagitta of 1.414 - 1 =
                // 0.414.
                double dl = dL * 0.5 / Math.Sin(dAngleTmp * 0.5);
                // For chord 2 and dAngle 3π/2, the supplement is π/2, the radius is about 1.414
                // and the shift is 1.414 + 1 = 2.414 along vt.
                if (dAngle < 0.001)
                {
                    pt0 -= vt * (dl + dl * Math.Cos(dAngleTmp * 0.5));
                }
                else
                {
                    pt0 += vt * (dl + dl * Math.Cos(dAngleTmp * 0.5));
                }
            }
            else
            {
                // Rotating pt1 by 90 degrees about +Z around the midpoint gives the direction
                // perpendicular to the chord in plan.
                Transform tm = Transform.CreateRotationAtPoint(XYZ.BasisZ, Math.PI / 2, pt0);
                XYZ pt = TransformPoint(pt1, tm);
                XYZ vt = pt - pt0;
                vt = vt.Normalize();
                double dl = dL * 0.5 / Math.Sin(dAngleTmp * 0.5);
                // With pt1 (0,0,0), pt2 (2,0,0) and dAngle π/2, vt is (0,-1,0) and the shift of
                // 0.414 puts the middle point at (1,-0.414,0); dAngle -π/2 puts it at (1,0.414,0).
                if (dAngle < 0.001)
                {
                    pt0 -= vt * (dl - dl * Math.Cos(dAngleTmp * 0.5));
                }
                else
                {
                    pt0 += vt * (dl - dl * Math.Cos(dAngleTmp * 0.5));
                }
            }

            // Arc.Create takes the two ends and a point on the arc, so the shift of pt0 alone sets
            // the side and the sweep.
            var arc = Arc.Create(pt1, pt2, pt0);
            return arc;
        }

        /// <summary>
        /// Returns the arc's endpoints ordered so that start, mid and end run counter-clockwise
        /// about +Z. If the start-to-mid and mid-to-end angles do not add up to start-to-end (0.001
        /// tolerance), the ends are swapped and the method returns true.
        /// </summary>
        public static bool GetArcPoints(Arc arc, ref XYZ ptS, ref XYZ ptE)
        {
            bool bNeedRev = false;

            ptS = arc.GetEndPoint(0);
            ptE = arc.GetEndPoint(1);

            XYZ ptCenter = arc.Center;
            XYZ ptMid = arc.Evaluate(0.5, true);

            XYZ vt0 = ptS - ptCenter;
            XYZ vt1 = ptMid - ptCenter;
            XYZ vt2 = ptE - ptCenter;

            // AngleOnPlaneTo measures the counter-clockwise angle in [0, 2π) between the vectors
            // projected onto the XY plane, so the test suits arcs lying in horizontal planes.
            double dAngle0 = vt0.AngleOnPlaneTo(vt1, XYZ.BasisZ);
            double dAngle1 = vt1.AngleOnPlaneTo(vt2, XYZ.BasisZ);
            double dAngle2 = vt0.AngleOnPlaneTo(vt2, XYZ.BasisZ);

            // For a quarter circle about the origin from (1,0,0) to (0,1,0), start-to-mid and
            // mid-to-end are π/4 each and start-to-end is π/2, so nothing is swapped. Stored the
            // other way, from (0,1,0) to (1,0,0), the parts are 7π/4 each against 3π/2, so the
            // ends are swapped.
            if (Math.Abs(dAngle0 + dAngle1 - dAngle2) > 0.001)
            {
                XYZ pt = ptE;
                ptE = ptS;
                ptS = pt;
                bNeedRev = true;
            }
            return bNeedRev;
        }

        /// <summary>
        /// Same as GetArcPoints, but the turn is measured about the arc's own normal instead of +Z,
        /// so it also works for arcs not lying flat.
        /// </summary>
        public static bool GetArcPoints2(Arc arc, ref XYZ ptS, ref XYZ ptE)
        {
            bool bNeedRev = false;

            ptS = arc.GetEndPoint(0);
            ptE = arc.GetEndPoint(1);

            XYZ ptCenter = arc.Center;
            XYZ ptMid = arc.Evaluate(0.5, true);

            XYZ vt0 = ptS - ptCenter;
            XYZ vt1 = ptMid - ptCenter;
            XYZ vt2 = ptE - ptCenter;

            double dAngle0 = vt0.AngleOnPlaneTo(vt1, arc.Normal);
            double dAngle1 = vt1.AngleOnPlaneTo(vt2, arc.Normal);
            double dAngle2 = vt0.AngleOnPlaneTo(vt2, arc.Normal);

            if (Math.Abs(dAngle0 + dAngle1 - dAngle2) > 0.001)
            {
                XYZ pt = ptE;
                ptE = ptS;
                ptS = pt;
                bNeedRev = true;
            }

            return bNeedRev;
        }

        public static XmlNode GetLineXml(Line line, XmlDocument xmlDoc,
                                   Document doc, XmlNode xmlParent, bool bIncludeLineType = true)
        {
            if (bIncludeLineType)
            {
                // The Curve_type text differs between lines and arcs, which lets a reader of the
                // XML tell the two apart.
                XmlNode node = xmlDoc.CreateElement("Curve_type");
                SetAttribute(xmlDoc, node, "name", "线型"); // 属性名称
                node.InnerText = "直线"; // 属性值:line
                xmlParent.AppendChild(node);
            }

            XYZ ptS = line.GetEndPoint(0);
            // Endpoints go through Unit.CovertFromAPI and are written as x,y,z by XYZtoString, the
            // form GetptFormXml parses.
            ptS = Unit.CovertFromAPI(doc, ptS);
            XmlNode node1 = xmlDoc.CreateElement("Start_Point");
            SetAttribute(xmlDoc, node1, "name", "起点");
            node1.InnerText = XYZtoString(ptS);
            xmlParent.AppendChild(node1);

            XYZ ptE = line.GetEndPoint(1);
            ptE = Unit.CovertFromAPI(doc, ptE);
            XmlNode node2 = xmlDoc.CreateElement("End_Point");
            SetAttribute(xmlDoc, node2, "name", "终点");
            node2.InnerText = XYZtoString(ptE);
            xmlParent.AppendChild(node2);

            // The parent is returned for chaining; the child nodes are appended in a fixed order.
            return xmlParent;
        }

        /// <summary>
        /// Writes the centre, radius and start/end angles from +X about +Z, in display units. The
        /// ends are first put in counter-clockwise order.
        /// </summary>
        public static XmlNode GetArcXml(Arc arc, XmlDocument xmlDoc,
                                    Document doc, XmlNode xmlParent,
                                    bool bIncludeLineType = true)
        {
            if (bIncludeLineType)
            {
                XmlNode node = xmlDoc.CreateElement("Curve_type");
                SetAttribute(xmlDoc, node, "name", "线型"); // 属性名称
                node.InnerText = "弧线"; // 属性值:arc
                xmlParent.AppendChild(node);
            }

            XmlNode ndPt = xmlDoc.CreateElement("Center");
            SetAttribute(xmlDoc, ndPt, "name", "圆心点");
            XYZ pt = arc.Center;
            pt = Unit.CovertFromAPI(doc, pt);
            ndPt.InnerText = XYZtoString(pt);
            xmlParent.AppendChild(ndPt);

            double dRadiu = arc.Radius;
            dRadiu = Unit.CovertFromAPI(doc, dRadiu);
            XmlNode ndR = xmlDoc.CreateElement("Radius");
            SetAttribute(xmlDoc, ndR, "name", "半径");
            // Radius text comes from ToString, so it uses the current culture's decimal mark.
            ndR.InnerText = dRadiu.ToString();
            xmlParent.AppendChild(ndR);

            XYZ ptS = XYZ.Zero;
            XYZ ptE = XYZ.Zero;

            // The return value is ignored; only the reordered ends matter here.
            GetArcPoints(arc, ref ptS, ref ptE);

            XYZ vtN = XYZ.BasisZ;
            double dSA = 0.0;
            XYZ vt = ptS - arc.Center;
            // Angles are raw radians in [0, 2π) from AngleOnPlaneTo, not passed through the unit
            // helper like the centre and radius. An arc about the origin from (1,0) through (0,1)
            // to (-1,0) writes 0 and π.
            dSA = XYZ.BasisX.AngleOnPlaneTo(vt, vtN);

            XmlNode ndSA = xmlDoc.CreateElement("Start_Angle");
            SetAttribute(xmlDoc, ndSA, "name", "起始角度");
            ndSA.InnerText = dSA.ToString();
            xmlParent.AppendChild(ndSA);

            double dEA = 0.0;
            vt = ptE - arc.Center;
            dEA = XYZ.BasisX.AngleOnPlaneTo(vt, vtN);
            XmlNode ndEA = xmlDoc.CreateElement("End_Angle");
            SetAttribute(xmlDoc, ndEA, "name", "终止角度");
            ndEA.InnerText = dEA.ToString();
            xmlParent.AppendChild(ndEA);
            return xmlParent;
        }

        /// <summary>
        /// Uses the arc's ends as stored, without reordering, so the start/end angles follow the
        /// curve's own direction.
        /// </summary>
        public static XmlNode GetArcXml2(Arc arc, XmlDocument xmlDoc,
                                    Document doc, XmlNode xmlParent,
                                    bool bIncludeLineType = true)
        {
            if (bIncludeLineType)
            {
                XmlNode node = xmlDoc.CreateElement("Curve_type");
                SetAttribute(xmlDoc, node, "name", "线型"); // 属性名称
                node.InnerText = "弧线"; // 属性值:arc
                xmlParent.AppendChild(node);
            }

            XmlNode ndPt = xmlDoc.CreateElement("Center");
            SetAttribute(xmlDoc, ndPt, "name", "圆心点");
            XYZ pt = arc.Center;
            pt = Unit.CovertFromAPI(doc, pt);
            ndPt.InnerText = XYZtoString(pt);
            xmlParent.AppendChild(ndPt);

            double dRadiu = arc.Radius;
            dRadiu = Unit.CovertFromAPI(doc, dRadiu);
            XmlNode ndR = xmlDoc.CreateElement("Radius");
            SetAttribute(xmlDoc, ndR, "name", "半径");
            ndR.InnerText = dRadiu.ToString();
            xmlParent.AppendChild(ndR);

            // A clockwise arc keeps its stored start here, so in counter-clockwise terms its start
            // angle can exceed its end angle.
            XYZ ptS = arc.GetEndPoint(0);
            XYZ ptE = arc.GetEndPoint(1);

            XYZ vtN = XYZ.BasisZ;
            double dSA = 0.0;
            XYZ vt = ptS - arc.Center;
            dSA = XYZ.BasisX.AngleOnPlaneTo(vt, vtN);

            XmlNode ndSA = xmlDoc.CreateElement("Start_Angle");
            SetAttribute(xmlDoc, ndSA, "name", "起始角度");
            ndSA.InnerText = dSA.ToString();
            xmlParent.AppendChild(ndSA);

            double dEA = 0.0;
            vt = ptE - arc.Center;
            dEA = XYZ.BasisX.AngleOnPlaneTo(vt, vtN);
            XmlNode ndEA = xmlDoc.CreateElement("End_Angle");
            SetAttribute(xmlDoc, ndEA, "name", "终止角度");
            ndEA.InnerText = dEA.ToString();
            xmlParent.AppendChild(ndEA);

            return xmlParent;
        }

        /// <summary>
        /// Measures the angles from the arc's own XDirection about its Normal and also writes the
        /// normal. This suits arcs not in the XY plane.
        /// </summary>
        public static XmlNode GetArcXml3(Arc arc, XmlDocument xmlDoc,
                                    Document doc, XmlNode xmlParent,
                                    bool bIncludeLineType = true)
        {
            if (bIncludeLineType)
            {
                XmlNode node = xmlDoc.CreateElement("Curve_type");
                SetAttribute(xmlDoc, node, "name", "线型"); // 属性名称
                node.InnerText = "弧线"; // 属性值:arc
                xmlParent.AppendChild(node);
            }

            XmlNode ndPt = xmlDoc.CreateElement("Center");
            SetAttribute(xmlDoc, ndPt, "name", "圆心点");
            XYZ pt = arc.Center;
            pt = Unit.CovertFromAPI(doc, pt);
            ndPt.InnerText = XYZtoString(pt);
            xmlParent.AppendChild(ndPt);

            double dRadiu = arc.Radius;
            dRadiu = Unit.CovertFromAPI(doc, dRadiu);
            XmlNode ndR = xmlDoc.CreateElement("Radius");
            SetAttribute(xmlDoc, ndR, "name", "半径");
            ndR.InnerText = dRadiu.ToString();
            xmlParent.AppendChild(ndR);

            XYZ ptS = XYZ.Zero;
            XYZ ptE = XYZ.Zero;

            GetArcPoints2(arc, ref ptS, ref ptE);

            XYZ vtN = arc.Normal;
            XYZ vtX = arc.XDirection;
            double dSA = 0.0;
            XYZ vt = ptS - arc.Center;
            // XDirection is the arc's own zero-angle axis, so these angles are relative to the
            // arc's plane frame rather than to +X.
            dSA = vtX.AngleOnPlaneTo(vt, vtN);

            XmlNode ndSA = xmlDoc.CreateElement("Start_Angle");
            SetAttribute(xmlDoc, ndSA, "name", "起始角度");
            ndSA.InnerText = dSA.ToString();
            xmlParent.AppendChild(ndSA);

            double dEA = 0.0;
            vt = ptE - arc.Center;
            dEA = vtX.AngleOnPlaneTo(vt, vtN);
            XmlNode ndEA = xmlDoc.CreateElement("End_Angle");
            SetAttribute(xmlDoc, ndEA, "name", "终止角度");
            ndEA.InnerText = dEA.ToString();
            xmlParent.AppendChild(ndEA);

            XmlNode ndVt = xmlDoc.CreateElement("Normal");
            SetAttribute(xmlDoc, ndVt, "name", "法向量");
            // The normal is written without unit conversion, as it is a direction.
            ndVt.InnerText = XYZtoString(arc.Normal);
            xmlParent.AppendChild(ndVt);

            return xmlParent;
        }

        /// <summary>
        /// Collects solids with at least one face, looking one level into geometry instances in
        /// their instance (transformed) coordinates.
        /// </summary>
        public static List<Solid> GetGeoSolid(GeometryElement geoElem)
        {
            var lstResult = new List<Solid>();

            foreach (GeometryObject obj in geoElem)
            {
                if (obj as Solid != null)
                {
                    Solid solid = obj as Solid;
                    if (solid.Faces.Size != 0)
                    {
                        lstResult.Add(solid);
                    }
                }
                else if (obj as GeometryInstance != null)
                {
                    GeometryInstance geoIns = obj as GeometryInstance;
                    GeometryElement geoInsElem = geoIns.GetInstanceGeometry();
                    // Only one nesting level is read: instances nested inside instance geometry
                    // are skipped.
                    foreach (GeometryObject objIns in geoInsElem)
                    {
                        if (objIns as Solid != null)
                        {
                            Solid solid = objIns as Solid;
                            if (solid.Faces.Size != 0)
                            {
                                lstResult.Add(solid);
                            }
                        }
                    }
                }
            }
            return lstResult;
        }

        /// <summary>
        /// Unlike the other overload, this also keeps solids that have edges but no faces.
        /// </summary>
        public static void GetGeoSolid(Element ent, ref List<Solid> lstSolid)
        {
            // Default Options with no view; ComputeReferences asks Revit to attach references to
            // the returned geometry.
            Options opt = new Options();
            opt.ComputeReferences = true;

            GeometryElement geoElem = ent.get_Geometry(opt);

            var objenumerator = geoElem.GetEnumerator();

            // The list is appended to and never cleared, so callers can gather solids from several
            // elements into one list.
            while (objenumerator.MoveNext())
            {
                var obj = objenumerator.Current;

                if (obj as Solid != null)
                {
                    var solid = obj as Solid;
                    if (solid.Faces.Size != 0 || solid.Edges.Size != 0)
                    {
                        lstSolid.Add(solid);
                    }
                }
                else if (obj as GeometryInstance != null)
                {
                    var geoIns = obj as GeometryInstance;
                    var geoInsElem = geoIns.GetInstanceGeometry();
                    foreach (GeometryObject objIns in geoInsElem)
                    {
                        if (objIns as Solid != null)
                        {
                            var solid = objIns as Solid;
                            if (solid.Faces.Size != 0 || solid.Edges.Size != 0)
                            {
                                lstSolid.Add(solid);
                            }
                        }
                    }
                }
            }
        }

        public static List<Curve> GetSolidEdges(List<Solid> lstSolid)
        {
            List<Curve> lstCurve = new List<Curve>();

            foreach (Solid solid in lstSolid)
            {
                var ea = solid.Edges;

                foreach (Edge e in ea)
                {
                    // Each solid adds its own edges, so solids that touch each contribute their
                    // own copies of shared boundaries.
                    lstCurve.Add(e.AsCurve());
                }
            }

            return lstCurve;
        }

        public static List<Face> GetFamilyInstanceFaces(FamilyInstance ent)
        {
            List<Solid> lstSolid = new List<Solid>();
            GetGeoSolid(ent, ref lstSolid);
            if (lstSolid.Count == 0)
            {
                // Null means no solid with faces or edges was found; solids that have edges but no
                // faces give an empty list instead.
                return null;
            }

            List<Face> lstFaces = new List<Face>();
            foreach (Solid obj in lstSolid)
            {
                var fa = obj.Faces;

                foreach (Face f in fa)
                {
                    lstFaces.Add(f);
                }
            }
            return lstFaces;
        }

        public static bool GetBottomFaceCurves(Element ent, ref List<Curve> lstCurve)
        {
            Face face = null;
            // GetBottomFace supplies the face; when it returns false the method ends with nothing
            // added.
            if (!GetBottomFace(ent, ref face))
            {
                return false;
            }

            var faceArr = face.EdgeLoops;
            if (faceArr.Size == 0)
            {
                return false;
            }

            // For cylindrical or revolved faces, only the first closed arc of the first loop is
            // kept. Otherwise, every edge of the first loop is kept.
            if (face as CylindricalFace != null || face as RevolvedFace != null)
            {
                // Only the first edge loop is read, so for a face with holes just one of its loops
                // is used.
                var ea = faceArr[0];
                foreach (Edge e in ea)
                {
                    var c = e.AsCurve();
                    if (c as Arc != null)
                    {
                        var arc = c as Arc;
                        // A partial arc ends the scan without adding anything; a closed circle is
                        // added and the scan stops after it.
                        if (arc.IsCyclic == false)
                        {
                            break;
                        }
                        lstCurve.Add(arc);
                        break;
                    }
                }
            }
            else
            {
                var ea = faceArr[0];
                foreach (Edge e in ea)
                {
                    var c = e.AsCurve();
                    lstCurve.Add(c);
                }
            }

            // lstCurve is not cleared first, so a list passed in non-empty makes this return true
            // even when nothing was added.
            if (lstCurve.Count == 0)
            {
                return false;
            }

            return true;
        }

        public static void GetIdXml(Element ent, XmlNode xmlParent, XmlDocument xmlDoc)
        {
            XmlNode xmlNode = xmlDoc.CreateElement("Object_ID");
            SetAttribute(xmlDoc, xmlNode, "name", "对象编号"); // 属性名称
            // Id.ToString gives the integer id text, so both overloads write the same form.
            xmlNode.InnerText = ent.Id.ToString();
            xmlParent.AppendChild(xmlNode);
        }

        public static void GetIdXml(ElementId id, XmlNode xmlParent, XmlDocument xmlDoc)
        {
            XmlNode xmlNode = xmlDoc.CreateElement("Object_ID");
            SetAttribute(xmlDoc, xmlNode, "name", "对象编号"); // 属性名称
            xmlNode.InnerText = id.ToString();
            xmlParent.AppendChild(xmlNode);
        }

        /// <summary>
        /// Returns the first non-template plan view on this level, or null.
        /// </summary>
        public static ViewPlan GetLevelViewPlan(Level level, Document doc)
        {

            var viewPlan = from elem in new FilteredElementCollector(doc)
                                    .OfClass(typeof(ViewPlan)).ToElements()
                           let v = elem as ViewPlan
                           where
                               null != v
                               && !v.IsTemplate
                               && v.GenLevel.Id.IntegerValue == level.Id.IntegerValue
                           select v;
            // Ids are compared as integers; Count() and First() each run the query again.
            if (viewPlan.Count() > 0)
            {
                return viewPlan.First();
            }
            return null;
        }

        //获得升序的楼层

        public static List<Level> GetSortedLevel(Document doc)
        {
            // Returns every level of the document in ascending elevation, via the ref overload
            // below.
            FilteredElementCollector filter = new FilteredElementCollector(doc);
            filter.OfClass(typeof(Level));
            List<Level> lstLevels = new List<Level>();
            foreach (Element obj in filter)
            {
                var level = obj as Level;
                if (level != null)
                {
                    lstLevels.Add(level);
                }
            }
            GetSortedLevel(ref lstLevels);
            return lstLevels;
        }

        /// <summary>
        /// Selection sort by elevation. Among equal elevations, the earlier element is kept first.
        /// The passed list is emptied and replaced by a new sorted list.
        /// </summary>
        public static void GetSortedLevel(ref List<Level> lstLevels)
        {
            //Elevation
            var dE = new List<double>();
            foreach (Level l in lstLevels)
            {
                dE.Add(l.Elevation);
            }

            {
                var lstLevels2 = new List<Level>();
                int iSize = dE.Count;

                // Each pass removes the minimum from both lists at the same index, so dE and
                // lstLevels stay aligned; the sort is O(n²).
                while (iSize > 0)
                {
                    int iMinPos = 0;
                    double dMin = dE[iMinPos];
                    // Strict > keeps the earliest index among equal minima, so elevations [3, 0,
                    // 3, -1] come out as -1, 0, then the first 3, then the second 3.
                    for (int i = 1; i < iSize; i++)
                    {
                        if (dMin > dE[i])
                        {
                            iMinPos = i;
                            dMin = dE[i];
                        }
                    }

                    lstLevels2.Add(lstLevels[iMinPos]);

                    lstLevels.RemoveAt(iMinPos);
                    dE.RemoveAt(iMinPos);

                    iSize = dE.Count;
                }

                lstLevels = lstLevels2;
            }


            return;
        }

        public static void GetSortedLevel(ref ArrayList lstLevels)
        {
            List<Level> lstNewLevels = new List<Level>();
            // The foreach casts each item, so an ArrayList holding anything but Level objects
            // throws InvalidCastException.
            foreach (Level l in lstLevels)
            {
                lstNewLevels.Add(l);
            }

            JalveFen.Utility.GetSortedLevel(ref lstNewLevels);

            // Refilling in place keeps the same ArrayList object the caller holds.
            lstLevels.Clear();
            foreach (Level l in lstNewLevels)
            {
                lstLevels.Add(l);
            }
        }

        /// <summary>
        /// Chains curves end to start into one sequence. The input list is consumed: every matched
        /// curve is removed from it.
        /// </summary>
        public static List<Curve> SortCurves(List<Curve> lstCurves, UIApplication app)
        {
            var lstSortCurves = new List<Curve>();
            int iPos = 0;
            //是否有弧线
            bool bHadArc = false;
            // iPos ends at the first arc. When an arc exists, it becomes the head of the chain
            // after being rebuilt counter-clockwise.
            foreach (Curve c in lstCurves)
            {
                if (c is Arc)
                {
                    bHadArc = true;
                    break;
                }
                iPos++;
            }

            var cPtS = XYZ.Zero;
            var cPtE = XYZ.Zero;
            if (bHadArc)
            {
                // GetArcPoints orders the ends counter-clockwise and the arc is rebuilt through
                // its midpoint, so a clockwise arc enters the chain reversed.
                var arc = lstCurves[iPos] as Arc;
                lstCurves.RemoveAt(iPos);
                GetArcPoints(arc, ref cPtS, ref cPtE);
                var ptX = arc.Evaluate(0.5, true);
                lstSortCurves.Add(Arc.Create(cPtS, cPtE, ptX));
            }
            else
            {
                // With no arc the first curve is the head; an empty list throws here, since index
                // 0 does not exist.
                cPtS = lstCurves[0].GetEndPoint(0);
                cPtE = lstCurves[0].GetEndPoint(1);
                lstSortCurves.Add(lstCurves[0]);
                lstCurves.RemoveAt(0);
            }

            // For lines (0,0)-(1,0), (1,1)-(1,0) and (1,1)-(0,1), the chain is (0,0)-(1,0), then
            // the second reversed to (1,0)-(1,1), then (1,1)-(0,1) as is.
            do
            {
                // The count before the pass shows whether this pass matched anything.
                var iCountBefore = lstCurves.Count;
                foreach (Curve c in lstCurves)
                {
                    var ptS = c.GetEndPoint(0);
                    var ptE = c.GetEndPoint(1);

                    // A curve whose start meets the current end (0.001 tolerance) is appended as
                    // is. A curve whose end meets it is reversed first, so every appended curve
                    // runs forward.
                    if (ptS.DistanceTo(cPtE) < 0.001)
                    {
                        lstSortCurves.Add(c);
                        // The foreach breaks right after Remove, because modifying the list while
                        // enumerating it would otherwise throw.
                        lstCurves.Remove(c);
                        cPtE = ptE;
                        break;
                    }
                    if (ptE.DistanceTo(cPtE) < 0.001)
                    {
                        cPtE = ptS;
                        if (c is Line)
                        {
                            lstSortCurves.Add(Line.CreateBound(ptE, ptS));
                        }
                        else
                        {
                            var arc = c as Arc;
                            // A reversed arc is rebuilt from the chain end through its
                            // midpoint, so cPtE stays at its far end.
                            var ptX = arc.Evaluate(0.5, true);
                            lstSortCurves.Add(Arc.Create(ptE, ptS, ptX));
                        }

                        lstCurves.Remove(c);
                        break;
                    }
                }
                if (lstCurves.Count == iCountBefore)
                {
                    // Unmatched curves are appended unchanged in their remaining order, so the
                    // result breaks where the chain stopped; nothing is ever added in front of the
                    // head.
                    lstSortCurves.AddRange(lstCurves);
                    break;
                }
            }
            while (lstCurves.Count > 0);

            return lstSortCurves;
        }

        //dElevation 传入的参数是相对坐标:X, Y, Z - 0
        // 根据楼层高度返回楼层
        public static Level GetLevel(Document doc, double dElevation)
        {
            var lstLevels = GetSortedLevel(doc);

            int iCount = lstLevels.Count;
            // Levels are scanned from the highest down, and the first with elevation at most
            // dElevation + 0.001 wins. With levels 0, 3 and 6, an input of 4 gives 3, 2.9995 gives
            // 3, and -1 matches none and falls back to the lowest, 0.
            for (int i = iCount - 1; i >= 0; i--)
            {
                var level = lstLevels[i];
                if (dElevation + 0.001 >= level.Elevation)
                {
                    return level;
                }
            }

            // An empty level list throws here.
            return lstLevels[0];
        }

        /// <summary>
        /// Returns the centre, radius, counter-clockwise sweep and start angle from +X for the arc
        /// through three points. bClockWise is true when the counter-clockwise start is not the
        /// given ptS.
        /// </summary>
        public static void GetArcInfo(UIApplication app, XYZ ptS, XYZ ptMid, XYZ ptE, ref XYZ ptCenter, ref double dRadiu,
                                       ref double dStartAngle, ref double dcenterAngle, ref bool bClockWise)
        {
            // Arc.Create takes the two ends and then a point on the arc, hence ptE comes before
            // ptMid.
            var arc = Arc.Create(ptS, ptE, ptMid);
            ptCenter = arc.Center;
            dRadiu = arc.Radius;

            XYZ ptACS = XYZ.Zero;
            XYZ ptACE = XYZ.Zero;
            GetArcPoints(arc, ref ptACS, ref ptACE);

            //计算角度
            XYZ vtC0 = ptACS - ptCenter;
            XYZ vtC1 = ptACE - ptCenter;

            // dcenterAngle is the counter-clockwise sweep from the ordered start to the ordered
            // end, so it does not depend on the input direction.
            dcenterAngle = vtC0.AngleOnPlaneTo(vtC1, XYZ.BasisZ);
            bClockWise = true;
            // For ptS (1,0,0), ptMid (0.707,0.707,0) and ptE (0,1,0), the arc runs
            // counter-clockwise, ptACS equals ptS and bClockWise is false, with sweep π/2 and
            // start angle 0. The same points reversed give bClockWise true, the same sweep, and
            // start angle π/2 measured from the given ptS.
            if (ptACS.DistanceTo(ptS) < 0.001)
            {
                bClockWise = false;
            }

            XYZ vt0 = ptS - ptCenter;
            dStartAngle = XYZ.BasisX.AngleOnPlaneTo(vt0, XYZ.BasisZ);

            return;
        }

        /// <summary>
        /// Shifts the angle by whole turns toward zero. Values within 0.001 of 2*pi come out as 0.
        /// For example, 7 gives 0.717, and 6.2828 gives 0.
        /// </summary>
        public static Double AngleIn2PI(double dAngle)
        {
            // Values within 0.001 below 2π are also shifted down: 6.2828 becomes about -0.0004.
            // Negative values stay negative unless they are past -2π: -7 gives about -0.717, and
            // -1 stays -1.
            while (dAngle + 0.001 > 2 * Math.PI)
            {
                dAngle -= 2 * Math.PI;
            }

            while (dAngle - 0.001 < -2 * Math.PI)
            {
                dAngle += 2 * Math.PI;
            }

            if (Math.Abs(dAngle - 2 * Math.PI) < 0.001)
            {
                return 0;
            }

            return dAngle;
        }

        //获取连接管道的构件
        public static List<Element> GetPipeLinkedElement(Pipe pipe)
        {
            // Pipes, fittings and sprinklers share the single connector walk in
            // GetElementLinkedElement.
            return GetElementLinkedElement(pipe);
        }

        //获取连接管路附件的构件
        public static List<Element> GetPipeFittingLinkedElement(FamilyInstance pipeFitting)
        {
            return GetElementLinkedElement(pipeFitting);
        }

        public static List<Element> GetSprinklerLinkedElement(FamilyInstance famSprinkler)
        {
            return GetElementLinkedElement(famSprinkler);
        }

        /// <summary>
        /// Collects the distinct owners of all connectors attached to this element, excluding the
        /// element itself. Pipes and family instances with an MEP model are supported; anything
        /// else gives an empty list.
        /// </summary>
        public static List<Element> GetElementLinkedElement(Element ent)
        {
            var lstLinkedFittings = new List<Element>();
            ConnectorSet conNodeSet = null;

            if (ent as Pipe != null)
            {
                var pipe = ent as Pipe;
                conNodeSet = pipe.ConnectorManager.Connectors;
            }
            else if (ent as FamilyInstance != null)
            {
                var fi = ent as FamilyInstance;
                // MEPModel is null for family instances without MEP data, which then give an empty
                // list.
                if (fi.MEPModel != null)
                {
                    conNodeSet = fi.MEPModel.ConnectorManager.Connectors;
                }
            }

            if (conNodeSet == null)
            {
                return lstLinkedFittings;
            }

            foreach (Connector c in conNodeSet)
            {
                // AllRefs lists the connectors joined to c; the element's own connectors are
                // skipped by the owner check.
                ConnectorSet conSetAllOfRefs = c.AllRefs;
                foreach (Connector conRef in conSetAllOfRefs)
                {
                    if (conRef.Owner.Id == ent.Id)
                    {
                        continue;
                    }

                    // Contains keeps an owner from being listed twice when it connects through
                    // several connectors.
                    if (!lstLinkedFittings.Contains(conRef.Owner))
                    {
                        lstLinkedFittings.Add(conRef.Owner);
                    }
                }
            }

            return lstLinkedFittings;
        }

        public static XYZ UpdatePointElevation(XYZ pt, Level level)
        {
            // Adds the level elevation to Z, so a point at Z 1 with a level at 3 becomes 4; X and
            // Y are unchanged.
            return new XYZ(pt.X, pt.Y, pt.Z + level.Elevation);
        }

        /// <summary>
        /// Returns elements intersecting a dDist square centred on pt and extruded 10 units upward
        /// from pt.Z. The default 3 gives a 3 x 3 x 10 box.
        /// </summary>
        public static List<Element> GetElementsNearXYZ(UIApplication app, Document doc, XYZ pt, double dDist = 3)
        {
            double d = dDist;
            //获取线点
            XYZ ptLD = new XYZ(pt.X - d / 2, pt.Y - d / 2, pt.Z);
            XYZ ptRD = new XYZ(pt.X + d / 2, pt.Y - d / 2, pt.Z);
            XYZ ptRT = new XYZ(pt.X + d / 2, pt.Y + d / 2, pt.Z);
            XYZ ptLT = new XYZ(pt.X - d / 2, pt.Y + d / 2, pt.Z);
            Line line0 = Line.CreateBound(ptLD, ptRD);
            Line line1 = Line.CreateBound(ptRD, ptRT);
            Line line2 = Line.CreateBound(ptRT, ptLT);
            Line line3 = Line.CreateBound(ptLT, ptLD);

            CurveLoop cl = new CurveLoop();
            cl.Append(line0);
            cl.Append(line1);
            cl.Append(line2);
            cl.Append(line3);

            List<CurveLoop> profileLoop = new List<CurveLoop>();
            profileLoop.Add(cl);

            XYZ extrudDirection = new XYZ(0, 0, 1);

            // The extrusion height is fixed at 10, whatever dDist is.
            Solid profileSolid = GeometryCreationUtilities.CreateExtrusionGeometry(profileLoop, extrudDirection, 10);
            // The collector covers the whole document, not one view, and has no category filter,
            // so any element whose geometry meets the box comes back.
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            ElementIntersectsSolidFilter sFilter = new ElementIntersectsSolidFilter(profileSolid);
            collector.WherePasses(sFilter);
            List<Element> lstResult = new List<Element>();
            foreach (Element e in collector)
            {
                lstResult.Add(e);
            }
            return lstResult;
        }

        public static PipingSystemType FindPipingSystemType(Document doc, string sPipeSysTypeName)
        {
            FilteredElementCollector filter = new FilteredElementCollector(doc);
            filter.OfClass(typeof(PipingSystemType));
            foreach (var elem in filter)
            {
                // Exact, case-sensitive name match; the first one in collector order is returned.
                if (elem.Name == sPipeSysTypeName)
                {
                    return elem as PipingSystemType;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates the new type by duplicating the first existing piping system type. Returns null
        /// if there is none or duplication fails.
        /// </summary>
        public static PipingSystemType CreatePipingSystemType(Document doc, string sPipeSysTypeName)
        {
            FilteredElementCollector filter = new FilteredElementCollector(doc);
            filter.OfClass(typeof(PipingSystemType));
            PipingSystemType elemPipeType = null;
            // The first type in collector order is the template, so the new type copies its
            // settings.
            foreach (PipingSystemType elem in filter)
            {
                elemPipeType = elem;
                break;
            }

            if (elemPipeType == null)
            {
                return null;
            }

            PipingSystemType newPipeType = null;
            var trans = new Transaction(doc, "create PipingSystemType");
            try
            {
                // This runs in its own transaction; any failure is rolled back and null is
                // returned.
                trans.Start();
                newPipeType = elemPipeType.Duplicate(sPipeSysTypeName) as PipingSystemType;
                trans.Commit();
            }
            catch (Exception)
            {
                trans.RollBack();
            }

            return newPipeType;
        }

        public static PipingSystem FindPipingSystem(Document doc, string sPipeSysName)
        {
            FilteredElementCollector filter = new FilteredElementCollector(doc);
            filter.OfClass(typeof(PipingSystem));
            foreach (var elem in filter)
            {
                if (elem.Name == sPipeSysName)
                {
                    return elem as PipingSystem;
                }
            }
            return null;
        }

        public static PipingSystem CreatePipingSystem(Document doc, string sPipeSysName, string sPipeSysTypeName)
        {
            // An existing type is reused by name. Otherwise one is duplicated in a separate
            // transaction that is already committed before the system is created.
            var pSystemType = FindPipingSystemType(doc, sPipeSysTypeName);
            if (pSystemType == null)
            {
                pSystemType = CreatePipingSystemType(doc, sPipeSysTypeName);
            }

            if (pSystemType == null)
            {
                return null;
            }

            PipingSystem pipeSystem = null;
            var trans = new Transaction(doc, "create PipingSystemType");
            try
            {
                trans.Start();
                // The system is created in its own transaction; a failure here still leaves any
                // newly created type in place and returns null.
                pipeSystem = PipingSystem.Create(doc, pSystemType.Id, sPipeSysName);
                trans.Commit();
            }
            catch (Exception)
            {
                trans.RollBack();
            }

            return pipeSystem;
        }

        /// <summary>
        /// Returns null if any step throws, for example when the view name is already taken.
        /// </summary>
        public static View3D CreateNewView3D(Document doc, string sViewName,
                                              ViewDetailLevel level = ViewDetailLevel.Coarse,
                                              DisplayStyle style = DisplayStyle.Wireframe)
        {
            var trans = new Transaction(doc, "Create View3d");
            try
            {
                trans.Start();
                // The first 3D view family type in collector order is used; if there is none,
                // reading .Id throws and the catch returns null.
                ViewFamilyType elemPipeType = FindViewFamilyType(doc, ViewFamily.ThreeDimensional);
                View3D newView3d = View3D.CreateIsometric(doc, elemPipeType.Id);
                newView3d.Name = sViewName;
                newView3d.DetailLevel = level;
                newView3d.DisplayStyle = style;
                trans.Commit();
                return newView3d;
            }
            catch (Exception)
            {
                trans.RollBack();
            }

            return null;
        }

        public static ViewPlan CreateNewFloorViewPlan(Document doc, Level level, string sLevelName = null)
        {
            var trans = new Transaction(doc, "Create ViewPlan");
            try
            {
                trans.Start();
                var elemPipeType = FindViewFamilyType(doc, ViewFamily.FloorPlan);
                // Without sLevelName the view keeps the name Revit gives it.
                var vp = ViewPlan.Create(doc, elemPipeType.Id, level.Id);
                if (sLevelName != null)
                {
                    vp.Name = sLevelName;
                }
                trans.Commit();
                return vp;
            }
            catch (Exception)
            {
                trans.RollBack();
            }

            return null;
        }

        /// <summary>
        /// Hides every element that can be hidden in the view except id. View elements are excluded
        /// from the list.
        /// </summary>
        public static void HideViewOtherElement(Document doc, Autodesk.Revit.DB.View view, ElementId id)
        {
            List<Element> lstElements = new List<Element>();
            // The elements are gathered before the transaction starts, since collecting needs
            // none.
            GetDocmentElements(doc, lstElements);

            var trans = new Transaction(doc, "Hide Element");
            try
            {
                trans.Start();
                List<ElementId> lstElementsIds = new List<ElementId>();
                foreach (var elem in lstElements)
                {
                    // CanBeHidden leaves out elements this view cannot hide.
                    if (elem.CanBeHidden(view) && (elem.Id != id))
                    {
                        lstElementsIds.Add(elem.Id);
                    }
                }

                view.HideElements(lstElementsIds);
                trans.Commit();
            }
            catch (Exception)
            {
                // Any failure rolls everything back, so either all collected elements are hidden
                // or none are.
                trans.RollBack();
            }
        }

        public static void GetDocmentElements(Document doc, List<Element> lstElement)
        {
            FilteredElementCollector filterView = new FilteredElementCollector(doc);
            filterView.OfClass(typeof(Autodesk.Revit.DB.View));

            FilteredElementCollector filterElement = new FilteredElementCollector(doc);
            // Excluding keeps every element of the document except views, element types included;
            // results are appended to the caller's list.
            filterElement.Excluding(filterView.ToElementIds());

            foreach (var ent in filterElement)
            {
                lstElement.Add(ent);
            }
        }

        public static bool DeleteElement(Document doc, Element ent)
        {
            // The name is read before deletion for the transaction label.
            var trans = new Transaction(doc, "Delete " + ent.Name);
            try
            {
                trans.Start();
                // Document.Delete also removes elements that depend on the deleted one, such as
                // hosted instances.
                doc.Delete(ent.Id);
                trans.Commit();
            }
            catch (Exception)
            {
                trans.RollBack();
                return false;
            }
            return true;
        }

        public static bool DeleteElement(Document doc, ElementId id)
        {
            var trans = new Transaction(doc, "Delete Entity " + id);
            try
            {
                trans.Start();
                doc.Delete(id);
                trans.Commit();
            }
            catch (Exception)
            {
                trans.RollBack();
                return false;
            }
            return true;
        }

        public static ViewFamilyType FindViewFamilyType(Document doc, ViewFamily type, string sName = null)
        {
            FilteredElementCollector filter = new FilteredElementCollector(doc);
            filter.OfClass(typeof(ViewFamilyType));
            foreach (ViewFamilyType e in filter)
            {
                if (e.ViewFamily == type)
                {
                    // With sName null, the first type of that ViewFamily in collector order is
                    // returned.
                    if (sName == null || sName == e.Name)
                    {
                        return e;
                    }
                }
            }

            return null;
        }

        //获得桥架的法向量
        public static XYZ GetCableTrayNormal(Document doc, CableTray cableTray)
        {
            var lc = cableTray.Location as LocationCurve;
            var c = lc.Curve;
            // vt is the unit run direction, from the location curve's start to its end.
            var vt = c.GetEndPoint(1) - c.GetEndPoint(0);
            vt = vt.Normalize();
            // A temporary 3D view held by ExportXml is reused when present; a new one, named after
            // the tray id, is registered there with AddCreatedTempElement.
            var view = ExportXml.FindCreatedTempView3D();
            if (view == null)
            {
                view = CreateNewView3D(doc, cableTray.Id.ToString(),
                                                   ViewDetailLevel.Fine, DisplayStyle.Wireframe);
                if (view == null)
                {
                    return null;
                }

                ExportXml.AddCreatedTempElement(view);
            }

            var opt = new Options();
            // Geometry is read as shown in that view; a view created here uses fine detail.
            opt.View = view;
            opt.ComputeReferences = true;
            var lstSolids = GetGeoSolid(cableTray.get_Geometry(opt));

            // For SolidRung trays, the solid with the largest volume is kept. Among its planar
            // faces parallel to the run, the one with the smallest area gives the normal.
            if (cableTray.GetShapeType() == Autodesk.Revit.DB.Electrical.CableTrayShape.SolidRung)
            {
                Solid minSolid = null;
                foreach (Solid s in lstSolids)
                {
                    if (minSolid == null)
                    {
                        minSolid = s;
                        continue;
                    }

                    if (minSolid.Volume < s.Volume)
                    {
                        minSolid = s;
                    }
                }

                if (minSolid == null)
                {
                    return null;
                }

                var solidFaces = minSolid.Faces;
                PlanarFace lFace = null;
                foreach (Face f in solidFaces)
                {
                    var planeF = f as PlanarFace;
                    if (planeF == null)
                    {
                        continue;
                    }

                    // A face whose normal is perpendicular to vt lies along the run.
                    if (Math.Abs(vt.DotProduct(planeF.Normal)) < 0.001)
                    {
                        if (lFace == null)
                        {
                            lFace = planeF;
                        }
                        else if (lFace.Area > planeF.Area)
                        {
                            lFace = planeF;
                        }
                    }
                }

                if (lFace != null)
                {
                    return lFace.Normal;
                }
            }
            else
            {
                // For other shapes, the solid with the smallest volume is kept. Its longest
                // straight edge perpendicular to the run is taken, and the normal points from that
                // edge's midpoint toward its projection on the tray curve.
                Solid maxSolid = null;
                foreach (Solid s in lstSolids)
                {
                    if (maxSolid == null)
                    {
                        maxSolid = s;
                        continue;
                    }

                    if (maxSolid.Volume > s.Volume)
                    {
                        maxSolid = s;
                    }
                }

                if (maxSolid == null)
                {
                    return null;
                }

                var solEdges = maxSolid.Edges;
                Curve xLine = null;
                foreach (Edge ed in solEdges)
                {
                    var cLine = ed.AsCurve();
                    if (cLine as Line != null)
                    {
                        var ptA = cLine.GetEndPoint(0);
                        var ptB = cLine.GetEndPoint(1);
                        var vt1 = ptA - ptB;
                        vt1 = vt1.Normalize();
                        // Edges are kept only when perpendicular to the run, with a dot product
                        // within 0.001 of zero.
                        if (Math.Abs(vt1.DotProduct(vt)) > 0.001)
                        {
                            continue;
                        }

                        if (xLine == null)
                        {
                            xLine = cLine;
                        }
                        else if (xLine.Length < cLine.Length)
                        {
                            // Among those, the longest edge wins; equal lengths keep the first
                            // found.
                            xLine = cLine;
                        }
                    }
                }

                if (xLine != null)
                {
                    var vt1 = xLine.GetEndPoint(0);
                    var vt2 = xLine.GetEndPoint(1);
                    var pt = (vt1 + vt2) * 0.5;
                    // Project returns the nearest point on the tray's location curve, or null; the
                    // normal points from the edge midpoint toward it, so its sign depends on which
                    // side that edge lies.
                    var rslt = c.Project(pt);
                    if (rslt != null)
                    {
                        return (rslt.XYZPoint - pt).Normalize();
                    }
                }
            }

            // Null when no view could be made, no solid was found, or no qualifying face or edge
            // exists.
            return null;
        }

        public static BoundingBoxXYZ GetElementBox(Document doc, Element ent)
        {
            var view = ExportXml.FindCreatedTempView3D();
            if (view == null)
            {
                view = CreateNewView3D(doc, ent.Id.ToString(), ViewDetailLevel.Coarse, DisplayStyle.Wireframe);
            }

            if (view == null)
            {
                return null;
            }

            // The view is registered with ExportXml here whether it was found or just created.
            ExportXml.AddCreatedTempElement(view);
            try
            {
                // get_BoundingBox(view) can return null, and exceptions are swallowed, so null
                // covers both cases.
                return ent.get_BoundingBox(view);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Scans all solid edge endpoints and returns the lowest and highest Z. The first edge
        /// seeds both values. Returns false when there is no solid or the geometry query throws.
        /// </summary>
        public static bool GetElementElevation(Document doc, FamilyInstance ent,
                                               ref double dBottomElevation,
                                                 ref double dTopElevation)
        {
            var view = ExportXml.FindCreatedTempView3D();
            if (view == null)
            {
                view = CreateNewView3D(doc, ent.Id.ToString(), ViewDetailLevel.Fine, DisplayStyle.Wireframe);
                if (view == null)
                {
                    return false;
                }
                ExportXml.AddCreatedTempElement(view);
            }
            try
            {
                var opt = new Options();
                opt.ComputeReferences = true;
                opt.View = view;
                // Geometry is read through the temporary view, in model coordinates and internal
                // units.
                var geoElem = ent.get_Geometry(opt);
                var lstSolid = GetGeoSolid(geoElem);
                if (lstSolid.Count == 0)
                {
                    return false;
                }

                var bFirst = true;
                foreach (Solid s in lstSolid)
                {
                    var es = s.Edges;
                    foreach (Edge e in es)
                    {
                        var c = e.AsCurve();
                        // Only edge endpoints are compared, so an arc edge that bulges above or
                        // below its ends does not raise the top or lower the bottom.
                        var ptA = c.GetEndPoint(0);
                        var ptB = c.GetEndPoint(1);
                        if (bFirst)
                        {
                            if (ptA.Z > ptB.Z)
                            {
                                dTopElevation = ptA.Z;
                                dBottomElevation = ptB.Z;
                            }
                            else
                            {
                                dTopElevation = ptB.Z;
                                dBottomElevation = ptA.Z;
                            }
                            bFirst = false;
                            continue;
                        }

                        if (ptA.Z > dTopElevation)
                        {
                            dTopElevation = ptA.Z;
                        }

                        if (ptB.Z > dTopElevation)
                        {
                            dTopElevation = ptB.Z;
                        }

                        if (dBottomElevation > ptA.Z)
                        {
                            dBottomElevation = ptA.Z;
                        }

                        if (dBottomElevation > ptB.Z)
                        {
                            dBottomElevation = ptB.Z;
                        }
                    }
                }
                return true;
            }
            catch (SystemException)
            {
            }
            return false;
        }

        /// <summary>
        /// Finds the outer face of the exterior walls. It draws a temporary room boundary rectangle
        /// around all walls, places a room in the gap between that rectangle and the walls, and
        /// reads the room's boundary loops.
        /// </summary>
        public static List<Curve> GetOutWallOutSide(Document doc)
        {
            if (doc.ActiveView as ViewPlan == null)
            {
                TaskDialog.Show("错误", "请选择楼层平面视图！");
                return null;
            }

            //线段
            FilteredElementCollector walls = new FilteredElementCollector(doc, doc.ActiveView.Id);
            walls.OfClass(typeof(Wall));

            //计算包围盒
            if (walls.Count() == 0)
            {
                return null;
            }

            var dX = new List<double>();
            var dY = new List<double>();
            foreach (Wall i in walls)
            {
                // Bounding boxes are taken in the active view.
                var b = i.get_BoundingBox(doc.ActiveView);
                dX.Add(b.Min.X);
                dX.Add(b.Max.X);
                dY.Add(b.Min.Y);
                dY.Add(b.Max.Y);
            }
            dX.Sort();
            dY.Sort();
            var iCount = dX.Count;
            // The 10-unit margin leaves a ring between the padding rectangle and the walls. The
            // room seed at half the margin, diagonally in from the corner, falls inside that ring.
            var fOffset = 10;
            // Walls spanning X 0 to 30 and Y 0 to 20 give a rectangle from (-10,-10) to (40,30)
            // and a room seed at (-5,-5).
            var ptA = new XYZ(dX[0] - fOffset, dY[0] - fOffset, 0);
            // dX and dY both hold two entries per wall, so they share one count. After sorting,
            // the first and last entries give the overall min and max.
            var ptB = new XYZ(dX[iCount - 1] + fOffset, dY[iCount - 1] + fOffset, 0);
            var ptC = new XYZ(ptA.X, ptB.Y, 0);
            var ptD = ptB;
            var ptE = new XYZ(ptB.X, ptA.Y, 0);
            IList<IList<BoundarySegment>> iBoundarySegment = null;

            //创建 Room
            {
                var trans = new Transaction(doc, "识别内外");
                try
                {
                    trans.Start();
                    //创建域
                    var normal = XYZ.BasisZ;
                    // The boundary lines are drawn on a sketch plane at Z 0 and placed in the
                    // active view.
                    var plane = doc.Application.Create.NewPlane(normal, XYZ.Zero);
                    var sPlane = SketchPlane.Create(doc, plane);

                    var lineA = Line.CreateBound(ptC, ptD);
                    var lineB = Line.CreateBound(ptD, ptE);
                    var lineC = Line.CreateBound(ptE, ptA);
                    var lineD = Line.CreateBound(ptA, ptC);

                    CurveArray lineArray = new CurveArray();
                    lineArray.Append(lineA);
                    lineArray.Append(lineB);
                    lineArray.Append(lineC);
                    lineArray.Append(lineD);

                    // The room boundary lines close the outer side of the ring, so the room is
                    // bounded on both sides.
                    doc.Create.NewRoomBoundaryLines(sPlane, lineArray, doc.ActiveView);

                    // The failures preprocessor is set before the room is created so that room
                    // warnings in this transaction are swallowed.
                    FailureHandlingOptions failOption = trans.GetFailureHandlingOptions();
                    var pre = new RoomWarningSwallower();
                    failOption.SetFailuresPreprocessor(pre);
                    trans.SetFailureHandlingOptions(failOption);

                    var p2D = new UV(ptA.X + fOffset * 0.5, ptA.Y + fOffset * 0.5);
                    var vp = doc.ActiveView as ViewPlan;
                    // The room is placed on the view's level at the seed point.
                    var room = doc.Create.NewRoom(vp.GenLevel, p2D);
                    var iOption = new SpatialElementBoundaryOptions();
                    iBoundarySegment = room.GetBoundarySegments(iOption);

                    // Everything is rolled back after reading, so the boundary lines and the room
                    // never persist. This is why the curves are cloned below.
                    trans.RollBack();
                }
                catch
                {
                    trans.RollBack();
                    return null;
                }
            }
            // Exactly two loops are expected: the padding rectangle and the loop against the
            // walls. The wall loop is the one that has any segment with a bounding element.
            if (iBoundarySegment.Count != 2)
            {
                return null;
            }

            foreach (IList<BoundarySegment> segs in iBoundarySegment)
            {
                var bHadUsedWall = false;
                foreach (BoundarySegment bs in segs)
                {
                    if (bs.Element != null)
                    {
                        bHadUsedWall = true;
                        break;
                    }
                }

                if (bHadUsedWall == false)
                {
                    continue;
                }

                var lst = new List<Curve>();
                foreach (BoundarySegment bs in segs)
                {
                    lst.Add(bs.Curve.Clone());
                }
                return lst;
            }

            // Null also when neither loop touches a wall.
            return null;
        }

        /// <summary>
        /// Returns the full path of a file in the "family" subfolder next to the assembly, or null
        /// if the file does not exist.
        /// </summary>
        public static string GetRfaFilePath(string sRfaFileName)
        {
            // For an add-in in C:\Addins\ and Door.rfa, this gives C:\Addins\family\Door.rfa.
            var sPath = g_sDLLPath + "family\\" + sRfaFileName;

            // A missing file gives null, which every loader here treats as a failed load.
            if (!File.Exists(sPath))
            {
                sPath = null;
            }

            return sPath;
        }

        public static void DeleteRfaFile(string sRfaFile)
        {
        }

        /// <summary>
        /// CharSet.Unicode marshals the strings as UTF-16, and each StringBuilder gives the native
        /// side a writable buffer of its capacity.
        /// </summary>
        [DllImport("RSADll.dll", CharSet = CharSet.Unicode)]
        public static extern int DecryptRSA(string sStrIn, StringBuilder sStrOut, int iSize);
        [DllImport("RSADll.dll", CharSet = CharSet.Unicode)]
        public static extern int EncryptRSA(string sStrIn, StringBuilder sStrOut, int iSize);

        /// <summary>
        /// Decryption is called twice. The first call passes a null buffer and size 0 to ask for
        /// the output length, and the second fills a buffer one char larger so the terminator fits.
        /// </summary>
        public static XmlDocument Tgl2Xml(string strTgl)
        {
            int iSize = DecryptRSA(strTgl, null, 0);
            StringBuilder strBuilder = new StringBuilder(iSize + 1);
            DecryptRSA(strTgl, strBuilder, iSize + 1);
            var xmlDoc = new XmlDocument(); // XML文档
            try
            {
                // LoadXml throws XmlException on malformed text; the catch below shows the message
                // and returns null.
                xmlDoc.LoadXml(strBuilder.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show("识别文件出错：" + ex.Message.ToString(), "识别文件出错");
                return null;
            }
            return xmlDoc;
        }

        /// <summary>
        /// Serialises the document as indented UTF-8 text, then encrypts it with the same two-call
        /// pattern as Tgl2Xml: the first call asks for the length, the second fills a buffer of
        /// length + 1.
        /// </summary>
        public static string Xml2Tgl(XmlDocument document)
        {
            var memStream = new MemoryStream();
            // A null encoding makes XmlTextWriter write UTF-8, which matches the StreamReader
            // below.
            var xw = new XmlTextWriter(memStream, null);		// 使用UTF-8编码
            // Indented formatting changes only the whitespace between elements.
            xw.Formatting = Formatting.Indented;			// 格式化
            document.Save(xw);
            var sr = new StreamReader(memStream, Encoding.UTF8);
            // The stream must be rewound after Save, or ReadToEnd returns nothing.
            memStream.Position = 0;
            string strXmlFile = sr.ReadToEnd();
            // Closing the reader also closes memStream.
            sr.Close();
            memStream.Close();
            int len = EncryptRSA(strXmlFile, null, 0);
            StringBuilder szOut = new StringBuilder(len + 1);
            EncryptRSA(strXmlFile, szOut, len + 1);
            // The encrypted result is returned as a string, which SaveFile can write to disk.
            return szOut.ToString();
        }

        /// <summary>
        /// Each byte of the default-code-page encoding is written as a 16-bit little-endian value,
        /// so the file is twice the byte count. For example, the byte 0x41 becomes 0x41 0x00.
        /// LoadFile reads this back as UTF-16, so each char it returns holds one such byte.
        /// </summary>
        public static bool SaveFile(string sFullFileName, string sFile, FileMode mode)
        {
            try
            {
                var fileStream = new FileStream(sFullFileName, mode);
                var bw = new BinaryWriter(fileStream);
                // Encoding.Default is the system ANSI code page on .NET Framework, so characters
                // it cannot represent become '?' before writing.
                byte[] bytes = Encoding.Default.GetBytes(sFile);
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Convert.ToInt16 widens each byte to a value from 0 to 255, and BinaryWriter
                    // writes it low byte first.
                    bw.Write(Convert.ToInt16(bytes[i]));
                }
                bw.Flush();
                bw.Close();
                fileStream.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the whole file as UTF-16 (Encoding.Unicode), which is the layout SaveFile
        /// produces. On any error it shows a message box and leaves sFile unchanged.
        /// </summary>
        public static bool LoadFile(string sFullFileName, ref string sFile)
        {
            try
            {
                var fileStream = new FileStream(sFullFileName, FileMode.Open, FileAccess.Read);
                // Text SaveFile wrote from pure ASCII reads back unchanged, while code-page bytes
                // above 0x7F come back as chars U+0080 to U+00FF rather than the original
                // characters.
                var sr = new StreamReader(fileStream, System.Text.Encoding.Unicode);
                string strFile = sr.ReadToEnd();
                sr.Close();
                sFile = strFile;
                return true;
            }
            catch (Exception ex)
            {
      
                // The message box appears on the calling thread, and the method still returns
                // false afterwards.
                MessageBox.Show("解析文件出错：" + ex.Message.ToString(), "RSA解析出错");
                return false;
            }
        }
    }
}
