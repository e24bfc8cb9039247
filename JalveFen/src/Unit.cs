/*
 * Converts lengths and points between Revit's internal feet and the document's current display
 * length unit. It picks one ratio from the project's length format, multiplies by it to leave the
 * API and divides by it to return. Each call reads the document units again, so results follow any
 * later unit change.
 */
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
using Autodesk.Revit.DB.Analysis;
namespace JalveFen
{
    /// <summary>
    /// 单位换算类
    /// 注意
    /// 1.在返回属性给外部使用时要用CovertFromAPI方法将属性变成当前所使用的单位制度下
    /// 2.在获取外部三维坐标或几何信息时要用CovertToAPI将坐标单位转换到API所使用的长度英尺
    /// </summary>
    static class Unit
    {
        /// <summary>
        /// Example: with millimetres as the display unit, 10 internal feet become 10 × 304.8 =
        /// 3048.
        /// </summary>
        public static double CovertFromAPI(Document doc, double value)
        {
            return value * ImperialDutRatio(doc);
        }
        /// <summary>
        /// Inverse of CovertFromAPI: 3048 in millimetres divided by 304.8 gives back 10 feet. The
        /// ratio is never zero, so the division is always defined.
        /// </summary>
        public static double CovertToAPI(double value, Document doc)
        {
            return value / ImperialDutRatio(doc);
        }
        /// <summary>
        /// Converts X, Y and Z separately with the same ratio.
        /// </summary>
        public static XYZ CovertFromAPI(Document doc, XYZ pt)
        {
            return new XYZ(CovertFromAPI(doc, pt[0]), CovertFromAPI(doc, pt[1]), CovertFromAPI(doc, pt[2]));
        }
        public static XYZ CovertToAPI(XYZ pt, Document doc)
        {
            return new XYZ(CovertToAPI(pt[0], doc), CovertToAPI(pt[1], doc), CovertToAPI(pt[2], doc));
        }
        private static double ImperialDutRatio(Document doc)
        {
            Units units = doc.GetUnits();
            FormatOptions fmtLen = units.GetFormatOptions(UnitType.UT_Length);
            switch (fmtLen.DisplayUnits)
            {
                case DisplayUnitType.DUT_DECIMAL_FEET:
                    return 1;
                case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES:
                    return 1;
                case DisplayUnitType.DUT_DECIMAL_INCHES:
                    return 12;
                case DisplayUnitType.DUT_FRACTIONAL_INCHES:
                    return 12;
                case DisplayUnitType.DUT_METERS:
                    return 0.3048;
                case DisplayUnitType.DUT_CENTIMETERS:
                    return 30.48;
                case DisplayUnitType.DUT_MILLIMETERS:
                    return 304.8;
                // Metres-and-centimetres uses the plain metre ratio.
                case DisplayUnitType.DUT_METERS_CENTIMETERS:
                    return 0.3048;
                // Any unit not listed passes through unchanged, as if it were feet.
                default:
                    return 1;
            }
        }
    }
}
