/*
 * Finds or creates a Revit stairs type keyed by step height, step depth and stair width. It builds
 * a name from the three values and returns an existing type with that exact name; otherwise it
 * duplicates an existing type inside a transaction and sets three parameters on the copy.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using TgGenericCs;
using Autodesk.Revit.DB.Architecture;

namespace BelriZo {
    public enum ClickButton {
        enumWidthButton,
        enumLength,
        enumOK,
        BtnCalWell
    }

    public class StairsTool {

        public static StairsType FindStairsType(string sName) {

            return null;
        }

        public static StairsType FindStairsType(Document doc,
                                                double dStepHeight, 
                                                double dStepDepth,
                                                double dStairWidth) {

            // Each value is formatted to one decimal place, so inputs 17, 28 and 120 give the
            // suffix -17.0-28.0-120.0, and inputs that round alike map to the same type.
            string sName = "Evdefen" + String.Format("-{0:F1}", dStepHeight)
                               + String.Format("-{0:F1}", dStepDepth)
                               + String.Format("-{0:F1}", dStairWidth);

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(StairsType));

            foreach(StairsType type in collector) {
                if(type.Name == sName)
                    return type;
            }
            // Only the parameter values are converted through CommonTool.CovertToAPI; the type
            // name uses the inputs as given.
            double stepHeight = CommonTool.CovertToAPI(dStepHeight, doc);
            double stepDepth = CommonTool.CovertToAPI(dStepDepth, doc);
            double stairWidth = CommonTool.CovertToAPI(dStairWidth, doc);

            StairsType stairType = null;
            // The first collected type serves as the template; if the document has none, nothing
            // is created and null is returned.
            foreach (StairsType type in collector) {
                stairType = type;
                break;
            }

            if(stairType != null) {
                Transaction tx=new Transaction(doc, "Create StairsType");
                try {
                    tx.Start();

                    StairsType ST = stairType.Duplicate(sName) as StairsType;

                    CommonTool.SetPara(ST, (BuiltInParameter)(-1007202),stepHeight);

                    CommonTool.SetPara(ST, (BuiltInParameter)(-1007203),stepDepth);

                    CommonTool.SetPara(ST, (BuiltInParameter)(-1151216),stairWidth);

                    tx.Commit();

                    return ST;
                }
                catch(Exception) {
                    // On any exception the duplicate is rolled back and the method returns null.
                    tx.RollBack();
                }
            }
            return null;
        }
    }

    
}
