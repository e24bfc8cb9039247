/*
 * Four Revit commands hide elements in the active view: a rectangle-picked set, everything in the
 * view except that set, every element of a picked element's category, or everything outside that
 * category. Each command gathers element ids first, keeping only those for which CanBeHidden is
 * true, then hides them in one transaction with HideElements. A cancelled pick throws, and the
 * command turns it into Result.Failed. An error inside the transaction rolls it back, but the
 * command still returns Result.Succeeded.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using ValdeFen;
using Autodesk.Revit.UI.Selection;
namespace SelmeZo
{
	/// <summary>
	/// 隐藏对象
	/// </summary>
	[Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class HideObjectCommand:IExternalCommand
	{
		/// <summary>
		/// 执行
		/// </summary>
		public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
		{
			Document doc = cmdData.Application.ActiveUIDocument.Document;
			Selection sel = cmdData.Application.ActiveUIDocument.Selection;
			IList<Element> addElems;
			View curView = cmdData.Application.ActiveUIDocument.Document.ActiveView;
			try
			{
				// Prompts again until the picked set, after TgUtility.SelectCurLevelElement
				// filters it, is non-empty. The only other way out is the exception raised when
				// the user cancels the pick.
				while (true)
				{
					addElems = sel.PickElementsByRectangle("请框选要选择隐藏的对象：");
					addElems = TgUtility.SelectCurLevelElement(addElems, doc);

					if (addElems.Count != 0)
					{
						break;
					}
				}

				Transaction trans = new Transaction(doc, "CreatColumn");
				try
				{
					trans.Start();

					List<ElementId> elemId = new List<ElementId>();
					foreach (Element addElem in addElems)
					{

						// Elements the view cannot hide are dropped, since passing them to
						// HideElements would make it throw and roll back the whole hide.
						if (!addElem.CanBeHidden(curView))
						{
							continue;
						}
						else
						{
							elemId.Add(addElem.Id);
						}
					}
					curView.HideElements(elemId);

					trans.Commit();
				}
				catch
				{
					// Any failure undoes the partial change, while the command's result stays
					// Succeeded.
					trans.RollBack();
				}
			}
			catch (Exception)
			{
				return Result.Failed;
			}
			return Result.Succeeded;
		}

	}


	/// <summary>
	/// 隐藏其它对象
	/// </summary>
	[Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class HideOtherObjectCommand:IExternalCommand
	{
		/// <summary>
		/// 执行
		/// </summary>
		public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
		{
			Document doc = cmdData.Application.ActiveUIDocument.Document;
			Selection sel = cmdData.Application.ActiveUIDocument.Selection;
			IList<Element> addElems;
			View curView = cmdData.Application.ActiveUIDocument.Document.ActiveView;

			try
			{
				while (true)
				{
					addElems = sel.PickElementsByRectangle("请框选要反选的对象：");
					addElems = TgUtility.SelectCurLevelElement(addElems, doc);
					if (addElems.Count != 0)
					{
						break;
					}
				}
			}
			catch (Exception)
			{
				// Cancelling the pick lands here before any element has been read.
				return Result.Failed;
			}
			List<ElementId> elemsId = new List<ElementId>();
			try
			{
				FilteredElementCollector allElemCol = new FilteredElementCollector(doc, curView.Id);
				// OR-ing the type and non-type filters admits every element the view collector
				// returns, both instances and types.
				allElemCol.WherePasses(new LogicalOrFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true)));
				bool isAdd = false;
				foreach (Element allElem in allElemCol)
				{
					isAdd = false;
					foreach (Element addElem in addElems)
					{
						// Picked elements are matched by UniqueId against every view element, so
						// the cost is view count times picked count: 500 view elements and 10
						// picked take up to 5000 comparisons.
						if (allElem.UniqueId == addElem.UniqueId)
						{
							isAdd = true;
							break;
						}

					}
					if (false == isAdd && allElem.CanBeHidden(curView))
					{
						elemsId.Add(allElem.Id);
					}
				}
			}
			catch
			{

			}

			// If collection found nothing, or failed before adding anything, the command reports
			// Cancelled and opens no transaction.
			if (elemsId.Count == 0)
			{
				return Result.Cancelled;
			}

			Transaction trans = new Transaction(doc, "CreatColumn");
			try
			{
				trans.Start();

				curView.HideElements(elemsId);

				trans.Commit();
			}
			catch
			{
				trans.RollBack();
			}

			return Result.Succeeded;
		}


	}



	/// <summary>
	/// 按图元类别隐藏
	/// </summary>
	[Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class HideCategoryCommand:IExternalCommand
	{
		/// <summary>
		/// 执行
		/// </summary>
		public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
		{
			Document doc = cmdData.Application.ActiveUIDocument.Document;
			Selection sel = cmdData.Application.ActiveUIDocument.Selection;

			View curView = cmdData.Application.ActiveUIDocument.Document.ActiveView;
			
			Reference selRef;
			Element selElem;
			try
			{

				// A single element is picked, and only its category is used below.
				selRef = sel.PickObject(ObjectType.Element, "请选择要隐藏的类型:");

				selElem = doc.GetElement(selRef);
				FilteredElementCollector allElemCol = new FilteredElementCollector(doc, curView.Id);
				allElemCol.WherePasses(new LogicalOrFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true)));
				Transaction trans = new Transaction(doc, "CreatColumn");
				try
				{
					trans.Start();

					List<ElementId> elemId = new List<ElementId>();
					foreach (Element allElem in allElemCol)
					{
						// Elements without a category cannot match and are skipped.
						if (null != allElem.Category)
						{
							if (allElem.Category.Id == selElem.Category.Id && allElem.CanBeHidden(curView))
							{
								elemId.Add(allElem.Id);
							}
						}
					}
					curView.HideElements(elemId);
					trans.Commit();
				}
				catch
				{
					trans.RollBack();
				}
			}
			catch (Exception)
			{
				return Result.Failed;
			}
			return Result.Succeeded;
		}
	}



	/// <summary>
	/// 隐藏其它类别对象
	/// </summary>
	[Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class HideOtherCategoryCommand:IExternalCommand
	{
		/// <summary>
		/// 执行
		/// </summary>
		public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
		{
			Document doc = cmdData.Application.ActiveUIDocument.Document;
			Selection sel = cmdData.Application.ActiveUIDocument.Selection;

			View curView = cmdData.Application.ActiveUIDocument.Document.ActiveView;

			Reference selRef;
			Element selElem;
			try
			{

				selRef = sel.PickObject(ObjectType.Element, "请选择要隐藏的类型:");

				selElem = doc.GetElement(selRef);
				FilteredElementCollector allElemCol = new FilteredElementCollector(doc, curView.Id);
				allElemCol.WherePasses(new LogicalOrFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true)));
				Transaction trans = new Transaction(doc, "CreatColumn");
				try
				{
					trans.Start();

					List<ElementId> elemId = new List<ElementId>();
					foreach (Element allElem in allElemCol)
					{
						// Uncategorized elements count as outside the picked category, so they are
						// hidden too when the view allows it.
						if (null == allElem.Category)
						{
							if (allElem.CanBeHidden(curView))
							{
								elemId.Add(allElem.Id);
							}
							continue;
						}
						// Categories are compared by Id: picking a wall hides every non-wall
						// element in the view that can be hidden.
						if (allElem.Category.Id != selElem.Category.Id && allElem.CanBeHidden(curView))
						{
							elemId.Add(allElem.Id);
						}
					}
					curView.HideElements(elemId);
					trans.Commit();
				}
				catch
				{
					trans.RollBack();
				}
			}
			catch (Exception)
			{
				return Result.Failed;
			}
			return Result.Succeeded;
		}
	}



}
