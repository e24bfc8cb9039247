/*
 * Subclasses a Win32 window by replacing its window procedure with WndMsgProc, then turns selected
 * mouse, key-down, paint and focus messages into .NET event arguments. The constructor installs
 * the hook and keeps the previous procedure. Each message except background erasing is forwarded
 * to that procedure first, and the matching event is raised afterwards. Dispose puts the saved
 * procedure back, and the delegate field keeps the callback reachable while it is installed.
 */
namespace ValdeFen
{
    using System;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    using System.Drawing;

    using revithook;

    /// <summary>
    /// 在Win32窗口上监听消息，目前支持鼠标移动、按下，键盘按下，焦点变化事件。
    /// 并按照C#.net规范产生相应的事件供外部使用。
    /// </summary>
    public class Win32MsgListener : IDisposable
    {

        // 调用一次SetWindowLong取原始窗口过程handle
        public delegate nint NewWndProc(nint hWnd, int msg, nint wParam, nint lParam);

        /// <summary>
        /// Receives true for WM_SETFOCUS and false for WM_KILLFOCUS.
        /// </summary>
        public delegate void FocusChangeEvent(object sender, bool bHadFocus);

        /// <summary>
        /// This overload passes a delegate, which is marshalled as a function pointer, and is used
        /// to install WndMsgProc. The nint overload below restores a raw procedure handle.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        public static extern nint SetWindowLong(
            nint hWnd,      // window handle 
            int nIndex,     // offset of value to set 
            NewWndProc wndproc
            // address of window procedure 			
            ); // handle to window with  window words changed

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        public static extern nint SetWindowLong(
            nint hWnd,      // window handle 
            int nIndex,     // offset of value to set 
            nint dwNewLong
            // address of window procedure 			
            ); // handle to window with  window words changed

        /// <summary>
        /// These SetWindowLongPtr entry points are chosen whenever IntPtr.Size is 8, that is, in
        /// 64-bit processes.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", CharSet = CharSet.Auto)]
        private static extern nint SetWindowLongPtr(nint hWnd, int nIndex, NewWndProc wndproc);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", CharSet = CharSet.Auto)]
        private static extern nint SetWindowLongPtr(nint hWnd, int nIndex, nint dwNewLong);

        /// <summary>
        /// Hands a message to the procedure saved at construction so the window keeps its own
        /// behaviour.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "CallWindowProc", CharSet = CharSet.Auto)]
        public static extern nint CallWindowProc(nint wndProc,
                 nint hWnd, int msg,
                 nint wParam,
                 nint lParam);

        [DllImport("User32.dll", EntryPoint = "ClientToScreen", CharSet = CharSet.Auto)]
        public static extern bool ClientToScreen(nint hWnd, ref System.Drawing.Point pt);

        [DllImport("User32.dll", EntryPoint = "ScreenToClient", CharSet = CharSet.Auto)]
        public static extern bool ScreenToClient(nint hWnd, ref System.Drawing.Point pt);

        public event MouseEventHandler OnMouseActivity;

        public event KeyEventHandler OnKeyDownEvent;

        /// <summary>
        /// OnPaintEvent and onFocusChanged are plain delegate fields rather than events, so outside
        /// code can overwrite or invoke them directly.
        /// </summary>
        public PaintEventHandler OnPaintEvent;

        public FocusChangeEvent onFocusChanged;

        /// <summary>
        /// When true, mouse coordinates are converted from client to screen coordinates with
        /// ClientToScreen before OnMouseActivity is raised.
        /// </summary>
        public bool mousePt2Screen
        {
            get { return m_bMousePt2Screen; }
            set { m_bMousePt2Screen = value; }
        }

        public const int GWL_WNDPROC = -4;

        const int WM_MOUSEMOVE = 0x0200;

        const int WM_LBUTTONDOWN = 0x0201;
        const int WM_RBUTTONDOWN = 0x0204;
        const int WM_MBUTTONDOWN = 0x0207;

        const int WM_LBUTTONUP = 0x0202;
        const int WM_RBUTTONUP = 0x0205;
        const int WM_MBUTTONUP = 0x0208;

        const int WM_LBUTTONDBLCLK = 0x0203;	//双击
        const int WM_RBUTTONDBLCLK = 0x0206;
        const int WM_MBUTTONDBLCLK = 0x0209;

