/*
 * Holds the settings a window-placement dialog starts from and keeps: location, sizes, fixed-width
 * values, ID choice, flip flags, family file and symbol. DrawType works as it does in the door
 * data, keeping the previous mode in m_eForwardDrawType unless the current mode is eDelet.
 */
using System.Drawing;
using Point = System.Drawing.Point;
using System.Windows.Forms;
using JalveFen;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;

namespace TgWinDoor
{
    public class  WinDlgData
    {
		public Point m_DlgLocation;
		public WinFrom m_WinFrom;
		public double m_dWinWidth;
		public double m_dWinHeight;
		public double m_dWinStage;
		public bool m_bIsAutoID;
		public string m_strAutoID; // 添加时预生成的ID
		public string m_strID;
		public string m_strType;
		public string m_strMater;
		public string m_CurFamilyFilepath;
		public bool m_bFlipFace;        //翻面
		public bool m_bFlipHead;

        // 固定宽
        public double m_dWinFixWidth = 300;
        public double m_dWinFixAngle = 30;  //与当前轴线角度，上次布置提取出来的角度

		public FamilySymbol m_CurFamilySymbol;


		private WinDoorData.EDrawType m_eDrawType;

		public WinDoorData.EDrawType m_eForwardDrawType;    //备份的绘制类型，为非删除按钮时的命令

		public WinDoorData.EDrawType DrawType
		{
			get
			{
				return m_eDrawType;
			}
			set
			{
				// Setting eDelet twice in a row still leaves the pre-delete mode in the backup,
				// because the second call finds eDelet already current.
				if (m_eDrawType != WinDoorData.EDrawType.eDelet) //这个备份目的是为了让删除按钮的返回按钮不失效
				{
					m_eForwardDrawType = m_eDrawType;
				}
				m_eDrawType = value;
			}
		}

		public WinDlgData()
		{
			m_DlgLocation = new Point(160, 40);
			m_eDrawType = WinDoorData.EDrawType.eFreeInsert;
			m_eForwardDrawType = m_eDrawType;
			m_bFlipFace = false;
            m_bFlipHead = false;
			m_dWinWidth = 1800;
			m_dWinHeight = 1500;
			m_dWinStage = 900;
			
            m_dWinFixWidth = 300;
            m_dWinFixAngle = 30;

            m_strAutoID = "";
            m_strID = WinDoorRes.STR_AUTO_ID;
            m_bIsAutoID = true;
            m_strType = "普通窗";
            m_strMater = "木复合";
            // As with the door default, no separator is added between the base path and the
            // relative file path.
            m_CurFamilyFilepath = WinDoorUtility.STR_RFA_FILE_PATH() + @"窗\平开窗\单扇平开窗1-带贴面.rfa";

		}


		public void BackToForwardCmd()
		{
		}
    }
}
