/*
 * A spin box control: a borderless text box holds an integer, and the up and down buttons parse
 * it, add or subtract iStep, and write the result back. Typed characters other than digits and
 * backspace are dropped, but text assigned through Text is not filtered. A disabled command button
 * on the left shows images supplied through SetBtnImage.
 */
using System;

using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace TgWinDoor
{
    public class TgSpinBtnGroup : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.TextBox m_EdtText;
        public ValdeFen.TgButton m_BtnCmd;
        public ValdeFen.TgButton m_BtnUp;
        public ValdeFen.TgButton m_BtnDown;

        /// <summary>
        /// Amount applied per click; with 10, up turns "25" into "35".
        /// </summary>
        public int iStep = 10;
        public TgSpinBtnGroup()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Empty or unparsable text counts as 0, so up from "" gives "10" with the default step.
        /// </summary>
        private string IncEdit(string strText)
        {
            int iNum = 0;
            try
            {
                iNum = int.Parse(strText);
            }
            catch
            {
                iNum = 0;
            }
            iNum+=iStep;
            return Convert.ToString(iNum);
        }
        /// <summary>
        /// Results can go negative, e.g. "5" down gives "-5", which still parses on the next click
        /// though a minus sign cannot be typed.
        /// </summary>
        private string DecEdit(string strText)
        {
            int iNum=0;
            try
            {
                iNum = int.Parse(strText);
            }
            catch
            {
                iNum = 0;
            }
            iNum-=iStep;
            return Convert.ToString(iNum);
        }
        public String Text
        {
            get { return (m_EdtText.Text); }
            set { m_EdtText.Text = value; }
        }
        private void m_BtnUp_Click(object sender, EventArgs e)
        {
            m_EdtText.Text = IncEdit(m_EdtText.Text);
        }

        private void m_BtnDown_Click(object sender, EventArgs e)
        {
            m_EdtText.Text = DecEdit(m_EdtText.Text);
        }
        /// <summary>
        /// Only the command button changes; the spin buttons keep their resource images.
        /// </summary>
        public void SetBtnImage(Image imgNormal,Image imgDown,Image imgMove)
        {
            m_BtnCmd.ImgUp = imgNormal;
            m_BtnCmd.ImgDown = imgDown;
            m_BtnCmd.ImgMove = imgMove;
        }

        /// <summary>
        /// Codes 48 to 57 are the digits '0' to '9' and 8 is backspace; anything else is marked
        /// handled so the text box never inserts it.
        /// </summary>
        private void m_EdtText_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                int KeyAscii = e.KeyChar;
                if (KeyAscii < 48 || KeyAscii > 57)
                {
                    if (KeyAscii != 8)
                    {
                        e.Handled = true;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The up and down buttons share column 90 and split the 21-pixel height into two 8-pixel
        /// halves.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_EdtText = new System.Windows.Forms.TextBox();
            this.m_BtnCmd = new ValdeFen.TgButton();
            this.m_BtnUp = new ValdeFen.TgButton();
            this.m_BtnDown = new ValdeFen.TgButton();
            this.SuspendLayout();
            // 
            // m_EdtText
            // 
            this.m_EdtText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_EdtText.Font = new System.Drawing.Font("SimSun", 8F);
            this.m_EdtText.Location = new System.Drawing.Point(47, 4);
            this.m_EdtText.Name = "m_EdtText";
            this.m_EdtText.Size = new System.Drawing.Size(40, 13);
            this.m_EdtText.TabIndex = 1;
            this.m_EdtText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_EdtText_KeyPress);
            // 
            // m_BtnCmd
            // 
            this.m_BtnCmd.BackColor = System.Drawing.Color.Transparent;
            this.m_BtnCmd.Enabled = false;
            this.m_BtnCmd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_BtnCmd.ForeColor = System.Drawing.Color.Transparent;
            this.m_BtnCmd.ImgDown = null;
            this.m_BtnCmd.ImgMove = null;
            this.m_BtnCmd.ImgUp = null;
            this.m_BtnCmd.Location = new System.Drawing.Point(2, 2);
            this.m_BtnCmd.Name = "m_BtnCmd";
            this.m_BtnCmd.Size = new System.Drawing.Size(42, 17);
            this.m_BtnCmd.TabIndex = 0;
            this.m_BtnCmd.UseVisualStyleBackColor = false;
            // 
            // m_BtnUp
            // 
            this.m_BtnUp.BackColor = System.Drawing.Color.Transparent;
            this.m_BtnUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_BtnUp.ForeColor = System.Drawing.Color.Transparent;
            this.m_BtnUp.ImgDown = WinDoorRes.SpringUpMove;
            this.m_BtnUp.ImgMove = WinDoorRes.SpringUp;
            this.m_BtnUp.ImgUp = WinDoorRes.SpringUp;
            this.m_BtnUp.Location = new System.Drawing.Point(90, 2);
            this.m_BtnUp.Name = "m_BtnUp";
            this.m_BtnUp.Size = new System.Drawing.Size(34, 8);
            this.m_BtnUp.TabIndex = 2;
            this.m_BtnUp.UseVisualStyleBackColor = true;
            this.m_BtnUp.Click += new System.EventHandler(this.m_BtnUp_Click);
            // 
            // m_BtnDown
            // 
            this.m_BtnDown.BackColor = System.Drawing.Color.Transparent;
            this.m_BtnDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_BtnDown.ForeColor = System.Drawing.Color.Transparent;
            this.m_BtnDown.ImgDown = WinDoorRes.SpringDownMove;
            this.m_BtnDown.ImgMove = WinDoorRes.SpringDown;
            this.m_BtnDown.ImgUp = WinDoorRes.SpringDown;
            this.m_BtnDown.Location = new System.Drawing.Point(90, 11);
            this.m_BtnDown.Name = "m_BtnDown";
            this.m_BtnDown.Size = new System.Drawing.Size(34, 8);
            this.m_BtnDown.TabIndex = 3;
            this.m_BtnDown.UseVisualStyleBackColor = true;
            this.m_BtnDown.Click += new System.EventHandler(this.m_BtnDown_Click);
            // 
            // TgSpinBtnGroup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.m_BtnDown);
            this.Controls.Add(this.m_BtnUp);
            this.Controls.Add(this.m_EdtText);
            this.Controls.Add(this.m_BtnCmd);
            this.Name = "TgSpinBtnGroup";
            this.Size = new System.Drawing.Size(126, 21);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
