using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using revithook;

namespace ValdeFen
{
    /// <summary>
    /// 全局鼠标钩子 (WH_MOUSE_LL)。构造即挂上；OnMouseActivity 给出屏幕坐标，
    /// 移动时 Button 为 None，按下时为对应按键。消息总是继续传给下一个钩子。
    /// </summary>
    public class MouseHook
    {
        const int WH_MOUSE_LL = 14;
        const int WM_LBUTTONDOWN = 0x0201;
        const int WM_RBUTTONDOWN = 0x0204;
        const int WM_MBUTTONDOWN = 0x0207;

        [StructLayout(LayoutKind.Sequential)]
        struct MouseLLHookStruct
        {
            public int x;
            public int y;
            public int mouseData;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        public event MouseEventHandler OnMouseActivity;

        private RevitHook.HookProc m_MouseHookProc;     // 委托存于字段，防止被回收
        private int m_hMouseHook = 0;

        public MouseHook()
        {
            m_MouseHookProc = new RevitHook.HookProc(MouseHookProc);
            m_hMouseHook = RevitHook.SetWindowsHookEx(WH_MOUSE_LL, m_MouseHookProc, RevitHook.GetModuleHandle(null), 0);
        }

        //卸载钩子
        public void Stop()
        {
            if (m_hMouseHook != 0)
            {
                RevitHook.UnhookWindowsHookEx(m_hMouseHook);
                m_hMouseHook = 0;
            }
        }

        private int MouseHookProc(int nCode, Int32 wParam, IntPtr lParam)
        {
            int hHook = m_hMouseHook;
            if (nCode >= 0 && OnMouseActivity != null)
            {
                MouseLLHookStruct ms = (MouseLLHookStruct)Marshal.PtrToStructure(lParam, typeof(MouseLLHookStruct));
                MouseButtons button = MouseButtons.None;
                switch (wParam)
                {
                    case WM_LBUTTONDOWN:
                        button = MouseButtons.Left;
                        break;
                    case WM_RBUTTONDOWN:
                        button = MouseButtons.Right;
                        break;
                    case WM_MBUTTONDOWN:
                        button = MouseButtons.Middle;
                        break;
                }
                OnMouseActivity(this, new MouseEventArgs(button, button == MouseButtons.None ? 0 : 1, ms.x, ms.y, 0));
            }
            return RevitHook.CallNextHookEx(hHook, nCode, wParam, lParam);
        }
    }
}
