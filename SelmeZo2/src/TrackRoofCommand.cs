/*
 * Starts a Revit tool by sending, as keystrokes to the Revit window, the keyboard shortcut the
 * user has set for the ID_ROOF_FOOTPRINT command id.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

namespace SelmeZo
{
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Automatic)]
    public class TrackRoofCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            // Returns Succeeded even when no shortcut is set, since the lookup only shows a
            // warning then.
            WeltaTorGlobleVar.PostRevitCutsMessage(cmdData.Application.Application.VersionNumber, "ID_ROOF_FOOTPRINT");
            return Result.Succeeded;
        }
    }
}
