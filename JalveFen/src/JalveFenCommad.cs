using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalveFen
{
    // 导出
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class JalveFenCommad : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ExportXml.SaveXml(commandData);
            return Result.Succeeded;
        }
    }
}
