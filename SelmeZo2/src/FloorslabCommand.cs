/*
 * Starts a Revit tool by sending, as keystrokes to the Revit window, the keyboard shortcut the
 * user has set for the ID_OBJECTS_FLOOR command id.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

namespace SelmeZo
{
    [RegenerationAttribute(RegenerationOption.Automatic)]
    [TransactionAttribute(TransactionMode.Manual)]
    public class FloorslabCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            // Returns Succeeded even when no shortcut is set, since the lookup only shows a
            // warning then.
            WeltaTorGlobleVar.PostRevitCutsMessage(cmdData.Application.Application.VersionNumber, "ID_OBJECTS_FLOOR");
            return Result.Succeeded;
        }
    }
}
