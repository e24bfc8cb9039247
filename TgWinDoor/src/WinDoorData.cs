/*
 * Declares the placement modes shared by the window and door dialog data, and bundles one instance
 * of each with the Revit application handle.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using JalveFen;
using System.Windows.Forms;

// 创建门窗时使用的编辑器类
namespace TgWinDoor
{
	public class WinDoorData
	{
		public enum EDrawType
		{
			/// <summary>
			/// Only the first value is explicit; the rest follow as 1 through 10, ending with
			/// eDelet, which the DrawType setters treat specially.
			/// </summary>
			eFreeInsert = 0,
			eAlongWallInsert,		//沿墙布置窗，此布置方式可以输入左右墙边距，具备走廊开窗功能
            eFixWidth,				// 固定宽
            eFixLine,
			eBasisOfAxisAvgInsert,	//根据轴线均分的窗
            eBasisOfWallAvgInsert,	//根据墙均分的窗户
            eFullWallInsert,        //满墙布置窗，指墙上的幕墙都布置一个窗
            eArcInsert,             //弧线上布置窗和门
            eQuickInsert,
            eHoleInsert,
            eDelet,
        };

        public  WinDlgData               m_WinDlgData = new WinDlgData();
        public  DoorDlgData              m_DoorDlgData = new DoorDlgData();
        public Autodesk.Revit.UI.UIApplication m_Application;

    }
}
