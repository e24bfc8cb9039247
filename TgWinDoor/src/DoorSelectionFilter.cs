/*
 * Limits Revit element picking to doors. AllowElement compares each element's built-in category
 * with the door category, and AllowReference always returns false, so sub-element references such
 * as faces or edges can't be picked.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

namespace TgWinDoor
{
    public class DoorSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Autodesk.Revit.DB.Element element)
        {
            // An element with no category is rejected here, because reading Category.Id from a
            // null category would throw.
            if (element.Category == null) return false;
            int nCategory = element.Category.Id.IntegerValue;
            if (nCategory == (int)BuiltInCategory.OST_Doors)
            {
                return true;
            }
            return false;
        }
        public bool AllowReference(Autodesk.Revit.DB.Reference refer, Autodesk.Revit.DB.XYZ point) { return false; }
    }


}
