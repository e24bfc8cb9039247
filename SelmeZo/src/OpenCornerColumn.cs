/*
 * An external command lets the user box-select two to four intersecting straight walls on the
 * current level and finds their common intersection point. Each wall's base line is turned into
 * one or two WallModelCell entries stored in the static lists of TgCorGlobleVar, and a modal
 * corner-column dialog is then shown. Execute runs the whole flow: one-time global setup, a
 * DocumentChanged subscription that keeps the static document references current, a view check,
 * and then a pick loop that repeats until JudgeWhetherIntersect accepts the walls.
 * GetAllWallsBaseLine, AddWallCell and AddTwoWallCell build the cell list, and the handler is
 * removed before each return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#region NameSpaces
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System.Drawing;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using System.Windows.Forms;

using ValdeFen;
#endregion


namespace SelmeZo
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class OpenCornerColumn : IExternalCommand
    {
        /// <summary>
        /// Static, so it is shared by every command instance, and InitGlobalVar runs only on the
        /// first Execute while the assembly stays loaded.
        /// </summary>
        public static bool bIntiGbv = false;

        /// <summary>
        /// Takes Revit's main window handle from the current process and wraps it as the owner for
        /// the modal dialogs. It also clears the stored corner dialog so that a new one is created.
        /// </summary>
        public void InitGlobalVar()
        {
            TgCorGlobleVar.GbvRevitHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            TgCorGlobleVar.GbvRevitWindow = new TgRevitWindowHandle(TgCorGlobleVar.GbvRevitHandle);
            TgCorGlobleVar.GbvWallCornerDlg = null;
        }
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            if (!bIntiGbv)
            {
                InitGlobalVar();
                bIntiGbv = true;
            }
            
            // Keeps GbvUIDoc and GbvDoc in step with the active document while the command and its
            // dialog run. The removals below pass a new delegate, and that works because delegates
            // with the same target and method compare equal.
            cmdData.Application.Application.DocumentChanged += new EventHandler<DocumentChangedEventArgs>(this.TgWall_DocumentChanged);
            TgCorGlobleVar.GbvUIDoc = cmdData.Application.ActiveUIDocument;
            TgCorGlobleVar.GbvDoc = cmdData.Application.ActiveUIDocument.Document;

            // If the active view fails TgUtility's check, TgViewDlg is offered, and any result
            // other than OK cancels the command.
            if (!TgUtility.JudgeCurrentView(TgCorGlobleVar.GbvDoc))
            {
                TgViewDlg dlg = new TgViewDlg(TgCorGlobleVar.GbvUIDoc, TgCorGlobleVar.GbvDoc);
                dlg.ShowDialog(TgCorGlobleVar.GbvRevitWindow);
                DialogResult res = dlg.DialogResult;
                if (res != DialogResult.OK)
                {
                    TaskDialog.Show("警告！", "当前视图不能执行该操作!");
                    cmdData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(this.TgWall_DocumentChanged);
                    return Autodesk.Revit.UI.Result.Cancelled;
                }
            }
            bool bFirst = false;
            // Brings Revit's window to the front and sends it an Escape key-down before the box
            // pick starts.
            TgUtility.SetForegroundWindow(TgCorGlobleVar.GbvRevitHandle);
            PostEscToRevit();

            Autodesk.Revit.UI.Selection.Selection sel = TgCorGlobleVar.GbvUIDoc.Selection;
            TgCorGlobleVar.GbvListWall = new List<Wall>();
            IList<Element> arSelection;
            XYZ ptIntersection = new XYZ();

            try
            {
                #region 拾取2-4个块体
                // Loops until a selection is accepted. An exception from PickBox, such as when the
                // user cancels the pick, falls into the catch below and returns Failed.
                while (true)
                {
                    PickedBox pickedBox = sel.PickBox(PickBoxStyle.Enclosing, "请框选来选择一组相交的墙体：");
                    List<Curve> boundaries = new List<Curve>();

                    // These four edges trace the rectangle counter-clockwise at the box's minimum
                    // Z and join end to end, so CurveLoop.Create receives a closed loop. A box
                    // with zero width or height makes Line.CreateBound throw, and the command then
                    // returns Failed.
                    boundaries.Add(Line.CreateBound(new XYZ(pickedBox.Min.X, pickedBox.Min.Y, pickedBox.Min.Z), new XYZ(pickedBox.Max.X, pickedBox.Min.Y, pickedBox.Min.Z)));
                    boundaries.Add(Line.CreateBound(new XYZ(pickedBox.Max.X, pickedBox.Min.Y, pickedBox.Min.Z), new XYZ(pickedBox.Max.X, pickedBox.Max.Y, pickedBox.Min.Z)));
                    boundaries.Add(Line.CreateBound(new XYZ(pickedBox.Max.X, pickedBox.Max.Y, pickedBox.Min.Z), new XYZ(pickedBox.Min.X, pickedBox.Max.Y, pickedBox.Min.Z)));
                    boundaries.Add(Line.CreateBound(new XYZ(pickedBox.Min.X, pickedBox.Max.Y, pickedBox.Min.Z), new XYZ(pickedBox.Min.X, pickedBox.Min.Y, pickedBox.Min.Z)));

                    CurveLoop curveLoop = null;
                    curveLoop = CurveLoop.Create(boundaries);
                    List<CurveLoop> loops = new List<CurveLoop>();
                    loops.Add(curveLoop);

                    // Extrudes the rectangle 100 internal units (feet) upward from the box's
                    // minimum Z. Walls whose solids intersect this prism are collected.
                    Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(loops, XYZ.BasisZ, 100);

                    ElementIntersectsSolidFilter filter = new ElementIntersectsSolidFilter(solid);
                    FilteredElementCollector collIntersecting = new FilteredElementCollector(TgCorGlobleVar.GbvDoc);

                    arSelection = collIntersecting.OfClass(typeof(Wall)).WherePasses(filter).ToElements();
                    arSelection = TgUtility.SelectCurLevelElement(arSelection, TgCorGlobleVar.GbvDoc);

                    // With fewer than two or more than four walls, the user is silently asked for
                    // another box.
                    if (arSelection.Count <= 1 || arSelection.Count > 4)
                        continue;

                    // On success this fills GbvListWall and ptIntersection. On failure the loop
                    // asks for a new box.
                    if (JudgeWhetherIntersect(arSelection, ref TgCorGlobleVar.GbvListWall, ref ptIntersection))
                    {
                        break;
                    }
                }
                #endregion
            }
            catch (System.Exception ex)
            {
                cmdData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(this.TgWall_DocumentChanged);
                return Autodesk.Revit.UI.Result.Failed;
            }
            // New lists are created on each run, so cells from an earlier run do not remain.
            TgCorGlobleVar.GbvArWallCell = new ArrayList();
            TgCorGlobleVar.GbvArGoalWallCell = new ArrayList();
            TgCorGlobleVar.GbvArActualLine = new ArrayList();
            try
            {
                int nWallID = 1;
                // The widths run parallel to the curves: arWallWidth[i] belongs to curves[i]
                // because both are filled in GbvListWall order.
                double[] arWallWidth = new double[TgCorGlobleVar.GbvListWall.Count];

                CurveArray curves = GetAllWallsBaseLine(TgCorGlobleVar.GbvListWall, ref arWallWidth);

                for (int i = 0; i < curves.Size; i++)
                {
                    Curve basel = curves[i];
                    double dWidth = arWallWidth[i];

                    // A wall that ends at the point, such as one arm of an L, gives one cell. A
                    // wall that passes through the point gives two cells: with a wall from (0,0)
                    // to (10,0) and the point at (4,0), the cells are (0,0)-(4,0) and
                    // (10,0)-(4,0). The cast to Line holds because only walls with Line location
                    // curves are accepted.
                    if (basel.GetEndPoint(0).IsAlmostEqualTo(ptIntersection) || basel.GetEndPoint(1).IsAlmostEqualTo(ptIntersection))
                        AddWallCell(ptIntersection, basel as Line, dWidth, ref nWallID);
                    else
                        AddTwoWallCell(ptIntersection, basel as Line, dWidth, ref nWallID);
                }

            }
            catch (System.Exception ex)
            {
                cmdData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(this.TgWall_DocumentChanged);
                return Autodesk.Revit.UI.Result.Failed;
            }
            // A missing or disposed dialog is recreated and shown. An existing dialog that is
            // visible is closed and not shown again, while an existing hidden dialog is shown
            // again.
            if (TgCorGlobleVar.GbvWallCornerDlg == null || (TgCorGlobleVar.GbvWallCornerDlg != null && TgCorGlobleVar.GbvWallCornerDlg.IsDisposed))
            {
                TgCorGlobleVar.GbvWallCornerDlg = new TgCornerColumnDlg();
                TgCorGlobleVar.GbvWallCornerDlg.ClientSize = new Size(169, 480);
                bFirst = true;
            }
            else if (TgCorGlobleVar.GbvWallCornerDlg != null && !TgCorGlobleVar.GbvWallCornerDlg.IsDisposed)
            {
                if (TgCorGlobleVar.GbvWallCornerDlg.Visible == true)
                    TgCorGlobleVar.GbvWallCornerDlg.Close();
                else
                    bFirst = true;
            }
            TgCornerColumnDlg wallCornerDlg = TgCorGlobleVar.GbvWallCornerDlg;
            if (bFirst)
            {
                Rect rgRevitWindowRc = new Rect();
                TgUtility.GetWindowRect(TgCorGlobleVar.GbvRevitHandle, ref rgRevitWindowRc);
                wallCornerDlg.StartPosition = FormStartPosition.Manual;
                // Places the dialog 500 pixels right of and 100 pixels below the top-left corner
                // of the Revit window.
                wallCornerDlg.Location = new System.Drawing.Point(rgRevitWindowRc.left + 500, rgRevitWindowRc.top + 100);
                // ShowDialog is modal, so Execute waits here and the DocumentChanged handler stays
                // attached until the dialog closes.
                wallCornerDlg.ShowDialog(TgCorGlobleVar.GbvRevitWindow);
            }
            cmdData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(this.TgWall_DocumentChanged);
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// 判断墙体是否相交。
        /// </summary>
        /// <param name="hasPickSome">拾取的图元集合。</param>
        /// <param name="arWall">条件成立时返回的相交墙体集合。</param>
        /// <param name="ptIntersect">条件成立时返回的交点。</param>
        /// <returns></returns>
        private bool JudgeWhetherIntersect(IList<Element> hasPickSome, ref List<Wall> arWall, ref XYZ ptIntersect)
        {
            // A copy is used for the inner loop so every wall is compared with every other wall,
            // which means each pair is tested twice, once in each order.
            Element[] arPickSome = new Element[hasPickSome.Count];
            hasPickSome.CopyTo(arPickSome, 0);
            bool bFlag = false;
            bool bFind = false;
            ArrayList arId = new ArrayList();
            int nIndex = 0;

            foreach (Element e in hasPickSome)
            {
                if (e is Wall)
                {
                    bFind = false;
                    Wall wall_1 = e as Wall;
                    LocationCurve lc_1 = wall_1.Location as LocationCurve;
                    // Arc and other non-line walls are skipped, but nIndex still advances so the
                    // stored indices stay aligned with positions in hasPickSome.
                    bool bLine = lc_1.Curve is Line;
                    if (!bLine)
                    {
                        nIndex++;
                        continue;
                    }

                    foreach (Element other_e in arPickSome)
                    {
                        if (other_e != null && other_e is Wall)
                        {
                            Wall wall_2 = other_e as Wall;

                            if (wall_1.Id == wall_2.Id)
                                continue;

                            LocationCurve lc_2 = wall_2.Location as LocationCurve;

                            bLine = lc_2.Curve is Line;
                            if (bLine)
                            {
                                XYZ ptIntersection = new XYZ();
                                // The first intersecting pair fixes ptIntersect. A later pair that
                                // meets anywhere else rejects the whole selection with no message
                                // and leaves arWall unchanged. For example, three walls meeting at
                                // (0,0) are accepted, but the set is rejected if two of them also
                                // cross at (5,0). Walls that meet no other wall are not recorded.
                                if (TgUtility.GetIntersectionForCurve(lc_1.Curve, lc_2.Curve, ref ptIntersection))
                                {
                                    if (!bFind)
                                    {
                                        arId.Add(nIndex);
                                        bFind = true;
                                    }
                                    if (bFlag && (!ptIntersect.IsAlmostEqualTo(ptIntersection)))
                                        return false;
                                    if (!bFlag)
                                    {
                                        bFlag = true;
                                        ptIntersect = ptIntersection;
                                    }
                                }
                            }
                        }
                    }
                }
                nIndex++;
            }
            // If no pair intersects, a warning is shown, and Execute's loop then asks for a new
            // box.
            if (!bFlag)
            {
                TaskDialog.Show("警告！", "请选择一组相交的直墙（非弧墙）体!");
                return false;
            }

            // arWall is rebuilt from the recorded indices, in the original selection order.
            arWall.Clear();
            foreach (int id in arId)
            {
                if (hasPickSome[id] is Wall)
                {
                    Wall wall = hasPickSome[id] as Wall;
                    arWall.Add(wall);
                }
            }
            return true;
        }

        /// <summary>
        /// 获取某一图元的所有面
        /// </summary>
        /// <param name="element">图元</param>
        /// <returns>返回所有的面</returns>
        private FaceArray GetWallAllFaces(Element element)
        {
            // Collects the faces of top-level solids and of the solids inside each instance's
            // symbol geometry. ComputeReferences is set so the faces carry references.
            FaceArray arFaces = new FaceArray();
            Autodesk.Revit.DB.Options geomOption = new Autodesk.Revit.DB.Options();
            geomOption.ComputeReferences = true;
            GeometryElement geometryElement = element.get_Geometry(geomOption);
            if (geometryElement != null)
            {
                foreach (GeometryObject o in geometryElement)
                {
                    Solid solid = o as Solid;
                    if (solid != null)
                    {
                        foreach (Face face in solid.Faces)
                        {
                            arFaces.Append(face);
                        }
                    }
                    GeometryInstance geometryInstance = o as GeometryInstance;
                    if (null != geometryInstance)
                    {
                        foreach (Object obj in geometryInstance.SymbolGeometry)
                        {
                            Solid solid_ = obj as Solid;
                            if (solid_ != null)
                            {
                                foreach (Face face in solid_.Faces)
                                {
                                    arFaces.Append(face);
                                }
                            }
                        }
                    }
                }
            }
            return arFaces;
        }

        /// <summary>
        /// 获取所有墙体的基线。
        /// </summary>
        /// <param name="arWall">墙集合。</param>
        /// <param name="arWidth">墙宽度集合。</param>
        /// <returns>墙基线集合。</returns>
        private CurveArray GetAllWallsBaseLine(List<Wall> arWall, ref double[] arWidth)
        {
            // Curves are returned in list order, and arWidth must hold at least arWall.Count slots
            // or SetValue throws.
            CurveArray curves = new CurveArray();
            int nWallCount = 0;
            foreach (Wall wall in arWall)
            {
                LocationCurve lc = wall.Location as LocationCurve;
                curves.Append(lc.Curve);
                arWidth.SetValue(wall.Width, nWallCount);
                nWallCount++;
            }
            return curves;
        }

        /// <summary>
        /// 添加相邻墙体（该墙体的一个端部挨着交点）。
        /// </summary>
        /// <param name="ptIntersection">墙交点。</param>
        /// <param name="basel">墙基线。</param>
        /// <param name="dWidth">墙厚度。</param>
        /// <param name="wallId">墙ID号。</param>
        private void AddWallCell(XYZ ptIntersection, Line basel, double dWidth, ref int wallId)
        {
            // Creates one cell with the current ID. wallId is advanced through ref, so IDs stay
            // unique across calls and start from the 1 set in Execute.
            WallModelCell wallCell = new WallModelCell();
            wallCell.InitWallModelCell(wallId, ptIntersection, basel, dWidth, TgCorGlobleVar.GbvDoc);
            wallId = wallId + 1;
            TgCorGlobleVar.GbvArWallCell.Add(wallCell);
        }

        /// <summary>
        /// 添加相交叉墙体。
        /// </summary>
        /// <param name="ptIntersection">墙交点。</param>
        /// <param name="basel">墙基线。</param>
        /// <param name="dWidth">墙宽度。</param>
        /// <param name="wallId">墙id号。</param>
        private void AddTwoWallCell(XYZ ptIntersection, Line basel, double dWidth, ref int wallId)
        {
            WallModelCell wallCell_1 = new WallModelCell();
            XYZ pt_1 = basel.GetEndPoint(0);
            XYZ pt_2 = basel.GetEndPoint(1);
            Line line_1 = basel;

            // Both halves end at the intersection point, pt_1 to the point and pt_2 to the point,
            // so each cell's line runs from a wall end toward the corner.
            line_1 = Line.CreateBound(pt_1, ptIntersection);

            Line line_2 = basel;
            line_2 = Line.CreateBound(pt_2, ptIntersection);

            wallCell_1.InitWallModelCell(wallId, ptIntersection, line_1, dWidth, TgCorGlobleVar.GbvDoc);
            wallId = wallId + 1;
            WallModelCell wallCell_2 = new WallModelCell();
            wallCell_2.InitWallModelCell(wallId, ptIntersection, line_2, dWidth, TgCorGlobleVar.GbvDoc);
            wallId = wallId + 1;

            TgCorGlobleVar.GbvArWallCell.Add(wallCell_1);
            TgCorGlobleVar.GbvArWallCell.Add(wallCell_2);
        }
        private void PostEscToRevit()
        {
            // 0x1B is the Escape virtual-key code and 0x100 is the WM_KEYDOWN message. SendMessage
            // returns only after Revit's window has processed it, and the result is not used.
            int ESC = 0x1B;
            int WM_KEYDOWN = 0x100;

            int result;
            result = TgUtility.SendMessage(TgCorGlobleVar.GbvRevitHandle, (uint)WM_KEYDOWN, (uint)ESC, 0);
        }

        public void TgWall_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            // The sender is the Revit Application, which is wrapped to read the current active UI
            // document and its Document.
            Autodesk.Revit.ApplicationServices.Application app = sender as Autodesk.Revit.ApplicationServices.Application;
            if (app != null)
            {
                UIApplication uiApp = new UIApplication(app);
                TgCorGlobleVar.GbvUIDoc = uiApp.ActiveUIDocument;
                TgCorGlobleVar.GbvDoc = uiApp.ActiveUIDocument.Document;
            }

        }
    }
}
