/*
 * Static state shared by the wall inner-corner command, its modeless dialog and its request
 * handler. It holds the window handles, the single handler and ExternalEvent, the picked walls and
 * references, and the two distances kept as text.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ValdeFen;

namespace SelmeZo
{
    /// <summary>
    /// 墙阴角命令的全局变量
    /// </summary>
    public static class TgWallCorGlobleVar
    {
        //UI窗口与进程对象
        public static IntPtr GbvRevitHandle;//Revit主窗口进程对象
        public static TgRevitWindowHandle GbvRevitWindow;//Revit主窗口类对象
        public static TgWallCornerDlg GbvWallCornerDlg;//墙阴角对话框
        //进程回调
        public static TgWallCorRequestHandler GbvHandler;
        public static ExternalEvent GbvExEvent;

        //两个墙都已拾取
        public static bool GbvbCreat = false;
        //圆角拾取的墙
        public static Wall GbvWall1 = null;
        public static Wall GbvWall2 = null;
        public static Wall GbvWall3 = null;
        //直角拾取的墙
        public static Reference Gbvelement1 = null;
        public static Reference Gbvelement2 = null;
        //距离1 (圆角时为半径)，距离2
        public static string GbvsDistance1 = "600";
        /// <summary>
        /// The dialog writes both distances back before each request, so a new dialog opens with
        /// the last entered values.
        /// </summary>
        public static string GbvsDistance2 = "600";
    }
}
