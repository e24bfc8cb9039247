/*
 * Holds process-wide state for the axis commands in static fields. These are one AxisDlgData and
 * one AxisDlgState that the dialog helpers read and write, a jig instance, type-name strings taken
 * from ValdeFen resources, and default lengths.
 */
using Autodesk.Revit.UI;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.Exceptions;
using ValdeFen;


namespace IxsaTix
{
    static public class GLOBAL_AXIS
    {
        /// <summary>
        /// AxisDlgData's preview builders read and write this instance, not the caller's, so
        /// preview curves are rebuilt only here.
        /// </summary>
        static public AxisDlgData m_DlgData = new AxisDlgData();
        static public AxisDlgState m_DlgState = new AxisDlgState();

        static public IxsaTixJig g_axisJig = new IxsaTixJig();

        static public string g_strTgLineAxisShow = ValdeFen.Properties.Resources.TG_LINER_LINE_SHOW_4d5_1d0;
        static public string g_strTgLineAxisHide = ValdeFen.Properties.Resources.TG_LINER_LINE_HIDE;
        static public string g_strTgArcAxisShow = ValdeFen.Properties.Resources.TG_LINER_ARC_SHOW_4d5_1d0;
        static public string g_strTgArcAxisHide = ValdeFen.Properties.Resources.TG_LINER_ARC_HIDE;
        static public string g_strTgDimType = ValdeFen.Properties.Resources.TG_LINER_GRID_DIM_3MM;

        static public double g_dTagedAdditionalLen = 5000;
        static public double g_dUntagedAdditionalLen = 5000;
        static public double g_dArcAdditionalLen = 1000;

        static public double g_dBaseDist = 100; //基础度量值
        static public double g_dNoArcAddtionLen = 100; //基础度量值
        static public double g_AxisLength = 10000;  //默认长度 默认长度--不可以为负数
        static public double g_dSectionLabelLength = 1500;  //默认长度 默认长度--不可以为负数
        static public double g_dUniteLabelLength = 700;  //默认长度 默认长度--不可以为负数
        static public bool g_bLabelOnBegin = true; //默认位置 默认位置
    }
}
