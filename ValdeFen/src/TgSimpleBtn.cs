/*
 * Image button that paints either one fixed image or, in two-image mode, swaps between a pressed
 * and a released image as the mouse goes down and up. The mouse handlers flip bIsDown and force an
 * immediate repaint. OnPaint then picks the image from that flag and draws it at the control's
 * top-left corner at the image's own size.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValdeFen
{
    public class TgSimpleBtn : TgButton
    {
        /// <summary>
        /// Set by the constructor and never changed afterwards; true means only the image given to
        /// the constructor is drawn and mouse presses change nothing.
        /// </summary>
        private bool bSimple;
        private bool bIsDown;
        private Image imgStdDown;
        private Image imgStdUp;
        /// <summary>
        /// Image that OnPaint actually draws; in two-image mode it is overwritten from imgStdDown
        /// or imgStdUp on every paint.
        /// </summary>
        private Image iBackImage;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Write-only; in two-image mode a new image shows at the next paint, while in simple mode
        /// these images are never drawn.
        /// </summary>
        public System.Drawing.Image ImgStdDown { set { imgStdDown = value; } }
        public System.Drawing.Image ImgStdUp { set { imgStdUp = value; } }

        public TgSimpleBtn(System.Drawing.Image img)
        {
            InitializeComponent();
            iBackImage = img;   //標準模式僅保留原圖
            bSimple = true;   //開啟僅標準模式用
            imgStdDown = null;
            imgStdUp = null;
            bIsDown = false;
        }

        public TgSimpleBtn(System.Drawing.Image imgDown, System.Drawing.Image imgUp)
        {
            InitializeComponent();
            imgStdDown = imgDown;   //按鍵被下壓的效果圖
            imgStdUp = imgUp;   //按鍵崩起來效果圖
            bIsDown = false;
            iBackImage = null;
            bSimple = false;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            if (!bSimple) //按鍵非單純模式
            {
                if (bIsDown) //按下去的貼圖
                {
                    if (iBackImage != imgStdDown) //這種情況發生時機為第一次按下去
                    {
                        iBackImage = imgStdDown; //鈕面貼上此圖,停餘此圖直到崩起來
                    }
                }
                else //崩起來的貼圖
                {
                    if (iBackImage != imgStdUp) //這種情況發生時機為已經顯示黑框並且還發生格軍動作
                    {
                        iBackImage = imgStdUp; //鈕面貼上此圖,停餘此圖直到崩起來
                    }
                }
            }//if(!bSimple)

            // A null image, such as a null passed to the simple constructor, leaves only the base
            // painting.
            if (iBackImage != null)
            {
                // The size comes from the image, not the control, so a 40x20 image on a 60x30
                // button covers only the top-left 40x20.
                Rectangle rectangle = new Rectangle(0, 0, iBackImage.Width, iBackImage.Height);
                pe.Graphics.DrawImage(iBackImage, rectangle);
            }
        }

        public void TgSimpleBtn_Refresh()
        {
            // Update after Invalidate paints at once, so the pressed image appears while the
            // button is still held rather than when the message queue reaches the paint.
            Invalidate();
            Update();
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            if (!bSimple)
            {
                // Only the left button presses the face, but a release of any button clears it.
                if (mevent.Button == MouseButtons.Left)
                {
                    bIsDown = true;
                    TgSimpleBtn_Refresh();
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);
            if (!bSimple)
            {
                bIsDown = false;
                TgSimpleBtn_Refresh();
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
