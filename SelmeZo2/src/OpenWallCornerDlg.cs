/*
 * External command that opens the modeless wall inner-corner dialog, or closes it on a second run.
 * On the first run it captures Revit's main window and creates the request handler and its
 * ExternalEvent, which the dialog uses to run its requests inside Revit; later runs reuse them. It
 * then stores the active document for the dialog and makes sure the current view is usable.
 * Finally it shows the dialog, owned by the Revit window and placed relative to it.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using ValdeFen;

namespace SelmeZo
{
    /// <summary>
    /// 外部命令：显示墙阴角窗口
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class OpenWallCornerDlg : IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            //第一次运行时创建请求处理与外部事件
            if (TgWallCorGlobleVar.GbvHandler == null)
            {
                // The main window handle serves as owner for the dialogs and as the anchor for
                // placing the dialog below.
                TgWallCorGlobleVar.GbvRevitHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
                TgWallCorGlobleVar.GbvRevitWindow = new TgRevitWindowHandle(TgWallCorGlobleVar.GbvRevitHandle);
                TgWallCorGlobleVar.GbvHandler = new TgWallCorRequestHandler();
                // The handler must exist before the event that wraps it; both stay in statics and
                // are reused by every later run.
                TgWallCorGlobleVar.GbvExEvent = ExternalEvent.Create(TgWallCorGlobleVar.GbvHandler);
            }
            TgWallCornerDlg.m_Doc = cmdData.Application.ActiveUIDocument.Document;
            // If the view is unsuitable the user can pick another in TgViewDlg; any result other
            // than OK cancels the command.
            if (!TgUtility.JudgeCurrentView(TgWallCornerDlg.m_Doc))
            {
                TgViewDlg dc = new TgViewDlg(cmdData.Application.ActiveUIDocument, TgWallCornerDlg.m_Doc);
                if (dc.ShowDialog(TgWallCorGlobleVar.GbvRevitWindow) != System.Windows.Forms.DialogResult.OK)
                {
                    TaskDialog.Show("警告！", "当前视图不能执行该操作!");
                    return Result.Cancelled;
                }
            }
            //再次运行时关闭已显示的窗口
            if (TgWallCorGlobleVar.GbvWallCornerDlg != null && !TgWallCorGlobleVar.GbvWallCornerDlg.IsDisposed && TgWallCorGlobleVar.GbvWallCornerDlg.Visible)
            {
                TgWallCorGlobleVar.GbvWallCornerDlg.Close();
                return Result.Succeeded;
            }
            // A closed dialog may be disposed, so a fresh one is made; a hidden but undisposed one
            // is reused with its current values.
            if (TgWallCorGlobleVar.GbvWallCornerDlg == null || TgWallCorGlobleVar.GbvWallCornerDlg.IsDisposed)
            {
                TgWallCorGlobleVar.GbvWallCornerDlg = new TgWallCornerDlg();
                TgWallCorGlobleVar.GbvWallCornerDlg.ClientSize = new System.Drawing.Size(169, 92);
            }
            Rect r = new Rect();
            TgUtility.GetWindowRect(TgWallCorGlobleVar.GbvRevitHandle, ref r);
            TgWallCorGlobleVar.GbvWallCornerDlg.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            // Placed 500 pixels right and 100 down from the Revit window's top-left corner, so a
            // window at 0, 0 puts the dialog at 500, 100.
            TgWallCorGlobleVar.GbvWallCornerDlg.Location = new System.Drawing.Point(r.left + 500, r.top + 100);
            // Show, not ShowDialog, keeps the dialog modeless so work in Revit can continue.
            TgWallCorGlobleVar.GbvWallCornerDlg.Show(TgWallCorGlobleVar.GbvRevitWindow);
            return Result.Succeeded;
        }
    }
}
