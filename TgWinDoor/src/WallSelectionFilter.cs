/*
 * Limits interactive picking to walls. AllowElement accepts only elements whose category Id equals
 * the wall built-in category, and AllowReference always returns false, so sub-element references
 * are rejected.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

namespace TgWinDoor
{
    public class WallSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Autodesk.Revit.DB.Element element)
        {
            // A null category is checked first, so uncategorized elements are rejected before
            // Category.Id would throw.
            if (element.Category == null) return false;
            int nCategory = element.Category.Id.IntegerValue;
            if (nCategory == (int)BuiltInCategory.OST_Walls)
            {
                return true;
            }
            return false;
        }
        public bool AllowReference(Autodesk.Revit.DB.Reference refer, Autodesk.Revit.DB.XYZ point) { return false; }
    }

}
