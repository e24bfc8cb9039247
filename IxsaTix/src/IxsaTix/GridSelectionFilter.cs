using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

namespace IxsaTix
{
    /// <summary>
    /// Restricts interactive picking to grid elements.
    /// </summary>
    public class GridSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// allow grids to be preselected
        /// </summary>
        public bool AllowElement(Element element)
        {
            // An element without a category is refused.
            if (element.Category == null) return false;
            if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Grids
                )
            {
                return true;
            }
            return false;

        }
        /// <summary>
        /// disallow faces and edges selection
        /// </summary>
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;

        }
    }
}
