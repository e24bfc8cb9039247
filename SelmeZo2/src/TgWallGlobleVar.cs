/*
 * Holds process-wide static state for a wall annotation and fill workflow in Revit: handles for
 * the main window and the dialog, an external event with its handler, wall widths, insulation
 * thicknesses, material and wall type choices, and a parallel set of fields for grid drawing. One
 * helper ranks fill pattern elements by whether their names contain given substrings. The file
 * also defines command-code enums and small structs that group door or window placement data,
 * walls with their columns, and a wall's replacement curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

using ValdeFen;

namespace SelmeZo
{
    /// <summary>
    /// All fields are public static, so values persist between dialog uses and commands until some
    /// code reassigns them; nothing in this class resets them.
    /// </summary>
    public static class TgWallGlobleVar
    {
        

        //UI窗口与进程对象
        public static IntPtr GbvRevitHandle;//Revit主窗口进程对象
        public static TgWallDlg GbvWallDlg;//墙体标注对话框进程对象
        public static TgRevitWindowHandle GbvRevitWindow;//Revit主窗口类对象
        //进程回调
        public static TgWallRequestHandler GbvHandler;
        /// <summary>
        /// In the Revit API a modeless dialog cannot change the model directly, so this event is
        /// raised to have the handler run inside a valid API context.
        /// </summary>
        public static ExternalEvent GbvExEvent;

        //墙体宽度
        public static string GbvWallWidth;
        //左侧保温层厚度
        public static string GbvWallLeftHeat;
        //右侧保温层厚度
        public static string GbvWallRightHeat;
        //防火等级状态
        public static int GbvFireproofIndex;//如果是-1代表做空白处理，如果是0代表做A色填充，否则具体指定材质名字
        //墙体材质状态
        public static int GbvWallMatIndex;

        //是否是新建墙体类型
        public static string GbvsNewWallTypeName = "";//默认与复制类型是相同的
        public static WallType GbvCopyWallType = null;//复制填充模式，创建墙体类型，设置最后的墙体：前提是勾选【是】在墙中创建材质条件下
        public static WallType GbvSetCurWallType = null;//用于将设置好的墙体类型指定

        //用于创建墙体，指定墙体类型条件下使用
        public static bool GbvbCreat = false;

        //需要设置的墙体宽度
        public static double GbvdWallWidth = 0;

        //判断是否是分区域
        public static bool GbvbSeparation = true;//分区域的条件下为真，如果是全部的标注，那么不管是品名是否勾选都按照材质设置来进行绘制标注布置

        //左侧保温层
        public static bool GbvbLeftHeat = false;
        public static double GbvdLeftHeat = 0;
        //右侧保温层
        public static bool GbvbRightHeat = false;
        public static double GbvdRightHeat = 0;

        //记录创建或者指定的材质名字
        public static string GbvsMeterialName = "";
        public static ElementId GbvsMeterialId = null;

        //记录与留空与指定与B色标记当前状态
        public static string GbvsFireproof = "";//没有填充为空，如果填充则获取处理后的名字

        //XS留空清除墙材质条件下使用
        public static string GbvsGridMeterialName = "";

        //网格绘制部分使用的变量
        public static string GbvsGridNewWallTypeName = "";//默认与复制类型是相同的
        public static string GbvGridsMeterialHead = "";
        public static WallType GbvGridCopyWallType = null;//复制填充模式，创建墙体类型，设置最后的墙体：前提是勾选【是】在墙中创建材质条件下
        public static WallType GbvGridSetCurWallType = null;//用于将设置好的墙体类型指定
        //需要设置的墙体宽度
        public static double GbvdGridWallWidth = 0;
        //记录创建或者指定的材质名字
        public static ElementId GbvsGridMeterialId = null;
        /// <summary>
        /// Starts true and stays true until other code clears it.
        /// </summary>
        public static bool GbvFirstInit = true;


        //判断字符串
        private static int JudgeIncludeString(string sAll,string sSub1,string sSub2)
        {
            // Returns 1 when both substrings occur, 2 when only sSub1 occurs, and 0 when sSub1 is
            // missing, even if sSub2 is present. For example, "ABC" with "A" and "X" gives 2.
            if (sAll.Contains(sSub1))
            {
                if (sAll.Contains(sSub2))
                {
                    return 1;
                }

                return 2;
            }

            return 0;
        }
        //设置判断状态
        private static void setFillPatternElement(FillPatternElement pElement,ref int iSurface,ref int iSection,string sSub1,string sSub2,string sSub3,string sSub4,ref FillPatternElement psurface,ref FillPatternElement psection)
        {
            // Called once per candidate pattern. The two states move independently: 0 means
            // nothing found yet, 2 means a partial match is stored, and 1 means a full match is
            // stored and will not be replaced. Callers must start both at 0 and pass the same refs
            // on every call.
            int iSubSurface;
            int iSubSection;

            // Surface matching uses sSub1 and sSub2. State 2 only moves up to 1, so the first
            // partial match stays unless a later name contains both substrings.
            switch(iSurface)
            {
                case 0:
                {
                    iSurface = JudgeIncludeString(pElement.Name, sSub1, sSub2);

                    if (iSurface != 0)
                    {
                        psurface = pElement;
                    }

                    break;
                }
                case 2:
                {
                    iSubSurface = JudgeIncludeString(pElement.Name, sSub1, sSub2);

                    if (iSubSurface == 1)
                    {
                        iSurface = 1;
                        psurface = pElement;
                    }

                    break;
                }
            }

            // Section matching follows the same rules using sSub3 and sSub4, so a single pattern
            // may fill both slots.
            switch (iSection)
            {
                case 0:
                {
                    iSection = JudgeIncludeString(pElement.Name, sSub3, sSub4);

                    if (iSection != 0)
                    {
                        psection = pElement;
                    }

                    break;
                }
                case 2:
                {
                    iSubSection = JudgeIncludeString(pElement.Name, sSub3, sSub4);

                    if (iSubSection == 1)
                    {
                        iSection = 1;
                        psection = pElement;
                    }

                    break;
                }
            }
        }
    }

    //墙体填充对口窗口类型，当前是标注完成的标记命令
    public enum EPraAnnCmd
    {
        /// <summary>
        /// Codes start at 100 and are set explicitly.
        /// </summary>
        E_CmdType_VerUp = 100,//垂直标注是上部区域命令
        E_CmdType_VerDown = 101,//垂直标注是下部分区域的命令
        E_CmdType_Ele = 102,//水平标注是下部分的命令
        E_CmdType_Hor = 103,//水平标注的命令
    }

    //墙体连接命令类型
    public enum EWallConCmd
    {
        /// <summary>
        /// Only the first code is explicit; the rest count up to 101, 102 and 103.
        /// </summary>
        E_CmdType_PointSep = 100,//点到墙体的分离命令
        E_CmdType_RegionSep,//区域到墙体的分离命令
        E_CmdType_PointCon,//点到墙体的连接命令
        E_CmdType_RegionCon,//区域到墙体的连接命令
    }

    //门窗数据
    public struct TgDoorOrWindowData
    {
        /// <summary>
        /// This is a struct, so copies are independent, but reference members such as the symbol
        /// and the point are shared by every copy.
        /// </summary>
        public FamilySymbol familySymbol;
        public XYZ location;
        public ElementId lenveId;
        public double dRotation;
        public bool bFacing;
        public bool bHand;
        public bool bHaveTag;
        public string sIndependentTag;
    }

    //柱子数据
    public struct TgWallColumn
    {
        public Wall wall;
        /// <summary>
        /// The list is a reference, so copying this struct shares the same list instead of
        /// duplicating it.
        /// </summary>
        public List<Element> listColumn;
    }

    //墙体状态
    public struct TgWallInfo
    {
        public Wall oldWall;
        public List<ElementId> listColumn;
        /// <summary>
        /// Like the column list, this list is shared by every copy of the struct.
        /// </summary>
        public List<Curve> listNewWallCurve;
    }
}
