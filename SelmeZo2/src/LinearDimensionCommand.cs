/*
 * Starts Revit's built-in linear dimension tool by handing PostableCommand.LinearDimension to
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
    public class LinearDimensionCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            // The command reports Succeeded only when TgUtility.PostRevitCommand returns true, and
            // Failed otherwise.
            if (TgUtility.PostRevitCommand(cmdData.Application.ActiveUIDocument.Document, PostableCommand.LinearDimension, cmdData.Application))
                return Result.Succeeded;
            return Result.Failed;
        }
    }
}
