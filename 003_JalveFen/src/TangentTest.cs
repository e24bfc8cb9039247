using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalveFen
{
    // 测试
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class TangentTest : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Utility.Test(commandData.Application);
            return Result.Succeeded;
        }
    }
}
