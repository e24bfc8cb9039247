/*
 * Acts as an IFailuresPreprocessor during a transaction commit: it walks the failure messages,
 * deletes two kinds of warning and resolves a third kind.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalveFen
{
    public class WallWarningSwallower : IFailuresPreprocessor
    {
       
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            IList<FailureMessageAccessor> failureMessages = new List<FailureMessageAccessor>();
            failureMessages = failuresAccessor.GetFailureMessages();

            foreach (FailureMessageAccessor f in failureMessages)
            {
                // Inaccurate-wall warnings are deleted so they never reach the user; continue
                // moves on to the next message.
                if (f.GetFailureDefinitionId() == BuiltInFailures.InaccurateFailures.InaccurateWall)
                {
                    failuresAccessor.DeleteWarning(f);
                    continue;
                }

                Guid guid = f.GetFailureDefinitionId().Guid;
                // On a match the failure is resolved and the method returns at once, so later
                // messages in the list are not checked.
                if (guid.ToString() == "6650b20b-592d-41a0-9f52-51f5f26e3fc3")
                {
                    failuresAccessor.ResolveFailure(f);
                    return FailureProcessingResult.ProceedWithCommit;
                }

                if (f.GetFailureDefinitionId().Guid.ToString() == "988a6cb2-7050-4a5c-a946-60d652df66c3")
                {
                    failuresAccessor.DeleteWarning(f);
                    continue;
                }

                string guidstr = f.GetFailureDefinitionId().Guid.ToString();
                string description = f.GetDescriptionText();
            }

            // Continue leaves any remaining failures for Revit to handle.
            return FailureProcessingResult.Continue;
        }
    }
}
