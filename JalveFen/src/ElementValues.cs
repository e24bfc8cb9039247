/*
 * Declares the element categories and data-carrier structs that the add-in's Revit routines pass
 * between each other. It has no logic: callers fill and read the public fields.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Design;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Analysis;
namespace JalveFen
{
    /// <summary>
    /// Classifies a Revit element. eUname comes first, so it is the zero value that any unassigned
    /// TgType field holds.
    /// </summary>
    public enum TgType
    {
        /// <summary>
        /// 未定义
        /// </summary>
        eUname,
        /// <summary>
        /// 墙体
        /// </summary>
        eWall,
        /// <summary>
        /// 柱体
        /// </summary>
        eColumn,
        /// <summary>
        /// 异形柱
        /// </summary>
        eSpecialColumn,
        /// <summary>
        /// 开口
        /// </summary>
        eOpening,
        /// <summary>
        /// 转角窗
        /// </summary>
        eCornerWin,
        eDim,
        eGrid,
        eBeam,
        ePipe,
        ePipeFitting,
        eSprinkler,
        ePipeValve,
        eDuct,
        eDuctFitting,
        eDuctValve,
        eCableTray,
        eCableTrayFitting,
        eFireHydrant,
        eLight,
        eSwitch,
        eSocket,
        eWell,
        eRadiator
    }

    /// <summary>
    /// Subdivides openings. As with TgType, an uninitialised field reads as eUname.
    /// </summary>
    public enum TgOpenType
    {
        /// <summary>
        /// 未定义
        /// </summary>
        eUname,
        /// <summary>
        /// 门
        /// </summary>
        eDoor,
        /// <summary>
        /// 对开门
        /// </summary>
        eDoorDouble,
        /// <summary>
        /// 窗
        /// </summary>
        eWindow,
        /// <summary>
        /// 带阳台窗
        /// </summary>
        eOutWindow,
        /// <summary>
        /// 窗带门
        /// </summary>
        eWindoor,
        /// <summary>
        /// 洞
        /// </summary>
        eHole
    }
    /// <summary>
    /// Visible only inside the assembly. A field of this type that is never set reads as eNone.
    /// </summary>
    enum EntitySpecial
    {
        eNone,
        eTArch,
        eTwt,
        eElec,
        eHavc

    }
    /// <summary>
    /// Holds per-level data for one element in three separate lists. Code that pairs them by index
    /// must keep them the same length and order. Copying the struct copies the list references, so
    /// every copy shares the same lists.
    /// </summary>
    struct CutEntityInfo
    {
        public List<Level> lstLevels;
        public List<double> lstLevelOffset;
        public List<double> lstHeight;
        public double dBottomElevation;
        public double dTopElevation;
    }
    /// <summary>
    /// 电气电缆桥架样式
    /// </summary>
    public struct CableTrayTypeInfo
    {
        /// <summary>
        /// Its default value, when style is never assigned, is eChannel.
        /// </summary>
        public enum CableTrayStyle
        {
            eChannel,
            eLadder
        }
        public CableTrayStyle style;
        public string sName;
        public CableTrayType type;
    }

    /// <summary>
    /// 暖通管道样式
    /// </summary>
    public struct DuctTypeInfo
    {
        /// <summary>
        /// Its default value, when style is never assigned, is eRect.
        /// </summary>
        public enum DuctStyle
        {
            eRect,
            eCircle,
        }
        public DuctStyle style;
        public string sName;
        public DuctType type;
    }

    /// <summary>
    /// 给排水管道样式
    /// </summary>
    public struct PipeTypeInfo
    {
        /// <summary>
        ///  类名称
        /// </summary>
        public string sName;
        /// <summary>
        /// 类指针
        /// </summary>
        public PipeType type;
    }


    /// <summary>
    /// 记录标高信息
    /// </summary>
    struct FloorData
    {
        /// <summary>
        /// These are untyped ArrayLists, so readers must cast each element and no type is checked
        /// at compile time.
        /// </summary>
        public ArrayList lstFloorNum;
        public double dFloorHeight;
        public ArrayList lstLevels;
    };

    /// <summary>
    /// 电气，暖通特殊构件内置库块名称信息
    /// </summary>
    public struct BLOCKNODE
    {
        /// <summary>
        /// Keeps a family name together with its 2D and 3D block names in one entry.
        /// </summary>
        public string sFamilyName;
        public string sBlock2dName;
        public string sBlock3dName;
    }
}
