/*
 * Converts Revit stairs, furniture, plumbing fixtures and specialty equipment into XML plan
 * outlines under an entity node found by ExportXml.GetEnitySpecialXml. GetXml picks the element's
 * level, gathers its curves, and sets the inherited m_level before calling Get2dXml, because every
 * coordinate written there is shifted by minus that level's elevation. Stairs take the edges of
 * their solids as they are. The other categories take upward-facing planar edges and symbolic
 * curves, seen through the plan view named like the level, and ResetCurves flattens them to the
 * level height first. Get2dXml passes each line, arc or Hermite spline to a writer that numbers
 * its nodes, converts units and shifts heights.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.UI;
using System.Xml;

namespace JalveFen
{
    //暂时只考虑线条（包含圆弧）和样条
    class REVIT_BLOCK : REVIT_Entity
    {
        /// <summary>
        /// Both constructors only forward to REVIT_Entity; m_doc, m_xmlDoc and m_level used
        /// throughout come from that base class.
        /// </summary>
        public REVIT_BLOCK(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
        }

        public REVIT_BLOCK()
            : base()
        {
        }

        /// <summary>
        /// Answers whether GetXml has a branch for the category: true for exactly stairs,
        /// furniture, plumbing fixtures and specialty equipment, false for all others, including
        /// lighting fixtures and generic models, which GetElementName still names.
        /// </summary>
        public static bool BelongToClass(BuiltInCategory enumCategory)
        {
            bool mania = false;
            switch (enumCategory)
            {
                case BuiltInCategory.OST_Stairs:
                    mania = true;
                    break;
                case BuiltInCategory.OST_Furniture:
                    mania = true;
                    break;
                case BuiltInCategory.OST_PlumbingFixtures:
                    mania = true;
                    break;
                case BuiltInCategory.OST_SpecialityEquipment:
                    mania = true;
                    break;
            }
            return mania;
        }

        /// <summary>
        /// 得到楼梯对象的XML
        /// </summary>
        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            // The category id is cast straight to the enum, so any category outside the switch
            // below writes nothing and returns quietly.
            BuiltInCategory enumCategory = (BuiltInCategory)ent.Category.Id.IntegerValue;
            switch (enumCategory)
            {
                case BuiltInCategory.OST_Stairs:

                    //楼梯Stairs
                    {
                        ElementId LevelId = null;
                        // Stairs take their level from the base-level parameter instead of
                        // ent.LevelId; the id comes back through the ref argument.
                        Utility.GetPara(ent, BuiltInParameter.STAIRS_BASE_LEVEL_PARAM, ref LevelId);
                        Level levelT = m_doc.GetElement(LevelId) as Level;
                        XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, levelT, ent);
                        // A null node from ExportXml.GetEnitySpecialXml means no XML is written
                        // for this element, and m_level is left as it was.
                        if (xmlEntities == null)
                            return;
                        // Must be set before Get2dXml, which reads m_level.Elevation to make every
                        // height relative to this level.
                        this.m_level = levelT;

                        List<Solid> lstSolid = new List<Solid>();
                        Utility.GetGeoSolid(ent, ref lstSolid);
                        List<Curve> lstCurves = new List<Curve>();
                        // Stair edges are not flattened, so after the shift in Get2dXml each point
                        // keeps its height above the base level; for example an edge at z = 13 ft
                        // on a level at 10 ft is written at 3 ft, before unit conversion.
                        lstCurves = Utility.GetSolidEdges(lstSolid);
                        if (lstCurves.Count == 0)
                            return;

                        Get2dXml(ref lstCurves, "楼梯", xmlEntities, ref xmlData);
                    }
                    break;
                case BuiltInCategory.OST_Furniture:
                case BuiltInCategory.OST_PlumbingFixtures:
                case BuiltInCategory.OST_SpecialityEquipment:
                        {
                            // These three categories share one path and use the element's own
                            // LevelId.
                            Level levelT = ent.Document.GetElement(ent.LevelId) as Level;
                            XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, levelT, ent);
                            if (xmlEntities == null)
                                return;
                            this.m_level = levelT;

                            List<Solid> lstSolid = new List<Solid>();

                            View viewOwn = null;
                            // Looks for the first plan view whose name equals the level name; if
                            // none matches, viewOwn stays null and the geometry is read without a
                            // view.
                            FilteredElementCollector viewCollector = new FilteredElementCollector(this.m_doc);
                            viewCollector.OfClass(typeof(ViewPlan));
                            IList<Element> lstView = viewCollector.ToElements();
                            foreach (ViewPlan view in lstView)
                            {
                                if (view.Name == levelT.Name)
                                {
                                    viewOwn = view;
                                    break;
                                }
                            }

                            List<Curve> lstCurves = new List<Curve>();
                            lstCurves = GetFamilyInstanceCurves(ent,viewOwn);
                            // Flattening to the level elevation and then shifting by minus that
                            // elevation in Get2dXml puts flattened lines and horizontal arcs at
                            // height zero; e.g. a level at 12 ft gives z = 12, then 12 - 12 = 0.
                            ResetCurves(ref lstCurves, levelT.Elevation);
                            if (lstCurves.Count == 0)
                                return;

                            // Only furniture, plumbing fixtures and specialty equipment reach
                            // here, so the name is one of those three labels.
                            string sElementName = GetElementName(enumCategory);
                            Get2dXml(ref lstCurves, sElementName, xmlEntities, ref xmlData);

                        }
                        break;
            }
        }
        #region 内部函数

        /// <summary>
        /// Rewrites lines and horizontal arcs in place so that all their points lie at height dZ;
        /// other curve types, and arcs in other planes, stay as they were.
        /// </summary>
        private void ResetCurves(ref List<Curve> lstCurves, double dZ)
        {
            int nC = lstCurves.Count;
            for (int kk = 0; kk < nC; kk++)
            {
                Curve oC = lstCurves[kk];
                if (oC is Line)
                {
                    XYZ p1 = oC.GetEndPoint(0);
                    XYZ p2 = oC.GetEndPoint(1);
                    p1 = new XYZ(p1.X, p1.Y,dZ);
                    p2 = new XYZ(p2.X, p2.Y,dZ);
                    // A line whose projection is no longer than 0.001 (a vertical edge from
                    // (1,1,0) to (1,1,3) projects to length 0) cannot become a bound line, so the
                    // original 3D line is kept.
                    if (p1.DistanceTo(p2) > 0.001)
                    {
                        Line newLine = Line.CreateBound(p1, p2);
                        lstCurves[kk] = newLine;
                    }
                }
                else if (oC is Arc)
                {
                    Arc oArc = oC as Arc;
                    // Only arcs whose normal is +Z or -Z within 0.001 are flattened; a tilted arc
                    // would not project to an arc.
                    if (oArc.Normal.DistanceTo(XYZ.BasisZ) < 0.001 || oArc.Normal.DistanceTo(-XYZ.BasisZ) < 0.001)
                    {
                        XYZ p1 = oArc.GetEndPoint(0);
                        XYZ p2 = oArc.GetEndPoint(1); 
                        // The normalized parameter 0.5 gives the arc's midpoint, the third point
                        // Arc.Create needs to keep the same bulge and side after flattening.
                        XYZ p3 = oArc.Evaluate(0.5, true);
                        p1 = new XYZ(p1.X, p1.Y, dZ);
                        p2 = new XYZ(p2.X, p2.Y, dZ);
                        p3 = new XYZ(p3.X, p3.Y, dZ);


                        oArc = Arc.Create(p1, p2, p3);
                        lstCurves[kk] = oArc;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a category to the name written on the 2D block; any category not listed falls back
        /// to the default "块".
        /// </summary>
        private string GetElementName(BuiltInCategory enumCategory)
        {
            string sElementName = "块";

            switch (enumCategory)
            {
                case BuiltInCategory.OST_Stairs:
                    sElementName = "楼梯";
                    break;
                case BuiltInCategory.OST_Furniture:
                    sElementName = "家具";
                    break;
                case BuiltInCategory.OST_PlumbingFixtures:
                    sElementName = "卫浴装置";
                    break;
                case BuiltInCategory.OST_SpecialityEquipment:
                    sElementName = "专用设备";
                    break;
                case BuiltInCategory.OST_LightingFixtures:
                    sElementName = "照明设备";
                    break;
                case BuiltInCategory.OST_GenericModel:
                    sElementName = "常规模型";
                    break;
            }
            return sElementName;
        }

        /// <summary>
        /// Builds TCH_REVIT_BLOCK_2D, then a Block_2d child, then one Curve_typeN node per
        /// supported curve, all shifted down by m_level.Elevation.
        /// </summary>
        private void Get2dXml(ref List<Curve> lstCurves, string sElementName, XmlNode xmlEntities, ref LevelEnityXmlData xmlData)
        {
            XmlNode xmlBlock = m_xmlDoc.CreateElement("TCH_REVIT_BLOCK_2D");
            Utility.SetAttribute(m_xmlDoc, xmlBlock, "name", sElementName);
            xmlEntities.AppendChild(xmlBlock);


            XmlNode xmlEle = m_xmlDoc.CreateElement("Block_2d");
            Utility.SetAttribute(m_xmlDoc, xmlEle, "name", "平面几何信息");
            xmlBlock.AppendChild(xmlEle);

            int nCount = 0;
            // The counter grows only for lines, arcs and Hermite splines, so any other curve type
            // is skipped without using a number; a list of Line, NurbSpline, Arc gives Curve_type1
            // for the line and Curve_type2 for the arc.
            foreach (Curve curve in lstCurves)
            {
                if (curve is Line)
                {
                    Autodesk.Revit.DB.Line line = curve as Autodesk.Revit.DB.Line;
                    GetLineXml(line, ++nCount, xmlEle, -m_level.Elevation);
                }
                else if (curve is Arc)
                {
                    Arc arc = curve as Arc;
                    GetArcXml(arc, ++nCount, xmlEle, -m_level.Elevation);

                }
                else if (curve is HermiteSpline)
                {
                    HermiteSpline HerSpine = curve as HermiteSpline;
                    GetHermiteSplineXml(HerSpine, ++nCount, xmlEle, -m_level.Elevation);
                }
            }

        }

        /// <summary>
        /// Same layout as Get2dXml but for faces: planar faces and revolved faces become Geo_typeN
        /// nodes numbered from 1, other face types are skipped, and no height shift is applied.
        /// </summary>
        private void Get3dXml(List<Face> lsFaces, string sElementName, XmlNode xmlEntities, ref LevelEnityXmlData xmlData)
        {

            XmlNode xmlBlock = m_xmlDoc.CreateElement("TCH_REVIT_BLOCK_3D");
            Utility.SetAttribute(m_xmlDoc, xmlBlock, "name", sElementName);
            xmlEntities.AppendChild(xmlBlock);


            XmlNode xmlEle = m_xmlDoc.CreateElement("Block_3d");
            Utility.SetAttribute(m_xmlDoc, xmlEle, "name", "三维几何信息");
            xmlBlock.AppendChild(xmlEle);

            int nCount = 0;

            foreach (Face face in lsFaces)
            {
                if (face is PlanarFace)
                {
                    GetPlanarFaceXml(face as PlanarFace, ++nCount, xmlEle, 0);
                }
                else if (face is RevolvedFace)
                {
                    GetRevolvedFaceXml(face as RevolvedFace, ++nCount, xmlEle, 0);
                }
            }
        }

        /// <summary>
        /// Writes a face's loops as Boundary1, Boundary2 and so on; edge numbering restarts at 1 in
        /// each loop, so node names are unique only within their loop.
        /// </summary>
        private void GetPlanarFaceXml(PlanarFace planFace, int nNum, XmlNode xmlParent, double dOffset)
        {
            XmlNode xmlType = m_xmlDoc.CreateElement("Geo_type" + nNum);
            Utility.SetAttribute(m_xmlDoc, xmlType, "name", "几何类型");
            Utility.SetAttribute(m_xmlDoc, xmlType, "type", "面域");
            xmlParent.AppendChild(xmlType);

           
            int nBoundaryNum = 0;
            // Edges are written with a zero offset, so heights here are absolute model heights.
            foreach (EdgeArray edgeArr in planFace.EdgeLoops)
            {
                ++nBoundaryNum;
                XmlNode xmlBoundary = m_xmlDoc.CreateElement("Boundary" + nBoundaryNum);
                Utility.SetAttribute(m_xmlDoc, xmlBoundary, "name", "边界" + nBoundaryNum);
                xmlType.AppendChild(xmlBoundary);

                int nEdgeNum = 0;
                foreach (Edge edge in edgeArr)
                {   
                    Curve curve = edge.AsCurve();
                    if (curve is Line)
                    {
                        Line line = curve as Line;
                        GetLineXml(line, ++nEdgeNum, xmlBoundary, 0);
                    }
                    else if (curve is Arc)
                    {
                        Arc arc = curve as Arc;
                        // Face edges use the 3D arc writer, which keeps the arc's own normal,
                        // because face loops need not lie in horizontal planes.
                        GetArc3dXml(arc, ++nEdgeNum, xmlBoundary, 0);
                    }
                    else if (curve is HermiteSpline)
                    {
                        HermiteSpline hermite = curve as HermiteSpline;
                        GetHermiteSplineXml(hermite, ++nEdgeNum, xmlBoundary, 0);
                    }                   
                }
            }
        }

        /// <summary>
        /// Writes a revolved face as its axis, its origin, its profile curve and its edge loops.
        /// </summary>
        private void GetRevolvedFaceXml(RevolvedFace revFace, int nNum, XmlNode xmlParent, double dOffset)
        {                        
            XmlNode xmlType = m_xmlDoc.CreateElement("Geo_type" + nNum);
            Utility.SetAttribute(m_xmlDoc, xmlType, "name", "几何类型");
            Utility.SetAttribute(m_xmlDoc, xmlType, "type", "旋转面");
            xmlParent.AppendChild(xmlType);

            XmlNode xmlAxis = m_xmlDoc.CreateElement("Axis");
            Utility.SetAttribute(m_xmlDoc, xmlAxis, "name", "旋转轴");
            XYZ axis = revFace.Axis;
            // The axis is a direction and is written as it is, while the origin below is a point
            // and goes through the unit conversion.
            xmlAxis.InnerText = Utility.XYZtoString(axis);
            xmlType.AppendChild(xmlAxis);

            XmlNode xmlOrigin = m_xmlDoc.CreateElement("Origin");
            Utility.SetAttribute(m_xmlDoc, xmlOrigin, "name", "旋转点");
            XYZ ptCenter = revFace.Origin;
            ptCenter=Unit.CovertFromAPI(m_doc, ptCenter);
            xmlOrigin.InnerText = Utility.XYZtoString(ptCenter);
            xmlType.AppendChild(xmlOrigin);



            Curve pCur = revFace.Curve;
            if (pCur is Line)
            {
                Line line = pCur as Line;
                // The profile curve is numbered 0, so it appears as Curve_type0 directly under the
                // face node, apart from the boundary edges, which start at 1.
                GetLineXml(line, 0, xmlType, 0);
            }
            else if (pCur is Arc)
            {
                Arc arc = pCur as Arc;
                GetArc3dXml(arc, 0, xmlType, 0);
            }
            else if (pCur is HermiteSpline)
            {
                HermiteSpline hermite = pCur as HermiteSpline;
                GetHermiteSplineXml(hermite, 0, xmlType, 0);
            }
            


            int nBoundaryNum = 0;
            // Edge loops are written exactly as in GetPlanarFaceXml.
            foreach (EdgeArray edgeArr in revFace.EdgeLoops)
            {
                ++nBoundaryNum;
                XmlNode xmlBoundary = m_xmlDoc.CreateElement("Boundary" + nBoundaryNum);
                Utility.SetAttribute(m_xmlDoc, xmlBoundary, "name", "边界" + nBoundaryNum);
                xmlType.AppendChild(xmlBoundary);

                int nEdgeNum = 0;
                foreach (Edge edge in edgeArr)
                {
                    Curve curve = edge.AsCurve();
                    if (curve is Line)
                    {
                        Line line = curve as Line;
                        GetLineXml(line, ++nEdgeNum, xmlBoundary, 0);
                    }
                    else if (curve is Arc)
                    {
                        Arc arc = curve as Arc;
                        GetArc3dXml(arc, ++nEdgeNum, xmlBoundary, 0);
                    }
                    else if (curve is HermiteSpline)
                    {
                        HermiteSpline hermite = curve as HermiteSpline;
                        GetHermiteSplineXml(hermite, ++nEdgeNum, xmlBoundary, 0);
                    }                   
                }
            }
        }
       
        /// <summary>
        /// Writes a line as Start_Point and End_Point.
        /// </summary>
        private void GetLineXml(Autodesk.Revit.DB.Line line, int nNum, XmlNode xmlParent, double dOffset)
        {
            XmlNode xmlType = m_xmlDoc.CreateElement("Curve_type" + nNum);
            Utility.SetAttribute(m_xmlDoc, xmlType, "name", "几何类型");
            Utility.SetAttribute(m_xmlDoc, xmlType, "type", "直线");
            xmlParent.AppendChild(xmlType);

            //起点
            XYZ startpoint = line.GetEndPoint(0);
            // dOffset is added to Z before Unit.CovertFromAPI, so the offset must be in the same
            // internal units as the curve.
            startpoint = new XYZ(startpoint.X, startpoint.Y, startpoint.Z + dOffset);
            startpoint = Unit.CovertFromAPI(m_doc, startpoint);
            XmlNode xmlStartPoint = m_xmlDoc.CreateElement("Start_Point");
            Utility.SetAttribute(m_xmlDoc, xmlStartPoint, "name", "起点");
            xmlStartPoint.InnerText = Utility.XYZtoString(startpoint);
            xmlType.AppendChild(xmlStartPoint);

            //终点
            XYZ endpoint = line.GetEndPoint(1);
            endpoint = new XYZ(endpoint.X, endpoint.Y, endpoint.Z + dOffset);
            endpoint = Unit.CovertFromAPI(m_doc, endpoint);
            XmlNode xmlEndPoint = m_xmlDoc.CreateElement("End_Point");
            Utility.SetAttribute(m_xmlDoc, xmlEndPoint, "name", "终点");
            xmlEndPoint.InnerText = Utility.XYZtoString(endpoint);
            xmlType.AppendChild(xmlEndPoint);
        }

        /// <summary>
        /// Writes a plan arc as center, radius and start and end angles; the angles are measured
        /// about +Z, the axis of a flattened plan arc.
        /// </summary>
        private void GetArcXml(Arc arc, int nNum, XmlNode xmlParent, double dOffset)
        {
            XmlNode xmlType = m_xmlDoc.CreateElement("Curve_type" + nNum);
            Utility.SetAttribute(m_xmlDoc, xmlType, "name", "几何类型");
            Utility.SetAttribute(m_xmlDoc, xmlType, "type", "弧线");
            xmlParent.AppendChild(xmlType);

            //圆心
            XmlNode xmlCenter = m_xmlDoc.CreateElement("Center");
            Utility.SetAttribute(m_xmlDoc, xmlCenter, "name", "圆心点");
            XYZ ptCenter = arc.Center;
            // Only the center gets the height offset; angles come from the unshifted points, which
            // is harmless because a height change does not alter an angle measured about Z.
            ptCenter = new XYZ(ptCenter.X, ptCenter.Y, ptCenter.Z + dOffset);
            ptCenter = Unit.CovertFromAPI(m_doc, ptCenter);
            xmlCenter.InnerText = Utility.XYZtoString(ptCenter);
            xmlType.AppendChild(xmlCenter);

            //半径
            double radius = arc.Radius;
            // The radius is a length and is converted like the points, while the angles below are
            // written in radians without conversion.
            radius = Unit.CovertFromAPI(m_doc, radius);
            XmlNode xmlRadius = m_xmlDoc.CreateElement("Radius");
            Utility.SetAttribute(m_xmlDoc, xmlRadius, "name", "半径");
            xmlRadius.InnerText = radius.ToString();
            xmlType.AppendChild(xmlRadius);

            //圆弧起点与终点
            XYZ startpoint = XYZ.Zero;
            XYZ endpoint = XYZ.Zero;
            // The end points come from Utility.GetArcPoints rather than GetEndPoint, so their
            // order follows that helper.
            Utility.GetArcPoints(arc, ref startpoint, ref endpoint);
            XYZ ArcN = XYZ.BasisZ;
            //起始角度
            double dAngleStart = 0;
            XYZ vxyzStart = startpoint - arc.Center;
            // AngleOnPlaneTo gives the angle from +X to the radius vector about the given normal,
            // between 0 and 2π; with the center at the origin and the start at (1,0,0) this is 0,
            // and an end at (0,1,0) gives about 1.5708.
            dAngleStart = XYZ.BasisX.AngleOnPlaneTo(vxyzStart, ArcN);
            XmlNode xmlStartAngle = m_xmlDoc.CreateElement("Start_Angle");
            Utility.SetAttribute(m_xmlDoc, xmlStartAngle, "name", "起始角度");
            xmlStartAngle.InnerText = dAngleStart.ToString();
            xmlType.AppendChild(xmlStartAngle);

            //终止角度
            double dAngleEnd = 0;
            XYZ vxyzEnd = endpoint - arc.Center;
            dAngleEnd = XYZ.BasisX.AngleOnPlaneTo(vxyzEnd, ArcN);
            XmlNode xmlEndAngle = m_xmlDoc.CreateElement("End_Angle");
            Utility.SetAttribute(m_xmlDoc, xmlEndAngle, "name", "终止角度");
            xmlEndAngle.InnerText = dAngleEnd.ToString();
            xmlType.AppendChild(xmlEndAngle);
        }

        /// <summary>
        /// Writes a Hermite spline as its control points only, in order as ControlPoint_1,
        /// ControlPoint_2 and so on; the spline's tangents are not written.
        /// </summary>
        private void GetHermiteSplineXml(HermiteSpline herSpline, int nNum, XmlNode xmlParent, double dOffset)
        {
            //简化处理，始点，控制，终点的连线记录
            XmlNode xmlType = m_xmlDoc.CreateElement("Curve_type" + nNum);
            Utility.SetAttribute(m_xmlDoc, xmlType, "name", "几何类型");
            Utility.SetAttribute(m_xmlDoc, xmlType, "type", "样条曲线");
            xmlParent.AppendChild(xmlType);

            IList<XYZ> lstCtlPoints = herSpline.ControlPoints;
            int nIndex = 0;
            foreach (XYZ point in lstCtlPoints)
            {
                XmlNode xmlCtlPoint = m_xmlDoc.CreateElement("ControlPoint_" + ++nIndex);
                Utility.SetAttribute(m_xmlDoc, xmlCtlPoint, "name", "控制点" + nIndex);              
                // Each point gets the height offset and then the unit conversion, as in
                // GetLineXml.
                XYZ pointNew = new XYZ(point.X, point.Y, point.Z + dOffset);
                pointNew = Unit.CovertFromAPI(m_doc, pointNew);
                xmlCtlPoint.InnerText = Utility.XYZtoString(pointNew);
                xmlType.AppendChild(xmlCtlPoint);
            }
        }

        /// <summary>
        /// Differs from GetArcXml: it adds no height offset, takes the end points straight from the
        /// arc, measures the angles about the arc's own normal, and also writes that normal.
        /// </summary>
        private void GetArc3dXml(Arc arc, int nNum, XmlNode xmlParent, double dOffset)
        {

            XmlNode xmlType = m_xmlDoc.CreateElement("Curve_type" + nNum);
            Utility.SetAttribute(m_xmlDoc, xmlType, "name", "几何类型");
            Utility.SetAttribute(m_xmlDoc, xmlType, "type", "弧线");
            xmlParent.AppendChild(xmlType);

            //圆心
            XmlNode xmlCenter = m_xmlDoc.CreateElement("Center");
            Utility.SetAttribute(m_xmlDoc, xmlCenter, "name", "圆心点");
            XYZ ptCenter = arc.Center;
            ptCenter = Unit.CovertFromAPI(m_doc, ptCenter);
            xmlCenter.InnerText = Utility.XYZtoString(ptCenter);
            xmlType.AppendChild(xmlCenter);

            //半径
            double radius = arc.Radius;
            radius = Unit.CovertFromAPI(m_doc, radius);
            XmlNode xmlRadius = m_xmlDoc.CreateElement("Radius");
            Utility.SetAttribute(m_xmlDoc, xmlRadius, "name", "半径");
            xmlRadius.InnerText = radius.ToString();
            xmlType.AppendChild(xmlRadius);

            //圆弧起点与终点
            XYZ startpoint = arc.GetEndPoint(0);
            XYZ endpoint = arc.GetEndPoint(1);
            XYZ ArcN = arc.Normal;
            //起始角度
            double dAngleStart = 0;
            XYZ vxyzStart = startpoint - arc.Center;
            dAngleStart = XYZ.BasisX.AngleOnPlaneTo(vxyzStart, ArcN);
            XmlNode xmlStartAngle = m_xmlDoc.CreateElement("Start_Angle");
            Utility.SetAttribute(m_xmlDoc, xmlStartAngle, "name", "起始角度");
            xmlStartAngle.InnerText = dAngleStart.ToString();
            xmlType.AppendChild(xmlStartAngle);

            //终止角度
            double dAngleEnd = 0;
            XYZ vxyzEnd = endpoint - arc.Center;
            dAngleEnd = XYZ.BasisX.AngleOnPlaneTo(vxyzEnd, ArcN);
            XmlNode xmlEndAngle = m_xmlDoc.CreateElement("End_Angle");
            Utility.SetAttribute(m_xmlDoc, xmlEndAngle, "name", "终止角度");
            xmlEndAngle.InnerText = dAngleEnd.ToString();
            xmlType.AppendChild(xmlEndAngle);

            //法向量
            XmlNode xmlArcN = m_xmlDoc.CreateElement("Normal");
            Utility.SetAttribute(m_xmlDoc, xmlArcN, "name", "法向量");
            // The normal is a direction, so it is written without unit conversion.
            xmlArcN.InnerText = Utility.XYZtoString(arc.Normal);
            xmlType.AppendChild(xmlArcN);
        }

        /// <summary>
        /// Collects an element's plan curves: curves found at the top level or inside instance
        /// geometry, plus the edges of every face of its solids that points straight up.
        /// </summary>
        private List<Curve> GetFamilyInstanceCurves(Element ent,View view=null)
        {
            List<Curve> lstRvtCurve = new List<Curve>();
            List<Solid> lstSolidY = new List<Solid>();

            Options opt = new Options();
            // With a view set, the geometry is what that view shows, which can include
            // view-specific symbolic curves.
            opt.ComputeReferences = true;
            if (view != null)
            {
                opt.View = view;
            }
            GeometryElement geoEle = ent.get_Geometry(opt);
            foreach (object entGeo in geoEle)
            {
                if (entGeo is Solid)
                {
                    Solid solid = entGeo as Solid;
                    // Solids with no faces and no edges add nothing, so they are not kept.
                    if (solid.Faces.Size != 0 || solid.Edges.Size != 0)
                    {
                        lstSolidY.Add(solid);
                    }
                    continue;
                }

                if (entGeo is GeometryInstance)
                {
                    GeometryInstance geoIns = entGeo as GeometryInstance;
                    // GetInstanceGeometry returns the instance's geometry already placed in model
                    // coordinates, so no further transform is needed here.
                    GeometryElement geoEleIns = geoIns.GetInstanceGeometry();
                    foreach (GeometryObject geoObject in geoEleIns)
                    {
                        if (geoObject is Solid)
                        {
                            Solid solid = geoObject as Solid;
                            if (solid.Faces.Size != 0 || solid.Edges.Size != 0)
                            {
                                lstSolidY.Add(solid);
                            }
                        }
                        else if (geoObject is Curve)
                        {
                            lstRvtCurve.Add(geoObject as Curve);
                        }
                    }
                    continue;
                }
                if (entGeo is Curve)
                {
                    lstRvtCurve.Add(entGeo as Curve);
                }
            }
            foreach (Solid solid in lstSolidY)
            {
                FaceArray faceArray = solid.Faces;
                foreach (Face pFace in faceArray)
                {
                    if (pFace is PlanarFace)
                    {
                        PlanarFace planFace = pFace as PlanarFace;
                        // Only faces whose normal is within 0.001 of +Z are kept; a bottom face
                        // with normal -Z lies 2 away and is skipped, so each horizontal outline is
                        // taken once from its top face.
                        if (planFace.Normal.DistanceTo(XYZ.BasisZ) <= 0.001)
                        {
                            foreach (EdgeArray edgeArr in planFace.EdgeLoops)
                            {
                                foreach (Edge edge in edgeArr)
                                {
                                    lstRvtCurve.Add(edge.AsCurve());
                                }
                            }
                        }
                    }
                }
            }
            return lstRvtCurve;
        }

        /// <summary>
        /// Returns true at the first face that is not planar in any of the solids; an empty list,
        /// or solids with only planar faces, give false.
        /// </summary>
        private bool IsIncludeNotPlanarFace(List<Solid> lstSolid)
        {
            foreach (Solid solid in lstSolid)
            {
                FaceArray faceArray = solid.Faces;
                foreach (Face pFace in faceArray)
                {
                    if (!(pFace is PlanarFace))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
 
        #endregion 内部函数

    }
}
