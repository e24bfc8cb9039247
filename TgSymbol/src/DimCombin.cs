/*
 * Merges two picked linear Revit dimensions into one. The user picks two elements; the code checks
 * that both have the same shape, that the shape is linear, and that their lines are parallel. It
 * then adds the second dimension's references to the first one's list, skipping any that repeat an
 * existing reference. Grid references are rebuilt from the grid element. In one transaction it
 * creates a new dimension on the first dimension's line, using its dimension type in the active
 * view, and deletes both originals.
 */
#region Namespaces
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
#endregion

namespace TgSymbol
{
    ///<summary>
    ///双击批注标注合并
    ///</summary>

    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual), Journaling(JournalingMode.NoCommandData)]
    public class DimCombin : IExternalCommand
    {
        /// <summary>
        /// Set at the start of each Execute call and used only inside it.
        /// </summary>
        private ExternalCommandData m_commandData;

        private Document m_document;

        public Result Execute(

            ExternalCommandData commandData,

            ref string message,

            ElementSet elements)
        {
            try
            {
                m_commandData = commandData;

                m_document = m_commandData.Application.ActiveUIDocument.Document;

                Selection selection = m_commandData.Application.ActiveUIDocument.Selection;

                ObjectType type = ObjectType.Nothing;

                // Any element can be picked here; whether it is a dimension is only checked after
                // both picks.
                type = ObjectType.Element;

                Reference referenceDim1 = selection.PickObject(type, "选择一个实体");
                if (referenceDim1 == null)
                {
                    TaskDialog.Show("Revit", "选择实体失败！");
                    return Result.Failed;
                }

                Reference referenceDim2 = selection.PickObject(type, "选择一个实体");
                if (referenceDim2 == null)
                {
                    TaskDialog.Show("Revit", "选择实体失败！");
                    return Result.Failed;
                }

                XYZ pickPos = referenceDim1.GlobalPoint;
                ElementId dimid1 = referenceDim1.ElementId;
                ElementId dimid2 = referenceDim2.ElementId;

                // Picking the same dimension twice leaves nothing to merge, so the command ends
                // with success and changes nothing.
                if (dimid1 == dimid2)
                {
                    return Result.Succeeded;
                }

                Element elm1 = m_document.GetElement(dimid1);
                Element elm2 = m_document.GetElement(dimid2);

                Dimension dim1 = elm1 as Dimension;
                Dimension dim2 = elm2 as Dimension;

                // The shapes must match before the linear check, so a mismatch gets its own
                // message.
                if (dim1.DimensionShape != dim2.DimensionShape)
                {
                    TaskDialog.Show("Revit", "所选的两个注释标注不是同一类型,不能进行合并！");
                    return Result.Failed;
                }

                if (dim1.DimensionShape != DimensionShape.Linear)
                {
                    TaskDialog.Show("Revit", "所选的两个注释标注类型不是直线,不能进行合并！");
                    return Result.Failed;
                }

                Curve c1 = dim1.Curve;
                Curve c2 = dim2.Curve;
                Line l1 = c1 as Line;
                Line l2 = c2 as Line;
                Arc a1 = c1 as Arc;
                Arc a2 = c1 as Arc; 
                if (l1 != null)
                {
                    // Directions are unit vectors, so a distance within 0.0001 to the other
                    // direction or to its negation means the lines are parallel. For example,
                    // (1,0,0) and (-1,0,0) are 2 apart, but the negated first direction is 0 away,
                    // so the pair passes.
                    if (l1.Direction.DistanceTo(l2.Direction) > 0.0001 && (- l1.Direction).DistanceTo(l2.Direction) > 0.0001)
                    {
                        TaskDialog.Show("Revit", "所选的两个注释标注是不平行的,不能进行合并！");
                        return Result.Failed;
                    }
                }
                else
                {
                    if (a1.Center.DistanceTo(a2.Center) > 0.0001)
                    {
                        TaskDialog.Show("Revit", "所选的两个注释标注不是同圆心,不能进行合并！");
                        return Result.Failed;
                    }
                }

                ReferenceArray arr1 = dim1.References;
                ReferenceArray arr2 = dim2.References;
                ReferenceArray arr = new ReferenceArray();

                // Only linear dimensions are merged; arc dimensions keep just the first
                // dimension's references.
                if(l1!=null)
                {
                    foreach (Reference r1 in arr2)
                    {
                        bool isContain = false;
                        foreach (Reference r in arr1)
                        {
                            // A repeat needs the same element id and the same geometry object from
                            // that element, compared with ==. Two different faces of one wall are
                            // therefore both kept.
                            if (r.ElementId == r1.ElementId)
                            {
                            
                                Element rEle = m_document.GetElement(r.ElementId);
                                Element rEle1 = m_document.GetElement(r1.ElementId);
                                GeometryObject Geo = rEle.GetGeometryObjectFromReference(r);
                                GeometryObject Geo1 = rEle1.GetGeometryObjectFromReference(r1);
                                if (Geo == Geo1)
                                {
                                    isContain = true;
                                    break;
                                }
                            }
                        }
                        if (isContain == false)
                        {
                            // New references are appended after the first dimension's own, so the
                            // first dimension's order comes first.
                            arr1.Append(r1);
                        }
                    }
                }

                  ReferenceArray Refs = new ReferenceArray();
                foreach(Reference r in arr1)
                {
                    Reference newr = r;
                    // A reference to a grid is replaced by a reference built from the whole grid
                    // element. All other references are passed through unchanged.
                    if (m_document.GetElement(r.ElementId) is Grid)
                    {
                        newr = new Reference(m_document.GetElement(r.ElementId));
                    }
                    
                    Refs.Append(newr);
                }
                Transaction t = new Transaction(m_document, "合并标注");
                t.Start();

                if (l1 != null)
                {
                     // The new dimension lies on the first dimension's line, and the combined
                     // references are measured along it.
                     m_document.Create.NewDimension(m_document.ActiveView, l1, Refs, dim1.DimensionType);
                }

                // Both originals are deleted in the same transaction as the creation, so the merge
                // commits or fails as one step.
                ICollection<ElementId> s1 = m_document.Delete(dimid1);

                ICollection<ElementId> s2 = m_document.Delete(dimid2);
                t.Commit();
                // An empty collection of deleted ids shows a message, but the command still
                // returns success.
                if (s1.Count == 0)
                {
                    TaskDialog.Show("Revit", "删除实例失败！");
                }
                if (s2.Count == 0)
                {
                    TaskDialog.Show("Revit", "删除实例失败！");
                }
                return Result.Succeeded;
            }


            catch (Exception)
            {
                // Any exception, including the one PickObject throws when the user cancels, ends
                // the command as failed without a message.
                return Result.Failed;
            }
        }
    }
}
