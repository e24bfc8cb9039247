/*
 * A numeric text box for column height keeps the text it had on first focus. When focus leaves, it
 * strips every character except digits, '-' and '.', and reformats the value to one decimal place.
 * The remembered text comes back if the result is empty, cannot be parsed, or rounds to zero.
 * Focus then moves to the parent control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValdeFen;

namespace SelmeZo
{
    public class TgColHeightTextBox : TgTextBoxNum
    {
        /// <summary>
        /// sText holds the text captured when editing began, and bSubFirst is true when no edit is
        /// in progress.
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

        public TgColHeightTextBox()
        {
            // 该调用是设计器所必需的。
            bSubFirst = true;
            sText = "";
            InitializeComponent();
        }

        /// <summary>
        /// 当文本框获得焦点时触发。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Only the first GotFocus of an edit records the text, so repeated focus events before
            // Leave keep the original value.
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
                    // Each outer pass removes at most one disallowed character, and foreach runs
                    // once per character of the original string, so all of them are removed:
                    // "12a3mm" becomes "123".
                    for (int i = 0; i < sTextSub.Length; i++)
                    {
                        if (sTextSub[i].Equals('-') || sTextSub[i].Equals('0') || sTextSub[i].Equals('1')
                            || sTextSub[i].Equals('2') || sTextSub[i].Equals('3') || sTextSub[i].Equals('4')
                            || sTextSub[i].Equals('5') || sTextSub[i].Equals('6') || sTextSub[i].Equals('7')
                            || sTextSub[i].Equals('8') || sTextSub[i].Equals('9') || sTextSub[i].Equals('.'))
                            continue;
                        else
                        {
                            sTextSub = sTextSub.Remove(i, 1);
                            break;
                        }
                    }
                }
                if (sTextSub.Length == 0)
                    this.Text = sText;
                else
                {
                    decimal decValue;
                    // Valid input is shown with one decimal, so "12.345" becomes "12.3". Input
                    // such as "1-2" fails to parse and restores the saved text.
                    if (decimal.TryParse(sTextSub, out decValue))
                    {
                        double dTextSub = Convert.ToDouble(decValue);
                        base.Text = dTextSub.ToString("f1");
                    }
                    else
                        base.Text = sText;
                }

                sTextSub = base.Text;
                double dText;
                double.TryParse(sTextSub, out dText);
                // The rounded value is checked, so "0.4" and even "0.5" (rounded to even) restore
                // the saved text, while "0.6" stays as "0.6" and "-3.0" is kept.
                if (Math.Round(dText) == 0)
                    base.Text = sText;
            }
            bFlag = true;
            base.OnLeave(e);
            if (this.Parent != null)
            {
                //不然会导致异常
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
