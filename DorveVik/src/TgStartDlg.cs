using System;
using System.Collections.Generic;
using System.IO; 
using System.Linq;
using System.Text;

using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

using System.Threading;
using System.Xml;

namespace DorveVik
{
    /// <summary>
    /// 起始对话框
    /// </summary>
    public class TgStartDlg : System.Windows.Forms.Form
    {
        public const int USER = 0X0500;//USER=1280;
        public const int USER_TIMER = USER + 1;  //USER_TIMER=1281;

        /// <summary>
        /// Product names read from the registry, in subkey order. The list box shows them in the
        /// same order, and the last four characters of the selected name become the version key
        /// used everywhere else.
        /// </summary>
        private List<string> m_arsRevitVer;
        /// <summary>
        /// Starts as the common application data folder read from the registry; InitAddinsPath then
        /// appends the add-ins subfolder, under which creatAddinsText writes the manifest.
        /// </summary>
        private string m_sProdata;
        /// <summary>
        /// Drive of the Windows folder without its trailing separator, e.g. "C:\Windows" gives
        /// "C:\" and then "C:"; every system path in this class is built by appending to it.
        /// </summary>
        private string m_sSystemWin;
        /// <summary>
        /// Install locations read alongside the product names. A missing value is skipped in either
        /// list independently, so positions need not line up; paths are found by whether they
        /// contain the four-character version key, never by index.
        /// </summary>
        private List<string> m_arsInstallPath;
        private string m_sDllName;
        /// <summary>
        /// Directory of this assembly; every file copied into the system, the install folder or the
        /// user profile is taken from here.
        /// </summary>
        private string m_sExePath;

        private System.Threading.Timer stateTimer = null;
        private System.Threading.Timer stateTimer2 = null;
        /// <summary>
        /// Countdown value shown on the OK button. It is displayed before being decremented, so the
        /// button reads 10 down to 0, and the launch happens on the tick that shows 0.
        /// </summary>
        private int m_iSecondNum = 10;
        /// <summary>
        /// Set once the countdown timer is disposed. stateTimer stays non-null after disposal, so
        /// callers check this flag to avoid stopping it twice.
        /// </summary>
        private bool m_bTimerDispose = false;

        /// <summary>
        /// Registry path under LocalMachine that holds the pMode, Product, Server and Mode values
        /// read in the constructor and written back on launch.
        /// </summary>
        private string m_sLicensePath;
        private string m_sIpAddress;
        private string m_sVersion;
        /// <summary>
        /// Mode value: 1 selects single lock, 2 selects network lock, and any other value selects
        /// trial. It stays 1 when the registry has no value.
        /// </summary>
        private UInt32 m_iIpMode;
        /// <summary>
        /// Version key of the last launch, read from the Product value; InitListBox preselects the
        /// first entry containing it.
        /// </summary>
        private string m_sSelVersion;
        /// <summary>
        /// 1 means the dialog was told not to prompt again: the constructor launches immediately
        /// instead of counting down. It mirrors the check box.
        /// </summary>
        private UInt32 m_iProductMode;

        public TgStartDlg()
        {
            InitializeComponent();
            // Defaults shown when no Server value is stored; a stored address parsed below
            // overwrites them.
            this.ipbox.text1 = "192";
            this.ipbox.text2 = "168";
            this.ipbox.text3 = "0";
            this.ipbox.text4 = "2";
            // Timer callbacks run on thread-pool threads; this turns off the WinForms check that
            // throws when a control is touched from a thread other than the one that created it.
            Control.CheckForIllegalCrossThreadCalls = false;

            m_arsRevitVer = new List<string>();//存储revit版本号
            m_arsInstallPath = new List<string>();//存储安装路径
            m_sExePath = Assembly.GetExecutingAssembly().Location;
            m_sExePath = System.IO.Path.GetDirectoryName(m_sExePath);

            m_sProdata = "";
            m_sDllName = "";

            m_sLicensePath = "";
            m_sIpAddress = "";
            m_iIpMode = 1;

            getRegRevitVerValue();  //获取revit版本信息
            // With no product found, the constructor stops here: the list stays empty, OK is
            // disabled, no registry settings are read, m_sLicensePath stays empty and no countdown
            // starts.
            if (m_arsRevitVer.Count == 0)
            {
                btnOK.Enabled = false;
                return;
            }

            //获取天正建筑版本号
            string name = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Keeps the text after the last separator, then drops the extension:
            // "D:\App\Launcher.exe" gives "Launcher.exe" and then "Launcher", which prefixes the
            // window title.
            string Mainname = name.Substring(name.LastIndexOf(Path.DirectorySeparatorChar) + 1, name.Length - name.LastIndexOf(Path.DirectorySeparatorChar) - 1);
            string tempname = Mainname.Substring(0, Mainname.LastIndexOf("."));
            m_sVersion = "1.0";
            this.Text = tempname + " 启动平台选择";
         
            m_sLicensePath = "SOFTWARE\\Tangent\\TRArch\\" + m_sVersion + "\\License";
            m_sSelVersion = "";
            // Imports the bundled .reg file only when the license key does not exist yet. regedit
            // runs as a separate process that is not waited on, so on a first run the reads below
            // may still find nothing and keep their defaults.
            ExecuteReg(m_sExePath + "\\TR.reg", m_sLicensePath);
            m_iProductMode = 0;

            //读取初始化配置
            getRegeditData(Microsoft.Win32.Registry.LocalMachine, "pMode", m_sLicensePath, ref m_iProductMode);
            getRegeditData(Microsoft.Win32.Registry.LocalMachine, "Product", m_sLicensePath, ref m_sSelVersion);
            getRegeditData(Microsoft.Win32.Registry.LocalMachine, "Server", m_sLicensePath, ref m_sIpAddress);
            getRegeditData(Microsoft.Win32.Registry.LocalMachine, "Mode", m_sLicensePath, ref m_iIpMode);

            if(m_iIpMode==1)
            {
                this.rbSingle.Checked = true;
                this.ipbox.Enabled = false;
            }
            else if (m_iIpMode == 2)
            {
                this.rbNet.Checked = true;
                this.ipbox.Enabled = true;
            }
            else
            {
                this.rbTry.Checked = true;
                this.ipbox.Enabled = false;
            }
            if(m_sIpAddress!="")
            {
                while(m_sIpAddress.IndexOf(".")>=0)
                {
                    string sgetIp = m_sIpAddress.Substring(0, m_sIpAddress.IndexOf("."));
                    this.ipbox.text1 = sgetIp;  //1
                    string temIp = m_sIpAddress.Substring(
                        m_sIpAddress.IndexOf(".")+1, m_sIpAddress.Length - m_sIpAddress.IndexOf(".")-1);
                    if (temIp.IndexOf(".") >= 0)
                    {
                        sgetIp = temIp.Substring(0, temIp.IndexOf("."));
                        this.ipbox.text2 = sgetIp; //2
                        temIp = temIp.Substring(temIp.IndexOf(".") + 1, temIp.Length - temIp.IndexOf(".") - 1);
                        if (temIp.IndexOf(".") >= 0)
                        {
                            sgetIp = temIp.Substring(0, temIp.IndexOf("."));
                            this.ipbox.text3 = sgetIp;  //3
                            temIp = temIp.Substring(temIp.IndexOf(".") + 1, temIp.Length - temIp.IndexOf(".") - 1);
                            this.ipbox.text4 = temIp;   //4
                        }
                    }
                    break;
                }
            }

            // Must come after the Product value is read, because the preselection matches against
            // m_sSelVersion.
            InitListBox();//初始化版本选择框

            // Reads the common application data folder from the Shell Folders key. If it is
            // missing, m_sProdata stays "" and the add-ins path becomes relative.
            getRegeditData(Microsoft.Win32.Registry.LocalMachine, "Common AppData", "SOFTWARE\\Microsoft\\" +
                "Windows\\CurrentVersion\\Explorer"+"\\"+"Shell Folders", ref m_sProdata);

            string winPath = Environment.GetEnvironmentVariable("WINDIR");  // windir安装路径
            m_sSystemWin = Path.GetPathRoot(winPath); // 盘符路径
            m_sSystemWin = m_sSystemWin.Substring(0, m_sSystemWin.Length - 1);

            // Must run after m_sProdata is read, since it only appends to it.
            InitAddinsPath(); //初始化附件路径
            // With pMode 1 the form is moved off-screen and the launch runs from inside the
            // constructor, before the form has a window handle. On success the close is deferred
            // through stateTimer2.
            if (m_iProductMode == 1)
            {
                this.checkbox.Checked = true;

               this.Visible = false;
               this.StartPosition = FormStartPosition.Manual; //通过设置Location属性确定启动位置
               this.Location = new System.Drawing.Point(-2000, -2000);
               this.clickOkOperation();
            }
            else
            {
                // Normal path: the form is centered and the OK button counts down to an automatic
                // launch unless the user interacts.
                this.StartPosition = FormStartPosition.CenterScreen;

                this.checkbox.Checked = false;
                this.btnOK.Focus();
               this.btnOKTimerStart();
            }
        }

