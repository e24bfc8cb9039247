namespace ValdeFen
{
    partial class TgFloatPromptDlg
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TextBox m_EditInput;
        private System.Windows.Forms.Label m_StcPrompt;

        private void InitializeComponent()
        {
            this.m_EditInput = new System.Windows.Forms.TextBox();
            this.m_StcPrompt = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_EditInput
            // 
            this.m_EditInput.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_EditInput.Location = new System.Drawing.Point(44, 1);
            this.m_EditInput.Name = "m_EditInput";
            this.m_EditInput.Size = new System.Drawing.Size(48, 14);
            this.m_EditInput.TabIndex = 0;
            // 
            // m_StcPrompt
            // 
            this.m_StcPrompt.AutoSize = true;
            this.m_StcPrompt.Location = new System.Drawing.Point(6, 2);
            this.m_StcPrompt.Name = "m_StcPrompt";
            this.m_StcPrompt.Size = new System.Drawing.Size(29, 12);
            this.m_StcPrompt.TabIndex = 1;
            this.m_StcPrompt.Text = "提示";
            // 
            // TgFloatPromptDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(102, 16);
            this.ControlBox = false;
            this.Controls.Add(this.m_StcPrompt);
            this.Controls.Add(this.m_EditInput);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TgFloatPromptDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "TgFloatPromptDlg";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TgFloatPromptDlg_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.TgFloatPromptDlg_FormClosed);
            this.LocationChanged += new System.EventHandler(this.TgFloatPromptDlg_LocationChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
