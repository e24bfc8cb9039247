/*
 * Draws a scaled plan preview of a two-flight stair on each Paint, reading every dimension and
 * option from the RectStairForm given through the form property. That property must be set before
 * the first paint, because the handler reads from m_form without checking it. The handler works
 * out the stair's overall size in form units and scales it into the control with a 5-pixel margin.
 * It then draws the flights, the stringers, the landing or turn (chosen by PlatformType), a blue
 * arrow on the upstairs flight, and a red start mark at the corner chosen by the static m_nPos.
 * Revit XYZ values are used only as 2-D vectors, and DrawLine converts them to pixels.
 */
using System.Drawing;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;

namespace BelriZo
{
	public class StairControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Source of all dimensions and flags read in StairControl_Paint; it is only ever assigned
		/// through the write-only form property.
		/// </summary>
		RectStairForm m_form;
		/// <summary>
		/// Static, so every StairControl instance shares one start corner. It starts at 0 and
		/// UpdatePosttion keeps it in the range 0..3.
		/// </summary>
		private static int m_nPos;

		/// <summary> 必要なデザイナ変数です。</summary>
		private System.ComponentModel.IContainer components;

		//コンストラクタ
		public StairControl()
		{
			// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();
		}
		#region プロパティ
		//プロパティ
		public RectStairForm form
		{
			set	{ m_form = value; }
		}
		public int Position
		{
			get => m_nPos;
		}
		#endregion

		/// <summary>
		/// Steps the start corner 0→1→2→3→0 and repaints this control. Other instances share the
		/// new value but are not refreshed here.
		/// </summary>
		public void UpdatePosttion()
		{
			m_nPos++;
			m_nPos %= 4;
			Refresh();
		}

		private void StairControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Dimensions are cast to int before scaling, so any fractional part is dropped at this
			// point.
			int nStairWidth = (int)m_form.StairWidth;
			int nStepWidth = (int)m_form.StepWidth;
			int nStep1Num = m_form.Step1Num;
			int nStep2Num = m_form.Step2Num;
			int nWellWidth = (int)m_form.WellWidth;
			int nPlatformWidth = (int)m_form.PlatformWidth;

			// Model-space width is both flights plus the well, for example 1000*2 + 200 = 2200.
			int nWidthAll = nStairWidth * 2 + nWellWidth;
			int nHeightAll;
			// Height follows the longer flight. For example, 10 and 8 steps with a step depth of
			// 250 give 2500.
			if (nStep2Num > nStep1Num)
			{
				nHeightAll = nStep2Num * nStepWidth;
			}
			else
			{
				nHeightAll = nStep1Num * nStepWidth;
			}
			// Type 0 adds the landing depth. Type 1 also adds half the total width, the radius of
			// the semicircular turn. Any other type adds nothing.
			if (m_form.PlatformType == 0)
			{
				nHeightAll += nPlatformWidth;
			}
			else if (m_form.PlatformType == 1)
			{
				nHeightAll += nPlatformWidth + ((nStairWidth * 2 + nWellWidth) / 2);
			}

			int nMarginPix = 5;
			// X and Y use separate factors, so the preview fills the control rather than keeping
			// proportions. For example, (241 − 10) / 2200 ≈ 0.105 pixels per unit.
			double dRateX = (double)(Width - nMarginPix * 2) / (double)nWidthAll;
			double dRateY = (double)(Height - nMarginPix * 2) / (double)nHeightAll;

			// Widths scale by X, while step depth and landing depth scale by Y. Each value is
			// truncated, so repeated steps can end a few pixels short of the full height.
			nStairWidth = (int)(nStairWidth * dRateX);
			nStepWidth = (int)(nStepWidth * dRateY);
			nWellWidth = (int)(nWellWidth * dRateX);
			nPlatformWidth = (int)(nPlatformWidth * dRateY);

			// The drawing origin is the bottom-left corner. Because yvec points up the screen
			// (screen Y decreases), model height grows upward from this point.
			XYZ ptMargin = new XYZ(nMarginPix, Height - nMarginPix * 2, 0);

