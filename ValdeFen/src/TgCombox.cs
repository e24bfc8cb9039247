/*
 * Flat combo box with a fixed 9-point SimSun font. When bText is true, it widens its dropdown list
 * and sets its height to fit the items each time the list opens. Subclasses turn this sizing off
 * by clearing bText.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

//下拉框类，可直接显示字符，坐标
namespace ValdeFen
{
    public class TgCombox : ComboBox
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 基类：该下拉框可显示中文
        /// </summary>
        public TgCombox()
        {
            InitializeComponent();

            #region 初始化字体属性
            bIsText = true;
            #endregion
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
            this.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.AutoSize = false;
            this.DoubleBuffered = true;
        }

        private bool bIsText;
        /// <summary>
        /// When false, OnDropDown leaves DropDownWidth and DropDownHeight as they are.
        /// </summary>
        public bool bText
        {
            get { return this.bIsText; }
            set { this.bIsText = value; }
        }
        #endregion

        /// <summary>
        /// 重写onpaint函数
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        protected override void OnDropDown(System.EventArgs e)
        {
            if (bIsText)
            {
                //下拉框的宽度
                int iDropDownWidth = this.Width;
                string sText = "";
                for (int i = 0; i < this.Items.Count; i++)
                {
                    sText = this.Items[i].ToString();
                    // Keeps the larger of the running width and the item's
                    // TgUtility.GetTextShowLength result plus 30, starting from the control's own
                    // width. For example, a width of 100 with items giving 80 and 120 ends at 150;
                    // the list is never narrower than the box.
                    iDropDownWidth = (iDropDownWidth > TgUtility.GetTextShowLength(sText, 9f, this, true) + 30) ? iDropDownWidth : TgUtility.GetTextShowLength(sText, 9f, this, true) + 30;
                }
                this.DropDownWidth = iDropDownWidth;
                // Shows at most 8 rows before scrolling, e.g. 12 items give a height of 8 ×
                // ItemHeight; an empty list gets the height of one row.
                this.DropDownHeight = (this.Items.Count > 8) ? this.ItemHeight * 8 : Math.Max(1, this.Items.Count) * this.ItemHeight;
            }
            // Sizes are set before the base raises DropDown, so the list opens with them.
            base.OnDropDown(e);
        }
    }

}
