/*
 * A RadioButton subclass with no behavior of its own; it creates a component container at
 * construction and disposes of it with the control.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace ValdeFen
{
    public class TgBtnRadioBox : RadioButton
    {
        #region 初始化
        private IContainer components;
        public TgBtnRadioBox()
        {
            InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }
        /// <summary>
        /// The container is released only on explicit disposal, and before the base control is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
        }
        #endregion


    }
}
