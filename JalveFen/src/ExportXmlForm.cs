using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.Revit.DB;

namespace JalveFen
{
    /// <summary>
    /// 导出楼层设置: 勾选的每个标高为一个自然层, 层号自 1 起, 层高为到上一标高的距离
    /// </summary>
    class ExportXmlForm : System.Windows.Forms.Form
    {
        private CheckedListBox m_levelList;
        private Button OK;
        private Button Cancel;
        private Document m_doc;
        private List<Level> m_lstLevels;

        public ExportXmlForm(Document doc)
        {
            m_doc = doc;
            InitializeComponent();
            m_lstLevels = Utility.GetSortedLevel(doc);
            foreach (Level level in m_lstLevels)
            {
                m_levelList.Items.Add(level.Name, true);
            }
        }

        public ArrayList GetFloorInfo()
        {
            ArrayList lstFloor = new ArrayList();
            int iFloorNum = 0;
            double dHeight = 3000;
            for (int i = 0; i < m_lstLevels.Count; i++)
            {
                if (!m_levelList.GetItemChecked(i))
                    continue;
                //最高的标高沿用下一层的层高
                if (i + 1 < m_lstLevels.Count)
                    dHeight = Unit.CovertFromAPI(m_doc, m_lstLevels[i + 1].Elevation - m_lstLevels[i].Elevation);
                FloorData data = new FloorData();
                data.lstFloorNum = new ArrayList { ++iFloorNum };
                data.dFloorHeight = dHeight;
                data.lstLevels = new ArrayList { m_lstLevels[i] };
                lstFloor.Add(data);
            }
            return lstFloor;
        }

        private void InitializeComponent()
        {
            this.m_levelList = new CheckedListBox();
            this.OK = new Button();
            this.Cancel = new Button();
            this.SuspendLayout();
            this.m_levelList.Location = new System.Drawing.Point(12, 12);
            this.m_levelList.Size = new Size(260, 180);
            this.m_levelList.CheckOnClick = true;
            this.OK.Location = new System.Drawing.Point(116, 204);
            this.OK.Size = new Size(75, 23);
            this.OK.Text = "确定";
            this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Cancel.Location = new System.Drawing.Point(197, 204);
            this.Cancel.Size = new Size(75, 23);
            this.Cancel.Text = "取消";
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.AcceptButton = this.OK;
            this.CancelButton = this.Cancel;
            this.ClientSize = new Size(284, 239);
            this.Controls.Add(this.m_levelList);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.Cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "导出楼层";
            this.ResumeLayout(false);
        }
    }
}
