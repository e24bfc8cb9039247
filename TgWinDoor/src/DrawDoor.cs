/*
 * Revit command that shows DoorFrom modally, with Revit's main window handle as owner. On OK it
 * inserts doors with WinDoorCmd.Insert, using the values just saved in the shared DoorDlgData.
 */
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ValdeFen;

namespace TgWinDoor
{
    /// <summary>
    /// 插入门命令: 插入门对话框, 然后在点取的墙上逐个插入
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class DrawDoor : IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            GLOBAL_WINDOOR.m_DlgData.m_Application = cmdData.Application;
            DoorDlgData data = GLOBAL_WINDOOR.m_DlgData.m_DoorDlgData;
            data.m_DoorFrom = new DoorFrom(data);
            DialogResult result = data.m_DoorFrom.ShowDialog(new TgRevitWindowHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle));
            // The form reference is held only while the dialog is open. Any result other than OK
            // ends the command as Cancelled, with nothing inserted.
            data.m_DoorFrom = null;
            if (result != DialogResult.OK)
                return Result.Cancelled;

            // Doors go in under OST_Doors, and every dialog field is passed, including principal
            // width and window height.
            return WinDoorCmd.Insert(cmdData.Application, BuiltInCategory.OST_Doors, data.m_CurFamilyFilepath, data.m_dDoorWidth, data.m_dDoorHeight,
                data.m_dDoorStage, data.m_dPrincipalDoorWidth, data.m_dWinStage, data.m_bIsAutoID, data.m_strID, data.m_strType, data.m_strMater,
                data.m_bFlipFace, data.m_bFlipHead, data.DrawType, data.m_dDoorFixWidth);
        }
    }
}
