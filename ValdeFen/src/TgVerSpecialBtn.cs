/*
 * Draws a button from four caller-supplied images, switching between them on mouse down, move, up
 * and leave. OnPaint draws the image held in iBackImage over the base rendering. bDown records a
 * left press, so mouse moves keep the pressed image until the button is released. The mouse
 * handlers do nothing while the button is disabled, so TgVerSpecialBtnChangeAble_Refresh must be
 * called after Enabled changes to show the disabled or normal image.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace ValdeFen
{
	public class TgVerSpecialBtn : TgButton
	{
		bool bDown;
		private Image imgStdDown;
		private Image imgStdUp;
		private Image imgStdMove;
		private Image iBackImage;
		private Image imgStdNouse;

		private System.ComponentModel.IContainer components;


		public TgVerSpecialBtn(Image imgDown, Image imgUp, Image imgMove, Image imgNouse)
		{

			InitializeComponent();
			
            imgStdDown = imgDown;
			imgStdUp = imgUp;
			imgStdMove = imgMove;
			imgStdNouse = imgNouse;
			// 默认的背景图片
			iBackImage = null;
			bDown = false;

		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			// Until the first mouse event or refresh, iBackImage is null and only the base button
			// is drawn.
			if (iBackImage != null)
			{
				// The image is drawn at its own pixel size from the top-left corner, not stretched
				// to the button size.
				Rectangle FullDrawRect = new Rectangle(0, 0, iBackImage.Width, iBackImage.Height);
				pe.Graphics.DrawImage(iBackImage, FullDrawRect);
			}
		}

        // 左键的下压
		protected override void OnMouseDown(MouseEventArgs mevent)
		{
			base.OnMouseDown(mevent);
			if (Enabled)
			{
				if (mevent.Button == MouseButtons.Left)
				{
                    // 当已经在下压时，将被冻结
					if (iBackImage != imgStdDown)
					{
						bDown = true;
						iBackImage = imgStdDown;
						TgVerSpecialBtn_Refresh();
					}
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs mevent)
		{
			base.OnMouseMove(mevent);
			if (Enabled)
			{
				if (!bDown)
				{
					if (iBackImage != imgStdMove)
					{
						iBackImage = imgStdMove;
						TgVerSpecialBtn_Refresh();
					}
				}
			}
		}

        // 左键上升
		protected override void OnMouseUp(MouseEventArgs mevent)
		{
			base.OnMouseUp(mevent);
			if (Enabled)
			{
				if (bDown)
				{
					Rectangle FullDrawRect = new Rectangle(0, 0, Size.Width, Size.Height);
					if (FullDrawRect.Contains(mevent.X, mevent.Y))
					{
						if (iBackImage != imgStdMove)		// 在本按键范围内弹起左键
						{
							iBackImage = imgStdMove;
							TgVerSpecialBtn_Refresh();
						}
					}
					else			// 在本按键范围外弹起左键
					{
						if (iBackImage != imgStdUp)
						{
							iBackImage = imgStdUp;
							TgVerSpecialBtn_Refresh();
						}
					}
				}
			}
			// This is cleared even when the button is disabled, so a press that began before
			// disabling does not leave the button stuck in the pressed state.
			bDown = false;
		}

		protected override void OnMouseLeave(System.EventArgs e)
		{
			base.OnMouseLeave(e);
			if (Enabled)
			{
				if (iBackImage != imgStdUp)
				{
					iBackImage = imgStdUp;
					TgVerSpecialBtn_Refresh();
				}
			}
		}

		public void TgVerSpecialBtn_Refresh()
		{	
			// Invalidate followed by Update repaints at once instead of waiting for the message
			// queue.
			this.Invalidate();
			this.Update();
		}

        // 刷新是否可操作
		public void TgVerSpecialBtnChangeAble_Refresh()
		{
			if(!Enabled)
			{
				// 如果是不可能操作的，则显示为“禁用”
				if (iBackImage != imgStdNouse)
				{
					iBackImage = imgStdNouse;
				}
			}
			else
			{
					// （可操作下的显示）如果是在可操作的梨条件下变换，那么重置为“正常”
				if (iBackImage != imgStdUp)
				{
					iBackImage = imgStdUp;
				}
			}
			// Unlike the mouse handlers, this repaints every time, even when the image is
			// unchanged.
			this.Invalidate();
			this.Update();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
	}
}
