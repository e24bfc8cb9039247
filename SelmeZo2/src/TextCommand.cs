/*
 * Queues placement of a text type: it stores a request name on the shared handler and raises the
 * external event, so the work runs later inside Revit's API context.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

namespace SelmeZo
{
     [RegenerationAttribute(RegenerationOption.Automatic)]
    [TransactionAttribute(TransactionMode.Manual)]
    public class TextCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            // This must be set before Raise, because the handler reads RequestCmd only when the
            // event runs.
            WeltaTorGlobleVar.GbvHandler.RequestCmd = "CreatTgText";
            WeltaTorGlobleVar.GbvExEvent.Raise();
            return Result.Succeeded;
        }
    }
}
