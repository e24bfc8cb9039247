/*
 * Modeless wall settings dialog. It loads the last wall width and insulation thicknesses into
 * TgWallTabPage and fills the wall type list with the document's basic wall types. On 绘制墙体 it
 * writes everything into TgWallGlobleVar and raises the CreatWall request for the handler. m_Doc
 * must be set before the dialog is constructed, since the constructor queries it for wall types.
 * TgWallGlobleVar.GbvHandler and GbvExEvent must exist before the button is clicked.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ValdeFen;

namespace SelmeZo
{
    /// <summary>
    /// 墙设置对话框 (非模态)：墙宽与两侧保温层在 TgWallTabPage 上，另选墙类型、新类型名、材质与防火等级；
    /// "绘制墙体" 把设置写入 TgWallGlobleVar 并发出 "CreatWall" 请求
    /// </summary>
    public class TgWallDlg : TgDlg
    {
        public static UIDocument m_UIDoc;
        public static Document m_Doc;

        public TgWallDlg()
        {
            InitializeComponent();
            //第一次打开时的缺省墙宽与保温层厚度
            if (TgWallGlobleVar.GbvFirstInit)
            {
                // Defaults apply only on the first opening; later dialogs show the values written
                // by the last draw.
                TgWallGlobleVar.GbvWallWidth = "240";
                TgWallGlobleVar.GbvWallLeftHeat = "50";
                TgWallGlobleVar.GbvWallRightHeat = "50";
                TgWallGlobleVar.GbvFirstInit = false;
            }
            wallPage.stdWidth = TgWallGlobleVar.GbvWallWidth;
            wallPage.stdLeftHeat = TgWallGlobleVar.GbvWallLeftHeat;
            wallPage.stdRightHeat = TgWallGlobleVar.GbvWallRightHeat;
            foreach (WallType wt in new FilteredElementCollector(m_Doc).OfClass(typeof(WallType)).Cast<WallType>().Where(t => t.Kind == WallKind.Basic))
            {
                cmbWallType.Items.Add(wt.Name);
            }
            // With no basic wall type the list stays empty and nothing is selected.
            if (cmbWallType.Items.Count > 0)
            {
                cmbWallType.SelectedIndex = 0;
            }
            cmbMaterial.Items.AddRange(new object[] { "砖", "空心砖", "耐火砖", "石膏板" });
            cmbMaterial.SelectedIndex = 0;
            cmbFireproof.Items.AddRange(new object[] { "无", "一级", "二级", "三级", "四级" });
            cmbFireproof.SelectedIndex = 0;
        }

        //绘制墙体：设置全局变量，发出创建请求
        private void btnDraw_Click(object sender, EventArgs e)
        {
            TgWallGlobleVar.GbvWallWidth = wallPage.stdWidth;
            TgWallGlobleVar.GbvWallLeftHeat = wallPage.stdLeftHeat;
            TgWallGlobleVar.GbvWallRightHeat = wallPage.stdRightHeat;
            TgWallGlobleVar.GbvbSeparation = wallPage.bSeparation;
            TgWallGlobleVar.GbvbLeftHeat = wallPage.bLHCreat;
            TgWallGlobleVar.GbvbRightHeat = wallPage.bRHCreat;
            TgWallGlobleVar.GbvdLeftHeat = Convert.ToDouble(wallPage.stdLeftHeat);
            TgWallGlobleVar.GbvdRightHeat = Convert.ToDouble(wallPage.stdRightHeat);
            //不分区域时墙宽含两侧保温层
            double dWidth = Convert.ToDouble(wallPage.stdWidth);
            if (!wallPage.bSeparation)
            {
                // The entered width includes the checked insulation layers, so they are taken off:
                // 240 with both 50 mm layers gives 140, and with only the left one gives 190.
                dWidth -= (wallPage.bLHCreat ? TgWallGlobleVar.GbvdLeftHeat : 0) + (wallPage.bRHCreat ? TgWallGlobleVar.GbvdRightHeat : 0);
            }
            TgWallGlobleVar.GbvdWallWidth = dWidth;

            // Looked up among all wall types by the selected name; the first match wins, and the
            // result is null when nothing matches.
            WallType wallType = new FilteredElementCollector(m_Doc).OfClass(typeof(WallType)).Cast<WallType>().FirstOrDefault(t => t.Name == cmbWallType.Text);
            TgWallGlobleVar.GbvCopyWallType = wallType;
            TgWallGlobleVar.GbvSetCurWallType = wallType;
            TgWallGlobleVar.GbvsNewWallTypeName = textBoxName.Text.Trim();
            // A new type is requested only when a name other than whitespace was entered.
            TgWallGlobleVar.GbvbCreat = TgWallGlobleVar.GbvsNewWallTypeName != "";
            TgWallGlobleVar.GbvsMeterialName = cmbMaterial.Text;
            // The material id is looked up from the chosen name at click time.
            TgWallGlobleVar.GbvsMeterialId = TgUtility.GetMaterialId(m_Doc, cmbMaterial.Text);
            TgWallGlobleVar.GbvsFireproof = cmbFireproof.Text;

            // The handler runs later inside Revit and reads the globals set above, so they must
            // all be written before Raise.
            TgWallGlobleVar.GbvHandler.RequestCmd = "CreatWall";
            TgWallGlobleVar.GbvExEvent.Raise();
        }

        private void InitializeComponent()
        {
            this.wallPage = new TgWallTabPage();
            this.cmbWallType = new ComboBox();
            this.textBoxName = new TgTextBox();
            this.cmbMaterial = new ComboBox();
            this.cmbFireproof = new ComboBox();
            this.btnDraw = new Button();
            this.wallPage.Location = new System.Drawing.Point(4, 4);
            this.wallPage.Name = "wallPage";
            this.wallPage.Size = new System.Drawing.Size(161, 174);
            this.cmbWallType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbWallType.Location = new System.Drawing.Point(4, 180);
            this.cmbWallType.Name = "cmbWallType";
            this.cmbWallType.Size = new System.Drawing.Size(161, 20);
            this.textBoxName.Location = new System.Drawing.Point(4, 202);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(161, 20);
            this.cmbMaterial.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbMaterial.Location = new System.Drawing.Point(4, 224);
            this.cmbMaterial.Name = "cmbMaterial";
            this.cmbMaterial.Size = new System.Drawing.Size(79, 20);
            this.cmbFireproof.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbFireproof.Location = new System.Drawing.Point(86, 224);
            this.cmbFireproof.Name = "cmbFireproof";
            this.cmbFireproof.Size = new System.Drawing.Size(79, 20);
            this.btnDraw.Location = new System.Drawing.Point(4, 250);
            this.btnDraw.Name = "btnDraw";
            this.btnDraw.Size = new System.Drawing.Size(161, 24);
            this.btnDraw.Text = "绘制墙体";
            this.btnDraw.Click += new System.EventHandler(this.btnDraw_Click);
            this.Controls.Add(this.wallPage);
            this.Controls.Add(this.cmbWallType);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.cmbMaterial);
            this.Controls.Add(this.cmbFireproof);
            this.Controls.Add(this.btnDraw);
            this.Name = "TgWallDlg";
            this.Text = "墙体";
        }

        private TgWallTabPage wallPage;
        private ComboBox cmbWallType;
        private TgTextBox textBoxName;
        private ComboBox cmbMaterial;
        private ComboBox cmbFireproof;
        private Button btnDraw;
    }
}
