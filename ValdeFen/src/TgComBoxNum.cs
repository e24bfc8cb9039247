/*
 * Numeric combo box built on TgCombox. On the first focus it remembers the current text. When
 * focus leaves, or Escape or Return is pressed, it removes every character except digits, '-' and
 * '.', rounds the rest to an int and writes it back. Empty input becomes "0", and text that fails
 * to parse or falls outside the int range reverts to the remembered text. A first-focus flag pairs
 * each focus with one commit, and afterwards focus is handed to the parent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace ValdeFen
{
    /// <summary>
    /// 下拉框类，可直接显示字符，坐标(要求只能输入数字)
    /// </summary>
    public class TgComBoxNum : TgCombox
    {
        private IContainer components = null;

        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Both keys commit through the same path as losing focus.
            if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Return)
            {
                this.OnLeave(EventArgs.Empty);
            }
        }

        private string sText;
        private bool bFirst;
        public TgComBoxNum()
        {
            InitializeComponent();
            bFirst = true;

            #region 数据
            this.sText = "";
            #endregion
        }
        protected override void OnGotFocus(EventArgs e)
        {
            // Only the first focus since the last commit records the fallback text, so later focus
            // events before a commit keep the original value.
            if (bFirst)
            {
                this.sText = this.Text;
                this.bFirst = false;
            }
        }
        protected override void OnLeave(EventArgs e)
        {
            // The flag makes any second call do nothing, including the Leave raised when focus
            // moves to the parent below.
            if (!bFirst)
            {
                bFirst = true;
                string szText = this.Text;
                string szOrigin = szText;
                decimal iNum;
                // Each outer pass removes at most the first disallowed character, and there are as
                // many passes as characters, so all of them go: "a1b2" becomes "1b2", then "12".
                for (int i = 0; i < szOrigin.Length; i++)
                {
                    for (int j = 0; j < szText.Length; j++)
                    {
                        if (szText[j].Equals('-') || szText[j].Equals('0') || szText[j].Equals('1') || szText[j].Equals('2') ||
                            szText[j].Equals('3') || szText[j].Equals('4') || szText[j].Equals('5') || szText[j].Equals('6') ||
                            szText[j].Equals('7') || szText[j].Equals('8') || szText[j].Equals('9') || szText[j].Equals('.'))
                        {
                            continue;
                        }
                        szText = szText.Remove(j, 1);
                        break;
                    }
                }
                if (szText.Length == 0)
                {
                    this.Text = "0";
                }
                else if (decimal.TryParse(szText, out iNum) && decimal.Round(iNum) >= int.MinValue && decimal.Round(iNum) <= int.MaxValue)
                {
                    // Convert.ToInt32 rounds half to even, the same as decimal.Round in the range
                    // check: "12.7" shows 13 and "2.5" shows 2.
                    int iShowNum = Convert.ToInt32(iNum);
                    this.Text = iShowNum.ToString();
                }
                else
                {
                    // Text such as "1-2" or "1.2.3" contains only allowed characters but fails to
                    // parse, so it reverts.
                    this.Text = this.sText;
                }
                base.OnLeave(e);
                IntPtr iCurrent = this.Parent.Handle;
                this.Parent.Focus();

            }
        }
        /// <summary>
        /// 重写onpaint函数
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

    }
}
