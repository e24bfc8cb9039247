/*
 * Starts Revit's built-in roof-by-face tool by handing PostableCommand.RoofByFace to
 * TgUtility.PostRevitCommand for the active document.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using ValdeFen;

namespace SelmeZo
{
    [RegenerationAttribute(RegenerationOption.Automatic)]
    [TransactionAttribute(TransactionMode.Manual)]
    public class RooftopCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {

            // The command reports Succeeded only when TgUtility.PostRevitCommand returns true, and
            // Failed otherwise.
            if (TgUtility.PostRevitCommand(cmdData.Application.ActiveUIDocument.Document, PostableCommand.RoofByFace, cmdData.Application))
                return Result.Succeeded;
            return Result.Failed;
        }
    }
}
