/*
 * A CheckBox with double buffering turned on; its paint override only calls the base, so it draws
 * as a standard check box.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace ValdeFen
{
    public class TgCheckBox : CheckBox
    {
        private System.ComponentModel.IContainer components = null;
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
            this.DoubleBuffered = true;
        }

        public TgCheckBox()
        {
            // Construction only runs the designer setup, which creates the container that Dispose
            // releases and enables double buffering.
            InitializeComponent();

        }


        /// <summary>
        /// 重写onpaint函数
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        #endregion

    }
}
