/*
 * Shows a small borderless, top-most prompt that follows the cursor over a parent window and
 * collects typed input while the parent keeps focus. A global mouse hook moves and hides the form
 * and turns a right click into a cancel. A global keyboard hook edits the text box and turns Enter
 * or Escape into an answer. A focus listener on the parent gates both hooks. The hook handlers set
 * a flag and an AutoResetEvent that WaitInput blocks on, and the caller then reads the outcome
 * through IsCanceled, GetInputValue or GetInputValueAsDouble.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;

using revithook;

using Autodesk.Revit.UI;
using Autodesk.Revit;

using System.Diagnostics;
using System.Drawing;
using Autodesk.Revit.UI.Events;

namespace ValdeFen
{
    public partial class TgFloatPromptDlg : Form
    {
        /// <summary>
        /// Signature of the callback run after each no-button mouse move, but only while the dialog
        /// is visible.
        /// </summary>
        public delegate void DoWhenMouseMove();

        /// <summary>
        /// Standard Win32 identifiers: OCR_WAIT names the system busy-cursor slot that WaitInput
        /// replaces, and SPI_SETCURSORS with SPIF_SENDWININICHANGE reloads the system cursors and
        /// broadcasts the change.
        /// </summary>
        uint OCR_WAIT = 32514;
        uint OCR_IBEAM = 32513;
        uint SPI_SETCURSORS = 0x0057;
        uint SPIF_SENDWININICHANGE = 0x2;

        [System.Runtime.InteropServices.DllImport("User32.DLL")]
        static extern bool SetSystemCursor(IntPtr hcur, uint id);

        [System.Runtime.InteropServices.DllImport("User32.DLL")]
        static extern bool SystemParametersInfo(uint uiAction,uint uiParam,IntPtr  pvParam,uint  fWinIni); 

        /// <summary>
        /// Global mouse and keyboard hooks plus a listener on the parent window; all three feed the
        /// handlers below and are released in FormClosing.
        /// </summary>
        MouseHook m_Mousehook;
        KeyBordHook m_Keybordhook;
        Win32MsgListener m_MsgListener;

        IntPtr m_hWnd;
        Process curProcess;

        /// <summary>
        /// Gap in pixels between the cursor and the dialog's top-left corner.
        /// </summary>
        Size m_DlgLocationOffSet;

        /// <summary>
        /// Outcome of the wait: true only after Enter, false after Escape or a right click; read
        /// through IsCanceled.
        /// </summary>
        bool m_bIsContinue = false;
        /// <summary>
        /// Auto-reset, so each Set releases one WaitInput; a Set that happens with no waiter stays
        /// pending and makes the next WaitInput return at once.
        /// </summary>
        System.Threading.AutoResetEvent m_WaitEvent;

        /// <summary>
        /// Last hook position with no button held, recorded even when the cursor is outside the
        /// parent and the dialog is hidden.
        /// </summary>
        System.Drawing.Point m_MouseLocation;
        public System.Drawing.Point MousePoint { get { return m_MouseLocation; } }

        /// <summary>
        /// Optional callback; null is allowed and simply skipped.
        /// </summary>
        public DoWhenMouseMove MouseMoveArgs;

        public TgFloatPromptDlg(IntPtr hWnd)
        {
            this.Hide();
            InitializeComponent();

            m_hWnd = hWnd;
            curProcess = Process.GetCurrentProcess();

            m_WaitEvent = new AutoResetEvent(false);
            m_DlgLocationOffSet = new Size(7, 7);
            m_bIsContinue = false;
            //初始化鼠标钩
            m_Mousehook = new MouseHook();
            m_Mousehook.OnMouseActivity += new MouseEventHandler(HookMsgMouseMove);

            //初始化键盘钩
            m_Keybordhook = new KeyBordHook();
            m_Keybordhook.AllowCtrl.AddVK(Key.VK_ESCAPE, Key.middledown);
            m_Keybordhook.OnKeyPressEvent += new KeyPressEventHandler(HookMsgKeyPress);

            //初始化主界面消息监听 
            m_MsgListener = new Win32MsgListener(hWnd);
            m_MsgListener.onFocusChanged += new Win32MsgListener.FocusChangeEvent(ListenFocusMsg);

            ResetDlgSize();
            VisibleChanged += (s, e) => { if (Visible) ResetDlgSize(); };
            // Shown modeless with the wrapped parent handle as owner, so the constructor returns
            // at once and blocking for an answer is left to WaitInput.
            Show(new TgRevitWindowHandle(m_hWnd));
        }

        bool m_bParentHasFocus = true;
        /// <summary>
        /// The hook position is compared with GetWindowRect of the parent, so it is treated as
        /// screen coordinates.
        /// </summary>
        private void HookMsgMouseMove(object sender, MouseEventArgs e)
        {
            // While the parent lacks focus (set by ListenFocusMsg), every mouse event is ignored,
            // including a right click.
            if (!m_bParentHasFocus)
            {
                return;
            }
            if (e.Button == MouseButtons.None)
            {
                Rect rtParent;
                RevitHook.GetWindowRect(m_hWnd, out rtParent);
                // The strict comparisons hide the dialog on the rectangle's border too, not only
                // outside it.
                if (e.X <= rtParent.left || e.X >= rtParent.right || e.Y <= rtParent.top || e.Y >= rtParent.bottom)
                {
                    Visible = false;
                }
                else
                {
                    // Shifts the dialog left so its right edge meets the parent's right edge.
                    // Example: right=1000, X=950, Width=102, offset 7 gives 50 < 109, so dis=59
                    // and Left=950+7-59=898, and 898+102=1000.
                    if (rtParent.right - e.X < Width + m_DlgLocationOffSet.Width)
                    {
                        Visible = true;
                        int dis = Width + m_DlgLocationOffSet.Width - (rtParent.right - e.X);
                        Location = new System.Drawing.Point(e.X +  m_DlgLocationOffSet.Width - dis, e.Y + m_DlgLocationOffSet.Height);
                    }
                    else
                    {
                        Visible = true;
                        Location = new System.Drawing.Point(e.X + m_DlgLocationOffSet.Width, e.Y + m_DlgLocationOffSet.Height);
                    }
                }
                m_MouseLocation = e.Location;
                if (Visible)
                {
                    if (MouseMoveArgs != null)
                        MouseMoveArgs();
                }
            }
            else
            {
                // A right-button event cancels the wait; left and middle buttons do nothing here.
                if(e.Button == MouseButtons.Right)
                {
                    m_bIsContinue = false;
                    m_WaitEvent.Set();
                }
            }
        }

        /// <summary>
        /// Keys act only while the dialog is visible. Backspace, Escape and printable characters
        /// are applied to the box by hand only when it lacks focus; Enter confirms whether or not
        /// the box has focus.
        /// </summary>
        private void HookMsgKeyPress(object sender, KeyPressEventArgs e)
        {

            try
            {
                if (!Visible)
                    return;
                if (!m_EditInput.Focused && e.KeyChar == (char)Convert.ToInt32(Keys.Back))
                {
                    // On an empty box this Remove gets index -1 and throws; the catch absorbs the
                    // exception and e.Handled stays unset.
                    m_EditInput.Text = m_EditInput.Text.Remove(m_EditInput.Text.Length - 1, 1);
                }
                else if (e.KeyChar == '\r')//回车
                {

                    m_bIsContinue = true;
                    m_WaitEvent.Set();
                }
                else if (!m_EditInput.Focused && e.KeyChar == (char)Convert.ToInt32(Keys.Escape))
                {
                    m_bIsContinue = false;
                    m_WaitEvent.Set();
                }
                else if (!m_EditInput.Focused && e.KeyChar >= '!' && e.KeyChar <= '~')
                {
                    // The range '!' to '~' is printable ASCII without the space, so spaces and
                    // non-ASCII characters are not appended.
                    m_EditInput.Text += e.KeyChar;
                }
                // Marks every key that reached this point as consumed by the hook.
                e.Handled = true;
            }
            catch(Exception Ex)
            {
                
            }
        }

        /// <summary>
        /// Parent focus drives three things together: the dialog's visibility, whether the keyboard
        /// hook lets all keys through (only while the parent is unfocused), and whether mouse
        /// events are processed.
        /// </summary>
        private void ListenFocusMsg(Object sender, bool bHadFocus)
        {
            this.Visible = bHadFocus;
            m_Keybordhook.AllowCtrl.AlwaysAllow = !bHadFocus;
            m_bParentHasFocus = bHadFocus;
        }

        /// <summary>
        /// Blocks the calling thread until Enter, Escape or a right click. During the wait the busy
        /// cursor is replaced by a copy of the hand cursor, and reloading the system cursors
        /// afterwards restores the default set.
        /// </summary>
        public void WaitInput()
        {
            SetSystemCursor(System.Windows.Forms.Cursors.Hand.CopyHandle(), OCR_WAIT);
            m_WaitEvent.WaitOne();
            SystemParametersInfo(SPI_SETCURSORS, 0, IntPtr.Zero, SPIF_SENDWININICHANGE); 
        }

        /// <summary>
        /// Also true if no answer has been given since construction, because the flag starts false.
        /// </summary>
        public bool IsCanceled()
        {
            return !m_bIsContinue;
        }

        public string GetInputValue()
        {
            return m_EditInput.Text;
        }

        /// <summary>
        /// Parses with the current culture, and any failure, including empty text, yields 0. For
        /// example, "abc" gives 0, and "12.5" gives 12.5 where '.' is the decimal separator.
        /// </summary>
        public double GetInputValueAsDouble()
        {
            double dbRet = 0;
            try
            {
                dbRet = Double.Parse(m_EditInput.Text);
            }
            catch(Exception Ex)
            {
                dbRet = 0;
            }
            return dbRet;

        }

        /// <summary>
        /// Sets both texts and both visibilities in one call, then re-lays out once.
        /// </summary>
        public void SetFloatState(string strPrompt , bool bShowPrompt , string strInputValue ,  bool bShowInput)
        {
            m_StcPrompt.Text = strPrompt;
            m_EditInput.Text = strInputValue;
            if (bShowInput)
            {
                m_EditInput.Show();
            }
            else
            {
                m_EditInput.Hide();
            }
            if (bShowPrompt)
            {
                m_StcPrompt.Show();
            }
            else
            {
                m_StcPrompt.Hide();
            }
            ResetDlgSize();
        }

        public void SetFloatPromptState(string strPrompt, bool bShowPrompt)
        {
            m_StcPrompt.Text = strPrompt;
            if (bShowPrompt)
            {
                m_StcPrompt.Show();
            }
            else
            {
                m_StcPrompt.Hide();
            }
            ResetDlgSize();
        }

        public void SetFloatInputState(string strInputValue, bool bShowInput)
        {
            m_EditInput.Text = strInputValue;
            if (bShowInput)
            {
                m_EditInput.Show();
            }
            else
            {
                m_EditInput.Hide();
            }
            ResetDlgSize();
        }

        /// <summary>
        /// Only the text changes here; the edit box keeps its width, so the layout from
        /// ResetDlgSize still fits.
        /// </summary>
        public void SetInputValue(String strValue)
        {
            m_EditInput.Text = strValue;
        }

        public void SetPrompt(string strPrompt)
        {
            m_StcPrompt.Text = strPrompt;
            ResetDlgSize();
        }

        public void ShowInputEdit(bool bShow)
        {
            if (bShow)
            {
                m_EditInput.Show();
            }
            else
            {
                m_EditInput.Hide();
            }
            ResetDlgSize();
        }

        public void ShowPrompt(bool bShow)
        {
            if (bShow)
            {
                m_StcPrompt.Show();
            }
            else
            {
                m_StcPrompt.Hide();
            }
            ResetDlgSize();
        }

        /// <summary>
        /// With false, the Dispose override skips components and passes false to the Form base.
        /// </summary>
        private void TgFloatPromptDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
            Dispose(false);
        }

        /// <summary>
        /// Handlers are detached before the hooks and the listener stop, so no callback reaches the
        /// closing form. Removing with a new delegate works because delegates compare equal by
        /// target and method.
        /// </summary>
        private void TgFloatPromptDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_Mousehook.OnMouseActivity -= new MouseEventHandler(HookMsgMouseMove);
            m_Keybordhook.OnKeyPressEvent -= new KeyPressEventHandler(HookMsgKeyPress);
            m_MsgListener.onFocusChanged -= new Win32MsgListener.FocusChangeEvent(ListenFocusMsg);
            m_MsgListener.Dispose();
            m_Mousehook.Stop();
            m_Keybordhook.Stop();
        }

        private void TgFloatPromptDlg_LocationChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Lays the visible controls out left to right with 2-pixel margins and sets the client
        /// width to fit, with the height fixed at 16. Example: a prompt measuring 29 and an edit 48
        /// wide put the label at 2 (end 31) and the edit at 33 (end 81, plus 2), giving 83x16.
        /// </summary>
        private void ResetDlgSize()
        {
            int iEnd = 2;//左右为2 
            int iStcWidth = 0;
            int iEditWidth = 0;
            // Visible reads false while the form itself is hidden, so a call made then sizes the
            // form as if both controls were hidden; the layout runs again when the form is shown.
            if (m_StcPrompt.Visible)
            {
                // The width comes from MeasureString with the form's Font, truncated to an int.
                iStcWidth = (int)m_StcPrompt.CreateGraphics().MeasureString(m_StcPrompt.Text, Font).Width;
                m_StcPrompt.Location = new System.Drawing.Point(iEnd, 2);
                m_StcPrompt.Size = new Size(iStcWidth, 12);
                iEnd += iStcWidth;
            }
            if (m_EditInput.Visible)
            {
                iEnd += 2;
                // The edit keeps its current width; only its position and its height of 12 are
                // reset.
                iEditWidth = m_EditInput.Width;
                m_EditInput.Location = new Point(iEnd, 1);
                m_EditInput.Size = new Size(iEditWidth, 12);
                iEnd += iEditWidth + 2;
            }

            ClientSize = new Size(iEnd, 16);
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on Dispose(true); the FormClosed handler passes false.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
