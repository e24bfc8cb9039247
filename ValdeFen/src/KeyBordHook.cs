using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using revithook;

namespace ValdeFen
{
    /// <summary>
    /// 全局键盘钩子 (WH_KEYBOARD_LL)。构造即挂上；按下的键经 ToAscii 转成字符后触发 OnKeyPressEvent，
    /// AllowCtrl 决定该键是否继续传给下一个钩子 (Revit)，不允许的键被吞掉。
    /// </summary>
    public class KeyBordHook
    {
        const int WH_KEYBOARD_LL = 13;
        const int WM_KEYDOWN = 0x0100;
        const int WM_SYSKEYDOWN = 0x0104;

        [StructLayout(LayoutKind.Sequential)]
        struct KeyboardHookStruct
        {
            public int vkCode;
            public int scanCode;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        public event KeyPressEventHandler OnKeyPressEvent;

        public AllowCallNextKey AllowCtrl
        {
            get { return m_AllowCtrl; }
        }

        private AllowCallNextKey m_AllowCtrl = new AllowCallNextKey();
        private RevitHook.HookProc m_KeyboardHookProc;  // 委托存于字段，防止被回收
        private int m_hKeyboardHook = 0;

        public KeyBordHook()
        {
            Start();
        }

        //挂上钩子，已挂上时不重复
        public void Start()
        {
            if (m_hKeyboardHook != 0)
                return;
            m_KeyboardHookProc = new RevitHook.HookProc(KeyboardHookProc);
            m_hKeyboardHook = RevitHook.SetWindowsHookEx(WH_KEYBOARD_LL, m_KeyboardHookProc, RevitHook.GetModuleHandle(null), 0);
        }

        //卸载钩子
        public void Stop()
        {
            if (m_hKeyboardHook != 0)
            {
                RevitHook.UnhookWindowsHookEx(m_hKeyboardHook);
                m_hKeyboardHook = 0;
            }
        }

        private int KeyboardHookProc(int nCode, Int32 wParam, IntPtr lParam)
        {
            int hHook = m_hKeyboardHook;   // 事件处理中可能 Stop
            if (nCode < 0)
                return RevitHook.CallNextHookEx(hHook, nCode, wParam, lParam);
            KeyboardHookStruct kb = (KeyboardHookStruct)Marshal.PtrToStructure(lParam, typeof(KeyboardHookStruct));
            if (OnKeyPressEvent != null && (wParam == WM_KEYDOWN || wParam == WM_SYSKEYDOWN))
            {
                byte[] keyState = new byte[256];
                RevitHook.GetKeyboardState(keyState);
                byte[] inBuffer = new byte[2];
                if (RevitHook.ToAscii(kb.vkCode, kb.scanCode, keyState, inBuffer, kb.flags) == 1)
                {
                    OnKeyPressEvent(this, new KeyPressEventArgs((char)inBuffer[0]));
                }
            }
            if (!m_AllowCtrl.IsKeyAllow((Key)kb.vkCode))
                return 1;   //吞掉按键
            return RevitHook.CallNextHookEx(hHook, nCode, wParam, lParam);
        }
    }
}
