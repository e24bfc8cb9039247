/*
 * Modeless dialog that holds the two corner distances and sends straight or arc requests to the
 * wall-corner handler through its ExternalEvent.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using ValdeFen;

namespace SelmeZo
{
    /// <summary>
    /// 墙阴角对话框 (非模态)：距离1 (圆角半径)、距离2；直角或圆角按键发出请求
    /// </summary>
    public class TgWallCornerDlg : TgDlg
    {
        /// <summary>
        /// Set by the opening command before the dialog is shown.
        /// </summary>
        public static Document m_Doc;

        public TgWallCornerDlg()
        {
            InitializeComponent();
            textBoxDistance1.Text = TgWallCorGlobleVar.GbvsDistance1;
            textBoxDistance2.Text = TgWallCorGlobleVar.GbvsDistance2;
        }

        /// <summary>
        /// The distances are stored before Raise because the handler runs later inside Revit and
        /// must read the values on screen at the click; the command name picks the corner type.
        /// </summary>
        private void Raise(string sRequest)
        {
            TgWallCorGlobleVar.GbvsDistance1 = textBoxDistance1.Text;
            TgWallCorGlobleVar.GbvsDistance2 = textBoxDistance2.Text;
            TgWallCorGlobleVar.GbvHandler.RequestCmd = sRequest;
            TgWallCorGlobleVar.GbvExEvent.Raise();
        }

        private void btnStraight_Click(object sender, EventArgs e)
        {
            Raise("StraightWallCorner");
        }

        private void btnArc_Click(object sender, EventArgs e)
        {
            Raise("ArcWallCorner");
        }

        private void InitializeComponent()
        {
            this.label1 = new TgLabel();
            this.label2 = new TgLabel();
            this.textBoxDistance1 = new TgTextBoxNumOverZero();
            this.textBoxDistance2 = new TgTextBoxNumOverZero();
            this.btnStraight = new Button();
            this.btnArc = new Button();
            this.label1.Location = new System.Drawing.Point(6, 10);
            this.label1.Size = new System.Drawing.Size(60, 20);
            this.label1.Text = "距离1";
            this.textBoxDistance1.Location = new System.Drawing.Point(70, 8);
            this.textBoxDistance1.Name = "textBoxDistance1";
            this.textBoxDistance1.Size = new System.Drawing.Size(90, 20);
            this.label2.Location = new System.Drawing.Point(6, 36);
            this.label2.Size = new System.Drawing.Size(60, 20);
            this.label2.Text = "距离2";
            this.textBoxDistance2.Location = new System.Drawing.Point(70, 34);
            this.textBoxDistance2.Name = "textBoxDistance2";
            this.textBoxDistance2.Size = new System.Drawing.Size(90, 20);
            this.btnStraight.Location = new System.Drawing.Point(6, 62);
            this.btnStraight.Name = "btnStraight";
            this.btnStraight.Size = new System.Drawing.Size(75, 24);
            this.btnStraight.Text = "直角";
            this.btnStraight.Click += new System.EventHandler(this.btnStraight_Click);
            this.btnArc.Location = new System.Drawing.Point(85, 62);
            this.btnArc.Name = "btnArc";
            this.btnArc.Size = new System.Drawing.Size(75, 24);
            this.btnArc.Text = "圆角";
            this.btnArc.Click += new System.EventHandler(this.btnArc_Click);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxDistance1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxDistance2);
            this.Controls.Add(this.btnStraight);
            this.Controls.Add(this.btnArc);
            this.Name = "TgWallCornerDlg";
            this.Text = "墙阴角";
        }

        private TgLabel label1;
        private TgLabel label2;
        private TgTextBoxNumOverZero textBoxDistance1;
        private TgTextBoxNumOverZero textBoxDistance2;
        private Button btnStraight;
        private Button btnArc;
    }
}
