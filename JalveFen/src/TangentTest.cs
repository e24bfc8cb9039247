using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalveFen
{
    // 测试: Utility.Test 自己不开事务, 由 Revit 在命令外开 (Automatic)
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Automatic)]
    public class TangentTest : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Utility.Test(commandData.Application);
            return Result.Succeeded;
        }
    }
}
