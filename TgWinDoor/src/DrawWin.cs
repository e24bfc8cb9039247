/*
 * Window counterpart of DrawDoor: it shows WinFrom modally and, on OK, passes the shared
 * WinDlgData values to WinDoorCmd.Insert under OST_Windows.
 */
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ValdeFen;

namespace TgWinDoor
{
    /// <summary>
    /// 插入窗命令: 插入窗对话框, 然后在点取的墙上逐个插入
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class DrawWin : IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            GLOBAL_WINDOOR.m_DlgData.m_Application = cmdData.Application;
            WinDlgData data = GLOBAL_WINDOOR.m_DlgData.m_WinDlgData;
            data.m_WinFrom = new WinFrom(data);
            DialogResult result = data.m_WinFrom.ShowDialog(new TgRevitWindowHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle));
            // Cleared once the modal dialog returns, whatever its result.
            data.m_WinFrom = null;
            if (result != DialogResult.OK)
                return Result.Cancelled;

            // Windows have no principal width or window height, so -1 and 0 fill those slots. The
            // window's sill height m_dWinStage goes in the dStage position, not in dWinStage.
            return WinDoorCmd.Insert(cmdData.Application, BuiltInCategory.OST_Windows, data.m_CurFamilyFilepath, data.m_dWinWidth, data.m_dWinHeight,
                data.m_dWinStage, -1, 0, data.m_bIsAutoID, data.m_strID, data.m_strType, data.m_strMater,
                data.m_bFlipFace, data.m_bFlipHead, data.DrawType, data.m_dWinFixWidth);
        }
    }
}
