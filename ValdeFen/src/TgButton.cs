/*
 * Two image-drawn WinForms buttons. TgButton holds up, hover and pressed images plus the image
 * currently shown. Its mouse overrides swap the current image and force an immediate repaint.
 * OnPaint draws that image at the control's top-left at the image's own size, and forces the
 * pressed image while Checked is true. TgBtnTwoState derives from it: each left click flips a down
 * flag, and it paints one of its own two images over whatever the base draws. Because the derived
 * constructor runs TgButton's default constructor first, both classes get the flat, transparent
 * styling from TgButton's designer setup.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace ValdeFen
{
    /// <summary>
    /// 扩展按键类：为按键类添加了其他的属性
    /// </summary>
    public class TgButton : Button
    {
        /// <summary>
        /// Container released in Dispose; InitializeComponent creates it, and nothing is added to
        /// it in this class.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 用于Up状态下的图片
        /// </summary>
        private Image imgBack;

        /// <summary>
        /// 用于按下时的图片，需要通过属性访问
        /// </summary>
        private Image imgDown;

        /// <summary>
        /// 按钮Up图片，需要通过属性访问
        /// </summary>
        private Image imgUp;

        /// <summary>
        /// 按钮Move图片，需要通过属性访问
        /// </summary>
        private Image imgMove;

        /// <summary>
        /// 按键的tips属性
        /// </summary>
        private ToolTip tips;


        /// <summary>
        /// 当前是否处于按下状态
        /// </summary>
        private bool bChecked;



        /// <summary>
        /// 鼠标按下图片
        /// </summary>
        public System.Drawing.Image ImgDown
        {
            get { return imgDown; }
            set
            {
                // Only stored, with no repaint, so a new pressed image appears on the next press,
                // or on the next paint while Checked is true.
                imgDown = value;

            }

        }

        /// <summary>
        /// 当前是否处于按下状态
        /// </summary>
        public bool Checked
        {
            get { return this.bChecked; }
            set
            {
                bChecked = value;
                // Setting or clearing Checked resets the current image to the up image. OnPaint
                // then swaps in the pressed image when the flag is true, so clearing the flag
                // brings back the up image.
                imgBack = imgUp;
                this.TgButton_Refresh();
            }

        }

        /// <summary>
        /// 鼠标弹起图片
        /// </summary>
        public System.Drawing.Image ImgUp
        {
            get { return imgUp; }
            set
            {
                imgUp = value;
                // Makes the new up image current at once, even if the hover or pressed image was
                // showing.
                imgBack = imgUp;
                this.TgButton_Refresh();
            }

        }

        /// <summary>
        /// 鼠标经过图片
        /// </summary>
        public System.Drawing.Image ImgMove
        {
            get { return imgMove; }
            set
            {
                // Only stored; the hover image shows on the next mouse move over the control.
                imgMove = value;
            }

        }

        /// <summary>
        /// 按钮的Tips属性
        /// </summary>
        public string Tips
        {
            get
            {
                // Null only when no ToolTip exists; both constructors create one.
                return (this.tips != null) ? this.tips.GetToolTip(this) : null;
            }
            set
            {
                // Without a ToolTip the value is dropped.
                if (this.tips != null)
                {
                    this.tips.SetToolTip(this, value);
                }
            }

        }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public TgButton()
        {
            InitializeComponent();

            #region 设置默认属性
            //加载图片资源
            this.imgDown = null;
            this.imgUp = null;
            this.imgMove = null;
            this.imgBack = null;

            this.bChecked = false;
            this.tips = new ToolTip();
            // ShowAlways lets the tip appear even when the owning form is not the active window.
            this.tips.ShowAlways = true;
            this.tips.SetToolTip(this, "");

            #endregion
        }
        public TgButton(System.Drawing.Image ImageUp, System.Drawing.Image ImageMove, System.Drawing.Image ImageDown)
        {
            InitializeComponent();

            // Uses the property setters rather than the fields, so ImgUp also makes the up image
            // current; bChecked keeps its default of false.
            this.ImgUp = ImageUp;
            this.ImgMove = ImageMove;
            this.ImgDown = ImageDown;
            this.tips = new ToolTip();
            this.tips.ShowAlways = true;
            this.tips.SetToolTip(this, "");
        }

        /// <summary>
        /// 重写onpaint函数
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            // While Checked is set, the pressed image overrides any hover or up image chosen by
            // the mouse handlers, on every paint.
            if (this.bChecked)
            {
                imgBack = imgDown;
            }
            if (this.imgBack != null)
            {
                // The image is drawn at its natural size from the top-left, not scaled to the
                // control. A larger image is clipped, and a smaller one leaves the rest to the
                // base painting.
                Rectangle rectangleDisPlayImage = new Rectangle(0, 0, this.imgBack.Width, this.imgBack.Height);
                pe.Graphics.DrawImage(this.imgBack, rectangleDisPlayImage);
            }
        }

        /// <summary>
        /// 鼠标按下事件
        /// </summary>
        /// <param name="mevent"></param>
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            // Reacts only to the left button and only when a pressed image is set; the last check
            // skips a repaint if the pressed image is already showing.
            if ((mevent.Button == MouseButtons.Left) && (this.imgDown != null) && (this.imgBack != imgDown))
            {
                imgBack = imgDown;

                this.TgButton_Refresh();
            }
        }

        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        /// <param name="mevent"></param>
        protected override void OnMouseMove(MouseEventArgs mevent)
        {
            base.OnMouseMove(mevent);
            // MouseMove fires repeatedly as the pointer moves, so the inequality check limits it
            // to one repaint on entering hover. Moving with the button held also switches from the
            // pressed image to the hover image.
            if ((this.imgMove != null) && (this.imgBack != imgMove))
            {
                imgBack = imgMove;
                this.TgButton_Refresh();
            }
        }

        /// <summary>
        /// 鼠标弹起事件
        /// </summary>
        /// <param name="mevent"></param>
        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);
            // Release returns to the up image even while the pointer is still over the control;
            // the next move switches back to hover.
            if ((imgUp != null) && (this.imgBack != imgUp))
            {
                imgBack = imgUp;
                this.TgButton_Refresh();
            }
        }

        /// <summary>
        /// 鼠标离开事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Same restore as on release, so the button looks idle once the pointer leaves.
            if ((imgUp != null) && (this.imgBack != imgUp))
            {
                imgBack = imgUp;
                this.TgButton_Refresh();
            }
        }



        /// <summary>
        /// 按键刷新
        /// </summary>
        public void TgButton_Refresh()
        {
            // Invalidate marks the whole control for repainting and Update paints it
            // synchronously, so the new image shows before the handler returns.
            this.Invalidate();
            this.Update();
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

        /// <summary>
        /// Flat style with no border and transparent fore, back, hover and pressed colours keeps
        /// the base Button from drawing its own state changes, so the images alone show the state.
        /// Double buffering reduces flicker from the frequent repaints.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.FlatAppearance.BorderSize = 0;
            this.ForeColor = System.Drawing.Color.Transparent;
            this.BackColor = System.Drawing.Color.Transparent;
            this.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.DoubleBuffered = true;
        }

        #endregion
    }

    /// <summary>
    /// Toggle button. The inherited hover and press images stay null unless they are set through
    /// the base properties; if set, the base draws them first and the standard image covers them.
    /// </summary>
    public class TgBtnTwoState : TgButton
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 是否为按下状态
        /// </summary>
        private bool bIsDown;
        /// <summary>
        /// Setting this does not repaint; call TgBtnTwoState_Refresh afterwards to show the change.
        /// </summary>
        public bool bDown
        {
            get { return bIsDown; }
            set { bIsDown = value; }
        }
        /// <summary>
        /// 设置按键标志按下图片
        /// </summary>
        public Image ImgStdDown
        {
            // Write-only and does not repaint, like ImgStdUp.
            set { imgStdDown = value; }
        }
        /// <summary>
        /// 设置按键标志释放图片
        /// </summary>
        public Image ImgStdUp
        {
            set { imgStdUp = value; }
        }

        /// <summary>
        /// 用于设置显示图片
        /// </summary>
        private Image iBackImage;

        /// <summary>
        /// 标准图片
        /// </summary>
        private Image imgStdDown;
        private Image imgStdUp;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        /// <param name="imgDown">放下标准图片</param>
        /// <param name="imgUp">释放标准图片</param>
        public TgBtnTwoState(System.Drawing.Image imgDown, System.Drawing.Image imgUp)
        {
            // The TgButton default constructor has already run, so the flat styling and the
            // ToolTip are in place; this call only creates this class's own container.
            InitializeComponent();

            #region 初始化对象数据

            //加载图片资源
            this.imgStdDown = imgDown;
            this.imgStdUp = imgUp;
            this.bIsDown = false;
            this.iBackImage = null;

            #endregion
        }
        /// <summary>
        /// 重写onpaint函数
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            // The image is chosen from the flag on every paint, so a change to bDown or to the
            // standard images shows on the next repaint.
            if (bIsDown)
            {
                if (this.iBackImage != imgStdDown)
                {
                    iBackImage = imgStdDown;
                }
            }
            else
            {
                if (this.iBackImage != imgStdUp)
                {
                    iBackImage = imgStdUp;
                }
            }
            if (this.iBackImage != null)
            {
                Rectangle rectangleDisPlayImage = new Rectangle(0, 0, this.iBackImage.Width, this.iBackImage.Height);
                pe.Graphics.DrawImage(this.iBackImage, rectangleDisPlayImage);
            }
        }

        /// <summary>
        /// 按键属性刷新
        /// </summary>
        public void TgBtnTwoState_Refresh()
        {
            this.Invalidate();
            this.Update();
        }

        /// <summary>
        /// 重写点击事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Only left clicks toggle the flag; other buttons leave it unchanged.
            if (e.Button == MouseButtons.Left)
            {
                bIsDown = !bIsDown;
                this.TgBtnTwoState_Refresh();
            }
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
