using System;
using System.Windows.Forms;

namespace ValdeFen
{
    /// <summary>
    /// 把 Revit 窗口句柄包装成 IWin32Window，供 Show/ShowDialog 指定所有者。
    /// 句柄为 0 时 (Mono 下 MainWindowHandle 恒为 0) 以一个不显示的窗体代替 Revit 主窗口，
    /// 因为 Mono 的 Form.Show(owner) 只接受 WinForms 窗口作所有者。
    /// </summary>
    public class TgRevitWindowHandle : IWin32Window
    {
        private IntPtr m_hWnd;
        private static Form m_RevitStandIn;

        public TgRevitWindowHandle(IntPtr hWnd)
        {
            m_hWnd = hWnd;
        }

        public IntPtr Handle
        {
            get
            {
                if (m_hWnd != IntPtr.Zero)
                    return m_hWnd;
                if (m_RevitStandIn == null)
                    m_RevitStandIn = new Form();
                return m_RevitStandIn.Handle;
            }
        }
    }
}
