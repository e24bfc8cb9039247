/*
 * Accepts either windows or doors during picking. AllowElement takes the category Id as an integer
 * and tests it against both built-in categories, and AllowReference always returns false.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

using ValdeFen;

namespace TgWinDoor
{
    public class WinDoorSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Autodesk.Revit.DB.Element element)
        {
            if (element.Category == null) return false;
            int nCategory = element.Category.Id.IntegerValue;
            // Either category match passes. For example, a door-category element passes the second
            // comparison, while a wall fails both.
            if (nCategory == (int)BuiltInCategory.OST_Windows || nCategory == (int)BuiltInCategory.OST_Doors)
            {
                return true;
            }
            return false;
        }
        public bool AllowReference(Autodesk.Revit.DB.Reference refer, Autodesk.Revit.DB.XYZ point) { return false; }
    }
}
