using System;
using System.Collections.Generic;

using System.Windows.Forms;
using Autodesk.Revit.DB;
using ValdeFen;
using System.Collections;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Structure;

namespace SelmeZo
{
    /// <summary>
    /// Static state shared by the commands and dialogs for the whole Revit session. Each
    /// corner-column run reassigns the document references and resets the wall and cell lists.
    /// GbvWallCornerDlg is kept between runs until it is disposed.
    /// </summary>
    public class TgCorGlobleVar
    {
        /// <summary>
        /// 构件柱参数结构。
        /// </summary>
        public static ConColumnParam GbvComCPam;

        /// <summary>
        /// 墙角柱参数结构。
        /// </summary>
        public static CornerWallColumnParam GbvWallColumnParam;

        /// <summary>
        /// 墙角柱几何结构指针。
        /// </summary>
        public static CornerWallColumnGeometry GbvWallColumnGeometry = null;

        /// <summary>
        /// 标准柱参数结构。
        /// </summary>
        public static ConColumnParam GbvNormalColumnStatus;

        /// <summary>
        /// 构造柱几何结构指针。
        /// </summary>
        public static NormalColumnGeometry GbvNormalColumnGeometry = null;

        /// <summary>
        /// 柱墙对话框指针。
        /// </summary>
        public static TgCornerColumnDlg GbvWallCornerDlg;

        /// <summary>
        /// 结构柱对话框指针。
        /// </summary>
        public static TgNormConColumnDlg GbvNormalConDlg = null;

        /// <summary>
        /// Revit窗口句柄。
        /// </summary>
        public static IntPtr GbvRevitHandle;

        /// <summary>
        /// C#类对象，封装C++的使用。
        /// </summary>
        public static TgRevitWindowHandle GbvRevitWindow = null;

        /// <summary>
        /// 当前活动文档。
        /// </summary>
        public static Autodesk.Revit.DB.Document GbvDoc;

        /// <summary>
        /// 当前活动文档UI文档。
        /// </summary>
        public static UIDocument GbvUIDoc;

        /// <summary>
        /// 墙体列表。
        /// </summary>
        public static List<Wall> GbvListWall = null;

        /// <summary>
        /// 包含的墙线集合。
        /// </summary>
        public static ArrayList GbvArWallCell = null;

        /// <summary>
        /// 墙角柱几何墙线集合。
        /// </summary>
        public static ArrayList GbvArGoalWallCell = null;

        /// <summary>
        /// 包含的实际的墙线集合。
        /// </summary>
        public static ArrayList GbvArActualLine = null;
    }
}
