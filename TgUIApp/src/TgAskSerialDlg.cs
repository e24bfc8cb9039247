/*
 * Trial notice with one label and an OK button that closes it. The caller sets the text through
 * one of the two SetRemainderTime overloads before showing it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ValdeFen;

namespace TgUIApp
{
    /// <summary>
    /// 试用版提示框：显示剩余试用时间或试用期已结束。只作提示，确定或 Esc 即关闭。
    /// </summary>
    public class TgAskSerialDlg : TgDlg
    {
        public TgAskSerialDlg()
        {
            InitializeComponent();
        }

        //剩余试用时间(秒)，以小时显示
        public void SetRemainderTime(double dSecond)
        {
            // Seconds are divided by 3600 and shown to one decimal, so 5400 gives 1.5.
            this.label.Text = string.Format("试用版剩余时间：{0:F1} 小时", dSecond / 3600);
        }

        //试用期已结束
        public void SetRemainderTime()
        {
            this.label.Text = "试用期已结束，请购买正式版本。";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.label = new TgLabel();
            this.btnOK = new TgButton(ValdeFen.Properties.Resources.确定按键正常, ValdeFen.Properties.Resources.确定按键经过, ValdeFen.Properties.Resources.确定按键按下);
            this.label.AutoSize = false;
            this.label.Location = new System.Drawing.Point(12, 14);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(236, 36);
            this.label.TabIndex = 0;
            this.btnOK.Location = new System.Drawing.Point(205, 58);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(43, 19);
            this.btnOK.TabIndex = 1;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            this.AcceptButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(260, 88);
            this.Controls.Add(this.label);
            this.Controls.Add(this.btnOK);
            this.Name = "TgAskSerialDlg";
            this.Text = "试用版";
        }

        private TgLabel label;
        private TgButton btnOK;
    }
}
