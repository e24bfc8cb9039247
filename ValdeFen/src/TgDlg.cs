/*
 * Wraps a borderless, non-top-level form inside a TgSkinDlg window built from it. Once that skin
 * window exists and is not disposed, most window properties and the show, hide and close calls go
 * to it; otherwise they fall back to the form itself. Static state is shared by every instance: a
 * list of open dialogs that the Esc key closes from the end, and a name-to-position dictionary
 * loaded once from an INI file. Closing a dialog stores the skin window's position under the
 * form's Name. Each later Show or ShowDialog of a form with that Name moves the skin window back
 * there through the static x, y and IsSave fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;


using System.Linq;


namespace ValdeFen
{
    /// <summary>
    /// The constructor creates the skin window only after InitializeComponent has run, so property
    /// writes made during designer setup reach the base form.
    /// </summary>
    public class TgDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds dialogs in construction order. The constructor appends each one and FormClosing
        /// removes it, so the last entry is the most recently constructed dialog still open, which
        /// is the one HookMsgKeyPress targets.
        /// </summary>
        private static List<TgDlg> listForEscDlg = new List<TgDlg>();
        /// <summary>
        /// 判断是否是第一次读写文件
        /// </summary>
        private static bool IsFirstRead = true;
        /// <summary>
        /// 判断是否保存位置
        /// </summary>
        private static bool IsSave = false;
        /// <summary>
        /// The Location setter applies this position while IsSave is true. ModifyWinPos overwrites
        /// x and y from the dictionary; until then they keep 200 and 100.
        /// </summary>
        private static double x = 200;
        private static double y = 100;
        /// <summary>
        /// Saved positions keyed by form Name, shared by all instances. It is filled from the INI
        /// file on the first construction and upserted by AddList on every close.
        /// </summary>
        public static Dictionary<string, System.Drawing.Point> list = new Dictionary<string, Point>();
        #region Member variables
        /// <summary>
        /// 用于存储控件skindlg的指针
        /// </summary>
        private IntPtr OwnerHandle;
        /// <summary>
        /// The window that actually shows this dialog. While InitSkin is true and it is not
        /// disposed, the redirected properties read and write it instead of the base form.
        /// </summary>
        private TgSkinDlg skindlg;
        /// <summary>
        /// 标志：是否重新调整窗口大小
        /// </summary>
        private bool ResetSkinSize;
        /// <summary>
        /// visual studio生成InitializeComponent之前为false，之后为true
        /// </summary>
        private bool InitSkin;
        /// <summary>
        /// 标志：是否可以修改窗体的大小
        /// </summary>
        private bool sizeChangeEnable;
        /// <summary>
        /// Backing flag for bSetHide while the skin window is inactive. Close reads this field
        /// directly and hides instead of closing when it is true.
        /// </summary>
        private bool bSetHideNotClose;
        private System.ComponentModel.IContainer components;
        #endregion
        #region Win32 INI File Functions
        /// <summary>
        /// Win32 INI reader: copies the value of key in section into retVal, up to size characters,
        /// or copies def when the key is absent.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(
            string section,
            string key,
            string def,
            StringBuilder retVal,
            int size,
            string filePath);
        #endregion 
        #region Public Properties
        /// <summary>
        /// Gets or sets the size of the Dialog.
        /// </summary>
        /// <value>The size of the Dialog.</value>
        public new System.Drawing.Size Size
        {
            // Reports the skin window's outer size, unlike ClientSize, which reports the base
            // form's size.
            get
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    return skindlg.Size;
                }
                return base.Size;
            }
            set
            {
                // When SkinReSize is true, size writes go to the base form instead of the skin
                // window. ClientSize and DesktopBounds use the same gate.
                if (InitSkin && !ResetSkinSize && skindlg != null && !skindlg.IsDisposed)
                {
                    skindlg.Size = value;
                }
                else
                {
                    base.Size = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the bounds of the ClientSize.
        /// </summary>
        /// <value>The bounds of the ClientSize.</value>
        /// <returns>
        /// The System.Drawing.Size size of the client area.
        /// </returns>
        public new System.Drawing.Size ClientSize
        {
            get
            {
                // Returns the base form's size, so Width and Height read the inner form while the
                // setter below sizes the skin window.
                return base.Size;
            }
            set
            {
                if (InitSkin && !ResetSkinSize && skindlg != null && !skindlg.IsDisposed)
                {
                    // The skin window is made 6 wider and 19 taller than the requested client
                    // size, so 100x100 becomes 106x119.
                    skindlg.Size = new System.Drawing.Size(value.Width + 6, value.Height + 19);
                }
                else
                {
                    base.Size = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the location of the Dialog.
        /// </summary>
        /// <value>The location.</value>
        public new System.Drawing.Point Location
        {
            get
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    return skindlg.Location;
                }
                else
                {
                    return base.Location;
                }
            }
            set
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    // Whatever value is passed, the base form is pinned at (3,16) and only the
                    // skin window moves.
                    base.Location = new System.Drawing.Point(3, 16);
                    // IsSave is static. Once any dialog has closed or found a saved position,
                    // every dialog's Location setter uses the shared x and y and ignores value,
                    // until ModifyWinPos or the constructor clears the flag.
                    if (IsSave)
                    {
                        skindlg.Location = new System.Drawing.Point((int)x, (int)y);
                    }
                    else
                    {
                        skindlg.Location = value;
                    }
                }
                else
                {
                    base.Location = value;
                }
            }
        }

        /// <summary>
        /// Routes to the skin window's ResizeEnable when it is active. Otherwise the value is
        /// stored in sizeChangeEnable, which the constructor sets to false.
        /// </summary>
        public bool ResizeEnable
        {
            get
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    return skindlg.ResizeEnable;
                }
                else
                {
                    return sizeChangeEnable;
                }

            }

            set
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    skindlg.ResizeEnable = value;
                }
                else
                {
                    sizeChangeEnable = value;
                }
            }
        }
        public new System.Drawing.Rectangle DesktopBounds
        {
            get
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    return skindlg.DesktopBounds;
                }
                else
                {
                    return base.DesktopBounds;
                }
            }
            set
            {
                if (InitSkin && !ResetSkinSize && skindlg != null && !skindlg.IsDisposed)
                {
                    skindlg.DesktopBounds = value;
                }
                else
                {
                    base.DesktopBounds = value;
                }
            }
        }

        public new double Opacity
        {
            get
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    return skindlg.Opacity;
                }
                else
                {
                    return base.Opacity;
                }

            }
            set
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    skindlg.Opacity = value;
                }
                else
                {
                    base.Opacity = value;
                }
            }
        }

        /// <summary>
        /// Like the other members declared new, this redirect applies only when the caller's
        /// reference is typed TgDlg. Through a plain Form reference, the base property is used.
        /// </summary>
        public new System.Windows.Forms.Control Parent
        {
            get
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    return skindlg.Parent;
                }
                else
                {
                    return base.Parent;
                }
            }
            set
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    skindlg.Parent = value;
                }
                else
                {
                    base.Parent = value;
                }
            }
        }

        public new System.Windows.Forms.Form Owner
        {
            get
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    return skindlg.Owner;
                }
                else
                {
                    return base.Owner;
                }
            }
            set
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    skindlg.Owner = value;
                }
                else
                {
                    base.Owner = value;
                }
            }
        }

        public new bool Visible
        {
            get
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    return skindlg.Visible;
                }
                else
                {
                    return base.Visible;
                }
            }
            set
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    skindlg.Visible = value;
                }
                else

                    base.Visible = value;
            }
        }

        public new int Left
        {
            get
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    return skindlg.Left;
                }
                else
                {
                    return base.Left;
                }
            }
            set
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    skindlg.Left = value;
                }
                else
                    base.Left = value;
            }
        }

        public new int Top
        {
            get
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    return skindlg.Top;
                }
                else
                {
                    return base.Top;
                }

            }
            set
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    skindlg.Top = value;
                }
                else
                    base.Top = value;
            }
        }

        /// <summary>
        /// This is an override rather than a new member, so code holding a plain Form reference
        /// also reaches the skin window's limit.
        /// </summary>
        public override System.Drawing.Size MaximumSize
        {
            get
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    return skindlg.MaximumSize;
                }
                else
                {
                    return base.MaximumSize;
                }
            }
            set
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    skindlg.MaximumSize = value;
                }
                else
                    base.MaximumSize = value;
            }
        }

        public override System.Drawing.Size MinimumSize
        {
            get
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    return skindlg.MinimumSize;
                }
                else
                {
                    return base.MinimumSize;
                }
            }
            set
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    skindlg.MinimumSize = value;
                }
                else
                    base.MinimumSize = value;
            }
        }

        public new System.Drawing.Point DesktopLocation
        {
            get
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    return skindlg.DesktopLocation;
                }
                else
                {
                    return base.DesktopLocation;
                }
            }
            set
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    skindlg.DesktopLocation = value;
                }
                else
                    base.DesktopLocation = value;
            }
        }

        public new FormStartPosition StartPosition
        {
            get
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    return skindlg.StartPosition;
                }
                else
                {
                    return base.StartPosition;
                }
            }
            set
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    skindlg.StartPosition = value;
                }
                else
                    base.StartPosition = value;
            }
        }

        /// <summary>
        /// Both get and set go through ClientSize. Width = 200 on a 100x100 form sets the skin
        /// window to 206x119, while the getter returns the base form's width.
        /// </summary>
        public new int Width
        {
            get
            {
                return ClientSize.Width;
            }
            set
            {
                ClientSize = new Size(value, this.Height);
            }
        }

        public new int Height
        {
            get
            {
                return ClientSize.Height;
            }
            set
            {
                ClientSize = new Size(this.Width, value);
            }
        }

        /// <summary>
        /// Lets code in the same assembly switch ResetSkinSize, which makes the Size, ClientSize
        /// and DesktopBounds setters write to the base form.
        /// </summary>
        internal bool SkinReSize
        {
            get
            {
                return ResetSkinSize;
            }
            set
            {
                ResetSkinSize = value;
            }
        }

        /// <summary>
        /// While the skin window is active it holds this flag; otherwise the flag is stored in
        /// bSetHideNotClose.
        /// </summary>
        public bool bSetHide
        {
            get
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    return skindlg.bSetHide;
                }
                else
                {
                    return bSetHideNotClose;
                }
            }
            set
            {
                if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                {
                    skindlg.bSetHide = value;
                }
                else
                    bSetHideNotClose = value;
            }
        }
        #endregion
        #region Construct/Destroy
        /// <summary>
        /// Initializes a new instance of the TgDlg class.
        /// </summary>
        public TgDlg()
        {
            // Runs while skindlg is null, so property writes inside InitializeComponent, such as
            // Location and Visible, fall through to the base form.
            InitializeComponent();//加载你设计的界面
            sizeChangeEnable = false;   //为默认大小不允许修改
            ResetSkinSize = false;      //为不能改变皮肤大小
            InitSkin = false;       //构造完InitializeComponent，会将此标志置为True
            // The skin window is created from this form after its layout exists, and InitSkin
            // turns on redirection only afterwards.
            skindlg = new TgSkinDlg(this);   //创建构建窗口的类
            InitSkin = true;
            // Clearing the shared IsSave here makes the Location write below use (260,150) rather
            // than a previously saved position.
            IsSave = false;
            // With the skin active, this sizes the skin window to 106x119.
            ClientSize = new System.Drawing.Size(100, 100);

            Location = new System.Drawing.Point(260, 150);
            bSetHideNotClose = false;
            //设置该窗体为Esc可关闭
            listForEscDlg.Add(this);
            // Each instance owns its hook, configured with the Esc virtual key, and sends key
            // presses to the static HookMsgKeyPress. Any dialog's hook can therefore close
            // whichever dialog is last in listForEscDlg.
            m_Keybordhook.AllowCtrl.BlackList = true;
            m_Keybordhook.AllowCtrl.AddVK(Key.VK_ESCAPE);
            m_Keybordhook.OnKeyPressEvent += new KeyPressEventHandler(HookMsgKeyPress);
            m_Keybordhook.Start();
            // IsFirstRead is static, so only the first dialog constructed in the process reads the
            // INI file. A missing file leaves the dictionary empty and still clears the flag.
            if (IsFirstRead)  //加载保存的窗口位置坐标信息
            {
                ReadIniFile();
                IsFirstRead = false;
            }

        }
        /// <summary>
        /// Field initializers run before the constructor body, so the hook exists when the
        /// constructor configures it.
        /// </summary>
        private KeyBordHook m_Keybordhook = new KeyBordHook();
        #endregion
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

        }

        #region Public funcs
        /// <summary>
        /// A static handler shared by every instance's hook; 27 is the Esc character. It closes
        /// only the last dialog in listForEscDlg, only when that dialog reports Visible (read from
        /// the skin window while it is active), and swallows any exception from Close.
        /// </summary>
        static void HookMsgKeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 27 && listForEscDlg.Count() >= 1)  //按下Esc按键
            {
                try
                {
                    TgDlg dlg = listForEscDlg[listForEscDlg.Count() - 1];
                    if (dlg != null)
                    {
                        if (dlg.Visible)
                        {
                            dlg.Close();  //关闭最后一个显示的窗体类型
                        }

                    }
                }
                catch (Exception ex)
                {

                }
            }
        }
        /// <summary>
        /// Clears the hook's AlwaysAllow flag, which Hide sets, then restores any saved position
        /// for this Name before showing.
        /// </summary>
        public void Show(System.Windows.Forms.IWin32Window owner)
        {
            m_Keybordhook.AllowCtrl.AlwaysAllow = false;
            ModifyWinPos(this.Name);
            if (skindlg != null && !skindlg.IsDisposed)
            {
                skindlg.Show(owner);
                skindlg.Focus();
            }
            else
            {
                base.Show(owner);

                // OwnerHandle is kept only in this fallback path, and only when the owner is a
                // TgRevitWindowHandle.
                TgRevitWindowHandle wndHd = owner as TgRevitWindowHandle;

                if (wndHd != null)
                {
                    OwnerHandle = wndHd.Handle;
                }
            }
        }
        //
        // 摘要:
        //     显示窗体
        new public void Show()
        {
            // Same sequence as Show(owner), without recording an owner handle.
            m_Keybordhook.AllowCtrl.AlwaysAllow = false;
            ModifyWinPos(this.Name);
            if (skindlg != null && !skindlg.IsDisposed)
            {
                skindlg.Show();
                skindlg.Focus();
            }
            else
                base.Show();
        }
        //
        // 摘要:
        //     以模式方式显示窗体
        //
        // 返回结果:
        //     System.Windows.Forms.DialogResult值之一
        new public DialogResult ShowDialog()
        {
            // Unlike Show, this leaves the hook's AlwaysAllow flag untouched.
            ModifyWinPos(this.Name);
            if (InitSkin && skindlg != null && !skindlg.IsDisposed)
            {
                return skindlg.ShowDialog();
            }
            else
                return base.ShowDialog();
        }
        //
        // 摘要:
        //     以指定的所有者显示窗体
        //
        // 参数:
        //   owner:
        //     任何实现 System.Windows.Forms.IWin32Window （表示将拥有模式对话框的顶级窗口）的对象。
        //
        // 返回结果:
        //     System.Windows.Forms.DialogResult值之一
        new public DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner)
        {
            ModifyWinPos(this.Name);
            if (InitSkin && skindlg != null && !skindlg.IsDisposed)
                return skindlg.ShowDialog(owner);
            else
                return base.ShowDialog(owner);
        }

        // 摘要:
        //     隐藏控件不关闭窗口
        new public void Hide()
        {
            m_Keybordhook.AllowCtrl.AlwaysAllow = true;
            if (InitSkin && skindlg != null && !skindlg.IsDisposed)
            {
                skindlg.Hide();
            }
            else
                base.Hide();
        }
        //摘要:
        //     关闭窗口
        new public void Close()
        {
            //窗口关闭时移除钩子
            m_Keybordhook.OnKeyPressEvent -= new KeyPressEventHandler(HookMsgKeyPress);
            // Show and Hide only toggle AlwaysAllow; Start is called only in the constructor.
            m_Keybordhook.Stop();//卸载钩子

            // Reads the field, not the bSetHide property. When true, the dialog is only hidden,
            // and it stays in listForEscDlg because hiding does not raise FormClosing.
            if (bSetHideNotClose)
            {
                Hide();
                return;
            }

            // Closing the skin window returns without disposing this form. Disposal here happens
            // only in the fallback path, after base.Close.
            if (InitSkin && skindlg != null && !skindlg.IsDisposed)
            {
                skindlg.Close();
                return;
            }
            else
                base.Close();

            if (!IsDisposed)
                Dispose();
        }

        //
        // 摘要:
        //     鼠标移出操作把按钮设置为原来状态
        public virtual void MouseLeaveOperation()
        {

        }
        /// <summary>
        /// Runs when the base form closes. It drops the dialog from the Esc list and records the
        /// skin window's top-left under the form's Name; a skin window at (300,200) stores
        /// (300,200) for a form named "ComDlg".
        /// </summary>
        private void TgDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            listForEscDlg.Remove(this);

            string name = this.Name;
            Point pos = new Point(skindlg.Left, skindlg.Top);
            AddList(name, pos);
            // Setting the shared flag makes later Location writes on any dialog use the static x
            // and y.
            IsSave = true;

        }
        /// <summary>
        /// An upsert by linear search: an existing key gets the new position, otherwise the pair is
        /// added.
        /// </summary>
        private void AddList(string name, Point pos)
        {
            bool isRepeat = false;
            foreach (KeyValuePair<string, Point> pair in list)
            {
                if (pair.Key == name)
                {
                    // Breaking right after this write means the enumeration never advances past
                    // the modified dictionary.
                    list[pair.Key] = pos;
                    isRepeat = true;
                    break;
                }
            }
            if (isRepeat == false)
            {
                list.Add(name, pos);
            }
        }
        /// <summary>
        /// Returns (-1000,-1000) as the not-found marker.
        /// </summary>
        private Point GetListPos(string name)
        {
            foreach (KeyValuePair<string, Point> pair in list)
            {
                if (pair.Key == name)
                {
                    return pair.Value;
                }
            }
            return new Point(-1000, -1000);
        }
        private void ModifyWinPos(string sName)
        {
            Point pos = GetListPos(sName);
            // Both coordinates must differ from -1000, so a stored (-1000,50) is treated as not
            // found and clears IsSave.
            if (pos.X != -1000 && pos.Y != -1000)
            {
                x = pos.X;
                y = pos.Y;

                IsSave = true;
                // With IsSave set, the Location setter moves the skin window to (x,y) when it is
                // active; otherwise the base form gets the position.
                Location = new System.Drawing.Point((int)x, (int)y);
            }
            else
            {
                IsSave = false;
            }
        }
        /// <summary>
        /// Works in two passes. The file is first scanned line by line for section headers, then
        /// each header's x and y keys are read through the Win32 INI API.
        /// </summary>
        private void ReadIniFile()
        {
            string sPath = GetIniFilePath("TgDlgPos.ini");

            if (!System.IO.File.Exists(sPath))
                return;

            System.IO.StreamReader sr = new System.IO.StreamReader(sPath);

            string line = "";
            List<string> sections = new List<string>();
            while ((line = sr.ReadLine()) != null)
            {
                // Lines containing '=' are key lines and are skipped. Any other line with '['
                // before a later ']' yields the text between them, so "[ComDlg]" gives ComDlg.
                int i = line.IndexOf("="); // 注意 是在英文输入法状态下
                if (i < 0)
                {
                    int left = line.IndexOf("[");
                    int right = line.IndexOf("]");
                    if (left >= 0 && right > left)
                        sections.Add(line.Substring(left + 1, right - left - 1));
                }
            }

            StringBuilder sbx = new StringBuilder(500);
            StringBuilder sby = new StringBuilder(500);

            foreach (string line1 in sections)
            {
                // Missing keys come back as "100".
                GetPrivateProfileString(line1, "x", "100", sbx, 500, sPath);
                GetPrivateProfileString(line1, "y", "100", sby, 500, sPath);

                // Values that are not plain digit strings become 100; x=-5 gives 100 because '-'
                // is not a digit.
                System.Drawing.Point pos = new Point(CovertInt(sbx.ToString()), CovertInt(sby.ToString()));

                // Dictionary.Add throws on a section name seen twice.
                list.Add(line1, pos);
            }

        }
        private string GetIniFilePath(string name)  //返回ini文件的绝对路径
        {

            string sFolderPath = TgUtility.GetTgFamilyPath();
            // Drops the last two path segments, e.g. "D:\Root\Data\Family" gives
            // "D:\Root\TgDlgPos.ini". A trailing backslash counts as a segment boundary.
            int idx1 = sFolderPath.LastIndexOf(@"\");
            sFolderPath = sFolderPath.Substring(0, idx1);//去掉Family这一层

            // The second cut uses DirectorySeparatorChar, a backslash on Windows, and the result
            // is joined to the name with a backslash.
            idx1 = sFolderPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            string sGbPath;
            sGbPath = sFolderPath.Substring(0, idx1);//去掉Family上一层这一层
            string sWordFilePath = sGbPath + "\\" + name;

            return sWordFilePath;
        }
        /// <summary>
        /// Only ASCII digits are accepted; any other character returns 100 before conversion.
        /// </summary>
        private int CovertInt(string str)  //检查字符串是否全是数字，是：转化为数字返回，否：返回100
        {
            int n = 100;
            if (str.Length == 0)
                return n;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] < '0' || str[i] > '9')
                    return n;
            }
            // An empty string yields 100. Digit strings beyond the int range throw OverflowException.
            n = Convert.ToInt32(str);
            return n;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on the managed path, while base.Dispose always
            // runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Window Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ComDlg
            // 
            this.TopLevel = false;
            this.Location = new System.Drawing.Point(3, 13);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(214)))), ((int)(((byte)(214)))), ((int)(((byte)(214)))));
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = FormBorderStyle.None;//(2.0版本)去除对话框边框样式
            this.Name = "ComDlg";
            this.Visible = true;
            this.AutoScaleMode = AutoScaleMode.Dpi;//(2.0版本)使用很小字体居然能显示多个像素，而不像1.0版本使对话框缩小到不能看，也是一个单位占一个像素
            this.FormClosing += new FormClosingEventHandler(TgDlg_FormClosing);
            this.ResumeLayout(false);
        }
        #endregion

    }
}
