/*
 * Starts Revit's built-in room placement tool by handing PostableCommand.Room and the running
 * application to TgUtility.PostRevitCommand for the active document.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using ValdeFen;
using System.Windows.Forms;

namespace SelmeZo
{
    [RegenerationAttribute(RegenerationOption.Automatic)]
    [TransactionAttribute(TransactionMode.Manual)]
    public class RoomCommand : IExternalCommand//创建房间
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            // The command reports Succeeded only when TgUtility.PostRevitCommand returns true, and
            // Failed otherwise.
            if (TgUtility.PostRevitCommand(cmdData.Application.ActiveUIDocument.Document, PostableCommand.Room, cmdData.Application))
                return Result.Succeeded;
            return Result.Failed;
        }
    }

}
