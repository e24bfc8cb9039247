using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
namespace SelmeZo
{
	/// <summary>
	/// Static state shared by the commands of the wall connection tool for the whole Revit session;
	/// it stays set until something assigns it again.
	/// </summary>
	public static class TgWallConGlobleVar
	{
		/// <summary>
		/// Revit主窗体句柄
		/// </summary>
		public static IntPtr GbvRevitHandle = new IntPtr();
		/// <summary>
		/// Revit主窗体
		/// </summary>
		public static ValdeFen.TgRevitWindowHandle GbvRevitWindow;
		/// <summary>
		/// 全局变量：Revit的UIDocument
		/// </summary>
		public static UIDocument GbvUIDoc;
		/// <summary>
		/// 全局变量：Revit的Document
		/// </summary>
		public static Document GbvDoc;
		/// <summary>
		/// 全局变量：端点连接窗体
		/// </summary>
		public static TgWallConnection GbvDlg;
		/// <summary>
		/// 退出
		/// </summary>
		public static bool GbvbExit = false;
		/// <summary>
		/// 当前命令类型
		/// </summary>
		public static EWallConCmd GbvCmd = EWallConCmd.E_CmdType_PointSep;
		/// <summary>
		/// 退出ThinkOutPlug
		/// </summary>
		public static bool GbvClose = false;
	}
}
