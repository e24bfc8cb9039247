using System.Drawing;
using System.Windows.Forms;

namespace JalveFen
{
    /// <summary>
    /// 进度窗口: 提示文字与进度条
    /// </summary>
    public class ShowProgressForm : System.Windows.Forms.Form
    {
        private Label m_tipLabel;
        private ProgressBar m_progressBar;

        public ShowProgressForm()
        {
            InitializeComponent();
        }

        public void SetProgressRange(int iMin, int iMax)
        {
            m_progressBar.Minimum = iMin;
            m_progressBar.Maximum = iMax;
            m_progressBar.Value = iMin;
        }

        // 进度前进 iStep, 不超过最大值
        public void UpdateProgress(int iStep)
        {
            m_progressBar.Value = System.Math.Min(m_progressBar.Maximum, m_progressBar.Value + iStep);
            Application.DoEvents();
        }

        public void ShowTipText(string sText)
        {
            m_tipLabel.Text = sText;
            Application.DoEvents();
        }

        private void InitializeComponent()
        {
            this.m_tipLabel = new Label();
            this.m_progressBar = new ProgressBar();
            this.SuspendLayout();
            this.m_tipLabel.Location = new Point(12, 9);
            this.m_tipLabel.Size = new Size(360, 20);
            this.m_progressBar.Location = new Point(12, 34);
            this.m_progressBar.Size = new Size(360, 23);
            this.ClientSize = new Size(384, 69);
            this.Controls.Add(this.m_tipLabel);
            this.Controls.Add(this.m_progressBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}
