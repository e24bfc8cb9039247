using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ValdeFen;


namespace revithook
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Automatic)]
    #region Revit window helper
    /// <summary>
    /// Helper functions for the Revit main window and its view windows
    /// </summary>
    public class RevitHook 
    {
        #region WINDOWS API CONSTANTS
        const int LBTN_DOWN = 513;
        const int CHILD_ACTIVE = 34;
 
        const uint MOUSEEVENTF_LEFTDOWN = 0x0002; // left mouse button down
        const uint MOUSEEVENTF_LEFTUP = 0x0004; // left mouse button up
        #endregion

        #region Windows API functions
        
        /// <summary>
        /// Import User32.dll Function:SetWindowsHookEx()
        /// </summary>
        /// <param name="idHook"></param>
        /// <param name="lpfn"></param>
        /// <param name="hInstance"></param>
        /// <param name="threadId"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll ", EntryPoint = "SetWindowsHookEx",
            CharSet = System.Runtime.InteropServices.CharSet.Auto,
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);

        
        /// <summary>
        /// Import User32.dll Function:UnhookWindowsHookEx()
        /// </summary>
        /// <param name="idHook"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll ", EntryPoint = "UnhookWindowsHookEx",
            CharSet = System.Runtime.InteropServices.CharSet.Auto,
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern bool UnhookWindowsHookEx(int idHook);


        /// <summary>
        /// Import User32.dll Function:CallNextHookEx()
        /// </summary>
        /// <param name="idHook"></param>
        /// <param name="nCode"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll ", EntryPoint = "CallNextHookEx",
            CharSet = System.Runtime.InteropServices.CharSet.Auto,
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int CallNextHookEx(int idHook, int nCode, Int32 wParam, IntPtr lParam);


        /// <summary>
        /// Import Kernel32.dll Function:GetModuleHandle()
        /// </summary>
        /// <param name="lpModuleName"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetModuleHandle",
        CharSet = System.Runtime.InteropServices.CharSet.Auto,
        CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern IntPtr GetModuleHandle(String lpModuleName);


        /// <summary>
        /// Import User32.dll Function:ToAscii()
        /// </summary>
        /// <param name="uVirtKey"></param>
        /// <param name="uScanCode"></param>
        /// <param name="lpbKeyState"></param>
        /// <param name="lpwTransKey"></param>
        /// <param name="fuState"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32 ", EntryPoint = "ToAscii")]
        public static extern int ToAscii(int uVirtKey, int uScanCode, byte[] lpbKeyState, byte[] lpwTransKey, int fuState);


        /// <summary>
        /// Import User32.dll Function:GetKeyboardState()
        /// </summary>
        /// <param name="pbKeyState"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32 ", EntryPoint = "GetKeyboardState")]
        public static extern int GetKeyboardState(byte[] pbKeyState);


        /// <summary>
        /// Import user32.dll Function:FindWindowEx("ChildWindowHandle,SpecialString")
        /// </summary>
        /// <param name="hwndParent"></param>
        /// <param name="hwndChildAfter"></param>
        /// <param name="lpszClass"></param>
        /// <param name="lpszWindow"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint = "FindWindowEx")]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);


        /// <summary>
        /// Import kernel32.dll Function:GetLastError()
        /// </summary>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImportAttribute("kernel32.dll", EntryPoint = "GetLastError")]
        public static extern uint GetLastError();


        /// <summary>
        /// Import User32.dll Function:EnumChildWindows()
        /// </summary>
        /// <param name="hWndParent"></param>
        /// <param name="lpfn"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint = "EnumChildWindows")]
        public static extern int EnumChildWindows(IntPtr hWndParent, EnumWndProc lpfn, IntPtr lParam);


        /// <summary>
        /// Import User32.dll Function:SetFocus()
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint = "SetFocus")]
        public static extern IntPtr SetFocus(IntPtr hWnd);


        /// <summary>
        /// Import User32.dll Function:GetClientRect()
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="lpRect"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint = "GetClientRect")]
        public static extern int GetClientRect(IntPtr hWnd, out Rect lpRect);


        /// <summary>
        /// Import User32.dll Function:GetWindowRect()
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="lpRect"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint = "GetWindowRect")]
        public static extern int GetWindowRect(IntPtr hWnd, out Rect lpRect);
        

        /// <summary>
        /// Import User32.dll Function:GetParent()
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetParent",
            SetLastError = true)]
        public static extern IntPtr GetParent(IntPtr hWnd);


        /// <summary>
        /// Import User32.dll Function:SendMessage()
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="wMsg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
        

        /// <summary>
        /// Import User32.dll Function:GetWindowText()
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="text"></param>
        /// <param name="MaxLen"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "GetWindowText")]
        private static extern int GetWindowText(IntPtr handle, StringBuilder text, int MaxLen);


        /// <summary>
        /// Import User32.dll Function:WindowFromPoint()
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "WindowFromPoint")]
        public static extern IntPtr WindowFromPoint(Autodesk.Revit.DB.Point point);


        /// <summary>
        /// Import User32.dll Function:mouse_event()
        /// </summary>
        /// <param name="dwFlags"></param>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        /// <param name="dwData"></param>
        /// <param name="dwExtraInfo"></param>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "mouse_event")]
        private static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint dwData,
            int dwExtraInfo);
        

        /// <summary>
        /// Import User32.dll Function:GetForegroundWindow()
        /// </summary>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        public static extern IntPtr GetForegroundWindow();


        /// <summary>
        /// Import User32.dll Function:GetActiveWindow()
        /// </summary>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
        public static extern IntPtr GetActiveWindow();


        /// <summary>
        /// Import User32.dll Function:GetTopWindow()
        /// </summary>
        /// <param name="hwnd"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetTopWindow")]
        public static extern IntPtr GetTopWindow(IntPtr hwnd);
        #endregion

        #region Private members

        /// <summary>
        /// Holds the result of a view search between the enumeration callback and GetWorkView.
        /// Because it is static, concurrent searches would share it.
        /// </summary>
        private static IntPtr m_hWnd; 
        #endregion

        #region Delegate function
        /// <summary>
        /// Define the delegate function
        /// </summary>
        /// <param name="nCode"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        public delegate int HookProc(int nCode, Int32 wParam, IntPtr lParam);


        /// <summary>
        /// Define the delegate function
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        public delegate bool EnumWndProc(IntPtr hwnd, IntPtr lParam);
        #endregion

        #region Public functions
        /// <summary>
        /// Return low word of a dword integer.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Int16 LOWORD(int value)
        {
            // The cast keeps the sign, so a low word of 0xFFFF comes back as -1.
            return (Int16)(value & 0xFFFF);
        }


        /// <summary>
        /// Return high word of a dword integer.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Int16 HIWORD(int value)
        {
            // The shift is arithmetic, so the top bit of value is kept in the result; 0x80000000
            // gives -32768.
            return (Int16)(value >> 16);
        }

 
        /// <summary>
        /// Return low byte of a word.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte LOWBYTE(ushort value)
        {
            return (byte)(value & 0xFF);
        }


        /// <summary>
        /// Return high byte of a word.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte HIGHBYTE(ushort value)
        {
            return (byte)(value >> 8);
        }


        /// <summary>
        /// Make a LPARAM by two integer.
        /// </summary>
        /// <param name="LoWord"></param>
        /// <param name="HiWord"></param>
        /// <returns></returns>
        private static int MakeLParam(int LoWord, int HiWord)
        {
            // LoWord is masked to 16 bits so a negative value cannot spread into the high word;
            // HiWord is not masked, so it must already fit in 16 bits.
            return ((HiWord << 16) | (LoWord & 0xFFFF));
        }


        /// <summary>
        /// Get the handle of Revit main window.
        /// </summary>
        public static IntPtr GetMainWndHandle()
        {
            // MainWindowHandle is Zero when the process has no main window, and callers treat Zero
            // as "not found".
            return Process.GetCurrentProcess().MainWindowHandle;
        }

        
        /// <summary>
        /// Judge whether the window is current active.
        /// </summary>
        /// <param name="proc">Process handle.</param>
        /// <returns></returns>
        public static bool IsWindowActive(Process proc)
        {
            // Process caches MainWindowHandle; without Refresh the comparison could use a stale
            // handle read earlier.
            proc.Refresh();     // Notes:This refresh statement is necessary.
            return proc.MainWindowHandle.Equals(RevitHook.GetForegroundWindow());
        }	


        /// <summary>
        /// Get the handle of MDIClient window.
        /// </summary>
        /// <returns></returns>
        public static IntPtr GetMdiWndHwnd()
        {
            IntPtr hWnd = System.IntPtr.Zero;
            IntPtr ptrWnd = GetMainWndHandle();
            if (ptrWnd == System.IntPtr.Zero) // If can not found window break.
                return hWnd;

            // The MDIClient window is looked up only as a direct child of the main window; Zero
            // comes back when there is none.
            hWnd = FindWindowEx(ptrWnd, System.IntPtr.Zero, "MDIClient", string.Empty);
            return hWnd;
        }


        /// <summary>
        /// Call back function to enum window which handle is the input.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="pointer"></param>
        /// <returns></returns>
        private static bool EnumWindow(IntPtr handle, IntPtr pointer)
        {
            // EnumChildWindows walks every descendant, not only direct children, so the parent
            // test keeps only the document frames that sit directly under the MDIClient window
            // passed in as the second argument.
            if (RevitHook.GetParent(handle) == pointer)
            {
                IntPtr viewhand = FindWindowEx(handle, IntPtr.Zero, "AfxFrameOrView110u", string.Empty);
                if (viewhand != System.IntPtr.Zero)
                {
                    SetFocus(viewhand);

                    Rect clientrect;
                    RevitHook.GetClientRect(viewhand, out clientrect);

                    Rect windowrect;
                    RevitHook.GetWindowRect(viewhand, out windowrect);

                    // Client coordinates start at (0, 0), so the midpoint reduces to half the
                    // width and height; a client area of 800 by 600 gives X = 400, Y = 300. The
                    // window rectangle read above is in screen coordinates and plays no part in
                    // this point.
                    int X = (int)((clientrect.left + clientrect.right) * 0.5);
                    int Y = (int)((clientrect.top + clientrect.bottom) * 0.5);
                    // The click goes to the view as a message rather than through the real mouse,
                    // so the cursor does not move; lParam packs X in the low word and Y in the
                    // high word, so a centre of (400, 300) becomes 0x012C0190.
                    RevitHook.SendMessage(viewhand, LBTN_DOWN, 0, MakeLParam(X, Y));
                    RevitHook.SendMessage(viewhand, CHILD_ACTIVE, 0, 0);
                    // Returning false stops the enumeration, so only the first matching frame in
                    // enumeration order receives focus and the click.
                    return false;
                }
            }
            // Returning true lets the enumeration move on to the next child window.
            return true;
        }


        /// <summary>
        /// Call back function to search for the given view window, and extract the handle of WorkView window from MDIClient handle.
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="ptrKey"></param>
        /// <returns></returns>
        private static bool EnumWindowForFind(IntPtr hwnd, IntPtr ptrKey)
        {
            if (hwnd != System.IntPtr.Zero)
            {
                // The key arrives as a native ANSI pointer because the callback only receives an
                // IntPtr; it is converted back for every window visited.
                string strKey = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptrKey);
                StringBuilder text = new StringBuilder(512);
                // Titles longer than the buffer are cut to fit, so a key that falls past that
                // point is not found.
                RevitHook.GetWindowText(hwnd, text, text.Capacity);
                string strText = text.ToString();   // The window title.
                // IndexOf is a culture-sensitive, case-sensitive substring test, so a key such as
                // "Level 1" also matches a title like "Floor Plan: Level 1". An empty key matches
                // the first child whose text is read, because an empty string is found at index 0
                // of any string.
                if (strText.IndexOf(strKey) != -1)
                {
                    // The callback has no return channel to the caller, so the match is passed
                    // back through this static field.
                    RevitHook.m_hWnd = hwnd;
                    // The first matching window wins; returning false ends EnumChildWindows so
                    // later windows cannot overwrite the stored handle.
                    return false;
                }
                return true;
            }
            return true;
        }


        /// <summary>
        /// Get the WorkViewWindow handle of Revit.
        /// </summary>
        /// <param name="strTitleKeyWorld"></param>
        public static IntPtr GetWorkView(string strTitleKeyWorld)
        {
            // The field is reset first so that a handle from an earlier search is never returned
            // when nothing matches this time.
            m_hWnd = System.IntPtr.Zero;    //  Initial handle value equal zero.

            IntPtr hwnd = RevitHook.GetMdiWndHwnd();
            if (hwnd == System.IntPtr.Zero)
            {
                return m_hWnd;
            }

            // Enum the view window.
            IntPtr ptrKey = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(strTitleKeyWorld);
            // The delegate made from EnumWindowForFind must stay alive only for the length of this
            // call, since EnumChildWindows does not return until the enumeration ends.
            RevitHook.EnumChildWindows(hwnd, EnumWindowForFind, ptrKey);
            // The key buffer is freed only after EnumChildWindows has returned, because the
            // callback reads it during the enumeration.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrKey);
            
            // The window class name is "AfxFrameOrView110u".
            m_hWnd = RevitHook.FindWindowEx(m_hWnd, System.IntPtr.Zero, "AfxFrameOrView110u", string.Empty);
            return m_hWnd;
        } 


        /// <summary>
        /// Set focus to Revit main window or MDIClient window.
        /// </summary>
        public static void SetFocusToView()
        {
            IntPtr pWnd = RevitHook.GetMdiWndHwnd();
            if (pWnd == System.IntPtr.Zero)
            {
                // Nothing is focused when no MDIClient window is found.
                return;
            }

            // Enum the window in the MDIClient window.
            RevitHook.EnumChildWindows(pWnd, EnumWindow, pWnd);
        }
        #endregion
    }
    #endregion
}
