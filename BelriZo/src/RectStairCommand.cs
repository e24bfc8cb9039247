/*
 * Creates a two-flight rectangular stair in Revit from dialog settings and places it where the
 * user clicks. Execute shows RectStairForm, optionally looping so the user can measure a stairwell
 * width from two picked points. It then calls CreateStairs once as a dry run at the origin, which
 * checks the settings and obtains the stair's bounding box. CreatePreviewStairs turns that box
 * into a temporary family of four outline detail lines for the user to place; the DocumentChanged
 * handler stores the placed instance in the jig field and ends the placement prompt. Execute then
 * reads the jig's position and rotation, deletes it and its family, and calls CreateStairs again
 * to build the real stair, which ModifyPosition shifts so the chosen corner lands on the clicked
 * point.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
//
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Creation;
using Autodesk.Revit.ApplicationServices;
using Document = Autodesk.Revit.DB.Document;
using View = Autodesk.Revit.DB.View;

namespace BelriZo
{
    /// <summary>
    /// Manual transaction mode lets the command open and commit its own transactions, as
    /// CreateStairs and the jig cleanup do.
    /// </summary>
    [Transaction(TransactionMode.Manual),
    Journaling(JournalingMode.NoCommandData),
    Regeneration(RegenerationOption.Manual)]

    public class RectStairCommand : IExternalCommand
    {
        /// <summary>
        /// The dialog whose values drive every geometry step; Execute sets it to the last accepted
        /// dialog before CreateStairs, ModifyPosition or CreatePreviewStairs read it.
        /// </summary>
        RectStairForm form = null;
        /// <summary>
        /// Document shared by all helpers; Execute sets it before any of them runs.
        /// </summary>
        Document doc = null;
        /// <summary>
        /// Preview instance recorded by DocumentChanged during placement; it stays null when
        /// nothing was placed, which is how Execute tells a cancelled placement from a placed one.
        /// </summary>
        FamilyInstance jig = null; //族实例

        /// <summary>
        /// Win32 PostMessage import, used by DocumentChanged to queue key presses on Revit's main
        /// window.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        public static extern int PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        public Result Execute(ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            Autodesk.Revit.UI.UIDocument localdoc = commandData.Application.ActiveUIDocument;
            doc = localdoc.Document;
            ValdeFen.TgUtility.ModifyColor(doc);
            RectStairForm addForm = new RectStairForm();
            addForm.Doc = doc;
            addForm.InitRailType();
            addForm.ShowDialog();
            if (addForm.DialogResult != DialogResult.OK)
                return Result.Cancelled;

            Selection stairSel = localdoc.Selection;
            // btnClick records which button closed the dialog. BtnCalWell means the user wants to
            // measure the stairwell width first, so the loop repeats until an accepted dialog
            // closes through another button.
            ClickButton btnHandle = addForm.btnClick;
            while (btnHandle == ClickButton.BtnCalWell)
            {
                XYZ pt1 = null, pt2 = null;
                try
                {
                    // Escape during picking leaves pt1 null, so the dialog is reopened without a
                    // measured width instead of aborting.
                    pt1 = stairSel.PickPoint("选择梯间宽度量取距离的起点");
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                }
                catch (Exception)
                {
                    return Result.Failed;
                }
                try
                {
                    // The end point is asked for only when a start point was picked.
                    if (pt1 != null)
                        pt2 = stairSel.PickPoint("选择梯间宽度量取距离的终点");
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                }
                catch (Exception)
                {
                    return Result.Failed;
                }

                // A fresh dialog is shown on each pass; the stair is built from the last one.
                RectStairForm form = new RectStairForm();
                form.Doc = doc;
                form.InitRailType();
                if (pt1 != null && pt2 != null)
                {
                    // The picked distance is in internal units; CovertFromAPI converts it to the
                    // form's units, and the "f" specifier writes it with two decimals, e.g. 3.5
                    // becomes "3.50".
                    double dWidth = CommonTool.CovertFromAPI(doc, pt1.DistanceTo(pt2));
                    form.setStairWidth = string.Format("{0:f}", dWidth);

                }
                form.ShowDialog();
                if (form.DialogResult != DialogResult.OK)
                    return Result.Cancelled;
                btnHandle = form.btnClick;
                // The latest dialog replaces addForm, so its values, not the first dialog's, are
                // used for the stair.
                addForm = form;


            }
            Autodesk.Revit.ApplicationServices.Application app = commandData.Application.Application;
            this.form = addForm;
            this.doc = commandData.Application.ActiveUIDocument.Document;
            BoundingBoxXYZ boundingBox = new BoundingBoxXYZ();
            // Dry run: with bDraw false the stair is built at the origin with no rotation and then
            // rolled back, only to check the settings and fill boundingBox with the stair's extent
            // in the active view.
            if (!CreateStairs(XYZ.Zero, 0, ref boundingBox, false))
            {
                TaskDialog.Show("参数错误", "无法创建楼梯, 请重新设置参数");
                return Result.Failed;
            }
            // The preview family outlines that extent, so the user sees the stair's footprint
            // while placing it.
            FamilySymbol fs = CreatePreviewStairs(boundingBox);
            if (fs == null)
            {
                return Result.Failed;
            }
            try
            {
                // The handler must be attached before placement starts, because it records the
                // placed instance and ends the prompt.
                app.DocumentChanged += new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(DocumentChanged);
                Autodesk.Revit.UI.UIDocument updoc = new Autodesk.Revit.UI.UIDocument(doc);
                // Returns when placement ends; the Escape keys posted by DocumentChanged end it
                // after the first instance.
                updoc.PromptForFamilyInstancePlacement(fs);
                if (jig != null)
                {
                    // The jig's rotation is recovered by transforming a unit X line with the
                    // instance transform and measuring its direction from +X about +Z, e.g. a
                    // quarter turn counterclockwise gives π/2.
                    Transform move = jig.GetTransform();
                    Line l = Line.CreateBound(XYZ.Zero, XYZ.Zero + XYZ.BasisX);
                    Line l2 = l.CreateTransformed(move) as Line;
                    double dAngle = XYZ.BasisX.AngleOnPlaneTo(l2.Direction, XYZ.BasisZ);
                    LocationPoint location = jig.Location as LocationPoint;
                    XYZ ptIns = location.Point;
                    // The jig and its family are deleted in their own transaction before the real
                    // stair is built, so nothing of the preview stays in the model.
                    Transaction transJig = new Transaction(doc, "delete jig");
                    transJig.Start();
                    ElementId familyId = jig.Symbol.Family.Id;
                    doc.Delete(jig.Id);
                    doc.Delete(familyId);
                    transJig.Commit();
                    // boundingBox still holds the dry-run extent here, which ModifyPosition needs
                    // to offset the chosen corner onto ptIns.
                    CreateStairs(ptIns, dAngle, ref boundingBox);

                }
                else
                {
                    // Nothing was placed, so only the loaded preview family is removed.
                    Transaction transJig = new Transaction(doc, "delete jig");
                    transJig.Start();
                    doc.Delete(fs.Family.Id);
                    transJig.Commit();

                }
                // A new delegate for the same instance method compares equal to the attached one,
                // so this detaches the handler.
                app.DocumentChanged -= new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(DocumentChanged);

            }
            catch (Exception ex)
            {

                // The handler is also detached on failure, so later document changes do not reach
                // this command.
                app.DocumentChanged -= new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(DocumentChanged);
                return ex is Autodesk.Revit.Exceptions.OperationCanceledException ? Result.Cancelled : Result.Failed;
            }
            return Result.Succeeded;

        }

        /// <summary>
        /// Moves ptIns so the corner of the dry-run box chosen by form.PositionType lands on the
        /// clicked point: 0 uses (Min.X, 0), 1 uses (Max.X, 0), 2 uses (Max.X, Max.Y) and 3 uses
        /// (Min.X, Max.Y). These match the origin corner of the preview rectangle. The box was
        /// taken with the stair at the origin, so these are offsets from the stair's insertion
        /// point; the offset is negated, rotated by dAngle and added. Example: type 0, Min.X = -2,
        /// angle 0, click (10, 5, z) gives (12, 5, z).
        /// </summary>
        private void ModifyPosition(BoundingBoxXYZ box, double dAngle, ref XYZ ptIns)
        {
            XYZ ptOrigin = ptIns;
            // ptIns is reset to zero, so the subtractions below leave the box coordinates as they
            // are.
            ptIns = XYZ.Zero;
            XYZ newPt = new XYZ(box.Min.X - ptIns.X, 0, 0);
            if (form.PositionType == 1)
            {
                newPt = new XYZ(box.Max.X - ptIns.X, 0, 0);
            }
            else if (form.PositionType == 3)
            {
                newPt = new XYZ(box.Min.X - ptIns.X, box.Max.Y - ptIns.Y, 0);
            }
            else if (form.PositionType == 2)
            {
                newPt = new XYZ(box.Max.X - ptIns.X, box.Max.Y - ptIns.Y, 0);
            }
            newPt = CommonTool.TransformPoint(-newPt, Transform.CreateRotation(XYZ.BasisZ, dAngle));
            ptIns = ptOrigin + newPt;
        }

        //获得楼梯的参照标高
        private bool GetStairsLevel(out Level level1, out Level level2)
        {
            level1 = null;
            level2 = null;
            // Takes the active view's level and the one after it in the list from GetSortedLevel,
            // or, when the active level is last, the one before it and itself. Levels [L1, L2, L3]
            // with L3 active give L2 and L3. The method returns false when the active level is the
            // only one or is not in the list.
            List<Level> Collection = CommonTool.GetSortedLevel(doc);
            Autodesk.Revit.UI.UIDocument tempDoc = new Autodesk.Revit.UI.UIDocument(doc);
            Level ActivelLevel = tempDoc.ActiveView.GenLevel;
            for (int i = 0; i < Collection.Count; i++)
            {
                if (Collection[i].Id == ActivelLevel.Id)
                {
                    if (i != Collection.Count - 1)
                    {
                        level1 = Collection[i];
                        level2 = Collection[i + 1];
                        return true;
                    }
                    else
                        if (i != 0)
                        {
                            level1 = Collection[i - 1];
                            level2 = Collection[i];
                            return true;
                        }
                        else
                            return false;
                }
            }
            return false;

        }

        /// <summary>
        /// Builds the stair with its insertion point at ptIns, rotated by dAngle, between the
        /// levels from GetStairsLevel, and writes its bounding box in the active view to box. With
        /// bDraw false the axes stay unrotated, ModifyPosition is skipped, everything is rolled
        /// back and only box is filled. With bDraw true the stair is committed and its railings
        /// adjusted. Returns false when there is no active level, no level pair or no matching
        /// stairs type, or when a step throws.
        /// </summary>
        private bool CreateStairs(XYZ ptIns, double dAngle, ref BoundingBoxXYZ box, bool bDraw = true)
        {
            Autodesk.Revit.UI.UIDocument updoc = new Autodesk.Revit.UI.UIDocument(doc);
            if (updoc.ActiveView == null || updoc.ActiveView.GenLevel == null)
                return false;

            Level level1, level2;
            if (!GetStairsLevel(out level1, out level2))
                return false;

            // The type is looked up from step height, step depth and stair width; without a match
            // nothing is created.
            StairsType stairsType = StairsTool.FindStairsType(doc, form.StepHeight, form.StepWidth, form.StairWidth);
            if (stairsType == null)
                return false;
            // The insertion point is moved to the base level's elevation, whatever its Z was.
            ptIns = new XYZ(ptIns.X, ptIns.Y, level1.Elevation);

            // ptOrigin keeps the point before the corner shift; it is used later to sort the
            // railings.
            XYZ ptOrigin = ptIns;

            // Runs and landings can only be added inside a StairsEditScope. The scope is started
            // between the two levels and is committed or cancelled on each later path.
            StairsEditScope editscop = new StairsEditScope(doc, "New Stairs");
            ElementId stairsId = editscop.Start(level1.Id, level2.Id);
            Stairs stairs = doc.GetElement(stairsId) as Stairs;
            // The type change runs in its own transaction; a failure is rolled back and the stair
            // keeps its default type.
            if (stairs.GetTypeId() != stairsType.Id)
            {
                Transaction transUpdate = new Transaction(doc, "update stairstye");
                try
                {
                    transUpdate.Start();
                    stairs.ChangeTypeId(stairsType.Id);
                    transUpdate.Commit();
                }
                catch (Exception)
                {
                    if (transUpdate.HasStarted())
                        transUpdate.RollBack();
                }
            }

            Transaction trans = new Transaction(doc, "create Stairs");
            try
            {
                trans.Start();
                // level1 differs from the active level only when the active level is the topmost.
                // The stair is then rebased to start on the active level (level2), with no top
                // level and an explicit height from the form, and the insertion point is lifted to
                // that level.
                if (level1.Id != updoc.ActiveView.GenLevel.Id)
                {
                    CommonTool.SetPara(stairs, BuiltInParameter.STAIRS_STAIRS_HEIGHT, CommonTool.CovertToAPI(form.StairHeight, doc));
                    CommonTool.SetPara(stairs, BuiltInParameter.STAIRS_TOP_LEVEL_PARAM, new ElementId(-1));
                    CommonTool.SetPara(stairs, BuiltInParameter.STAIRS_BASE_LEVEL_PARAM, level2.Id);
                    ptIns = new XYZ(ptIns.X, ptIns.Y, level2.Elevation);
                    ptOrigin = ptIns;
                }

                // Unrotated axes during the dry run keep the box aligned with the project axes,
                // which ModifyPosition and the preview rectangle rely on.
                XYZ x = XYZ.BasisX;
                XYZ y = XYZ.BasisY;
                if (bDraw)
                {
                    x = CommonTool.TransformPoint(XYZ.BasisX, Transform.CreateRotation(XYZ.BasisZ, dAngle));
                    y = CommonTool.TransformPoint(XYZ.BasisY, Transform.CreateRotation(XYZ.BasisZ, dAngle));
                    ModifyPosition(box, dAngle, ref ptIns);
                }


                StairsRun run1 = null;
                StairsRun run2 = null;
                Line l1, l2;

                // UpstairsPosition 0 puts the second flight to the right of the first; any other
                // value puts it to the left.
                if (form.UpstairsPosition == 0)//右手边
                {
                    XYZ p1 = ptIns;
                    // The first run's path spans Step1Num − 1 tread depths, e.g. 12 steps of 260
                    // give 2860 form units, converted to internal units before p2 is built.
                    double dDist = form.StepWidth * (form.Step1Num - 1);
                    dDist = CommonTool.CovertToAPI(dDist, doc);
                    XYZ p2 = p1 + y * dDist;
                    l1 = Line.CreateBound(p1, p2);

                    run1 = StairsRun.CreateStraightRun(doc, stairsId, l1, StairsRunJustification.Center);
                    XYZ normal = l1.Direction;
                    normal = new XYZ(normal.X, normal.Y, 0);
                    // Turning the run direction a quarter turn clockwise gives the sideways offset
                    // to the second flight's centreline. Its length is WellWidth + StairWidth
                    // because both runs are centre-justified, e.g. 1200 + 100 gives 1300.
                    Transform rotate = Transform.CreateRotation(XYZ.BasisZ, -Math.PI / 2.0);//右转窄板起手
                    normal = CommonTool.TransformPoint(normal.Normalize(), rotate) *
                        CommonTool.CovertToAPI(form.WellWidth + form.StairWidth, doc);

                    double dDist2 = form.StepWidth * (form.Step2Num - 1);
                    dDist2 = CommonTool.CovertToAPI(dDist2, doc);
                    XYZ p3 = ptIns + normal;
                    XYZ p4 = p3 + y * dDist2;
                    // The second path goes from p4 back to p3, opposite to the first run, and is
                    // lifted by run1.Height so it starts where the first flight ends vertically.
                    l2 = Line.CreateBound(p4, p3);
                    run2 = StairsRun.CreateStraightRun(doc, stairsId, l2.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * run1.Height)) as Line, StairsRunJustification.Center);
                    // With the second flight on the right, the right side of both runs faces the
                    // well, since the first run climbs forward and the second climbs back. So
                    // right supports are the inner beams and left supports the outer ones.
                    if (!form.InnerBeam)
                    {
                        IList<ElementId> r1 = run1.GetRightSupports();
                        foreach (ElementId id in r1)
                        {
                            doc.Delete(id);
                        }
                        IList<ElementId> r2 = run2.GetRightSupports();
                        foreach (ElementId id in r2)
                        {
                            doc.Delete(id);
                        }
                    }

                    if (!form.OuterBeam)
                    {
                        IList<ElementId> r1 = run1.GetLeftSupports();
                        foreach (ElementId id in r1)
                        {
                            doc.Delete(id);
                        }
                        IList<ElementId> r2 = run2.GetLeftSupports();
                        foreach (ElementId id in r2)
                        {
                            doc.Delete(id);
                        }
                    }

                }
                else  //左手边
                {
                    XYZ p1 = ptIns;
                    double dDist = form.StepWidth * (form.Step1Num - 1);
                    dDist = CommonTool.CovertToAPI(dDist, doc);
                    XYZ p2 = p1 + y * dDist;
                    l1 = Line.CreateBound(p1, p2);
                    run1 = StairsRun.CreateStraightRun(doc, stairsId, l1, StairsRunJustification.Center);
                    XYZ normal = l1.Direction;
                    normal = new XYZ(normal.X, normal.Y, 0);
                    // Mirror of the right-hand case: the offset turns counterclockwise, so the
                    // well lies on each run's left and the left supports are the inner beams.
                    Transform rotate = Transform.CreateRotation(XYZ.BasisZ, Math.PI / 2.0);//左转宽板起手
                    normal = CommonTool.TransformPoint(normal.Normalize(), rotate) *
                        CommonTool.CovertToAPI(form.WellWidth + form.StairWidth, doc);


                    double dDist2 = form.StepWidth * (form.Step2Num - 1);
                    dDist2 = CommonTool.CovertToAPI(dDist2, doc);
                    XYZ p3 = ptIns + normal;
                    XYZ p4 = p3 + y * dDist2;
                    l2 = Line.CreateBound(p4, p3);
                    run2 = StairsRun.CreateStraightRun(doc, stairsId, l2.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * run1.Height)) as Line, StairsRunJustification.Center);

                    if (!form.InnerBeam)
                    {
                        IList<ElementId> r1 = run1.GetLeftSupports();
                        foreach (ElementId id in r1)
                        {
                            doc.Delete(id);
                        }
                        IList<ElementId> r2 = run2.GetLeftSupports();
                        foreach (ElementId id in r2)
                        {
                            doc.Delete(id);
                        }
                    }

                    if (!form.OuterBeam)
                    {
                        IList<ElementId> r1 = run1.GetRightSupports();
                        foreach (ElementId id in r1)
                        {
                            doc.Delete(id);
                        }
                        IList<ElementId> r2 = run2.GetRightSupports();
                        foreach (ElementId id in r2)
                        {
                            doc.Delete(id);
                        }
                    }
                }

                // PlatformType 0 sketches a straight-edged landing and 1 replaces its far edge
                // with an arc; in both cases the landing joins the top of the first run to the
                // start of the second.
                if (form.PlatformType == 0)//梯段板
                {
                    List<Curve> curves = new List<Curve>();
                    // Runs of equal length (within 0.001 internal units) end level with each
                    // other, so a four-sided landing is enough.
                    if (Math.Abs(l1.Length - l2.Length) < 0.001)
                    {
                        // pt1 and pt2 are pushed outward by half a stair width past the two run
                        // centrelines, so edge pt1–pt2 spans the full width 2 × StairWidth +
                        // WellWidth; pt3 and pt4 extend it forward by PlatformWidth.
                        XYZ pt1 = l1.Evaluate(1, true);
                        XYZ pt2 = l2.Evaluate(0, true);
                        XYZ normal = pt1 - pt2;
                        normal = normal.Normalize();
                        pt1 = pt1 + normal * CommonTool.CovertToAPI(form.StairWidth, doc) / 2;
                        pt2 = pt2 - normal * CommonTool.CovertToAPI(form.StairWidth, doc) / 2;
                        XYZ pt3 = pt1 + l1.Direction * CommonTool.CovertToAPI(form.PlatformWidth, doc);
                        XYZ pt4 = pt2 + l1.Direction * CommonTool.CovertToAPI(form.PlatformWidth, doc);
                        curves.Add(Line.CreateBound(pt1, pt2));
                        curves.Add(Line.CreateBound(pt2, pt4));
                        curves.Add(Line.CreateBound(pt4, pt3));
                        curves.Add(Line.CreateBound(pt3, pt1));
                    }
                    else
                    {
                        // Unequal runs need six sides. pt1 and pt2 mark the first run's outer edge
                        // and the second run's well-side edge where the first run ends. pt4 and
                        // pt3 mark the second run's well-side and outer edges where it ends. pt5
                        // and pt6 carry the far edge to PlatformWidth beyond whichever run reaches
                        // further.
                        XYZ pt1 = l1.Evaluate(1, true);
                        XYZ normal = l1.Evaluate(0, true) - l2.Evaluate(1.0, true);
                        normal = normal.Normalize();
                        pt1 = pt1 + normal * CommonTool.CovertToAPI(form.StairWidth, doc) / 2;
                        XYZ pt2 = pt1 - normal * CommonTool.CovertToAPI(form.StairWidth + form.WellWidth, doc);
                        XYZ pt4 = l2.Evaluate(0, true);
                        pt4 = pt4 + normal * CommonTool.CovertToAPI(form.StairWidth, doc) / 2;
                        XYZ pt3 = pt4 - normal * CommonTool.CovertToAPI(form.StairWidth, doc);

                        XYZ pt5, pt6;
                        if (l1.Length > l2.Length)
                        {
                            // The first run reaches further, so the second run's outer edge is
                            // extended by the length difference to line up with pt6; runs of 10
                            // and 8 with a landing of 4 move 6 from pt3 and 4 from pt1.
                            pt5 = pt3 + l1.Direction * (CommonTool.CovertToAPI(form.PlatformWidth, doc) + l1.Length - l2.Length);
                            pt6 = pt1 + l1.Direction * (CommonTool.CovertToAPI(form.PlatformWidth, doc));
                        }
                        else
                        {
                            pt5 = pt3 + l1.Direction * (CommonTool.CovertToAPI(form.PlatformWidth, doc));
                            pt6 = pt1 + l1.Direction * (CommonTool.CovertToAPI(form.PlatformWidth, doc) + l2.Length - l1.Length);

                        }
                        curves.Add(Line.CreateBound(pt1, pt2));
                        curves.Add(Line.CreateBound(pt2, pt4));
                        curves.Add(Line.CreateBound(pt4, pt3));
                        curves.Add(Line.CreateBound(pt3, pt5));
                        curves.Add(Line.CreateBound(pt5, pt6));
                        curves.Add(Line.CreateBound(pt6, pt1));
                    }
                    CurveLoop loop = CurveLoop.Create(curves);
                    // The landing sits at the first run's top elevation; BaseElevation is then set
                    // to that same value.
                    StairsLanding landing = StairsLanding.CreateSketchedLanding(doc, stairsId, loop, run1.TopElevation);
                    landing.BaseElevation = run1.TopElevation;
                    // Each landing support is deleted when its side, inner or outer as IsInnerBeam
                    // reports, is switched off in the form.
                    IList<ElementId> supports = landing.GetAllSupports();
                    foreach (ElementId id in supports)
                    {
                        Element ent = doc.GetElement(id);
                        bool bInner = IsInnerBeam(ent, ptIns);
                        if ((!form.InnerBeam && bInner) || (!form.OuterBeam && !bInner))
                        {
                            doc.Delete(id);
                        }
                    }

                }
                else if (form.PlatformType == 1)//矩形板
                {
                    List<Curve> curves = new List<Curve>();
                    if (Math.Abs(l1.Length - l2.Length) < 0.001)
                    {
                        XYZ pt1 = l1.Evaluate(1, true);
                        XYZ pt2 = l2.Evaluate(0, true);
                        XYZ normal = pt1 - pt2;
                        normal = normal.Normalize();
                        pt1 = pt1 + normal * CommonTool.CovertToAPI(form.StairWidth, doc) / 2;
                        pt2 = pt2 - normal * CommonTool.CovertToAPI(form.StairWidth, doc) / 2;
                        XYZ pt3 = pt1 + l1.Direction * CommonTool.CovertToAPI(form.PlatformWidth, doc);
                        XYZ pt4 = pt2 + l1.Direction * CommonTool.CovertToAPI(form.PlatformWidth, doc);
                        curves.Add(Line.CreateBound(pt1, pt2));
                        curves.Add(Line.CreateBound(pt2, pt4));
                        // The arc bulges by half of 2 × StairWidth + WellWidth, which is half the
                        // chord pt4–pt3, so the far edge is a semicircle; 1200, 1200 and 100 give
                        // a 2500 chord bulging 1250.
                        double dRadius = CommonTool.CovertToAPI(form.StairWidth * 2 + form.WellWidth, doc);
                        XYZ ptMid = (pt4 + pt3) / 2.0 + l1.Direction * dRadius / 2;
                        curves.Add(Arc.Create(pt4, pt3, ptMid));
                        curves.Add(Line.CreateBound(pt3, pt1));

                    }
                    else
                    {
                        XYZ pt1 = l1.Evaluate(1, true);
                        XYZ normal = l1.Evaluate(0, true) - l2.Evaluate(1.0, true);
                        normal = normal.Normalize();
                        pt1 = pt1 + normal * CommonTool.CovertToAPI(form.StairWidth, doc) / 2;
                        XYZ pt2 = pt1 - normal * CommonTool.CovertToAPI(form.StairWidth + form.WellWidth, doc);
                        XYZ pt4 = l2.Evaluate(0, true);
                        pt4 = pt4 + normal * CommonTool.CovertToAPI(form.StairWidth, doc) / 2;
                        XYZ pt3 = pt4 - normal * CommonTool.CovertToAPI(form.StairWidth, doc);

                        XYZ pt5, pt6;
                        if (l1.Length > l2.Length)
                        {
                            pt5 = pt3 + l1.Direction * (CommonTool.CovertToAPI(form.PlatformWidth, doc) + l1.Length - l2.Length);
                            pt6 = pt1 + l1.Direction * (CommonTool.CovertToAPI(form.PlatformWidth, doc));
                        }
                        else
                        {
                            pt5 = pt3 + l1.Direction * (CommonTool.CovertToAPI(form.PlatformWidth, doc));
                            pt6 = pt1 + l1.Direction * (CommonTool.CovertToAPI(form.PlatformWidth, doc) + l2.Length - l1.Length);

                        }
                        curves.Add(Line.CreateBound(pt1, pt2));
                        curves.Add(Line.CreateBound(pt2, pt4));
                        curves.Add(Line.CreateBound(pt4, pt3));
                        curves.Add(Line.CreateBound(pt3, pt5));
                        double dRadius = CommonTool.CovertToAPI(form.StairWidth * 2 + form.WellWidth, doc);
                        // Same semicircular far edge, now between pt5 and pt6, which are also 2 ×
                        // StairWidth + WellWidth apart.
                        XYZ ptMid = (pt5 + pt6) / 2.0 + l1.Direction * dRadius / 2;
                        curves.Add(Arc.Create(pt5, pt6, ptMid));
                        curves.Add(Line.CreateBound(pt6, pt1));
                    }
                    CurveLoop loop = CurveLoop.Create(curves);
                    StairsLanding landing = StairsLanding.CreateSketchedLanding(doc, stairsId, loop, run1.TopElevation);
                    landing.BaseElevation = run1.TopElevation;
                    IList<ElementId> supports = landing.GetAllSupports();
                    foreach (ElementId id in supports)
                    {
                        Element ent = doc.GetElement(id);
                        bool bInner = IsInnerBeam(ent, ptIns);
                        if ((!form.InnerBeam && bInner) || (!form.OuterBeam && !bInner))
                        {
                            doc.Delete(id);
                        }
                    }
                }

                // The box is read while the stair still exists, before the commit or rollback
                // below.
                box = stairs.get_BoundingBox(doc.ActiveView);
                if (bDraw)
                {
                    // The creation transaction is committed before the edit scope;
                    // StairWarningSwallower is passed as the failures preprocessor for the scope's
                    // commit.
                    trans.Commit();
                    editscop.Commit(new StairWarningSwallower());

                    try
                    {
                        // Railings are read after the edit scope is committed, in a second
                        // transaction on the same Transaction object.
                        trans.Start();

                        if (!form.OutterRail || !form.InnerRail)
                        {
                            // A railing whose path passes within half a stair width of ptOrigin in
                            // plan is deleted when OutterRail is off; any other railing is deleted
                            // when InnerRail is off.
                            double dWidth = CommonTool.CovertToAPI(form.StairWidth, doc) / 2.0;
                            IList<ElementId> railings = stairs.GetAssociatedRailings();
                            foreach (ElementId railId in railings)
                            {
                                Railing rail = doc.GetElement(railId) as Railing;
                                bool bInner = XYZInsideRailing(rail, ptOrigin, dWidth);
                                if ((bInner && !form.OutterRail) || (!bInner && !form.InnerRail))
                                {
                                    doc.Delete(rail.Id);
                                }
                            }
                        }

                        RailingType rType = form.RailType;
                        if ((form.OutterRail || form.InnerRail) && rType != null)
                        {
                            // Railings are fetched again after the deletions, so only the
                            // remaining ones get the chosen type, and only where that type is
                            // valid for them.
                            IList<ElementId> railings = stairs.GetAssociatedRailings();
                            foreach (ElementId railId in railings)
                            {
                                Railing rail = doc.GetElement(railId) as Railing;
                                if (rail.IsValidType(rType.Id))
                                {
                                    rail.ChangeTypeId(rType.Id);
                                }
                            }

                        }

                        trans.Commit();
                    }
                    catch
                    {
                        trans.RollBack();

                    }

                    return true;
                }
                else
                {
                    // Dry run: both the transaction and the edit scope are discarded, leaving
                    // nothing in the model.
                    trans.RollBack();
                    editscop.Cancel();
                    return true;
                }

            }
            catch (Exception)
            {
                // On failure the open transaction is discarded and false is returned.
                if (!trans.HasEnded())
                    trans.RollBack();
                if (!editscop.IsPermitted)
                    editscop.Cancel();
                return false;
            }
        }


        //检测是否内部梯梁
        private bool XYZInsideRailing(Railing rail, XYZ ptIns, double dDist)
        {
            XYZ pt1 = new XYZ(ptIns.X, ptIns.Y, 0);
            IList<Curve> curves = rail.GetPath();
            foreach (Curve c in curves)
            {
                IntersectionResult res = c.Project(ptIns);
                if (res != null)
                {
                    if (pt1.DistanceTo(new XYZ(res.XYZPoint.X, res.XYZPoint.Y, 0)) < dDist)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //检测是否内部梁
        private bool IsInnerBeam(Element ent, XYZ ptLoc)
        {
            return false;
        }

        /// <summary>
        /// Builds a temporary family from the template in the family folder under
        /// CommonTool.GetDLLPath(). It draws the dry-run box as four detail lines, loads the family
        /// into doc and returns its first symbol. Returns null when the family document cannot be
        /// created or drawing fails.
        /// </summary>
        private FamilySymbol CreatePreviewStairs(BoundingBoxXYZ box)
        {
            string strPath = CommonTool.GetDLLPath() + "family\\天正Jig模版.rft";
            Document familyDoc = doc.Application.NewFamilyDocument(strPath);
            if (familyDoc == null)
            {
                return null;
            }

            FamilyItemFactory factory = familyDoc.FamilyCreate;
            Transaction trans = new Transaction(familyDoc, "Create Stairs Jig");

            try
            {
                // Box sizes are divided by the active view's scale, e.g. a 20 ft wide box at scale
                // 100 gives 0.2 ft.
                double dWidth = (box.Max.X - box.Min.X) / doc.ActiveView.Scale;
                double dHeight = (box.Max.Y - box.Min.Y) / doc.ActiveView.Scale;
                XYZ lbPt = XYZ.Zero;
                XYZ rtPt = new XYZ(dWidth, dHeight, 0);
                // The origin goes on the rectangle corner matching PositionType: 0 lower-left, 1
                // lower-right, 2 upper-right, 3 upper-left. ModifyPosition moves that same corner
                // onto the clicked point, so the preview's insertion point agrees with the final
                // stair.
                if (form.PositionType == 1)
                {
                    lbPt = new XYZ(-dWidth, 0, 0);
                    rtPt = new XYZ(0, dHeight, 0);
                }
                else if (form.PositionType == 2)
                {
                    lbPt = new XYZ(-dWidth, -dHeight, 0);
                    rtPt = XYZ.Zero;
                }
                else if (form.PositionType == 3)
                {
                    lbPt = new XYZ(0, -dHeight, 0);
                    rtPt = new XYZ(dWidth, 0, 0);
                }

                // Bottom, right, top and left edges of the rectangle.
                Line l1 = Line.CreateBound(lbPt, new XYZ(rtPt.X, lbPt.Y, 0));
                Line l2 = Line.CreateBound(new XYZ(rtPt.X, lbPt.Y, 0), rtPt);
                Line l3 = Line.CreateBound(new XYZ(lbPt.X, rtPt.Y, 0), rtPt);
                Line l4 = Line.CreateBound(new XYZ(lbPt.X, rtPt.Y, 0), lbPt);
                trans.Start();
                View activeView = null;
                // The lines go on the first non-template view of type DrawingSheet in the family
                // document.
                FilteredElementCollector views = new FilteredElementCollector(familyDoc);
                views.OfClass(typeof(View));
                foreach (Element item in views)
                {
                    View v = item as View;
                    if (v != null && v.IsTemplate == false
                        && v.ViewType == ViewType.DrawingSheet)
                    {
                        activeView = v;
                        break;
                    }
                }

                factory.NewDetailCurve(activeView, l1);
                factory.NewDetailCurve(activeView, l2);
                factory.NewDetailCurve(activeView, l3);
                factory.NewDetailCurve(activeView, l4);

                trans.Commit();
            }
            catch (Exception)
            {
                if (trans.HasStarted())
                    trans.RollBack();
                return null;
            }
            // The loop returns the first symbol of the loaded family, or null when there is none
            // or it is not a FamilySymbol.
            Family family = familyDoc.LoadFamily(doc);
            foreach (ElementId id in family.GetFamilySymbolIds())
            {
                object o = doc.GetElement(id);

                FamilySymbol fs = o as FamilySymbol;
                return fs;
            }
            return null;

        }

        internal SketchPlane CreateSketchPlane(XYZ normal, XYZ origin, FamilyItemFactory familyCreate)
        {
            Autodesk.Revit.DB.Plane geometryPlane = doc.Application.Create.NewPlane(normal, origin);
            if (null == geometryPlane)
            {
                throw new Exception("Create the geometry plane failed.");
            }

            SketchPlane sketch = SketchPlane.Create(doc, geometryPlane);
            if (null == sketch)
            {
                throw new Exception("Create the sketch plane failed.");
            }

            return sketch;
        }

        /// <summary>
        /// Handles each document change reported while subscribed. jig is cleared on every call and
        /// set only when exactly one element was added and it is a FamilyInstance. Two Escape
        /// key-downs (key code 27) are then posted to Revit's main window, so
        /// PromptForFamilyInstancePlacement ends after that single placement.
        /// </summary>
        private void DocumentChanged(object senderdoc, Autodesk.Revit.DB.Events.DocumentChangedEventArgs e)
        {
            Document doc = e.GetDocument();
            ICollection<ElementId> Ids = e.GetAddedElementIds();
            List<Element> ents = new List<Element>();
            foreach (ElementId id in Ids)
            {
                ents.Add(doc.GetElement(id));
            }
            jig = null;
            if (ents.Count == 1 && ents[0] is FamilyInstance)
            {
                jig = ents[0] as FamilyInstance;
                var windowHandlerCAD = Process.GetCurrentProcess().MainWindowHandle;
                //ESC
                PostMessage(windowHandlerCAD, (int)WindowMessages.WM_KEYDOWN, 27, 0);
                PostMessage(windowHandlerCAD, (int)WindowMessages.WM_KEYDOWN, 27, 0);
            }
        }
    }


}
