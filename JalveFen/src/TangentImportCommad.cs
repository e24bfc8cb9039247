using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalveFen
{
    // 导入
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class TangentImportCommad : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ImportXml.OpenXml(commandData);
            return Result.Succeeded;
        }
    }
}