			XYZ xvec = new XYZ(1, 0, 0);
			XYZ yvec = new XYZ(0, -1, 0);

			Pen penBlack = new Pen(System.Drawing.Color.Black);

			if (m_form.UpstairsPosition == 1)
			{
				//上り位置が右なら段数差を反転
				int nStepNum = nStep1Num;
				nStep1Num = nStep2Num;
				nStep2Num = nStepNum;
			}

			//左側階段・親柱
			for (int i = 0; i < nStep1Num + 1; i++)
			{
				// Draws nStep1Num + 1 tread lines, so both ends of the flight are closed. After
				// the swap above, nStep1Num is always the left flight.
				XYZ pt1 = ptMargin + yvec * nStepWidth * i;
				XYZ pt2 = ptMargin + xvec * nStairWidth + yvec * nStepWidth * i;
				DrawLine(e.Graphics, penBlack, pt1, pt2);
			}
			//右側階段・親柱
			for (int i = 0; i < nStep2Num + 1; i++)
			{
				XYZ pt1 = ptMargin + xvec * (nStairWidth * 2 + nWellWidth) + yvec * nStepWidth * i;
				XYZ pt2 = ptMargin + xvec * (nStairWidth + nWellWidth) + yvec * nStepWidth * i;
				DrawLine(e.Graphics, penBlack, pt1, pt2);
			}

			// L0–L1 and R3–R2 are the outer edges of the flights. L3–L2 and R0–R1 are their inner
			// edges, facing the well.
			XYZ pt_L0 = ptMargin;
			XYZ pt_L1 = ptMargin + yvec * nStepWidth * nStep1Num;
			XYZ pt_L3 = ptMargin + xvec * nStairWidth;
			XYZ pt_L2 = ptMargin + xvec * nStairWidth + yvec * nStepWidth * nStep1Num;
			XYZ pt_R0 = ptMargin + xvec * (nStairWidth + nWellWidth);
			XYZ pt_R1 = ptMargin + xvec * (nStairWidth + nWellWidth) + yvec * nStepWidth * nStep2Num;
			XYZ pt_R3 = ptMargin + xvec * (nStairWidth * 2 + nWellWidth);
			XYZ pt_R2 = ptMargin + xvec * (nStairWidth * 2 + nWellWidth) + yvec * nStepWidth * nStep2Num;

			//階段の桁（外側）
			if (m_form.OuterBeam) //外側が段鼻
			{
				// The same pen is reused throughout, so its width is set to 3 for beam lines and
				// then restored.
				float fWidth = penBlack.Width;
				penBlack.Width = 3;
				DrawLine(e.Graphics, penBlack, pt_L0, pt_L1);
				DrawLine(e.Graphics, penBlack, pt_R3, pt_R2);
				penBlack.Width = fWidth;
			}
			else
			{
				DrawLine(e.Graphics, penBlack, pt_L0, pt_L1);
				DrawLine(e.Graphics, penBlack, pt_R3, pt_R2);
			}
			if (m_form.InnerBeam)
			{
				float fWidth = penBlack.Width;
				penBlack.Width = 3;
				DrawLine(e.Graphics, penBlack, pt_L3, pt_L2);
				DrawLine(e.Graphics, penBlack, pt_R0, pt_R1);
				penBlack.Width = fWidth;
			}
			else
			{
				DrawLine(e.Graphics, penBlack, pt_L3, pt_L2);
				DrawLine(e.Graphics, penBlack, pt_R0, pt_R1);
			}

