/*
 * A tab page that edits offset values for three column shapes, selected by indexImg (1 rectangle,
 * 2 circle, 3 regular polygon with a side count and radius), and previews the result. The values
 * are kept only as text in text boxes and vertical labels, and each handler parses them again when
 * it needs a number. Values change through stepper buttons (press-and-hold repeat from a
 * thread-pool timer, marshalled back with BeginInvoke), two draggable slider strips, swap buttons
 * and direct typing. Every change ends in TgStdTabPage_PicBoxRefresh, which repaints the preview
 * and both strips and then copies the strings into the GlobleVar fields for the current shape.
 * Inside one paint, the m_dPreview* fields are written by a Calculate* method, rescaled to pixels,
 * and then read by the PreviewPaint* methods, in that order.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using TgImageRepository;
using ValdeFen;

namespace SelmeZo 
{
    public class TgStdTabPage : TgTabPage
    {
        /// <summary>
        /// Base value for this page's private window message IDs; the two constants below are
        /// posted by the depth Leave handlers and caught in DefWndProc to hide an edit box.
        /// </summary>
        public const int USER = 0x500;
        public const int TEXTBOX_STANDARD_DEPTHUP_HIDE = 0x501;
        public const int TEXTBOX_STANDARD_DEPTHDOWN_HIDE = 0x502;

        #region Designer generated code

        /// <summary>
        /// Container created in InitializeComponent and released in Dispose; the child controls
        /// themselves are held by the page's Controls collection.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private TgSimpleBtn BtnStdWidthLeft;
        private TgSimpleBtn BtnStdWidthSwap;
        private TgSimpleBtn BtnStdWidthRight;
        private TgSimpleBtn BtnStdDepthUp;
        private TgSimpleBtn BtnStdDepthSwap;
        private TgSimpleBtn BtnStdDepthDown;
        private TgSimpleBtn BtnStdWidth;
        private TgSimpleBtn BtnStdWUp;
        private TgSimpleBtn BtnStdWDown;
        private TgSimpleBtn BtnStdDepth;
        private TgSimpleBtn BtnStdDUp;
        private TgSimpleBtn BtnStdDDown;       
        /// <summary>
        /// The four offset boxes hold the split of a total span (left plus right, up plus down);
        /// the two depth boxes start hidden and act only as edit buffers over the labels.
        /// </summary>
        private TgTextBoxNumRetainHalf textBoxStdWidthLeft;
        private TgTextBoxNumRetainHalf textBoxStdWidthRight;
        private TgTextBoxNumRetainHalf textBoxStdDepthUp;
        private TgTextBoxNumRetainHalf textBoxStdDepthDown;
        /// <summary>
        /// Total depth and width boxes; in mode 3 the width box holds the polygon side count and
        /// the depth box holds the radius, as UpdateGbvData's field names show.
        /// </summary>
        private TgTextBoxNumOverZero textBoxStdDepth;
        private TgTextBoxNumOverZero textBoxStdWidth;
        /// <summary>
        /// The new modifier hides any inherited member of the same name, so code in this class
        /// reaches this 98×98 preview box.
        /// </summary>
        private new TgPictureBox picBox;
        /// <summary>
        /// The displayed up/down depth values live in these labels' sVerText; clicking a label
        /// copies its value into the matching hidden text box for editing.
        /// </summary>
        private TgLabelVer labelStdDepthUp;
        private TgLabelVer labelStdDepthDown;
        /// <summary>
        /// Slider strips: the horizontal one (107×22) sets the left/right split and the vertical
        /// one (22×107) sets the up/down split.
        /// </summary>
        private TgPictureBox picBoxWOffset;
        private TgPictureBox picBoxDOffset;

        // 释放任何正在使用的资源
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))//disposing 表示是否释放托管资源（默认true）
            {
                components.Dispose();
            }
            // The base call runs even when disposing is false, so base cleanup is never skipped.
            base.Dispose(disposing);
        }

        public string stdWidthLeft
        {
            get
            {
                return textBoxStdWidthLeft.Text;
            }
            set
            {
                textBoxStdWidthLeft.Text = value;
            }
        }
        public string stdWidthRight
        {
            get
            {
                return textBoxStdWidthRight.Text;
            }
            set
            {
                textBoxStdWidthRight.Text = value;
            }
        }
        /// <summary>
        /// Reads and writes the label, not the text box, so stdDepthUp and stdDepthUpTxtBox can
        /// differ while an edit is in progress; the Leave handler copies the box back into the
        /// label.
        /// </summary>
        public string stdDepthUp
        {
            get
            {
                return labelStdDepthUp.sVerText;
            }
            set
            {
                labelStdDepthUp.sVerText = value;
            }
        }
        public string stdDepthDown
        {
            get
            {
                return labelStdDepthDown.sVerText;
            }
            set
            {
                labelStdDepthDown.sVerText = value;
            }
        }
        public string stdDepth
        {
            get
            {
                return textBoxStdDepth.Text;
            }
            set
            {
                textBoxStdDepth.Text = value;
            }
        }
        public string stdWidth
        {
            get
            {
                return textBoxStdWidth.Text;
            }
            set
            {
                textBoxStdWidth.Text = value;
            }
        }
        /// <summary>
        /// The edit-buffer side of the depth-up value; labelStdDepthUp_Click fills it and
        /// textBoxStdDepthUp_Leave commits it.
        /// </summary>
        public string stdDepthUpTxtBox
        {
            get
            {
                return textBoxStdDepthUp.Text;
            }
            set
            {
                textBoxStdDepthUp.Text = value;
            }
        }
        public string stdDepthDownTxtBox
        {
            get
            {
                return textBoxStdDepthDown.Text;
            }
            set
            {
                textBoxStdDepthDown.Text = value;
            }
        }

        /// <summary>
        /// These two buttons get no event handlers in InitializeComponent, so they are exposed for
        /// the owner to wire up.
        /// </summary>
        public TgSimpleBtn GetBtnStdWidth { get { return BtnStdWidth; } }
        public TgSimpleBtn GetBtnStdDepth { get { return BtnStdDepth; } }

        /// <summary>
        /// Builds every control, sets fixed pixel positions, and wires events. Each of the eight
        /// stepper buttons gets its own MouseDown, which starts the repeat timer, and all share
        /// btnDownChange_MouseUp, which stops it. The depth edit boxes start invisible on top of
        /// the labels, and the page's own MouseClick serves as the shape selector.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.BtnStdWidthLeft = new ValdeFen.TgSimpleBtn(TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangXiangZuoAnJianAnXia,
                TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangXiangZuoAnJianZhengChang);
            this.BtnStdWidthSwap = new ValdeFen.TgSimpleBtn(TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangZuoYouShuJuZhiHuanAnJian); 
            this.BtnStdWidthRight = new ValdeFen.TgSimpleBtn(TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangXiangYouAnJianAnXia,
                TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangXiangYouAnJianZhengChang);
            this.BtnStdDepthUp = new ValdeFen.TgSimpleBtn(TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangZhaiXiangShangAnJianAnXia, 
                TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangZhaiXiangShangAnJianZhengChang);
            this.BtnStdDepthSwap = new ValdeFen.TgSimpleBtn(TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangShangXiaShuJuZhiHuanAnJian); 
            this.BtnStdDepthDown = new ValdeFen.TgSimpleBtn(TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangZhaiXiangXiaAnJianAnXia, 
                TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangZhaiXiangXiaAnJianZhengChang);
            this.BtnStdWidth = new ValdeFen.TgSimpleBtn(TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangHengXiangAnJianAnXia, 
                TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangHengXiangAnJianZhengChang);
            this.BtnStdWUp = new ValdeFen.TgSimpleBtn(TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangKuanXiangShangAnJianAnXia, 
                TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangKuanXiangShangAnJianZhengChang);
            this.BtnStdWDown = new ValdeFen.TgSimpleBtn(TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangKuanXiangXiaAnJianAnXia, 
                TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangKuanXiangXiaAnJianZhengChang);
            this.BtnStdDepth = new ValdeFen.TgSimpleBtn(TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangZongXiangAnJianAnXia,
                TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangZongXiangAnJianZhengChang);
            this.BtnStdDUp = new ValdeFen.TgSimpleBtn(TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangKuanXiangShangAnJianAnXia,
                TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangKuanXiangShangAnJianZhengChang);
            this.BtnStdDDown = new ValdeFen.TgSimpleBtn(TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangKuanXiangXiaAnJianAnXia,
                TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangKuanXiangXiaAnJianZhengChang);
            
            textBoxStdWidthLeft = new TgTextBoxNumRetainHalf();
            textBoxStdWidthRight = new TgTextBoxNumRetainHalf();
            textBoxStdDepthUp = new TgTextBoxNumRetainHalf();
            textBoxStdDepthDown = new TgTextBoxNumRetainHalf();
            textBoxStdDepth = new TgTextBoxNumOverZero();
            textBoxStdWidth = new TgTextBoxNumOverZero();
            picBox = new TgPictureBox();
            labelStdDepthUp = new TgLabelVer();
            labelStdDepthDown = new TgLabelVer();
            picBoxWOffset = new TgPictureBox();
            picBoxDOffset = new TgPictureBox();
            this.BtnStdWidthLeft.Location = new System.Drawing.Point(8, 164);
            this.BtnStdWidthLeft.Name = "BtnStdWidthLeft";
            this.BtnStdWidthLeft.Size = new System.Drawing.Size(14, 17);
            this.BtnStdWidthLeft.TabIndex = 0;
            this.BtnStdWidthLeft.MouseDown += new MouseEventHandler(BtnStdWidthLeft_MouseDown);
            this.BtnStdWidthLeft.MouseUp += new MouseEventHandler(btnDownChange_MouseUp);
            this.BtnStdWidthSwap.Location = new System.Drawing.Point(50, 165);
            this.BtnStdWidthSwap.Name = "BtnStdWidthSwap";
            this.BtnStdWidthSwap.Size = new System.Drawing.Size(17, 15);
            this.BtnStdWidthSwap.TabIndex = 1;
            this.BtnStdWidthSwap.Click += new EventHandler(BtnStdWidthSwap_Click);            
            this.BtnStdWidthRight.Location = new System.Drawing.Point(95, 164);
            this.BtnStdWidthRight.Name = "BtnStdWidthRight";
            this.BtnStdWidthRight.Size = new System.Drawing.Size(14, 17);
            this.BtnStdWidthRight.TabIndex = 2;
            this.BtnStdWidthRight.MouseDown += new MouseEventHandler(BtnStdWidthRight_MouseDown);
            this.BtnStdWidthRight.MouseUp += new MouseEventHandler(btnDownChange_MouseUp);            
            this.BtnStdDepthUp.Location = new System.Drawing.Point(138, 34);
            this.BtnStdDepthUp.Name = "BtnStdDepthUp";
            this.BtnStdDepthUp.Size = new System.Drawing.Size(17, 14);
            this.BtnStdDepthUp.TabIndex = 3;
            this.BtnStdDepthUp.MouseDown += new MouseEventHandler(BtnStdDepthUp_MouseDown);
            this.BtnStdDepthUp.MouseUp += new MouseEventHandler(btnDownChange_MouseUp);
            this.BtnStdDepthSwap.Location = new System.Drawing.Point(139, 76);
            this.BtnStdDepthSwap.Name = "BtnStdDepthSwap";
            this.BtnStdDepthSwap.Size = new System.Drawing.Size(15, 17);
            this.BtnStdDepthSwap.TabIndex = 4;
            this.BtnStdDepthSwap.Click += new EventHandler(BtnStdDepthSwap_Click);            
            this.BtnStdDepthDown.Location = new System.Drawing.Point(138, 121);
            this.BtnStdDepthDown.Name = "BtnStdDepthDown";
            this.BtnStdDepthDown.Size = new System.Drawing.Size(17, 14);
            this.BtnStdDepthDown.TabIndex = 5;
            this.BtnStdDepthDown.MouseDown += new MouseEventHandler(BtnStdDepthDown_MouseDown);
            this.BtnStdDepthDown.MouseUp += new MouseEventHandler(btnDownChange_MouseUp);
            this.BtnStdWidth.Location = new System.Drawing.Point(45, 195);
            this.BtnStdWidth.Name = "BtnStdWidth";
            this.BtnStdWidth.Size = new System.Drawing.Size(35, 17);
            this.BtnStdWidth.TabIndex = 6;            
            this.BtnStdWUp.Location = new System.Drawing.Point(122, 195);
            this.BtnStdWUp.Name = "BtnStdWUp";
            this.BtnStdWUp.Size = new System.Drawing.Size(34, 8);
            this.BtnStdWUp.TabIndex = 7;
            this.BtnStdWUp.MouseDown += new MouseEventHandler(BtnStdWUp_MouseDown);
            this.BtnStdWUp.MouseUp += new MouseEventHandler(btnDownChange_MouseUp);
            this.BtnStdWDown.Location = new System.Drawing.Point(122, 204);
            this.BtnStdWDown.Name = "BtnStdWDown";
            this.BtnStdWDown.Size = new System.Drawing.Size(34, 8);
            this.BtnStdWDown.TabIndex = 8;
            this.BtnStdWDown.MouseDown += new MouseEventHandler(BtnStdWDown_MouseDown);
            this.BtnStdWDown.MouseUp += new MouseEventHandler(btnDownChange_MouseUp);
            this.BtnStdDepth.Location = new System.Drawing.Point(45, 224);
            this.BtnStdDepth.Name = "BtnStdDepth";
            this.BtnStdDepth.Size = new System.Drawing.Size(35, 17);
            this.BtnStdDepth.TabIndex = 9;            
            this.BtnStdDUp.Location = new System.Drawing.Point(122, 224);
            this.BtnStdDUp.Name = "BtnStdDUp";
            this.BtnStdDUp.Size = new System.Drawing.Size(34, 8);
            this.BtnStdDUp.TabIndex = 10;
            this.BtnStdDUp.MouseDown += new MouseEventHandler(BtnStdDUp_MouseDown);
            this.BtnStdDUp.MouseUp += new MouseEventHandler(btnDownChange_MouseUp);
            this.BtnStdDDown.Location = new System.Drawing.Point(122, 233);
            this.BtnStdDDown.Name = "BtnStdDDown";
            this.BtnStdDDown.Size = new System.Drawing.Size(34, 8);
            this.BtnStdDDown.TabIndex = 11;
            this.BtnStdDDown.MouseDown += new MouseEventHandler(BtnStdDDown_MouseDown);
            this.BtnStdDDown.MouseUp += new MouseEventHandler(btnDownChange_MouseUp);
           
            this.textBoxStdWidthLeft.Location = new System.Drawing.Point(26, 165);
            this.textBoxStdWidthLeft.Name = "textBoxStdWidthLeft";
            this.textBoxStdWidthLeft.Size = new System.Drawing.Size(24, 15);
            this.textBoxStdWidthLeft.TabIndex = 12;
            this.textBoxStdWidthLeft.Leave += new EventHandler(textBoxStdWidthLeft_Leave);
            this.textBoxStdWidthRight.Location = new System.Drawing.Point(68, 165);
            this.textBoxStdWidthRight.Name = "textBoxStdWidthRight";
            this.textBoxStdWidthRight.Size = new System.Drawing.Size(23, 15);
            this.textBoxStdWidthRight.TabIndex = 13;
            this.textBoxStdWidthRight.Leave += new EventHandler(textBoxStdWidthRight_Leave);
            this.textBoxStdDepthUp.Location = new System.Drawing.Point(137, 55);
            this.textBoxStdDepthUp.Name = "textBoxStdDepthUp";
            this.textBoxStdDepthUp.Size = new System.Drawing.Size(24, 15);
            this.textBoxStdDepthUp.TabIndex = 14;
            this.textBoxStdDepthUp.Visible = false;
            this.textBoxStdDepthUp.Leave += new EventHandler(textBoxStdDepthUp_Leave);
            this.textBoxStdDepthDown.Location = new System.Drawing.Point(137, 97);
            this.textBoxStdDepthDown.Name = "textBoxStdDepthDown";
            this.textBoxStdDepthDown.Size = new System.Drawing.Size(24, 15);
            this.textBoxStdDepthDown.TabIndex = 15;
            this.textBoxStdDepthDown.Visible = false;
            this.textBoxStdDepthDown.Leave += new EventHandler(textBoxStdDepthDown_Leave);
            this.textBoxStdWidth.Location = new System.Drawing.Point(83, 197);
            this.textBoxStdWidth.Name = "textBoxStdWidth";
            this.textBoxStdWidth.Size = new System.Drawing.Size(36, 14);
            this.textBoxStdWidth.TabIndex = 16;
            this.textBoxStdWidth.Leave += new EventHandler(textBoxStdWidth_Leave);
            this.textBoxStdDepth.Location = new System.Drawing.Point(83, 226);
            this.textBoxStdDepth.Name = "textBoxStdDepth";
            this.textBoxStdDepth.Size = new System.Drawing.Size(36, 14);
            this.textBoxStdDepth.TabIndex = 17;
            this.textBoxStdDepth.Leave += new EventHandler(textBoxStdDepth_Leave);
            this.picBox.Location = new System.Drawing.Point(9, 35);
            this.picBox.Name = "picBox";
            this.picBox.Size = new System.Drawing.Size(98, 98);
            this.picBox.TabIndex = 18;
            this.picBox.BackColor = System.Drawing.Color.Black;
            this.picBox.Paint += new PaintEventHandler(picBox_Paint);
            this.labelStdDepthUp.AutoSize = false;
            this.labelStdDepthUp.Location = new System.Drawing.Point(139, 52);
            this.labelStdDepthUp.Name = "labelStdDepthUp";
            this.labelStdDepthUp.Size = new System.Drawing.Size(15, 23);
            this.labelStdDepthUp.TabIndex = 19;
            this.labelStdDepthUp.Click += new EventHandler(labelStdDepthUp_Click);
            this.labelStdDepthDown.AutoSize = false;
            this.labelStdDepthDown.Location = new System.Drawing.Point(139, 94);
            this.labelStdDepthDown.Name = "labelStdDepthDown";
            this.labelStdDepthDown.Size = new System.Drawing.Size(15, 23);
            this.labelStdDepthDown.TabIndex = 20;
            this.labelStdDepthDown.Click += new EventHandler(labelStdDepthDown_Click);
            this.picBoxWOffset.Location = new System.Drawing.Point(5, 136);
            this.picBoxWOffset.Name = "picBoxWOffset";
            this.picBoxWOffset.Size = new System.Drawing.Size(107, 22);
            this.picBoxWOffset.TabIndex = 21;
            this.picBoxWOffset.BackColor = System.Drawing.Color.Black;
            this.picBoxWOffset.Paint += new PaintEventHandler(picBoxWOffset_Paint);
            this.picBoxWOffset.MouseDown += new MouseEventHandler(picBoxWOffset_MouseDown);
            this.picBoxWOffset.MouseMove += new MouseEventHandler(picBoxWOffset_MouseMove);
            this.picBoxWOffset.MouseUp += new MouseEventHandler(picBoxWOffset_MouseUp);
            this.picBoxDOffset.Location = new System.Drawing.Point(110, 31);
            this.picBoxDOffset.Name = "picBoxDOffset";
            this.picBoxDOffset.Size = new System.Drawing.Size(22, 107);
            this.picBoxDOffset.TabIndex = 22;
            this.picBoxDOffset.BackColor = System.Drawing.Color.Black;
            this.picBoxDOffset.Paint += new PaintEventHandler(picBoxDOffset_Paint);
            this.picBoxDOffset.MouseDown += new MouseEventHandler(picBoxDOffset_MouseDown);
            this.picBoxDOffset.MouseMove += new MouseEventHandler(picBoxDOffset_MouseMove);
            this.picBoxDOffset.MouseUp += new MouseEventHandler(picBoxDOffset_MouseUp);
            this.Controls.Add(this.BtnStdWidthLeft);
            this.Controls.Add(this.BtnStdWidthSwap);
            this.Controls.Add(this.BtnStdWidthRight);
            this.Controls.Add(this.BtnStdDepthUp);
            this.Controls.Add(this.BtnStdDepthSwap);
            this.Controls.Add(this.BtnStdDepthDown);
            this.Controls.Add(this.BtnStdWidth);
            this.Controls.Add(this.BtnStdWUp);
            this.Controls.Add(this.BtnStdWDown);
            this.Controls.Add(this.BtnStdDepth);
            this.Controls.Add(this.BtnStdDUp);
            this.Controls.Add(this.BtnStdDDown); 
            this.Controls.Add(this.textBoxStdWidthLeft);
            this.Controls.Add(this.textBoxStdWidthRight);
            this.Controls.Add(this.textBoxStdDepthUp);
            this.Controls.Add(this.textBoxStdDepthDown);
            this.Controls.Add(this.textBoxStdDepth);
            this.Controls.Add(this.textBoxStdWidth);
            this.Controls.Add(this.picBox);
            this.Controls.Add(this.labelStdDepthUp);
            this.Controls.Add(this.labelStdDepthDown);
            this.Controls.Add(this.picBoxWOffset);
            this.Controls.Add(this.picBoxDOffset);
            this.MouseClick += new MouseEventHandler(TgStdTabPage_MouseClick);
        }

        #endregion Designer generated code

        /// <summary>
        /// Current shape mode: 1, 2 or 3. The setter does no range check and triggers no repaint,
        /// and any other value makes most switches in this class do nothing.
        /// </summary>
        private int indexImg;
        public int IndexImg
        {
            get
            {
                return indexImg;
            }
            set
            {
                indexImg = value;
            }
        }
        /// <summary>
        /// Drag flags set by a strip's MouseDown and cleared by its MouseUp; MouseMove changes
        /// values only while its flag is set.
        /// </summary>
        private bool bWDrag, bDDrag;
        /// <summary>
        /// Written when a strip drag starts, from the screen cursor position less an amount derived
        /// from the pointer position in the strip.
        /// </summary>
        private int iCursorX, iCursorY;//Cursor.Position.X,Y
        
        /// <summary>
        /// Set to true by every *Onetime step. MouseUp reads it to decide whether a step already
        /// happened during the hold; if none did, the release performs exactly one step.
        /// </summary>
        private bool btnDownChange;//mouse lbutton up change
        /// <summary>
        /// A new timer is created on each stepper press; btnDownChange_MouseUp stops and disposes
        /// it.
        /// </summary>
        private System.Threading.Timer stateTimer;
        /// <summary>
        /// Which of the eight steppers was pressed last (1 to 8); btnDownChange_MouseUp maps it to
        /// the matching *Onetime method.
        /// </summary>
        private int m_IndexStateTimer;
        /// <summary>
        /// Step size for offset, width and depth steppers; the mode 3 side count steps by 1
        /// instead.
        /// </summary>
        private static int iSetp = 50;
        #region Constructor

        /// <summary>
        /// InitializeComponent runs first so every control exists before any field or handler
        /// touches it. The zero assignments repeat the default values of the preview fields.
        /// m_IndexStateTimer starts at 1, and stateTimer stays null until the first stepper press.
        /// </summary>
        public TgStdTabPage()
        {
            InitializeComponent();
            indexImg = 1;
            #region
            m_iPreviewX = 0;
            m_iPreviewY = 0;
            m_iPreviewX1 = 0;
            m_iPreviewY1 = 0;
            m_iPreviewX2 = 0;
            m_iPreviewY2 = 0;
            m_iPreviewX3 = 0;
            m_iPreviewY3 = 0;
            m_iPreviewX4 = 0;
            m_iPreviewY4 = 0;

            m_dPreviewX = 0;
            m_dPreviewY = 0;
            m_dPreviewX1 = 0;
            m_dPreviewY1 = 0;
            m_dPreviewX2 = 0;
            m_dPreviewY2 = 0;
            m_dPreviewX3 = 0;
            m_dPreviewY3 = 0;
            m_dPreviewX4 = 0;
            m_dPreviewY4 = 0;
            #endregion
            bWDrag = false;
            bDDrag = false;
            iCursorX = 0;
            iCursorY = 0;
            btnDownChange = false;
            m_IndexStateTimer = 1;
            stateTimer = null ;
        }

        #endregion Constructor

        #region Paint
        /// <summary>
        /// picBox paint picture
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            // Draws the page background for the current shape after the base paint. The three mode
            // images are painted over a 161×250 area at the page origin, and any other indexImg
            // leaves only the base paint.
            base.OnPaint(pe);
            Graphics gg = pe.Graphics;
            Image imgCover = null;
            switch (indexImg)
            {
                case 1://rect
                    imgCover = TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangJuXingJieMianDiTu;
                    break;
                case 2://circle
                    imgCover = TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangYuanXingJieMianDiTu;
                    break;
                case 3:
                    imgCover = TgImageRepository.TgColumn.BiaoZhunZhuDuiHuaKuangDuoBianXingJieMianDiTu;
                    break;
                default:
                    break;
            }
            // Both size groups passed here are 161×250, so the image region is drawn at the same
            // size.
            if(imgCover!=null)
                TgUtility.FillRegionImage(ref gg, imgCover, 0, 0, 161, 250, 0, 0, 161, 250);
        }

        /// <summary>
        /// get data
        /// </summary>
        /// <param name="dLeft"></param>
        /// <param name="dWidth"></param>
        /// <param name="dCell"></param>
        private void GetWidthData(ref double dLeft, ref double dWidth, ref double dCell)
        {
            // Returns the horizontal span for the slider and the value per slider pixel. The span
            // is the width in mode 1, the depth (diameter) in mode 2, and twice the depth (radius)
            // in mode 3. dCell divides by 80 because the slider's usable length runs from pixel 13
            // to 93. Example: mode 1 width 400 gives dCell 5, so each strip pixel is worth 5
            // units. For an unknown mode, dWidth keeps the caller's value and dCell follows from
            // it.
            dLeft = Convert.ToDouble(stdWidthLeft);
            switch (indexImg)
            {
                case 1:
                    dWidth = Convert.ToDouble(stdWidth);
                    break;
                case 2:
                    dWidth = Convert.ToDouble(stdDepth);
                    break;
                case 3:
                    dWidth = Convert.ToDouble(stdDepth) * 2;
                    break;
                default:
                    break;
            }
            dCell = dWidth / 80;
        }
        /// <summary>
        /// Vertical counterpart of GetWidthData: modes 1 and 2 both use stdDepth as the span, and
        /// mode 3 uses twice the radius, with the same 80-pixel divisor for dCell.
        /// </summary>
        private void GetDepthData(ref double dUp, ref double dDepth, ref double dCell)
        {

            dUp = Convert.ToDouble(stdDepthUp);
            switch (indexImg)
            {
                case 1:
                    dDepth = Convert.ToDouble(stdDepth);
                    break;
                case 2:
                    dDepth = Convert.ToDouble(stdDepth);
                    break;
                case 3:
                    dDepth = Convert.ToDouble(stdDepth) * 2;
                    break;
                default:
                    break;
            }
            dCell = dDepth / 80;
        }
        #endregion Paint

        /// <summary>
        /// The three rectangles along the top of the page act as shape tabs. A click on the tab
        /// already active does nothing. Otherwise indexImg changes first, then the owning dialog is
        /// told which parameter page to use, and then a full refresh repaints the background and
        /// the preview under the new mode.
        /// </summary>
        private void TgStdTabPage_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Rectangle r1 = new Rectangle(9, 3, 47, 25);
                Rectangle r2 = new Rectangle(57, 3, 48, 25);
                Rectangle r3 = new Rectangle(106, 3, 46, 25);
                if (r1.Contains(e.X, e.Y))
                {
                    if (indexImg != 1)
                    {
                        indexImg = 1;
                        GlobleVar.GbvColDlg.switchEachPagetoProcess((int)enumParamValue.TgRectColumn);
                        TgStdTabPage_Refresh();
                    }
                }
                else if (r2.Contains(e.X, e.Y))
                {
                    if (indexImg != 2)
                    {
                        indexImg = 2;
                        GlobleVar.GbvColDlg.switchEachPagetoProcess((int)enumParamValue.TgCircleColumn);
                        TgStdTabPage_Refresh();
                    }
                }
                else if (r3.Contains(e.X, e.Y))
                {
                    if (indexImg != 3)
                    {
                        indexImg = 3;
                        GlobleVar.GbvColDlg.switchEachPagetoProcess((int)enumParamValue.TgMultiColumn);
                        TgStdTabPage_Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Region area refresh,similar as invalidate and update
        /// </summary>
        public void TgStdTabPage_PicBoxRefresh()
        {
            // Invalidate followed by Update forces a synchronous repaint of the preview, then of
            // both strips. After that, UpdateGbvData publishes the current strings, so the global
            // values always match what was just drawn.
            picBox.Invalidate();
            picBox.Update();
            TgStdTabPage_picBoxWOffsetRefresh();
            TgStdTabPage_picBoxDOffsetRefresh();
            UpdateGbvData();
        }
        public void TgStdTabPage_picBoxWOffsetRefresh()
        {
            picBoxWOffset.Invalidate();
            picBoxWOffset.Update();
        }
        public void TgStdTabPage_picBoxDOffsetRefresh()
        {
            picBoxDOffset.Invalidate();
            picBoxDOffset.Update();
        }
        /// <summary>
        /// Control refresh,similar as invalidate and update
        /// </summary>
        public void TgStdTabPage_Refresh()
        {
            // Repaints the page itself (needed after a mode change swaps the background image)
            // before doing the preview refresh.
            Invalidate();
            Update();
            TgStdTabPage_PicBoxRefresh();
        }


        /// <summary>
        /// Shared release handler for all eight steppers. The timer is stopped with Infinite before
        /// Dispose so no further ticks are queued. If btnDownChange is still false, no timed step
        /// ran (the button was released within the first 500 ms), so one step is done here. The
        /// flag is then cleared for the next press.
        /// </summary>
        private void btnDownChange_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {               
                stateTimer.Change(Timeout.Infinite, Timeout.Infinite);
                stateTimer.Dispose();
                if (!btnDownChange)
                {
                    switch (m_IndexStateTimer)
                    {
                        case 1: BtnStdWidthLeftOnetime(); break;
                        case 2: BtnStdWidthRightOnetime(); break;
                        case 3: BtnStdDepthUpOnetime(); break;
                        case 4: BtnStdDepthDownOnetime(); break;
                        case 5: BtnStdWUpOnetime(); break;
                        case 6: BtnStdWDownOnetime(); break;
                        case 7: BtnStdDUpOnetime(); break;
                        case 8: BtnStdDDownOnetime(); break;
                        default: break;
                    }                    
                }
                btnDownChange = false;
            }
        }
        
        /// <summary>
        /// System.Threading.Timer callback. It runs on a thread-pool thread, not the UI thread, and
        /// posts the step to the UI thread, where it sets control text and refreshes.
        /// </summary>
        void BtnStdWidthLeftTheading(object stateInfo)        
        {
            // BeginInvoke queues the step on the UI thread and returns at once, so the timer
            // thread never touches a control.
            BeginInvoke(new MethodInvoker(BtnStdWidthLeftOnetime));
        }

        /// <summary>
        /// Moves the offset point by iSetp while keeping left plus right constant. Example: left
        /// 200 and right 200 become 250 and 150. No limit is applied, so repeated steps can drive
        /// the right value negative.
        /// </summary>
        private void BtnStdWidthLeftOnetime()
        {
            // Set before the update so a later MouseUp knows a step has already happened.
            btnDownChange = true;
            double dLeft = Convert.ToDouble(stdWidthLeft);
            stdWidthLeft = TgUtility.GetStrByNumRetainHalf((dLeft + iSetp), 1);
            double dRight = Convert.ToDouble(stdWidthRight);
            stdWidthRight = TgUtility.GetStrByNumRetainHalf((dRight - iSetp), 1);
            TgStdTabPage_PicBoxRefresh();
        }
        /// <summary>
        /// The first tick comes after 500 ms and then every 200 ms. Holding for 1 second gives
        /// ticks at 500, 700 and 900 ms, which is three steps.
        /// </summary>
        private void BtnStdWidthLeft_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {                
                m_IndexStateTimer = 1;
                stateTimer = new System.Threading.Timer(new TimerCallback(BtnStdWidthLeftTheading));
                stateTimer.Change(500, 200);
            }
        }
        /// <summary>
        /// Exchanges the left and right values, mirroring the offset across the span; both are
        /// re-formatted through GetStrByNumRetainHalf.
        /// </summary>
        private void BtnStdWidthSwap_Click(object sender, EventArgs e)
        {
            double dLeft = Convert.ToDouble(stdWidthLeft);
            double dRight = Convert.ToDouble(stdWidthRight);
            stdWidthLeft = TgUtility.GetStrByNumRetainHalf(dRight, 1);
            stdWidthRight = TgUtility.GetStrByNumRetainHalf(dLeft, 1);
            this.TgStdTabPage_PicBoxRefresh();
        }
        void BtnStdWidthRightTheading(object stateInfo)
        {
            BeginInvoke(new MethodInvoker(BtnStdWidthRightOnetime));
        }
        /// <summary>
        /// Mirror of BtnStdWidthLeftOnetime: left drops by iSetp and right grows by the same
        /// amount, so the sum is unchanged.
        /// </summary>
        private void BtnStdWidthRightOnetime()
        {
            btnDownChange = true;
            double dLeft = Convert.ToDouble(stdWidthLeft);
            stdWidthLeft = TgUtility.GetStrByNumRetainHalf(dLeft - iSetp, 1);
            double dRight = Convert.ToDouble(stdWidthRight);
            stdWidthRight = TgUtility.GetStrByNumRetainHalf(dRight + iSetp, 1);
            TgStdTabPage_PicBoxRefresh();
        }
        /// <summary>
        /// Same repeat timing as the left stepper, tagged 2 for the release handler.
        /// </summary>
        private void BtnStdWidthRight_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_IndexStateTimer = 2;
                stateTimer = new System.Threading.Timer(new TimerCallback(BtnStdWidthRightTheading));
                stateTimer.Change(500, 200);
            }
        }
        void BtnStdDepthUpTheading(object stateInfo)
        {
            BeginInvoke(new MethodInvoker(BtnStdDepthUpOnetime));
        }
        /// <summary>
        /// Works on the label values (stdDepthUp/stdDepthDown), not the hidden edit boxes: up grows
        /// by iSetp and down shrinks by the same, so the sum is constant.
        /// </summary>
        private void BtnStdDepthUpOnetime()
        {
            btnDownChange = true;
            double dUp = Convert.ToDouble(stdDepthUp);
            stdDepthUp = TgUtility.GetStrByNumRetainHalf(dUp + iSetp, 1);
            double dDown = Convert.ToDouble(stdDepthDown);
            stdDepthDown = TgUtility.GetStrByNumRetainHalf(dDown - iSetp, 1);
            TgStdTabPage_PicBoxRefresh();
        }
        /// <summary>
        /// Same 500/200 ms repeat, tagged 3.
        /// </summary>
        private void BtnStdDepthUp_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {                
                m_IndexStateTimer = 3;
                stateTimer = new System.Threading.Timer(new TimerCallback(BtnStdDepthUpTheading));
                stateTimer.Change(500, 200);
            }
        }
        /// <summary>
        /// Exchanges the up and down label values, mirroring the offset vertically.
        /// </summary>
        private void BtnStdDepthSwap_Click(object sender, EventArgs e)
        {
            double dUp = Convert.ToDouble(stdDepthUp);
            double dDown = Convert.ToDouble(stdDepthDown);
            stdDepthUp = TgUtility.GetStrByNumRetainHalf(dDown, 1);
            stdDepthDown = TgUtility.GetStrByNumRetainHalf(dUp, 1);
            this.TgStdTabPage_PicBoxRefresh();
        }
        void BtnStdDepthDownTheading(object stateInfo)
        {
            BeginInvoke(new MethodInvoker(BtnStdDepthDownOnetime));
        }
        /// <summary>
        /// Up shrinks and down grows by iSetp, keeping their sum.
        /// </summary>
        private void BtnStdDepthDownOnetime()
        {
            btnDownChange = true;
            double dUp = Convert.ToDouble(stdDepthUp);
            stdDepthUp = TgUtility.GetStrByNumRetainHalf(dUp - iSetp, 1);
            double dDown = Convert.ToDouble(stdDepthDown);
            stdDepthDown = TgUtility.GetStrByNumRetainHalf(dDown + iSetp, 1);
            TgStdTabPage_PicBoxRefresh();
        }
        /// <summary>
        /// Same 500/200 ms repeat, tagged 4.
        /// </summary>
        private void BtnStdDepthDown_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {                
                m_IndexStateTimer = 4;
                stateTimer = new System.Threading.Timer(new TimerCallback(BtnStdDepthDownTheading));
                stateTimer.Change(500, 200);
            }
        }
        void BtnStdWUpTheading(object stateInfo)
        {
            BeginInvoke(new MethodInvoker(BtnStdWUpOnetime));
        }
        /// <summary>
        /// Parses stdWidth as an integer. In modes 1 and 2 it grows by iSetp with no upper bound.
        /// In mode 3 it is the side count and grows by 1 up to 12. After the change,
        /// WidthTextboxChanged re-derives the offsets.
        /// </summary>
        private void BtnStdWUpOnetime()
        {
            btnDownChange = true;
            int iNum = Convert.ToInt32(stdWidth);
            if (indexImg != 3)
            {
                stdWidth = Convert.ToString(iNum + iSetp);
            }
            else
            {
                // At 12 sides the method returns before any update or refresh, so holding the
                // button at the limit has no effect.
                if ((iNum + 1) > 12)
                    return;
                stdWidth = Convert.ToString(iNum + 1);
            };
            WidthTextboxChanged();
            TgStdTabPage_PicBoxRefresh();
        }
        /// <summary>
        /// Same 500/200 ms repeat, tagged 5.
        /// </summary>
        private void BtnStdWUp_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {                
                m_IndexStateTimer = 5;
                stateTimer = new System.Threading.Timer(new TimerCallback(BtnStdWUpTheading));
                stateTimer.Change(500, 200);
            }
        }
        void BtnStdWDownTheading(object stateInfo)
        {
            BeginInvoke(new MethodInvoker(BtnStdWDownOnetime));
        }
        /// <summary>
        /// In modes 1 and 2, a step that would reach zero or below is refused, so a width of 50
        /// stays 50. In mode 3 the side count cannot go under 3. A refused step returns without a
        /// refresh.
        /// </summary>
        private void BtnStdWDownOnetime()
        {
            btnDownChange = true;
            int iNum = Convert.ToInt32(stdWidth);
            if (indexImg != 3)
            {
                if ((iNum - iSetp) <= 0)
                    return;
                stdWidth = Convert.ToString(iNum - iSetp);
            }
            else
            {
                if ((iNum - 1) < 3)
                    return;
                stdWidth = Convert.ToString(iNum - 1);
            }
            WidthTextboxChanged();
            TgStdTabPage_PicBoxRefresh();
        }
        /// <summary>
        /// Same 500/200 ms repeat, tagged 6.
        /// </summary>
        private void BtnStdWDown_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_IndexStateTimer = 6;
                stateTimer = new System.Threading.Timer(new TimerCallback(BtnStdWDownTheading));
                stateTimer.Change(500, 200);
            }
        }
        void BtnStdDUpTheading(object stateInfo)
        {
            BeginInvoke(new MethodInvoker(BtnStdDUpOnetime));
        }
        /// <summary>
        /// Depth grows by iSetp in every mode with no upper bound; DepthTextboxChanged then
        /// re-centres the offsets for the current shape.
        /// </summary>
        private void BtnStdDUpOnetime()
        {
            btnDownChange = true;
            int iNum = Convert.ToInt32(stdDepth);
            stdDepth = Convert.ToString(iNum + iSetp);
            DepthTextboxChanged();
            TgStdTabPage_PicBoxRefresh();
        }
        /// <summary>
        /// Same 500/200 ms repeat, tagged 7.
        /// </summary>
        private void BtnStdDUp_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {                
                m_IndexStateTimer = 7;
                stateTimer = new System.Threading.Timer(new TimerCallback(BtnStdDUpTheading));
                stateTimer.Change(500, 200);
            }
        }
        void BtnStdDDownTheading(object stateInfo)
        {
            BeginInvoke(new MethodInvoker(BtnStdDDownOnetime));
        }
        /// <summary>
        /// Refuses a step that would bring the depth to zero or below (for example, 50 stays 50),
        /// returning before any update.
        /// </summary>
        private void BtnStdDDownOnetime()
        {
            btnDownChange = true;
            int iNum = Convert.ToInt32(stdDepth);
            if ((iNum - iSetp) <= 0)
                return;
            stdDepth = Convert.ToString(iNum - iSetp);
            DepthTextboxChanged();
            TgStdTabPage_PicBoxRefresh();
        }
        /// <summary>
        /// Same 500/200 ms repeat, tagged 8.
        /// </summary>
        private void BtnStdDDown_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {                
                m_IndexStateTimer = 8;
                stateTimer = new System.Threading.Timer(new TimerCallback(BtnStdDDownTheading));
                stateTimer.Change(500, 200);
            }
        }
        /// <summary>
        /// After the left value is typed, right becomes total minus left. The total is chosen per
        /// mode, the same way as in GetWidthData. Example: mode 3 with radius 100 gives a total of
        /// 200, so typing left 60 sets right to 140.
        /// </summary>
        private void textBoxStdWidthLeft_Leave(object sender, EventArgs e)
        {
            double dTotal = 0;
            switch (indexImg)
            {
                case 1:
                    dTotal = Convert.ToDouble(stdWidth);
                    break;
                case 2:
                    dTotal = Convert.ToDouble(stdDepth);
                    break;
                case 3:
                    dTotal = Convert.ToDouble(stdDepth)*2;
                    break;
                default:
                    break;
            }
            dTotal = dTotal - Convert.ToDouble(stdWidthLeft);
            stdWidthRight = TgUtility.GetStrByNumRetainHalf(dTotal, 1);
            this.TgStdTabPage_PicBoxRefresh();
        }

        /// <summary>
        /// Mirror of the left handler: left is recomputed as total minus the typed right value.
        /// </summary>
        private void textBoxStdWidthRight_Leave(object sender, EventArgs e)
        {
            double dTotal = 0;
            switch (indexImg)
            {
                case 1:
                    dTotal = Convert.ToDouble(stdWidth);
                    break;
                case 2:
                    dTotal = Convert.ToDouble(stdDepth);
                    break;
                case 3:
                    dTotal = Convert.ToDouble(stdDepth) * 2;
                    break;
                default:
                    break;
            }
            dTotal = dTotal - Convert.ToDouble(stdWidthRight);
            stdWidthLeft = TgUtility.GetStrByNumRetainHalf(dTotal, 1);
            this.TgStdTabPage_PicBoxRefresh();
        }

        /// <summary>
        /// Commits a typed up value. The total comes from stdDepth (doubled in mode 3), the typed
        /// value is subtracted, then the box text is copied into the label and down is set to the
        /// remainder. Hiding the box is posted as a message instead of being done inside Leave, so
        /// it happens only when the message queue dispatches it, after this handler returns.
        /// </summary>
        private void textBoxStdDepthUp_Leave(object sender, EventArgs e)
        {
            double dTotal = 0;
            switch (indexImg)
            {
                case 1:
                case 2:
                    dTotal = Convert.ToDouble(stdDepth);
                    break;
                case 3:
                    dTotal = Convert.ToDouble(stdDepth) * 2;
                    break;
                default:
                    break;
            }
            // The remainder is taken from the edit box before the label is overwritten; both hold
            // the same text at that point anyway.
            dTotal = dTotal - Convert.ToDouble(stdDepthUpTxtBox);
            stdDepthUp = stdDepthUpTxtBox;
            stdDepthDown = TgUtility.GetStrByNumRetainHalf(dTotal, 1);
            TgUtility.PostMessage(Handle, TEXTBOX_STANDARD_DEPTHUP_HIDE, 0, 0);
            this.TgStdTabPage_PicBoxRefresh();
        }

        /// <summary>
        /// Counterpart for the down value: the label takes the typed value, up becomes the
        /// remainder, and a posted message hides the box.
        /// </summary>
        private void textBoxStdDepthDown_Leave(object sender, EventArgs e)
        {
            double dTotal = 0;
            switch (indexImg)
            {
                case 1:
                case 2:
                    dTotal = Convert.ToDouble(stdDepth);
                    break;
                case 3:
                    dTotal = Convert.ToDouble(stdDepth) * 2;
                    break;
                default:
                    break;
            }
            dTotal = dTotal - Convert.ToDouble(stdDepthDownTxtBox);
            stdDepthDown = stdDepthDownTxtBox;
            stdDepthUp = TgUtility.GetStrByNumRetainHalf(dTotal, 1);
            TgUtility.PostMessage(Handle, TEXTBOX_STANDARD_DEPTHDOWN_HIDE, 0, 0);
            this.TgStdTabPage_PicBoxRefresh();
        }

        /// <summary>
        /// In mode 3 the typed side count is clamped to 3 to 12 (for example, 15 becomes "12" and 2
        /// becomes "3") before the offsets are re-derived. Convert.ToInt32 on the raw text means a
        /// decimal value is not accepted here.
        /// </summary>
        private void textBoxStdWidth_Leave(object sender, EventArgs e)
        {
            int iWidth=Convert.ToInt32(stdWidth);
            if (indexImg == 3)
            {
                if (iWidth > 12)
                {
                    stdWidth  = "12";
                }
                else if (iWidth < 3)
                {
                    stdWidth  = "3";
                }
            }
            WidthTextboxChanged();
            this.TgStdTabPage_PicBoxRefresh();
        }

        /// <summary>
        /// Re-derives the offsets from the new depth, then refreshes.
        /// </summary>
        private void textBoxStdDepth_Leave(object sender, EventArgs e)
        {
            DepthTextboxChanged();
            this.TgStdTabPage_PicBoxRefresh();
        }

        /// <summary>
        /// Resets offsets after a width change. Mode 1 splits the width evenly: 300 gives left and
        /// right 150 each. Mode 2 treats stdWidth as half the diameter: a width of 100 sets depth
        /// to 200 and all four offsets to 100, centring the point. Mode 3 changes nothing, because
        /// there the width is only the side count.
        /// </summary>
        private void WidthTextboxChanged()
        {
            double dWidth;
            double dDepth;
            switch (indexImg)
            {
                case 1:
                    dWidth = Convert.ToDouble(stdWidth) / 2;
                    stdWidthLeft = TgUtility.GetStrByNumRetainHalf(dWidth, 1);
                    stdWidthRight = TgUtility.GetStrByNumRetainHalf(dWidth, 1);
                    break;
                case 2:
                    dWidth = Convert.ToDouble(stdWidth);
                    // Convert.ToInt32 rounds to the nearest integer, with ties going to the even
                    // value, so the depth is always stored as a whole number.
                    stdDepth = Convert.ToInt32(dWidth * 2).ToString();
                    stdWidthLeft = TgUtility.GetStrByNumRetainHalf(dWidth, 1);
                    stdWidthRight = TgUtility.GetStrByNumRetainHalf(dWidth, 1);
                    stdDepthUp = TgUtility.GetStrByNumRetainHalf(dWidth, 1);
                    stdDepthDown = TgUtility.GetStrByNumRetainHalf(dWidth, 1);
                    break;
                case 3:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Re-centres offsets after a depth change. Mode 1 halves the depth into up and down. Mode
        /// 2 treats depth as the diameter: 200 gives width 100 and all four offsets 100. Mode 3
        /// treats depth as the radius, and since its span is twice the radius, copying the radius
        /// into all four offsets puts the point at the centre.
        /// </summary>
        private void DepthTextboxChanged()
        {
            double dWidth;
            double dDepth;
            switch (indexImg)
            {
                case 1:
                    dDepth = Convert.ToDouble(stdDepth) / 2;
                    stdDepthUp = TgUtility.GetStrByNumRetainHalf(dDepth, 1);
                    stdDepthDown = TgUtility.GetStrByNumRetainHalf(dDepth, 1);
                    break;
                case 2:
                    dDepth = Convert.ToDouble(stdDepth) / 2;
                    stdWidth = Convert.ToInt32(dDepth).ToString();
                    stdWidthLeft = TgUtility.GetStrByNumRetainHalf(dDepth, 1);
                    stdWidthRight = TgUtility.GetStrByNumRetainHalf(dDepth, 1);
                    stdDepthUp  = TgUtility.GetStrByNumRetainHalf(dDepth, 1);
                    stdDepthDown = TgUtility.GetStrByNumRetainHalf(dDepth, 1);
                    break;
                case 3:
                    stdWidthLeft = stdDepth;
                    stdWidthRight = stdDepth;
                    stdDepthUp = stdDepth;
                    stdDepthDown = stdDepth;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Draws the shape preview. All values are parsed, and the rotation angle is read from the
        /// dialog's sCmbAngle. A Calculate* method fills the real-unit points and their bounding
        /// box. The longer side of the box is scaled to 90 pixels with a 4-pixel margin, and the
        /// shorter side is centred. A red cross marks the offset point and a white outline shows
        /// the shape.
        /// </summary>
        private void picBox_Paint(object sender, PaintEventArgs e)
        {
            Graphics gg = e.Graphics;
            Pen pRed = new Pen(Color.Red, 1);
            Pen pWhite = new Pen(Color.White, 1);
            double dTopChamfer = 0;
            double dWidth=0;
            double dDepth=0;
            double dCell=0;
            double dAngle=0.0;
            int iSides = 0;

            // The offset point is (stdWidthLeft, stdDepthUp) measured from the shape's top-left.
            // The right and down values are parsed but not used by the drawing.
            dTopChamfer = Convert.ToDouble(stdWidthLeft);
            double dBotChamfer=Convert.ToDouble(stdWidthRight);
            double dTopSlanted=Convert.ToDouble(stdDepthUp);
            double dBotSlanted=Convert.ToDouble(stdDepthDown);
            dAngle=Convert.ToDouble(GlobleVar.GbvColDlg.sCmbAngle);
            switch (indexImg)
            {
                case 1://rect
                    dWidth = Convert.ToDouble(stdWidth);
                    dDepth = Convert.ToDouble(stdDepth);
                    break;
                case 2:
                    // In circle mode the depth is the diameter and is used for both dimensions.
                    dWidth = Convert.ToDouble(stdDepth);
                    dDepth = dWidth;
                    break;
                case 3:
                    // In mode 3 stdWidth is the side count and stdDepth the radius; dDepth stays
                    // 0.
                    iSides = Convert.ToInt32(stdWidth);
                    dWidth = Convert.ToDouble(stdDepth);
                    break;
                default:
                    break;
            }
            double maxx, minx, maxy, miny, CX, CY;
            maxx = 0;
            minx = 0;
            maxy = 0;
            miny = 0;
            CX = 4;
            CY = 4;
            int wide = 90;//image pixel 90
            switch (indexImg)
            {
                case 1:
                    double maxx1, minx1, maxy1, miny1;
                    maxx1 = 0;
                    minx1 = 0;
                    maxy1 = 0;
                    miny1 = 0;
                    // Overwrites the m_dPreview* fields with real-unit corner and offset
                    // coordinates; the code below converts them to pixels in place.
                    CalculateRectColumnOffsetPointCoordinate(dWidth, dDepth, dTopChamfer, dTopSlanted, dAngle,
                        ref maxx1, ref minx1, ref maxy1, ref miny1);
                    maxx = maxx1 - minx1;
                    maxy = maxy1 - miny1;
                    // The longer axis sets the scale. Example: a box 400 wide and 200 tall
                    // starting at 0 gives dex 4.44 units per pixel. The x value 200 maps to 45 + 4
                    // = 49. The shorter axis is shifted by dl = 22.5 pixels, so y 100 maps to 22.5
                    // + 22.5 + 4 = 49, which places the shape's centre near the middle of the
                    // 98-pixel box.
                    if (maxx >= maxy)
                    {
                        // dex is real units per pixel; subtracting minx1/dex moves the box's left
                        // edge to pixel 0 before the CX margin is added.
                        double dex = maxx / wide;
                        double csx = minx1 / dex;
                        m_dPreviewX = m_dPreviewX / dex - csx + CX;
                        m_dPreviewX1 = m_dPreviewX1 / dex - csx + CX;
                        m_dPreviewX2 = m_dPreviewX2 / dex - csx + CX;
                        m_dPreviewX3 = m_dPreviewX3 / dex - csx + CX;
                        m_dPreviewX4 = m_dPreviewX4 / dex - csx + CX;
                        double dl = (maxx - maxy) / 2 / dex;
                        double zx = miny1 / dex;
                        m_dPreviewY = m_dPreviewY / dex - zx + dl + CY;
                        m_dPreviewY1 = m_dPreviewY1 / dex - zx + dl + CY;
                        m_dPreviewY2 = m_dPreviewY2 / dex - zx + dl + CY;
                        m_dPreviewY3 = m_dPreviewY3 / dex - zx + dl + CY;
                        m_dPreviewY4 = m_dPreviewY4 / dex - zx + dl + CY;
                        PreviewPaintRedline(ref gg, pRed);
                        PreviewPaintWhiteline(ref gg, pWhite);
                    }
                    else
                    {
                        // Same transform with the roles swapped: y sets the scale and x is centred
                        // by dl.
                        double dex = maxy / wide;
                        double zx = miny1 / dex;
                        m_dPreviewY = m_dPreviewY / dex - zx + CY;
                        m_dPreviewY1 = m_dPreviewY1 / dex - zx + CY;
                        m_dPreviewY2 = m_dPreviewY2 / dex - zx + CY;
                        m_dPreviewY3 = m_dPreviewY3 / dex - zx + CY;
                        m_dPreviewY4 = m_dPreviewY4 / dex - zx + CY;
                        double dl = (maxy - maxx) / 2 / dex;
                        double csx = minx1 / dex;
                        m_dPreviewX = m_dPreviewX / dex - csx + dl + CX;
                        m_dPreviewX1 = m_dPreviewX1 / dex - csx + dl + CX;
                        m_dPreviewX2 = m_dPreviewX2 / dex - csx + dl + CX;
                        m_dPreviewX3 = m_dPreviewX3 / dex - csx + dl + CX;
                        m_dPreviewX4 = m_dPreviewX4 / dex - csx + dl + CX;
                        PreviewPaintRedline(ref gg, pRed);
                        PreviewPaintWhiteline(ref gg, pWhite);
                    }
                    break;
                case 2:
                    double maxx2, maxy2, minx2, miny2;
                    maxx2 = 0;
                    minx2 = 0;
                    maxy2 = 0;
                    miny2 = 0;
                    // For the circle, point 1 is the ellipse's top-left corner at the origin, and
                    // point 2 holds the size.
                    CalculateCircleColumnOffsetPointCoordinate(dWidth, dDepth, dTopChamfer, dTopSlanted,
                        ref maxx2, ref minx2, ref maxy2, ref miny2);
                    maxx = maxx2 - minx2;
                    maxy = maxy2 - miny2;
                    if (maxx >= maxy)
                    {
                        double dex = maxx / wide;
                        double csx = minx2 / dex;
                        m_dPreviewX = m_dPreviewX / dex - csx + CX;
                        m_dPreviewX1 = m_dPreviewX1 / dex - csx + CX;
                        // The size is only scaled, not translated, because DrawEllipse takes a
                        // width and height rather than a second corner; Y2 copies it to keep the
                        // ellipse round.
                        m_dPreviewX2 = dWidth / dex;
                        double dl = (maxx - maxy) / 2 / dex;
                        double zx = miny2 / dex;
                        m_dPreviewY = m_dPreviewY / dex - zx + dl + CY;
                        m_dPreviewY1 = m_dPreviewY1 / dex - zx + dl + CY;
                        m_dPreviewY2 = m_dPreviewX2;
                        PreviewPaintRedline(ref gg, pRed);
                        PreviewPaintWhiteCircle(ref gg, pWhite);
                    }
                    else
                    {
                        double dex = maxy / wide;
                        double zx = miny2 / dex;
                        m_dPreviewY = m_dPreviewY / dex - zx + CY;
                        m_dPreviewY1 = m_dPreviewY1 / dex - zx + CY;
                        // Same size-only scaling when y is the longer axis.
                        m_dPreviewY2 = dWidth / dex;
                        double dl = (maxy - maxx) / 2 / dex;
                        double csx = minx2 / dex;
                        m_dPreviewX = m_dPreviewX / dex - csx + dl + CX;
                        m_dPreviewX1 = m_dPreviewX1 / dex - csx + dl + CX;
                        m_dPreviewX2 = m_dPreviewY2;
                        PreviewPaintRedline(ref gg, pRed);
                        PreviewPaintWhiteCircle(ref gg, pWhite);
                    }
                    break;
                case 3:
                    double maxx3, maxy3, minx3, miny3;
                    maxx3 = 0;
                    minx3 = 0;
                    maxy3 = 0;
                    miny3 = 0;
                    // Mode 3's box covers a square of side twice the radius plus the offset point;
                    // point 1 becomes the circle centre, one scaled radius from the transformed
                    // origin.
                    CalculateMultiColumnOffsetPointCoordinate(dWidth, dTopChamfer, dTopSlanted,
                        ref maxx3, ref minx3, ref maxy3, ref miny3);
                    maxx = maxx3 - minx3;
                    maxy = maxy3 - miny3;
                    if (maxx >= maxy)
                    {
                        double dex = maxx / wide;
                        double csx = minx3 / dex;
                        m_dPreviewX = m_dPreviewX / dex - csx + CX;
                        // d2 is the radius in pixels, used both to place the centre and as the
                        // polygon's circumradius.
                        double d2 = Convert.ToDouble(dWidth) / dex;
                        m_dPreviewX1 = d2 - csx + CX;
                        double dl = (maxx - maxy) / 2 / dex;
                        double zx = miny3 / dex;
                        m_dPreviewY = m_dPreviewY / dex - zx + dl + CY;
                        m_dPreviewY1 = d2 - zx + dl + CY;
                        PreviewPaintRedline(ref gg, pRed);
                        PreviewPaintWhiteMulti(ref gg, pWhite, iSides, dAngle, d2, m_dPreviewX1, m_dPreviewY1);
                    }
                    else
                    {
                        double dex = maxy / wide;
                        double zx = miny3 / dex;
                        m_dPreviewY = m_dPreviewY / dex - zx + CY;
                        // Same centre and radius computation when y is the longer axis.
                        double d2 = Convert.ToDouble(dWidth) / dex;
                        m_dPreviewY1 = d2 - zx + CY;
                        double dl = (maxy - maxx) / 2 / dex;
                        double csx = minx3 / dex;
                        m_dPreviewX = m_dPreviewX / dex - csx + dl + CX;
                        m_dPreviewX1 = d2 - csx + dl + CX;
                        PreviewPaintRedline(ref gg, pRed);
                        PreviewPaintWhiteMulti(ref gg, pWhite, iSides, dAngle, d2, m_dPreviewX1, m_dPreviewY1);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Computes the rectangle's four corners after rotating it by dAngle degrees about its
        /// centre (width/2, depth/2). dLong is half the diagonal, and each corner is centre plus
        /// dLong at an angle built from the diagonal angle and the rotation. Y is subtracted
        /// because screen y grows downward. Example: 100 by 100 at 0 degrees gives corners 1 (0,0),
        /// 2 (0,100), 3 (100,100), 4 (100,0), so drawing 1 to 2 to 3 to 4 closes the outline. The
        /// offset point is stored unrotated, and the box covers all five points.
        /// </summary>
        private void CalculateRectColumnOffsetPointCoordinate(double width, double dDepth, double dLeftAct, double dUpAct, double dAngle,
            ref double maxx, ref double minx, ref double maxy, ref double miny)
        {
            m_dPreviewX= dLeftAct;
            m_dPreviewY= dUpAct;
            double dLong = Math.Sqrt(Math.Pow(width, 2) + Math.Pow(dDepth, 2)) / 2;
            // The modulo keeps the sign, so -30 stays -30 degrees; the cosine and sine are
            // unaffected.
            dAngle = (dAngle % 360) * Math.PI / 180;
            double dDiagAngle = Math.Atan2(width, dDepth);
            double ag1 = 0;
            ag1 = dDiagAngle + dAngle + Math.PI / 2;
            double cosAct = 0;
            double sinAct = 0;
            cosAct = Math.Cos(ag1) * dLong;
            sinAct = Math.Sin(ag1) * dLong;
            m_dPreviewX1 = width / 2 + cosAct;
            m_dPreviewY1 = dDepth / 2 - sinAct;
            ag1 = -Math.PI / 2 + dDiagAngle + dAngle;
            cosAct = Math.Cos(ag1) * dLong;
            sinAct = Math.Sin(ag1) * dLong;
            m_dPreviewX3 = width / 2 + cosAct;
            m_dPreviewY3 = dDepth / 2 - sinAct;
            ag1 = Math.PI * 3 / 2 - dDiagAngle + dAngle;
            cosAct = Math.Cos(ag1) * dLong;
            sinAct = Math.Sin(ag1) * dLong;
            m_dPreviewX2 = width / 2 + cosAct;
            m_dPreviewY2 = dDepth / 2 - sinAct;
            ag1 = Math.PI / 2 - dDiagAngle + dAngle;
            cosAct = Math.Cos(ag1) * dLong;
            sinAct = Math.Sin(ag1) * dLong;
            m_dPreviewX4 = width / 2 + cosAct;
            m_dPreviewY4 = dDepth / 2 - sinAct;
            maxx = Math.Max(m_dPreviewX, Math.Max(m_dPreviewX1, Math.Max(m_dPreviewX2, Math.Max(m_dPreviewX3, m_dPreviewX4))));
            minx = Math.Min(m_dPreviewX, Math.Min(m_dPreviewX1, Math.Min(m_dPreviewX2, Math.Min(m_dPreviewX3, m_dPreviewX4))));
            maxy = Math.Max(m_dPreviewY, Math.Max(m_dPreviewY1, Math.Max(m_dPreviewY2, Math.Max(m_dPreviewY3, m_dPreviewY4))));
            miny = Math.Min(m_dPreviewY, Math.Min(m_dPreviewY1, Math.Min(m_dPreviewY2, Math.Min(m_dPreviewY3, m_dPreviewY4))));
        }

        /// <summary>
        /// The bounding box covers the offset point, the origin, and the far corner (width, depth),
        /// so a point outside the circle widens the view.
        /// </summary>
        private void CalculateCircleColumnOffsetPointCoordinate(double width, double dDepth, double dLeftAct, double dUpAct,
            ref double maxx, ref double minx, ref double maxy, ref double miny)
        {
            m_dPreviewX = dLeftAct;
            m_dPreviewY = dUpAct;            
            m_dPreviewX1 = 0;
            m_dPreviewY1 = 0;
            m_dPreviewX2 = width;
            m_dPreviewY2 = dDepth;
            maxx = Math.Max(m_dPreviewX, Math.Max(m_dPreviewX1, m_dPreviewX2));
            minx = Math.Min(m_dPreviewX, Math.Min(m_dPreviewX1, m_dPreviewX2));
            maxy = Math.Max(m_dPreviewY, Math.Max(m_dPreviewY1, m_dPreviewY2));
            miny = Math.Min(m_dPreviewY, Math.Min(m_dPreviewY1, m_dPreviewY2));
        }

        /// <summary>
        /// Same as the circle case, but the far corner is twice the radius on both axes, since the
        /// figure fits in a square of that side.
        /// </summary>
        private void CalculateMultiColumnOffsetPointCoordinate(double width, double dLeftAct, double dUpAct,
            ref double maxx, ref double minx, ref double maxy, ref double miny)
        {
            m_dPreviewX = dLeftAct;
            m_dPreviewY = dUpAct;            
            m_dPreviewX1 = 0;
            m_dPreviewY1 = 0;
            m_dPreviewX2 = width*2;
            m_dPreviewY2 = m_dPreviewX2;
            maxx = Math.Max(m_dPreviewX, Math.Max(m_dPreviewX1, m_dPreviewX2));
            minx = Math.Min(m_dPreviewX, Math.Min(m_dPreviewX1, m_dPreviewX2));
            maxy = Math.Max(m_dPreviewY, Math.Max(m_dPreviewY1, m_dPreviewY2));
            miny = Math.Min(m_dPreviewY, Math.Min(m_dPreviewY1, m_dPreviewY2));
        }
        /// <summary>
        /// The int fields hold rounded pixel positions for drawing. The double fields are shared
        /// scratch: Calculate* fills them in real units, picBox_Paint turns them into pixels, and
        /// PreviewPaint* reads them. Calling PreviewPaint* out of that order draws stale values.
        /// </summary>
        private int m_iPreviewX, m_iPreviewY, m_iPreviewX1, m_iPreviewY1, m_iPreviewX2, m_iPreviewY2, m_iPreviewX3, m_iPreviewY3, m_iPreviewX4, m_iPreviewY4;
        private double m_dPreviewX, m_dPreviewY, m_dPreviewX1, m_dPreviewY1, m_dPreviewX2, m_dPreviewY2, m_dPreviewX3, m_dPreviewY3, m_dPreviewX4, m_dPreviewY4;
        public void PreviewPaintRedline(ref Graphics gp, Pen pRed)
        {
            // Convert.ToInt32 rounds to the nearest pixel; the cross reaches 4 pixels each way
            // from the offset point.
            m_iPreviewX = Convert.ToInt32(m_dPreviewX);
            m_iPreviewY = Convert.ToInt32(m_dPreviewY);
            gp.DrawLine(pRed, (m_iPreviewX - 4), m_iPreviewY, m_iPreviewX + 4, m_iPreviewY);
            gp.DrawLine(pRed, m_iPreviewX, (m_iPreviewY - 4), m_iPreviewX, m_iPreviewY + 4);
        }
        public void PreviewPaintWhiteline(ref Graphics gp, Pen pWhite)
        {
            // Draws the closed quadrilateral 1 to 2 to 3 to 4 and back to 1, in the corner order
            // set by CalculateRectColumnOffsetPointCoordinate.
            m_iPreviewX1 = Convert.ToInt32(m_dPreviewX1);
            m_iPreviewX2 = Convert.ToInt32(m_dPreviewX2);
            m_iPreviewY1 = Convert.ToInt32(m_dPreviewY1);
            m_iPreviewY2 = Convert.ToInt32(m_dPreviewY2);
            m_iPreviewX3 = Convert.ToInt32(m_dPreviewX3);
            m_iPreviewX4 = Convert.ToInt32(m_dPreviewX4);
            m_iPreviewY3 = Convert.ToInt32(m_dPreviewY3);
            m_iPreviewY4 = Convert.ToInt32(m_dPreviewY4);
            gp.DrawLine(pWhite, m_iPreviewX1, m_iPreviewY1, m_iPreviewX2, m_iPreviewY2);
            gp.DrawLine(pWhite, m_iPreviewX2, m_iPreviewY2, m_iPreviewX3, m_iPreviewY3);
            gp.DrawLine(pWhite, m_iPreviewX3, m_iPreviewY3, m_iPreviewX4, m_iPreviewY4);
            gp.DrawLine(pWhite, m_iPreviewX4, m_iPreviewY4, m_iPreviewX1, m_iPreviewY1);
        }

        //周长方程:C=n*a; tan(180/n) =a/2 / r ; C= 2pi*R
        //sides<=12; n=2*sides ; angle=[180(n-2)/n]/2
        public void PreviewPaintWhiteMulti(ref Graphics gp, Pen pWhite, int sides,double angle, double radius, double centerx, double centery)
        {
            // Draws the circumscribing circle, then a regular polygon with sides edges. in1 is the
            // central angle per side. The start angle centres the first edge on the downward
            // direction: with 4 sides and angle 0, in1 is 90 and the vertices fall at 225, 315, 45
            // and 135 degrees, which gives a square whose bottom edge is horizontal. The rotation
            // angle adds directly in degrees.
            int x = Convert.ToInt32(centerx - radius);
            int y = Convert.ToInt32(centery - radius);
            // The radius is rounded to whole pixels before doubling, so the circle's diameter is
            // always even.
            int rad = Convert.ToInt32(radius) * 2;
            gp.DrawEllipse(pWhite, x, y, rad, rad);
            double in1 = 360.0 / Convert.ToDouble(sides);
            double ag1 = (180 - in1) / 2 + 180 + angle;
            double radan = (ag1 % 360) * Math.PI / 180;
            double cosAct = Math.Cos(radan) * radius;
            double sinAct = Math.Sin(radan) * radius;
            m_dPreviewX1 = centerx + cosAct;
            m_dPreviewY1 = centery - sinAct;
            m_iPreviewX1 = Convert.ToInt32(m_dPreviewX1);
            m_iPreviewY1 = Convert.ToInt32(m_dPreviewY1);
            // sides steps of in1 add up to 360 degrees, so the last segment ends back at the first
            // vertex and closes the outline.
            for (int i = 0; i < sides; i++)
            {
                ag1 = ag1 + in1;
                radan = (ag1 % 360) * Math.PI / 180;
                cosAct = Math.Cos(radan) * radius;
                sinAct = Math.Sin(radan) * radius;
                m_dPreviewX2 = centerx + cosAct;
                m_dPreviewY2 = centery - sinAct;
                m_iPreviewX2 = Convert.ToInt32(m_dPreviewX2);
                m_iPreviewY2 = Convert.ToInt32(m_dPreviewY2);
                gp.DrawLine(pWhite, m_iPreviewX1, m_iPreviewY1, m_iPreviewX2, m_iPreviewY2);
                // Each end vertex becomes the next segment's start, so only one new vertex is
                // computed per step.
                m_iPreviewX1 = m_iPreviewX2;
                m_iPreviewY1 = m_iPreviewY2;
            }
        }
        public void PreviewPaintWhiteCircle(ref Graphics gp, Pen pWhite)
        {
            // Point 1 is the ellipse's top-left corner and point 2 its width and height, as set up
            // in picBox_Paint's circle branch.
            m_iPreviewX1 = Convert.ToInt32(m_dPreviewX1);
            m_iPreviewX2 = Convert.ToInt32(m_dPreviewX2);
            m_iPreviewY1 = Convert.ToInt32(m_dPreviewY1);
            m_iPreviewY2 = Convert.ToInt32(m_dPreviewY2);
            gp.DrawEllipse(pWhite, m_iPreviewX1, m_iPreviewY1, m_iPreviewX2, m_iPreviewY2);
        }

        //TextBox_Leave on;other textBox in active even if synchronism..
        private void labelStdDepthUp_Click(object sender, EventArgs e)
        {
            // Seeds the hidden box with the label's value, then shows and focuses it over the
            // label; leaving the box commits the edit and posts the message that hides it again.
            stdDepthUpTxtBox = stdDepthUp;
            textBoxStdDepthUp.Visible = true;
            textBoxStdDepthUp.Focus();
        }

        private void labelStdDepthDown_Click(object sender, EventArgs e)
        {
            // Same edit flow for the down value.
            stdDepthDownTxtBox = stdDepthDown;
            textBoxStdDepthDown.Visible = true;
            textBoxStdDepthDown.Focus();
        }

        /// <summary>
        /// Handles the two private message IDs posted by the depth Leave handlers by hiding the
        /// matching edit box; every other message goes to the base.
        /// </summary>
        protected override void DefWndProc(ref System.Windows.Forms.Message m)
        {
            switch (m.Msg)
            {
                case TEXTBOX_STANDARD_DEPTHUP_HIDE:
                    textBoxStdDepthUp.Visible = false;
                    break;
                case TEXTBOX_STANDARD_DEPTHDOWN_HIDE:
                    textBoxStdDepthDown.Visible = false;
                    break;
                default:
                    base.DefWndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// The three 5×5 handles at x 11, 51 and 91 snap the offset to left 0, to half the span, or
        /// to the full span. A press elsewhere in the strip maps the pointer to a value as (e.X −
        /// 14) × dCell. Example: span 400 and dCell 5, with a press at x 54, gives 40 × 5 = 200, so
        /// left and right are both 200. Any hit starts a drag.
        /// </summary>
        private void picBoxWOffset_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // r0 covers the whole strip and is tested last, so the handles take precedence.
                Rectangle r0 = new Rectangle(0, 0, picBoxWOffset.Size.Width, picBoxWOffset.Size.Height);
                Rectangle r1 = new Rectangle(11, 0, 5, 5);
                Rectangle r2 = new Rectangle(51, 0, 5, 5);
                Rectangle r3 = new Rectangle(91, 0, 5, 5);
                double dLeft = 0;
                double dWidth = 0;
                double dCell = 0;
                GetWidthData(ref dLeft, ref dWidth, ref dCell);
                if (r1.Contains(e.X, e.Y))
                {
                    stdWidthLeft = "0";
                    stdWidthRight = TgUtility.GetStrByNumRetainHalf(dWidth, 1);
                    bWDrag = true;
                }
                else if (r2.Contains(e.X, e.Y))
                {
                    double dTemp = dWidth / 2;
                    stdWidthLeft  = TgUtility.GetStrByNumRetainHalf(dTemp, 1);
                    stdWidthRight = TgUtility.GetStrByNumRetainHalf(dTemp, 1);
                    bWDrag = true;
                }
                else if (r3.Contains(e.X, e.Y))
                {
                    stdWidthLeft = TgUtility.GetStrByNumRetainHalf(dWidth, 1);
                    stdWidthRight = "0";
                    bWDrag = true;
                }
                else if (r0.Contains(e.X, e.Y))
                {
                    double dTemp = Convert.ToDouble(e.X - 2 - 12) * dCell;
                    stdWidthLeft = TgUtility.GetStrByNumRetainHalf(dTemp, 1);
                    stdWidthRight = TgUtility.GetStrByNumRetainHalf(dWidth - dTemp, 1);
                    bWDrag = true;
                }
                if (bWDrag)
                {
                    // Recorded only when a drag has started, and the refresh follows so the marker
                    // jumps to the new position at once.
                    iCursorX = Cursor.Position.X - (e.X - 2 + 12);
                    TgStdTabPage_PicBoxRefresh();
                }
            }
        }

        /// <summary>
        /// While dragging, x ≤ 2 pins left to −11 cells and x ≥ 106 pins it to 91 cells; between
        /// those, the same formula as MouseDown applies. The formula gives −11 cells at x 3 and 91
        /// at x 105, so the values meet the pinned ends without a jump. Right is always the span
        /// minus left.
        /// </summary>
        private void picBoxWOffset_MouseMove(object sender, MouseEventArgs e)
        {
            if (bWDrag)
            {
                double dLeft = 0;
                double dWidth = 0;
                double dCell = 0;
                GetWidthData(ref dLeft, ref dWidth, ref dCell);
                if (e.X <= 2)
                {
                    stdWidthLeft = TgUtility.GetStrByNumRetainHalf(dCell * -11, 1);
                    stdWidthRight = TgUtility.GetStrByNumRetainHalf(dWidth - (dCell * -11), 1);
                }
                else if (e.X >= 106)
                {
                    stdWidthLeft = TgUtility.GetStrByNumRetainHalf(dCell * 91, 1);
                    stdWidthRight = TgUtility.GetStrByNumRetainHalf(dWidth - (dCell * 91), 1);
                }
                else
                {
                    double dTemp = Convert.ToDouble(e.X - 2 - 12) * dCell;
                    stdWidthLeft = TgUtility.GetStrByNumRetainHalf(dTemp, 1);
                    stdWidthRight = TgUtility.GetStrByNumRetainHalf(dWidth - dTemp, 1);
                }
                TgStdTabPage_PicBoxRefresh();
            }
        }

        private void picBoxWOffset_MouseUp(object sender, MouseEventArgs e)
        {
            // Ends the drag; later moves change nothing until the next press.
            bWDrag = false;
        }

        /// <summary>
        /// Paints the strip's grey frame and the three handle squares, then places the red marker.
        /// The left value is clamped to −11 to 91 cells, matching the drag limits, and converted to
        /// pixels. Example: left 200 with dCell 5 gives 40 pixels, so the marker spans x 51 to 55,
        /// centred on 53 over the middle handle.
        /// </summary>
        private void picBoxWOffset_Paint(object sender, PaintEventArgs e)
        {
            Graphics gg = e.Graphics;
            double dLeft = 0;
            double dWidth = 0;
            double dCell = 0;
            GetWidthData(ref dLeft, ref dWidth, ref dCell);
            double dLeftMax = -Convert.ToDouble(dCell * 11);
            double dRightMax = Convert.ToDouble(dCell * 91);
            Color wC1 = Color.FromArgb(176, 176, 176);
            TgUtility.FillRegionColor(ref gg, wC1, 0, 0, 107, 22);
            wC1 = Color.FromArgb(148, 148, 148);
            TgUtility.FillRegionColor(ref gg, wC1, 1, 3, 105, 8);
            wC1 = Color.FromArgb(95, 95, 95);
            TgUtility.FillRegionColor(ref gg, wC1, 0, 2, 107, 1);
            TgUtility.FillRegionColor(ref gg, wC1, 11, 0, 5, 5);
            TgUtility.FillRegionColor(ref gg, wC1, 51, 0, 5, 5);
            TgUtility.FillRegionColor(ref gg, wC1, 91, 0, 5, 5);
            wC1 = Color.FromArgb(113, 111, 100);
            TgUtility.FillRegionColor(ref gg, wC1, 1, 11, 105, 11);
            wC1 = Color.FromArgb(255, 255, 255);
            TgUtility.FillRegionColor(ref gg, wC1, 2, 12, 103, 9);
            wC1 = Color.FromArgb(172, 168, 153);
            TgUtility.FillRegionColor(ref gg, wC1, 2, 16, 103, 1);
            TgUtility.FillRegionColor(ref gg, wC1, 2, 21, 103, 1);
            if (dLeft <= dLeftMax)
            {
                dLeft = dLeftMax;
            }
            else if (dLeft >= dRightMax)
            {
                dLeft = dRightMax;
            }
            // Divides by dCell to turn the value into pixels from the ruler start; dCell is 0
            // whenever the span is 0.
            dLeft = dLeft / dCell;
            wC1 = Color.FromArgb(204, 0, 0);
            TgUtility.FillRegionColor(ref gg, wC1, Convert.ToInt32(dLeft) + 11, 0, 5, 12);
            TgUtility.FillRegionColor(ref gg, wC1, Convert.ToInt32(dLeft) + 13, 12, 1, 10);
            wC1 = Color.FromArgb(255, 153, 153);
            TgUtility.FillRegionColor(ref gg, wC1, Convert.ToInt32(dLeft) + 12, 1, 3, 10);
            // The marker's centre column, 13 pixels past the ruler origin, is the split point for
            // the ruler colouring.
            dLeft = dLeft + 13;
            picBoxWPaintPinkAndGreen(ref gg, Convert.ToInt32(dLeft));
        }
        /// <summary>
        /// Draws the ruler from x 13 to 93, green left of the marker column and pink right of it.
        /// Full-height ticks sit at 13, 53 and 93 (ends and middle), medium ones at 33 and 73
        /// (quarters), and short ones every 4 pixels. Example: centre 53 gives a green fill over x
        /// 14 to 52 and a pink fill from 54, 39 pixels each.
        /// </summary>
        private void picBoxWPaintPinkAndGreen

            (ref Graphics gGraph, int iCenterRed)
        {
            Color wandC1 = Color.FromArgb(172, 207, 173);
            Color wandC2 = Color.FromArgb(213, 250, 224);
            Color wandC3 = Color.FromArgb(210, 182, 199);
            Color wandC4 = Color.FromArgb(251, 225, 250);
            if (iCenterRed > 14)
            {
                // The green fill width is capped at 79 so it ends at x 92 even when the marker is
                // pinned at the right limit.
                TgUtility.FillRegionColor(ref gGraph, wandC2, 14, 12, (iCenterRed > 92) ? 79 : (iCenterRed - 14), 9);
            }
            // Green ticks stop before the marker column and never pass 93.
            for (int i = 13; i < ((iCenterRed > 93) ? 94 : iCenterRed); i++)
                switch (i)
                {
                    case 13:
                    case 53:
                    case 93: TgUtility.FillRegionColor(ref gGraph, wandC1, i, 12, 1, 9); break;
                    default:
                        if ((i == 33) || (i == 73))
                        {
                            TgUtility.FillRegionColor(ref gGraph, wandC1, i, 17, 1, 4);
                        }
                        else if ((i - 13) % 4 == 0)
                        {
                            TgUtility.FillRegionColor(ref gGraph, wandC1, i, 19, 1, 2);
                        }
                        break;
                }
            // The two green rails under the ticks run from 13 to the marker, capped at 81 pixels.
            if (iCenterRed > 13)
            {
                TgUtility.FillRegionColor(ref gGraph, wandC1, 13, 16, (iCenterRed > 93) ? 81 : (iCenterRed - 13), 1);
                TgUtility.FillRegionColor(ref gGraph, wandC1, 13, 21, (iCenterRed > 93) ? 81 : (iCenterRed - 13), 1);
            }
            // The pink fill starts after the marker, or at 14 when the marker is left of the
            // ruler, and ends at 92.
            if (iCenterRed < 93)
                TgUtility.FillRegionColor(ref gGraph, wandC4, (iCenterRed < 14) ? 14 : (iCenterRed + 1), 12, 93 - (iCenterRed + 1), 9);
            // Pink ticks start just past the marker and run to 93, using the same tick pattern as
            // the green side.
            for (int i = ((iCenterRed < 13) ? 13 : (iCenterRed + 1)); i < 94; i++)
                switch (i)
                {
                    case 13:
                    case 53:
                    case 93: TgUtility.FillRegionColor(ref gGraph, wandC3, i, 12, 1, 9); break;
                    default:
                        if ((i == 33) || (i == 73))
                        {
                            TgUtility.FillRegionColor(ref gGraph, wandC3, i, 17, 1, 4);
                        }
                        else if ((i - 13) % 4 == 0)
                        {
                            TgUtility.FillRegionColor(ref gGraph, wandC3, i, 19, 1, 2);
                        }
                        break;
                }
            // The pink rails fill from past the marker to x 93.
            if (iCenterRed < 94)
            {
                TgUtility.FillRegionColor(ref gGraph, wandC3, (iCenterRed < 13) ? 13 : (iCenterRed + 1), 16, 94 - (iCenterRed + 1), 1);
                TgUtility.FillRegionColor(ref gGraph, wandC3, (iCenterRed < 13) ? 13 : (iCenterRed + 1), 21, 94 - (iCenterRed + 1), 1);
            }
        }

        /// <summary>
        /// Vertical twin of the width strip MouseDown: handles at y 11, 51 and 91 snap up to 0,
        /// half, or full depth, and other presses map (e.Y − 14) × dCell to up, with down set to
        /// the remainder. rr0 and rr02 cover the 2-pixel left column and the rest of the strip.
        /// </summary>
        private void picBoxDOffset_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                double dUp = 0;
                double dDepth = 0;
                double dCell = 0;
                GetDepthData(ref dUp, ref dDepth, ref dCell);
                Rectangle rr0 = new Rectangle(0, 0, 2, (picBoxDOffset.Size.Height - 2));
                Rectangle rr02 = new Rectangle(2, 0, (picBoxDOffset.Size.Width - 2), picBoxDOffset.Size.Height);
                Rectangle rr1 = new Rectangle(0, 11, 5, 5);
                Rectangle rr2 = new Rectangle(0, 51, 5, 5);
                Rectangle rr3 = new Rectangle(0, 91, 5, 5);
                if (rr1.Contains(e.X, e.Y))
                {
                    stdDepthUp = "0";
                    stdDepthDown = TgUtility.GetStrByNumRetainHalf(dDepth, 1);
                    bDDrag = true;
                }
                else if (rr2.Contains(e.X, e.Y))
                {
                    double dTemp = dDepth / 2;
                    stdDepthUp = TgUtility.GetStrByNumRetainHalf(dTemp, 1);
                    stdDepthDown = TgUtility.GetStrByNumRetainHalf(dTemp, 1);
                    bDDrag = true;
                }
                else if (rr3.Contains(e.X, e.Y))
                {
                    stdDepthUp = TgUtility.GetStrByNumRetainHalf(dDepth, 1);
                    stdDepthDown = "0";
                    bDDrag = true;
                }
                else if (rr0.Contains(e.X, e.Y) || rr02.Contains(e.X, e.Y))
                {
                    // Example: depth 400 and a press at y 94 give 80 × 5 = 400, so up is 400 and
                    // down is 0.
                    double dTemp = Convert.ToDouble(e.Y - 2 - 12) * dCell;
                    stdDepthUp = TgUtility.GetStrByNumRetainHalf(dTemp, 1);
                    stdDepthDown = TgUtility.GetStrByNumRetainHalf(dDepth - dTemp, 1);
                    bDDrag = true;
                }
                if (bDDrag)
                {
                    iCursorY = Cursor.Position.Y - (e.Y - 2 + 12);
                    TgStdTabPage_PicBoxRefresh();
                }
            }
        }

        /// <summary>
        /// Same clamps as the width strip, along y: up is pinned at −11 cells for y ≤ 2 and at 91
        /// cells for y ≥ 106.
        /// </summary>
        private void picBoxDOffset_MouseMove(object sender, MouseEventArgs e)
        {
            if (bDDrag)
            {
                double dUp = 0;
                double dDepth = 0;
                double dCell = 0;
                GetDepthData(ref dUp, ref dDepth, ref dCell);                
                if (e.Y <= 2)
                {
                    stdDepthUp = TgUtility.GetStrByNumRetainHalf(dCell * -11, 1);
                    stdDepthDown = TgUtility.GetStrByNumRetainHalf(dDepth - (dCell * -11), 1);
                }
                else if (e.Y >= 106)
                {
                    stdDepthUp = TgUtility.GetStrByNumRetainHalf(dCell * 91, 1);
                    stdDepthDown = TgUtility.GetStrByNumRetainHalf(dDepth - (dCell * 91), 1);
                }
                else
                {
                    double dTemp = Convert.ToDouble(e.Y - 2 - 12) * dCell;
                    stdDepthUp = TgUtility.GetStrByNumRetainHalf(dTemp, 1);
                    stdDepthDown = TgUtility.GetStrByNumRetainHalf(dDepth - dTemp, 1);
                }
                TgStdTabPage_PicBoxRefresh();
            }
        }

        private void picBoxDOffset_MouseUp(object sender, MouseEventArgs e)
        {
            // Ends the vertical drag.
            bDDrag = false;
        }
        /// <summary>
        /// Vertical twin of picBoxWOffset_Paint. The limits keep the horizontal names, but here
        /// they clamp the up value to −11 to 91 cells before it becomes the marker's row.
        /// </summary>
        private void picBoxDOffset_Paint(object sender, PaintEventArgs e)
        {
            Graphics gg = e.Graphics;
            double dUp = 0;
            double dDepth = 0;
            double dCell = 0;
            GetDepthData(ref dUp, ref dDepth, ref dCell);
            double dLeftMax = -Convert.ToDouble(dCell * 11);
            double dRightMax = Convert.ToDouble(dCell * 91);
            Color dC1 = Color.FromArgb(176, 176, 176);
            TgUtility.FillRegionColor(ref gg, dC1, 0, 0, 22, 107);
            dC1 = Color.FromArgb(148, 148, 148);
            TgUtility.FillRegionColor(ref gg, dC1, 3, 1, 8, 105);
            dC1 = Color.FromArgb(95, 95, 95);
            TgUtility.FillRegionColor(ref gg, dC1, 2, 0, 1, 107);
            TgUtility.FillRegionColor(ref gg, dC1, 0, 11, 5, 5);
            TgUtility.FillRegionColor(ref gg, dC1, 0, 51, 5, 5);
            TgUtility.FillRegionColor(ref gg, dC1, 0, 91, 5, 5);
            dC1 = Color.FromArgb(113, 111, 100);
            TgUtility.FillRegionColor(ref gg, dC1, 11, 1, 11, 105);
            dC1 = Color.FromArgb(255, 255, 255);
            TgUtility.FillRegionColor(ref gg, dC1, 12, 2, 9, 103);
            dC1 = Color.FromArgb(172, 168, 153);
            TgUtility.FillRegionColor(ref gg, dC1, 16, 2, 1, 103);
            TgUtility.FillRegionColor(ref gg, dC1, 21, 2, 1, 103);
            if (dUp <= dLeftMax)
            {
                dUp = dLeftMax;
            }
            else if (dUp >= dRightMax)
            {
                dUp = dRightMax;
            }
            dUp = dUp / dCell;
            dC1 = Color.FromArgb(204, 0, 0);
            TgUtility.FillRegionColor(ref gg, dC1, 0, Convert.ToInt32(dUp) + 11, 12, 5);
            TgUtility.FillRegionColor(ref gg, dC1, 12, Convert.ToInt32(dUp) + 13, 10, 1);
            dC1 = Color.FromArgb(255, 153, 153);
            TgUtility.FillRegionColor(ref gg, dC1, 1, Convert.ToInt32(dUp) + 12, 10, 3);
            // The marker's centre row, 13 pixels past the ruler origin, splits the ruler
            // colouring.
            dUp = dUp + 13;
            picBoxDPaintPinkAndGreen(ref gg, Convert.ToInt32(dUp));
        }
        /// <summary>
        /// Same ruler as picBoxWPaintPinkAndGreen with x and y swapped: green above the marker row
        /// and pink below, with the same tick rows at 13, 33, 53, 73, 93 and every 4 pixels.
        /// </summary>
        private void picBoxDPaintPinkAndGreen
            (ref Graphics gGraph, int iCenterRed)
        {
            Color daC1 = Color.FromArgb(172, 207, 173);
            Color daC2 = Color.FromArgb(213, 250, 224);
            Color daC3 = Color.FromArgb(210, 182, 199);
            Color daC4 = Color.FromArgb(251, 225, 250);
            if (iCenterRed > 14)
            {
                // The green fill height is capped at 79 so it ends at row 92.
                TgUtility.FillRegionColor(ref gGraph, daC2, 12, 14, 9, (iCenterRed > 92) ? 79 : (iCenterRed - 14));
            }
            for (int i = 13; i < ((iCenterRed > 93) ? 94 : iCenterRed); i++)
                switch (i)
                {
                    case 13:
                    case 53:
                    case 93: TgUtility.FillRegionColor(ref gGraph, daC1, 12, i, 9, 1); break;
                    default:
                        if ((i == 33) || (i == 73))
                        {
                            TgUtility.FillRegionColor(ref gGraph, daC1, 17, i, 4, 1);
                        }
                        else if ((i - 13) % 4 == 0)
                        {
                            TgUtility.FillRegionColor(ref gGraph, daC1, 19, i, 2, 1);
                        }
                        break;
                }
            if (iCenterRed > 13)
            {
                TgUtility.FillRegionColor(ref gGraph, daC1, 16, 13, 1, (iCenterRed > 93) ? 81 : (iCenterRed - 13));
                TgUtility.FillRegionColor(ref gGraph, daC1, 21, 13, 1, (iCenterRed > 93) ? 81 : (iCenterRed - 13));
            }
            // The pink fill starts below the marker, or at row 14 when the marker is above the
            // ruler, and ends at row 92.
            if (iCenterRed < 93)
                TgUtility.FillRegionColor(ref gGraph, daC4, 12, (iCenterRed < 14) ? 14 : (iCenterRed + 1), 9, 93 - (iCenterRed + 1));
            for (int i = ((iCenterRed < 13) ? 13 : (iCenterRed + 1)); i < 94; i++)
                switch (i)
                {
                    case 13:
                    case 53:
                    case 93: TgUtility.FillRegionColor(ref gGraph, daC3, 12, i, 9, 1); break;
                    default:
                        if ((i == 33) || (i == 73))
                        {
                            TgUtility.FillRegionColor(ref gGraph, daC3, 17, i, 4, 1);
                        }
                        else if ((i - 13) % 4 == 0)
                        {
                            TgUtility.FillRegionColor(ref gGraph, daC3, 19, i, 2, 1);
                        }
                        break;
                }
            if (iCenterRed < 94)
            {
                TgUtility.FillRegionColor(ref gGraph, daC3, 16, (iCenterRed < 13) ? 13 : (iCenterRed + 1), 1, 94 - (iCenterRed + 1));
                TgUtility.FillRegionColor(ref gGraph, daC3, 21, (iCenterRed < 13) ? 13 : (iCenterRed + 1), 1, 94 - (iCenterRed + 1));
            }
        }

        /// <summary>
        /// Publishes the current strings to the global fields for the active shape, and only while
        /// the column dialog exists and is visible. In mode 3, stdWidth is stored as the side count
        /// and stdDepth as the radius. Any other indexImg writes nothing.
        /// </summary>
        private void UpdateGbvData()
        {
            if (GlobleVar.GbvColDlg == null || (GlobleVar.GbvColDlg != null && GlobleVar.GbvColDlg.Visible == false))
                return;
            switch (indexImg)
            {
                case 1:
                    GlobleVar.GbvRectWidthLeft = stdWidthLeft;
                    GlobleVar.GbvRectWidthRight = stdWidthRight;
                    GlobleVar.GbvRectDepthUp = stdDepthUp;
                    GlobleVar.GbvRectDepthDown = stdDepthDown;
                    GlobleVar.GbvRectDepth = stdDepth;
                    GlobleVar.GbvRectWidth = stdWidth;
                    break;
                case 2:
                    GlobleVar.GbvCircleWidthLeft = stdWidthLeft;
                    GlobleVar.GbvCircleWidthRight = stdWidthRight;
                    GlobleVar.GbvCircleDepthUp = stdDepthUp;
                    GlobleVar.GbvCircleDepthDown = stdDepthDown;
                    GlobleVar.GbvCircleWidth = stdWidth;
                    GlobleVar.GbvCircleDepth = stdDepth;
                    break;
                case 3:
                    GlobleVar.GbvMultiWidthLeft = stdWidthLeft;
                    GlobleVar.GbvMultiWidthRight = stdWidthRight;
                    GlobleVar.GbvMultiDepthUp = stdDepthUp;
                    GlobleVar.GbvMultiDepthDown = stdDepthDown;
                    GlobleVar.GbvMultiSides = stdWidth;
                    GlobleVar.GbvMultiRadius = stdDepth;
                    break;
                default:
                    break;
            }
        }
    }
}
