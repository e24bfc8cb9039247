/*
 * Unhides, in one transaction, every element of the document that the active view reports as
 * hidden.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using ValdeFen;
using Autodesk.Revit.UI.Selection;
namespace SelmeZo
{
	/// <summary>
	/// 显示所有图元
	/// </summary>
	[Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class ShowAllObjectCommand:IExternalCommand
	{
		/// <summary>
		/// 执行
		/// </summary>
		public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
		{
			Document doc = cmdData.Application.ActiveUIDocument.Document;
			
			View curView = cmdData.Application.ActiveUIDocument.Document.ActiveView;
			List<ElementId> showElems = new List<ElementId>();
			try
			{
				// The collector has no view filter, so it walks all document elements, including
				// types, and asks each whether it is hidden in the active view.
				FilteredElementCollector allElemCol = new FilteredElementCollector(doc);
				allElemCol.WherePasses(new LogicalOrFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true)));

				foreach (Element elem in allElemCol)
				{
					if (true== elem.IsHidden(curView))
					{
						showElems.Add(elem.Id);
					}
				}
			}
			catch
			{

			}

			// When nothing is hidden, or collection failed before finding any element, the command
			// returns Cancelled.
			if (showElems.Count == 0)
			{
				return Result.Cancelled;
			}


			Transaction trans = new Transaction(doc, "CreatColumn");
			try
			{
				trans.Start();

				curView.UnhideElements(showElems);

				trans.Commit();
			}
			catch
			{
				// A failed unhide is rolled back, yet the command still returns Succeeded.
				trans.RollBack();
			}
			return Result.Succeeded;
		}
	}
}
