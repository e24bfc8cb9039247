/*
 * Combo box that keeps TgCombox's flat style and font but clears bText, so its dropdown is not
 * resized to fit item text; painting is left to the base.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;

//下拉框类，可直接显示字符，坐标
namespace ValdeFen
{
    public class TgComboxColor : TgCombox
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 基类：该下拉框可显示中文
        /// </summary>
        public TgComboxColor()
        {
            InitializeComponent();

            #region 初始化字体属性
            // Runs after the base constructor has set the flag to true, so this value is the one
            // in effect.
            bText = false;
            #endregion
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
