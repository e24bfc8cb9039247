/*
 * Limits picking to windows. AllowElement accepts only the window built-in category, and
 * AllowReference returns false for every reference.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

namespace TgWinDoor
{
    public class WindowSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Autodesk.Revit.DB.Element element)
        {
            // Uncategorized elements are turned away here, before their category Id is read.
            if (element.Category == null) return false;
            int nCategory = element.Category.Id.IntegerValue;
            if (nCategory == (int)BuiltInCategory.OST_Windows)
            {
                return true;
            }
            return false;
        }
        public bool AllowReference(Autodesk.Revit.DB.Reference refer, Autodesk.Revit.DB.XYZ point) { return false; }
    }
}
