/*
 * Exports a Revit MultiSegmentGrid as a TCH_AXIS_MULTISEGMENTCURVE XML node. The public GetXml
 * override filters for multi-segment grids and hands them to a private overload. That overload
 * writes the label, the number of member grids, a Grids container and the object id. GetGridXml
 * serializes each member grid into its own Grid_N element: two endpoints for a straight line, or
 * center, radius and start/end angles for an arc. Every coordinate and length passes through
 * Unit.CovertFromAPI before it is written.
 */
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;

using JalveFen;

namespace JalveFen
{
    // 多段轴网
    class REVIT_MultiSegmentGrid : REVIT_Entity
    {
        public REVIT_MultiSegmentGrid(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
        }

        public REVIT_MultiSegmentGrid()
        {

        }

        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            MultiSegmentGrid multiGrid = ent as MultiSegmentGrid;
            // Any element that is not a MultiSegmentGrid produces no output at all.
            if (multiGrid != null)
            {
                GetXml(multiGrid, ref xmlData);
            }
        }

        private void GetXml(MultiSegmentGrid multiGrid, ref LevelEnityXmlData xmlData)
        {
            // The container is chosen from this entity's m_level, not from the element's own
            // geometry. A null container means nothing is written.
            XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, m_level, multiGrid);
            if (xmlEntities == null)
            {
                return; ;
            }

            XmlNode xmlGrid = m_xmlDoc.CreateElement("TCH_AXIS_MULTISEGMENTCURVE"); // TCH_AXIS_MULTISEGMENTCURVE
            Utility.SetAttribute(m_xmlDoc, xmlGrid, "name", "多段轴网线");
            xmlEntities.AppendChild(xmlGrid);

            XmlNode xmlLabel = m_xmlDoc.CreateElement("Label");
            Utility.SetAttribute(m_xmlDoc, xmlLabel, "name", "轴号");
            xmlLabel.InnerText = multiGrid.Name;
            xmlGrid.AppendChild(xmlLabel);

            // GridNum comes from the same collection that is iterated below, and each id appends
            // one child, so it matches the number of Grid_N elements.
            ICollection<ElementId> gridIds = multiGrid.GetGridIds();

            XmlNode xmlGridNum = m_xmlDoc.CreateElement("GridNum");
            xmlGridNum.InnerText = gridIds.Count.ToString();
            xmlGrid.AppendChild(xmlGridNum);

            XmlNode xml_Grids = m_xmlDoc.CreateElement("Grids");
            Utility.SetAttribute(m_xmlDoc, xml_Grids, "name", "子轴线表");
            xmlGrid.AppendChild(xml_Grids);

            // Child element names are numbered from 1 (Grid_1, Grid_2 and so on) in the
            // collection's iteration order.
            int i = 1;
            foreach (ElementId gridId in gridIds)
            {
                Element ele = m_doc.GetElement(gridId);
                Grid grid = ele as Grid;
                XmlNode xml_Grid = GetGridXml(grid, i);
                xml_Grids.AppendChild(xml_Grid);
                i++;
            }

