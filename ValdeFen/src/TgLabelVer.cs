using System.Drawing;
using System.Windows.Forms;

namespace ValdeFen
{
    /// <summary>
    /// 竖排文字标签：sVerText 自上而下竖向绘制
    /// </summary>
    public class TgLabelVer : Label
    {
        private string m_sVerText = "";

        public string sVerText
        {
            get { return m_sVerText; }
            set
            {
                m_sVerText = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            using (StringFormat sf = new StringFormat(StringFormatFlags.DirectionVertical))
            using (Brush br = new SolidBrush(ForeColor))
            {
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;
                pe.Graphics.DrawString(m_sVerText, Font, br, ClientRectangle, sf);
            }
        }
    }
}
