/*
 * Wall tooling for Revit. TgWallRequestHandler runs inside Revit's ExternalEvent. For the
 * "CreatWall" request it reads the settings held in TgWallGlobleVar and can duplicate a wall type,
 * rebuilding its layers as one structural core plus optional left and right insulation. It then
 * writes the fire-rating text parameter and asks Revit to start placing walls of the resulting
 * type. TgWallDimensionGlobleVar lets the user pick two points with a rubber-band jig. It gathers
 * the active view's linear dimensions whose line crosses the picked segment, and the walls, door
 * hosts and window hosts inside the rectangle the points span.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using ValdeFen;

namespace SelmeZo
{
    public class TgWallRequestHandler : IExternalEventHandler
    {
        /// <summary>
        /// Set through RequestCmd before the event is raised. Only "CreatWall" has an effect; any
        /// other value makes Execute do nothing beyond bringing Revit's window forward.
        /// </summary>
        private string m_sRequest = "";
        /// <summary>
        /// The type placed at the end of Execute: first the globally chosen type, then the new
        /// duplicate when creation is requested.
        /// </summary>
        private WallType m_wallTypeSetCur; //设置的墙类型

        /// <summary>	
        /// 设置或获取成员变量的值	
        /// </summary>	
        public string RequestCmd
        {
            get { return m_sRequest; }
            set { m_sRequest = value; }
        }

        /// <summary>	
        /// 实现的父类方法	
        /// </summary>	
        public string GetName()
        {
            // Name Revit reports for this external event handler.
            return "WallCmd";
        }

        /// <summary>	
        /// 实现的父类方法	
        /// </summary>	

        public void Execute(UIApplication uiApp)
        {
            //设置窗口置于前台
            TgUtility.SetForegroundWindow(TgWallGlobleVar.GbvRevitHandle);
            if (m_sRequest == "CreatWall")
            {
                m_wallTypeSetCur = TgWallGlobleVar.GbvSetCurWallType;
                // With GbvbCreat set, a new type must be duplicated first, and a failed duplicate
                // skips placement entirely. With it clear, the chosen type is used as is. Either
                // way the fire rating is written before placement, so placed walls carry it.
                if ((TgWallGlobleVar.GbvbCreat && CreatWallType(uiApp.ActiveUIDocument.Document)) || !TgWallGlobleVar.GbvbCreat)
                {
                    SetWallTypeFireproof(m_wallTypeSetCur, uiApp.ActiveUIDocument.Document);
                    // Revit acts on this placement request after the handler returns, and the user
                    // then places walls of m_wallTypeSetCur interactively.
                    uiApp.ActiveUIDocument.PostRequestForElementTypePlacement(m_wallTypeSetCur);
                }
            }
        }
        /// <summary>
        /// 创建基本墙类型
        /// </summary>
        /// <param name="SetWallType"></param>
        /// <param name="doc"></param>
        private void CreatBasicWallType(WallType SetWallType, Document doc)
        {
            // Runs in its own transaction. Any SystemException rolls back and is swallowed,
            // leaving the type unchanged without telling the caller.
            Transaction transaction = new Transaction(doc, "GetCopyWallType");
            try
            {
                transaction.Start();


                //创建材质
                if (TgWallGlobleVar.GbvsMeterialId == null)
                {
                    // The material id is cached in TgWallGlobleVar, so a material is created only
                    // while that id is still null and is reused afterwards.
                    TgWallGlobleVar.GbvsMeterialId = TgUtility.CreatNewMaterial(doc, TgWallGlobleVar.GbvsMeterialName);
                }
                //  设置渲染外观
                CompoundStructure wallStructure = SetWallType.GetCompoundStructure();
                // Every existing layer is replaced by one structure layer whose width is
                // GbvdWallWidth converted by TgUnit.CovertToAPI. WallTypeAddInsulatingLayer relies
                // on this single layer sitting at index 0.
                List<CompoundStructureLayer> layer = new List<CompoundStructureLayer>();
                CompoundStructureLayer nLayer = new CompoundStructureLayer();
                nLayer.Function = MaterialFunctionAssignment.Structure;
                nLayer.Width = TgUnit.CovertToAPI(TgWallGlobleVar.GbvdWallWidth, doc);

                if (TgWallGlobleVar.GbvsMeterialId != null)
                {
                    nLayer.MaterialId = TgWallGlobleVar.GbvsMeterialId;
                }

                layer.Add(nLayer);

                // After SetLayers the list holds one layer, so the structural material index set
                // next can only be 0.
                wallStructure.SetLayers(layer);
                //设置结构层材质序号0
                wallStructure.StructuralMaterialIndex = 0;
                //将新的保温层设置赋值于墙类型
                SetWallType.SetCompoundStructure(wallStructure);
                transaction.Commit();
            }
            catch (SystemException ex)
            {
                transaction.RollBack();
            }
        }
        /// <summary>
        /// 为新族类型添加保温层
        /// </summary>
        /// <param name="SetWallType"></param>
        /// <param name="doc"></param>
        private void WallTypeAddInsulatingLayer(WallType SetWallType, Document doc)
        {
            Transaction transaction = new Transaction(doc, "GetCopyWallType");
            try
            {
                transaction.Start();
                CompoundStructure wallStructure = SetWallType.GetCompoundStructure();
                IList<CompoundStructureLayer> Layers = wallStructure.GetLayers();

                CompoundStructureLayer layer = new CompoundStructureLayer();
                layer.Function = MaterialFunctionAssignment.Insulation;//保温层
                // Right insulation goes to index 1, just after the core, and left insulation is
                // inserted at index 0 afterwards, so it does not shift the right one. Example with
                // core S: [S], then right gives [S, R], then left gives [L, S, R]. Doing left
                // first would give [L, R, S].
                if (TgWallGlobleVar.GbvbRightHeat)
                {
                    layer = new CompoundStructureLayer();
                    layer.Function = MaterialFunctionAssignment.Insulation;//保温层
                    layer.Width = TgUnit.CovertToAPI(TgWallGlobleVar.GbvdRightHeat, doc);
                    Layers.Insert(1, layer);
                }
                if (TgWallGlobleVar.GbvbLeftHeat)
                {
                    layer = new CompoundStructureLayer();
                    layer.Function = MaterialFunctionAssignment.Insulation;//保温层
                    layer.Width = TgUnit.CovertToAPI(TgWallGlobleVar.GbvdLeftHeat, doc);
                    Layers.Insert(0, layer);
                }
                // With neither flag set, the layers are written back unchanged.
                wallStructure.SetLayers(Layers);
                //将新的保温层设置赋值于墙类型
                SetWallType.SetCompoundStructure(wallStructure);
                transaction.Commit();
            }
            catch (SystemException ex)
            {
                transaction.RollBack();
            }
        }
        /// <summary>
        /// Returns true even when a layer step has rolled back, because the inner catches swallow
        /// their errors; false comes from a failed duplicate or an exception escaping them.
        /// </summary>
        private bool CreatWallType(Document doc)
        {
            try
            {
                Transaction transaction = new Transaction(doc, "GetCopyWallType");
                try
                {
                    transaction.Start();
                    // On failure the field keeps the type it held before, and the method
                    // returns false without touching that type.
                    m_wallTypeSetCur = TgWallGlobleVar.GbvCopyWallType.Duplicate(TgWallGlobleVar.GbvsNewWallTypeName) as WallType;
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.RollBack();
                    return false;
                }
                // Each layer step commits or rolls back in its own transaction, so a rollback in
                // one undoes neither the other step nor the duplicate.
                CreatBasicWallType(m_wallTypeSetCur, doc);
                WallTypeAddInsulatingLayer(m_wallTypeSetCur, doc);
                try
                {
                    // The committed transaction object is started again just to regenerate. A
                    // failure here is rolled back and ignored, and true is still returned.
                    transaction.Start();
                    doc.Regenerate();
                    transaction.Commit();
                }
                catch (SystemException ex)
                {
                    transaction.RollBack();
                }
                return true;
            }
            catch (SystemException ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Writes GbvsFireproof into the type parameter named "防火等级"; the value "无" stores an empty
        /// string instead. If no such parameter exists, the transaction commits with nothing
        /// changed.
        /// </summary>
        private void SetWallTypeFireproof(WallType SetWallType, Document doc)
        {
            Transaction transaction = new Transaction(doc, "GetCopyWallType");
            try
            {
                transaction.Start();
                foreach (Parameter p in SetWallType.Parameters)
                {
                    Definition dd = p.Definition;
                    string name = dd.Name;
                    if (p.Definition.Name == "防火等级")
                    {
                        if (TgWallGlobleVar.GbvsFireproof == "无")
                        {
                            p.Set("");
                        }
                        else
                        {
                            p.Set(TgWallGlobleVar.GbvsFireproof);
                        }
                        // Stops at the first match, so only one parameter of that name is set.
                        break;
                    }
                }

                transaction.Commit();
            }
            catch (SystemException ex)
            {
                transaction.RollBack();
            }
        }

    }

    public static class TgWallDimensionGlobleVar
    {
        /// <summary>
        /// 获取墙的尺寸标注判断范围
        /// </summary>
        /// <param name="uidoc"></param>
        /// <param name="doc"></param>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        static public bool GetSelectWalls(UIDocument uidoc, Document doc, ref XYZ point2, ref List<Element> walls,
            ref List<Dimension> dims)
        {
            #region 设置当前视图
            // Returns false when the view is refused, a pick is cancelled or fails, the two picks
            // coincide, or the spanned outline is empty. Otherwise it returns true, even if
            // collection stopped early on an exception. walls and dims are appended to, not
            // cleared, and point2 receives the second pick.
            if (!TgUtility.JudgeCurrentView(doc))
            {
                TgViewDlg dc = new TgViewDlg(uidoc, doc);
                // Builds its own owner wrapper from the process main window instead of reading
                // TgWallGlobleVar.
                IntPtr handle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
                TgRevitWindowHandle TgHandle = new TgRevitWindowHandle(handle);
                dc.ShowDialog(TgHandle);
                DialogResult dr = dc.DialogResult;
                if (dr != System.Windows.Forms.DialogResult.OK)
                {
                    TaskDialog.Show("警告！", "当前视图不能执行该操作!");
                    return false;
                }
            }
            #endregion
            XYZ point1 = null;
            XYZ ptLU = null;
            XYZ ptRD = null;

            try
            {
                // The jig's UpData event passes mouse events to UpDataJig. The first pick is added
                // to the jig's drawer, and FinishJig runs only after the second pick succeeds.
                // Cancelling either PickPoint throws, and the catch turns that into false.
                TgCurveJig jig = new TgCurveJig(uidoc);
                jig.UpData += new TgCurveJig._delegate_UpData(UpDataJig);
                point1 = uidoc.Selection.PickPoint("请选择第一个点:");
                jig.Drawer.AddPtToList(point1, true);
                point2 = uidoc.Selection.PickPoint("请选择第二个点:");
                jig.FinishJig();

            }
            catch
            {
                return false;
            }
            // Coincident picks span no region, and Line.CreateBound below would reject a
            // zero-length line.
            if (point1.IsAlmostEqualTo(point2))
            {
                return false;
            }

            try
            {
                #region 选择与范围相交的尺寸标注
                // The picked segment that a dimension line must cross to be collected.
                Line line1 = Line.CreateBound(point1, point2);
                try
                {
                    // Any exception in this scan ends it silently, keeping the dimensions found so
                    // far; wall collection below still runs.
                    FilteredElementCollector ft = new FilteredElementCollector(uidoc.Document).OfClass(typeof(Dimension));
                    FilteredElementIterator iter = ft.GetElementIterator();
                    iter.Reset();
                    while (iter.MoveNext())
                    {
                        Dimension curDimension = iter.Current as Dimension;
                        // Only dimensions drawn in the active view qualify, and each must have at
                        // least two references, a category named "尺寸标注" and a straight dimension
                        // line.
                        if (curDimension != null && curDimension.OwnerViewId == doc.ActiveView.Id &&
                            curDimension.References.Size >= 2 && curDimension.Category != null &&
                             curDimension.Category.Name == "尺寸标注" && curDimension.Curve is Line)
                        {
                            Line curve = curDimension.Curve as Line;
                            // An unbound dimension line has no ends to intersect, so a bounded
                            // line is built from the measured value or values. A bound line is
                            // used as it is.
                            if (!curve.IsBound)
                            {
                                double? dim = curDimension.Value;
                                // A dimension with no value and no segments gives nothing to build
                                // from, so it is skipped.
                                if ((dim == null || dim == 0) && curDimension.Segments.Size == 0)
                                    continue;
                                XYZ oriDir = curve.Direction;
                                if (dim != null && dim != 0)
                                {
                                    XYZ curOrigin = curve.Origin;
                                    XYZ curOri_normal = oriDir;
                                    XYZ perpoOri = TgUtility.RotateVector(Math.PI, curOri_normal);
                                    // For a single value, the line runs half the value from the
                                    // origin along the direction, and half along that direction
                                    // rotated by π through TgUtility.RotateVector. If that
                                    // rotation reverses the vector, origin (0,0,0), direction
                                    // (1,0,0) and value 10 give ends (5,0,0) and (-5,0,0).
                                    XYZ oriPt = curOrigin + System.Convert.ToDouble(dim) / 2 * oriDir;
                                    XYZ perPt = curOrigin + System.Convert.ToDouble(dim) / 2 * perpoOri;
                                    curve = Line.CreateBound(oriPt, perPt);
                                }
                                // A multi-segment dimension overrides the single-value line. Each
                                // segment contributes two ends around its own origin, and the
                                // farthest-apart pair of all these points spans the whole chain.
                                if (curDimension.Segments.Size != 0)
                                {
                                    List<XYZ> pts = new List<XYZ>();
                                    foreach (DimensionSegment e in curDimension.Segments)
                                    {
                                        XYZ curOrigin = e.Origin;
                                        XYZ curOri_normal = oriDir;
                                        XYZ perpoOri = TgUtility.RotateVector(Math.PI, curOri_normal);
                                        XYZ oriPt = curOrigin + System.Convert.ToDouble(e.Value) / 2 * curOri_normal;
                                        pts.Add(oriPt);
                                        XYZ perPt = curOrigin + System.Convert.ToDouble(e.Value) / 2 * perpoOri;
                                        pts.Add(perPt);
                                    }
                                    XYZ ptLD = null;
                                    XYZ ptRU = null;
                                    double dMaxLen = 0;
                                    // Brute-force search over all point pairs, O(n²). The first
                                    // pair compared is a point with itself, so dMaxLen stays 0 and
                                    // keeps being reset until a distinct pair appears. After that,
                                    // only strictly longer pairs replace it.
                                    foreach (XYZ pt1 in pts)
                                    {
                                        foreach (XYZ pt2 in pts)
                                        {
                                            if (dMaxLen == 0)
                                            {
                                                dMaxLen = pt1.DistanceTo(pt2);
                                                ptLD = pt1;
                                                ptRU = pt2;
                                            }
                                            else
                                            {
                                                if (pt1.DistanceTo(pt2) > dMaxLen)
                                                {
                                                    dMaxLen = pt1.DistanceTo(pt2);
                                                    ptLD = pt1;
                                                    ptRU = pt2;
                                                }
                                            }
                                        }
                                    }
                                    curve = Line.CreateBound(ptLD, ptRU);
                                }
                            }
                            // Before the crossing test, the dimension line is moved to the
                            // elevation of the active view's level.
                            curve = TgUtility.SetLineLocationIntoCurLevel(curve, doc.ActiveView.GenLevel.Elevation);
                            XYZ intersctionPoint = new XYZ();
                            if (TgUtility.GetIntersectionForCurve(line1, curve, ref intersctionPoint))
                            {
                                // dims is not checked for duplicates, unlike walls below.
                                dims.Add(curDimension);
                            }
                        }
                    }
                }
                catch
                {
                }
                #endregion
                // ptLU receives the minimum corner and ptRD the maximum. Outline reads them in
                // that order, and IsEmpty catches a minimum that exceeds the maximum.
                GetMinMaxPoint(point1, point2, ref ptLU, ref ptRD);
                Outline ol = new Outline(ptLU, ptRD);
                if (ol.IsEmpty)
                {
                    return false;
                }
                BoundingBoxIntersectsFilter bboxIntersectsFilter = new BoundingBoxIntersectsFilter(ol);
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                // Every element whose bounding box meets the outline is gathered, whatever its
                // category, before TgUtility.SelectCurLevelElement narrows the list.
                IList<Element> elesFilter = collector
                    .WherePasses(bboxIntersectsFilter).ToElements();
                elesFilter = TgUtility.SelectCurLevelElement(elesFilter, doc);
                List<Element> elesFilterValue = new List<Element>();
                foreach (Element ele in elesFilter)
                {
                    // Walls, doors and windows are kept; doors and windows contribute only their
                    // host.
                    if (ele.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls
                        || ele.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors
                        || ele.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                    {
                        elesFilterValue.Add(ele);
                    }
                }
                foreach (Element ele in elesFilterValue)
                {
                    if (ele.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
                    {
                        bool b = false;
                        // Walls already in the caller's list, compared by UniqueId, are not added
                        // again. Hosts get the same check, so a wall reached directly and through
                        // an opening is listed once.
                        foreach (Element wallele in walls)
                        {
                            if (wallele.UniqueId == ele.UniqueId)
                            {
                                b = true;
                                break;
                            }
                        }
                        if (!b)
                        {
                            walls.Add(ele);
                        }
                    }
                    else if (ele is FamilyInstance)
                    {
                        // A door or window instance adds its Host element in place of itself.
                        FamilyInstance ff = ele as FamilyInstance;
                        Element host = ff.Host;
                        bool b = false;
                        foreach (Element wallele in walls)
                        {
                            if (wallele.UniqueId == host.UniqueId)
                            {
                                b = true;
                                break;
                            }
                        }
                        if (!b)
                        {
                            walls.Add(host);
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            catch (Exception)
            {
            }
            return true;
        }
        /// <summary>
        /// Called by the jig on mouse events; moves the drawer's active point to the cursor
        /// location.
        /// </summary>
        private static void UpDataJig(TgCurveJig Jig, MouseEventArgs e)
        {
            Jig.Drawer.SetActivePoint(e.Location);
        }
        /// <summary>
        /// 获取最
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="ptLD"></param>
        /// <param name="ptRU"></param>
        static public void GetMinMaxPoint(XYZ point1, XYZ point2, ref XYZ ptLD, ref XYZ ptRU)
        {
            // Returns, through ptLD and ptRU, the minimum and maximum corners of the axis-aligned
            // rectangle the two points span. The two shortcuts fire only when point1 lies exactly
            // +Y or +X of point2 after normalizing. Other straight runs, such as point1 directly
            // below point2, fall to the general branch.
            XYZ nearest = (point1 - point2).Normalize();
            //竖直方向直线
            if (nearest.IsAlmostEqualTo(new XYZ(0, 1, 0)))
            {
                if (point1.Y > point2.Y)
                {
                    ptLD = point2;
                    ptRU = point1;
                }
                else
                {
                    ptLD = point1;
                    ptRU = point2;
                }
            }
            //水平方向直线
            else if (nearest.IsAlmostEqualTo(new XYZ(1, 0, 0)))
            {
                if (point1.X > point2.X)
                {
                    ptLD = point2;
                    ptRU = point1;
                }
                else
                {
                    ptLD = point1;
                    ptRU = point2;
                }
            }
            else
            {
                // The other two rectangle corners come from crossing the vertical line through one
                // pick with the horizontal line through the other. Example: picks (4,1,0) and
                // (0,3,0) give corners (4,3,0) and (0,1,0), so ptLD is (0,1,0) and ptRU is
                // (4,3,0).
                XYZ ptIntersectionPoint1 = null;
                XYZ ptIntersectionPoint2 = null;
                XYZ normalVertical = new XYZ(0, 1, 0);
                XYZ normalHorizontal = new XYZ(1, 0, 0);
                Line lineVertical1 = Line.CreateUnbound(point1, normalVertical);
                Line lineHorizontal1 = Line.CreateUnbound(point1, normalHorizontal);
                Line lineVertical2 = Line.CreateUnbound(point2, normalVertical);
                Line lineHorizontal2 = Line.CreateUnbound(point2, normalHorizontal);
                TgUtility.GetIntersectionForUnboundCurve(lineVertical1, lineHorizontal2, ref ptIntersectionPoint1, false);
                TgUtility.GetIntersectionForUnboundCurve(lineHorizontal1, lineVertical2, ref ptIntersectionPoint2, false);
                // The nested conditionals take the smallest X and smallest Y among the picks and
                // corners, keeping point1's Z. The next statement takes the largest.
                ptLD = new XYZ(point1.X < point2.X ? (point1.X < ptIntersectionPoint1.X ? (point1.X < ptIntersectionPoint2.X ? point1.X : ptIntersectionPoint2.X) : (ptIntersectionPoint1.X < ptIntersectionPoint2.X ? ptIntersectionPoint1.X : ptIntersectionPoint2.X)) : (point2.X < ptIntersectionPoint1.X ? (point2.X < ptIntersectionPoint2.X ? point2.X : ptIntersectionPoint2.X) : (point1.X < ptIntersectionPoint1.X ? (point1.X < ptIntersectionPoint2.X ? point1.X : ptIntersectionPoint2.X) : (ptIntersectionPoint1.X < ptIntersectionPoint2.X ? ptIntersectionPoint1.X : ptIntersectionPoint2.X))),
                    point1.Y < point2.Y ? (point1.Y < ptIntersectionPoint1.Y ? (point1.Y < ptIntersectionPoint2.Y ? point1.Y : ptIntersectionPoint2.Y) : (ptIntersectionPoint1.Y < ptIntersectionPoint2.Y ? ptIntersectionPoint1.Y : ptIntersectionPoint2.Y)) : (point2.Y < ptIntersectionPoint1.Y ? (point2.Y < ptIntersectionPoint2.Y ? point2.Y : ptIntersectionPoint2.Y) : (point1.Y < ptIntersectionPoint1.Y ? (point1.Y < ptIntersectionPoint2.Y ? point1.Y : ptIntersectionPoint2.Y) : (ptIntersectionPoint1.Y < ptIntersectionPoint2.Y ? ptIntersectionPoint1.Y : ptIntersectionPoint2.Y))),point1.Z);
                ptRU = new XYZ(point1.X > point2.X ? (point1.X > ptIntersectionPoint1.X ? (point1.X > ptIntersectionPoint2.X ? point1.X : ptIntersectionPoint2.X) : (ptIntersectionPoint1.X > ptIntersectionPoint2.X ? ptIntersectionPoint1.X : ptIntersectionPoint2.X)) : (point2.X > ptIntersectionPoint1.X ? (point2.X > ptIntersectionPoint2.X ? point2.X : ptIntersectionPoint2.X) : (point1.X > ptIntersectionPoint1.X ? (point1.X > ptIntersectionPoint2.X ? point1.X : ptIntersectionPoint2.X) : (ptIntersectionPoint1.X > ptIntersectionPoint2.X ? ptIntersectionPoint1.X : ptIntersectionPoint2.X))),
                point1.Y > point2.Y ? (point1.Y > ptIntersectionPoint1.Y ? (point1.Y > ptIntersectionPoint2.Y ? point1.Y : ptIntersectionPoint2.Y) : (ptIntersectionPoint1.Y > ptIntersectionPoint2.Y ? ptIntersectionPoint1.Y : ptIntersectionPoint2.Y)) : (point2.Y > ptIntersectionPoint1.Y ? (point2.Y > ptIntersectionPoint2.Y ? point2.Y : ptIntersectionPoint2.Y) : (point1.Y > ptIntersectionPoint1.Y ? (point1.Y > ptIntersectionPoint2.Y ? point1.Y : ptIntersectionPoint2.Y) : (ptIntersectionPoint1.Y > ptIntersectionPoint2.Y ? ptIntersectionPoint1.Y : ptIntersectionPoint2.Y))), point1.Z);
            }
            // A side with no width would give an Outline with no extent, so a difference within
            // 1e-9 pushes ptRU out by 0.0001 internal units. Example: picks (2,5,0) and (2,0,0)
            // take the vertical shortcut, giving ptLD (2,0,0) and ptRU (2.0001,5,0).
            double dResult = ptLD.X - ptRU.X;
            if (dResult > -1e-9 && dResult < 1e-9)
            {
                ptRU = new XYZ(ptRU.X + 0.0001, ptRU.Y, ptRU.Z);
            }
            dResult = ptLD.Y - ptRU.Y;
            if (dResult > -1e-9 && dResult < 1e-9)
            {
                ptRU = new XYZ(ptRU.X, ptRU.Y + 0.0001, ptRU.Z);
            }
        }
        /// <summary>
        /// 得到
        /// </summary>
        /// <param name="sAll"></param>
        /// <param name="sSub1"></param>
        /// <param name="sSub2"></param>
        /// <returns></returns>
        private static int JudgeIncludeString(string sAll, string sSub1, string sSub2)
        {
            // Ranks a name against two substrings: 1 when it contains both, 2 when it contains
            // only sSub1, and 0 when it lacks sSub1, even if sSub2 is present. Example: "ab" with
            // "a" and "b" gives 1; "ac" gives 2.
            if (sAll.Contains(sSub1))
            {
                if (sAll.Contains(sSub2))
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            return 0;
        }

        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="pElement"></param>
        /// <param name="iSurface"></param>
        /// <param name="iSection"></param>
        /// <param name="sSub1"></param>
        /// <param name="sSub2"></param>
        /// <param name="sSub3"></param>
        /// <param name="sSub4"></param>
        /// <param name="psurface"></param>
        /// <param name="psection"></param>
        private static void setFillPatternElement(FillPatternElement pElement, int iSurface, int iSection, string sSub1, string sSub2, string sSub3,
            string sSub4, ref FillPatternElement psurface, ref FillPatternElement psection)
        {
            // Each slot's rank means 0 for no match yet, 2 for a partial match and 1 for a full
            // match. At 0, any match from JudgeIncludeString takes the slot. At 2, only a full
            // match replaces the holder and raises the rank to 1. At 1 the slot is left alone. The
            // surface slot tests sSub1 and sSub2; the section slot tests sSub3 and sSub4.
            int iResult;
            switch (iSurface)
            {
                case 0:
                    iSurface = JudgeIncludeString(pElement.Name, sSub1, sSub2);
                    if (iSurface != 0)
                        psurface = pElement;
                    break;
                case 2:
                    iResult = JudgeIncludeString(pElement.Name, sSub1, sSub2);
                    if (iResult == 1)
                    {
                        iSurface = 1;
                        psurface = pElement;
                    }
                    break;
                default:
                    break;
            }
            switch (iSection)
            {
                case 0:
                    iSection = JudgeIncludeString(pElement.Name, sSub3, sSub4);
                    if (iSection != 0)
                    {
                        psection = pElement;
                    }
                    break;
                case 2:
                    iResult = JudgeIncludeString(pElement.Name, sSub3, sSub4);
                    if (iResult == 1)
                    {
                        iSection = 1;
                        psection = pElement;
                    }
                    break;
                default:
                    break;
            }
        }
    }

}
