/*
 * Holds the settings a door-placement dialog starts from and keeps between uses: location, sizes,
 * flip flags, ID choice, family file and chosen symbol. The DrawType property stores the mode in
 * effect before each change in m_eForwardDrawType, so a later step can return to it.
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
	public class  DoorDlgData
    {
		public Point m_DlgLocation;
		public DoorFrom m_DoorFrom;
		public double m_dDoorWidth;
		public double m_dPrincipalDoorWidth;
		public double m_dDoorHeight;
		public double m_dDoorStage;
		public double m_dWinStage;
		public bool m_bIsAutoID;        //是否自动ID
		public string m_strAutoID;  // 添加时预生成的ID
		public string m_strID;          //自动的生成的ID=模式_门窗高度
		public string m_strType;        //选择图块时的headform的type
		public string m_strMater;       //选择图块时的headform的mater 
		public string m_CurFamilyFilepath;      //选择的图块名称
        public bool m_bFlipFace;        //翻面
        public bool m_bFlipHead;

        public double m_dDoorFixWidth = 300;
        public double m_dDoorFixAngle = 30;  //与当前轴线角度，上次布置提取出来的角度
			

		public FamilySymbol m_CurFamilySymbol;


		private WinDoorData.EDrawType m_eDrawType;

		public WinDoorData.EDrawType m_eForwardDrawType;    //备份的绘制类型，为非删除按钮时的命令

		public WinDoorData.EDrawType DrawType
		{
			get
			{
				return m_eDrawType;
			}
			// Example: the current mode is eFreeInsert and it is set to eDelet, so the backup
			// becomes eFreeInsert. A following set to eFixWidth, made while eDelet is current,
			// leaves the backup at eFreeInsert.
			set
			{
				if (m_eDrawType != WinDoorData.EDrawType.eDelet) //这个备份目的是为了让删除按钮的返回按钮不失效
				{
					m_eForwardDrawType = m_eDrawType;
				}
				m_eDrawType = value;
			}
		}



		public DoorDlgData()
		{
			m_DlgLocation = new Point(160, 40);
			// Assigned straight to the field rather than through DrawType, so the setter's backup
			// step does not run here.
			m_eDrawType = WinDoorData.EDrawType.eFreeInsert;
            m_bFlipFace = false;
            m_bFlipHead = false;
			m_eForwardDrawType = m_eDrawType;
			m_dDoorWidth = 900;
			m_dPrincipalDoorWidth = 300;
			m_dDoorHeight = 2100;
			m_dDoorStage = 0;
			m_dWinStage = 1500;
			m_dDoorFixAngle = 30;
			m_bIsAutoID = true;
			m_strAutoID = "";
			m_strID = WinDoorRes.STR_AUTO_ID;
			m_strType = "普通门";
			m_strMater = "木复合";
			// Plain concatenation adds no separator, so the full path depends on
			// STR_RFA_FILE_PATH() ending in one.
			m_CurFamilyFilepath = WinDoorUtility.STR_RFA_FILE_PATH() + @"门\平开门\单扇\单扇平开木门1.rfa";

		}


		public void BackToForwardCmd()
		{
		}
    }

}
