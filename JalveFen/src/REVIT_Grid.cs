/*
 * Converts Revit grids to and from XML records. Draw reads a record that is either a straight line
 * or an arc, with an optional label. It rebuilds the curve and creates the grid inside a
 * transaction. It then chooses a grid type from whether a label exists and whether IsMainAxis
 * accepts it, and names the grid, rolling back if naming fails. GetXml does the reverse, writing
 * the curve type, label, position, a hide-label code and the element id. Straight grids are
 * lengthened on import by a scale-dependent distance that export removes again, so at the same
 * view scale the stored endpoints survive a round trip.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using ValdeFen;

namespace JalveFen
{
    class REVIT_Grid : REVIT_Entity
    {
        public REVIT_Grid(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {

        }
        public REVIT_Grid()
            : base()
        {
        }
        /// <summary>
        /// Identifies this handler's entities as grids.
        /// </summary>
        public override TgType GetEntityType()
        {
            return TgType.eGrid;
        }

        /// <summary>
        /// Gives eleAxis the name strName; returns false only if the final attempt still throws.
        /// When the first attempt fails, the first other grid that already holds strName is renamed
        /// to free it. The new name replaces the text after the last "_" with iSuffix, or appends
        /// "_iSuffix" when there is no "_". For example, "B" with suffix 1 becomes "B_1", and "A_3"
        /// becomes "A_1". If the rename throws, the method recurses with the new name and
        /// iSuffix+1, pushing that clash further down the chain.
        /// </summary>
        private static bool SetAxisName(Document doc, Grid eleAxis, string strName, int iSuffix)
        {
            bool bNeedRename = false;
            try
            {
                eleAxis.Name = strName;
            }
            catch (System.Exception e)
            {
                bNeedRename = true;
            }
            if (bNeedRename)
            {

                FilteredElementCollector eleCollector = new FilteredElementCollector(doc);
                IList<Element> eleAxisLst = eleCollector.OfClass(typeof(Grid)).ToElements();
                foreach (Element ele in eleAxisLst)
                {
                    Grid eleAxisTmp = ele as Grid;
                    if (eleAxisTmp.Name == strName)
                    {
                        string strNewName = "";
                        int iIndex = strName.LastIndexOf("_");
                        if (iIndex != -1)
                        {
                            strNewName = strName.Substring(0, iIndex) + "_" + Convert.ToString(iSuffix);
                        }
                        else
                        {
                            strNewName = strName + "_" + Convert.ToString(iSuffix);
                        }
                        // Catches names such as "A_1" with suffix 1, where replacing the suffix
                        // gives back the same name. These become "A_1_1" instead.
                        if (strNewName == strName)
                        {
                            strNewName = strName + "_" + Convert.ToString(iSuffix);
                        }
                        try
                        {
                            eleAxisTmp.Name = strNewName;
                            break;
                        }
                        catch (Autodesk.Revit.Exceptions.ArgumentException e)
                        {
                            SetAxisName(doc, eleAxisTmp, strNewName, iSuffix + 1);
                            break;
                        }
                    }

                }

                try
                {

                    // Retried once the clashing grid has been renamed; if it still fails, Draw
                    // rolls back its transaction.
                    eleAxis.Name = strName;
                }
                catch (System.Exception e)
                {
                    return false;
                }
            }
            return true;
        }
        public override void Draw()
        {
            string strType = Utility.GetValueFromXml(m_xml, "Curve_type");
            if (strType.CompareTo("直线") == 0)
            {
                string strStartPt = Utility.GetValueFromXml(m_xml, "Position/Start_Point");
                string strEndPt = Utility.GetValueFromXml(m_xml, "Position/End_Point");
                XYZ pPt = Utility.GetptFormXml(strStartPt, m_doc);
                XYZ qPt = Utility.GetptFormXml(strEndPt, m_doc);

       
               //为了能够显示斜线轴线，这里向轴线两端延伸5米
                double dExpl = m_doc.ActiveView.Scale / 304.8 * 5000 / 38.1;
                XYZ direction = (pPt - qPt).Normalize() * dExpl;
                // pPt moves away from qPt first; qPt then moves away from the moved pPt. Both
                // directions run along the same line, so each end grows by dExpl.
                pPt += direction;
                direction = (qPt - pPt).Normalize() * dExpl;
                qPt += direction;

                Line line = Line.CreateBound(pPt, qPt);
                // The grid, its type and its name are created in one transaction, so a naming
                // failure rolls back the new grid as well.
                Transaction trans = new Transaction(m_doc, "create");
                trans.Start();
                Grid grid = m_doc.Create.NewGrid(line);
                grid.ExtendToAllLevels();

                string strName = Utility.GetValueFromXml(m_xml, "Label");
                // A missing label selects a hidden-label grid type. With a label, IsMainAxis
                // chooses between the two visible types.
                if (strName == null)
                {
                    GridType gridType = null;
                    string strGridType = ValdeFen.Properties.Resources.TG_LINER_LINE_HIDE;
                    if (TgUtility.PrepareTangentGridType(m_doc, strGridType, ref gridType))
                    {
                        grid.GridType = gridType;
                    }
                }
                else
                {
                    GridType gridType = null;
                    String strGridType = ValdeFen.Properties.Resources.TG_LINER_LINE_SHOW_4d5_1d0;
                    if (!ValdeFen.TgUtility.IsMainAxis(strName))
                    {
                        strGridType = ValdeFen.Properties.Resources.TG_LINER_LINE_SHOW_3d0_1d0;
                    }
                    if (ValdeFen.TgUtility.PrepareTangentGridType(m_doc, strGridType, ref gridType))
                    {
                        grid.GridType = gridType;

                    }
                    // The suffix counter starts at 1 for any clashing grid that has to be renamed.
                    if (!SetAxisName(m_doc, grid, strName, 1))
                    {
                        trans.RollBack();
                        return;
                    }
                }
                trans.Commit();
                
            }
            else
            {
                string strCenterPt = Utility.GetValueFromXml(m_xml, "Position/Center");
                XYZ center = Utility.GetptFormXml(strCenterPt, m_doc);
                string strRadius = Utility.GetValueFromXml(m_xml, "Position/Radius");
                string strStartAngle = Utility.GetValueFromXml(m_xml, "Position/Start_Angle");
                string strEndAngle = Utility.GetValueFromXml(m_xml, "Position/End_Angle");

                double dStartAngle = System.Convert.ToDouble(strStartAngle);
                double dEndAngle = System.Convert.ToDouble(strEndAngle);
                double radius = Unit.CovertToAPI(System.Convert.ToDouble(strRadius), m_doc);

                // Rotating +X about Z by the stored angles gives the unit directions to the arc's
                // start and end. This matches how GetXml measured them.
                Transform transform1 = Transform.CreateRotationAtPoint(XYZ.BasisZ, dStartAngle, XYZ.Zero);
                XYZ direction1 = Utility.TransformPoint(XYZ.BasisX, transform1);
                Transform transform2 = Transform.CreateRotationAtPoint(XYZ.BasisZ, dEndAngle, XYZ.Zero);
                XYZ direction2 = Utility.TransformPoint(XYZ.BasisX, transform2);
                XYZ pt1 = center + direction1 * radius;
                XYZ pt2 = center + direction2 * radius;

                // AngleOnPlaneTo gives the counterclockwise sweep from start to end, in the range
                // 0 to 2π. Half of it locates the midpoint, so the arc keeps its direction. For
                // example, start 3π/2 and end π/2 give a sweep of π, and the midpoint lies at 2π,
                // on +X.
                double dMidAngle = direction1.AngleOnPlaneTo(direction2, XYZ.BasisZ);
                Transform transform3 = Transform.CreateRotationAtPoint(XYZ.BasisZ, dStartAngle + dMidAngle * 0.5, XYZ.Zero);
                XYZ direction3 = Utility.TransformPoint(XYZ.BasisX, transform3);
                XYZ pt3 = center + direction3 * radius;


                // Three points fix the arc, so the stored center is used only to place them.
                Arc arc = Arc.Create(pt1, pt2, pt3);
                Transaction trans = new Transaction(m_doc, "create");
                trans.Start();
                Grid grid = m_doc.Create.NewGrid(arc);
                grid.ExtendToAllLevels();

                string strName = Utility.GetValueFromXml(m_xml, "Label");
               if (strName == null)
                {
                    GridType gridType = null;
                    string strGridType = ValdeFen.Properties.Resources.TG_LINER_ARC_HIDE;
                    if (ValdeFen.TgUtility.PrepareTangentGridType(m_doc, strGridType, ref gridType))
                    {
                        grid.GridType = gridType;
                    }
                }
                else
                {
                    GridType gridType = null;
                    String strGridType = ValdeFen.Properties.Resources.TG_LINER_ARC_SHOW_4d5_1d0;
                    if (!ValdeFen.TgUtility.IsMainAxis(strName))
                    {
                        strGridType = ValdeFen.Properties.Resources.TG_LINER_ARC_SHOW_3d0_1d0;

                    }
                    if (ValdeFen.TgUtility.PrepareTangentGridType(m_doc, strGridType, ref gridType))
                    {

                        grid.GridType = gridType;

                    }
                    if (!SetAxisName(m_doc, grid, strName, 1))
                    {
                        trans.RollBack();
                        return;
                    }
                }
                trans.Commit();
            }
        }
        public override void GetXml(Autodesk.Revit.DB.Element ent, ref LevelEnityXmlData xmlData)
        {
            Grid grid = ent as Grid;
            if (grid != null)
            {
                // Segments of a multi-segment grid are skipped when their curve is not cyclic, as
                // with a line. Segments whose curve is cyclic are exported as separate grids.
                if ((MultiSegmentGrid.GetMultiSegementGridId(grid) != ElementId.InvalidElementId) && false == grid.Curve.IsCyclic)
                {
                    return;
                }
                // Every grid is filed under the first level in the list, so that list must not be
                // empty here.
                m_level = xmlData.m_lstLevels[0];
                GetXml(grid, ref xmlData);
            }
        }

        private void GetXml(Grid grid, ref LevelEnityXmlData xmlData)
        {
            XmlNode parentNode = ExportXml.GetEnitySpecialXml(ref xmlData, m_level, grid);
            if (parentNode == null)
            {
                return;
            }
            // Children in order: Curve_type, Label, Position, Hide_ID, Object_ID. Draw reads
            // Curve_type, Label and the Position children back by these names.
            XmlNode entityNode = m_xmlDoc.CreateElement("TCH_AXIS_CURVE");
            Utility.SetAttribute(m_xmlDoc, entityNode, "name", "轴网线");

            //xml中添加轴线线型属性
            XmlNode entityNodeType = m_xmlDoc.CreateElement("Curve_type");
            Utility.SetAttribute(m_xmlDoc, entityNodeType, "name", "线型");

            Curve curve = grid.Curve;
            // Any curve that is not a Line is labeled as an arc and is later read through an Arc
            // cast.
            if (curve is Line)
            {
                entityNodeType.InnerText = "直线";
            }
            else
            {
                entityNodeType.InnerText = "弧线";
            }

            entityNode.AppendChild(entityNodeType);

            //轴号
            XmlNode entityNodeLabel = m_xmlDoc.CreateElement("Label");
            Utility.SetAttribute(m_xmlDoc, entityNodeLabel, "name", "轴号");
            entityNodeLabel.InnerText = grid.Name;
            entityNode.AppendChild(entityNodeLabel);

            XmlNode entityNodePos = m_xmlDoc.CreateElement("Position");
            entityNode.AppendChild(entityNodePos);
            //轴网位置
            int entityIDType = 2;
            int iEndPoint1 = 0;
            int iEndPoint0 = 0;
            Element eleType = m_doc.GetElement(grid.GetTypeId());
            Utility.GetPara(eleType, BuiltInParameter.GRID_END1_IS_SEGMENT_END, ref iEndPoint1);
            Utility.GetPara(eleType, BuiltInParameter.GRID_END0_IS_SEGMENT_END, ref iEndPoint0);
            if (curve is Line)
            {
                XYZ uptPt = curve.GetEndPoint(0);
                XYZ dowPt = curve.GetEndPoint(1);
                // Same distance as in Draw, but each end moves inward toward the other. This
                // removes the lengthening Draw added, provided the active view scale has not
                // changed.
                double dExpl = m_doc.ActiveView.Scale / 304.8 * 5000 / 38.1;
                XYZ direction = (dowPt - uptPt).Normalize() * dExpl;
                uptPt += direction;
                direction = (uptPt - dowPt).Normalize() * dExpl;
                dowPt += direction;

                // Points are converted from API units only after the trim, so the trim works in
                // API units as it does in Draw.
                uptPt = Unit.CovertFromAPI(m_doc, uptPt);

                XmlNode entityNodeStPt = m_xmlDoc.CreateElement("Start_Point");
                Utility.SetAttribute(m_xmlDoc, entityNodeStPt, "name", "起点");
                entityNodeStPt.InnerText = Utility.XYZtoString(uptPt);
                entityNodePos.AppendChild(entityNodeStPt);

                dowPt = Unit.CovertFromAPI(m_doc, dowPt);
                XmlNode entityNodeEdPt = m_xmlDoc.CreateElement("End_Point");
                Utility.SetAttribute(m_xmlDoc, entityNodeEdPt, "name", "终点");
                entityNodeEdPt.InnerText = Utility.XYZtoString(dowPt);
                entityNodePos.AppendChild(entityNodeEdPt);

                if (iEndPoint1 == 1 && iEndPoint0 != 1)
                {
                    entityIDType = 4;
                }
                else if (iEndPoint1 != 1 && iEndPoint0 == 1)
                {
                    entityIDType = 8;
                }
                else if (iEndPoint1 != 1 && iEndPoint0 != 1)
                {
                    entityIDType = 0;
                }
            }
            else
            {
                Arc arc = curve as Arc;

                XmlNode entityNodeCenter = m_xmlDoc.CreateElement("Center");
                Utility.SetAttribute(m_xmlDoc, entityNodeCenter, "name", "圆心点");
                XYZ center = arc.Center;
                center = Unit.CovertFromAPI(m_doc, center);
                entityNodeCenter.InnerText = Utility.XYZtoString(center);
                entityNodePos.AppendChild(entityNodeCenter);

                // Draw converts the radius back with Unit.CovertToAPI.
                double dRadius = arc.Radius;
                dRadius = Unit.CovertFromAPI(m_doc, dRadius);
                XmlNode entityNodeRadius = m_xmlDoc.CreateElement("Radius");
                Utility.SetAttribute(m_xmlDoc, entityNodeRadius, "name", "半径");
                entityNodeRadius.InnerText = dRadius.ToString();
                entityNodePos.AppendChild(entityNodeRadius);


                XYZ ptStart = XYZ.Zero;
                XYZ ptEnd = XYZ.Zero;
                bool bResult = Utility.GetArcPoints(arc, ref ptStart, ref ptEnd);

                XYZ normal = XYZ.BasisZ;
                double StartAngle = 0;

                // Start and end angles are measured counterclockwise from +X about Z, in the range
                // 0 to 2π. This is the form Draw expects when it rebuilds the arc.
                XYZ vec = ptStart - arc.Center;
                StartAngle = XYZ.BasisX.AngleOnPlaneTo(vec, normal);

                XmlNode entityNodeStrAgl = m_xmlDoc.CreateElement("Start_Angle");
                Utility.SetAttribute(m_xmlDoc, entityNodeStrAgl, "name", "起始角度");
                entityNodeStrAgl.InnerText = StartAngle.ToString();
                entityNodePos.AppendChild(entityNodeStrAgl);

                double endAngle = 0;

                XYZ vcE = ptEnd - arc.Center;
                endAngle = XYZ.BasisX.AngleOnPlaneTo(vcE, normal);

                XmlNode entityNodeEndAgl = m_xmlDoc.CreateElement("End_Angle");
                Utility.SetAttribute(m_xmlDoc, entityNodeEndAgl, "name", "终止角度");
                entityNodeEndAgl.InnerText = endAngle.ToString();
                entityNodePos.AppendChild(entityNodeEndAgl);


                if (iEndPoint1 == 1 && iEndPoint0 != 1)
                {
                    entityIDType = 8;
                    if (bResult)
                    {
                        entityIDType = 4;
                    }

                }
                else if (iEndPoint1 != 1 && iEndPoint0 == 1)
                {
                    entityIDType = 4;
                    if (bResult)
                    {
                        entityIDType = 8;
                    }
                }
                else if (iEndPoint1 != 1 && iEndPoint0 != 1)
                {
                    entityIDType = 0;
                }

            }

            //轴号隐藏
            XmlNode entityNodeIDType = m_xmlDoc.CreateElement("Hide_ID");
            Utility.SetAttribute(m_xmlDoc, entityNodeIDType, "name", "轴号隐藏侧");
            Utility.SetAttribute(m_xmlDoc, entityNodeIDType, "comment", "不隐藏0不显示轴号2本侧隐藏4对侧隐藏8");

            // The written code depends only on the grid type's name. A name containing "显示" gives
            // 0; any other name gives 2. Per the attribute text, 0 means no label side hidden and
            // 2 means labels not shown.
            string strGridTypeName = grid.GridType.Name;
            // A segment of a multi-segment grid takes the name of its parent's default segment
            // type instead of its own type.
            ElementId membId = MultiSegmentGrid.GetMultiSegementGridId(grid);
            if (membId != ElementId.InvalidElementId)
            {
                MultiSegmentGrid eleParent = m_doc.GetElement(membId) as MultiSegmentGrid;
                Parameter para = eleParent.get_Parameter(BuiltInParameter.GRID_SEGMENT_DEFAULT_TYPEID);
                if (para != null)
                {
                    strGridTypeName = ((m_doc.GetElement(para.AsElementId()) as GridType)).Name;
                }
            }


            if (strGridTypeName.IndexOf("显示") != -1)
            {
                entityIDType = 0;
            }
            else
            {

                entityIDType = 2;
            }

            entityNodeIDType.InnerText = entityIDType.ToString();
            entityNode.AppendChild(entityNodeIDType);



            XmlNode entityNodeID = m_xmlDoc.CreateElement("Object_ID");
            Utility.SetAttribute(m_xmlDoc, entityNodeID, "name", "对象编号");
            // The Revit element id is written as text, which keeps records traceable to their
            // grids.
            entityNodeID.InnerText = grid.Id.ToString();
            entityNode.AppendChild(entityNodeID);

            parentNode.AppendChild(entityNode);
        }

    }

}//namespace
