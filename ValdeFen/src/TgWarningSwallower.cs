using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace ValdeFen
{
	/// <summary>
	/// Failure preprocessor that removes only the inaccurate sketch-line warnings and leaves all
	/// other failures to Revit's normal handling.
	/// </summary>
	public class TgWarningSwallower : IFailuresPreprocessor
	{
		public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
		{
			IList<FailureMessageAccessor> fail = new List<FailureMessageAccessor>();// failure messages
			// Inside event handler, get all warnings
			fail = failuresAccessor.GetFailureMessages();   // 获取返回的所有的event信息,并不一定所有的是Warning
			foreach (FailureMessageAccessor f in fail)
			{
				FailureDefinitionId id = f.GetFailureDefinitionId();
				// check FailureDefinitionId against ones that you want to dismiss,
				if (id == BuiltInFailures.InaccurateFailures.InaccurateSketchLine)
				{
					failuresAccessor.DeleteWarning(f);

				}
			}
			// Continue lets the transaction go on with the remaining failures.
			return FailureProcessingResult.Continue;    // 将这段代码段运行完
		}
	}
}
