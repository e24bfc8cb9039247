/*
 * Starts Revit's built-in aligned dimension tool by handing PostableCommand.AlignedDimension and
 * the running application to TgUtility.PostRevitCommand for the active document.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using ValdeFen;

namespace SelmeZo
{
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Automatic)]
    public class AlignedDimensionCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            // The command reports Succeeded only when TgUtility.PostRevitCommand returns true, and
            // Failed otherwise.
            if (TgUtility.PostRevitCommand(cmdData.Application.ActiveUIDocument.Document, PostableCommand.AlignedDimension, cmdData.Application))
                return Result.Succeeded;
            return Result.Failed;
        }
    }
}
