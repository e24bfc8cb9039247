/*
 * A combo box variant that applies the same focus-session logic but keeps only positive whole
 * numbers. It remembers the text on first focus, strips characters other than digits, '-' and '.',
 * and rounds to an integer. It restores the remembered text for empty, unparsable, out-of-range,
 * zero or negative input, and then moves focus to the parent control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using ValdeFen;
using Autodesk.Revit.DB;

namespace SelmeZo
{
    public class TgComboxOverZero : TgCombox
    {
        /// <summary>
        /// sText is the text captured at the start of an edit, and bSubFirst is true when no edit
        /// is in progress.
        /// </summary>
        private string sText;
        private bool bSubFirst;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        public TgComboxOverZero()
        {
            // 该调用是设计器所必需的。
            InitializeComponent();
            bSubFirst = true;
            sText = "";
        }

        /// <summary>
        /// 当文本框获得焦点时触发。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Only the first GotFocus of an edit records the text, so focus events that arrive
            // before Leave keep the original value.
            if (bSubFirst)
            {
                sText = base.Text;
                bSubFirst = false;
            }
        }

        /// <summary>
        /// 当文本框离开焦点时触发。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLeave(EventArgs e)
        {
            if (!bSubFirst)
            {
                bSubFirst = true;
                string sTextSub = base.Text;
                //循环删除除数字和小数点以外的类型
                foreach (char c in sTextSub)
                {
                    // Removes at most one disallowed character per outer pass, with one pass per
                    // original character, so "3 pcs" becomes "3".
                    for (int i = 0; i < sTextSub.Length; i++)
                    {
                        if (sTextSub[i].Equals('-') || sTextSub[i].Equals('0') || sTextSub[i].Equals('1')
                            || sTextSub[i].Equals('2') || sTextSub[i].Equals('3') || sTextSub[i].Equals('4')
                            || sTextSub[i].Equals('5') || sTextSub[i].Equals('6') || sTextSub[i].Equals('7')
                            || sTextSub[i].Equals('8')  || sTextSub[i].Equals('9') || sTextSub[i].Equals('.'))
                            continue;
                        else
                        {
                            sTextSub = sTextSub.Remove(i, 1);
                            break;
                        }
                    }
                }
                // Empty text becomes "0", which the final positive check then replaces with sText,
                // so empty input never survives.
                if (sTextSub.Length == 0)
                    this.Text = "0";
                else
                {
                    decimal decValue;
                    // The range check on the rounded value stops Convert.ToInt32 from overflowing.
                    // That conversion rounds halves to even, so "2.5" gives 2 and "3.5" gives 4.
                    if (decimal.TryParse(sTextSub, out decValue) && decimal.Round(decValue) >= int.MinValue && decimal.Round(decValue) <= int.MaxValue)
                    {
                        int dTextSub = Convert.ToInt32(decValue);
                        base.Text = dTextSub.ToString();
                    }
                    else
                        base.Text = sText;
                }

                sTextSub = base.Text;
                int nText;
                // Zero, negative and non-numeric values restore the text captured on focus.
                if (!int.TryParse(sTextSub, out nText) || nText <= 0)
                    base.Text = sText;
            }
            base.OnLeave(e);
            if (this.Parent != null)
            {
                // Reading Handle creates the parent's window handle if needed before focus is
                // moved to the parent.
                IntPtr h = this.Parent.Handle;

                this.Parent.Focus();
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }
    }
}
