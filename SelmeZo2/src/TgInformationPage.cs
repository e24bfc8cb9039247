/*
 * Builds an information tab page that shows fixed product details, an icon, and edition and
 * startup settings read from the local machine registry. The constructor creates the controls
 * first, then loads the first .ico file it finds and reads two registry values through
 * getRegeditData. The checkbox state is exposed to callers through bStartExe, and the icon is
 * drawn whenever the picture box repaints.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Security;
using System.Reflection;
using System.IO;
using ValdeFen;
using System.Windows.Forms;
using TgSaveDataLib;
using TgSaveDataClass;
using Autodesk.Revit.UI;
using TgWallImageRepository;
using TgWallCornerImageRepository;

namespace SelmeZo
{
    /// <summary>
    /// TgInformationPage 的摘要说明。
    /// </summary>
    public class TgInformationPage : TgTabPage
    {
        /// <summary>
        /// Stays null when no .ico file is found, and then picbox_Paint draws nothing.
        /// </summary>
        Image img;

        private System.ComponentModel.Container components = null;

        TgLabel label1;
        TgLabel label2;
        TgLabel label3;
        TgLabel label4;
        TgLabel label5;
        TgLabel label6;
        TgLabel label7;
        TgLabel label8;
        TgLabel label9;
        TgLabel label10;
        TgLabel label11;
        TgLabel label12;
        TgLabel label13;
        TgLabel label14;
        TgLabel label15;
        TgCheckBox checkbox;
        TgPictureBox picbox;
        /// <summary>
        /// Starts out as set by the pMode registry value in the constructor, and changes when the
        /// user toggles the checkbox.
        /// </summary>
        public bool bStartExe
        {
            get { return checkbox.Checked; }
        }
        public TgInformationPage()
        {
            // 该调用是 Windows.Forms 设计器所必需的。
            InitializeComponent();

            img = null;

            string str = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Calling GetDirectoryName twice gives the parent of the assembly's folder. For
            // example, C:\App\bin\x.dll gives C:\App.
            str = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(str));
            // Only the first match is used, and GetFiles does not promise any order.
            string[] paths = Directory.GetFiles(str, "*.ico");
            if (paths.Length > 0)
            {
                if (File.Exists(paths[0]))
                {
                    img = Image.FromFile(paths[0]);
                }
            }

            string ver = "1.0";
            string path = @"SOFTWARE\Tangent\TRArch\" + ver + @"\License";
            // The default of 0 remains if the key or value is missing or cannot be read, so the
            // checkbox ends up checked.
            uint dwValue = 0;
            getRegeditData(Microsoft.Win32.Registry.LocalMachine, "pMode", path, ref dwValue);
            if (dwValue == 0)
            {
                checkbox.Checked = true;
            }
            else
            {
                checkbox.Checked = false;
            }

            // dwValue is not reset here, so if Mode is absent, the number left over from pMode
            // picks the edition text.
            getRegeditData(Microsoft.Win32.Registry.LocalMachine, "Mode", path, ref dwValue);
            if (dwValue == 1)
            {
                label2.Text = "单机版";
            }
            else if (dwValue == 2)
            {
                label2.Text = "网络版";
            }
            else
            {
                label2.Text = "试用版";
            }
        }

        private void picbox_Paint(object sender, PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;

            if (img != null)
            {
                // Draws into a 32 by 32 area, which matches the picture box size.
                TgUtility.FillRegionImage(ref g, img, 0, 0, 32, 32, 0, 0, 32, 32);
            }
        }

        /// <summary>
        /// Reads the value's text and parses it as UInt16. Any failure, including a non-numeric
        /// value or one above 65535, is swallowed and leaves sget unchanged.
        /// </summary>
        void getRegeditData(Microsoft.Win32.RegistryKey Reg, string sValue, string sPath, ref uint sget)
        {
            try
            {
                Microsoft.Win32.RegistryKey Key = Reg.OpenSubKey(sPath);
                if (Key == null) return;
                try
                {
                    Object theValue = Key.GetValue(sValue);
                    if (theValue != null)
                        sget = Convert.ToUInt16(theValue.ToString());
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
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose, not from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.label1 = new TgLabel();
            this.label2 = new TgLabel();
            this.label3 = new TgLabel();
            this.label4 = new TgLabel();
            this.label5 = new TgLabel();
            this.label6 = new TgLabel();
            this.label7 = new TgLabel();
            this.label8 = new TgLabel();
            this.label9 = new TgLabel();
            this.label10 = new TgLabel();
            this.label11 = new TgLabel();
            this.label12 = new TgLabel();
            this.label13 = new TgLabel();
            this.label14 = new TgLabel();
            this.label15 = new TgLabel();
            this.checkbox = new TgCheckBox();
            this.picbox = new TgPictureBox();

            this.label1.AutoSize = false;
            this.label1.Location = new System.Drawing.Point(58, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(210, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "TR天正建筑软件 TR-Arch V1.0";

            this.label2.AutoSize = false;
            this.label2.Location = new System.Drawing.Point(102, 53);
            this.label2.Name = "label";
            this.label2.Size = new System.Drawing.Size(69, 23);
            this.label2.TabIndex = 3;

            this.label3.AutoSize = false;
            this.label3.Location = new System.Drawing.Point(23, 88);
            this.label3.Name = "label";
            this.label3.Size = new System.Drawing.Size(55, 23);
            this.label3.TabIndex = 3;
            this.label3.Text = "版本：";

            this.label4.AutoSize = false;
            this.label4.Location = new System.Drawing.Point(93, 88);
            this.label4.Name = "label";
            this.label4.Size = new System.Drawing.Size(55, 23);
            this.label4.TabIndex = 3;
            this.label4.Text = "V1.0";

            this.label5.AutoSize = false;
            this.label5.Location = new System.Drawing.Point(163, 88);
            this.label5.Name = "label";
            this.label5.Size = new System.Drawing.Size(105, 23);
            this.label5.TabIndex = 3;
            this.label5.Text ="Beta1507081700";

            this.label6.AutoSize = false;
            this.label6.Location = new System.Drawing.Point(23, 115);
            this.label6.Name = "label";
            this.label6.Size = new System.Drawing.Size(55, 23);
            this.label6.TabIndex = 3;
            this.label6.Text = "网址：";

            this.label7.AutoSize = false;
            this.label7.Location = new System.Drawing.Point(93, 115);
            this.label7.Name = "label";
            this.label7.Size =  new System.Drawing.Size(187, 23);
            this.label7.TabIndex = 3;
            this.label7.Text = "http://www.vendor-site.example/";

            this.label8.AutoSize = false;
            this.label8.Location = new System.Drawing.Point(23, 142);
            this.label8.Name = "label";
            this.label8.Size = new System.Drawing.Size(55, 23);
            this.label8.TabIndex = 3;
            this.label8.Text = "邮件：";

            this.label9.AutoSize = false;
            this.label9.Location = new System.Drawing.Point(93, 142);
            this.label9.Name = "label";
            this.label9.Size = new System.Drawing.Size(166, 23);
            this.label9.TabIndex = 3;
            this.label9.Text = "info@vendor-site.example";

            this.label10.AutoSize = false;
            this.label10.Location = new System.Drawing.Point(23, 168);
            this.label10.Name = "label";
            this.label10.Size = new System.Drawing.Size(55, 23);
            this.label10.TabIndex = 3;
            this.label10.Text = "电话：";

            this.label11.AutoSize = false;
            this.label11.Location = new System.Drawing.Point(93, 168);
            this.label11.Name = "label";
            this.label11.Size = new System.Drawing.Size(130, 23);
            this.label11.TabIndex = 3;
            this.label11.Text = "(000)00000000,00";

            this.label12.AutoSize = false;
            this.label12.Location = new System.Drawing.Point(23, 193);
            this.label12.Name = "label";
            this.label12.Size = new System.Drawing.Size(55, 23);
            this.label12.TabIndex = 3;
            this.label12.Text = "传真：";

            this.label13.AutoSize = false;
            this.label13.Location = new System.Drawing.Point(93, 193);
            this.label13.Name = "label";
            this.label13.Size = new System.Drawing.Size(130, 23);
            this.label13.TabIndex = 3;
            this.label13.Text = "(000)00000001";

            this.label14.AutoSize = false;
            this.label14.Location = new System.Drawing.Point(23, 217);
            this.label14.Name = "label";
            this.label14.Size = new System.Drawing.Size(70, 23);
            this.label14.TabIndex = 3;
            this.label14.Text = "版权所有：";

            this.label15.AutoSize = false;
            this.label15.Location = new System.Drawing.Point(93, 217);
            this.label15.Name = "label";
            this.label15.Size = new System.Drawing.Size(66, 23);
            this.label15.TabIndex = 3;
            this.label15.Text = "天正公司";

            this.checkbox.Location = new System.Drawing.Point(175, 217);
            this.checkbox.Name = "checkbox";
            this.checkbox.Size = new System.Drawing.Size(115, 19);
            this.checkbox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.checkbox.Text = "显示启动对话框";
            this.checkbox.TabIndex = 17;

            this.picbox.Location = new System.Drawing.Point(24, 40);
            this.picbox.Name = "picbox";
            this.picbox.Size = new System.Drawing.Size(32, 32);
            this.picbox.TabIndex = 18;
            this.picbox.Paint += new System.Windows.Forms.PaintEventHandler(this.picbox_Paint);

            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.checkbox);
            this.Controls.Add(this.picbox);

            this.BackColor = System.Drawing.Color.FromArgb(214, 214, 214);
        }
        #endregion
    }
}
