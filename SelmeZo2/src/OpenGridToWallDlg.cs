/*
 * Turns a box-selected set of grids, or of model lines and arcs, into Revit walls. Execute shows
 * the option form modelessly, collects the picked curves and hands them to GetWallBaseLine, which
 * splits them at their mutual crossings (Intersects, CreateBreakedCurve, BreakCurve) and, in grid
 * mode, walks the outer loop in ConstrutOutline while recording a sideways offset direction for
 * every loop segment. OffsetOutline then moves the loop corners by half the outer-minus-inner
 * width and snaps inner segments to them, MergeCurve optionally joins pieces that continue each
 * other, and DrawWall creates one wall per curve, flipping outer walls by the ArcWallIsFilp or
 * VectorIsEquals rules. Points are matched throughout with a 0.001 tolerance through
 * XYZComparer-keyed dictionaries, and the direction map is keyed by the segment objects
 * themselves, so the loop segments must not be replaced before OffsetOutline has read them.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;
using ValdeFen;
using System.Diagnostics;

namespace SelmeZo
{
    /// <summary>
    /// Manual transaction mode means the command itself must open a Transaction around every model
    /// change; DrawWall and the deletion step below each start and commit their own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class OpenGridToWallDlg : IExternalCommand
    {
        /// <summary>
        /// Used by the rectangle pick so that only Grid and ModelCurve elements can be collected;
        /// which of the two kinds is actually used is decided later by the form's GirdToWall
        /// option.
        /// </summary>
        private class GridSelectionFilter : ISelectionFilter
        {
            public bool AllowElement(Element element)
            {
                if (element is Grid || element is ModelCurve)
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Returning false rejects every sub-element reference, so the pick yields whole
            /// elements only.
            /// </summary>
            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }

        /// <summary>
        /// Active document captured at the start of Execute.
        /// </summary>
        private Document m_doc;

        /// <summary>
        /// Normalizes the vector from planePoint to point and checks the sign of its dot product
        /// with normal, so only the side matters, not the distance. For normal (0,0,1), planePoint
        /// at the origin and point (1,0,2) the dot product is 2/√5, giving true; a point with
        /// negative height gives false.
        /// </summary>
        private bool IsPointAbovePlane(XYZ normal, XYZ planePoint, XYZ point)
        {
            XYZ plane2point = point - planePoint;
            plane2point = plane2point.Normalize();
            double value = plane2point.DotProduct(normal);

            return value > 0;
        }

        /// <summary>
        /// Runs the whole command in order: view check, option form, pick, splitting and outline,
        /// offset, optional merge, wall creation and optional deletion of the picked elements.
        /// </summary>
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet eleSet)
        {
            UIDocument uidoc = cmdData.Application.ActiveUIDocument;
            Document doc = cmdData.Application.ActiveUIDocument.Document;
            m_doc = doc;

            // When the view check fails the user gets a view dialog; any result other than OK
            // shows a warning and ends the command as Failed before anything is picked.
            if (!TgUtility.JudgeCurrentView(doc))
            {
                TgViewDlg dlgView = new TgViewDlg(cmdData.Application.ActiveUIDocument, doc);
                dlgView.ShowDialog(TgWallGlobleVar.GbvRevitWindow);
                if (dlgView.DialogResult != System.Windows.Forms.DialogResult.OK)
                {
                    Autodesk.Revit.UI.TaskDialog.Show("警告！", "当前视图不能执行该操作!");
                    return Result.Failed;
                }
            }

            // The form is shown with Show rather than ShowDialog, so the user can keep working in
            // the Revit view while it is open; its options (mode, widths, heights, wall types,
            // merge and delete flags) are only read after the pick below has finished.
            GridToWallForm gridWallForm = new GridToWallForm();
            gridWallForm.ClientSize = new System.Drawing.Size(345, 158);
            gridWallForm.CurrentDocument = doc;
            //设定窗体打开位置
            Rect rDlg = new Rect();
            // Places the form relative to the Revit main window: if that window's top-left corner
            // is at (100, 50), the form opens at (500, 250).
            TgUtility.GetWindowRect(Process.GetCurrentProcess().MainWindowHandle, ref rDlg);
            gridWallForm.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            gridWallForm.Location = new System.Drawing.Point(rDlg.left + 400, rDlg.top + 200);
            // Passing the Revit main window as owner keeps the modeless form above it.
            gridWallForm.Show(new TgRevitWindowHandle(Process.GetCurrentProcess().MainWindowHandle));
            gridWallForm.Visible = true;

            //选择轴网
            Selection sel = cmdData.Application.ActiveUIDocument.Selection;
            GridSelectionFilter filter = new GridSelectionFilter();
            try
            {
                IList<Element> eleRefers = null;
                // Repeats the rectangle pick until at least one element passes the filter, so an
                // empty box simply asks again. Cancelling the pick raises an exception in the
                // Revit API, which the outer catch swallows, after which the command still returns
                // Succeeded.
                while (eleRefers == null || eleRefers.Count == 0)
                {
                    eleRefers = sel.PickElementsByRectangle(filter, "请框选来选择一个轴网集：");
                }

                // Grid mode needs at least four picked elements; with three grids the form is
                // closed and the command fails. The count is of picked elements, so model curves
                // picked alongside grids also count even though grid mode ignores them.
                if (gridWallForm.GirdToWall && eleRefers.Count < 4)
                {
                    gridWallForm.Close();
                    return Result.Failed;
                }                

          // Collects the geometry to build walls from: clones of grid curves in grid mode, or the
          // location curves of model lines and arcs otherwise. An element of the other kind is
          // skipped in each mode.
          List<Curve> lstCurveCheck = new List<Curve>();
            foreach (Element curveEle in eleRefers)
            {
                if (curveEle is Grid && gridWallForm.GirdToWall)
                {
                    if ((curveEle as Grid).Curve is Line)
                    {
                        //查看此线是不是多线段轴网中的线，如果是或的多线段的轴网的id
                        ElementId id2 = MultiSegmentGrid.GetMultiSegementGridId(curveEle as Grid);
                        if (id2 != ElementId.InvalidElementId)
                        {
                            continue;
                        }
                    }
                    // Cloned so the splitting and offsetting below work on copies instead of the
                    // grid's own curve.
                    lstCurveCheck.Add((curveEle as Grid).Curve.Clone());
                }
                if (curveEle is ModelCurve && !gridWallForm.GirdToWall)
                {
                    ModelCurve modelCurve = curveEle as ModelCurve;
                    // Only ModelLine and ModelArc are taken; any other kind of model curve
                    // contributes nothing.
                    if (modelCurve is ModelLine)
                    {
                        ModelLine modelLine = modelCurve as ModelLine;
                        Curve curve = (modelLine.Location as LocationCurve).Curve;
                        lstCurveCheck.Add(curve);
                    }
                    else if (modelCurve is ModelArc)
                    {
                        ModelArc modelArc = modelCurve as ModelArc;
                        Curve curve = (modelArc.Location as LocationCurve).Curve;
                        lstCurveCheck.Add(curve);
                    }
                }
            }

            // Receives the outer loop segments in grid mode; it stays empty in model-curve mode,
            // so no outer walls are drawn there.
            List < Curve> lstGridCurve = new List<Curve>();

            // Receives every split segment that is not on the outer loop, or in model-curve mode
            // all split segments.
            List<Curve> lstInnerCurve = new List<Curve>();

            // Maps each outer loop segment object to its unit offset direction; unlike the point
            // and curve maps built in GetWallBaseLine, it has no custom comparer.
            Dictionary<Curve, XYZ> dictCurveXYZ = new Dictionary<Curve, XYZ>();
            // The last argument chooses between tracing an outline (grid mode) and simply
            // splitting the curves.
            GetWallBaseLine(lstCurveCheck, lstGridCurve, lstInnerCurve, dictCurveXYZ, gridWallForm.GirdToWall);

            // Half the difference between outer and inner width is how far the loop moves: outer
            // 240 and inner 200 give 20 in the form's units, converted to internal units on the
            // next line. A result under 0.001 after conversion makes OffsetOutline return without
            // moving anything.
            double dOffset = (gridWallForm.OuterWidth - gridWallForm.InnerWidth) / 2;
            dOffset = TgUnit.CovertToAPI(dOffset, doc);
            // Must run before MergeCurve: it finds corners through the segments' shared end points
            // and reads the direction map keyed by the unmerged segments.
            OffsetOutline(lstGridCurve, dictCurveXYZ, lstInnerCurve, dOffset);

            // Merging joins pieces that continue each other, so a loop side split into three
            // pieces becomes one wall.
            if (gridWallForm.IsMergeWall)
            {
                MergeCurve(lstGridCurve);
                MergeCurve(lstInnerCurve);
            }

            double height = gridWallForm.WallHeight;
            double bottomHeight = gridWallForm.WallBottomHeight;
            // Both values are converted to internal units; bottomHeight is passed to Wall.Create
            // as the base offset from the level.
            height = TgUnit.CovertToAPI(height, doc);
            bottomHeight = TgUnit.CovertToAPI(bottomHeight, doc);
            // DrawWall opens its own transaction for each wall, so the walls are not created
            // inside this one.
            Transaction trans = new Transaction(doc, "轴网生墙");

                WallType outerWallType;
                WallType innerWallType;
                try
                {
                    // GetWallType(true) gives the outer type and GetWallType(false) the inner one;
                    // a null type skips the whole corresponding set of walls.
                    outerWallType = gridWallForm.GetWallType(true);
                    innerWallType = gridWallForm.GetWallType(false);
                    trans.Start();
                    trans.Commit();
                    if (outerWallType != null)
                    {
                        // Outer walls are created with IsOutWall true, so DrawWall also decides
                        // whether to flip each one.
                        DrawWall(lstGridCurve, outerWallType, doc, height, bottomHeight, true);
                    }

                    if (innerWallType != null)
                    {
                        // Grid mode draws the split inner segments after they were snapped to the
                        // offset loop; model-curve mode draws the picked curves as they were,
                        // unsplit.
                        if (gridWallForm.GirdToWall)
                        {
                            DrawWall(lstInnerCurve, innerWallType, doc, height, bottomHeight, false);
                        }
                        else
                        {
                            DrawWall(lstCurveCheck, innerWallType, doc, height, bottomHeight, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    trans.RollBack();
                }

                // Only in model-curve mode with the delete option: all picked elements are deleted
                // in one transaction, so a failure on any of them rolls back every deletion.
                if (!gridWallForm.GirdToWall && gridWallForm.DeleteGrid)
                { 
                    Transaction tr = new Transaction(doc, "delete grid");
                    try
                    {
                        tr.Start();
                        foreach (Element item in eleRefers)
                        {
                            doc.Delete(item.Id);
                        }
                        tr.Commit();
                    }
                    catch (Exception ex)
                    {
                        tr.RollBack();
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // When OverCmd is set the form stays open after the command ends; otherwise it is
            // closed here.
            if (!gridWallForm.OverCmd)
            {
                gridWallForm.Close();
            }

            // Succeeded is returned on every path that reaches here, including a cancelled pick or
            // a wall step that threw.
            return Result.Succeeded;
        }

        /// <summary>
        /// Splits lstGridCurve where its curves cross and fills the output lists; the parameter
        /// names differ from the caller's, so lstOuterWall is the caller's loop list and
        /// lstInnerWall its inner list. A curve crossed by fewer than two others yields no segment,
        /// because only curves with at least two crossing points are broken, and the parts of each
        /// curve beyond its outermost crossings are dropped.
        /// </summary>
        private void GetWallBaseLine(List<Curve> lstGridCurve, List<Curve> lstOuterWall, List<Curve> lstInnerWall, 
            Dictionary<Curve, XYZ> dictCurveDir, bool bInnerOuter)
        {
            // With fewer than four curves nothing is split: each is cloned unchanged into the
            // inner list, no outline is traced and no offset directions are recorded.
            if (lstGridCurve.Count < 4)
            {
                foreach (Curve curve in lstGridCurve)
                {
                    lstInnerWall.Add(curve.Clone());
                }
                return;
            }
            //记录轴网线交点
            List<XYZ> lstIntersectXYZ = new List<XYZ>();
            //记录每条线具有哪些交点
            Dictionary<Curve, List<XYZ>> dictCurveXYZ = new Dictionary<Curve, List<XYZ>>(new CurveComparer());
            // The curve map uses CurveComparer, so geometrically equal curves share one entry and
            // one list of crossing points.
            Intersects(lstGridCurve, lstIntersectXYZ, dictCurveXYZ);

            //记录交点对应的线
            Dictionary<XYZ, List<Curve>> dictXYZCurve = new Dictionary<XYZ, List<Curve>>(new XYZComparer());
            List<Curve> lstNewCurve = new List<Curve>();
            // Also fills dictXYZCurve, which lists for every crossing point all split segments
            // ending there; ConstrutOutline navigates the loop through it.
            CreateBreakedCurve(dictCurveXYZ, dictXYZCurve, lstNewCurve);

            if (bInnerOuter)
            {
                ConstrutOutline(dictXYZCurve, lstOuterWall, lstInnerWall, dictCurveDir);
            }
            else
            {
                // Without outline tracing every split segment counts as inner, and dictCurveDir
                // stays empty.
                lstInnerWall.AddRange(lstNewCurve);
            }
        }

        /// <summary>
        /// 求轴网线的交点
        /// </summary>
        /// <param name="lstGridCurve"></param>
        private void Intersects(List<Curve> lstGridCurve, List<XYZ> lstIntersectXYZ, Dictionary<Curve, List<XYZ>> dictCurveXYZ)
        {
            //如果轴网线中有圆弧轴网，则原有线轴网相交的地方不用断开
            bool bArc = false;
            // If any curve is an arc, crossings between two straight curves are not recorded, so
            // straight grids are split only where they meet arcs. With two crossing straight grids
            // and one arc, the straight-straight crossing is ignored.
            foreach (Curve curve in lstGridCurve)
            {
                if (curve is Arc)
                {
                    bArc = true;
                    break;
                }
            }
            //先求轴网线的交点
            int iGridCount = lstGridCurve.Count;
            for (int iCurve1 = 0; iCurve1 < iGridCount; iCurve1++)
            {
                Curve curve1 = lstGridCurve[iCurve1];
                for (int iCurve2 = iCurve1 + 1; iCurve2 < iGridCount; iCurve2++)
                {
                    Curve curve2 = lstGridCurve[iCurve2];
                    IntersectionResultArray result = null;
                    // Only pairs whose result holds exactly one point are used; a line cutting an
                    // arc twice, or a pair that does not cross, adds nothing.
                    curve1.Intersect(curve2, out result);
                    if (result != null && result.Size == 1)
                    {
                        if (curve1 is Line && curve2 is Line && bArc)
                        {
                            continue;
                        }

                        IntersectionResult pt = result[0];
                        lstIntersectXYZ.Add(pt.XYZPoint);
                        
                        // Each crossing point is appended to both curves' lists, creating a list
                        // the first time a curve is seen.
                        if (dictCurveXYZ.ContainsKey(curve1))
                        {
                            dictCurveXYZ[curve1].Add(pt.XYZPoint);
                        }
                        else
                        {
                            List<XYZ> lstXYZ = new List<XYZ>();
                            lstXYZ.Add(pt.XYZPoint);
                            dictCurveXYZ.Add(curve1, lstXYZ);
                        }

                        if (dictCurveXYZ.ContainsKey(curve2))
                        {
                            dictCurveXYZ[curve2].Add(pt.XYZPoint);
                        }
                        else
                        {
                            List<XYZ> lstXYZ = new List<XYZ>();
                            lstXYZ.Add(pt.XYZPoint);
                            dictCurveXYZ.Add(curve2, lstXYZ);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 首先按交点的距离进行排序，再将同一条线上的交点为端点两两教程，生成一组新的线
        /// </summary>
        /// <param name="dictCurveXYZ">每条线上包含的交点</param>
        /// <param name="dictXYZCurve">每个交点包含的轴网线</param>
        /// <param name="lstNewCurve">断开获得的新线</param>
        private void CreateBreakedCurve(Dictionary<Curve, List<XYZ>> dictCurveXYZ, Dictionary<XYZ, List<Curve>> dictXYZCurve, List<Curve> lstNewCurve)
        {
            // Each qualifying curve is replaced by pieces between consecutive crossings: crossings
            // at distances 2, 5 and 9 from a line's start give pieces 2–5 and 5–9, while a curve
            // with a single crossing contributes nothing.
            foreach (KeyValuePair<Curve, List<XYZ>> pair in dictCurveXYZ)
            {
                //断开的分段数目为2以上，才需要断开
                if (pair.Value.Count >= 2)
                {
                    BreakCurve(pair.Key, pair.Value, lstNewCurve, dictXYZCurve);
                }
            }
        }

        /// <summary>
        /// 构造单线轮廓，如果最边上的交点处有三条或三条以上的线，则断开此交点，不形成轮廓线
        /// </summary>
        /// <param name="dictXYZCurve"></param>
        /// <param name="lstOutline"></param>
        /// <param name="lstInnerLine"></param>
        /// <param name="dictCurveDir"></param>
        /// <returns></returns>
        private bool ConstrutOutline(Dictionary<XYZ, List<Curve>> dictXYZCurve, List<Curve> lstOutline, 
            List<Curve> lstInnerLine, Dictionary<Curve, XYZ> dictCurveDir)
        {
            // Traces the outer loop through the segment graph: it starts at the crossing point
            // farthest from the centre of the points' bounding box and, at every point, takes the
            // segment reached first when turning counterclockwise from a reference direction,
            // until it arrives back at the start. Returns false, leaving both output lists
            // untouched, when a point on the way has fewer than two segments.
            List<XYZ> lstXYZ = new List<XYZ>();
            lstXYZ.AddRange(dictXYZCurve.Keys);
            double dMinX = lstXYZ[0].X, dMinY = lstXYZ[0].Y, dMaxX = lstXYZ[0].X, dMaxY = lstXYZ[0].Y, dZ = lstXYZ[0].Z;
            foreach (XYZ pt in lstXYZ)
            {
                if (dMinX > pt.X)
                {
                    dMinX = pt.X;
                }
                if (dMaxX < pt.X)
                {
                    dMaxX = pt.X;
                }
                if (dMinY > pt.Y)
                {
                    dMinY = pt.Y;
                }
                if (dMaxY < pt.Y)
                {
                    dMaxY = pt.Y;
                }
            }
            //构造中心点,找到与中心点距离最远的点
            XYZ vtCenter = new XYZ((dMinX + dMaxX), (dMinY + dMaxY), (dZ + dZ))/2;
            // The point farthest from any fixed point is a vertex of the points' convex hull, so
            // this corner lies on the outer boundary; among equally far points the earliest in key
            // order is kept.
            XYZ ptOuterCorner = lstXYZ[0];
            foreach (XYZ pt in lstXYZ)
            {
                if (pt.DistanceTo(vtCenter) > ptOuterCorner.DistanceTo(vtCenter))
                {
                    ptOuterCorner = pt;
                }
            }
            // A start corner with fewer than two segments cannot begin a loop, so no outline and
            // no inner segments are produced and grid mode draws no walls.
            if (!dictXYZCurve.ContainsKey(ptOuterCorner) || dictXYZCurve[ptOuterCorner].Count < 2)
            {
                return false;
            }
            List<Curve> lstTempCurve = dictXYZCurve[ptOuterCorner];
            List<Curve> lstOutlineCurve = new List<Curve>();
            // For the first step the reference direction points from the centre out through the
            // corner.
            XYZ outlineDir = ptOuterCorner - vtCenter;
            XYZ ptNext = null;

            //旋转轮廓线
            XYZ ptOuterPoint = ptOuterCorner;
            Curve preCurve = null;
            // The starting value 10 is above 2π, the largest angle AngleOnPlaneTo returns, so the
            // first candidate always becomes the current best.
            double dCurrentAngle = 10;



            foreach (Curve curve in lstTempCurve)
            {
                XYZ pt1 = curve.Evaluate(0, true);
                XYZ pt2 = curve.Evaluate(1, true);

                XYZ wallDir = null;
                XYZ ptMiddle = null;
                double dArcAngle = -1;

                // For an arc the span is taken as the start-to-middle plus middle-to-end angle at
                // the centre; a semicircle gives π/2 + π/2 = π. From π upward (with 1e-5
                // tolerance) the chord no longer shows which way the arc leaves its end, so the
                // direction toward the arc's middle point is used instead.
                if (curve is Arc)
                {
                    ptMiddle = curve.Evaluate(0.5, true);
                    double angle1 = (pt1 - (curve as Arc).Center).AngleTo(ptMiddle - (curve as Arc).Center);
                    double angle2 = (pt2 - (curve as Arc).Center).AngleTo(ptMiddle - (curve as Arc).Center);
                    dArcAngle = angle1 + angle2;
                }
                
                if (dArcAngle > Math.PI || (Math.Abs(dArcAngle - Math.PI) < 0.00001))
                {
                    wallDir = ptMiddle - pt1;
                }
                else
                    wallDir = pt2 - pt1;

                // The candidate's direction must leave the corner: when the segment ends at the
                // corner, the direction is reversed (or taken from the end toward the middle for a
                // major arc) and the segment's start becomes the far point.
                XYZ ptOuterPoint1 = pt2;
                if (pt2.DistanceTo(ptOuterCorner) < 0.001)
                {
                    if (dArcAngle > Math.PI || (Math.Abs(dArcAngle - Math.PI) < 0.00001))
                    {
                        wallDir = ptMiddle - pt2;
                    }
                    else
                        wallDir = -wallDir;
                    ptOuterPoint1 = pt1;
                }

                // Counterclockwise angle about Z from the reference direction to the candidate,
                // between 0 and 2π; the smallest one wins.
                double dAngle = outlineDir.AngleOnPlaneTo(wallDir, XYZ.BasisZ);
                if (dAngle < dCurrentAngle)
                {
                    dCurrentAngle = dAngle;
                    preCurve = curve;
                    ptNext = ptOuterPoint1;
                    // For a winning major arc, its middle point becomes the point the next
                    // reference direction is measured toward.
                    if (dArcAngle > Math.PI || (Math.Abs(dArcAngle - Math.PI) < 0.00001))
                    {
                        ptOuterPoint = ptMiddle;
                    }
                }
            }
            lstOutlineCurve.Add(preCurve);
            //找夹角最小的一对线
            XYZ dir = ptNext - ptOuterCorner;
            dir = dir.Normalize();


            // Rotation by −π/2 about the Z axis through the origin, applied to direction vectors
            // through TransformPoint.
            Transform trans = Transform.CreateRotationAtPoint(XYZ.BasisZ, -Math.PI / 2, XYZ.Zero);
            //方向应该与墙体面的法向量方向一致，即向右
            dictCurveDir.Add(preCurve, TransformPoint(dir, trans));

            // Each pass moves one segment along the loop; the walk ends once the next point is
            // within 0.001 of the start corner.
            while (ptNext.DistanceTo(ptOuterCorner) > 0.001)
            {
                // A dead end or an unknown point stops the trace with false; directions already
                // written to dictCurveDir stay there.
                if (!dictXYZCurve.ContainsKey(ptNext) || dictXYZCurve[ptNext].Count < 2)
                {
                    return false;
                }

                lstTempCurve = dictXYZCurve[ptNext];
                dCurrentAngle = 10;
                // Copy of the segment just walked, used only to exclude it from the candidates at
                // this point.
                Curve tempCurve = preCurve.Clone();
                // The reference direction now points back to the previous point (or to the
                // previous major arc's middle), so the smallest counterclockwise turn from it
                // keeps to the outside. At a T-junction (5, 6) reached from (10, 6), going on
                // along (−1, 0) is 180° away and the grid going down along (0, −1) is 270°, so the
                // walk stays on the edge.
                outlineDir = ptOuterPoint - ptNext;
                XYZ ptNextFound = null;
                XYZ ptMiddleFound = null;
                XYZ ptMiddle = null;
                double dArcAngle = -1;
                //旋转轮廓线
                foreach (Curve curve in lstTempCurve)
                {
                    // SameCurve needs both end points in the same order, which holds because the
                    // incoming segment is the same object listed under this point.
                    if (SameCurve(curve, tempCurve))
                    {
                        continue;
                    }

                    XYZ pt1 = curve.Evaluate(0, true);
                    XYZ pt2 = curve.Evaluate(1, true);

                    XYZ wallDir = null;
                    ptMiddle = null;
                    dArcAngle = -1;
                    if (curve is Arc)
                    {
                        ptMiddle = curve.Evaluate(0.5, true);
                        double angle1 = (pt1 - (curve as Arc).Center).AngleTo(ptMiddle - (curve as Arc).Center);
                        double angle2 = (pt2 - (curve as Arc).Center).AngleTo(ptMiddle - (curve as Arc).Center);
                        dArcAngle = angle1 + angle2;
                    }
                    if (dArcAngle > Math.PI || (Math.Abs(dArcAngle - Math.PI) < 0.00001))
                    {
                        wallDir = ptMiddle - pt1;
                    }
                    else
                        wallDir = pt2 - pt1;

                    XYZ ptOuterPoint1 = pt2;
                    if (pt2.DistanceTo(ptNext) < 0.001)
                    {
                        if (dArcAngle > Math.PI || (Math.Abs(dArcAngle - Math.PI) < 0.00001))
                        {
                            wallDir = ptMiddle - pt2;
                        }
                        else
                            wallDir = -wallDir;
                        ptOuterPoint1 = pt1;
                    }

                    double dAngle = outlineDir.AngleOnPlaneTo(wallDir, XYZ.BasisZ);
                    if (dAngle < dCurrentAngle)
                    {
                        dCurrentAngle = dAngle;
                        preCurve = curve;
                        ptNextFound = ptOuterPoint1;
                        // Remembered so that, after a major arc, the next reference direction
                        // points to that arc's middle instead of its far end.
                        ptMiddleFound = (dArcAngle > Math.PI || (Math.Abs(dArcAngle - Math.PI) < 0.00001)) ? ptMiddle : null;
                    }
                }

                ptOuterPoint = ptNext;
                ptNext = ptNextFound;
                lstOutlineCurve.Add(preCurve);
                //方向应该与墙体面的法向量方向一致，即向右
                dir = ptNext - ptOuterPoint;
                dir = dir.Normalize();
                dictCurveDir.Add(preCurve, TransformPoint(dir, trans));
                if (ptMiddleFound != null)
                {
                    ptOuterPoint = ptMiddleFound;
                }
            }

            lstOutline.AddRange(lstOutlineCurve);

            // Every segment in the point map that is neither on the loop nor already collected
            // becomes inner; each segment is listed under both of its end points, so the Contains
            // checks keep it from being added twice.
            foreach (List<Curve> item in dictXYZCurve.Values)
            {
                foreach (Curve curve in item)
                {
                    if (!lstOutline.Contains(curve) && !lstInnerLine.Contains(curve))
                    {
                        lstInnerLine.Add(curve);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True only when start matches start and end matches end within 0.001; unlike
        /// CurveComparer, a reversed copy of the same segment does not count.
        /// </summary>
        private bool SameCurve(Curve curve1, Curve curve2)
        {
            XYZ pt11 = curve1.Evaluate(0, true);
            XYZ pt12 = curve1.Evaluate(1, true);
            XYZ pt21 = curve2.Evaluate(0, true);
            XYZ pt22 = curve2.Evaluate(1, true);
            if (pt11.DistanceTo(pt21) < 0.001 && pt12.DistanceTo(pt22) < 0.001)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 将一根线断开，并更新每一个分割出来的线上包含的交点
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="lstXYZ"></param>
        /// <param name="lstCurve"></param>
        /// <param name="dictXYZCurve"></param>
        private void BreakCurve(Curve curve, List<XYZ> lstXYZ, List<Curve> lstCurve, Dictionary<XYZ, List<Curve>> dictXYZCurve)
        {            
            // Keys are the distance from the line's start, or the angle for an arc, so the values
            // come out as neighbours along the curve. SortedDictionary.Add raises an exception for
            // a key already present, so two crossings with the same key cannot both be stored.
            SortedDictionary<double, XYZ> dictLenPt = new SortedDictionary<double,XYZ>();
            
            if (curve is Line)
            {
                // Line case: a start at (0, 0) with crossings at (7, 0), (3, 0) and (9, 0) sorts
                // to 3, 7, 9 and yields pieces (3,0)–(7,0) and (7,0)–(9,0), each registered under
                // both of its end points.
                XYZ pt1 = curve.Evaluate(0, true);
                foreach (XYZ pt in lstXYZ)
                {
                    double dDist = pt.DistanceTo(pt1);
                    dictLenPt.Add(dDist, pt);
                }
                List<XYZ> lst = new List<XYZ>(dictLenPt.Values);
                for (int i = 0; i < lst.Count - 1; i++)
                {
                    Line line = Line.CreateBound(lst[i], lst[i + 1]);
                    lstCurve.Add(line);
                    Add(dictXYZCurve, lst[i], line);
                    Add(dictXYZCurve, lst[i+1], line);
                }
            }
            else
            {
                Arc arc = curve as Arc;
                XYZ center = arc.Center;
                
                XYZ pt1 = arc.Evaluate(0, true);
                XYZ pt2 = arc.Evaluate(1, true);
                XYZ ptMiddle = arc.Evaluate(0.5, true);
                //求起点、终点和中间点到圆心的向量
                XYZ v1 = pt1 - center;
                XYZ v2 = pt2 - center;
                XYZ v3 = ptMiddle - center;

                XYZ begin = v1;
                bool bArc = true;
                // Counterclockwise angles start-to-middle and middle-to-end about Z; when they
                // agree within 0.001, bArc stays true, crossings are ordered by counterclockwise
                // angle from the start vector and pieces are built start to end. Otherwise the end
                // vector is the reference and each piece is built in reverse. A counterclockwise
                // quarter arc gives π/4 for both.
                double dijiao1 = v1.AngleOnPlaneTo(v3, XYZ.BasisZ);
                double dijiao2 = v3.AngleOnPlaneTo(v2, XYZ.BasisZ);
                if (Math.Abs(dijiao1 - dijiao2) > 0.001)
                {
                    bArc = false;
                    begin = v2;
                }
                foreach (XYZ pt in lstXYZ)
                {
                    XYZ vdist = pt - center;
                    double dist = begin.AngleOnPlaneTo(vdist, XYZ.BasisZ);
                    dictLenPt.Add(dist, pt);
                }

                List<XYZ> lstXYZ2 = new List<XYZ>(dictLenPt.Values);
                for (int i = 0; i < lstXYZ2.Count - 1; i++)
                {
                    //应该要把两点之间的关系求出来
                    double angle1 = 0, angle2 = 0;
                    // Middle point of each piece: the chord midpoint pushed out to the circle.
                    // When the two crossings are more than π apart the direction is flipped to the
                    // other side of the centre, since the chord midpoint lies on the short side.
                    ptMiddle = (lstXYZ2[i] + lstXYZ2[i + 1]) / 2;

                    // Looks up the sort keys of the two neighbours; the points compared are the
                    // same objects taken from dictLenPt.Values, and the scan stops at the second.
                    foreach (KeyValuePair<double, XYZ> pair in dictLenPt)
                    {
                        if (pair.Value == lstXYZ2[i])
                        {
                            angle1 = pair.Key;
                        }
                        if (pair.Value == lstXYZ2[i + 1])
                        {
                            angle2 = pair.Key;
                            break; 
                        }
                    }

                    XYZ v5 = ptMiddle - center;
                    v5 = v5.Normalize();
                    if (Math.Abs(angle2 - angle1) > Math.PI && v5.X != 0 && v5.Y != 0)
                    {
                        v5 = v5 * -1;
                    }
                    else if(Math.Abs(Math.Abs(angle2 - angle1) - Math.PI) < 0.0001)
                    {
                        // Crossings exactly π apart put the chord midpoint on the centre, so the
                        // middle is instead the first crossing's radius turned by +90° (or −90°
                        // when bArc is false). A piece from angle 0 to π then gets its middle at
                        // angle π/2.
                        XYZ v4 = lstXYZ2[i] - center;
                        v4 = v4.Normalize();
                        double dy = 1;
                        if (bArc)
                        {
                            dy = 1;
                        }
                        else
                        {
                            dy = -1;
                        }
                        Transform trans = Transform.CreateRotationAtPoint(XYZ.BasisZ, dy * Math.PI / 2, XYZ.Zero);
                        v5 = TransformPoint(v4, trans);
                    }
                    // Scaled back to the arc radius so Arc.Create receives a third point on the
                    // original circle.
                    ptMiddle = center + v5 * arc.Radius;

                    if (bArc)
                    {
                        Arc arc2 = Arc.Create(lstXYZ2[i], lstXYZ2[i+1], ptMiddle);
                        lstCurve.Add(arc2);
                        Add(dictXYZCurve, lstXYZ2[i], arc2);
                        Add(dictXYZCurve, lstXYZ2[i + 1], arc2);
                    }
                    else
                    {
                        // The reversed end order matches the end-vector reference used for sorting
                        // in this case.
                        Arc arc2 = Arc.Create(lstXYZ2[i+1], lstXYZ2[i], ptMiddle);
                        lstCurve.Add(arc2);
                        Add(dictXYZCurve, lstXYZ2[i], arc2);
                        Add(dictXYZCurve, lstXYZ2[i + 1], arc2);
                    }
                }
            }
        }

        /// <summary>
        /// Appends the curve under pt, creating the list on first use; with the XYZComparer
        /// dictionaries, points within 0.001 share one entry.
        /// </summary>
        private void Add(Dictionary<XYZ, List<Curve>> dictXYZCurve, XYZ pt, Curve curve)
        {
            if (dictXYZCurve.ContainsKey(pt))
            {
                dictXYZCurve[pt].Add(curve);
            }
            else
            {
                List<Curve> list = new List<Curve>();
                list.Add(curve);
                dictXYZCurve.Add(pt, list);
            }
        }

        /// <summary>
        /// 偏移轴网，生成外墙线
        /// </summary>
        /// <param name="lstCurve">轴网线</param>
        /// <param name="dictCurveXYZ">轴网线的偏移方向</param>
        /// <param name="dOffset">偏移距离</param>
        private void OffsetOutline(List<Curve> lstCurve, Dictionary<Curve, XYZ> dictCurveXYZ, List<Curve> lstInnerWall, double dOffset)
        {
            // Below 0.001 in internal units nothing is offset and inner segments are not snapped.
            if (Math.Abs(dOffset) < 0.001)
            {
                return;
            }
            // Maps each loop end point to the segments meeting there; on a closed loop a corner
            // has two.
            Dictionary<XYZ, List<Curve>> dictXYZCurve = new Dictionary<XYZ, List<Curve>>(new XYZComparer());

            foreach (Curve curve in lstCurve)
            {
                XYZ pt1 = curve.Evaluate(0, true);
                XYZ pt2 = curve.Evaluate(1, true);
                if (dictXYZCurve.ContainsKey(pt1))
                {
                    dictXYZCurve[pt1].Add(curve);
                }
                else
                {
                    List<Curve> lstCurve1 = new List<Curve>();
                    lstCurve1.Add(curve);
                    dictXYZCurve.Add(pt1, lstCurve1);
                }
                if (dictXYZCurve.ContainsKey(pt2))
                {
                    dictXYZCurve[pt2].Add(curve);
                }
                else
                {
                    List<Curve> lstCurve1 = new List<Curve>();
                    lstCurve1.Add(curve);
                    dictXYZCurve.Add(pt2, lstCurve1);
                }
            }

            //求每个交点的偏移量
            Dictionary<XYZ, XYZ> dictXYZOffset = new Dictionary<XYZ, XYZ>(new XYZComparer());
            // Only points shared by exactly two segments get an offset corner, and a segment is
            // rebuilt below only when both of its ends have one. The helper depends on the pair's
            // types, with the line always passed first in the mixed case.
            foreach (KeyValuePair<XYZ, List<Curve>> curveItem in dictXYZCurve)
            {
                if (curveItem.Value.Count == 2)
                {
                    List<Curve> lstCurve1 = curveItem.Value;
                    Curve curve1 = lstCurve1[0];
                    Curve curve2 = lstCurve1[1];

                    if (curve1 is Line && curve2 is Line)
                    {
                        // Requires both segments to have an entry in dictCurveXYZ, which
                        // ConstrutOutline writes for every loop segment.
                        XYZ ptOffset = OffsetLine(curve1 as Line, curve2 as Line, curveItem.Key, dictCurveXYZ[curve1], dictCurveXYZ[curve2], dOffset);

                        if (ptOffset != null)
                        {
                            dictXYZOffset.Add(curveItem.Key, ptOffset);
                        }
                    }
                    else if (curve1 is Arc && curve2 is Line)
                    {
                        XYZ ptOffset = OffsetLineArc(curve2 as Line, curve1 as Arc, curveItem.Key, dictCurveXYZ[curve2], dictCurveXYZ[curve1], dOffset);

                        if (ptOffset != null)
                        {
                            dictXYZOffset.Add(curveItem.Key, ptOffset);
                        }
                    }
                    else if (curve1 is Line && curve2 is Arc)
                    {
                        XYZ ptOffset = OffsetLineArc(curve1 as Line, curve2 as Arc, curveItem.Key, dictCurveXYZ[curve1], dictCurveXYZ[curve2], dOffset);

                        if (ptOffset != null)
                        {
                            dictXYZOffset.Add(curveItem.Key, ptOffset);
                        }
                    }
                    else if (curve1 is Arc && curve2 is Arc)
                    {
                        XYZ ptOffset = OffsetArc(curve1 as Arc, curve2 as Arc, curveItem.Key, dictCurveXYZ[curve1], dictCurveXYZ[curve2], dOffset);

                        if (ptOffset != null)
                        {
                            dictXYZOffset.Add(curveItem.Key, ptOffset);
                        }
                    }
                }
            }

            //用每个交点偏移的量对轴网重新生成，并修改内墙轴网
            int iCount = lstCurve.Count;
            // Rebuilds each loop segment from its two offset corners. An arc keeps its centre and
            // takes the distance from the centre to the new start as radius, with its third point
            // along the old middle direction.
            for (int index = 0; index < iCount; index++)
            {
                Curve curve = lstCurve[index];
                XYZ pt1 = curve.Evaluate(0, true);
                XYZ pt2 = curve.Evaluate(1, true);
                if (curve is Line && dictXYZOffset.ContainsKey(pt1) && dictXYZOffset.ContainsKey(pt2))
                {
                    lstCurve[index] = Line.CreateBound(dictXYZOffset[pt1], dictXYZOffset[pt2]);
                }
                else if (curve is Arc && dictXYZOffset.ContainsKey(pt1) && dictXYZOffset.ContainsKey(pt2))
                {
                    Arc arc = curve as Arc;
                    XYZ dir = curve.Evaluate(0.5, true) - arc.Center;
                    dir = dir.Normalize();
                    double dRadius = arc.Center.DistanceTo(dictXYZOffset[pt1]);
                    XYZ pt = arc.Center + dir * dRadius;
                    Arc arc2 = Arc.Create(dictXYZOffset[pt1], dictXYZOffset[pt2], pt);
                    lstCurve[index] = arc2;
                }
            }

            // Inner segments ending on a loop corner are then stretched or shortened to meet the
            // moved loop.
            ModifyInnerWallLine(lstInnerWall, dictXYZOffset);
        }

        /// <summary>
        /// For each inner segment, an end point that was a loop corner is replaced by the
        /// projection of that corner's offset position onto the segment's own unbounded line or
        /// full circle, so the segment keeps its line or circle. Example: inner line (5, 0)–(5, 6)
        /// whose end (5, 6) moved to (5, 6.5) becomes (5, 0)–(5, 6.5).
        /// </summary>
        private void ModifyInnerWallLine(List<Curve> lstInnerWall, Dictionary<XYZ, XYZ> dicXYZ)
        {
            int count = lstInnerWall.Count;
            for (int i = 0; i < count; i++)
            {
                Curve curve = lstInnerWall[i];
                XYZ pt1 = curve.Evaluate(0, true);
                XYZ pt2 = curve.Evaluate(1, true);
                if (curve is Line)
                {
                    bool bChanged = false;
                    XYZ pt = null;
                    if (dicXYZ.ContainsKey(pt1))
                    {
                        pt = ProjectToUnBoundeLine(curve as Line, dicXYZ[pt1]);
                        if (pt != null)
                        {
                            pt1 = pt;
                            bChanged = true;
                        }
                    }
                    if (dicXYZ.ContainsKey(pt2))
                    {
                        pt = ProjectToUnBoundeLine(curve as Line, dicXYZ[pt2]);
                        if (pt != null)
                        {
                            pt2 = pt;
                            bChanged = true;
                        }
                    }
                    if (bChanged)
                    {
                        lstInnerWall[i] = Line.CreateBound(pt1, pt2);
                    }
                }
                else if (curve is Arc)
                {
                    bool bChanged = false;
                    XYZ pt = null;
                    Arc arc = curve as Arc;
                    // Span of the original arc, used below to choose on which side of the centre
                    // the new third point lies.
                    XYZ ptMiddle = arc.Evaluate(0.5, true);
                    double dAngle1 = (pt1 - arc.Center).AngleTo(ptMiddle - arc.Center);
                    double dAngle2 = (pt2 - arc.Center).AngleTo(ptMiddle - arc.Center);
                    double dAngle = dAngle1 + dAngle2;
                    if (dicXYZ.ContainsKey(pt1))
                    {
                        pt = ProjectToCircle(curve as Arc, dicXYZ[pt1]);
                        if (pt != null)
                        {
                            pt1 = pt;
                            bChanged = true;
                        }
                    }
                    if (dicXYZ.ContainsKey(pt2))
                    {
                        pt = ProjectToCircle(curve as Arc, dicXYZ[pt2]);
                        if (pt != null)
                        {
                            pt2 = pt;
                            bChanged = true;
                        }
                    }

                    // Third point: midpoint of the new chord projected onto the circle, flipped
                    // through the centre when the original arc spanned π or more.
                    XYZ pSel = (pt1 + pt2) / 2;
                    XYZ vSel = pSel - arc.Center;
                    vSel = vSel.Normalize();
                    if (dAngle > Math.PI || (Math.Abs(dAngle - Math.PI) < 0.00001))
                    {
                        vSel = vSel * -1;
                    }
                    pSel = arc.Center + vSel * arc.Radius;
                    if (bChanged)
                    {
                        
                        lstInnerWall[i] = Arc.Create(pt1, pt2, pSel);
                    }
                }
            }
        }

        private XYZ ProjectToUnBoundeLine(Line line, XYZ pt)
        {
            // Works on a clone, so the segment itself stays bound; projecting onto the unbounded
            // line gives the perpendicular foot even beyond the segment's ends.
            Line clone = line.Clone() as Line;
            clone.MakeUnbound();
            IntersectionResult result = clone.Project(pt);
            if (result != null)
            {
                return result.XYZPoint;
            }
            return null;
        }

        private XYZ ProjectToCircle(Arc arc, XYZ pt)
        {
            // Made unbound, the arc becomes its full circle, so the projection is the nearest
            // point on that circle.
            Arc clone = arc.Clone() as Arc;
            clone.MakeUnbound();
            IntersectionResult result = clone.Project(pt);
            if (result != null)
            {
                return result.XYZPoint;
            }
            return null;
        }

        /// <summary>
        /// Corner of two offset lines. Parallel or opposite directions (within 0.001) have no
        /// single crossing, so the point just moves along the first offset vector: (5, 6) with (0,
        /// 1) and offset 0.5 becomes (5, 6.5). Otherwise each line is moved by its own offset
        /// vector and the unbounded lines are intersected: corner (10, 6) of lines along (−1, 0)
        /// and (0, 1) with offsets (0, 1) and (1, 0) and 0.5 becomes (10.5, 6.5).
        /// </summary>
        private XYZ OffsetLine(Line line1, Line line2, XYZ pt, XYZ vtOffset1, XYZ vtOffset2, double dOffset)
        {
            XYZ dir1 = line1.Direction;
            XYZ dir2 = line2.Direction;
            if (dir1.DistanceTo(dir2) < 0.001 || dir1.DistanceTo(-dir2) < 0.001)
            {
                return pt + vtOffset1 * dOffset;
            }
            //偏移直线方向不会变
            Line line3 = Line.CreateUnbound(pt + vtOffset1 * dOffset, dir1);
            Line line4 = Line.CreateUnbound(pt + vtOffset2 * dOffset, dir2);
            IntersectionResultArray arrayResult = null;
            line3.Intersect(line4, out arrayResult);
            if (arrayResult != null)
            {
                return arrayResult[0].XYZPoint;
            }
            return null;
        }

        /// <summary>
        /// Corner between an offset line and an offset arc. The arc is offset by moving its start,
        /// end and middle radially, outward when its offset direction equals the unit radius
        /// through its middle and inward otherwise; made unbound it is a full circle, so the
        /// unbounded line can hit it twice, and the hit nearest the original corner is returned.
        /// </summary>
        private XYZ OffsetLineArc(Line line, Arc arc, XYZ pt, XYZ vtLineOffset, XYZ vtArcOffset, double dOffset)
        {
            Line ofsetLine = Line.CreateUnbound(pt + vtLineOffset * dOffset, line.Direction);
            //构造偏移圆弧
            XYZ center = arc.Center;
            XYZ pt1 = arc.Evaluate(0, true);
            XYZ pt2 = arc.Evaluate(1, true);
            XYZ ptMiddle = arc.Evaluate(0.5, true);
            XYZ v1 = pt1 - center;
            XYZ v2 = pt2 - center;
            XYZ v3 = ptMiddle - center;
            if (vtArcOffset.DistanceTo(v3.Normalize()) < 0.001)
            {
                pt1 += v1.Normalize() * dOffset;
                pt2 += v2.Normalize() * dOffset;
                ptMiddle += v3.Normalize() * dOffset;
            }
            else
            {
                pt1 -= v1.Normalize() * dOffset;
                pt2 -= v2.Normalize() * dOffset;
                ptMiddle -= v3.Normalize() * dOffset;
            }
            Arc offsetArc = Arc.Create(pt1, pt2, ptMiddle);
            offsetArc.MakeUnbound();

            IntersectionResultArray arrayResult = null;
            ofsetLine.Intersect(offsetArc, out arrayResult);
            if (arrayResult != null)
            {
                XYZ retPt = null;
                double dMinDist = 10000000;
                foreach (IntersectionResult result in arrayResult)
                {
                    double dist = pt.DistanceTo(result.XYZPoint);
                    if (dist < dMinDist)
                    {
                        retPt = result.XYZPoint;
                        dMinDist = dist;
                    }
                }

                return retPt;
            }
            return null;
        }

        /// <summary>
        /// Corner between two offset arcs. Arcs on the same circle have no separate crossing, so
        /// the point just moves radially: centre at the origin, point (5, 0, 0), offset 0.5 and an
        /// outward offset direction give (5.5, 0, 0). Otherwise each arc is offset radially as in
        /// OffsetLineArc, both become full circles, and of their crossings the one nearest the
        /// original point is returned.
        /// </summary>
        private XYZ OffsetArc(Arc arc1, Arc arc2, XYZ pt, XYZ vtOffset1, XYZ vtOffset2, double dOffset)
        {
            
            XYZ pt1 = arc1.Evaluate(0, true);
            XYZ pt2 = arc1.Evaluate(1, true);
            XYZ ptMiddle = arc1.Evaluate(0.5, true);

            XYZ v3 = ptMiddle - arc1.Center;
            v3 = v3.Normalize();
            //两段圆弧位于同一圆上
            XYZ offsetArcDir;
            if (arc1.Center.DistanceTo(arc2.Center) < 0.001 && Math.Abs(arc1.Radius - arc2.Radius) < 0.001)
            {
                offsetArcDir = pt - arc1.Center;
                //方向应该与墙体面的法向量方向一致，即向左
                offsetArcDir = offsetArcDir.Normalize();
                if (v3.DistanceTo(vtOffset1) < 0.001)
                {
                    pt += offsetArcDir * dOffset;
                }
                else
                {
                    pt -= offsetArcDir * dOffset;
                }
                return pt;
            }

            XYZ v1 = pt1 - arc1.Center;
            XYZ v2 = pt2 - arc1.Center;
            v1 = v1.Normalize();
            v2 = v2.Normalize();
            Arc arc_1 = null;
            if (v3.DistanceTo(vtOffset1) < 0.001)
            {
                arc_1 = Arc.Create(pt1 + v1 * dOffset, pt2 + v2 * dOffset, ptMiddle + v3 * dOffset);
            }
            else
            {
                arc_1 = Arc.Create(pt1 - v1 * dOffset, pt2 - v2 * dOffset, ptMiddle - v3 * dOffset);
            }


            XYZ pt3 = arc2.Evaluate(0, true);
            XYZ pt4 = arc2.Evaluate(1, true);
            XYZ ptMiddle2 = arc2.Evaluate(0.5, true);
            XYZ v4 = ptMiddle2 - arc2.Center;
            v4 = v4.Normalize();
            XYZ v5 = pt3 - arc2.Center;
            XYZ v6 = pt4 - arc2.Center;
            v5 = v5.Normalize();
            v6 = v6.Normalize();
            Arc arc_2 = null;
            if (v4.DistanceTo(vtOffset2) < 0.001)
            {
                arc_2 = Arc.Create(pt3 + v5 * dOffset, pt4 + v6 * dOffset, ptMiddle2 + v4 * dOffset);
            }
            else
            {
                arc_2 = Arc.Create(pt3 - v5 * dOffset, pt4 - v6 * dOffset, ptMiddle2 - v4 * dOffset);
            }

            arc_1.MakeUnbound();
            arc_2.MakeUnbound();

            IntersectionResultArray arrayResult = null;
            arc_1.Intersect(arc_2, out arrayResult);
            if (arrayResult != null)
            {
                double dMinDist = 10000000;
                XYZ retPt = null;
                foreach (IntersectionResult result in arrayResult)
                {
                    double dist = pt.DistanceTo(result.XYZPoint);
                    if (dist < dMinDist)
                    {
                        dMinDist = dist;
                        retPt = result.XYZPoint;
                    }
                }
                return retPt;
            }
            return null;
        }

        /// <summary>
        /// 将外轮廓线的线段分别进行重合合并
        /// </summary>
        /// <param name="lstCurve"></param>
        private void MergeCurve(List<Curve> lstCurve)
        {
            // Repeats passes until one merges nothing. Each merge replaces the later curve with
            // the joined one, removes the earlier one and starts a new pass, so pieces
            // (0,0)–(2,0), (2,0)–(5,0) and (5,0)–(9,0) end up as one line after two merging
            // passes. Only line–line and arc–arc pairs are tried.
            bool bMerged = true;
            while (bMerged)
            {
                bMerged = false;
                int iCount = lstCurve.Count;
                // The & operator also ends the outer loop once a merge has happened in this pass.
                for (int i = 0; i < iCount & bMerged == false; i++)
                {
                    for (int j = i + 1; j < iCount; j++)
                    {
                        if (lstCurve[i] is Line && lstCurve[j] is Line)
                        {
                            Line newLine = MergeLine(lstCurve[i] as Line, lstCurve[j] as Line);
                            if (newLine == null)
                            {
                                continue;
                            }
                            bMerged = true;
                            lstCurve[j] = newLine;
                            lstCurve.RemoveAt(i);
                            break;
                        }
                        else if (lstCurve[i] is Arc && lstCurve[j] is Arc)
                        {
                            Arc newArc = MergeArc(lstCurve[i] as Arc, lstCurve[j] as Arc);
                            if (newArc == null)
                            {
                                continue;
                            }
                            bMerged = true;
                            lstCurve[j] = newArc;
                            lstCurve.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Joins two parallel or opposite lines that share an end point within 0.001, returning the
        /// line between their two other ends, or null.
        /// </summary>
        private Line MergeLine(Line line1, Line line2)
        {
            if (line1.Direction.DistanceTo(line2.Direction) > 0.001 && line1.Direction.DistanceTo(-line2.Direction) > 0.001)
            {
                return null;
            }
            XYZ pt11 = line1.Evaluate(0, true);
            XYZ pt12 = line1.Evaluate(1, true);
            XYZ pt21 = line2.Evaluate(0, true);
            XYZ pt22 = line2.Evaluate(1, true);
            if (pt11.DistanceTo(pt21) < 0.001)
            {
                return Line.CreateBound(pt12, pt22);
            }
            else if (pt11.DistanceTo(pt22) < 0.001)
            {
                return Line.CreateBound(pt12, pt21);
            }
            else if (pt12.DistanceTo(pt21) < 0.001)
            {
                return Line.CreateBound(pt11, pt22);
            }
            else if (pt12.DistanceTo(pt22) < 0.001)
            {
                return Line.CreateBound(pt11, pt21);
            }
            return null;
        }

        private Arc MergeArc(Arc arc1, Arc arc2)
        {
            //在允许范围内认定为同一个圆弧
            if (arc1.Center.DistanceTo(arc2.Center) > 0.1 || Math.Abs(arc1.Radius - arc2.Radius) > 0.1)
            {
                return null;
            }

            XYZ pt11 = arc1.Evaluate(0, true);
            XYZ pt12 = arc1.Evaluate(1, true);
            XYZ pt21 = arc2.Evaluate(0, true);
            XYZ pt22 = arc2.Evaluate(1, true);
            if (pt11.DistanceTo(pt21) < 0.001)
            {
                return Arc.Create(pt12, pt22, pt11);
            }
            else if (pt11.DistanceTo(pt22) < 0.001)
            {
                return Arc.Create(pt12, pt21, pt11);
            }
            else if (pt12.DistanceTo(pt21) < 0.001)
            {
                return Arc.Create(pt11, pt22, pt12);
            }
            else if (pt12.DistanceTo(pt22) < 0.001)
            {
                return Arc.Create(pt11, pt21, pt12);
            }
            return null;
        }

        /// <summary>
        /// 墙体生墙，lstCurve只表示墙体中线
        /// </summary>
        /// <param name="Curves"></param>
        /// <param name="wallType"></param>
        /// <param name="doc"></param>
        /// <param name="dHeight"></param>
        /// <param name="dOffset"></param>
        /// <param name="IsOutWall"></param>
        private void DrawWall(List<Curve> lstCurve, WallType wallType, Document doc, double dHeight, double dOffset, bool IsOutWall = false)
        {
            // Creates one wall per curve, each in its own transaction; for outer walls it also
            // decides per wall whether to flip it, using the previous wall's orientation and
            // curve, so the order of lstCurve matters. A wall whose creation or flip throws is
            // rolled back and skipped.
            var uidoc = new UIDocument(doc);

            double dMinX = double.MaxValue, dMinY = double.MaxValue, dMaxX = double.MinValue, dMaxY = double.MinValue, dZ = 0;
            List<Curve> lstArc = new List<Curve>();
            XYZ vtCenter = null;
            bool gotVtCenter = false;
            // For outer walls, the bounding box gathers end points of the curves up to and
            // including the first arc, while vtCenter ends as the centre of the last arc in the
            // list; lstArc holds all arcs.
            if (IsOutWall)
            {
                foreach (Curve curve in lstCurve)
                {
                    if (!gotVtCenter)
                    {
                        XYZ pt1 = curve.GetEndPoint(0);
                        XYZ pt2 = curve.GetEndPoint(1);

                        dMinX = dMinX < pt1.X ? dMinX : pt1.X;
                        dMinY = dMinY < pt1.Y ? dMinY : pt1.Y;
                        dMinX = dMinX < pt2.X ? dMinX : pt2.X;
                        dMinY = dMinY < pt2.Y ? dMinY : pt2.Y;

                        dMaxX = dMaxX > pt1.X ? dMaxX : pt1.X;
                        dMaxY = dMaxY > pt1.Y ? dMaxY : pt1.Y;
                        dMaxX = dMaxX > pt2.X ? dMaxX : pt2.X;
                        dMaxY = dMaxY > pt2.Y ? dMaxY : pt2.Y;

                        dZ = pt1.Z;
                    }
                    if (curve is Arc)
                    {
                        lstArc.Add(curve);
                        vtCenter = (curve as Arc).Center;
                        gotVtCenter = true;
                    }
                }
            }
            // Centre of that bounding box at the Z of the last curve whose end points were
            // gathered; used by VectorIsEquals when there are no arcs.
            XYZ vtCenter2 = new XYZ((dMinX + dMaxX) / 2, (dMinY + dMaxY) / 2, dZ);
            Transaction trans = new Transaction(doc, "轴网生墙");
            XYZ dirPre = null;
            Curve preCurve = null;
            foreach (Curve curve in lstCurve)
            {
                try
                {
                    trans.Start();
                    // Placed on the active view's level with height dHeight and base offset
                    // dOffset, not flipped and not structural.
                    Wall wall = Wall.Create(doc, curve, wallType.Id, uidoc.ActiveView.GenLevel.Id, dHeight, dOffset, false, false);
                    trans.Commit();
                    if (IsOutWall)
                    {
                        // With any arc in the list the rules of ArcWallIsFilp decide and a true
                        // result flips; without arcs a false result of VectorIsEquals flips.
                        if (lstArc.Count > 0)
                        {
                            if (ArcWallIsFilp(curve, preCurve, vtCenter, wall.Orientation.Normalize(), dirPre, lstArc))
                            {
                                trans.Start();
                                wall.Flip();
                                trans.Commit();
                            }
                        }
                        else
                        {
                            if (!VectorIsEquals(curve, preCurve, vtCenter2, wall.Orientation.Normalize(), dirPre))
                            {
                                trans.Start();
                                wall.Flip();
                                trans.Commit();
                            }
                        }
                        // Orientation after any flip, kept for the next wall's decision.
                        dirPre = wall.Orientation.Normalize();
                        preCurve = curve;
                    }
                }
                catch (Exception ex)
                {
                    // Only a transaction still open is rolled back, so walls already committed
                    // stay.
                    if (trans.GetStatus() == TransactionStatus.Started)
                    {
                        trans.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 判断圆弧墙是否要翻转
        /// </summary>
        /// <param name="obj">当前判断Curve</param>
        /// <param name="preCurve">前一条Curve</param>
        /// <param name="pt">墙体面中心点</param>
        /// <param name="wallDir">当前墙体方向</param>
        /// <param name="preWallDir">前一个墙体方向</param>
        /// <returns>判断是否翻转</returns>
        public bool ArcWallIsFilp(Curve obj, Curve preCurve, XYZ pt, XYZ wallDir, XYZ preWallDir, List<Curve> listArc)
        {
            // Returns true when the wall should be flipped. The first straight wall keeps its side
            // when its orientation is exactly 90° counterclockwise from the direction running from
            // its end nearer pt to its far end; the first arc wall keeps it when its orientation
            // equals the unit radius from pt to its start.
            XYZ temp = (obj.GetEndPoint(0) - pt).Normalize();
            if (preCurve == null && obj is Line)
            {
                if (obj.GetEndPoint(0).DistanceTo(pt) > (obj.GetEndPoint(1)).DistanceTo(pt))
                {
                    temp = (obj.GetEndPoint(0) - obj.GetEndPoint(1)).Normalize();
                }
                else
                    temp = (obj.GetEndPoint(1) - obj.GetEndPoint(0)).Normalize();
                double angle = temp.AngleOnPlaneTo(wallDir, XYZ.BasisZ);
                if (Math.Abs(angle - Math.PI / 2) < 0.0001)
                {
                    return false;
                }
                return true;
            }
            else if (preCurve == null && obj is Arc)
            {
                if (temp.IsAlmostEqualTo(wallDir))
                    return false;
                return true;
            }
            else if (preCurve is Line && obj is Line)
            {
                // Straight after straight: flip unless the orientation equals the previous one.
                if (preWallDir.IsAlmostEqualTo(wallDir))
                    return false;
                return true;
            }
            else if (preCurve is Line && obj is Arc)
            {
                // Straight to arc: the counterclockwise and unsigned angles from the arc's middle
                // radius to the radius at the shared point agree when the shared point lies at
                // most π counterclockwise from the middle; that case flips when the wall faces
                // along the radius at the arc's start, the other case flips when it does not.
                XYZ ptMiddle = obj.Evaluate(0.5, true);
                XYZ preInterXYZ = GetInerXYZ(preCurve, obj);
                XYZ center = (obj as Arc).Center;
                XYZ v1 = ptMiddle - center;
                XYZ v2 = preInterXYZ - center;
                double dAngle = v1.AngleTo(v2);
                double dAngle0 = v1.AngleOnPlaneTo(v2, XYZ.BasisZ);
                if (Math.Abs(dAngle0 - dAngle) < 0.0001)
                {
                    return (wallDir.IsAlmostEqualTo((obj.GetEndPoint(0) - center).Normalize()));
                }
                else
                    return (!wallDir.IsAlmostEqualTo((obj.GetEndPoint(0) - center).Normalize()));
            }
            else if (preCurve is Arc && obj is Arc)
            {
                // Arc after arc: if the previous wall faced along its start radius, flip unless
                // this one faces along its own; otherwise flip when it does.
                XYZ path1_1 = (obj.GetEndPoint(0) - (obj as Arc).Center).Normalize();
                XYZ path1_2 = (preCurve.GetEndPoint(0) - (preCurve as Arc).Center).Normalize();
                if (preWallDir.IsAlmostEqualTo(path1_2))
                    return (!wallDir.IsAlmostEqualTo(path1_1));
                return (wallDir.IsAlmostEqualTo(path1_1));
            }
            else
            {
                // Arc to straight: keep the side when the orientation is 90° counterclockwise from
                // the vector running from the line's far end to the shared point.
                XYZ ptInter = GetInerXYZ(preCurve, obj);

                XYZ otherPt = ptInter.DistanceTo(obj.GetEndPoint(0)) > ptInter.DistanceTo(obj.GetEndPoint(1)) ? obj.GetEndPoint(0) : obj.GetEndPoint(1);
                XYZ newv1 = (ptInter - otherPt).Normalize();
                double angle = newv1.AngleOnPlaneTo(wallDir, XYZ.BasisZ);
                if (Math.Abs(angle - Math.PI / 2) < 0.0001)
                {
                    return false;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// Returns the first coinciding end pair within 0.001, checking curve1's start before its
        /// end, or null when the curves do not touch.
        /// </summary>
        public XYZ GetInerXYZ(Curve curve1, Curve curve2)
        {
            if (curve1.GetEndPoint(0).DistanceTo(curve2.GetEndPoint(0)) < 0.001)
            {
                return curve1.GetEndPoint(0);
            }
            else if (curve1.GetEndPoint(0).DistanceTo(curve2.GetEndPoint(1)) < 0.001)
            {
                return curve1.GetEndPoint(0);
            }
            else if (curve1.GetEndPoint(1).DistanceTo(curve2.GetEndPoint(0)) < 0.001)

            {
                return curve1.GetEndPoint(1);
            }
            else if (curve1.GetEndPoint(1).DistanceTo(curve2.GetEndPoint(1)) < 0.001)
            {
                return curve1.GetEndPoint(1);
            }
                return null ;
        }

        /// <summary>
        /// Tolerant curve equality: the same object, or two lines, or two arcs on the same circle,
        /// whose end points match in either order within 0.001.
        /// </summary>
        private class CurveComparer : IEqualityComparer<Curve>
        {
            public bool Equals(Curve x, Curve y)
            {
                if (x == y)
                {
                    return true;
                }

                XYZ pt11 = x.Evaluate(0, true);
                XYZ pt12 = x.Evaluate(1, true);
                XYZ pt21 = y.Evaluate(0, true);
                XYZ pt22 = y.Evaluate(1, true);
                if (x is Line && y is Line)
                {
                    if ((pt11.DistanceTo(pt21) < 0.001 && pt12.DistanceTo(pt22) < 0.001) ||
                        (pt11.DistanceTo(pt22) < 0.001 && pt12.DistanceTo(pt21) < 0.001))
                    {
                        return true;
                    }
                }
                else if (x is Arc && y is Arc)
                {
                    Arc arc1 = x as Arc;
                    Arc arc2 = y as Arc;
                    if (Math.Abs(arc1.Radius - arc2.Radius) < 0.001 && arc1.Center.DistanceTo(arc2.Center) < 0.001)
                    {
                        if ((pt11.DistanceTo(pt21) < 0.001 && pt12.DistanceTo(pt22) < 0.001) ||
                            (pt11.DistanceTo(pt22) < 0.001 && pt12.DistanceTo(pt21) < 0.001))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            public int GetHashCode(Curve obj)
            {
                XYZ pt1 = obj.Evaluate(0, true);
                XYZ pt2 = obj.Evaluate(1, true);
                // Hash from the truncated end coordinates: ends (1.7, 2.2, 0) and (3.9, 0.4, 0)
                // give 1^2^0^3^0^0 = 0.
                return (((int)pt1.X) ^ ((int)pt1.Y) ^ ((int)pt1.Z) ^((int)pt2.X) ^ ((int)pt2.Y) ^ ((int)pt2.Z)).GetHashCode();
            }
        }

        /// <summary>
        /// Points within 0.001 of each other count as equal; the point-keyed dictionaries of
        /// GetWallBaseLine and OffsetOutline use it.
        /// </summary>
        private class XYZComparer : IEqualityComparer<XYZ>
        {
            public bool Equals(XYZ x, XYZ y)
            {
                if (x.DistanceTo(y) < 0.001)
                {
                    return true;
                }
                return false;
            }

            public int GetHashCode(XYZ obj)
            {
                // Hash from the truncated coordinates: (1.7, 2.2, 0) gives 1^2^0 = 3.
                return (((int)obj.X) ^ ((int)obj.Y) ^ ((int)obj.Z)).GetHashCode();
            }
        }

        /// <summary>
        /// 求平面方向
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="preCurve"></param>
        /// <param name="pt"></param>
        /// <param name="wallDir"></param>
        /// <returns></returns>
        public bool VectorIsEquals(Curve obj, Curve preCurve, XYZ pt, XYZ wallDir, XYZ preWallDir)
        {
            // Returns true when the wall's current orientation is acceptable and false when it
            // should be flipped. After a corner of about 90° between the previous and this curve,
            // it is acceptable when equal to the previous orientation or turned 3π/2
            // counterclockwise from it (a quarter turn clockwise); after a larger angle, when
            // equal or turned a quarter turn counterclockwise.
            double angle = 0;
            if (preCurve != null)
            {
                angle = GetCurveAngle(preCurve, obj);
            }

            // For the first wall, or a corner angle below 90°, the orientation must point from pt
            // toward its perpendicular foot on the curve's chord line: with pt (5, 3) and a line
            // along y = 6 that direction is (0, 1).
            Line line = Line.CreateBound(obj.GetEndPoint(0), obj.GetEndPoint(1));
            line.MakeUnbound();

            XYZ otherPt = line.Project(pt).XYZPoint;
            XYZ dir = otherPt - pt;
            dir = dir.Normalize();

            if (preWallDir != null)
            {
                if (Math.Abs(angle - Math.PI / 2) < 0.0001)
                {
                    //前一个墙体方向相同，或逆时针转，为正确墙体面方向
                    if (preWallDir.IsAlmostEqualTo(wallDir))
                    {
                        return true;
                    }
                    else if (Math.Abs(preWallDir.AngleOnPlaneTo(wallDir, XYZ.BasisZ) - Math.Abs( Math.PI * 1.5)) < 0.0001)
                    {
                        return true;
                    }
                    return false;
                }
                else if (angle > Math.PI / 2)
                {
                    if (preWallDir.IsAlmostEqualTo(wallDir))
                    {
                        return true;
                    }
                    else if (Math.Abs(preWallDir.AngleOnPlaneTo(wallDir, XYZ.BasisZ) - Math.Abs(Math.PI / 2)) < 0.0001)
                    {
                        return true;
                    }
                    return false;
                }
            }

            return (dir.IsAlmostEqualTo(wallDir));
        }

        public double GetCurveAngle(Curve preCurve, Curve curve)
        {
            XYZ temp = null;
            XYZ temp2 = null;
            // Builds both vectors so that they both leave or both reach the shared end point,
            // making the result the corner angle measured counterclockwise about Z, between 0 and
            // 2π. Example: previous (0,0)–(10,0) and next (10,0)–(10,6) give (10,0) and (0,−6), an
            // angle of 3π/2. Curves with no end points within 0.0001 give 0.
            if (preCurve.GetEndPoint(0).DistanceTo(curve.GetEndPoint(0)) < 0.0001)
            {
                temp = preCurve.GetEndPoint(1) - preCurve.GetEndPoint(0);
                temp2 = curve.GetEndPoint(1) - curve.GetEndPoint(0);
            }
            else if (preCurve.GetEndPoint(0).DistanceTo(curve.GetEndPoint(1)) < 0.0001)
            {
                temp = preCurve.GetEndPoint(0) - preCurve.GetEndPoint(1);
                temp2 = curve.GetEndPoint(1) - curve.GetEndPoint(0);
            }
            else if (preCurve.GetEndPoint(1).DistanceTo(curve.GetEndPoint(0)) < 0.0001)
            {
                temp = preCurve.GetEndPoint(1) - preCurve.GetEndPoint(0);
                temp2 = curve.GetEndPoint(0) - curve.GetEndPoint(1);
            }
            else if (preCurve.GetEndPoint(1).DistanceTo(curve.GetEndPoint(1)) < 0.0001)
            {
                temp = preCurve.GetEndPoint(0) - preCurve.GetEndPoint(1);
                temp2 = curve.GetEndPoint(0) - curve.GetEndPoint(1);
                
            }
            else
            {
                return 0;
            }

            double angle = temp.AngleOnPlaneTo(temp2, XYZ.BasisZ);

            return angle;
        }

        public XYZ TransformPoint(XYZ point, Transform transform)
        {
            // Applies the transform's basis vectors and origin to the coordinates; with the
            // rotation of −π/2 about Z at the origin used above, (1, 0, 0) maps to (0, −1, 0).
            double x = point.X;
            double y = point.Y;
            double z = point.Z;

            XYZ basisX = transform.get_Basis(0);
            XYZ basisY = transform.get_Basis(1);
            XYZ basisZ = transform.get_Basis(2);
            XYZ origin = transform.Origin;

            double newX = x * basisX.X + y * basisY.X + z * basisZ.X + origin.X;
            double newY = x * basisX.Y + y * basisY.Y + z * basisZ.Y + origin.Y;
            double newZ = x * basisX.Z + y * basisY.Z + z * basisZ.Z + origin.Z;

            return new XYZ(newX, newY, newZ);
        }
    }
}
