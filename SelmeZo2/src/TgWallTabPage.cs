/*
 * Keeps a wall width and two optional side thicknesses as text in three numeric text boxes, and
 * draws a scaled outline of them into picBox. Each step button's MouseDown starts a thread-pool
 * timer whose ticks are handed to the UI thread through BeginInvoke, and the shared MouseUp stops
 * that timer and adds one step if the hold produced none. The side toggles enable that side's step
 * buttons and text box, and the direction toggle flips bToDown, which decides whether side
 * thicknesses are subtracted from the width before drawing. Leaving a text box repaints the
 * preview and copies the three texts to TgWallGlobleVar while the wall dialog is visible. MouseUp
 * uses the timer and index that MouseDown sets, so a press must start with MouseDown on the same
 * page.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using ValdeFen;

namespace SelmeZo
{
    /// <summary>
    /// Tab page for wall width and optional left and right side-wall thicknesses, with a preview
    /// drawn into picBox. Values are read and written as text through stdWidth, stdLeftHeat and
    /// stdRightHeat, so the text boxes are the only store of the numbers.
    /// </summary>
    public class TgWallTabPage : TgTabPage
    {
        /// <summary>
        /// Custom message base; PICBOX_PAINT below is 0x0501 and is posted to picBox to ask for a
        /// repaint.
        /// </summary>
        public const int USER = 0x0500; // WM_USER = 0x0400
        public const int PICBOX_PAINT = USER + 1; // WM_USER+1

        #region tag_defined

        /// <summary>
        /// True selects the split where the width is used as entered; false makes picBox_Paint
        /// subtract the enabled side thicknesses from the width first.
        /// </summary>
        private bool bToDown;
        /// <summary>
        /// Set by every single-step method, including timer ticks. MouseUp reads it to tell whether
        /// the hold already stepped at least once.
        /// </summary>
        private bool btnDownChange;

        /// <summary>
        /// A new timer is created by each step button's MouseDown and is stopped and disposed by
        /// the shared MouseUp. It is null until the first press.
        /// </summary>
        private System.Threading.Timer stateTimer;
        /// <summary>
        /// Identifies which step button owns the running timer: 1/2 width up/down, 3/4 left
        /// up/down, 5/6 right up/down. MouseUp switches on it.
        /// </summary>
        private int m_IndexStateTimer;

        #endregion

        #region controls

        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose(bool).
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The 161 by 86 preview at the top of the page. Its 161-pixel width is the divisor in the
        /// scale used by picBox_Paint.
        /// </summary>
        private TgWallPicBox picBox;
        private TgSimpleBtn btnWallWidth;
        private TgSimpleBtn btnWallWidthUp;
        private TgSimpleBtn btnWallWidthDown;
        /// <summary>
        /// Its bDown backs bLHCreat, which decides whether the left side is drawn and whether its
        /// thickness is taken from the width.
        /// </summary>
        private TgBtnTwoState btnLeftControlUse;
        private TgBtnTwoState btnRightControlUse;
        /// <summary>
        /// Clicking it flips bToDown. The side toggle handlers enable it only while at least one
        /// side is on.
        /// </summary>
        private TgBtnTwoState btnToDownUse;
        /// <summary>
        /// Its Leave handler repaints the preview and copies to the globals. Unlike the two side
        /// boxes, it does not set bContainZero here.
        /// </summary>
        private TgTextBoxNumOverZero textBoxWidth;
        private TgSimpleBtn btnLeftHeatUp;
        private TgSimpleBtn btnLeftHeatDown;
        private TgSimpleBtn btnRightHeatUp;
        private TgSimpleBtn btnRightHeatDown;
        private TgTextBoxNumOverZero textBoxLeftHeat;
        private TgTextBoxNumOverZero textBoxRightHeat;

        #endregion

        /// <summary>
        /// Read-only view of bToDown. True means the entered width is the wall alone, without the
        /// side walls.
        /// </summary>
        public bool bSeparation
        {
            get
            {
                return bToDown;
            }
        }

        /// <summary>
        /// Reads the left toggle's state directly, so it follows that button without a separate
        /// field.
        /// </summary>
        public bool bLHCreat
        {
            get
            {
                return btnLeftControlUse.bDown;
            }
        }

        /// <summary>
        /// Same as bLHCreat, for the right toggle.
        /// </summary>
        public bool bRHCreat
        {
            get
            {
                return btnRightControlUse.bDown;
            }
        }

        #region func_code

        /// <summary>
        /// Both side walls start off, so the direction toggle starts disabled. It only becomes
        /// usable once a side is switched on.
        /// </summary>
        public TgWallTabPage()
        {
            // Must run first, because every following line touches controls that it creates.
            InitializeComponent();

            // Starting true selects the mode where the width is drawn as entered, and OnPaint
            // shows the matching strip image.
            bToDown = true;
            btnDownChange = false;
            // This value is only a start. Each MouseDown overwrites it before the MouseUp switch
            // reads it.
            this.m_IndexStateTimer = 1;
            this.stateTimer = null;
                            
            // Both images are set to the same disabled image, because the toggle cannot be used
            // until a side is switched on.
            btnToDownUse.Enabled = false;
            btnToDownUse.ImgStdDown = TgImageRepository.TgWall.QiangDuiHuaKuangHongSeXiangXiaAnJianBuNengShiYong;
            btnToDownUse.ImgStdUp = TgImageRepository.TgWall.QiangDuiHuaKuangHongSeXiangXiaAnJianBuNengShiYong;
                
            // Leaves all four side step buttons disabled with disabled images. This matches the
            // two side text boxes, which InitializeComponent creates disabled.
            btnLeftHeatState(false);
            btnRightHeatState(false);
        }

        /// <summary>
        /// Enables or disables the left step buttons and swaps their images to match. The refresh
        /// calls are needed so the new images show at once.
        /// </summary>
        private void btnLeftHeatState(bool bAble)
        {
            if (bAble)
            {
                btnLeftHeatUp.Enabled = true;
                btnLeftHeatUp.ImgStdDown = TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangShangAnJianAnXia;
                btnLeftHeatUp.ImgStdUp = TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangShangAnJianZhengChang;

                btnLeftHeatDown.Enabled = true;
                btnLeftHeatDown.ImgStdDown = TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangXiaAnJianAnXia;
                btnLeftHeatDown.ImgStdUp = TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangXiaAnJianZhengChang;
            }
            else
            {
                btnLeftHeatUp.Enabled = false;
                btnLeftHeatUp.ImgStdDown = TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangShangAnJianBuNengShiYong;
                btnLeftHeatUp.ImgStdUp = TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangShangAnJianBuNengShiYong;

                btnLeftHeatDown.Enabled = false;
                btnLeftHeatDown.ImgStdDown = TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangXiaAnJianBuNengShiYong;
                btnLeftHeatDown.ImgStdUp = TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangXiaAnJianBuNengShiYong;
            }

            btnLeftHeatUp.TgSimpleBtn_Refresh();
            btnLeftHeatDown.TgSimpleBtn_Refresh();
        }

        /// <summary>
        /// Mirror of btnLeftHeatState for the right step buttons, using the same image set.
        /// </summary>
        private void btnRightHeatState(bool bAble)
        {
            if (bAble)
            {
                btnRightHeatUp.Enabled = true;
                btnRightHeatUp.ImgStdDown = TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangShangAnJianAnXia;
                btnRightHeatUp.ImgStdUp = TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangShangAnJianZhengChang;

                btnRightHeatDown.Enabled = true;
                btnRightHeatDown.ImgStdDown = TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangXiaAnJianAnXia;
                btnRightHeatDown.ImgStdUp = TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangXiaAnJianZhengChang;
            }
            else
            {
                btnRightHeatUp.Enabled = false;
                btnRightHeatUp.ImgStdDown = TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangShangAnJianBuNengShiYong;
                btnRightHeatUp.ImgStdUp = TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangShangAnJianBuNengShiYong;

                btnRightHeatDown.Enabled = false;
                btnRightHeatDown.ImgStdDown = TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangXiaAnJianBuNengShiYong;
                btnRightHeatDown.ImgStdUp = TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangXiaAnJianBuNengShiYong;
            }

            btnRightHeatUp.TgSimpleBtn_Refresh();
            btnRightHeatDown.TgSimpleBtn_Refresh();
        }

        /// <summary>
        /// Paints the page background and the direction strip at y 144, height 8.
        /// btnToDownUse_Click invalidates that same rectangle, so both must change together.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            // The base paint runs first, so the two images below are drawn over it.
            base.OnPaint(pe);

            Graphics g = pe.Graphics;

            // The region 0, 86, 161, 88 starts right where the 86-pixel-high picBox ends and fills
            // the rest of the page width.
            TgUtility.FillRegionImage(ref g, TgImageRepository.TgWall.QiangDuiHuaKuangQiangTiYeMianXiaBanBuFenDiTu, 
                0, 86, 161, 88, 0, 0, 161, 88);
                        
            // One of two strip images is chosen by bToDown.
            if (bToDown)
            {
                TgUtility.FillRegionImage(ref g, TgImageRepository.TgWall.QiangDuiHuaKuangZhongJianXiangXiaHongSeDiTu,
                    0, 144, 161, 8, 0, 0, 161, 8);
            }
            else
            {
                TgUtility.FillRegionImage(ref g, TgImageRepository.TgWall.QiangDuiHuaKuangZhongJianXiangShangLvSeDiTu,
                    0, 144, 161, 8, 0, 0, 161, 8);
            }
        }

        #region code_picBox
        private void picBox_Paint(object sender, PaintEventArgs e)
        {
            double w = Convert.ToDouble(stdWidth);
            double lh = Convert.ToDouble(stdLeftHeat);
            double rh = Convert.ToDouble(stdRightHeat);

            // In the non-separated mode the entered width includes the enabled side walls, so they
            // are taken out. For example, 300 with a left side of 50 leaves a 250 wall.
            if (!bSeparation)
            {
                if (bLHCreat)
                {
                    w = w - lh;
                }
                if (bRHCreat)
                {
                    w = w - rh;
                }
            }

            // Nothing is drawn when the sides exceed the width, leaving the preview blank rather
            // than drawing edges crossed over.
            if (w < 0)
            {
                return;
            }
            
            Graphics g = e.Graphics;
            
            Pen penYellow = new Pen(Color.Red, 1);
            Pen penWhite = new Pen(Color.White,1);
            Pen penmagenta = new Pen(Color.Purple,1);
            Pen pengreen = new Pen(Color.Green,1);

            // 2000 / 161 is about 12.42 units per pixel, so a span from 0 to 2000 fills the
            // preview and the centre value 1000 falls at pixel 80.5.
            double movscale = 2000d / 161; // 获取缩放比例 161是PictureBox的实际尺寸
            
            // Distances of the side-wall outer edges from the centre line: half the wall plus that
            // side's thickness.
            double lhscale = w / 2 + lh;
            // With a 250 wall and a 50 left side, lhscale is 175 and wscale is 125. The left outer
            // edge therefore sits 175 units from the centre.
            double rhscale = w / 2 + rh;
            double wscale = w / 2;

            if (bLHCreat)
            {
                w = w - lh;
            }
            if (bRHCreat)
            {
                w = w - rh;
            }

            //画出中轴线
            double pc = 1000 / movscale;
            // pc is 1000 / 12.42 = 80.5, and Convert.ToInt32 rounds half to even, so the centre
            // line is drawn at x 80 from y 4 to y 82.
            g.DrawLine(penYellow, Convert.ToInt32(pc), 4, Convert.ToInt32(pc), 82);

            //画左右界线
            double pl = (1000 - wscale) / movscale;
            // With wscale 125, pl is 875 × 161 / 2000 = 70.44, which becomes x 70, and pr is 1125
            // × 161 / 2000 = 90.56, which becomes x 91.
            double pr = (1000 + wscale) / movscale;

            // Side walls add an outer edge line plus top and bottom lines joining it to the wall
            // edge.
            if (bLHCreat)
            {
                // With lhscale 175, plh is 825 × 161 / 2000 = 66.41, which becomes x 66. The left
                // side is drawn between x 66 and the wall edge at x 70.
                double plh = (1000 - lhscale) / movscale;
                g.DrawLine(penmagenta, Convert.ToInt32(plh), 16, Convert.ToInt32(plh), 70);
                g.DrawLine(penWhite, Convert.ToInt32(plh), 15, Convert.ToInt32(pl), 15);
                g.DrawLine(penWhite, Convert.ToInt32(plh), 71, Convert.ToInt32(pl), 71);
            }
            if (bRHCreat)
            {
                double prh = (1000 + rhscale) / movscale;
                g.DrawLine(penmagenta, Convert.ToInt32(prh), 16, Convert.ToInt32(prh), 70);
                g.DrawLine(penWhite, Convert.ToInt32(pr), 15, Convert.ToInt32(prh), 15);
                g.DrawLine(penWhite, Convert.ToInt32(pr), 71, Convert.ToInt32(prh), 71);
            }

            // The top and bottom lines sit at y 15 and y 71, while the vertical edges run from y
            // 16 to y 70. The verticals therefore meet the horizontals without overlapping them.
            g.DrawLine(penWhite, Convert.ToInt32(pl), 15, Convert.ToInt32(pr), 15);
            g.DrawLine(penWhite, Convert.ToInt32(pl), 71, Convert.ToInt32(pr), 71);

            // The left wall edge uses the green pen, and the right edge uses the same pen as the
            // side-wall outer edges.
            g.DrawLine(pengreen, Convert.ToInt32(pl), 16, Convert.ToInt32(pl), 70);
            g.DrawLine(penmagenta, Convert.ToInt32(pr), 16, Convert.ToInt32(pr), 70);
        }

        /// <summary>
        /// Invalidate followed by Update forces the preview to repaint right away, so each step
        /// while holding a button is visible.
        /// </summary>
        private void PicBoxRefresh()
        {
            picBox.Invalidate();
            picBox.Update();
        }
        #endregion

        #region code_btnDown

        /// <summary>
        /// Shared MouseUp for all six step buttons. The timer is stopped and disposed first, so no
        /// tick can run after the release.
        /// </summary>
        private void btnDownChange_MouseUp(object sender, MouseEventArgs e)
        {
            //停止timer
            stateTimer.Change(-1, -1);
            stateTimer.Dispose();

            // A release of any button other than the left only clears the flag, so a press with
            // another mouse button never produces a single step.
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
            {
                btnDownChange = false;
                return;
            }

            // btnDownChange初始化值false, 如果按下过箭头，btnDownChange就会为true，此时此判定不会执行
            if (!btnDownChange)
            {
                // A quick click released before the first tick at 500 ms arrives here with the
                // flag false, and this switch gives exactly one step for the button recorded by
                // MouseDown. After a hold that already stepped, the switch is skipped, so the
                // release adds no extra step.
                switch (m_IndexStateTimer)
                {
                    case 1:
                        btnWallWidthUpOnetime();
                        break;
                    case 2:
                        btnWallWidthDownOnetime();
                        break;
                    case 3:
                        btnLeftHeatUpOnetime();
                        break;
                    case 4:
                        btnLeftHeatDownOnetime();
                        break;
                    case 5:
                        btnRightHeatUpOnetime();
                        break;
                    case 6:
                        btnRightHeatDownOnetime();
                        break;
                }
            }

            // Reset for the next press.
            btnDownChange = false;
        }

        #endregion

        #region btnWallWidth

        private void btnWallWidth_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Timer callbacks run off the UI thread, but the step reads and writes a text box and
        /// repaints picBox, so it is queued onto the UI thread. BeginInvoke returns without waiting
        /// for the step.
        /// </summary>
        private void btnWallWidthUpTheading(object stateInfo)
        {
            this.BeginInvoke(new MethodInvoker(btnWallWidthUpOnetime));
        }
        /// <summary>
        /// Adds 30 to the width. GetStrByNumRetainHalf writes the result back as text.
        /// </summary>
        private void btnWallWidthUpOnetime()
        {
            // Set before the value changes, so a MouseUp that follows knows this press has already
            // stepped.
            btnDownChange = true;

            //获取中的毫米数 10/30，进行自动刷新操作
            double w = Convert.ToDouble(stdWidth);
            stdWidth = TgUtility.GetStrByNumRetainHalf((w + 30), 1);
            PicBoxRefresh();
        }
        /// <summary>
        /// The timer first fires after 500 ms, then every 200 ms while the button is held. Its
        /// callback runs on a thread-pool thread, not the UI thread.
        /// </summary>
        private void btnWallWidthUp_MouseDown(object sender, MouseEventArgs e)
        {
            // Set before the timer starts, so the MouseUp switch chooses the width-up step.
            m_IndexStateTimer = 1;
            stateTimer = new System.Threading.Timer(btnWallWidthUpTheading, null, 500, 200);
        }

        private void btnWallWidthDownTheading(object stateInfo)
        {
            // Same hand-off to the UI thread as btnWallWidthUpTheading, for the width-down step.
            this.BeginInvoke(new MethodInvoker(btnWallWidthDownOnetime));
        }
        private void btnWallWidthDownOnetime()
        {
            btnDownChange = true;

            //获取中的毫米数
            double w = Convert.ToDouble(stdWidth);
            // A step is skipped unless the result stays above zero. A width of 30 or less is left
            // unchanged.
            if ((w - 30) > 0)
            {
                stdWidth = TgUtility.GetStrByNumRetainHalf((w - 30), 1);
            }
            // The preview is refreshed even when the step was skipped because the width would not
            // stay above zero.
            PicBoxRefresh();
        }
        private void btnWallWidthDown_MouseDown(object sender, MouseEventArgs e)
        {
            // Index 2 makes a quick click on this button perform a width-down step.
            m_IndexStateTimer = 2;
            stateTimer = new System.Threading.Timer(btnWallWidthDownTheading, null, 500, 200);
        }
        #endregion

        #region code_btnControlUse
        /// <summary>
        /// Enables or disables the direction toggle. When enabled, the up and down images swap
        /// according to bToDown and the button's own state, so the shown image matches the current
        /// split.
        /// </summary>
        private void btnControlUseRefresh(bool bAble)
        {
            if (bAble)
            {
                btnToDownUse.Enabled = true;

                // The four combinations of bToDown and bDown pick which of the two enabled images
                // is the up image. Both true and both false give one assignment, and mixed values
                // give the swapped one.
                if (bToDown)
                {
                    if (btnToDownUse.bDown)
                    {
                        btnToDownUse.ImgStdDown = TgImageRepository.TgWall.QiangDuiHuaKuangHongSeXiangXiaAnJianKeYiShiYong;
                        btnToDownUse.ImgStdUp = TgImageRepository.TgWall.QiangDuiHuaKuangLvSeXiangShangAnJianKeYiShiYong;
                    }
                    else
                    {
                        btnToDownUse.ImgStdUp = TgImageRepository.TgWall.QiangDuiHuaKuangHongSeXiangXiaAnJianKeYiShiYong;
                        btnToDownUse.ImgStdDown = TgImageRepository.TgWall.QiangDuiHuaKuangLvSeXiangShangAnJianKeYiShiYong;
                    }
                }
                else
                {
                    if (btnToDownUse.bDown)
                    {
                        btnToDownUse.ImgStdUp = TgImageRepository.TgWall.QiangDuiHuaKuangHongSeXiangXiaAnJianKeYiShiYong;
                        btnToDownUse.ImgStdDown = TgImageRepository.TgWall.QiangDuiHuaKuangLvSeXiangShangAnJianKeYiShiYong;
                    }
                    else
                    {
                        btnToDownUse.ImgStdDown = TgImageRepository.TgWall.QiangDuiHuaKuangHongSeXiangXiaAnJianKeYiShiYong;
                        btnToDownUse.ImgStdUp = TgImageRepository.TgWall.QiangDuiHuaKuangLvSeXiangShangAnJianKeYiShiYong;
                    }
                }
            }
            else
            {
                btnToDownUse.Enabled = false;

                // When disabled, both states show the same image, chosen only by bToDown.
                if (bToDown)
                {
                    btnToDownUse.ImgStdDown = TgImageRepository.TgWall.QiangDuiHuaKuangHongSeXiangXiaAnJianBuNengShiYong;
                    btnToDownUse.ImgStdUp = TgImageRepository.TgWall.QiangDuiHuaKuangHongSeXiangXiaAnJianBuNengShiYong;
                }
                else
                {
                    btnToDownUse.ImgStdDown = TgImageRepository.TgWall.QiangDuiHuaKuangLvSeXiangShangAnJianBuNengShiYong;
                    btnToDownUse.ImgStdUp = TgImageRepository.TgWall.QiangDuiHuaKuangLvSeXiangShangAnJianBuNengShiYong;
                }
            }

            // Needed so the new images and the enabled state show at once.
            btnToDownUse.TgBtnTwoState_Refresh();
        }


        /// <summary>
        /// The branch where bDown is false enables the left side. Otherwise the direction toggle is
        /// disabled only if the right side is also off, so it stays usable while either side is on.
        /// </summary>
        private void btnLeftControlUse_Click(object sender, EventArgs e)
        {
            if (btnLeftControlUse.bDown == false)
            {
                btnControlUseRefresh(true);
                btnLeftHeatState(true);
                textBoxLeftHeat.Enabled = true;
            }
            else
            {
                if (btnRightControlUse.bDown == false)
                {
                    btnControlUseRefresh(false);
                }
                // The thickness text is kept while the box is disabled, so switching the side back
                // on restores the last value. picBox_Paint ignores that value while the side is
                // off.
                btnLeftHeatState(false);
                textBoxLeftHeat.Enabled = false;
            }

            // Posted rather than painted inline, so the preview repaints after this handler and
            // the button state have settled.
            TgUtility.PostMessage(picBox.Handle, (uint)TgWallTabPage.PICBOX_PAINT, (uint)0, (uint)0);
        }

        /// <summary>
        /// Mirror of btnLeftControlUse_Click with left and right swapped. Both handlers end by
        /// posting the same repaint message.
        /// </summary>
        private void btnRightControlUse_Click(object sender, EventArgs e)
        {
            if (btnRightControlUse.bDown == false)
            {
                btnControlUseRefresh(true);
                btnRightHeatState(true);
                textBoxRightHeat.Enabled = true;
            }
            else
            {
                if (btnLeftControlUse.bDown == false)
                {
                    btnControlUseRefresh(false);
                }
                btnRightHeatState(false);
                textBoxRightHeat.Enabled = false;
            }

            TgUtility.PostMessage(picBox.Handle, (uint)TgWallTabPage.PICBOX_PAINT, (uint)0, (uint)0);
        }

        private void btnToDownUse_Click(object sender, EventArgs e)
        {
            // 设置它的状态为相反值
            bToDown = !bToDown;

            //强制刷新
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 144, 161, 8);
            // Repaints only the strip rectangle that OnPaint chooses by bToDown, and does it at
            // once instead of waiting for the next paint cycle.
            this.Invalidate(rect);
            this.Update();

            // The preview must be redrawn because the mode changes the width used. With 300
            // entered and a 50 left side, a 300 wall is drawn when bToDown is true and a 250 wall
            // when it is false.
            TgUtility.PostMessage(picBox.Handle, (uint)TgWallTabPage.PICBOX_PAINT, (uint)0, (uint)0);
        }
        #endregion

        #region leftHeat
        private void btnLeftHeatUpTheading(object stateInfo)
        {
            // Same hand-off to the UI thread as the width handlers, for the left-up step.
            this.BeginInvoke(new MethodInvoker(btnLeftHeatUpOnetime));
        }

        private void btnLeftHeatUpOnetime()
        {
            // Marks that this press has stepped, for the MouseUp check.
            btnDownChange = true;

            //获取左翼墙的毫米数
            double w = Convert.ToDouble(stdLeftHeat);
            // Side thicknesses step by 10, a third of the width step.
            stdLeftHeat = TgUtility.GetStrByNumRetainHalf((w + 10), 1);
            PicBoxRefresh();
        }

        private void btnLeftHeatUp_MouseDown(object sender, MouseEventArgs e)
        {
            // Index 3 makes a quick click on this button perform a left-up step.
            m_IndexStateTimer = 3;
            stateTimer = new System.Threading.Timer(btnLeftHeatUpTheading, null, 500, 200);
        }

        private void btnLeftHeatDownTheading(object stateInfo)
        {
            this.BeginInvoke(new MethodInvoker(btnLeftHeatDownOnetime));
        }

        private void btnLeftHeatDownOnetime()
        {
            // Marks that this press has stepped, even when the value below stays unchanged.
            btnDownChange = true;

            //获取左翼墙的毫米数
            double w = Convert.ToDouble(stdLeftHeat);
            // Side thickness steps by 10 and may reach 0, matching bContainZero on these text
            // boxes. Values below 10 are left unchanged on a down step.
            if ((w - 10) >= 0)
            {
                stdLeftHeat = TgUtility.GetStrByNumRetainHalf((w - 10), 1);
            }
            PicBoxRefresh();
        }

        private void btnLeftHeatDown_MouseDown(object sender, MouseEventArgs e)
        {
            // Index 4 makes a quick click on this button perform a left-down step.
            m_IndexStateTimer = 4;
            stateTimer = new System.Threading.Timer(btnLeftHeatDownTheading, null, 500, 200);
        }
        #endregion

        #region rightHeat
        private void btnRightHeatUpTheading(object stateInfo)
        {
            // Same hand-off to the UI thread as the other step buttons, for the right-up step.
            this.BeginInvoke(new MethodInvoker(btnRightHeatUpOnetime));
        }

        private void btnRightHeatUpOnetime()
        {
            btnDownChange = true;

            //获取右翼墙的毫米数
            double w = Convert.ToDouble(stdRightHeat);
            // Adds 10 to the right thickness, mirroring the left-up step.
            stdRightHeat = TgUtility.GetStrByNumRetainHalf((w + 10), 1);
            PicBoxRefresh();
        }

        private void btnRightHeatUp_MouseDown(object sender, MouseEventArgs e)
        {
            // Index 5 makes a quick click on this button perform a right-up step.
            m_IndexStateTimer = 5;
            stateTimer = new System.Threading.Timer(btnRightHeatUpTheading, null, 500, 200);
        }

        private void btnRightHeatDownTheading(object stateInfo)
        {
            this.BeginInvoke(new MethodInvoker(btnRightHeatDownOnetime));
        }

        private void btnRightHeatDownOnetime()
        {
            btnDownChange = true;

            //获取右翼墙的毫米数
            double w = Convert.ToDouble(stdRightHeat);
            // Follows the same rule as the left-down step: 10 becomes 0, and 5 stays 5.
            if ((w - 10) >= 0)
            {
                stdRightHeat = TgUtility.GetStrByNumRetainHalf((w - 10), 1);
            }
            PicBoxRefresh();
        }

        private void btnRightHeatDown_MouseDown(object sender, MouseEventArgs e)
        {
            // Index 6 makes a quick click on this button perform a right-down step.
            m_IndexStateTimer = 6;
            stateTimer = new System.Threading.Timer(btnRightHeatDownTheading, null, 500, 200);
        }

        #endregion

        /// <summary>
        /// The step buttons change only the text and do not fire Leave. Their changes therefore
        /// reach the globals only when one of these Leave handlers next runs.
        /// </summary>
        private void textBoxWidth_Leave(object sender, EventArgs e)
        {
            // The repaint comes before the copy, so the preview follows the text even when the
            // dialog is hidden and nothing is copied.
            PicBoxRefresh();
            UpdateGbvData();
        }

        private void textBoxLeftHeat_Leave(object sender, EventArgs e)
        {
            PicBoxRefresh();
            UpdateGbvData();
        }

        private void textBoxRightHeat_Leave(object sender, EventArgs e)
        {
            PicBoxRefresh();
            UpdateGbvData();
        }

        /// <summary>
        /// Copies the current texts to the globals only while the wall dialog exists and is
        /// visible. Otherwise edits stay only in this page.
        /// </summary>
        private void UpdateGbvData() 
        {
            if (TgWallGlobleVar.GbvWallDlg == null ||
                (TgWallGlobleVar.GbvWallDlg != null && !TgWallGlobleVar.GbvWallDlg.Visible))
            {
                return;
            }

            // The globals receive the raw texts, not parsed numbers.
            TgWallGlobleVar.GbvWallWidth = this.stdWidth;
            TgWallGlobleVar.GbvWallLeftHeat = this.stdLeftHeat;
            TgWallGlobleVar.GbvWallRightHeat = this.stdRightHeat;
        }

        /// <summary>
        /// Designer pattern: the container is disposed only on an explicit Dispose, and the base
        /// class is disposed in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region public_value
        /// <summary>
        /// Setting this changes only the text box. It neither repaints nor updates the globals, so
        /// the step methods call PicBoxRefresh themselves afterwards.
        /// </summary>
        public string stdWidth
        {
            get { return this.textBoxWidth.Text; }
            set { this.textBoxWidth.Text = value; }
        }

        /// <summary>
        /// Backed by the left text box, which keeps its text while disabled.
        /// </summary>
        public string stdLeftHeat
        {
            get { return this.textBoxLeftHeat.Text; }
            set { this.textBoxLeftHeat.Text = value; }
        }
        /// <summary>
        /// Backed by the right text box, which keeps its text while disabled.
        /// </summary>
        public string stdRightHeat
        {
            get { return this.textBoxRightHeat.Text; }
            set { this.textBoxRightHeat.Text = value; }
        }

        /// <summary>
        /// Gives callers direct access to the side text boxes, for example to enable or read them
        /// from outside this page.
        /// </summary>
        public TgTextBoxNumOverZero GettextBoxLeftHeat
        {
            get { return this.textBoxLeftHeat; }
        }

        /// <summary>
        /// Same direct access as GettextBoxLeftHeat, for the right text box.
        /// </summary>
        public TgTextBoxNumOverZero GettextBoxRightHeat
        {
            get { return this.textBoxRightHeat; }
        }

        #endregion

        #region layout

        /// <summary>
        /// Only the six step buttons receive MouseDown handlers, and all six share one MouseUp
        /// handler. The three toggles and btnWallWidth use Click, and the three text boxes use
        /// Leave. The width row sits at y 122 and the side row at y 152, with the 8-pixel strip at
        /// y 144 between them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.picBox = new TgWallPicBox();
            this.btnWallWidth = new TgSimpleBtn(TgImageRepository.TgWall.QiangDuiHuaKuangQiangKuanAnJianAnXia, TgImageRepository.TgWall.QiangDuiHuaKuangQiangKuanAnJianZhengChang);
            this.btnWallWidthUp = new TgSimpleBtn(TgImageRepository.TgWall.QiangDuiHuaKuangKuanXiangShangAnJianAnXia, TgImageRepository.TgWall.QiangDuiHuaKuangKuanXiangShangAnJianZhengChang);
            this.btnWallWidthDown = new TgSimpleBtn(TgImageRepository.TgWall.QiangDuiHuaKuangKuanXiangXiaAnJianAnXia, TgImageRepository.TgWall.QiangDuiHuaKuangKuanXiangXiaAnJianZhengChang);
            this.btnLeftControlUse = new TgBtnTwoState(TgImageRepository.TgWall.QiangDuiHuaKuangLvSeAnJianKeYiShiYong, TgImageRepository.TgWall.QiangDuiHuaKuangHongSeAnJianBuNengShiYong);
            this.btnRightControlUse = new TgBtnTwoState(TgImageRepository.TgWall.QiangDuiHuaKuangLvSeAnJianKeYiShiYong, TgImageRepository.TgWall.QiangDuiHuaKuangHongSeAnJianBuNengShiYong);
            this.btnToDownUse = new TgBtnTwoState(TgImageRepository.TgWall.QiangDuiHuaKuangHongSeXiangXiaAnJianKeYiShiYong, TgImageRepository.TgWall.QiangDuiHuaKuangLvSeXiangShangAnJianKeYiShiYong);
            this.textBoxWidth = new TgTextBoxNumOverZero();
            this.btnLeftHeatUp = new TgSimpleBtn(TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangShangAnJianAnXia, TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangShangAnJianZhengChang);
            this.btnLeftHeatDown = new TgSimpleBtn(TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangXiaAnJianAnXia, TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangXiaAnJianZhengChang);
            this.btnRightHeatUp = new TgSimpleBtn(TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangShangAnJianAnXia, TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangShangAnJianZhengChang);
            this.btnRightHeatDown = new TgSimpleBtn(TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangXiaAnJianAnXia, TgImageRepository.TgWall.QiangDuiHuaKuangZhaiXiangXiaAnJianZhengChang);
            this.textBoxLeftHeat = new TgTextBoxNumOverZero();
            this.textBoxRightHeat = new TgTextBoxNumOverZero();
            // 
            // picBox
            // 
            this.picBox.Location = new System.Drawing.Point(0, 0);
            this.picBox.Name = "picBox";
            this.picBox.Size = new System.Drawing.Size(161, 86);
            this.picBox.TabIndex = 0;
            this.picBox.BackColor = System.Drawing.Color.Black;
            this.picBox.Paint += new System.Windows.Forms.PaintEventHandler(this.picBox_Paint);
            // 
            // btnWallWidth
            // 
            this.btnWallWidth.Location = new System.Drawing.Point(6, 122);
            this.btnWallWidth.Name = "btnWallWidth";
            this.btnWallWidth.Size = new System.Drawing.Size(35, 17);
            this.btnWallWidth.TabIndex = 1;
            this.btnWallWidth.Click += new System.EventHandler(this.btnWallWidth_Click);
            // 
            // btnWallWidthUp
            // 
            this.btnWallWidthUp.Location = new System.Drawing.Point(121, 122);
            this.btnWallWidthUp.Name = "btnWallWidthUp";
            this.btnWallWidthUp.Size = new System.Drawing.Size(34, 8);
            this.btnWallWidthUp.TabIndex = 2;
            this.btnWallWidthUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnWallWidthUp_MouseDown);
            this.btnWallWidthUp.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnDownChange_MouseUp);
            // 
            // btnWallWidthDown
            // 
            this.btnWallWidthDown.Location = new System.Drawing.Point(121, 131);
            this.btnWallWidthDown.Name = "btnWallWidthDown";
            this.btnWallWidthDown.Size = new System.Drawing.Size(34, 8);
            this.btnWallWidthDown.TabIndex = 3;
            this.btnWallWidthDown.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnWallWidthDown_MouseDown);
            this.btnWallWidthDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnDownChange_MouseUp);
            // 
            // btnLeftControlUse
            // 
            this.btnLeftControlUse.Location = new System.Drawing.Point(11, 152);
            this.btnLeftControlUse.Name = "btnLeftControlUse";
            this.btnLeftControlUse.Size = new System.Drawing.Size(17, 17);
            this.btnLeftControlUse.TabIndex = 4;
            this.btnLeftControlUse.Click += new System.EventHandler(this.btnLeftControlUse_Click);
            // 
            // btnRightControlUse
            // 
            this.btnRightControlUse.Location = new System.Drawing.Point(133, 152);
            this.btnRightControlUse.Name = "btnRightControlUse";
            this.btnRightControlUse.Size = new System.Drawing.Size(17, 17);
            this.btnRightControlUse.TabIndex = 5;
            this.btnRightControlUse.Click += new System.EventHandler(this.btnRightControlUse_Click);
            // 
            // btnToDownUse
            // 
            this.btnToDownUse.Location = new System.Drawing.Point(74, 151);
            this.btnToDownUse.Name = "btnToDownUse";
            this.btnToDownUse.Size = new System.Drawing.Size(13, 15);
            this.btnToDownUse.TabIndex = 6;
            this.btnToDownUse.Click += new System.EventHandler(this.btnToDownUse_Click);
            // 
            // textBoxWidth
            // 
            this.textBoxWidth.Location = new System.Drawing.Point(43, 123);
            this.textBoxWidth.Name = "textBoxWidth";
            this.textBoxWidth.Size = new System.Drawing.Size(76, 15);
            this.textBoxWidth.TabIndex = 7;
            this.textBoxWidth.Leave += new System.EventHandler(this.textBoxWidth_Leave);
            // 
            // btnLeftHeatUp
            // 
            this.btnLeftHeatUp.Location = new System.Drawing.Point(53, 152);
            this.btnLeftHeatUp.Name = "btnLeftHeatUp";
            this.btnLeftHeatUp.Size = new System.Drawing.Size(17, 8);
            this.btnLeftHeatUp.TabIndex = 8;
            this.btnLeftHeatUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnLeftHeatUp_MouseDown);
            this.btnLeftHeatUp.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnDownChange_MouseUp);
            // 
            // btnLeftHeatDown
            // 
            this.btnLeftHeatDown.Location = new System.Drawing.Point(53, 161);
            this.btnLeftHeatDown.Name = "btnLeftHeatDown";
            this.btnLeftHeatDown.Size = new System.Drawing.Size(17, 8);
            this.btnLeftHeatDown.TabIndex = 9;
            this.btnLeftHeatDown.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnLeftHeatDown_MouseDown);
            this.btnLeftHeatDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnDownChange_MouseUp);
            // 
            // btnRightHeatUp
            // 
            this.btnRightHeatUp.Location = new System.Drawing.Point(91, 152);
            this.btnRightHeatUp.Name = "btnRightHeatUp";
            this.btnRightHeatUp.Size = new System.Drawing.Size(17, 8);
            this.btnRightHeatUp.TabIndex = 10;
            this.btnRightHeatUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnRightHeatUp_MouseDown);
            this.btnRightHeatUp.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnDownChange_MouseUp);
            // 
            // btnRightHeatDown
            // 
            this.btnRightHeatDown.Location = new System.Drawing.Point(91, 161);
            this.btnRightHeatDown.Name = "btnRightHeatDown";
            this.btnRightHeatDown.Size = new System.Drawing.Size(17, 8);
            this.btnRightHeatDown.TabIndex = 11;
            this.btnRightHeatDown.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnRightHeatDown_MouseDown);
            this.btnRightHeatDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnDownChange_MouseUp);
            // 
            // textBoxLeftHeat
            // 
            this.textBoxLeftHeat.Location = new System.Drawing.Point(30, 153);
            this.textBoxLeftHeat.Name = "textBoxLeftHeat";
            this.textBoxLeftHeat.Size = new System.Drawing.Size(21, 15);
            this.textBoxLeftHeat.TabIndex = 12;
            this.textBoxLeftHeat.bContainZero = true;
            this.textBoxLeftHeat.Enabled = false;
            this.textBoxLeftHeat.Leave += new System.EventHandler(this.textBoxLeftHeat_Leave);
            // 
            // textBoxRightHeat
            // 
            this.textBoxRightHeat.Location = new System.Drawing.Point(110, 153);
            this.textBoxRightHeat.Name = "textBoxRightHeat";
            this.textBoxRightHeat.Size = new System.Drawing.Size(21, 15);
            this.textBoxRightHeat.TabIndex = 13;
            this.textBoxRightHeat.bContainZero = true;
            this.textBoxRightHeat.Enabled = false;
            this.textBoxRightHeat.Leave += new System.EventHandler(this.textBoxRightHeat_Leave);
            // 
            // TgWallTabPage
            // 
            this.Controls.Add(this.picBox);
            this.Controls.Add(this.btnWallWidth);
            this.Controls.Add(this.btnWallWidthUp);
            this.Controls.Add(this.btnWallWidthDown);
            this.Controls.Add(this.btnLeftControlUse);
            this.Controls.Add(this.btnRightControlUse);
            this.Controls.Add(this.btnToDownUse);
            this.Controls.Add(this.textBoxWidth);
            this.Controls.Add(this.btnLeftHeatUp);
            this.Controls.Add(this.btnLeftHeatDown);
            this.Controls.Add(this.btnRightHeatUp);
            this.Controls.Add(this.btnRightHeatDown);
            this.Controls.Add(this.textBoxLeftHeat);
            this.Controls.Add(this.textBoxRightHeat);
        }

        #endregion
    }
}