        #region 初始化启动对话框
        /// <summary>
        /// 初始化listbox，添加已安装的revit
        /// </summary>
        private void InitListBox()
        {
            // Adds every product name and selects the first one containing the stored version key.
            // iIndex counts the items up to and including the match. For ["R 2019","R 2020","R
            // 2021"] with key "2020", it is 0 after the first item and 1 at the match, so index 1
            // is selected. With no match or an empty key, it is counted for every item, so the
            // last item (index 2) is selected.
            if (m_arsRevitVer.Count != 0)
            {
                int iIndex = -1;
                bool bFind = false;
                foreach (string item in m_arsRevitVer)
                {
                    listBox.Items.Add(item);
                    if(bFind==false)
                    {
                        if (m_sSelVersion != ""&&item.IndexOf(m_sSelVersion)!=-1)
                        {
                            iIndex++;
                            bFind = true;
                        }
                        else
                        {
                            iIndex++;
                        }
                    }
                }
                listBox.SelectedIndex = iIndex;
            }
        }

        private void InitAddinsPath()
        {
            // Called once from the constructor; manifests end up in this folder plus "\<version
            // key>\".
            m_sProdata += "\\Autodesk\\Revit\\Addins";
        }

        #region 获取注册表目录
        /// <summary>
        /// Opens the product key read-only and, for each subkey, opens a fixed child key and reads
        /// the product name and install location into the two lists. Values that are missing are
        /// skipped. Any exception ends or skips the scan silently, keeping whatever was collected
        /// so far.
        /// </summary>
        private void getRegRevitVerValue()
        {
            try
            {
                string regPath = "SOFTWARE\\Autodesk\\Revit";
                RegistryKey regLocalMachine =
                    Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regPath);  //如果是管理员运行，传入true

                if (regLocalMachine == null)
                    return;

                string[] RevitKeyNames = regLocalMachine.GetSubKeyNames();

                string strPath = "";
                string PRODUCT_NAME = "ProductName";
                string PRODUCT_DIRECTORY = "InstallationLocation";
                foreach (string RevitKeyName in RevitKeyNames)
                {
                    //连续循环查找路径
                    strPath = regPath+"\\"+RevitKeyName + @"\REVIT-05:0804";
                    RegistryKey regLocalProduct = 
                         Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strPath);
                    if (regLocalProduct != null)
                    {
                        try
                        {
                            object objReg_Ver = regLocalProduct.GetValue(PRODUCT_NAME);
                            if (objReg_Ver != null)
                            {
                                m_arsRevitVer.Add(objReg_Ver.ToString());
                            }

                            object objReg_Pat = regLocalProduct.GetValue(PRODUCT_DIRECTORY);
                            if (objReg_Pat != null)
                            {
                                m_arsInstallPath.Add(objReg_Pat.ToString());
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the key read-only and assigns sget only when the value exists, so the caller's
        /// initial value is the default. Every exception is swallowed, leaving sget untouched.
        /// </summary>
        private void getRegeditData(RegistryKey Reg, string sValue, string sPath, ref string sget)
        {
            try
            {
                RegistryKey regLocalMachine =
                    Reg.OpenSubKey(sPath);
                if (regLocalMachine == null)
                    return;
                try
                {
                    object objReg = regLocalMachine.GetValue(sValue);
                    if (objReg != null)
                    {
                        sget = objReg.ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Numeric variant: the value is turned into text and parsed, so a DWORD 2 becomes "2" and
        /// then 2. Text that does not parse throws inside the try, and sget keeps its default.
        /// </summary>
        private void getRegeditData(RegistryKey Reg, string sValue, string sPath, ref uint sget)
        {
            try
            {
                RegistryKey regLocalMachine =
                    Reg.OpenSubKey(sPath);
                if (regLocalMachine == null)
                    return;
                try
                {
                    object objReg = regLocalMachine.GetValue(sValue);
                    if (objReg != null)
                    {
                        sget = Convert.ToUInt16(objReg.ToString());
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the key writable and overwrites the value only if that value name already exists;
        /// a missing key or value writes nothing. The value is written as a string. Failures, such
        /// as lacking write access to LocalMachine, are swallowed with no message.
        /// </summary>
        private void SetRegeditData(RegistryKey Reg, string sValue, string sPath, string sSet)
        {
            try
            {
                RegistryKey regLocalMachine =
                    Reg.OpenSubKey(sPath,true);
                if (regLocalMachine == null)
                    return;
                try
                {
                    object objReg = regLocalMachine.GetValue(sValue);
                    if (objReg != null)
                    {
                        regLocalMachine.SetValue(sValue, sSet, RegistryValueKind.String);
                        regLocalMachine.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same as the string variant, but stores the value as a DWORD, so Mode and pMode read back
        /// through the numeric getRegeditData.
        /// </summary>
        private void SetRegeditData(RegistryKey Reg, string sValue, string sPath, uint sSet)
        {
            try
            {
                RegistryKey regLocalMachine =
                    Reg.OpenSubKey(sPath, true);
                if (regLocalMachine == null)
                    return;
                try
                {
                    object objReg = regLocalMachine.GetValue(sValue);
                    if (objReg != null)
                    {
                        regLocalMachine.SetValue(sValue, sSet, RegistryValueKind.DWord);
                        regLocalMachine.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Persists the dialog state before launching and returns false only when network mode has
        /// an empty address part, in which case nothing is written. In network mode, Server is
        /// written before Mode 2. m_sIpAddress is updated in memory whether or not the registry
        /// write succeeds, and DisposeHasplminiFile later uses that field. pMode takes 1 or 0 from
        /// the check box.
        /// </summary>
        private bool clickModifyOperation()
        {
            if (this.rbNet.Checked == true)
            {
                if(this.ipbox.text1 == "" || this.ipbox.text2 == ""
                    || this.ipbox.text3 == "" || this.ipbox.text4 == "")
                {
                    MessageBox.Show(this, "ip不能出现空值！");
                    return false;
                }
                else
                {
                    string oldip = this.ipbox.text1+"."+this.ipbox.text2
                        +"."+ this.ipbox.text3 +"."+this.ipbox.text4;
                    SetRegeditData(Microsoft.Win32.Registry.LocalMachine, "Server", m_sLicensePath, oldip);
                    m_sIpAddress = oldip;
                    SetRegeditData(Microsoft.Win32.Registry.LocalMachine, "Mode", m_sLicensePath, (uint)2);
                }
            }
            else if(this.rbSingle.Checked == true)
            {
                SetRegeditData(Microsoft.Win32.Registry.LocalMachine, "Mode", m_sLicensePath, (uint)1);
            }
            else
            {
                SetRegeditData(Microsoft.Win32.Registry.LocalMachine, "Mode", m_sLicensePath, (uint)0);
            }

            SetRegeditData(Microsoft.Win32.Registry.LocalMachine, "pMode", m_sLicensePath, this.checkbox.Checked ? (uint)1 : (uint)0);
            return true;
        }
        #endregion

        /// <summary>
        /// 点击确定按钮
        /// </summary>
        private void clickOkOperation()
        {
            // Without a selection nothing is written or launched. The form is shown again so the
            // user can choose, which also covers the pMode 1 path, where the form was hidden.
            if (listBox.SelectedItem == null)
            {
                MessageBox.Show("请选择要启动的Revit版本！");
                this.Show();
                return;
            }
            // A false result means the network address was incomplete; the message was already
            // shown, so the form only needs to be shown again.
            if (true != clickModifyOperation())
            {
                this.Show();
                return;
            }

            // The full selected text is passed to CopyTgTemplatesFile, which uses it as the user's
            // roaming folder name; only afterwards is it cut down to the version key.
            string sVer = listBox.SelectedItem.ToString();

            //处理软件加密文件检查
            DisposeHasplminiFile();
            //复制字体文件
            CopyTgTextFontFile();
            //复制天正动态链接库文件
            CopyTgDllFile();
            //复制天正Revit样板rte文件
            CopyTgTemplatesFile(sVer);
            // Keeps the last four characters, e.g. "Revit 2020" gives "2020". A selected text
            // shorter than four characters throws here.
            sVer = sVer.Substring(sVer.Length - 4);
            SetRegeditData(Microsoft.Win32.Registry.LocalMachine, "Product", m_sLicensePath, sVer);
            m_sDllName = "TgUIApp.dll";
            // Writes the manifest to m_sProdata\2020\TgUIApp.addin for key "2020", pointing at the
            // assembly in the exe folder's "2020" subfolder.
            creatAddinsText(sVer, m_sDllName);

            //启动Revit
            string strPath = "";
            int finsINd;
            // The first install path containing the key wins, e.g. one ending in "Revit 2020\"
            // matches "2020".
            foreach (string temVer in m_arsInstallPath)
            {
                finsINd = temVer.IndexOf(sVer);
                if (finsINd >= 0)
                {
                    strPath = temVer;
                    break;
                }
            }
            // When no install path contains the key, nothing is launched and no message is shown.
            if (strPath != "")
            {
                // Appended directly, so this relies on the registry install location ending with a
                // separator.
                strPath = strPath + "Revit.exe";
                if (File.Exists(strPath))
                {
                    this.Hide();
                    // The form is hidden first. A timer then hands the close to the UI thread once
                    // the form has a handle (after 1 ms, else at the 2-second repeat) rather than
                    // closing from this call stack, which may still be inside the constructor when
                    // pMode is 1.
                    Process.Start(strPath);
                    stateTimer2 = new System.Threading.Timer(new System.Threading.TimerCallback(dlgCloseTheading),
                                     null, 1, 2000);
                }
                else
                {
                    MessageBox.Show("Revit.exe启动文件不存在！");
                    this.Show();
                }
            }
        }
        void dlgCloseTheading(object stateInfo)
        {
            // When pMode is 1 the form has no handle yet (still in the constructor): wait for the
            // 2-second repeat, after Application.Run has shown it.
            if (!IsHandleCreated)
                return;
            // Stopped and disposed before posting the close, so a later tick cannot post a second
            // Close. BeginInvoke is needed because Close must run on the thread that owns the
            // form.
            stateTimer2.Change(-1, -1); //stop the timer
            stateTimer2.Dispose();
            BeginInvoke((MethodInvoker)Close);
        }

        #region 创建快捷方式
        /// <summary>
        /// Builds a desktop shortcut named after this executable, e.g. "Launcher.lnk". It returns
        /// early if the shortcut already exists or the user declines. The shortcut is created
        /// through a shell COM object looked up by its class id.
        /// </summary>
        private void CreatTgExeLNK()  //快捷方式
        {
            string name = Assembly.GetExecutingAssembly().Location;
            string strExePath = Path.GetDirectoryName(name) + "\\";
            string Mainname = name.Substring(name.LastIndexOf("\\") + 1, name.Length - name.LastIndexOf("\\") - 1);
            string tempname = Mainname.Substring(0, Mainname.LastIndexOf("."));
            string strPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            strPath = strPath + "\\" + tempname + ".lnk";

            if (File.Exists(strPath) == true)  //已经有了快捷方式
                return;
            //生成快捷方式
            DialogResult result = MessageBox.Show("是否创建天正Revit启动桌面快捷方式？", "确认",
            MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (result != DialogResult.OK)
                return; 

            IWshRuntimeLibrary.WshShell shell = (IWshRuntimeLibrary.WshShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));

            IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(strPath);
            shortcut.TargetPath = name;

            shortcut.Arguments = "";
            shortcut.WorkingDirectory = strExePath;
            shortcut.Description = Mainname + " - 快捷方式";
            shortcut.Hotkey = "CTRL+SHIFT+T";
            //从目录中的ico文件加载图标，如果没有，则从应用程序文件中加载
            var files = Directory.GetFiles(strExePath, "*.ico");
            // Uses the first .ico file returned for the exe folder; without one, the icon location
            // is the executable's file name with index 0.
            if (files.Length != 0 && File.Exists(files[0]))
                shortcut.IconLocation = files[0] + ", 0";  //图标
            else
                shortcut.IconLocation = Mainname + ", 0";  //图标

            shortcut.WindowStyle = 1;// 注意：1.普通窗口  3.最大化窗口  7.最小化窗口
            shortcut.Save();
        }
        #endregion

        #region 复制文件操作
        /// <summary>
        /// Runs only when the font is absent from the system fonts folder. It then copies the font
        /// from the exe folder, registers it with GDI for the session, sends a broadcast message
        /// and adds a [fonts] entry in the profile naming the file. File errors are not caught here
        /// and reach the caller of clickOkOperation.
        /// </summary>
        private void CopyTgTextFontFile()
        {
            string windir = m_sSystemWin + "\\Windows\\Fonts\\TG_Simplex.ttf";
            if (File.Exists(windir) == false)
            {
                string Sourcefile = m_sExePath + "\\TG_Simplex.ttf";
                string fileName = "TG_Simplex.ttf";
                string fontName = "TG_Simplex";

                File.Copy(Sourcefile, windir, true);
                AddFontResource(windir);
                SendMessage(0xFFFF, 0x1D, 0, 0);
                WriteProfileString("fonts", fontName + "(TrueType)", fileName);
            }
        }

        /// <summary>
        /// Copies two library files from the exe folder into System32 and SysWOW64, each only when
        /// the target is absent. The first source feeds both System32 targets and the second feeds
        /// both SysWOW64 targets.
        /// </summary>
        private void CopyLockDllFile()
        {
            string System32_dll = m_sSystemWin + "\\Windows\\System32\\hasp_windows_97277.dll";
            string SysWOW64_dll = m_sSystemWin + "\\Windows\\SysWOW64\\hasp_windows_x64_97277.dll";

            string System32_dll2 = m_sSystemWin + "\\Windows\\System32\\apidsp_windows.dll";
            string SysWOW64_dll2 = m_sSystemWin + "\\Windows\\SysWOW64\\apidsp_windows_x64.dll";

            string lockPath32Revit = m_sExePath + "\\hasp_windows_97277.dll";
            string lockPath34Revit = m_sExePath + "\\hasp_windows_x64_97277.dll";

            if (File.Exists(System32_dll) == false)
                File.Copy(lockPath32Revit, System32_dll, true);
            if (File.Exists(SysWOW64_dll) == false)
                File.Copy(lockPath34Revit, SysWOW64_dll, true);

            if (File.Exists(System32_dll2) == false)
                File.Copy(lockPath32Revit, System32_dll2, true);
            if (File.Exists(SysWOW64_dll2) == false)
                File.Copy(lockPath34Revit, SysWOW64_dll2, true);
        }

        /// <summary>
        /// Finds the install folder of the selected version the same way the launch does and copies
        /// two libraries into it when they are absent there. It must run after clickOkOperation has
        /// checked that an item is selected, since it reads SelectedItem without a null check.
        /// </summary>
        private void CopyTgDllFile()
        {
            string strPath = "";

            string sSelVer = listBox.SelectedItem.ToString();
            sSelVer = sSelVer.Substring(sSelVer.Length - 4);
            foreach (string temVer in m_arsInstallPath)
            {
                if (temVer.IndexOf(sSelVer) != -1)
                {
                    // This looks up the install path that contains the four-character year of the
                    // entry chosen in the list, the same way the launch path does.
                    strPath = temVer;
                    if (strPath != null && strPath != "")
                        break;
                }
            }
            // No matching install path: the message is shown and no library is copied, but the
            // launch continues in clickOkOperation.
            if (strPath == "")
            {
                MessageBox.Show("获取Revit路径失败。", "文件丢失");
                return;
            }
            string revitDir = strPath + "PickRfaImage.dll";
            string TgDir = m_sExePath + "\\PickRfaImage.dll";
            // An existing file in the install folder is never replaced. A missing source only
            // produces a message, and the next library is still handled.
            if (File.Exists(revitDir) == false)
            {
                if (File.Exists(TgDir))
                {
                    File.Copy(TgDir, revitDir, true);
                }
                else
                {
                    MessageBox.Show("缺少必要的动态链接库文件，在" + TgDir + "。", "文件丢失");
                }
            }
            revitDir = strPath + "RSADLL.dll";
            TgDir = m_sExePath + "\\RSADLL.dll";
            if (File.Exists(revitDir) == false)
            {
                if (File.Exists(TgDir))
                {
                    File.Copy(TgDir, revitDir, true);
                }
                else
                {
                    MessageBox.Show("缺少必要的动态链接库文件，在" + TgDir + "。", "文件丢失");
                }
            }
        }
        #endregion

        #region 处理软件加密文件
        /// <summary>
        /// Makes sure the license manager ini exists in the shared folder, copying it from the exe
        /// folder when absent, and clears its attributes. It then collects every serveraddr value
        /// in [REMOTE], removes them, and writes them back into the section with the current server
        /// address added.
        /// </summary>
        private void DisposeHasplminiFile()
        {
            string lichPath = "";
            string lichFilePath = m_sExePath + "\\hasplm.ini";
            if (Environment.Is64BitOperatingSystem) //64位
            {
                lichPath = m_sSystemWin + "\\Program Files\\Common Files\\Aladdin Shared\\HASP\\hasplm.ini";
            }
            else//32位
            {
                lichPath = m_sSystemWin + "\\Program Files (x86)\\Common Files\\Aladdin Shared\\HASP\\hasplm.ini";
            }
            // A missing source only shows a message and does not return, so the copy below still
            // runs if the target is also missing.
            if (File.Exists(lichFilePath) == false)
            {
                System.Windows.Forms.MessageBox.Show("文件" + lichFilePath + "未找到。", "错误");
            }
            // The two branches differ only in creating the parent folder first; either way an
            // existing target is never overwritten.
            if (File.Exists(lichPath) == false)
            {
                string sPath = System.IO.Path.GetDirectoryName(lichPath);
                if (Directory.Exists(sPath))
                {
                    File.Copy(lichFilePath, lichPath, true);
                }
                else
                {
                    Directory.CreateDirectory(sPath);
                    File.Copy(lichFilePath, lichPath, true);
                }
            }

            //将只读取属性改为正常属性
            if (File.GetAttributes(lichPath).ToString().IndexOf("ReadOnly") != -1)
            {
                File.SetAttributes(lichPath, FileAttributes.Normal);
            }

            //在REMOTE节点的serveraddr中添加服务器，不替换
            List<string> lsIP = new List<string>();//存储旧ip
            string strIniSec = "REMOTE";
            string strIniKey = "serveraddr";
            // Default returned when the key is absent; reading this sentinel ends the
            // collect-and-delete loop.
            string strIniErrorVal = "TgIniErrorFlag";
            string strTem = "";

            // Reads a value, deletes the key by writing a null value, and reads again until the
            // sentinel comes back, gathering each value in order into lsIP. If a delete fails, the
            // method returns before the file is rewritten.
            strTem = ReadString(strIniSec, strIniKey, strIniErrorVal, lichPath);
            while (strTem != strIniErrorVal)
            {
                lsIP.Add(strTem);

                if (!WriteIniKeys(strIniSec, strIniKey, null, lichPath))//如果在ini文件中删除失败，则返回
                    return;

                strTem = ReadString(strIniSec, strIniKey, strIniErrorVal, lichPath);
            }
            bool bHaveFind = false;
            // The current address is added only if no collected value equals it exactly; the
            // comparison is case-sensitive and includes any spacing.
            foreach (string sitem in lsIP)
            {
                if (m_sIpAddress == sitem)
                {
                    bHaveFind = true;
                    break;
                }
            }
            if (bHaveFind == false)
            {
                lsIP.Add(m_sIpAddress);
            }

            //添加新的IP
            string[] strTemp1;
            // The file is rewritten by hand because the profile API stores one value per key name,
            // while the section needs several serveraddr lines.
            strTemp1 = File.ReadAllLines(lichPath);//创建时自动关闭文件流

            List<string> List1 = new List<string>();
            bool bTemFind = false;

            foreach (string item in strTemp1)
            {
                if (item == "[REMOTE]")
                {
                    bTemFind = true;
                    List1.Add(item);
                    continue;
                }
                if (bTemFind == true)
                {
                    // The empty-string test comes first, so item[0] is never read on an empty
                    // line.
                    if (item == "" || item[0] == '[')
                    {
                        strTem = "";
                        foreach (string sitem in lsIP)
                        {
                            strTem = "serveraddr = " + sitem;
                            List1.Add(strTem);
                        }
                        List1.Add(item);
                        bTemFind = false;
                    }
                    else
                    {
                        List1.Add(item);
                    }
                }
                else
                {
                    List1.Add(item);
                }
            }
            File.WriteAllLines(lichPath, List1);//创建时自动关闭文件流
        }

        /// <summary>
        /// Reads into a 1024-character buffer and returns the default text when the key is missing.
        /// If the call throws, the buffer is still empty, so "" is returned rather than the
        /// default.
        /// </summary>
        private static string ReadString(string section, string key, string def, string filePath)
        {
            StringBuilder temp = new StringBuilder(1024);
            try
            {
                int num = GetPrivateProfileString(section, key, def, temp, 1024, filePath);
                if (num == 0)
                {
                    int nError = Marshal.GetLastWin32Error();
                }
            }
            catch (Exception)
            {
            }
            return temp.ToString();
        }

        /// <summary>
        /// Passing null as the value deletes the key, which DisposeHasplminiFile relies on. A zero
        /// result from the API becomes false.
        /// </summary>
        public static bool WriteIniKeys(string section, string key, string value, string filePath)
        {
            long sig = WritePrivateProfileString(section, key, value, filePath);

            if (sig == 0)
            {
                int nError = Marshal.GetLastWin32Error();
                return false;
            }
            return true;
        }
        #endregion

        //复制天正Revit样板rte文件
        private void CopyTgTemplatesFile(string sVersion)
        {
            // The template comes from the exe folder's subfolder named after the version key, e.g.
            // "<exe folder>\2020\<template>.rte" for "Revit 2020".
            string strFromTemPath = m_sExePath  + "\\"+ sVersion.Substring(sVersion.Length - 4) + "\\天正建筑样板.rte";

            //设置Revit的默认样板,天正建筑样板
            string SystemRoot = "";
            //获取Windows系统目录
            getRegeditData(Microsoft.Win32.Registry.LocalMachine, "SystemRoot", "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", ref SystemRoot);
            
            // With SystemRoot "C:\Windows", GetDirectoryName gives "C:\", so the path becomes
            // "C:\Users\<user>\AppData\Roaming\...\Revit\" followed by the full selected product
            // text.
            string strAppValue = System.IO.Path.GetDirectoryName(SystemRoot) + "Users\\"
                + Environment.UserName + "\\AppData\\Roaming\\Autodesk\\Revit\\" + sVersion;
            string iniPath = strAppValue + "\\" + "Revit.ini";          //获取Revit的配置文件路径

            string sDestPs = strAppValue + "\\" + "KeyboardShortcuts.xml";
            string sExeShortcuts = m_sExePath + "\\" + "KeyboardShortcuts.xml";
            // Shortcuts are handled before, and independently of, the check that both the ini and
            // the template exist.
            HandleKeyboardShortcutsFile(strAppValue, sDestPs, sExeShortcuts);

            // If either file is missing, the default template setting is left as it is.
            if (File.Exists(iniPath) == true && File.Exists(strFromTemPath) == true)
            {
                string sIniSec = "DirectoriesCHS";
                string sIniKey = "DefaultTemplate";

                string sErrorVal = "";
                string sPath = iniPath;      //查找ini文件路径
                string templateNames = "";       //存储读取路径中的样板路径

                // The empty default means a missing key reads as "", which then falls to the
                // branch below.
                templateNames = ReadString(sIniSec, sIniKey, sErrorVal, sPath);//查找 sIniSec,sIniKey的值 置入 sValues

                // Replaces only the path of the existing entry. For "A=C:\a.rte, <key>=D:\old.rte,
                // B=E:\b.rte", the text before the entry is "A=C:\a.rte, ". The tail after the
                // entry's first ".rte", matched case-insensitively, is ", B=E:\b.rte". The result
                // is the prefix, the entry with the new path, and the tail.
                if (templateNames.Contains("天正建筑样板="))     //区分大小写问题天正电气样板，样板
                {
                    int iFindIndex = templateNames.IndexOf("天正建筑样板=");

                    string sModifyName = templateNames.Substring(0, iFindIndex);    //将包括当前版本号 前的值取出来
                    string sUnwrittenName = templateNames.Substring(iFindIndex);
                    iFindIndex = sUnwrittenName.ToUpper().IndexOf(".RTE");

                    sUnwrittenName = sUnwrittenName.Substring(iFindIndex + ".RTE".Length);     //将环境变量路径取出来

                    templateNames = sModifyName + "天正建筑样板=" + strFromTemPath + sUnwrittenName;

                    WriteIniKeys(sIniSec, sIniKey, templateNames, sPath);//将替换后的路径写入sPath
                }
                else
                {
                    // The value is kept up to its last ".rte" path. If none is found, the whole
                    // value is kept, and an empty value gets the new entry alone.
                    int iFindIndex = templateNames.ToUpper().LastIndexOf(".RTE");     //获取最后一个样板的下标
                    string sModifyName = iFindIndex >= 0 ? templateNames.Substring(0, iFindIndex + ".RTE".Length) : templateNames;    //将包括当前版本号 前的值取出来

                    // For "A=C:\a.rte" the result is "A=C:\a.rte, " followed by the new entry; for
                    // "" it is the new entry alone.
                    templateNames = (sModifyName == "" ? "" : sModifyName + ", ") + "天正建筑样板=" + strFromTemPath;//在原值路径后添加default项

                    WriteIniKeys(sIniSec, sIniKey, templateNames, sPath);
                }
            }
        }
        #region 加载注册表
        /// <summary>
        /// 加载注册表
        /// </summary>
        /// <param name="strRegFilePath">注册表文件路径</param>
        /// <param name="strReg">注册表是否存在</param>
        public void ExecuteReg(string strRegFilePath, string strReg)
        {
            // Opens the key read-only just to test whether it exists; when it does, the .reg file
            // is not imported again.
            RegistryKey regLocalMachine =
                    Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strReg);  //如果是管理员运行，传入true
            if (regLocalMachine != null)
                return;

            if (File.Exists(strRegFilePath))
            {
                // The path is quoted so a folder with spaces stays one argument. regedit /s
                // imports without prompting, and the process is started without waiting for it.
                strRegFilePath = "\"" + strRegFilePath + "\"";
                Process.Start("regedit", string.Format(" /s {0}", strRegFilePath));
            }
        }
        #endregion

        /// <summary>
        /// Does nothing unless the exe folder has a shortcuts file. An existing user file is edited
        /// in place. Otherwise the file is copied, but only if the roaming folder already exists,
        /// because the folder is never created here.
        /// </summary>
        private void HandleKeyboardShortcutsFile(string sRoamingPath, string sShortcutsPath, string sExeShortcuts)
        {
            if (File.Exists(sExeShortcuts) == false)
                return;
            if (File.Exists(sShortcutsPath))
            {
                ModifyLeftBarXml(sShortcutsPath);
                return;
            }
            if (Directory.Exists(sRoamingPath))
            {
                if (File.Exists(sExeShortcuts))
                {
                    File.Copy(sExeShortcuts, sShortcutsPath, true);
                }
            }
        }

        /// <summary>
        /// 修改左侧工具条2的各部件的快捷键,目前是需要修改以下几个按钮的快捷键,坡道，楼梯，栏杆，不坡度楼板，拉伸屋顶，楼板
        /// 需要修改的快捷键分别为：PD，LT，LGFS，JXWD，LSWD，LB
        /// 其中部件名称与快捷键的对应关系为：
        /// 坡道，PD
        /// 楼梯，LT
        /// 栏杆，LGFS
        /// 平板屋顶，JXWD
        /// 不坡度楼板，LSWD
        /// 板，LB
        /// 如果目标ecf文件中 Shortcuts属性不为空，则不做修改，若Shortcuts属性为空，则将Shortcuts的值修改为天正指定的值
        /// </summary>
        /// <param name="xmlPath">目标文件的路径</param>
        public void ModifyLeftBarXml(string xmlPath)
        {
            // Edits only children of a root element named "Shortcuts". For each child whose
            // CommandId is in this list, it writes the mapped keys when the Shortcuts attribute is
            // absent or empty. Because the document is loaded without comments, the saved file no
            // longer contains any.
            List<string> lsNode = new List<string>();
            lsNode.Add("ID_OBJECTS_RAMP");
            lsNode.Add("ID_OBJECTS_STAIRS");
            lsNode.Add("ID_OBJECTS_RAILING");
            lsNode.Add("ID_ROOF_FOOTPRINT");
            lsNode.Add("ID_ROOF_EXTRUSION");
            lsNode.Add("ID_OBJECTS_FLOOR");

            XmlDocument xmlDoc = new XmlDocument();
            XmlReaderSettings xrst = new XmlReaderSettings();
            xrst.IgnoreComments = true;//XML读取的时候忽略注释行 
            // The reader keeps the file open, so it is closed before Save writes to the same path.
            XmlReader reader = XmlReader.Create(xmlPath, xrst);
            xmlDoc.Load(reader);

            XmlNode xn = xmlDoc.SelectSingleNode("Shortcuts");
            if (xn is XmlElement)//获得根节点Shortcuts
            {
                XmlNodeList xnl = xn.ChildNodes;
                int iNodeInd = 0;
                foreach (XmlNode xChlidNode in xnl)
                {
                    if (xChlidNode is XmlElement)//判断子节点是否为节点
                    {
                        XmlElement xe = xChlidNode as XmlElement;//将子节点转换为节点
                        // GetAttribute returns "" when CommandId is missing, so such elements
                        // never match.
                        string sNodeAttr = xe.GetAttribute("CommandId").ToString();
                        foreach (string litem in lsNode)
                        {
                            if (sNodeAttr == litem)
                            {
                                bool bNotExit = false;
                                // Checks whether the attribute is present, because GetAttribute
                                // also returns "" for an absent attribute and the two cases are
                                // handled differently.
                                foreach (XmlAttribute xAttr in xe.Attributes)
                                {
                                    if (xAttr.LocalName == "Shortcuts")
                                    {
                                        bNotExit = true;
                                        break;
                                    }
                                }
                                string sCommand = GetNodeCommand(sNodeAttr);
                                if (bNotExit)
                                {
                                    string s1string = xe.GetAttribute("Shortcuts").ToString();
                                    if (s1string == "")
                                    {
                                        xe.Attributes["Shortcuts"].Value = sCommand;
                                    }
                                }
                                else
                                {
                                    XmlAttribute xAttribute = xmlDoc.CreateAttribute("Shortcuts");
                                    xe.SetAttributeNode(xAttribute);
                                    xe.Attributes["Shortcuts"].Value = sCommand;
                                }
                                iNodeInd++;
                            }
                        }
                    }
                    // Stops once as many matches as listed IDs have been counted; matches are
                    // counted per element, so a repeated CommandId also counts.
                    if (iNodeInd == lsNode.Count)
                        break;
                }
            }
            reader.Close();
            xmlDoc.Save(xmlPath);
        }

        /// <summary>
        /// Must stay in step with the list in ModifyLeftBarXml: an ID listed there without a case
        /// here gets an empty Shortcuts value.
        /// </summary>
        private string GetNodeCommand(string sNode)
        {
            if (sNode == "ID_OBJECTS_RAMP")
                return "PD";
            else if (sNode == "ID_OBJECTS_STAIRS")
                return "LT";
            else if(sNode == "ID_OBJECTS_RAILING")
                return "LGFS";
            else if(sNode == "ID_ROOF_FOOTPRINT")
                return "JXWD";
            else if(sNode == "ID_ROOF_EXTRUSION")
                return "LSWD";
            else if(sNode == "ID_OBJECTS_FLOOR")
                return "LB";
            else
                return "";

        }

        #endregion

        #region QuitDlgEvent

        /// <summary>
        /// listBox双击选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBox_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking an entry launches it directly, the same as pressing OK.
            clickOkOperation();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            clickOkOperation();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The countdown is stopped only if still running, then the form closes without writing
            // any registry value.
            if(stateTimer!= null&&m_bTimerDispose==false)
                KillbtnTimer();
            this.Close();
        }
        /// <summary>
        /// Builds the manifest path by replacing the ".dll" suffix: "TgUIApp.dll" gives
        /// m_sProdata\&lt;key&gt;\TgUIApp.addin. The manifest names the assembly in the exe
        /// folder's key subfolder and the application class to load.
        /// </summary>
        void creatAddinsText(string sVer, string sDllName)
        {
            string sStr;
            sStr = m_sExePath + "\\" + sVer + "\\" + sDllName;
            string sAddin = m_sProdata + "\\" + sVer + "\\"+sDllName.Substring(0,sDllName.Length-4)+".addin";
            
            //创建插件文本
            string inputText;
            inputText = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n";
            inputText += "<RevitAddIns>\r\n";
            inputText += "<AddIn Type=\"Application\">\r\n";
            inputText += "<Name>tangentUIApp</Name>\r\n";

            inputText += "<Assembly>";
            inputText += sStr ;
            inputText += "</Assembly>\r\n";
            inputText += "<AddInId>55543c37-1727-4331-87cc-cfc39d728640</AddInId>\r\n";
            inputText += "<FullClassName>TgUIApp.TgInsApp</FullClassName>\r\n";
            inputText += "<VendorId>Tangent</VendorId>\r\n";
            inputText += "<VendorDescription>www.vendor.example</VendorDescription>\r\n";
            inputText += "</AddIn>\r\n";
            inputText += "</RevitAddIns>\r\n";
            CreatTxt(sAddin, inputText);
        }
        #endregion

        #region 创建txt文件
        /// <summary>
        /// 创建txt文件
        /// </summary>
        /// <param name="newText">新建文件的路径</param>
        /// <param name="sInputTxt">新建文本文本</param>
        public static void CreatTxt(string newText, string sInputTxt)
        {
            // The first block leaves the file existing and empty, so the second write starts from
            // zero length instead of overwriting only the start of a longer old file. FileStream
            // does not create missing folders, so the manifest folder must already exist.
            using (System.IO.FileStream fs = new FileStream(newText, FileMode.OpenOrCreate, FileAccess.Write))
            {
                //将原来的 内容清空
                byte[] datas = System.Text.Encoding.UTF8.GetBytes("aaaa");
                fs.Write(datas, 0, datas.Length);
                fs.SetLength(0);//将 之前内容
                fs.Close();
            }

            using (System.IO.FileStream fs = new FileStream(newText, FileMode.OpenOrCreate, FileAccess.Write))
            {
                // Writes UTF-8 text; WriteLine adds one more line break after the text's own
                // trailing one.
                StreamWriter writer = new StreamWriter(fs, System.Text.Encoding.UTF8);
                writer.WriteLine(sInputTxt);
                writer.Flush();
                fs.Close();
            }
        }
        #endregion

        #region TimerEvent
        /// <summary>
        /// Runs on a thread-pool thread; the work is posted to the UI thread so the button and list
        /// are touched only there.
        /// </summary>
        private void TimerTheading(Object stateInfo)
        {
            BeginInvoke((MethodInvoker)TimerProcess);
        }

        void TimerProcess()
        {
            // For m_iSecondNum 10 the button reads "确定（10)"; each tick shows the value, then
            // decrements it.
            string btntext = "确定（" + m_iSecondNum + ")";
            this.btnOK.Text = btntext;
            this.btnOK.Invalidate();
            this.btnOK.Update();
            if (m_iSecondNum == 0)
            {
                KillbtnTimer();
                // The tick is handed to the UI thread, so the form and list box are touched there.
                // The timer is killed before the launch so that a second tick cannot start the host
                // twice.
                clickOkOperation();
                return;
            }

            m_iSecondNum--;//删除此语句就可以实现暂停动作
        }

        private void btnOKTimerStart()
        {
            // The first tick comes after 500 ms and the next ones every 1000 ms, so the launch
            // tick showing 0 comes about 10.5 s after start.
            stateTimer = new System.Threading.Timer(new System.Threading.TimerCallback(TimerTheading),
                                null, 500, 1000);
        }

        private void KillbtnTimer()
        {
            // Change with -1 for both times stops further callbacks before disposal; the flag then
            // tells the other callers the timer is gone.
            stateTimer.Change(-1, -1); //stop the timer
            stateTimer.Dispose();
            m_bTimerDispose = true;
        }

        /// <summary>
        /// 取消倒计时并且将按钮设置为默认
        /// </summary>
        private void KillbtnProcess()
        {
            // Resets the button text only while the countdown is still running; once it has
            // finished or been cancelled, clicks change nothing.
            if (stateTimer != null && m_bTimerDispose == false)
            {
                KillbtnTimer();
                string btntext = "确定";
                this.btnOK.Text = btntext;
                this.btnOK.Invalidate();
                this.btnOK.Update();
            }
        }

        /// <summary>
        /// Covers left clicks on the form's own surface; clicks on controls arrive through
        /// TimerChange_MouseDown, which the designer code wires to them.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            if (mevent.Button == MouseButtons.Left)
            {
                KillbtnProcess();
            }
        }

        /// <summary>
        /// 取消按钮的计时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="mevent"></param>
        private void TimerChange_MouseDown(object sender, System.Windows.Forms.MouseEventArgs mevent)
        {
            if (mevent.Button == MouseButtons.Left)
            {
                KillbtnProcess();
            }
        }

        private void ipbox_focus(object sender, System.EventArgs e)
        {
            // Focusing the address box cancels the countdown so typing an address is not cut short
            // by the automatic launch.
            KillbtnProcess();
        }
        #endregion

        #region RadioButtonChanged
        private void rbSingle_CheckedChanged(object sender, EventArgs e)
        {
            // Only toggles the address box; the chosen mode is written to the registry when the
            // launch runs.
            this.ipbox.Enabled = false;
        }

        private void rbNet_CheckedChanged(object sender, EventArgs e)
        {
            this.ipbox.Enabled = true;
        }

        private void rbTry_CheckedChanged(object sender, EventArgs e)
        {
            this.ipbox.Enabled = false;
        }
        #endregion
        #region KernelKernelFunction
        /// <summary>
        /// 此函数用于改写ini文件读写操作
        /// </summary>
        /// <param name="lpszSection">ini文件中的大节点名称</param>
        /// <param name="lpszKeyName">ini文件中的小节点名称</param>
        /// <param name="lpszString">修改后的值</param>
        /// <returns>成功返回非零，不成功返回0</returns>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        private static extern int WriteProfileString(string lpszSection, string lpszKeyName, string lpszString);

        /// <summary>
        /// 系统sendMessage函数重写   user32.dll
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="Msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int SendMessage(int hWnd, uint Msg, int wParam, int lParam);

        /// <summary>
        /// 字体库
        /// </summary>
        /// <param name="lpFileName"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("gdi32")]
        public static extern int AddFontResource(string lpFileName);

        /// <summary>
        /// 此函数用于改写ini文件读写操作
        /// </summary>
        /// <param name="section">ini文件中的大节点名称</param>
        /// <param name="key">ini文件中的小节点名称</param>
        /// <param name="val">修改后的值</param>
        /// <param name="filePath">ini文件的路径</param>
        /// <returns>成功返回非零，不成功返回0</returns>
        [DllImport("kernel32", SetLastError = true)]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// 此函数用于改写ini文件读写操作
        /// </summary>
        /// <param name="lpAppName">ini文件中的大节点名称</param>
        /// <param name="lpKeyName">要获取小节点名称</param>
        /// <param name="lpDefault">默认字符串有要指出的节点或关键字丢失</param>
        /// <param name="lpReturnedString">指定存放值的缓冲区</param>
        /// <param name="nSize">指定缓冲区大小</param>
        /// <param name="lpFileName">指定初始化文件的名字</param>
        /// <returns></returns>
          [DllImport("kernel32", SetLastError = true)]
          private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName,
              string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);
        #endregion

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container, if any, before the base form releases
            // its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TgStartDlg));
            this.listBox = new System.Windows.Forms.ListBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ipbox = new DorveVik.TgIPBox();
            this.rbSingle = new System.Windows.Forms.RadioButton();
            this.rbNet = new System.Windows.Forms.RadioButton();
            this.checkbox = new System.Windows.Forms.CheckBox();
            this.rbTry = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // listBox
            // 
            this.listBox.FormattingEnabled = true;
            this.listBox.ItemHeight = 12;
            this.listBox.Location = new System.Drawing.Point(12, 26);
            this.listBox.Name = "listBox";
            this.listBox.Size = new System.Drawing.Size(265, 84);
            this.listBox.TabIndex = 0;
            this.listBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TimerChange_MouseDown);
            this.listBox.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(113, 165);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            this.btnOK.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TimerChange_MouseDown);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(195, 165);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.btnCancel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TimerChange_MouseDown);
            // 
            // label
            // 
            this.label.AutoSize = true;
            this.label.Location = new System.Drawing.Point(10, 9);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(107, 12);
            this.label.TabIndex = 3;
            this.label.Text = "请选择Revit平台：";
            this.label.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TimerChange_MouseDown);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 140);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(125, 12);
            this.label2.TabIndex = 4;
            this.label2.Text = "服务器名称或IP地址：";
            this.label2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TimerChange_MouseDown);
            // 
            // ipbox
            // 
            this.ipbox.Location = new System.Drawing.Point(136, 138);
            this.ipbox.Name = "ipbox";
            this.ipbox.Size = new System.Drawing.Size(142, 17);
            this.ipbox.TabIndex = 5;
            this.ipbox.GotFocus += new System.EventHandler(this.ipbox_focus);
            // 
            // rbSingle
            // 
            this.rbSingle.Location = new System.Drawing.Point(80, 110);
            this.rbSingle.Name = "rbSingle";
            this.rbSingle.Size = new System.Drawing.Size(60, 19);
            this.rbSingle.TabIndex = 6;
            this.rbSingle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rbSingle.Text = "单机锁";
            this.rbSingle.CheckedChanged += new System.EventHandler(this.rbSingle_CheckedChanged);
            this.rbSingle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TimerChange_MouseDown);
            // 
            // rbNet
            // 
            this.rbNet.Location = new System.Drawing.Point(149, 110);
            this.rbNet.Name = "rbNet";
            this.rbNet.Size = new System.Drawing.Size(60, 19);
            this.rbNet.TabIndex = 7;
            this.rbNet.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rbNet.Text = "网络锁";
            this.rbNet.CheckedChanged += new System.EventHandler(this.rbNet_CheckedChanged);
            this.rbNet.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TimerChange_MouseDown);
            // 
            // checkbox
            // 
            this.checkbox.Location = new System.Drawing.Point(11, 167);
            this.checkbox.Name = "checkbox";
            this.checkbox.Size = new System.Drawing.Size(96, 19);
            this.checkbox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.checkbox.Text = "下次不再提示";
            this.checkbox.TabIndex = 8;
            this.checkbox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TimerChange_MouseDown);
            // 
            // rbTry
            // 
            this.rbTry.AutoSize = true;
            this.rbTry.Location = new System.Drawing.Point(11, 110);
            this.rbTry.Name = "rbTry";
            this.rbTry.Size = new System.Drawing.Size(60, 19);
            this.rbTry.TabIndex = 9;
            this.rbTry.TabStop = true;
            this.rbTry.Text = "试用版";
            this.rbTry.UseVisualStyleBackColor = true;
            this.rbTry.CheckedChanged += new System.EventHandler(this.rbTry_CheckedChanged);
            this.rbTry.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TimerChange_MouseDown);
            // 
            // TgStartDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(290, 195);
            this.Controls.Add(this.rbTry);
            this.Controls.Add(this.label);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.listBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ipbox);
            this.Controls.Add(this.rbSingle);
            this.Controls.Add(this.rbNet);
            this.Controls.Add(this.checkbox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "TgStartDlg";
            this.Text = "天正建筑软件V1.0 启动平台选择";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Every control except ipbox routes MouseDown to TimerChange_MouseDown; ipbox cancels the
        /// countdown through GotFocus instead.
        /// </summary>
        private System.Windows.Forms.ListBox listBox;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// The four text parts of this box are read and written as text1 to text4, and the box is
        /// enabled only in network mode.
        /// </summary>
        private TgIPBox ipbox;
        private System.Windows.Forms.RadioButton rbSingle;
        private System.Windows.Forms.RadioButton rbNet;
        private System.Windows.Forms.CheckBox checkbox;
        private System.Windows.Forms.RadioButton rbTry;

        #endregion
    }
}
