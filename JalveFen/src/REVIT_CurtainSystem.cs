/*
 * Exports a Revit curtain system as XML curtain-wall entries, one group per level produced by
 * cutting the system's height range. The public GetXml keeps only CurtainSystem elements and
 * passes them to the private overload. That overload stops without output if any U grid line is
 * sloped. It then takes the vertical extent from a bounding box in a temporary 3D view and lets
 * ExportXml.CutEntity split that extent into levels. For each level it picks the nearest
 * horizontal U grid line and writes TCH_CURTAIN_WALL nodes whose baseline follows that line's
 * geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;
using System.Xml;
using Autodesk.Revit.UI.Events;

namespace JalveFen
{
    class REVIT_CurtainSystem : REVIT_Entity
    {
        public REVIT_CurtainSystem(UIApplication app, Level level, XmlNode node) : base(app, level, node)
        {
        }

        public REVIT_CurtainSystem()
        {
        }

        /// <summary>
        /// Any element that is not a CurtainSystem produces no output.
        /// </summary>
        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            CurtainSystem cursys = ent as CurtainSystem;
            if (cursys == null)
                return;
            GetXml(cursys, ref xmlData);
        }

        private void GetXml(CurtainSystem cursys, ref LevelEnityXmlData xmlData)
        {
            CurtainGridSet gridset = cursys.CurtainGrids;

            // if has slope
            foreach (CurtainGrid grid in gridset)
            {             
                ICollection<ElementId> ids = grid.GetUGridLineIds();
                foreach (ElementId id in ids)
                {
                    CurtainGridLine curve = m_doc.GetElement(id) as CurtainGridLine;
                    Curve c = curve.FullCurve;
                    XYZ p0 = c.GetEndPoint(0);
                    XYZ p1 = c.GetEndPoint(1);
                    // A single U grid line whose end elevations differ by more than 1e-3 aborts
                    // the whole export of this system, so nothing is written for any level.
                    if (Math.Abs(p0.Z - p1.Z) > 1e-3)
                        return;
                }
            }            

            // 计算包围盒，获取其中的高度
            BoundingBoxXYZ bounding = GetBoundingBox(cursys);
            // A null box, for example when no 3D view could be found or created, ends the export
            // with nothing written.
            if (bounding == null)
                return;

            double bottomValue = bounding.Min.Z;
            double topValue = bounding.Max.Z;

            CutEntityInfo cei = new CutEntityInfo();
            cei.dBottomElevation = bottomValue;
            cei.dTopElevation = topValue;
            // CutEntity fills cei from the bottom and top elevations. The loop below reads
            // lstLevelOffset and lstHeight at the same index as lstLevels, so those lists must be
            // at least as long. A false return skips the system.
            if (!ExportXml.CutEntity(ref cei))
                return;

            // 横杆 分段中的横杆视为独立
            List<CurtainGridLine> lstUGridLine = new List<CurtainGridLine>();
            // Collects only horizontal U grid lines as candidate baselines; each segmented line is
            // kept as one entry.
            foreach (CurtainGrid grid in gridset)
            {
                ICollection<ElementId> ids = grid.GetUGridLineIds();
                foreach (ElementId id in ids)
                {
                    CurtainGridLine curve = m_doc.GetElement(id) as CurtainGridLine;
                    Curve c = curve.FullCurve;
                    XYZ p0 = c.GetEndPoint(0);
                    XYZ p1 = c.GetEndPoint(1);
                    if (Math.Abs(p0.Z - p1.Z) > 1e-3)
                        continue;
                    lstUGridLine.Add(curve);
                }
            }
            
            for (int index = 0, n = cei.lstLevels.Count; index < n; index++)
            {
                XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, cei.lstLevels[index], cursys);
                if (xmlEntities == null)
                    continue;

                // Null here means no horizontal U grid line was collected, so this level writes
                // nothing.
                CurtainGridLine nearCurve = FindNearestGridLine(cei.lstLevels[index], lstUGridLine);
                if (nearCurve == null)
                    continue;

                double dOffset = cei.lstLevelOffset[index];
                double dHeight = cei.lstHeight[index];
                List<double> lstU = new List<double>();
                List<double> lstV = new List<double>();

                Curve curveMain = nearCurve.FullCurve;
                CurveArray curves = nearCurve.AllSegmentCurves;
                // Each segment of the chosen grid line becomes one column width. A line split into
                // segments of 2.0 and 3.0 gives lstV = [2.0, 3.0], while lstU holds the single row
                // height dHeight.
                foreach (Curve curve in curves)
                {
                    lstV.Add(curve.Length);
                }
                lstU.Add(dHeight);

                XYZ ptS, ptE;                
                ptS = curveMain.GetEndPoint(0);
                ptE = curveMain.GetEndPoint(1);

                // 龙骨
                if (curveMain is Line)
                {                    
                    // A straight baseline is written with a central angle of 0.
                    GetXml(cursys.Id, ptS, ptE, 0, dHeight, dOffset, lstU, lstV, xmlEntities);
                }
                else if (curveMain is Arc)
                {
                    XYZ ptSMid = XYZ.Zero;
                    XYZ ptEMid = XYZ.Zero;
                    double radiusAngle = 0;

                    bool swap;
                    // GetPoints may swap the arc's ends, so the column widths are reversed to stay
                    // in order from the new start point.
                    swap = GetPoints(curveMain as Arc, ref ptSMid, ref ptEMid, ref radiusAngle);

                    // 根据ptSMid ptEMid dRadiusAngle 确定方向
                    if (swap)
                    {
                        lstV.Reverse();
                    }
                    GetXml(cursys.Id, ptSMid, ptEMid, radiusAngle, dHeight, dOffset, lstU, lstV, xmlEntities);
                }
                else if (curveMain is HermiteSpline)
                {
                    IList<XYZ> controlPoints = (curveMain as HermiteSpline).ControlPoints;
                    int nPoint = controlPoints.Count;
                    XYZ ptCurrent = controlPoints[0];
                    // A spline is written as a chain of straight walls, one per control-point
                    // span. Each wall has a single column whose width is the chord length. Control
                    // points A, B and C give walls A→B and B→C.
                    lstU.Clear();
                    lstU.Add(dHeight);
                    for (int i = 1; i < nPoint; i++)
                    {
                        double length = ptCurrent.DistanceTo(controlPoints[i]);
                        lstV.Clear();
                        lstV.Add(length);
                        GetXml(cursys.Id, ptCurrent, controlPoints[i], 0, dHeight, dOffset, lstU, lstV, xmlEntities);
                        ptCurrent = controlPoints[i];
                    }
                }           
            }
        }

        /// <summary>
        /// Finds the arc's central angle in radians and orders its ends so that start to end runs
        /// counterclockwise about +Z. The law of cosines on the center, the midpoint and the end
        /// point gives half the angle, which is then doubled. For a quarter circle of radius r, a =
        /// b = r and the mid–end angle is π/4, so dAngle = π/2. AngleOnPlaneTo measures the
        /// counterclockwise angle from mid to end. On a clockwise arc this comes out as 2π − θ/2,
        /// so the doubled values differ, the ends are swapped, and true is returned.
        /// </summary>
        private bool GetPoints(Arc arc, ref XYZ ptS, ref XYZ ptE, ref double dAngle)
        {
            // 开始点
            ptS = arc.GetEndPoint(0);
            // 结束点
            ptE = arc.GetEndPoint(1);
            // 计算圆心角
            dAngle = 0;
            bool swap = false;
            // 世界坐标  
            XYZ ptCenter = arc.Center;
            XYZ ptMid = arc.Evaluate(0.5, true);
            double a = ptMid.DistanceTo(ptCenter);
            double b = ptE.DistanceTo(ptCenter);
            double c = ptMid.DistanceTo(ptE);
            dAngle = Math.Acos((a * a + b * b - c * c) / (2 * a * b));
            dAngle = dAngle * 2;

            XYZ v0 = ptMid - ptCenter;
            XYZ v1 = ptE - ptCenter;
            double vectorAngle = v0.AngleOnPlaneTo(v1, XYZ.BasisZ);
            vectorAngle = vectorAngle * 2;
            if (Math.Abs(dAngle - vectorAngle) > 0.001)
            {
                XYZ tmpt = ptE;
                ptE = ptS;
                ptS = tmpt;
                swap = true;
            }
            return swap;
        }

        /// <summary>
        /// Builds one TCH_CURTAIN_WALL node and appends it to xmlEntities only after all its
        /// children are filled. Height, points and cell sizes pass through Unit.CovertFromAPI. The
        /// central angle is written unconverted, in radians.
        /// </summary>
        private void GetXml(ElementId id, XYZ ptS, XYZ ptE, double dAngle, double dHeight, double dOffset, List<double> lstU, List<double> lstV, XmlNode xmlEntities)
        {
            XmlNode xmlNode = m_xmlDoc.CreateElement("TCH_CURTAIN_WALL");            
            Utility.SetAttribute(m_xmlDoc, xmlNode, "name", "幕墙");

            XmlNode xmlID = m_xmlDoc.CreateElement("Object_ID");
            Utility.SetAttribute(m_xmlDoc, xmlID, "name", "对象编号");
            xmlID.InnerText = id.ToString();
            xmlNode.AppendChild(xmlID);

            // The width is a fixed 300, split evenly into 150 left and 150 right. Unlike the other
            // lengths, it is not passed through Unit.CovertFromAPI.
            double dWidth = 300;
            XmlNode xmlWidth = m_xmlDoc.CreateElement("Width");
            Utility.SetAttribute(m_xmlDoc, xmlWidth, "name", "墙体宽度参数");
            xmlNode.AppendChild(xmlWidth);
            double leftWidth = dWidth * 0.5;
            XmlNode xmlLeftWidth = m_xmlDoc.CreateElement("Left_Width");
            Utility.SetAttribute(m_xmlDoc, xmlLeftWidth, "name", "墙体左宽");
            Utility.SetContent(xmlLeftWidth, leftWidth.ToString());
            xmlWidth.AppendChild(xmlLeftWidth);
            double rightWidth = dWidth - leftWidth;
            XmlNode xmlRightWidth = m_xmlDoc.CreateElement("Right_Width");
            Utility.SetAttribute(m_xmlDoc, xmlRightWidth, "name", "墙体右宽");
            Utility.SetContent(xmlRightWidth, rightWidth.ToString());
            xmlWidth.AppendChild(xmlRightWidth);

            dHeight = Unit.CovertFromAPI(m_doc, dHeight);
            XmlNode xmlHeight = m_xmlDoc.CreateElement("Height");
            Utility.SetAttribute(m_xmlDoc, xmlHeight, "name", "墙体高度参数");
            xmlNode.AppendChild(xmlHeight);
            XmlNode xmlNetHeight = m_xmlDoc.CreateElement("Net_height");
            Utility.SetAttribute(m_xmlDoc, xmlNetHeight, "name", "墙体高");
            Utility.SetContent(xmlNetHeight, dHeight.ToString());
            xmlHeight.AppendChild(xmlNetHeight);

            XmlNode xmlBase = m_xmlDoc.CreateElement("Baseline");
            Utility.SetAttribute(m_xmlDoc, xmlBase, "name", "基线参数");
            xmlNode.AppendChild(xmlBase);
            // The baseline Z is replaced by the level offset before conversion, so both ends lie
            // at the level's offset whatever the grid line's own elevation.
            ptS = new XYZ(ptS.X, ptS.Y, dOffset);
            ptS = Unit.CovertFromAPI(m_doc, ptS);
            XmlNode xmlStart = m_xmlDoc.CreateElement("Start_point");
            Utility.SetAttribute(m_xmlDoc, xmlStart, "name", "起始点");
            Utility.SetContent(xmlStart, Utility.XYZtoString(ptS));
            xmlBase.AppendChild(xmlStart);
            ptE = new XYZ(ptE.X, ptE.Y, dOffset);
            ptE = Unit.CovertFromAPI(m_doc, ptE);
            XmlNode xmlEnd = m_xmlDoc.CreateElement("End_point");
            Utility.SetAttribute(m_xmlDoc, xmlEnd, "name", "结束点");
            Utility.SetContent(xmlEnd, Utility.XYZtoString(ptE));
            xmlBase.AppendChild(xmlEnd);
            XmlNode xmlAngle = m_xmlDoc.CreateElement("Central_ang");
            Utility.SetAttribute(m_xmlDoc, xmlAngle, "name", "圆心角");
            Utility.SetContent(xmlAngle, dAngle.ToString());
            xmlBase.AppendChild(xmlAngle);

            XmlNode xmlCell = m_xmlDoc.CreateElement("Cell_grid");
            Utility.SetAttribute(m_xmlDoc, xmlCell, "name", "幕墙分格参数");
            xmlNode.AppendChild(xmlCell);
            XmlNode xmlRow = m_xmlDoc.CreateElement("Cell_rows");
            Utility.SetAttribute(m_xmlDoc, xmlRow, "name", "竖向行数");
            xmlCell.AppendChild(xmlRow);
            // The count and a newline are set as text before any child is appended, so this text
            // precedes the numbered Cell_height elements inside Cell_rows.
            xmlRow.InnerText = lstU.Count.ToString() + "\n";

            {
                int nIndex = 1;
                foreach (var item in lstU)
                {
                    double heightItem = Convert.ToDouble(item);
                    double heightItemCovert = Unit.CovertFromAPI(m_doc, heightItem);

                    // Element names are numbered from 1, giving Cell_height1, Cell_height2, and so
                    // on, in list order.
                    string sheightItem = "Cell_height";
                    sheightItem += nIndex;
                    ++nIndex;

                    XmlNode xmlHeightItem = m_xmlDoc.CreateElement(sheightItem);
                    Utility.SetAttribute(m_xmlDoc, xmlHeightItem, "name", "竖向行高");
                    xmlHeightItem.InnerText = heightItemCovert.ToString();

                    xmlRow.AppendChild(xmlHeightItem);
                }
            }
            
            XmlNode xmlCol = m_xmlDoc.CreateElement("Cell_columns");
            Utility.SetAttribute(m_xmlDoc, xmlCol, "name", "横向列数");
            xmlCell.AppendChild(xmlCol);
            // Columns follow the same pattern as rows: the count text first, then Cell_width1 to
            // Cell_widthN in lstV order, which for a swapped arc is the reversed segment order.
            xmlCol.InnerText = lstV.Count.ToString() + "\n";
            int nValue = 1;
            foreach (var item in lstV)
            {
                double lengthItem = Convert.ToDouble(item);
                double lengthItemCovert = Unit.CovertFromAPI(m_doc, lengthItem);
                lengthItemCovert = Unit.CovertFromAPI(m_doc, lengthItem);
                string slengthItem = "Cell_width";
                slengthItem += nValue;
                ++nValue;

                XmlNode xmlLengthItem = m_xmlDoc.CreateElement(slengthItem);
                Utility.SetAttribute(m_xmlDoc, xmlLengthItem, "name", "横向列宽");
                xmlLengthItem.InnerText = lengthItemCovert.ToString();

                xmlCol.AppendChild(xmlLengthItem);
            }

            xmlEntities.AppendChild(xmlNode);
        }

        /// <summary>
        /// Chooses the grid line whose start point Z is closest to the level's elevation. The first
        /// line is taken unconditionally, and later lines replace it only when strictly closer, so
        /// ties keep the earlier line. For a level at 10 with lines at 9 and 11, the line at 9 is
        /// kept. An empty list returns null.
        /// </summary>
        private CurtainGridLine FindNearestGridLine(Level level, List<CurtainGridLine> lstUGridLine)
        {
            double dValue = level.Elevation;
            bool bFirst = true;
            double difference = 0;
            CurtainGridLine ret = null;            
            foreach (var item in lstUGridLine)
            {
                Curve curve = item.FullCurve;
                XYZ p0 = curve.GetEndPoint(0);
                if (bFirst || Math.Abs(dValue - p0.Z) < difference)
                {
                    ret = item;
                    difference = Math.Abs(dValue - p0.Z);
                    bFirst = false;
                }
            }

            return ret;
        }

        /// <summary>
        /// Reuses the temporary 3D view known to ExportXml when there is one. Otherwise it creates
        /// a view named after the element id, with fine detail and flat colors, and registers it
        /// through ExportXml.AddCreatedTempElement. The bounding box is read in that view, and null
        /// is returned if no view can be made.
        /// </summary>
        private BoundingBoxXYZ GetBoundingBox(CurtainSystem ent)
        {
            View3D view = ExportXml.FindCreatedTempView3D();
            if (view == null)
            {
                view = Utility.CreateNewView3D(m_doc, ent.Id.ToString(), ViewDetailLevel.Fine, DisplayStyle.FlatColors);
                if (view == null)
                {
                    return null;
                }
                ExportXml.AddCreatedTempElement(view);
            }
            return ent.get_BoundingBox(view);
        }
    }
}
