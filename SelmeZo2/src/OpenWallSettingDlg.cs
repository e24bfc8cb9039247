/*
 * Revit external command that toggles a modeless wall-settings dialog. On first run it fills
 * TgWallGlobleVar with Revit's main-window handle, an owner wrapper for it, and a
 * TgWallRequestHandler bound to an ExternalEvent. Each run then gives TgWallDlg's static fields
 * the active document and lets the user fix an unsuitable view, or else cancels. It then sends
 * Escape to Revit and either shows the dialog or closes it if it is already visible.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;

using System.Diagnostics.CodeAnalysis;
using System.IO;

using System.Security.Permissions;
using ValdeFen;

namespace SelmeZo
{
    /// <summary>
    /// 外部命令：显示墙设置窗口
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class OpenWallSettingDlg : IExternalCommand
    {
        #region // 初始化

        //初始化全局变量
        public void InitGlobalVar()
        {
            // The process main window is Revit's frame; the wrapper lets WinForms dialogs take it
            // as their owner.
            TgWallGlobleVar.GbvRevitHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            TgWallGlobleVar.GbvRevitWindow = new TgRevitWindowHandle(TgWallGlobleVar.GbvRevitHandle);
            //创建非模态对话框对象
            TgWallGlobleVar.GbvWallDlg = null;
            //TgWallRequestHandler类处理ExternalEvent动作
            TgWallGlobleVar.GbvHandler = new TgWallRequestHandler();
            // Revit API rules require the ExternalEvent to be created inside a valid API context,
            // and a command's Execute is one.
            TgWallGlobleVar.GbvExEvent = ExternalEvent.Create(TgWallGlobleVar.GbvHandler);
        }
        /// <summary>
        /// Static, so the globals are built once and later runs reuse the same handler and event.
        /// </summary>
        static public bool bIntiGbv = false;

        #endregion // 初始化

        #region  // Execute入口函数

        /// <summary>
        /// 外部命令的执行入口
        /// 显示窗口
        /// </summary>
        /// <param name="cmdData"></param>
        /// <param name="msg"></param>
        /// <param name="elems"></param>
        /// <returns></returns>
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            if (!bIntiGbv)
            {
                InitGlobalVar();
                bIntiGbv = true;
            }
            // Both return paths below remove this handler again, so it reacts only to document
            // changes raised while Execute is running.
            cmdData.Application.Application.DocumentChanged += new EventHandler<DocumentChangedEventArgs>(TgWall_DocumentChanged);
            TgWallDlg.m_UIDoc = cmdData.Application.ActiveUIDocument;
            TgWallDlg.m_Doc = cmdData.Application.ActiveUIDocument.Document;
            #region // 判断当前视图
            // When the active view is rejected, the modal TgViewDlg is offered; any result but OK
            // ends the command as Cancelled after a warning.
            if (!TgUtility.JudgeCurrentView(TgWallDlg.m_Doc))
            {
                TgViewDlg dc = new TgViewDlg(TgWallDlg.m_UIDoc, TgWallDlg.m_Doc);
                dc.ShowDialog(TgWallGlobleVar.GbvRevitWindow);//自定义窗口句柄TgRevitWindowHandle继承自 IWin32Window 接口
                DialogResult dr = dc.DialogResult;
                if (dr != System.Windows.Forms.DialogResult.OK)
                {
                    TaskDialog.Show("警告！", "当前视图不能执行该操作!");
                    cmdData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(TgWall_DocumentChanged);
                    return Result.Cancelled;
                }
            }
            #endregion
            bool bShow = false;
            //设置窗口置于前台
            TgUtility.SetForegroundWindow(TgWallGlobleVar.GbvRevitHandle);
            PostEscToRevit();
            // Toggle: a missing or disposed dialog is rebuilt and shown, a visible one is closed,
            // and a hidden live one is shown again.
            if (TgWallGlobleVar.GbvWallDlg == null || (TgWallGlobleVar.GbvWallDlg != null &&
                TgWallGlobleVar.GbvWallDlg.IsDisposed == true))
            {
                TgWallGlobleVar.GbvWallDlg = new TgWallDlg();
                TgWallGlobleVar.GbvWallDlg.ClientSize = new System.Drawing.Size(169, 279);
                bShow = true;
            }
            else if (TgWallGlobleVar.GbvWallDlg != null && TgWallGlobleVar.GbvWallDlg.IsDisposed == false)
            {
                if (TgWallGlobleVar.GbvWallDlg.Visible)
                {
                    // Closing a form opened with Show disposes it, so the next run takes the
                    // rebuild branch.
                    TgWallGlobleVar.GbvWallDlg.Close();
                }
                else
                {
                    bShow = true;
                }
            }
            TgWallDlg TgWallWindow = TgWallGlobleVar.GbvWallDlg;
            if (bShow)
            {
                Rect r2 = new Rect();
                TgUtility.GetWindowRect(TgWallGlobleVar.GbvRevitHandle, ref r2);
                TgWallWindow.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                // Screen position offset from Revit's window: with Revit's top-left corner at (0,
                // 0), the dialog opens at (500, 100).
                TgWallWindow.Location = new System.Drawing.Point(r2.left+500, r2.top +100);
                TgWallWindow.Show(TgWallGlobleVar.GbvRevitWindow);

            }
            cmdData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(TgWall_DocumentChanged);
            return Result.Succeeded;
        }
        private void PostEscToRevit()
        {
            // Virtual key 27 is Escape, sent to Revit's main window as a key-down message with a
            // zero lParam.
            int iTemp = 27;
            int WM_KEYDOWN = 0x0100;
            TgUtility.SendMessage(TgWallGlobleVar.GbvRevitHandle, (uint)WM_KEYDOWN, (uint)iTemp, (uint)0);
        }

        #endregion //Execute入口函数

        /// <summary>
        /// Points TgWallDlg's static document fields at the document active when the change is
        /// reported; a sender that is not a Revit Application leaves them unchanged.
        /// </summary>
        public void TgWall_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            Autodesk.Revit.ApplicationServices.Application app = sender as Autodesk.Revit.ApplicationServices.Application;
            if (app != null)
            {
                UIApplication uiapp = new UIApplication(app);
                //更新对话框中的文档和视图
                TgWallDlg.m_UIDoc = uiapp.ActiveUIDocument;
                TgWallDlg.m_Doc = uiapp.ActiveUIDocument.Document;
            }

        }
    }
}