			if (m_form.PlatformType == 0)	//踊り場
			{
				XYZ pt_L4 = ptMargin + yvec * nStepWidth * nStep1Num;
				XYZ pt_L5 = ptMargin + xvec * nStairWidth + yvec * nStepWidth * nStep1Num;
				XYZ pt_R4 = ptMargin + xvec * (nStairWidth + nWellWidth) + yvec * nStepWidth * nStep2Num;
				XYZ pt_R5 = ptMargin + xvec * (nStairWidth * 2 + nWellWidth) + yvec * nStepWidth * nStep2Num;
				XYZ pt_L7, pt_L6, pt_L8, pt_L9;
				// The landing starts at the end of the longer flight. L5 (or R4) is moved across
				// the well, so L4–L5–R4–R5 spans the full width at that height. L8–L7 is the
				// segment across the well, and L6 and L9 are the landing's far corners.
				if (nStep1Num > nStep2Num)
				{
					pt_L8 = pt_L5;
					pt_L5 = pt_L5 + xvec * nWellWidth;
					pt_L7 = pt_L5;
					pt_L6 = ptMargin + xvec * (nStairWidth * 2 + nWellWidth) + yvec * (nStepWidth * nStep1Num + nPlatformWidth);
					pt_L9 = ptMargin + yvec * (nStepWidth * nStep1Num + nPlatformWidth);
				}
				else
				{
					pt_L8 = pt_R4;
					pt_R4 = pt_R4 - xvec * nWellWidth;
					pt_L7 = pt_R4;
					pt_L6 = ptMargin + xvec * (nStairWidth * 2 + nWellWidth) + yvec * (nStepWidth * nStep2Num + nPlatformWidth);
					pt_L9 = ptMargin + yvec * (nStepWidth * nStep2Num + nPlatformWidth);
				}
				DrawLine(e.Graphics, penBlack, pt_L4, pt_L5);
				DrawLine(e.Graphics, penBlack, pt_R4, pt_R5);
				if (m_form.OuterBeam)	//外側が段鼻
				{
					float fWidth = penBlack.Width;
					penBlack.Width = 3;
					DrawLine(e.Graphics, penBlack, pt_R5, pt_L6);
					DrawLine(e.Graphics, penBlack, pt_L6, pt_L9);
					DrawLine(e.Graphics, penBlack, pt_L9, pt_L4);
					penBlack.Width = fWidth;
				}
				else
				{
					// Without an outer beam, the well edge and the outer landing outline are drawn
					// thin here. The inner-beam block below may redraw the well edge thick.
					DrawLine(e.Graphics, penBlack, pt_L5, pt_R4);
					DrawLine(e.Graphics, penBlack, pt_R5, pt_L6);
					DrawLine(e.Graphics, penBlack, pt_L6, pt_L9);
					DrawLine(e.Graphics, penBlack, pt_L9, pt_L4);
				}
				if (m_form.InnerBeam)
				{
					float fWidth = penBlack.Width;
					penBlack.Width = 3;
					DrawLine(e.Graphics, penBlack, pt_L5, pt_R4);
					DrawLine(e.Graphics, penBlack, pt_L8, pt_L7);
					penBlack.Width = fWidth;
				}
				else
				{
					DrawLine(e.Graphics, penBlack, pt_L5, pt_R4);
				}
			}
			else if (m_form.PlatformType == 1)	//折り返し
			{
				XYZ pt_L4 = ptMargin + yvec * nStepWidth * nStep1Num;
				XYZ pt_L5 = ptMargin + xvec * nStairWidth + yvec * nStepWidth * nStep1Num;
				XYZ pt_R4 = ptMargin + xvec * (nStairWidth + nWellWidth) + yvec * nStepWidth * nStep2Num;
				XYZ pt_R5 = ptMargin + xvec * (nStairWidth * 2 + nWellWidth) + yvec * nStepWidth * nStep2Num;
				XYZ pt_L7, pt_L6, pt_L8, pt_L9;
				if (nStep1Num > nStep2Num)
				{
					pt_L8 = pt_L5;
					pt_L5 = pt_L5 + xvec * nWellWidth;
					pt_L7 = pt_L5;
					pt_L6 = ptMargin + xvec * (nStairWidth * 2 + nWellWidth) + yvec * (nStepWidth * nStep1Num + nPlatformWidth);
					pt_L9 = ptMargin + yvec * (nStepWidth * nStep1Num + nPlatformWidth);
				}
				else
				{
					pt_L8 = pt_R4;
					pt_R4 = pt_R4 - xvec * nWellWidth;
					pt_L7 = pt_R4;
					pt_L6 = ptMargin + xvec * (nStairWidth * 2 + nWellWidth) + yvec * (nStepWidth * nStep2Num + nPlatformWidth);
					pt_L9 = ptMargin + yvec * (nStepWidth * nStep2Num + nPlatformWidth);
				}
				DrawLine(e.Graphics, penBlack, pt_L4, pt_L5);
				DrawLine(e.Graphics, penBlack, pt_L5, pt_R4);
				DrawLine(e.Graphics, penBlack, pt_R4, pt_R5);
				// The bounding box runs from y = 0 to twice pt_L9.Y, so its centre sits at
				// pt_L9.Y. Sweeping 180° from the 180° start traces the upper half-ellipse,
				// joining L9 to L6 through the top of the control.
				PointF center = new PointF((float)ptMargin.X, 0);
				SizeF size = new SizeF(nWellWidth + nStairWidth * 2, (float)(pt_L9.Y * 2));
				RectangleF rect = new RectangleF(center, size);
				if (m_form.OuterBeam)	//外側が段鼻
				{
					float fWidth = penBlack.Width;
					penBlack.Width = 3;
					DrawLine(e.Graphics, penBlack, pt_R5, pt_L6);
					DrawLine(e.Graphics, penBlack, pt_L9, pt_L4);
					e.Graphics.DrawArc(penBlack, rect, 180, 180);
					penBlack.Width = fWidth;
				}
				else
				{
					DrawLine(e.Graphics, penBlack, pt_L5, pt_R4);
					DrawLine(e.Graphics, penBlack, pt_R5, pt_L6);
					DrawLine(e.Graphics, penBlack, pt_L9, pt_L4);
					e.Graphics.DrawArc(penBlack, rect, 180, 180);
				}
				if (m_form.InnerBeam)
				{
					float fWidth = penBlack.Width;
					penBlack.Width = 3;
					DrawLine(e.Graphics, penBlack, pt_L5, pt_R4);
					DrawLine(e.Graphics, penBlack, pt_L8, pt_L7);
					penBlack.Width = fWidth;
				}
				else
				{
					DrawLine(e.Graphics, penBlack, pt_L5, pt_R4);
				}
			}

