using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValdeFen
{
    /// <summary>
    /// TgDlg 的皮肤框架：无边框的顶层窗体，内窗 TgDlg (TopLevel=false) 放在 (3,16)，
    /// 框架比内窗宽 6、高 19。顶部 16 像素为标题栏，显示内窗标题，按住可拖动。
    /// </summary>
    public class TgSkinDlg : Form
    {
        private TgDlg m_Dlg;
        private bool m_bResizeEnable;
        private bool m_bSetHide;
        private bool m_bDrag;       //是否正在拖动标题栏
        private Point m_ptDrag;     //拖动时按下的位置

        public bool ResizeEnable
        {
            get { return m_bResizeEnable; }
            set { m_bResizeEnable = value; }
        }

        /// <summary>
        /// 为 true 时关闭框架只隐藏不关闭
        /// </summary>
        public bool bSetHide
        {
            get { return m_bSetHide; }
            set { m_bSetHide = value; }
        }

        public TgSkinDlg(TgDlg dlg)
        {
            m_Dlg = dlg;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.ShowInTaskbar = false;
            this.DoubleBuffered = true;
            this.BackColor = Color.FromArgb(214, 214, 214);
            this.Controls.Add(dlg);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            //内窗跟随框架大小
            m_Dlg.SkinReSize = true;
            m_Dlg.Size = new Size(Width - 6, Height - 19);
            m_Dlg.SkinReSize = false;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Mono 的模态循环会禁用所有已打开的窗体，内窗也在其中
            m_Dlg.Enabled = true;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (m_bSetHide)
            {
                e.Cancel = true;
                Hide();
            }
            else if (!e.Cancel && !m_Dlg.IsDisposed)
            {
                //一并关闭内窗，其 FormClosing 照常执行
                m_Dlg.Enabled = true;
                ((Form)m_Dlg).Close();
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            Graphics g = pe.Graphics;
            using (Brush brCaption = new SolidBrush(Color.FromArgb(58, 110, 165)))
            {
                g.FillRectangle(brCaption, 0, 0, Width, 16);
            }
            g.DrawString(m_Dlg.Text, Font, Brushes.White, 3, 2);
            g.DrawRectangle(Pens.DimGray, 0, 0, Width - 1, Height - 1);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left && e.Y < 16)
            {
                m_bDrag = true;
                m_ptDrag = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_bDrag)
            {
                Location = new Point(Left + e.X - m_ptDrag.X, Top + e.Y - m_ptDrag.Y);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            m_bDrag = false;
        }
    }
}
