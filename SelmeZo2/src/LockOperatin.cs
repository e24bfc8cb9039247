/*
 * Five Revit commands set or clear the built-in INSTANCE_ATTACH_ELEM_LOCKED_PARAM. Four set it to
 * 1 on a rectangle-picked set, on everything in the active view except that set, on every view
 * element in a picked element's category, or on every view element outside it. The fifth sets it
 * back to 0 on every element in the whole document that currently holds 1. Elements are filtered
 * with CanBeLocked before writing, and all writes of one command share a single transaction. A
 * cancelled pick throws and yields Result.Failed, while an error during the writes rolls the
 * transaction back yet the command returns Result.Succeeded.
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
		/// 锁定对象命令
		/// </summary>
		[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
		[Autodesk.Revit.Attributes.RegenerationAttribute(RegenerationOption.Manual)]
		public class LockObjectCommand:IExternalCommand
		{
			/// <summary>
			/// 执行
			/// </summary>
			public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
			{
				Document doc = cmdData.Application.ActiveUIDocument.Document;
				Selection sel = cmdData.Application.ActiveUIDocument.Selection;
				IList<Element> addElems;
				try
				{
					// Repeats the rectangle pick until TgUtility.SelectCurLevelElement leaves at
					// least one element. Cancelling the pick throws and ends the loop through the
					// catch below.
					while (true)
					{
						addElems = sel.PickElementsByRectangle("请框选要选择锁定的对象：");
						addElems = TgUtility.SelectCurLevelElement(addElems, doc);
						if (addElems.Count != 0)
						{
							break;
						}
					}
				}
				catch (Exception)
				{
					// Cancelling the rectangle pick throws and is reported as Failed before any
					// transaction starts.
					return Result.Failed;
				}

				Transaction trans = new Transaction(doc, "CreatColumn");
				try
				{
					trans.Start();

					foreach (Element addElem in addElems)
					{
						if (addElem.CanBeLocked())
						{
							// Sets the locked parameter to 1. CanBeLocked is checked first, so
							// elements that cannot be locked are left untouched.
							addElem.get_Parameter(BuiltInParameter.INSTANCE_ATTACH_ELEM_LOCKED_PARAM).Set(1);
						}
					}

					trans.Commit();
				}
				catch
				{
					// A failed write, for example when an element lacks the parameter, undoes all
					// writes made so far in this command.
					trans.RollBack();
				}

				return Result.Succeeded;
			}
		}

		/// <summary>
		/// 锁定其它对象
		/// </summary>
		[Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
		[Regeneration(RegenerationOption.Manual)]
		public class LockOtherObjectCommand:IExternalCommand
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
					return Result.Failed;
				}

				// Whole elements are kept rather than ids because the parameter is written on each
				// one later.
				List<Element> elems1 = new List<Element>();
				try
				{
					FilteredElementCollector allElemCol = new FilteredElementCollector(doc, curView.Id);
					allElemCol.WherePasses(new LogicalOrFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true)));
					bool isAdd = false;
					foreach (Element allElem in allElemCol)
					{
						isAdd = false;
						foreach (Element addElem in addElems)
						{
							// UniqueId equality marks a view element as picked, and the inner loop
							// stops at the first match.
							if (allElem.UniqueId == addElem.UniqueId)
							{
								isAdd = true;
								break;
							}

						}
						if (false == isAdd && allElem.CanBeLocked())
						{
							elems1.Add(allElem);
						}
					}
				}
				catch
				{

				}

				// An empty result, including one left by a swallowed collection error, ends the
				// command as Cancelled without a transaction.
				if (elems1.Count == 0)
				{
					return Result.Cancelled;
				}

				Transaction trans = new Transaction(doc, "CreatColumn");
				try
				{
					trans.Start();

					foreach (Element elem1 in elems1)
					{
						if (elem1.CanBeLocked())
						{
							elem1.get_Parameter(BuiltInParameter.INSTANCE_ATTACH_ELEM_LOCKED_PARAM).Set(1);
						}
					}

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
		/// 锁定相同类型对象
		/// </summary>
		[Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
		[Regeneration(RegenerationOption.Manual)]
		public class LockCategoryCommand:IExternalCommand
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

					// The picked element supplies the category. Because the collector is limited
					// to the active view, elements it does not return for that view are left
					// unchanged.
					selRef = sel.PickObject(ObjectType.Element, "请选择要锁定的类型:");

					selElem = doc.GetElement(selRef);
					FilteredElementCollector allElemCol = new FilteredElementCollector(doc, curView.Id);
					allElemCol.WherePasses(new LogicalOrFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true)));
					Transaction trans = new Transaction(doc, "CreatColumn");
					try
					{
						trans.Start();


						foreach (Element allElem in allElemCol)
						{
							// Uncategorized elements are skipped, since they cannot match the
							// picked category.
							if (null != allElem.Category)
							{
								if (allElem.Category.Id == selElem.Category.Id && allElem.CanBeLocked())
								{
									allElem.get_Parameter(BuiltInParameter.INSTANCE_ATTACH_ELEM_LOCKED_PARAM).Set(1);
								}
							}
						}
						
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
		/// 锁定其它类别对象
		/// </summary>
		[Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
		[Regeneration(RegenerationOption.Manual)]
		public class LockOtherCategoryCommand:IExternalCommand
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

					

						foreach (Element allElem in allElemCol)
						{
							// An element without a category is treated as belonging to another
							// category and is locked when it can be.
							if (null == allElem.Category)
							{
								if (allElem.CanBeLocked())
								{
									allElem.get_Parameter(BuiltInParameter.INSTANCE_ATTACH_ELEM_LOCKED_PARAM).Set(1);
								}
								continue;
							}
							// Picking a door locks every other lockable element the active view
							// returns, whatever its category.
							if (allElem.Category.Id != selElem.Category.Id && allElem.CanBeLocked())
							{
								allElem.get_Parameter(BuiltInParameter.INSTANCE_ATTACH_ELEM_LOCKED_PARAM).Set(1);
							}
						}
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
		/// 全部解锁
		/// </summary>
		[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
		[Autodesk.Revit.Attributes.RegenerationAttribute(RegenerationOption.Manual)]
		public class UnLockAllObjectCommand:IExternalCommand
		{
			/// <summary>
			/// 执行
			/// </summary>
			public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
			{
				Document doc = cmdData.Application.ActiveUIDocument.Document;
				View curView = cmdData.Application.ActiveUIDocument.Document.ActiveView;
				List<Element> addElems = new List<Element>();
				try
				{
					// Unlike the other commands, this collector has no view, so it scans the whole
					// document, types included.
					FilteredElementCollector allElemCol = new FilteredElementCollector(doc);
					allElemCol.WherePasses(new LogicalOrFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true)));

					foreach (Element elem in allElemCol)
					{
						if (null != elem)
						{
							Parameter locParamter = elem.get_Parameter(BuiltInParameter.INSTANCE_ATTACH_ELEM_LOCKED_PARAM);
							// Elements without the locked parameter give null here and are
							// skipped.
							if (null != locParamter)
							{
								// Only elements whose parameter currently reads 1 are gathered,
								// since those at 0 need no change.
								if (1 == locParamter.AsInteger())
								{
									addElems.Add(elem);
								}
							}
						}
					}
				}
				catch
				{

				}

				// When nothing in the document is locked, no transaction is opened and the result
				// is Cancelled.
				if (addElems.Count == 0)
				{
					return Result.Cancelled;
				}

				Transaction trans = new Transaction(doc, "CreatColumn");
				try
				{
					trans.Start();



					foreach (Element elem in addElems)
					{
						// Only elements that can still be locked are cleared; writing 0 turns the
						// parameter back off.
						if (elem.CanBeLocked())
						{
							elem.get_Parameter(BuiltInParameter.INSTANCE_ATTACH_ELEM_LOCKED_PARAM).Set(0);
						}
					}

					trans.Commit();
				}
				catch
				{
					trans.RollBack();
				}
				return Result.Succeeded;
			}
		}
	
}
