/*
 * Converts a Revit footprint roof into an XML record. Each boundary loop's model curves become
 * line or arc nodes, flattened to the roof's level offset and paired with a slope angle, and the
 * roof thickness is added last. The public GetXml override accepts only footprint roofs and sets
 * m_level before the private overload builds the nodes. That overload passes m_level to
 * GetEnitySpecialXml and builds everything with the shared m_doc and m_xmlDoc. The finished roof
 * node is attached to its parent only at the end, so an early return leaves nothing in the output.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;


using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalveFen
{


    class REVIT_FootPrintRoof : REVIT_Entity
    {
        public REVIT_FootPrintRoof(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {

        }
        public REVIT_FootPrintRoof()
            : base()
        {
        }
        /// <summary>
        /// Other element types are ignored without output. m_level has to be assigned before the
        /// private overload runs, because that overload uses it to find the parent node.
        /// </summary>
        public override void GetXml(Autodesk.Revit.DB.Element ent, ref LevelEnityXmlData xmlData)
        {
            FootPrintRoof roof = ent as FootPrintRoof;
            if (roof != null)
            {
                m_level = m_doc.GetElement(ent.LevelId) as Level;
                GetXml(roof, ref xmlData);
            }
        }
        private void GetXml(FootPrintRoof roof, ref LevelEnityXmlData xmlData)
        {
            // A null parent means there is nowhere to attach the roof, so nothing is written for
            // it.
            XmlNode parentNode = ExportXml.GetEnitySpecialXml(ref xmlData, m_level, roof);
            if (parentNode == null)
            {
                return;
            }
            XmlNode entityNode = m_xmlDoc.CreateElement("TCH_SLOPEROOF");
            Utility.SetAttribute(m_xmlDoc, entityNode, "name", "任意屋顶");


            XmlNode entityNodeBoundary = m_xmlDoc.CreateElement("Boundary");
            Utility.SetAttribute(m_xmlDoc, entityNodeBoundary, "name", "边界线");
            entityNode.AppendChild(entityNodeBoundary);


            //获取边界线
            ModelCurveArrArray curvArrArray = roof.GetProfiles();
            // These two lists are reused for every profile loop and cleared at its start. The
            // curve and slope for the same boundary edge are added in the same iteration, so index
            // i in one list always matches index i in the other.
            ArrayList lstCurve = new ArrayList();
            List<double> lstCurveSlope = new List<double>();
            //标高
            double dLevelElevation = 0.0;
            // The offset is used as is for the Z of every exported point, so all boundary curves
            // lie in one horizontal plane at that value.
            Utility.GetPara(roof, BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM, ref dLevelElevation);

            foreach (ModelCurveArray curveArray in curvArrArray)
            {
                lstCurve.Clear();
                lstCurveSlope.Clear();
                foreach (ModelCurve curve in curveArray)
                {
                    CurveElementType eleType = curve.CurveElementType;
                    // Any curve that is not a model curve ends the export of the whole roof. The
                    // roof node has not been attached yet, so nothing for this roof appears in the
                    // XML.
                    if (eleType != CurveElementType.ModelCurve)
                    {
                        return;
                    }
                    Curve curveAPI = curve.GeometryCurve;
                    lstCurve.Add(curveAPI);

                    try
                    {
                        // get_SlopeAngle can throw InvalidOperationException. Catching it abandons
                        // the whole roof in the same way as a non-model curve.
                        lstCurveSlope.Add(roof.get_SlopeAngle(curve));
                    }
                    catch (Autodesk.Revit.Exceptions.InvalidOperationException e)
                    {
                        return;
                    }
                }
                // Numbering starts again at 1 for each profile loop, so every loop writes Curve_1,
                // Curve_2 and so on under the same Boundary node.
                int iIndex = 0;
                foreach (Curve curve in lstCurve)
                {
                    iIndex++;
                    string strAttr = "Curve_";
                    strAttr += iIndex;
                    XmlNode entityNodeLine = m_xmlDoc.CreateElement(strAttr);
                    if (curve is Line)
                    {
                        //若直线，则创建直线；
                        Line line = curve as Line;
                        XYZ startPoint = line.GetEndPoint(0);
                        XYZ endPoint = line.GetEndPoint(1);

                        // Only Z is replaced; X and Y keep the curve's plan position.
                        startPoint = new XYZ(startPoint.X, startPoint.Y, dLevelElevation);
                        endPoint = new XYZ(endPoint.X, endPoint.Y, dLevelElevation);

                        line = Line.CreateBound(startPoint, endPoint);

                        entityNodeLine = Utility.GetLineXml(line, m_xmlDoc, m_doc, entityNodeLine, true);
                    }
                    else if (curve is Arc)
                    {
                        //若圆弧，则创建圆弧；
                        Arc arc = curve as Arc;
                        XYZ ptStart = XYZ.Zero;
                        XYZ ptEnd = XYZ.Zero;
                        Utility.GetArcPoints(arc, ref ptStart, ref ptEnd);
                        // Normalized parameter 0.5 is the arc's midpoint. Together with the
                        // flattened start and end points, it fixes one arc through three points.
                        XYZ ptMid = curve.Evaluate(0.5, true);

                        ptStart = new XYZ(ptStart.X, ptStart.Y, dLevelElevation);
                        ptEnd = new XYZ(ptEnd.X, ptEnd.Y, dLevelElevation);
                        ptMid = new XYZ(ptMid.X, ptMid.Y, dLevelElevation);

                        arc = Arc.Create(ptStart, ptEnd, ptMid);
                        entityNodeLine = Utility.GetArcXml2(arc, m_xmlDoc, m_doc, entityNodeLine, true);
                    }

                    // The stored slope is treated as a tangent and turned into an angle in
                    // radians, so a slope of 1.0 is written as about 0.785. A curve that is
                    // neither a line nor an arc still gets an Angle node, on an otherwise empty
                    // Curve_n element.
                    double dAgl = lstCurveSlope[iIndex - 1];
                    dAgl = Math.Atan(dAgl);
                    XmlNode entityNodeAgl = m_xmlDoc.CreateElement("Angle");
                    Utility.SetAttribute(m_xmlDoc, entityNodeAgl, "name", "坡度");
                    entityNodeAgl.InnerText = dAgl.ToString();
                    entityNodeLine.AppendChild(entityNodeAgl);
                    entityNodeBoundary.AppendChild(entityNodeLine);
                }
            }

            //厚度
            {
                double dThick = 0.0;
                Utility.GetPara(roof, BuiltInParameter.ROOF_ATTR_THICKNESS_PARAM, ref dThick);
                // The thickness is converted with Unit.CovertFromAPI, but the offset used for Z
                // above is not.
                dThick = Unit.CovertFromAPI(m_doc, dThick);


                XmlNode entityNodeThick = m_xmlDoc.CreateElement("Thickness");
                Utility.SetAttribute(m_xmlDoc, entityNodeThick, "name", "厚度");
                entityNodeThick.InnerText = dThick.ToString();
                entityNode.AppendChild(entityNodeThick);

                parentNode.AppendChild(entityNode);

            }


        }

    }


}
