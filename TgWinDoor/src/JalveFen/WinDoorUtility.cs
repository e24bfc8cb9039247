/*
 * Converts lengths and points between Revit's internal feet and the document's displayed length
 * unit. It also supplies a failure preprocessor and a fixed list of built-in schedule parameters.
 * Both conversion directions read the ratio from the document's length format options on every
 * call, so each result follows the project units as they are at that moment.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using JalveFen;

namespace JalveFen
{
    internal static class Unit
    {
        /// <summary>
        /// Multiplies by the feet-to-display ratio; with millimeters, 2.0 internal becomes 609.6.
        /// </summary>
        public static double CovertFromAPI(Document doc, double value)
        {
            return value * ImperialDutRatio(doc);
        }

        /// <summary>
        /// Inverse of CovertFromAPI; with centimeters, 30.48 becomes 1.0 internal.
        /// </summary>
        public static double CovertToAPI(double value, Document doc)
        {
            return value / ImperialDutRatio(doc);
        }

        /// <summary>
        /// Converts each of the three coordinates separately with the scalar overload.
        /// </summary>
        public static XYZ CovertFromAPI(Document doc, XYZ pt)
        {
            return new XYZ(CovertFromAPI(doc, pt[0]), CovertFromAPI(doc, pt[1]), CovertFromAPI(doc, pt[2]));
        }

        public static XYZ CovertToAPI(XYZ pt, Document doc)
        {
            return new XYZ(CovertToAPI(pt[0], doc), CovertToAPI(pt[1], doc), CovertToAPI(pt[2], doc));
        }

        /// <summary>
        /// Returns how many display units make one foot: inch units give 12, and metric units give
        /// their metric equivalent, with meters-centimeters using the meter ratio. Any unit not
        /// listed falls to 1, so its values are treated as feet.
        /// </summary>
        private static double ImperialDutRatio(Document doc)
        {
            Units units = doc.GetUnits();
            FormatOptions formatOptions = units.GetFormatOptions(UnitType.UT_Length);
            switch (formatOptions.DisplayUnits)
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
                case DisplayUnitType.DUT_METERS_CENTIMETERS:
                    return 0.3048;
                default:
                    return 1;
            }
        }
    }
}

namespace TgWinDoor
{
    /// <summary>
    /// Revit calls PreprocessFailures while a transaction commits. This method deletes warnings
    /// whose definition ID matches one fixed GUID and leaves every other failure in place.
    /// </summary>
    public class OpeningWarningSwallower : IFailuresPreprocessor
    {//删除了不可见窗警告

        public FailureProcessingResult
            PreprocessFailures(
                FailuresAccessor failuresAccessor)
        {
            IList<FailureMessageAccessor> failures
                = new List<FailureMessageAccessor>();

            failures = failuresAccessor.GetFailureMessages();
           
            foreach (FailureMessageAccessor f in failures)
            {
                string guid = f.GetFailureDefinitionId().Guid.ToString();
                if (guid == "6e1efefe-c8e0-483d-8482-150b9f1da21a")//这是开间族不可见错误
                {
                     failuresAccessor.DeleteWarning(f);
                }
                else
                {
                    string fd = f.GetFailureDefinitionId().Guid.ToString();
                    string strInfo = f.GetDescriptionText();
                }

            }
            // Continue lets the commit proceed with whatever failures remain.
            return FailureProcessingResult.Continue;
        }

    }
   


    public class WinDoorTableData
    {
        /// <summary>
        /// Every new instance holds the same four parameters, in the order they are added below.
        /// </summary>
        public List<BuiltInParameter> m_IncludeParameters = new List<BuiltInParameter>();

        public WinDoorTableData()
        {
            m_IncludeParameters.Add(BuiltInParameter.HOST_AREA_COMPUTED);//area
            m_IncludeParameters.Add(BuiltInParameter.HOST_VOLUME_COMPUTED);//volume
            m_IncludeParameters.Add(BuiltInParameter.DOOR_SCHEDULE_LEVEL);//Level
            m_IncludeParameters.Add(BuiltInParameter.DOOR_IS_EXTERNAL_PARAM);//Exterior
            
        }
    }

   
}
