/*
 * Starts Revit's built-in detail line tool by handing PostableCommand.DetailLine to
 * TgUtility.PostRevitCommand for the active document.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ValdeFen;


namespace SelmeZo
{
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Automatic)]
    public class DetailLineCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            // The command reports Succeeded only when TgUtility.PostRevitCommand returns true, and
            // Failed otherwise.
            if (TgUtility.PostRevitCommand(cmdData.Application.ActiveUIDocument.Document, PostableCommand.DetailLine, cmdData.Application))
                return Result.Succeeded;
            return Result.Failed;
        }
    }
}