            {
                // Object_ID is the multi-segment grid's own element id, written after all member
                // grids.
                XmlNode xmlID = m_xmlDoc.CreateElement("Object_ID");
                Utility.SetAttribute(m_xmlDoc, xmlID, "name", "对象编号");
                xmlID.InnerText = multiGrid.Id.ToString();
                xmlGrid.AppendChild(xmlID);
            }
        }

        private XmlNode GetGridXml(Grid grid, int i)
        {
            // The element name itself carries the 1-based index, so a reader tells members apart
            // by tag name rather than by a separate index field.
            XmlNode xmlGrid = m_xmlDoc.CreateElement("Grid_" + i);

            Utility.SetAttribute(m_xmlDoc, xmlGrid, "name", "子轴线");

            XmlNode xmlType = m_xmlDoc.CreateElement("Curve_type");
            Utility.SetAttribute(m_xmlDoc, xmlType, "name", "线型");

            Curve curv = grid.Curve;
            // Only Line is tested. Every other curve is labeled 弧线 and goes down the Arc branch
            // below.
            if (curv is Autodesk.Revit.DB.Line)
            {
                xmlType.InnerText = "直线";
            }
            else
            {
                xmlType.InnerText = "弧线";
            }

            xmlGrid.AppendChild(xmlType);

            XmlNode xmlPos = m_xmlDoc.CreateElement("Position");
            xmlGrid.AppendChild(xmlPos);
            if (curv is Autodesk.Revit.DB.Line)
            {
                // Endpoints 0 and 1 are written as start and end, which keeps the grid's own
                // direction.
                XYZ pt_start = curv.GetEndPoint(0);
                pt_start = Unit.CovertFromAPI(m_doc, pt_start);
                XmlNode xmlPosStart = m_xmlDoc.CreateElement("Start_Point");
                Utility.SetAttribute(m_xmlDoc, xmlPosStart, "name", "起点");
                xmlPosStart.InnerText = Utility.XYZtoString(pt_start);
                xmlPos.AppendChild(xmlPosStart);

                XYZ pt_end = curv.GetEndPoint(1);
                pt_end = Unit.CovertFromAPI(m_doc, pt_end);
                XmlNode xmlPosEnd = m_xmlDoc.CreateElement("End_Point");
                Utility.SetAttribute(m_xmlDoc, xmlPosEnd, "name", "终点");
                xmlPosEnd.InnerText = Utility.XYZtoString(pt_end);
                xmlPos.AppendChild(xmlPosEnd);
            }
            else
            {
                Arc arc = curv as Arc;
                XmlNode xmlCenter = m_xmlDoc.CreateElement("Center");
                Utility.SetAttribute(m_xmlDoc, xmlCenter, "name", "圆心点");
                XYZ pt_center = arc.Center;
                pt_center = Unit.CovertFromAPI(m_doc, pt_center);
                xmlCenter.InnerText = Utility.XYZtoString(pt_center);
                xmlPos.AppendChild(xmlCenter);

                double radius = arc.Radius;
                // The radius goes through the same unit conversion as the points, so lengths and
                // coordinates share one unit.
                radius = Unit.CovertFromAPI(m_doc, radius);
                XmlNode xmlRadius = m_xmlDoc.CreateElement("Radius");
                Utility.SetAttribute(m_xmlDoc, xmlRadius, "name", "半径");
                xmlRadius.InnerText = radius.ToString();
                xmlPos.AppendChild(xmlRadius);

                XYZ pt_start = XYZ.Zero;
                XYZ pt_end = XYZ.Zero;
                // GetArcPoints fills the start and end points through its ref arguments; the zero
                // values only hold their place until then.
                Utility.GetArcPoints(arc, ref pt_start, ref pt_end);
                XYZ normalFac = XYZ.BasisZ;
                double startArg = 0.0;
                XYZ Midvec3d = pt_start - arc.Center;

                // The angle runs from +X to the center-to-point vector, counterclockwise about +Z,
                // in the range 0 to 2π. For example, center (0,0,0) and start (0,5,0) give π/2.
                startArg = XYZ.BasisX.AngleOnPlaneTo(Midvec3d, normalFac);

                XmlNode xmlStartAngle = m_xmlDoc.CreateElement("Start_Angle");
                Utility.SetAttribute(m_xmlDoc, xmlStartAngle, "name", "起始角度");
                xmlStartAngle.InnerText = startArg.ToString();
                xmlPos.AppendChild(xmlStartAngle);

                double endArg = 0.0;
                Midvec3d = pt_end - arc.Center;
                // The end angle uses the same reference, so an arc that crosses +X can end at a
                // smaller angle than it starts, for example start 3π/2 and end π/4.
                endArg = XYZ.BasisX.AngleOnPlaneTo(Midvec3d, normalFac);

                XmlNode xmlEndAngle = m_xmlDoc.CreateElement("End_Angle");
                Utility.SetAttribute(m_xmlDoc, xmlEndAngle, "name", "终止角度");
                xmlEndAngle.InnerText = endArg.ToString();
                xmlPos.AppendChild(xmlEndAngle);
            }
            return xmlGrid;
        }
    }
}