			//上り位置にハッチング
			XYZ pt1ht, pt2ht;
			// The arrow runs up the centre line of the upstairs flight for half its steps, with a
			// minimum of one step. For example, 7 steps give an arrow 3 steps long.
			if (m_form.UpstairsPosition == 0)
			{
				int nStep = nStep1Num / 2;
				if (nStep == 0) nStep = 1;
				pt1ht = ptMargin + xvec * nStairWidth / 2;
				pt2ht = pt1ht + yvec * (double)(nStep * nStepWidth);
			}
			else
			{
				int nStep = nStep2Num / 2;
				if (nStep == 0) nStep = 1;
				pt1ht = ptMargin + xvec * ((double)nStairWidth * 1.5 + nWellWidth);
				pt2ht = pt1ht + yvec * (double)(nStep * nStepWidth);
			}
			// The arrowhead's two strokes go back one scaled step depth in each axis, so the head
			// points up the flight.
			XYZ pt3ht = pt2ht - xvec * nStepWidth - yvec * nStepWidth;
			XYZ pt4ht = pt2ht + xvec * nStepWidth - yvec * nStepWidth;
			// The colour change stays on the pen. The start mark below resets both colour and
			// width.
			penBlack.Color = System.Drawing.Color.Blue;
			DrawLine(e.Graphics, penBlack, pt1ht, pt2ht);
			DrawLine(e.Graphics, penBlack, pt2ht, pt3ht);
			DrawLine(e.Graphics, penBlack, pt2ht, pt4ht);

