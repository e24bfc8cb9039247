/*
 * Exports Revit railings into the entity XML as a TCH_HANDRAIL node, while drawing a railing from
 * XML creates nothing. The public GetXml accepts any element, takes the level from it and hands
 * railings to the private overload. That overload writes fixed width, thickness, shape, alignment
 * and display values, the height from the railing type, and a baseline of points with arc angles.
 * The baseline comes from the top rail path lowered by level elevation and rail height. Without a
 * top rail it comes from the railing path as rewritten by UpdateRailingPath.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Xml;
using Autodesk.Revit.DB.Architecture;

namespace JalveFen
{
    class REVIT_Railing : REVIT_Entity
    {
        public REVIT_Railing( Autodesk.Revit.UI.UIApplication app, Level level, XmlNode node ): base( app, level, node ){ }
        public REVIT_Railing() : base() {}

        public override void Draw()
        {
        }

        /// <summary>
        /// Only railings are handled; the element's own level replaces m_level when it has a valid
        /// one, so the elevation used below comes from it.
        /// </summary>
        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            Railing rail = ent as Railing;
            if (rail != null)
            {
                if (ent.LevelId != null && ent.LevelId != ElementId.InvalidElementId)
                {
                    m_level = ent.Document.GetElement(ent.LevelId) as Level;
                }
                // rail is typed Railing, so this call binds to the private overload instead of
                // recursing.
                this.GetXml(rail, ref xmlData);
            }
        }

        private void GetXml(Railing rail, ref LevelEnityXmlData xmlData)
        {
            // Nothing is written when no root node is obtained for this level and element.
            XmlNode xmlRoot = ExportXml.GetEnitySpecialXml(ref xmlData, m_level, rail);
            if (xmlRoot == null)
            {
                return;
            }
            XmlNode layoutRail = m_xmlDoc.CreateElement("TCH_HANDRAIL");
            Utility.SetAttribute(m_xmlDoc, layoutRail, "name", "扶手");

            //宽度
            XmlNode layoutWidth = m_xmlDoc.CreateElement("Width");
            Utility.SetAttribute(m_xmlDoc, layoutWidth, "name", "宽度");
            // Width and thickness are written as fixed values, not read from the railing.
            double dWidth = 60.0;
            layoutWidth.InnerText = dWidth.ToString();
            layoutRail.AppendChild(layoutWidth);


            //高度
            XmlNode layoutHeight = m_xmlDoc.CreateElement("Height");
            Utility.SetAttribute(m_xmlDoc, layoutHeight, "name", "高度");
            double dHeight = 0.0;
            ElementId typeID = rail.GetTypeId();
            Element eleType = m_doc.GetElement(typeID);
            // The height is read from the railing's type, then converted out of API units for the
            // XML.
            Utility.GetPara(eleType, BuiltInParameter.SPECIAL_FAMILY_HANDRAIL_HEIGHT, ref dHeight);
            dHeight = Unit.CovertFromAPI(m_doc, dHeight);
            layoutHeight.InnerText = dHeight.ToString();
            layoutRail.AppendChild(layoutHeight);

            //厚度
            XmlNode layoutThickness = m_xmlDoc.CreateElement("Thickness");
            Utility.SetAttribute(m_xmlDoc, layoutThickness, "name", "厚度");
            double dWall = 120.0;
            layoutThickness.InnerText = dWall.ToString();
            layoutRail.AppendChild(layoutThickness);

            // 标高
            double dLevel = m_level.Elevation;

            // Re-read because dHeight was converted above, and the baseline offsets below are
            // subtracted before conversion, so they need the API value.
            Utility.GetPara(eleType, BuiltInParameter.SPECIAL_FAMILY_HANDRAIL_HEIGHT, ref dHeight);


            //基线
            XmlNode layoutBaseLine = m_xmlDoc.CreateElement("Baseline");
            Utility.SetAttribute(m_xmlDoc, layoutBaseLine, "name", "基线");
            layoutRail.AppendChild(layoutBaseLine);

            Element eleTopRail = m_doc.GetElement(rail.TopRail);
            TopRail topRail = eleTopRail as TopRail;
            IList<Curve> lstCurve = null;
            // Without a top rail the railing path is used as rewritten by UpdateRailingPath, and
            // level and height are zeroed so no offset is subtracted from its points.
            if (topRail == null)
            {
                lstCurve = rail.GetPath();
                this.UpdateRailingPath(ref lstCurve, rail);
                dHeight = 0.0;
                dLevel = 0.0;
            }
            else
            {
                // The top rail path's points are lowered by level elevation plus rail height
                // below.
                lstCurve = topRail.GetPath();
            }

            String strNodeName;
            int nPointIndex = 1;
            int nSize = lstCurve.Count;
            // 暂时不考虑栏杆方向问题，以它最原始的曲线为准。
            foreach (Curve curve in lstCurve)
            {
                double dAngle = 0.0;
                // For arcs and helixes, the ends and midpoint are dropped to the lower end's
                // height and an arc is rebuilt through them, giving the angle swept
                // counterclockwise about Z from start to end. When the first point from
                // GetArcPoints is not the arc's start, 2π is subtracted, so 3π/2 becomes −π/2;
                // other curves keep angle 0.
                if (curve is CylindricalHelix || curve is Arc)
                {
                    XYZ ptS = curve.GetEndPoint(0);
                    XYZ ptE = curve.GetEndPoint(1);
                    double dZ = ptS.Z;
                    if (ptS.Z > ptE.Z)
                    {
                        dZ = ptE.Z;
                    }
                    ptS = new XYZ(ptS.X, ptS.Y, dZ);
                    ptE = new XYZ(ptE.X, ptE.Y, dZ);
                    XYZ ptM = curve.Evaluate(0.5, true);
                    ptM = new XYZ(ptM.X, ptM.Y, dZ);
                    Arc arc = Arc.Create(ptS, ptE, ptM);
                    ptS = arc.GetEndPoint(0);
                    ptE = arc.GetEndPoint(1);
                    XYZ ptC = arc.Center;
                    XYZ ptV1 = ptS - ptC;
                    XYZ ptV2 = ptE - ptC;
                    dAngle = ptV1.AngleOnPlaneTo(ptV2, XYZ.BasisZ);
                    XYZ ptArc1 = XYZ.Zero;
                    XYZ ptArc2 = XYZ.Zero;
                    Utility.GetArcPoints(arc, ref ptArc1, ref ptArc2);
                    if (ptArc1.DistanceTo(ptS) > 0.001)
                    {
                        dAngle -= 2 * Math.PI;
                    }
                }

                // Each curve writes its start as Point_n and its angle as Ang_n, in path order.
                strNodeName = "Point_" + nPointIndex;
                XmlNode layoutPointStart = m_xmlDoc.CreateElement(strNodeName);
                XYZ startPoint = curve.GetEndPoint(0);
                startPoint = new XYZ( startPoint.X, startPoint.Y, startPoint.Z - dLevel - dHeight);
                startPoint = Unit.CovertFromAPI( m_doc, startPoint );
                layoutPointStart.InnerText = Utility.XYZtoString(startPoint);
                layoutBaseLine.AppendChild(layoutPointStart);

                strNodeName = "Ang_" + nPointIndex;
                XmlNode layoutPointSAng = m_xmlDoc.CreateElement(strNodeName);
                layoutPointSAng.InnerText = dAngle.ToString();
                layoutBaseLine.AppendChild(layoutPointSAng);

                ++nPointIndex;
                // 最后一个点
                if (nPointIndex - 1 == nSize)
                {
                    strNodeName = "Point_" + nPointIndex;
                    XmlNode layoutPointEnd = m_xmlDoc.CreateElement(strNodeName);
                    XYZ endPoint = curve.GetEndPoint(1);
                    endPoint = new XYZ(endPoint.X, endPoint.Y, endPoint.Z - dLevel - dHeight);
                    endPoint = Unit.CovertFromAPI(m_doc, endPoint);
                    layoutPointEnd.InnerText = Utility.XYZtoString(endPoint);
                    layoutBaseLine.AppendChild(layoutPointEnd);

                    strNodeName = "Ang_" + nPointIndex;
                    XmlNode layoutPointEAng = m_xmlDoc.CreateElement(strNodeName);
                    dAngle = 0.0;
                    layoutPointEAng.InnerText = dAngle.ToString();
                    layoutBaseLine.AppendChild(layoutPointEAng);
                }
            }

            //形状(以后可能使用)
            XmlNode layoutShape = m_xmlDoc.CreateElement("Shape");
            Utility.SetAttribute(m_xmlDoc, layoutShape, "name", "形状");
            // Shape, alignment and both display flags are written as fixed values.
            int nShape = 0;
            layoutShape.InnerText = nShape.ToString();
            layoutRail.AppendChild(layoutShape);

            // 对齐方式(以后可能使用，0--中间，1--左边，2--右边)
            XmlNode layoutAlign = m_xmlDoc.CreateElement("AlignType");
            Utility.SetAttribute(m_xmlDoc, layoutAlign, "name", "对齐方式(0中间1左2右)");
            int nAlignType = 0;
            layoutAlign.InnerText = nAlignType.ToString();
            layoutRail.AppendChild(layoutAlign);

            // 平面显示
            XmlNode layoutShow2D = m_xmlDoc.CreateElement("Show2D");
            Utility.SetAttribute(m_xmlDoc, layoutShow2D, "name", "是否显示二维");
            int nShow = 1;
            layoutShow2D.InnerText = nShow.ToString();
            layoutRail.AppendChild(layoutShow2D);

            // 立面显示
            XmlNode layoutShow3D = m_xmlDoc.CreateElement("Show3D");
            Utility.SetAttribute(m_xmlDoc, layoutShow3D, "name", "是否显示三维");
            nShow = 1;
            layoutShow3D.InnerText = nShow.ToString();
            layoutRail.AppendChild(layoutShow3D);

            // Element id information is attached through Utility.GetIdXml before the node joins
            // the root.
            Utility.GetIdXml(rail, layoutRail, m_xmlDoc);

            xmlRoot.AppendChild(layoutRail);
        }

        /// <summary>
        /// Replaces lstCurve with a copy whose lines and arcs are moved to the height of the base
        /// offset parameter, keeping other curve types as they are. When the result is a single
        /// line, its end is raised and true is returned; otherwise the flattened list stays and
        /// false is returned. The caller uses only the rewritten list.
        /// </summary>
        bool UpdateRailingPath(ref IList<Curve> lstCurve, Railing rail)
        {
            double dLeveint = 0.0;
            Utility.GetPara(rail, BuiltInParameter.HANDRAIL_BASE_OFFSET_PARAM, ref dLeveint);
            IList<Curve> lstNewCurved = new List<Curve>();
            // 先切成直线
            foreach (Curve curve  in lstCurve)
            {
                if (curve is Line)
                {
                    XYZ ptS = curve.GetEndPoint(0);
                    XYZ ptE = curve.GetEndPoint(1);
                    Line newLine = Line.CreateBound(new XYZ(ptS.X, ptS.Y, dLeveint), new XYZ(ptE.X, ptE.Y, dLeveint));
                    lstNewCurved.Add(newLine);
                }
                else if ( curve is Arc )
                {
                    XYZ ptS = curve.GetEndPoint(0);
                    XYZ ptE = curve.GetEndPoint(1);
                    XYZ ptM = curve.Evaluate( 0.5, true );
                    Arc newArc = Arc.Create(new XYZ(ptS.X, ptS.Y, dLeveint), new XYZ(ptE.X, ptE.Y, dLeveint), new XYZ(ptM.X, ptM.Y, dLeveint));
                    lstNewCurved.Add(newArc);
                }
                else
                {
                    lstNewCurved.Add(curve);
                }
            }
            lstCurve = lstNewCurved;

            // Paths of more than one curve, or none, keep just the flattening.
            if (lstCurve.Count != 1)
            {
                return false;
            }
            // 再按照栏杆作升起
            Curve curv = lstCurve[0];
            double dBaseCurve = 0.0;
            Utility.GetPara(rail, BuiltInParameter.CURTAINWALL_SYSPANEL_ELEVATION_PARAM, ref dBaseCurve);
            {
                // 理论上它是个直线段
                double dLineLength = curv.Length;
                // The rise is sqrt(max(0, E² − L²)), with E the elevation parameter read from the
                // railing and L the line length. Example: E = 5 and L = 3 raise the end by 4; when
                // E is not greater than L the rise is 0.
                double offValue = Math.Sqrt(Math.Max(0.0, dBaseCurve * dBaseCurve - dLineLength * dLineLength));
                {
                    if (curv is Line)
                    {
                        XYZ ptS = curv.GetEndPoint(0);
                        XYZ ptE = curv.GetEndPoint(1);
                        ptE = new XYZ(ptE.X, ptE.Y, ptE.Z + offValue);
                        Line newLine = Line.CreateBound(ptS, ptE);
                        lstCurve.Clear();
                        lstCurve.Add(newLine);
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
