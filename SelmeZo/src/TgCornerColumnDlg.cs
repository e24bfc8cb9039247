/*
 * Modal dialog that builds the corner-column geometry from the picked wall cells and shows one row
 * per arm, with its wall thickness and an editable arm length. On OK it pushes the lengths into
 * the geometry and hands it to the standard-column request handler for insertion. The geometry
 * lives in TgCorGlobleVar.GbvWallColumnGeometry and must exist before InitializeComponent runs,
 * because the rows are built from its WallCells. The text boxes are kept in the same order as
 * WallCells, so a box's list index selects its arm.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValdeFen;
using TgImageRepository;

namespace SelmeZo
{
    /// <summary>
    /// 角柱对话框（模态）：列出各墙肢的墙厚与肢长，肢长可改；确定后按各肢外形插入角柱
    /// </summary>
    public class TgCornerColumnDlg : System.Windows.Forms.Form
    {
        #region Designer generated code

        private System.ComponentModel.IContainer components = null;
        private List<TgTextBoxNum> m_arTextBoxLength = new List<TgTextBoxNum>();
        private TgButton btnOK;
        private TgButton btnCancel;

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
            this.components = new System.ComponentModel.Container();
            this.btnOK = new TgButton(TgColumn.BiaoZhunZhuDuiHuaKuangQueDingAnJianZhengChang, TgColumn.BiaoZhunZhuDuiHuaKuangQueDingAnJianJingGuo, TgColumn.BiaoZhunZhuDuiHuaKuangQueDingAnJianAnXia);
            this.btnCancel = new TgButton(TgColumn.BiaoZhunZhuDuiHuaKuangQuXiaoAnJianZhengChang, TgColumn.BiaoZhunZhuDuiHuaKuangQuXiaoAnJianJingGuo, TgColumn.BiaoZhunZhuDuiHuaKuangQuXiaoAnJianAnXia);
            int i = 0;
            foreach (WallModelCell cell in TgCorGlobleVar.GbvWallColumnGeometry.WallCells)
            {
                TgLabel label = new TgLabel();
                label.Location = new System.Drawing.Point(8, 12 + i * 28);
                label.Size = new System.Drawing.Size(90, 18);
                label.Text = "肢" + (i + 1) + " 墙厚" + Math.Round(TgUnit.CovertFromAPI(TgCorGlobleVar.GbvDoc, cell.GoalStartLine.Length));
                TgTextBoxNum textBox = new TgTextBoxNum();
                textBox.Name = "textBoxLength" + (i + 1);
                textBox.Location = new System.Drawing.Point(100, 10 + i * 28);
                textBox.Size = new System.Drawing.Size(60, 18);
                textBox.Text = cell.GoalLength.ToString();
                textBox.Leave += new EventHandler(textBoxLength_Leave);
                this.Controls.Add(label);
                this.Controls.Add(textBox);
                m_arTextBoxLength.Add(textBox);
                i++;
            }
            this.btnOK.Name = "btnOK";
            this.btnOK.Text = this.btnOK.Tips = "确定";
            this.btnOK.Location = new System.Drawing.Point(20, 440);
            this.btnOK.Size = new System.Drawing.Size(60, 24);
            this.btnOK.Click += new EventHandler(btnOK_Click);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = this.btnCancel.Tips = "取消";
            this.btnCancel.Location = new System.Drawing.Point(90, 440);
            this.btnCancel.Size = new System.Drawing.Size(60, 24);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.BackgroundImage = TgColumn.JiaoZhuDuiHuaKuangDiTu;
            this.CancelButton = this.btnCancel;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ShowInTaskbar = false;
            this.Text = "角柱";
        }

        #endregion Designer generated code

        public TgCornerColumnDlg()
        {
            //由拾取的墙肢求出各肢外形
            TgCorGlobleVar.GbvWallColumnGeometry = new CornerWallColumnGeometry(TgCorGlobleVar.GbvArWallCell, TgCorGlobleVar.GbvDoc);
            InitializeComponent();
        }

        private void textBoxLength_Leave(object sender, EventArgs e)
        {
            // IndexOf relies on the text boxes and WallCells sharing one order.
            int i = m_arTextBoxLength.IndexOf(sender as TgTextBoxNum);
            double dLength;
            // Text that is not a number, or a length of zero or less, is ignored and the arm keeps
            // its previous length.
            if (double.TryParse(m_arTextBoxLength[i].Text, out dLength) && dLength > 0)
                TgCorGlobleVar.GbvWallColumnGeometry.SetArmLength(TgCorGlobleVar.GbvWallColumnGeometry.WallCells[i] as WallModelCell, dLength);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Every box is applied again so all lengths are in the geometry before insertion,
            // whether or not each Leave event has run.
            foreach (TgTextBoxNum textBox in m_arTextBoxLength)
            {
                textBoxLength_Leave(textBox, EventArgs.Empty);
            }
            //角柱用标准柱的柱子生成代码；标准柱对话框未打开过时建一个不显示的，取其材质与柱高
            GlobleVar.GbvUIapp = new Autodesk.Revit.UI.UIApplication(TgCorGlobleVar.GbvDoc.Application);
            GlobleVar.GbvUIDoc = TgCorGlobleVar.GbvUIDoc;
            GlobleVar.GbvDoc = TgCorGlobleVar.GbvDoc;
            if (GlobleVar.GbvHandler == null)
                GlobleVar.GbvHandler = new TgColumnRequestHandler();
            if (GlobleVar.GbvColDlg == null || GlobleVar.GbvColDlg.IsDisposed)
                GlobleVar.GbvColDlg = new TgColumnDlg();
            // Only a full success sets OK; otherwise the dialog closes without that result.
            if (GlobleVar.GbvHandler.CornerColumn(TgCorGlobleVar.GbvWallColumnGeometry))
                this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
