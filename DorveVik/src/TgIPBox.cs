using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorveVik
{
    /// <summary>
    /// IP地址输入框，四段数字以点分隔
    /// </summary>
    public class TgIPBox : UserControl
    {
        private TextBox[] m_arTexts = new TextBox[4];

        public TgIPBox()
        {
            for (int i = 0; i < 4; i++)
            {
                TextBox txt = new TextBox();
                txt.BorderStyle = BorderStyle.None;
                txt.MaxLength = 3;
                txt.TextAlign = HorizontalAlignment.Center;
                // Segments sit 35 px apart: box i spans x from 35i+2 to 35i+30, and its dot fills
                // 35i+30 to 35i+35.
                txt.Location = new Point(i * 35 + 2, 1);
                txt.Size = new Size(28, 15);
                txt.KeyPress += new KeyPressEventHandler(Text_KeyPress);
                txt.GotFocus += new EventHandler(Text_GotFocus);
                m_arTexts[i] = txt;
                this.Controls.Add(txt);
                if (i < 3)
                {
                    Label dot = new Label();
                    dot.Text = ".";
                    dot.Location = new Point(i * 35 + 30, 1);
                    dot.Size = new Size(5, 15);
                    this.Controls.Add(dot);
                }
            }
            this.BackColor = SystemColors.Window;
            this.BorderStyle = BorderStyle.FixedSingle;
        }

        public string text1 { get { return m_arTexts[0].Text; } set { m_arTexts[0].Text = value; } }
        public string text2 { get { return m_arTexts[1].Text; } set { m_arTexts[1].Text = value; } }
        public string text3 { get { return m_arTexts[2].Text; } set { m_arTexts[2].Text = value; } }
        public string text4 { get { return m_arTexts[3].Text; } set { m_arTexts[3].Text = value; } }

        //只允许输入数字
        private void Text_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Backspace is let through so digits can still be deleted; every other non-digit key
            // is swallowed.
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != '\b')
                e.Handled = true;
        }

        //内部输入框获得焦点时通知使用者
        private void Text_GotFocus(object sender, EventArgs e)
        {
            // Forwarded so that handlers on this control's GotFocus run when focus lands in any
            // segment box.
            OnGotFocus(e);
        }
    }
}
