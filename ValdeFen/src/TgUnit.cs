/*
 * Converts lengths between Revit's internal feet and the length unit the project displays, using
 * one ratio chosen from the document's length format options. Values coming from the API are
 * multiplied by the ratio and values going to it are divided, so the two directions undo each
 * other. The point overloads apply this to each coordinate.
 */
using Autodesk.Revit.DB;

namespace ValdeFen
{
    public static class TgUnit
    {
        public static double CovertFromAPI(Document doc, double value)
        {
            return value * ImperialDutRatio(doc);
        }

        /// <summary>
        /// The document comes last here and first in CovertFromAPI, so argument order selects the
        /// direction.
        /// </summary>
        public static double CovertToAPI(double value, Document doc)
        {
            return value / ImperialDutRatio(doc);
        }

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
            Units docUnit = doc.GetUnits();
            FormatOptions option = docUnit.GetFormatOptions(UnitType.UT_Length);

            //Revit api:Project unit use feet, need to convert inch into feet for real calculation.
            switch (option.DisplayUnits)
            {
                case DisplayUnitType.DUT_DECIMAL_FEET:
                    return 1.0;
                // A feet-and-inches display still counts in feet, so nothing is scaled.
                case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES:
                    return 1.0;
                case DisplayUnitType.DUT_DECIMAL_INCHES:
                    return 12.0;
                case DisplayUnitType.DUT_FRACTIONAL_INCHES:
                    return 12.0;
                case DisplayUnitType.DUT_METERS:
                    return 0.3048;
                case DisplayUnitType.DUT_CENTIMETERS:
                    return 30.48;
                // For millimetres, 2 ft from the API becomes 609.6, and 304.8 sent to the API
                // becomes 1 ft.
                case DisplayUnitType.DUT_MILLIMETERS:
                    return 304.8;
                // A metres-and-centimetres display uses the plain metre ratio.
                case DisplayUnitType.DUT_METERS_CENTIMETERS:
                    return 0.3048;
                // Any unit not listed gets 1.0, so values pass through unchanged as feet.
                default:
                    return 1.0;
            }
        }
    }
}
