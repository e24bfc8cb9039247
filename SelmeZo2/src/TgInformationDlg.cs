/*
 * Modal about dialog around TgInformationPage; only the OK button sets bSet, so closing the window
 * any other way leaves bSet and bStartExe false.
 */
using System;
using ValdeFen;

namespace SelmeZo
{
    /// <summary>
    /// 关于对话框 (模态)：承载 TgInformationPage；确定后 bSet 为真，bStartExe 为 "显示启动对话框" 的勾选
    /// </summary>
    public class TgInformationDlg : TgDlg
    {
        public bool bSet = false;
        public bool bStartExe = false;

        public TgInformationDlg()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            bSet = true;
            bStartExe = page.bStartExe;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.page = new TgInformationPage();
            this.btnOK = new TgButton(ValdeFen.Properties.Resources.确定按键正常, ValdeFen.Properties.Resources.确定按键经过, ValdeFen.Properties.Resources.确定按键按下);
            this.page.Location = new System.Drawing.Point(0, 0);
            this.page.Name = "page";
            this.page.Size = new System.Drawing.Size(300, 245);
            this.btnOK.Location = new System.Drawing.Point(245, 250);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(43, 19);
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            this.ClientSize = new System.Drawing.Size(300, 276);
            this.Controls.Add(this.page);
            this.Controls.Add(this.btnOK);
            this.Name = "TgInformationDlg";
            this.Text = "关于";
        }

        private TgInformationPage page;
        private TgButton btnOK;
    }
}
