/*
 * Static helpers for the commands. They convert between Revit's internal length values and the
 * model's display length unit, and they read and write element parameters by display name or by
 * BuiltInParameter. They also collect levels sorted by elevation, apply a Transform to a point by
 * hand, and find the folder of the running assembly. Both length conversions call
 * ImperialDutRatio, which reads the document's length format on every call, so a change of project
 * units takes effect on the next conversion. The parameter helpers return false when the parameter
 * is missing, and the setters also return false when it is read-only.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;

namespace BelriZo
{
    /// <summary>
    /// Holds no state; every member is static and works only on the document or element passed in.
    /// </summary>
    public class CommonTool
    {
        //将整形可内部储存的值 转存 EditBox输入的值
        // 比例 数字：实际大小
        public static double CovertFromAPI(Autodesk.Revit.DB.Document doc, double value)
        {
            // Multiplies by the display-per-foot ratio: with millimetre display, an internal 10.0
            // becomes 10.0 × 304.8 = 3048.
            value = value * ImperialDutRatio(doc);
            return value;
        }
        //将EditBox输入的值 转存  整形可内部储存的值
        // 比例 数字：实际大小
        public static double CovertToAPI(double value, Autodesk.Revit.DB.Document doc)
        {
            // Reverses CovertFromAPI by dividing by the same ratio: 3000 typed with millimetre
            // display becomes 3000 / 304.8 ≈ 9.843 internal units.
            value = value / ImperialDutRatio(doc);
            return value;
        }
        public static XYZ CovertFromAPI(Autodesk.Revit.DB.Document doc, XYZ pt)
        {
            // Each of X, Y and Z goes through the scalar overload, so every axis uses the same
            // ratio.
            return new XYZ(CovertFromAPI(doc, pt[0]), CovertFromAPI(doc, pt[1]), CovertFromAPI(doc, pt[2]));
        }
        public static XYZ CovertToAPI(XYZ pt, Autodesk.Revit.DB.Document doc)
        {
            return new XYZ(CovertToAPI(pt[0], doc), CovertToAPI(pt[1], doc), CovertToAPI(pt[2], doc));
        }
        /// <summary>
        /// Returns how many display units make one internal unit, a foot, for the document's
        /// current length display unit.
        /// </summary>
        private static double ImperialDutRatio(Autodesk.Revit.DB.Document doc)
        {
            /*
            * Length Unit in revit 
            *  Feet Feet and Fractional Inches
             * Fractional Inches
             * Inches
             * Meters
             * Centimeters
             * Millimeters
             * Meters and Centimeters
             * 
             */
            Units unit = doc.GetUnits();
            FormatOptions fOptions = unit.GetFormatOptions(UnitType.UT_Length);
            // Display units not listed here fall to the default branch and give 1, so values pass
            // through unchanged.
            switch (fOptions.DisplayUnits)//[the displayUnit length unit of the model]
            {
                // 1 / 1 is integer division giving 1, which becomes 1.0 on return.
                case DisplayUnitType.DUT_DECIMAL_FEET: return 1 / 1;
                case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES: return 1 / 1;
                case DisplayUnitType.DUT_DECIMAL_INCHES: return 12.0;
                case DisplayUnitType.DUT_FRACTIONAL_INCHES: return 12.0;
                case DisplayUnitType.DUT_METERS: return 0.3048;
                case DisplayUnitType.DUT_CENTIMETERS: return 30.48;
                case DisplayUnitType.DUT_MILLIMETERS: return 304.8;
                // Meters-and-centimeters uses the metre ratio, so values are expressed in metres.
                case DisplayUnitType.DUT_METERS_CENTIMETERS: return 0.3048;
                default: return 1;
            }
        }

        // 设置 double属性
        public static bool SetPara(Element elem, String sParName, double value)
        {
            // The scan does not break, so when several parameters share the display name, the last
            // one in enumeration order is written; the name-based GetPara instead stops at the
            // first match.
            ParameterSet parms = elem.Parameters;
            Parameter parm = null;

            foreach (Parameter para in parms)
            {
                if (para.Definition.Name == sParName)
                    parm = para;
            }
            if (parm != null)
            {
                // Read-only parameters are left untouched and give false; true is returned as soon
                // as Set has been called.
                if (parm.IsReadOnly == false)
                {
                    parm.Set(value);
                    return true;
                }
            }
            return false;
        }

        // 设置 字符串属性
        public static bool SetPara(Element elem, String sParName, String value)
        {
            // Uses the same last-match lookup and read-only rule as the double overload.
            ParameterSet parms = elem.Parameters;
            Parameter parm = null;

            foreach (Parameter para in parms)
            {
                if (para.Definition.Name == sParName)
                    parm = para;
            }
            if (parm != null)
            {
                if (parm.IsReadOnly == false)
                {
                    parm.Set(value);
                    return true;
                }
            }
            return false;
        }

        //获取属性
        public static bool GetPara(Element elem, String sParName, ref double value)
        {
            // Stops at the first parameter with the name. The value is read with AsDouble without
            // checking the storage type, and value keeps its incoming content when false is
            // returned.
            ParameterSet parms = elem.Parameters;
            Parameter parm = null;
            foreach (Parameter para in parms)
            {
                if (para.Definition.Name == sParName)
                {
                    parm = para;
                    break;
                }
            }
            if (parm == null)
                return false;

            value = parm.AsDouble();

            return true;
        }
        //获取属性
        public static bool GetPara(Element elem, Autodesk.Revit.DB.BuiltInParameter parameterId, ref double value)
        {
            // Looks the parameter up by BuiltInParameter, so the result does not depend on the
            // display name; null means the element lacks the parameter.
            Parameter parm = elem.get_Parameter(parameterId);
            if (parm == null)
                return false;

            value = parm.AsDouble();

            return true;
        }
        // 设置 int属性
        public static bool SetPara(Element elem, String sParName, int value)
        {
            // Uses the same lookup as the other name-based setters: the last matching parameter
            // wins, and a read-only one gives false.
            ParameterSet parms = elem.Parameters;
            Parameter parm = null;
            foreach (Parameter para in parms)
            {
                if (para.Definition.Name == sParName)
                    parm = para;
            }
            if (parm == null)
                return false;
            else
            {
                if (parm.IsReadOnly == false)
                {
                    parm.Set(value);
                    return true;
                }
            }

            return false;

        }
        //获取int属性
        public static bool GetPara(Element elem, String sParName, ref int value)
        {
            ParameterSet parms = elem.Parameters;
            Parameter parm = null;
            foreach (Parameter para in parms)
            {
                if (para.Definition.Name == sParName)
                {
                    parm = para;
                    break;
                }
            }
            if (parm == null)
                return false;

            // Read as an integer; value keeps its incoming content when no parameter matched.
            value = parm.AsInteger();

            return true;
        }
        public static bool GetPara(Element elem, Autodesk.Revit.DB.BuiltInParameter parameterId, ref int value)
        {
            Parameter parm = elem.get_Parameter(parameterId);
            if (parm == null)
                return false;

            value = parm.AsInteger();

            return true;
        }
        public static bool GetPara(Element elem, Autodesk.Revit.DB.BuiltInParameter parameterId, ref string value)
        {
            Parameter parm = elem.get_Parameter(parameterId);
            if (parm == null)
                return false;

            // AsString can itself give null for a parameter with no value, so true does not
            // guarantee a non-null string.
            value = parm.AsString();

            return true;
        }
        public static bool GetPara(Element elem, Autodesk.Revit.DB.BuiltInParameter parameterId, ref ElementId value)
        {
            Parameter parm = elem.get_Parameter(parameterId);
            if (parm == null)
                return false;

            value = parm.AsElementId();

            return true;
        }
        /// <summary>
        /// All the BuiltInParameter setters follow one pattern: a null or read-only parameter gives
        /// false; otherwise Set is called and true is returned.
        /// </summary>
        public static bool SetPara(Element elem, Autodesk.Revit.DB.BuiltInParameter parameterId, double value)
        {
            Parameter parm = elem.get_Parameter(parameterId);
            if (parm == null)
                return false;
            if (parm.IsReadOnly == false)
            {
                parm.Set(value);
                return true;
            }

            return false;
        }
        public static bool SetPara(Element elem, Autodesk.Revit.DB.BuiltInParameter parameterId, int value)
        {
            Parameter parm = elem.get_Parameter(parameterId);
            if (parm == null)
                return false;
            if (parm.IsReadOnly == false)
            {
                parm.Set(value);
                return true;
            }

            return false;
        }
        public static bool SetPara(Element elem, Autodesk.Revit.DB.BuiltInParameter parameterId, string value)
        {
            Parameter parm = elem.get_Parameter(parameterId);
            if (parm == null)
                return false;

            if (parm.IsReadOnly == false)
            {
                parm.Set(value);
                return true;
            }
            return false;
        }
        public static bool SetPara(Element elem, Autodesk.Revit.DB.BuiltInParameter parameterId, ElementId value)
        {
            Parameter parm = elem.get_Parameter(parameterId);
            if (parm == null)
                return false;

            if (parm.IsReadOnly == false)
            {
                parm.Set(value);
                return true;
            }

            return false;
        }

        // 获得 Parameter的 ElementId  ==null   fail
        public static ElementId GetParaElementId(Element elem, string sParName)
        {

            // A null return, rather than an exception, signals that no parameter has the name; the
            // first match is used.
            ParameterSet parms = elem.Parameters;
            Parameter parm = null;

            foreach (Parameter para in parms)
            {
                if (para.Definition.Name == sParName)
                {
                    parm = para;
                    break;
                }
            }
            if (parm == null)
                return null;


            return parm.AsElementId();
        }

        // 获得 Parameter的 ElementId  ==null   fail
        public static ElementId GetParaElementId(Element elem, Autodesk.Revit.DB.BuiltInParameter parameterId)
        {
            Parameter parm = elem.get_Parameter(parameterId);
            if (parm == null)
                return null;


            return parm.AsElementId();
        }
        public static List<Level> GetSortedLevel(Document doc)
        {
            // Collects every Level element in the document, then passes the list to the sorting
            // overload.
            FilteredElementCollector floorCollect = new FilteredElementCollector(doc);
            floorCollect.OfClass(typeof(Level));
            List<Level> levels = new List<Level>();
            foreach (Element elem in floorCollect)
            {
                Level level = elem as Level;
                if (level != null)
                {
                    levels.Add(level);
                }
            }
            GetSortedLevel(ref levels);
            return levels;
        }
        public static void GetSortedLevel(ref List<Level> lstLevels)
        {
            // Elevations are copied into a parallel list so that listLevel[i] always describes
            // lstLevels[i]; both lists are shrunk together below to keep that pairing.
            List<double> listLevel = new List<double>();
            foreach (Level lvl in lstLevels)
            {
                listLevel.Add(lvl.Elevation);
            }


            List<Level> lstResult = new List<Level>();
            //根据lstLevel 、listLevel 从小到大排序 保存到 lstResult
            int count = listLevel.Count;
            // Selection sort: each pass finds the lowest remaining elevation and moves that level
            // to lstResult. The strict > keeps the first of equal elevations, so ties stay in
            // input order. Example: elevations 3, 0, 3, -1 come out as -1, then 0, then the first
            // 3, then the second 3.
            while (count > 0)
            {
                int iIndexSmallest = 0;
                double dElevation = listLevel[iIndexSmallest];
                for (int i = 1; i < count; i++)
                {
                    if (dElevation > listLevel[i])
                    {
                        iIndexSmallest = i;
                        dElevation = listLevel[i];
                    }

                }
                lstResult.Add(lstLevels[iIndexSmallest]);
                lstLevels.RemoveAt(iIndexSmallest);
                listLevel.RemoveAt(iIndexSmallest);
                count = listLevel.Count;
            }
            // RemoveAt has emptied the caller's list object, and the ref parameter now points at
            // the new sorted list.
            lstLevels = lstResult;

        }
        public static XYZ TransformPoint(XYZ point, Transform transform)
        {
            double x = point.X;
            double y = point.Y;
            double z = point.Z;

            XYZ xUnit = transform.get_Basis(0);
            XYZ yUnit = transform.get_Basis(1);
            XYZ zUnit = transform.get_Basis(2);
            XYZ origin = transform.Origin;

            // Computes origin + x·BasisX + y·BasisY + z·BasisZ. Example: BasisX (0,1,0), BasisY
            // (-1,0,0), BasisZ (0,0,1) and origin (10,0,0) map point (1,2,0) to (8,1,0).
            double x1 = (x) * xUnit.X + (y) * yUnit.X + (z) * zUnit.X + origin.X;
            double y1 = (x) * xUnit.Y + (y) * yUnit.Y + (z) * zUnit.Y + origin.Y;
            double z1 = (x) * xUnit.Z + (y) * yUnit.Z + (z) * zUnit.Z + origin.Z;

            return new XYZ(x1, y1, z1);

        }

        //获取Dll存储路径
        public static string GetDLLPath()
        {
            // Keeps everything up to and including the last directory separator, so the result
            // ends with a separator and a file name can be appended directly. If Location has no
            // separator, LastIndexOf gives -1 and the result is empty.
            string sdllName = System.Reflection.Assembly.GetExecutingAssembly().Location;
            int isubStr = sdllName.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            string sDllPath = sdllName.Substring(0, isubStr + 1);
            return sDllPath;

        }

    }
}