			//開始位置の印
			XYZ ptStart = ptMargin;
			// The start corners are 0 bottom-left, 1 bottom-right, 2 top-right and 3 top-left. The
			// top corners sit at the far edge of the longer flight plus its landing. For a turn
			// (type 1), they sit at y = 0, matching the top of the arc.
			switch (m_nPos)
			{
				case 1:
					ptStart = ptMargin + xvec * (nStairWidth * 2 + nWellWidth);
					break;
				case 2:
					if (nStep1Num > nStep2Num)
					{
						if (m_form.PlatformType == 0)
						{
							ptStart = ptMargin + xvec * (nStairWidth * 2 + nWellWidth) + yvec * (nStepWidth * nStep1Num + nPlatformWidth);
						}
						else if (m_form.PlatformType == 1)
						{
							// The x position is measured from the control edge rather than the
							// scaled stair width, so truncation can leave it a few pixels off the
							// drawn outline.
							ptStart = new XYZ(Width - ptMargin.X, 0, 0);
						}
						else
						{
							ptStart = ptMargin + xvec * (nStairWidth * 2 + nWellWidth) + yvec * (nStepWidth * nStep1Num);
						}
					}
					else
					{
						if (m_form.PlatformType == 0)
						{
							ptStart = ptMargin + xvec * (nStairWidth * 2 + nWellWidth) + yvec * (nStepWidth * nStep2Num + nPlatformWidth);
						}
						else if (m_form.PlatformType == 1)
						{
							ptStart = new XYZ(Width - ptMargin.X, 0, 0);
						}
						else
						{
							ptStart = ptMargin + xvec * (nStairWidth * 2 + nWellWidth) + yvec * (nStepWidth * nStep2Num);
						}
					}
					break;
				case 3:
					if (nStep1Num > nStep2Num)
					{
						if (m_form.PlatformType == 0)
						{
							ptStart = ptMargin + yvec * (nStepWidth * nStep1Num + nPlatformWidth);
						}
						else if (m_form.PlatformType == 1)
						{
							ptStart = new XYZ(ptMargin.X, 0, 0);
						}
						else
						{
							ptStart = ptMargin + yvec * (nStepWidth * nStep1Num);
						}
					}
					else
					{
						if (m_form.PlatformType == 0)
						{
							ptStart = ptMargin + yvec * (nStepWidth * nStep2Num + nPlatformWidth);
						}
						else if (m_form.PlatformType == 1)
						{
							ptStart = new XYZ(ptMargin.X, 0, 0);
						}
						else
						{
							ptStart = ptMargin + yvec * (nStepWidth * nStep2Num);
						}
					}
					break;
				default:
					break;
			}
			penBlack.Color = System.Drawing.Color.Red;
			penBlack.Width = 2;
			// The start mark is a 6×6 pixel circle centred on ptStart, with a diagonal cross
			// extending 3 pixels each way.
			System.Drawing.Rectangle rect2 = new System.Drawing.Rectangle((int)ptStart.X - 3, (int)ptStart.Y - 3, 6, 6);
			e.Graphics.DrawEllipse(penBlack, rect2);
			XYZ ptAdd1 = new XYZ(3, 3, 0);
			XYZ ptAdd2 = new XYZ(-3, 3, 0);
			DrawLine(e.Graphics, penBlack, ptStart-ptAdd1, ptStart + ptAdd1);
			DrawLine(e.Graphics, penBlack, ptStart-ptAdd2, ptStart + ptAdd2);

		}

		private void DrawLine(Graphics g, Pen pen, XYZ pt1, XYZ pt2)
		{
			// Truncates X and Y to whole pixels and ignores Z.
			g.DrawLine(pen, new System.Drawing.Point((int)pt1.X, (int)pt1.Y), new System.Drawing.Point((int)pt2.X, (int)pt2.Y));

		}
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on explicit disposal, not from a finalizer.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// StairControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "StairControl";
			this.Size = new System.Drawing.Size(241, 203);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.StairControl_Paint);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
