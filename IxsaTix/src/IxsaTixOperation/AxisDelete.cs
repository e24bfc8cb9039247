/*
 * Interactive grid deletion command: the user keeps picking grids, and each pick deletes the grid
 * and hands its curve and name to GlobleVar.ReSetAxisName inside its own transaction. Pressing Esc
 * ends the loop. While the command runs, a DocumentChanged handler keeps the shared GlobleVar
 * delete-document references pointing at the active document.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.DB.Events;

namespace IxsaTixOperation
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class AxisDelete : IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            ///记录下当前Document
            GlobleVar.GbvUIDoc_Delete = cmdData.Application.ActiveUIDocument;
            GlobleVar.GbvDoc_Delete = cmdData.Application.ActiveUIDocument.Document;
            // The handler is attached only while the command runs, and the same handler is removed
            // after the loop exits.
            cmdData.Application.Application.DocumentChanged += new EventHandler<DocumentChangedEventArgs>(Tg_DocumentChanged);

            UIDocument UIDoc = cmdData.Application.ActiveUIDocument;
            Selection sel = UIDoc.Selection;
            ISelectionFilter curvCll = new GridSelectionFilter();
            Reference reference = null;
            string strPrompt = "选择要删除的轴线";
            Transaction Trans = new Transaction(UIDoc.Document, "delete");
            while (true)
            {
                try
                {
                    // Esc raises OperationCanceledException, which is the only way out of the
                    // loop.
                    reference = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, curvCll, strPrompt);
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    break;
                }
                try
                {
                    Trans.Start();
                    Element Elem = UIDoc.Document.GetElement(reference.ElementId);
                    Grid GridSelected = Elem as Grid;
                    // The curve and name are read before Delete, since the element can no longer
                    // be queried once removed, and both are passed to ReSetAxisName afterwards.
                    Curve curve = GridSelected.Curve;
                    string bubble = GridSelected.Name;
                    UIDoc.Document.Delete(reference.ElementId);
                    GlobleVar.ReSetAxisName(UIDoc, curve, bubble,true);
                    Trans.Commit();
                }
                catch (System.Exception )
                {
                    Trans.RollBack();
                }
            }
            cmdData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(Tg_DocumentChanged);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        /// <summary>
        /// Re-points the shared delete-command references at whichever document is active after any
        /// document change.
        /// </summary>
        public void Tg_DocumentChanged(Object sender, DocumentChangedEventArgs e)
        {
            Autodesk.Revit.ApplicationServices.Application app = sender as Autodesk.Revit.ApplicationServices.Application;
            if (null != app)
            {
                Autodesk.Revit.UI.UIApplication uiapp = new Autodesk.Revit.UI.UIApplication(app);
                GlobleVar.GbvUIDoc_Delete = uiapp.ActiveUIDocument;
                GlobleVar.GbvDoc_Delete = uiapp.ActiveUIDocument.Document;
            }
        }
        /// <summary>
        /// Limits picking to elements in the Grids category. Elements without a category are
        /// rejected, and AllowReference returning false blocks picking sub-element references.
        /// </summary>
        public class GridSelectionFilter : ISelectionFilter
        {
            public bool AllowElement(Element element)
            {
                if (element.Category == null) return false;
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Grids)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }
    }
}