        const int WM_KEYDOWN = 0x0100;
        const int WM_KEYUP = 0x0101;
        const int WM_SYSKEYDOWN = 0x0104;
        const int WM_SYSKEYUP = 0x0105;

        const int WM_PAINT = 0x000F;
        const int WM_ERASEBKGND = 0x0014;

        const int WM_SETFOCUS = 0x0007;
        const int WM_KILLFOCUS = 0x0008;

        /// <summary>
        /// Groups raw message ids into the categories WndMsgProc dispatches on. MSG_EVENT covers
        /// mouse move and the left and right button messages.
        /// </summary>
        enum MsgType 
        {
            MSG_EVENT = 1,      // 激发
            MSG_KEYDOWN,        // 按键按下
            MSG_PAINT,          // 绘制消息
            MSG_ERASEBKGND,
            MSG_FOCUS_CHANGE    // 焦点变化
        };

        /// <summary>
        /// Installs the hook immediately. The delegate is stored in a field before it is handed to
        /// Windows, and the returned value is the previous procedure, which is later needed for
        /// forwarding and restoring.
        /// </summary>
        public Win32MsgListener(nint hWndView)
        {
            m_hWndView = hWndView;
            m_newWndViewProc = new NewWndProc(WndMsgProc);

            m_oldWndViewProc = IntPtr.Size == 8
                ? SetWindowLongPtr(hWndView, GWL_WNDPROC, m_newWndViewProc)
                : SetWindowLong(hWndView, GWL_WNDPROC, m_newWndViewProc);
        }

        /// <summary>
        /// Restores the original procedure if the owner never called Dispose.
        /// </summary>
        ~Win32MsgListener()
        {
            Dispose();
        }

