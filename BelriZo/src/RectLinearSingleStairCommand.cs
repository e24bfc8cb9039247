/*
 * Runs a Revit command that collects settings for a straight single-flight stair through a dialog.
 * Picking a width or length button lets the user measure two points, then reopens the dialog with
 * the measured value. The stair is first built at the origin at angle 0 to fill the ref extents. A
 * detail-line rectangle of that size is drawn in a temporary family, which is loaded and offered
 * for placement. The DocumentChanged handler stores the placed instance in jig and posts Escape
 * keys to end the prompt. Execute then reads the jig's position and rotation, deletes it and its
 * family, and builds the real stair there.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValdeFen;

namespace BelriZo
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class RectLinearSingleStairCommand : IExternalCommand
    {
        /// <summary>
        /// Win32 PostMessage queues a message to a window without waiting; DocumentChanged uses it
        /// to send key-down messages to Revit's main window.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        public static extern int PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        private LinearSingleStairForm form;
        /// <summary>
        /// Set by DocumentChanged while the placement prompt runs, and reset to null on every
        /// document change that is not a single added family instance.
        /// </summary>
        private FamilyInstance jig;
        private Document doc;//可直接用，无需parameter方式传入

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TgUtility.ModifyColor(commandData.Application.ActiveUIDocument.Document);

            LinearSingleStairForm form = new LinearSingleStairForm();
            form.UIDoc = commandData.Application.ActiveUIDocument;
            form.Doc = commandData.Application.ActiveUIDocument.Document;
            form.InitRailType();//加载楼梯扶手类型列表
            form.InitStairType();//加载楼梯类型列表
            // Modal; any result other than OK ends the command as Cancelled before any picking or
            // creation.
            form.ShowDialog();
            if (form.DialogResult != DialogResult.OK)
            {
                return Result.Cancelled;
            }

            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Selection choices = uidoc.Selection;
            doc = uidoc.Document;

            // The button that closed the dialog drives the loop: the loop repeats while a
            // measuring button was used instead of OK. Any value other than the width button is
            // treated as a length measurement.
            ClickButton clickButton = form.clickButton;
            while (clickButton != ClickButton.enumOK)
            {
                string prompt1 = "";
                string prompt2 = "";
                if (clickButton == ClickButton.enumWidthButton)
                {
                    prompt1 = "选择楼梯宽度量取距离的起点";
                    prompt2 = "选择楼梯宽度量取距离的终点";
                }
                else
                {
                    prompt1 = "选择楼梯长量取距离的起点";
                    prompt2 = "选择楼梯长度量取距离的终点";
                }

                // Both points start null so that a cancelled pick leaves them null. Cancellation
                // is swallowed and the dialog simply reopens without a measured value. Any other
                // exception fails the command.
                XYZ firstPoint = null;
                XYZ secondPoint = null;
                try
                {
                    firstPoint = choices.PickPoint(prompt1);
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
                    // The second point is asked for only after the first one succeeded.
                    if (firstPoint != null)
                    {
                        secondPoint = choices.PickPoint(prompt2);
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                }
                catch (Exception)
                {
                    return Result.Failed;
                }

                // A new dialog is built on each pass; later steps read the last one.
                LinearSingleStairForm form2 = new LinearSingleStairForm();
                form2.UIDoc = commandData.Application.ActiveUIDocument;
                form2.Doc = commandData.Application.ActiveUIDocument.Document;
                form2.InitRailType();//加载楼梯扶手类型列表
                form2.InitStairType();//加载楼梯类型列表

                if (firstPoint != null && secondPoint != null)
                {
                    // The raw distance is converted from Revit internal units by CommonTool, then
                    // rounded to two decimals for the text box, e.g. 1234.567 becomes "1234.57".
                    double distance = CommonTool.CovertFromAPI(doc, firstPoint.DistanceTo(secondPoint));
                    if (clickButton == ClickButton.enumWidthButton)
                    {
                        form2.setStairWidth = Math.Round(distance, 2).ToString();
                    }
                    else
                    {
                        form2.setStairLength = Math.Round(distance, 2).ToString();
                    }
                }
 
                form2.ShowDialog();
                if (form2.DialogResult != DialogResult.OK)
                {
                    return Result.Cancelled;
                }
                // If OK closed this dialog, the loop ends, and form now points at this last
                // dialog, so its settings drive the creation steps below.
                clickButton = form2.clickButton;
                form = form2;
            }
            XYZ origin = XYZ.Zero;
            BoundingBoxXYZ extents = new BoundingBoxXYZ();
            string strFlag = "无法创建楼梯, 请重新设置参数";
            // First pass at the origin with angle 0 and false. It is used here to obtain the stair
            // extents for the preview rectangle; on failure strFlag holds the message shown to the
            // user.
            if (!RectLinearSingleStair.CreateLinearSingleStair(doc, ref strFlag, origin, form, ref extents, 0, false))
            {
                TaskDialog.Show("参数错误", strFlag);
                return Result.Failed;
            }
            // Builds and loads the preview family sized from those extents, using the chosen
            // insert corner and angle.
            FamilySymbol symbol = CreatePreviewStairs(extents, form.InsertPosIndex, form.Angle);
            if (symbol == null)
            {
                return Result.Failed;
            }

            try
            {
                // The handler must be attached before placement starts, because it is what
                // captures the placed instance and ends the prompt. It is detached on every way
                // out: the normal path, a failed stair and the exception path.
                commandData.Application.Application.DocumentChanged += new EventHandler<DocumentChangedEventArgs>(DocumentChanged);
                UIDocument newUIDoc = new UIDocument(doc);
                // Blocks until the handler posts Escape after the first placement, or the user
                // cancels. A user cancel surfaces as OperationCanceledException and is mapped to
                // Cancelled in the catch below.
                newUIDoc.PromptForFamilyInstancePlacement(symbol);
                if (jig != null)
                {
                    // The instance rotation is found by pushing a unit X line through its
                    // transform and measuring the angle from X about Z. For example, an instance
                    // placed rotated a quarter turn yields direction Y and angle π/2.
                    Transform transform = jig.GetTransform();
                    Line line = Line.CreateBound(XYZ.Zero, XYZ.Zero + XYZ.BasisX);
                    Line transformedLine = line.CreateTransformed(transform) as Line;
                    double angle = XYZ.BasisX.AngleOnPlaneTo(transformedLine.Direction, XYZ.BasisZ);
                    LocationPoint locationPoint = jig.Location as LocationPoint;
                    XYZ point = locationPoint.Point;
                    Transaction transaction = new Transaction(doc, "delete jig");
                    transaction.Start();
                    // The family id is read before the instance is deleted, since a deleted
                    // element can no longer be queried.
                    ElementId elementId = jig.Symbol.Family.Id;
                    doc.Delete(jig.Id);
                    doc.Delete(elementId);
                    transaction.Commit();
                    // Combines the placement rotation in radians with the form angle given in
                    // degrees. For example, π/2 plus 30° gives π/2 + π/6 = 2π/3.
                    double angle2 = angle + form.Angle * Math.PI / 180;
                    if (!RectLinearSingleStair.CreateLinearSingleStair(doc, ref strFlag, point, form, ref extents, angle2, true))
                    {
                        TaskDialog.Show("参数错误", strFlag);
                        commandData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(DocumentChanged);
                        return Result.Failed;
                    }
                }
                else
                {
                    // Nothing was captured, so only the loaded preview family is removed.
                    Transaction transaction = new Transaction(doc, "delete jig");
                    transaction.Start();
                    doc.Delete(symbol.Family.Id);//删除族
                    transaction.Commit();
                }

                commandData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(DocumentChanged);
            }
            catch (Exception ex)
            {
                commandData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(DocumentChanged);
                return ex is Autodesk.Revit.Exceptions.OperationCanceledException ? Result.Cancelled : Result.Failed;
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Creates a family document from a template under the DLL folder and draws the stair
        /// footprint in it as four detail lines, shrunk by the view scale and rotated by dbAngle
        /// degrees about the origin. The family is then loaded into doc and its first symbol is
        /// returned. Null is returned if no family document is created, if drawing throws, or if
        /// the loaded family has no symbols.
        /// </summary>
        private FamilySymbol CreatePreviewStairs(BoundingBoxXYZ box, int InsertPosIndex, double dbAngle)
        {
            string filename = CommonTool.GetDLLPath() + "family\\天正Jig模版.rft";
            Document document = doc.Application.NewFamilyDocument(filename);
            if (document == null)
            {
                return null;
            }
            Autodesk.Revit.Creation.FamilyItemFactory factory = document.FamilyCreate;
            Transaction transaction = new Transaction(document, "Create Stairs Jig");
            try
            {
                // Extents are divided by the active view scale, so a 3000-unit run at scale 100
                // becomes 30.
                double dbLen = (box.Max.X - box.Min.X) / doc.ActiveView.Scale;
                double dbWidth = (box.Max.Y - box.Min.Y) / doc.ActiveView.Scale;

                XYZ point1 = XYZ.Zero;
                XYZ point2 = new XYZ(dbLen, dbWidth, 0);
                // The index chooses which rectangle corner sits at the family origin. With 0 or
                // any unlisted value, the rectangle extends toward +X and +Y; 1 gives −X and +Y, 2
                // gives −X and −Y, and 3 gives +X and −Y.
                if (InsertPosIndex == 1)
                {
                    point1 = new XYZ(-dbLen, 0, 0);
                    point2 = new XYZ(0, dbWidth, 0);
                }
                else if (InsertPosIndex == 2)
                {
                    point1 = new XYZ(-dbLen, -dbWidth, 0);
                    point2 = XYZ.Zero;
                }
                else if (InsertPosIndex == 3)
                {
                    point1 = new XYZ(0, -dbWidth, 0);
                    point2 = new XYZ(dbLen, 0, 0);
                }
                // The remaining two corners, taken from the opposite diagonal so that the four
                // points form an axis-aligned rectangle before rotation.
                XYZ point3 = new XYZ(point1.X, point2.Y, 0);
                XYZ point4 = new XYZ(point2.X, point1.Y, 0);

                Transform transform = Transform.CreateRotationAtPoint(XYZ.BasisZ, (dbAngle * Math.PI / 180), XYZ.Zero);
                point1 = CommonTool.TransformPoint(point1, transform);
                point2 = CommonTool.TransformPoint(point2, transform);
                point3 = CommonTool.TransformPoint(point3, transform);
                point4 = CommonTool.TransformPoint(point4, transform);

                // The edges run point1 → point4 → point2 → point3 → point1, closing the outline.
                Line line1 = Line.CreateBound(point1, point4);
                Line line2 = Line.CreateBound(point4, point2);
                Line line3 = Line.CreateBound(point3, point2);
                Line line4 = Line.CreateBound(point3, point1);
                transaction.Start();
                Autodesk.Revit.DB.View firstView = null;
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.OfClass(typeof(Autodesk.Revit.DB.View));
                foreach (Element e in collector)
                {
                    Autodesk.Revit.DB.View v = e as Autodesk.Revit.DB.View;
                    if (v != null && !v.IsTemplate && v.ViewType == ViewType.DrawingSheet)
                    {
                        firstView = v;
                        break;
                    }
                }
                factory.NewDetailCurve(firstView, line1);
                factory.NewDetailCurve(firstView, line2);
                factory.NewDetailCurve(firstView, line3);
                factory.NewDetailCurve(firstView, line4);
                transaction.Commit();
            }
            catch (Exception)
            {
                // A failure before Start leaves nothing to roll back, so the rollback is guarded.
                if (transaction.HasStarted())
                {
                    transaction.RollBack();
                }
                return null;
            }

            // Loads the family into the project document; the loop returns on its first symbol.
            Family family = document.LoadFamily(doc);
            foreach (ElementId eId in family.GetFamilySymbolIds())
            {
                Element elem = doc.GetElement(eId);
                FamilySymbol symbol = elem as FamilySymbol;
                return symbol;
            }
            return null;
        }

        /// <summary>
        /// Collects the elements added by each change. Only when exactly one element was added and
        /// it is a family instance is that element taken as the placed jig. Two Escape key-downs
        /// (virtual key 27) are then posted to Revit's main window so that
        /// PromptForFamilyInstancePlacement stops after this single placement.
        /// </summary>
        private void DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            Document doc = e.GetDocument();
            ICollection<ElementId> documentColl = e.GetAddedElementIds();
            List<Element> elementColl = new List<Element>();
            foreach (ElementId elementId in documentColl)
            {
                elementColl.Add(doc.GetElement(elementId));
            }

            jig = null;
            if (elementColl.Count == 1 && elementColl[0] is FamilyInstance)
            {
                jig = elementColl[0] as FamilyInstance;
                IntPtr formHandle = Process.GetCurrentProcess().MainWindowHandle;
                PostMessage(formHandle, (int)WindowMessages.WM_KEYDOWN, 27, 0);
                PostMessage(formHandle, (int)WindowMessages.WM_KEYDOWN, 27, 0);
            }
        }

    }
}