        /// <summary>
        /// Puts back the procedure saved in the constructor; until this runs the window keeps
        /// calling WndMsgProc. Called by the owner when it is done, else by the finalizer.
        /// </summary>
        public void Dispose()
        {
            if (IntPtr.Size == 8)
                SetWindowLongPtr(m_hWndView, GWL_WNDPROC, m_oldWndViewProc);
            else
                SetWindowLong(m_hWndView, GWL_WNDPROC, m_oldWndViewProc);
            // Prevents the finalizer from restoring a second time after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        nint m_hWndView = System.IntPtr.Zero;

        /// <summary>
        /// Previous window procedure. Every forwarded message and Dispose depend on it.
        /// </summary>
        nint m_oldWndViewProc = System.IntPtr.Zero;

        /// <summary>
        /// Holds a reference to the callback so the garbage collector does not reclaim it while the
        /// window still calls it.
        /// </summary>
        private NewWndProc m_newWndViewProc;

        private bool m_bMousePt2Screen;

        private void onWndPaint()
        {
        }

        /// <summary>
        /// Classifies the message, forwards it, then raises at most one event. Move messages carry
        /// button None and 0 clicks, up and down messages 1 click, and double-click messages 2.
        /// </summary>
        private nint WndMsgProc(nint hWnd, int msg, nint wParam, nint lParam)
        {
            nint result = System.IntPtr.Zero;
            int MsgType = -1;
            MouseButtons button = MouseButtons.None;
            int clicks = 0;
            bool bFocusChange = false;
            // Messages not listed keep MsgType -1 and are only forwarded without raising an event.
            // This includes the middle-button, key-up and system-key messages whose constants are
            // defined above.
            switch(msg)
            {
                case WM_MOUSEMOVE:
                    MsgType = (int)ValdeFen.Win32MsgListener.MsgType.MSG_EVENT;
                    break;

                case WM_LBUTTONDOWN:
                    MsgType = (int)ValdeFen.Win32MsgListener.MsgType.MSG_EVENT;
                    button = MouseButtons.Left;
                    clicks = 1;
                    break;
                case WM_LBUTTONUP:
                    MsgType = (int)ValdeFen.Win32MsgListener.MsgType.MSG_EVENT;
                    button = MouseButtons.Left;
                    clicks = 1;
                    break;
                case WM_LBUTTONDBLCLK:
                    MsgType = (int)ValdeFen.Win32MsgListener.MsgType.MSG_EVENT;
                    button = MouseButtons.Left;
                    clicks = 2;
                    break;

                case WM_RBUTTONDOWN:
                    MsgType = (int)ValdeFen.Win32MsgListener.MsgType.MSG_EVENT;
                    button = MouseButtons.Right;
                    clicks = 1;
                    break;
                case WM_RBUTTONUP:
                    MsgType = (int)ValdeFen.Win32MsgListener.MsgType.MSG_EVENT;
                    button = MouseButtons.Right;
                    clicks = 1;
                    break;
                case WM_RBUTTONDBLCLK:
                    MsgType = (int)ValdeFen.Win32MsgListener.MsgType.MSG_EVENT;
                    button = MouseButtons.Right;
                    clicks = 2;
                    break;

                case WM_KEYDOWN:
                    MsgType = (int)ValdeFen.Win32MsgListener.MsgType.MSG_KEYDOWN;
                    break;

                case WM_PAINT:
                    MsgType = (int)ValdeFen.Win32MsgListener.MsgType.MSG_PAINT;
                    break;

                case WM_ERASEBKGND:
                    MsgType = (int)ValdeFen.Win32MsgListener.MsgType.MSG_ERASEBKGND;
                    break;

                case WM_SETFOCUS:
                    MsgType = (int)ValdeFen.Win32MsgListener.MsgType.MSG_FOCUS_CHANGE;
                    bFocusChange = true;
                    break;

                case WM_KILLFOCUS:
                    MsgType = (int)ValdeFen.Win32MsgListener.MsgType.MSG_FOCUS_CHANGE;
                    bFocusChange = false;
                    break;
            }

            //
            // make sure the default window procedure will not re-paint, for example the deactivation will 
            // shade the edit field. Now we never want that.
            // 
            if(MsgType == (int)ValdeFen.Win32MsgListener.MsgType.MSG_ERASEBKGND)
            {
                // A nonzero result tells Windows the background is already erased, and the
                // original procedure never receives this message.
                result = new System.IntPtr(1);
            }
            else
            {
                // The original procedure runs before any event is raised, and its result is
                // returned unchanged.
                result = CallWindowProc(m_oldWndViewProc, hWnd, msg,wParam,lParam);
            }

            if(MsgType == (int)ValdeFen.Win32MsgListener.MsgType.MSG_EVENT && OnMouseActivity != null)
            {
                // In Win32, lParam packs client-relative x in its low word and y in its high word;
                // for example, 0x00640032 gives x 50 and y 100.
                Point p = new Point();
                p.X = RevitHook.LOWORD((int)lParam);
                p.Y = RevitHook.HIWORD((int)lParam);
              
                if(m_bMousePt2Screen)
                {
                    ClientToScreen(m_hWndView, ref p);
                }

                // The wheel delta is always 0 because no wheel message is handled.
                MouseEventArgs e = new MouseEventArgs(button, clicks, p.X, p.Y, 0);
                OnMouseActivity(this, e);
            }
            else if(MsgType == (int)ValdeFen.Win32MsgListener.MsgType.MSG_KEYDOWN && OnKeyDownEvent != null)
            {
                // wParam holds the virtual-key code, cast straight to Keys. No Shift, Control or
                // Alt bits are added, so handlers see the bare key.
                Keys k = (Keys)((int)wParam);
                KeyEventArgs e = new KeyEventArgs(k);
                OnKeyDownEvent(this, e);
            }
            else if (MsgType == (int)ValdeFen.Win32MsgListener.MsgType.MSG_PAINT && OnPaintEvent != null)
            {
                Rect CtrlRect;

                // GetWindowRect returns screen coordinates, and only its size is used. A window
                // spanning left 100 to right 400 gives a paint rectangle of width 300 at origin
                // 0,0.
                RevitHook.GetWindowRect(hWnd, out CtrlRect);
                
                PaintEventArgs pe = new PaintEventArgs(Graphics.FromHwnd(hWnd), 
                                                       new Rectangle(0,0, CtrlRect.right - CtrlRect.left, 
                                                                          CtrlRect.bottom - CtrlRect.top)  
                                                       );

                // Called after the original procedure has painted, so anything drawn here appears
                // on top of it.
                OnPaintEvent(this, pe);
            }
            else if (MsgType == (int)ValdeFen.Win32MsgListener.MsgType.MSG_FOCUS_CHANGE && onFocusChanged != null)
            {
                // Passes true when focus arrives and false when it leaves.
                onFocusChanged(this, bFocusChange);
            }

            return result;
        }
    }
}
