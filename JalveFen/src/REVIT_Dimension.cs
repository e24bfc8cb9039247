/*
 * Exports a Revit dimension as XML under the container node that ExportXml provides. The public
 * GetXml accepts only Dimension elements, records the level, then builds a TCH_DIMENSION2 node
 * whose DimParameter child holds the shape label, a direction (a plan vector for linear
 * dimensions, a center point and side flag for arc and angular ones), the type's leader length and
 * numbered points. GetDimPoints supplies the points, either by projecting references onto the
 * dimension curve or by rebuilding them from segment origins and values. ModifyDimPoints then
 * offsets them. Every coordinate and length passes through Unit.CovertFromAPI before it is
 * written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;
using ValdeFen;
using Autodesk.Revit.UI;
using System.Xml;

namespace JalveFen
{
    /// <summary>
    /// Entity type for dimensions. Draw is empty, so this class does export work only.
    /// </summary>
    class REVIT_Dimension:REVIT_Entity
    {
        public REVIT_Dimension(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {

        }

        public REVIT_Dimension()
            : base()
        { }
        public override TgType GetEntityType()
        {
            return TgType.eDim;
        }           

        public override void Draw() { }
 

        /// <summary>
        /// Any element that is not a Dimension is ignored without output. m_level is set from the
        /// dimension view's GenLevel before the private overload runs, because that overload passes
        /// m_level to GetEnitySpecialXml.
        /// </summary>
        public override void GetXml(Element ent,ref LevelEnityXmlData xmlData)
        {
            Dimension dim = ent as Dimension;
            if (dim != null)
            {
                m_level = dim.View.GenLevel;
                GetXml(dim,ref xmlData);
            }
        }
       
 
        void GetXml(Dimension dim,ref LevelEnityXmlData xmlData)
        {
            // If no container node comes back for this element, nothing is written.
            XmlNode entSpecialXml = ExportXml.GetEnitySpecialXml(ref xmlData,m_level, dim);
            if (entSpecialXml == null)
            {
                return;
            }

            XmlNode conDimNode = m_xmlDoc.CreateElement("TCH_DIMENSION2");
            Utility.SetAttribute(m_xmlDoc, conDimNode, "name", "连续标注");

            // Points are collected first. On failure the method returns before conDimNode is
            // attached, so no partial XML is left behind.
            List<XYZ> lstPts = new List<XYZ>();
            if (!GetDimPoints(dim, ref lstPts))
                return;

            XmlNode dimParaNode = m_xmlDoc.CreateElement("DimParameter");
            Utility.SetAttribute(m_xmlDoc, dimParaNode, "name", "连续标注参数");
            conDimNode.AppendChild(dimParaNode);

            XmlNode dimTypeNode = m_xmlDoc.CreateElement("DimType");
            Utility.SetAttribute(m_xmlDoc, dimTypeNode, "name", "标注类型");
            Curve curve = dim.Curve;
            DimensionShape dimShape = dim.DimensionShape;
            // GetDimPoints has already rejected every shape except Linear, Arc and Angular, so the
            // final else branch here only handles Angular.
            if(dimShape == DimensionShape.Linear)
            {
                dimTypeNode.InnerText = "直线标注";
            }
            else if(dimShape == DimensionShape.Arc)
            {
                dimTypeNode.InnerText = "弧长标注";
            }
            else
            {
                dimTypeNode.InnerText = "角度标注";
            }
            dimParaNode.AppendChild(dimTypeNode);


            if (dimShape == DimensionShape.Linear)
            {
                // BasisY is only a starting value. GetLineDimDirection overwrites it before it
                // returns true, and on false the method returns without attaching anything.
                XYZ vtDir = XYZ.BasisY;
                if (!GetLineDimDirection(dim, lstPts, ref vtDir))
                    return;

                XmlNode dimDirNode = m_xmlDoc.CreateElement("DimDirection");
                Utility.SetAttribute(m_xmlDoc, dimDirNode, "name", "标注方向");
                dimDirNode.InnerText = Utility.XYZtoString(vtDir);
                dimParaNode.AppendChild(dimDirNode);
              
            }
            else
            {
                // In the arc and angular branch the curve is used as an Arc. Its center is lifted
                // to the Z of the first point so it lies in the plane of the points.
                Arc curArc = curve as Arc;
                XYZ ptCenter = curArc.Center;
                ptCenter = new XYZ(ptCenter.X, ptCenter.Y, lstPts[0].Z);
                ptCenter = Unit.CovertFromAPI(m_doc, ptCenter);
                XmlNode dimCenterNode = m_xmlDoc.CreateElement("DimCenter");
                Utility.SetAttribute(m_xmlDoc, dimCenterNode, "name", "标注圆心点");
                dimCenterNode.InnerText = Utility.XYZtoString(ptCenter);
                dimParaNode.AppendChild(dimCenterNode);

                int nDir = 0;// 0为圆心方向，1为反方向
                // lstPts has already been shifted by ModifyDimPoints. With curve radius 10 and a
                // raw first point at distance 8 from the center, the shift leaves it at 6, which
                // is less than 10, so the flag is 1. A raw distance of 12 moves out to 14, giving
                // 0. This assumes the center and points share a Z.
                double dimRadius = GetDimRadius(dim, lstPts);
                if (dimRadius < curArc.Radius)
                {
                    nDir = 1;
                }

                XmlNode dimDirNode = m_xmlDoc.CreateElement("DimDirection");
                Utility.SetAttribute(m_xmlDoc, dimDirNode, "name", "标注方向");
                Utility.SetAttribute(m_xmlDoc, dimDirNode, "comment", "0为圆心方向1为反方向");
                dimDirNode.InnerText = nDir.ToString();
                dimParaNode.AppendChild(dimDirNode);
            }

            XmlNode dimLeadLenNode = m_xmlDoc.CreateElement("DimLeadLen");
            Utility.SetAttribute(m_xmlDoc, dimLeadLenNode, "name", "引线长度");
            // Stays 0 if Utility.GetPara does not find the type parameter. It is converted from
            // internal units like every written coordinate.
            double leadLen = 0;
            Element dimType = m_doc.GetElement(dim.GetTypeId());
            Utility.GetPara(dimType, BuiltInParameter.LINEAR_DIM_LEADER_LENGTH, ref leadLen);
            leadLen = Unit.CovertFromAPI(m_doc, leadLen);
            dimLeadLenNode.InnerText = leadLen.ToString();
            dimParaNode.AppendChild(dimLeadLenNode);

            // i is incremented before it is used in the name, so points are written as Point_1,
            // Point_2 and so on, in list order.
            int i = 0;
            foreach (XYZ ptDim in lstPts)
            {
                i++;
                XYZ ptNew = ptDim;
                string ptName = "Point_";
                ptName += i;
                XmlNode ptNode = m_xmlDoc.CreateElement(ptName);
                ptNew = Unit.CovertFromAPI(m_doc, ptNew);
                ptNode.InnerText = Utility.XYZtoString(ptNew);
                dimParaNode.AppendChild(ptNode);
            }

            // Appended last, so every early return above leaves the container unchanged.
            entSpecialXml.AppendChild(conDimNode);
        }

        /// <summary>
        /// Resolves a reference to geometry. Grids and model lines give their curve directly. Walls
        /// fall back to their location curve when the reference yields no geometry. All other
        /// elements use GetGeometryObjectFromReference. The result can be null.
        /// </summary>
        GeometryObject GetReferenceGeometryObject(Dimension dim, Reference refEnt)
        {
            
            Element ent = dim.Document.GetElement(refEnt.ElementId);
            GeometryObject geoRet = null;
            if (ent is Grid)
            {
                Grid grid = ent as Grid;
                geoRet = grid.Curve;
            }
            else if (ent is ModelLine)
            {
                ModelLine line = ent as ModelLine;
                geoRet = line.GeometryCurve;
            }
            else if (ent is FamilyInstance)
            {
                geoRet = ent.GetGeometryObjectFromReference(refEnt);
            }
            else if(ent is Wall)
            {
                LocationCurve loc = ent.Location as LocationCurve;
                geoRet = ent.GetGeometryObjectFromReference(refEnt);
                if (geoRet == null && loc != null)
                    geoRet = loc.Curve;
            }
            else
            {
                geoRet = ent.GetGeometryObjectFromReference(refEnt);
            }
            return geoRet;
        }

        /// <summary>
        /// Used when the dimension has no segments. A planar face is projected onto the dimension
        /// curve through its origin. A line or linear edge is projected through its start point. A
        /// null geometry is skipped. A non-line curve or a failed projection ends the loop.
        /// </summary>
        bool GetSingleDimPoints(Dimension dim,ref List<XYZ> lstPts)
        {
            Curve curve = dim.Curve;
            lstPts.Clear();
            ReferenceArray aRef = dim.References;
            foreach (Reference refEnt in aRef)
            {
                GeometryObject geo = GetReferenceGeometryObject(dim, refEnt);
           
                if (geo == null)
                    continue;
                if (geo is PlanarFace)
                {
                    PlanarFace plane = geo as PlanarFace;
                    XYZ ptOrigin = plane.Origin;
                    IntersectionResult result = curve.Project(ptOrigin);
                    if(result == null)
                        break;
                    lstPts.Add(result.XYZPoint);
                }
                else if (geo is Edge || geo is Curve)
                {
                    Curve refLine = null;
                    if (geo is Edge)
                    {
                        Edge edge = geo as Edge;
                        refLine = edge.AsCurve();
                    }
                    else
                    {
                        refLine = geo as Curve;
                    }
                  

                     if(!(refLine is Line))
                        break;

                     XYZ ptEnd = refLine.GetEndPoint(0);
                     IntersectionResult result = curve.Project(ptEnd);
                     if (result == null)
                         break;
                    lstPts.Add(result.XYZPoint);
                }
            }

            // Succeeds only with exactly one point per reference. For example, 3 references that
            // yield 2 points clear the list and return false.
            if (lstPts.Count == aRef.Size)
            {
                ModifyDimPoints(dim, ref lstPts);
                return true;
            }
            lstPts.Clear();
            return false;
        }

        /// <summary>
        /// Returns the distance from the arc center to the first point, with the center moved to
        /// that point's Z. It returns 0 for a straight curve. For arcs the list must not be empty.
        /// </summary>
        double GetDimRadius(Dimension dim, List<XYZ> lstPts)
        {
            Curve curve = dim.Curve;
            if (curve is Line)
                return 0.0;
            Arc curArc = curve as Arc;
            XYZ ptCenter = curArc.Center;
        
            ptCenter = new XYZ(ptCenter.X, ptCenter.Y, lstPts[0].Z);

            return ptCenter.DistanceTo(lstPts[0]);
        }

        /// <summary>
        /// Linear case: each point moves along the direction from GetLineDimDirection by the type's
        /// leader length, and the list is left untouched if no direction is found. Arc case: each
        /// point moves toward the unadjusted arc center by the curve radius minus the first point's
        /// distance.
        /// </summary>
        void ModifyDimPoints(Dimension dim,ref List<XYZ> lstPts)
        {
            List<XYZ> lstDimPts = new List<XYZ>();
            double dimTextGap = 0;
            Element dimType = dim.Document.GetElement(dim.GetTypeId());
            Utility.GetPara(dimType, BuiltInParameter.LINEAR_DIM_LEADER_LENGTH, ref dimTextGap);
            Curve curve = dim.Curve;
            if(curve is Line)
            {
                XYZ vtDir = null;
                if (!GetLineDimDirection(dim, lstPts, ref vtDir))
                     return;
                foreach (XYZ pt in lstPts)
                {
                    lstDimPts.Add(pt + vtDir * dimTextGap);
                    
                }
                // Replacing the list through the ref parameter is how callers see the shifted
                // points.
                lstPts = lstDimPts;
            }
            else
            {
                double dimRadius = GetDimRadius(dim, lstPts);
                Arc curArc = curve as Arc;
                // With curve radius 10 and the first point at 8, this gives 2, so points move 2
                // toward the center. A first point at 12 gives -2, so points move 2 away from it.
                double dPolor = curArc.Radius - dimRadius;
                XYZ ptCenter = curArc.Center;
                foreach(XYZ pt in lstPts)
                {
                    XYZ vtDir = ptCenter - pt;
                    vtDir = vtDir.Normalize();
                    lstDimPts.Add(pt + vtDir * dPolor);
                }
                lstPts = lstDimPts;
            }
        }
        /// <summary>
        /// A dimension with no segments is resolved through its references. Otherwise each segment
        /// origin is treated as the middle of its segment, and the segment ends lie half its value
        /// to either side.
        /// </summary>
        bool GetDimPoints(Dimension dim, ref List<XYZ> lstPts)
        {
            DimensionShape shape = dim.DimensionShape;
            if (shape != DimensionShape.Linear 
                && shape != DimensionShape.Arc 
                && shape != DimensionShape.Angular)
                return false;
            if (dim.NumberOfSegments == 0)
                return GetSingleDimPoints(dim, ref lstPts);
            lstPts.Clear();

            DimensionSegmentArray aSegments = dim.Segments;
            List<double> lstSize = new List<double>();
            List<XYZ> lstOri = new List<XYZ>();
            foreach (DimensionSegment seg in aSegments)
            {
                double? dSegPara = seg.Value;
                lstOri.Add(seg.Origin);
                lstSize.Add(dSegPara.Value);
            }
            foreach (Reference refDim in dim.References)
            {
                Element refEnt = m_doc.GetElement(refDim.ElementId);
                GeometryObject refGeo = refEnt.GetGeometryObjectFromReference(refDim);
            }
            // At least two origins are needed to derive the direction.
            if (lstOri.Count < 2)
                return false;
            if (shape == DimensionShape.Linear)
            {
                // The first point is the start of segment 0; each origin then adds its segment's
                // end. Example: origins at x=5 and x=15, each with value 10, give direction +X and
                // points at 0, 10 and 20.
                XYZ vtDir = lstOri[1] - lstOri[0];
                vtDir = vtDir.Normalize();
                lstPts.Add(lstOri[0] - vtDir * lstSize[0] * 0.5);
                int i = 0;
                foreach (XYZ ptOri in lstOri)
                {
                    lstPts.Add(ptOri + vtDir * lstSize[i] * 0.5);
                    i++;
                }
            }
            else
            {
                // Three origins are needed to tell which way the segments run around the center.
                if (lstOri.Count < 3)
                    return false;
                Arc arc = dim.Curve as Arc;
                XYZ ptCenter = arc.Center;
                ptCenter = new XYZ(ptCenter.X, ptCenter.Y, lstOri[0].Z);
                XYZ vt1 = lstOri[0] - ptCenter;
                XYZ vt2 = lstOri[1] - ptCenter;
                XYZ vt3 = lstOri[2] - ptCenter;
                // AngleOnPlaneTo measures counterclockwise about Z. For origins at 30°, 60° and
                // 90°, the angles are 30+30 = 60, so bCCW becomes false. For 90°, 60° and 30°, the
                // angles are 330+330 ≠ 300, so it stays true.
                double angle1 = vt1.AngleOnPlaneTo(vt2, XYZ.BasisZ);
                double angle2 = vt2.AngleOnPlaneTo(vt3, XYZ.BasisZ);
                double angle3 = vt1.AngleOnPlaneTo(vt3, XYZ.BasisZ);
                bool bCCW = true;
                if (Math.Abs(angle1 + angle2 - angle3) < 0.001)
                {
                    bCCW = false;
                }

                // The distance of the first origin from the center is used to place every point.
                double radian = ptCenter.DistanceTo(lstOri[0]);
               
                int i = 0;
                foreach (XYZ pt in lstOri)
                {
                    double newAngle = 0;
                    // Arc values are lengths and are divided by the radius to get an angle.
                    // Angular values are already angles. Example: length 5 at radius 10 gives 0.5
                    // rad, so the segment ends lie 0.25 rad on each side of its origin.
                    if (shape == DimensionShape.Arc)
                    {
                        newAngle = lstSize[i] / radian;
                    }
                    else
                    {
                        newAngle = lstSize[i];
                    }
                    XYZ newvt = (lstOri[i] - ptCenter).Normalize();
                    if (bCCW)
                    {
                        // The first origin also adds the start of segment 0, rotated back by half
                        // its angle. Each origin then adds its end rotated forward, so n origins
                        // give n+1 points.
                        if (i == 0)
                        {
                            vt1 = Utility.RotateBy(newvt, XYZ.BasisZ, newAngle * 0.5);
                            lstPts.Add(ptCenter + vt1 * radian);
                        }
                        newvt = Utility.RotateBy(newvt, XYZ.BasisZ, -newAngle * 0.5);
                        lstPts.Add(ptCenter + newvt * radian);
                    }
                    else
                    {
                        if (i == 0)
                        {
                            vt1 = Utility.RotateBy(newvt, XYZ.BasisZ, -newAngle * 0.5);
                            lstPts.Add(ptCenter + vt1 * radian);
                        }
                        newvt = Utility.RotateBy(newvt, XYZ.BasisZ, newAngle * 0.5);
                        lstPts.Add(ptCenter + newvt * radian);
                    }
                    i++;
                }
                
            }

            // Segmented results receive the same offset as single-reference results.
            ModifyDimPoints(dim, ref lstPts);
            return true;  
        }

        /// <summary>
        /// Takes the direction from the first reference that yields a planar face or a straight
        /// line. The vector runs in plan from the point projected onto the dimension curve toward
        /// that geometry. Returns false if the loop ends without finding one.
        /// </summary>
        bool GetSingleLineDimDirection(Dimension dim,ref XYZ vtDir)
        {

            Curve curve = dim.Curve;
            ReferenceArray aRef = dim.References;
            foreach (Reference refEnt in aRef)
            {
                GeometryObject geo = GetReferenceGeometryObject(dim, refEnt);

                if (geo == null)
                    continue;
                if (geo is PlanarFace)
                {
                    PlanarFace plane = geo as PlanarFace;
                    XYZ ptOrigin = plane.Origin;
                    IntersectionResult result = curve.Project(ptOrigin);
                    if (result == null)
                        break;
                    XYZ ptProj = result.XYZPoint;
                    // Copying Z from the projection keeps the vector horizontal.
                    XYZ ptNew = new XYZ(ptOrigin.X, ptOrigin.Y, ptProj.Z);
                    vtDir = ptNew - ptProj;
                    vtDir = vtDir.Normalize();
                    return true;
                }
                else if (geo is Edge || geo is Curve)
                {
                    Curve refLine = null;
                    if (geo is Edge)
                    {
                        Edge edge = geo as Edge;
                        refLine = edge.AsCurve();
                    }
                    else
                    {
                        refLine = geo as Curve;
                    }


                    if (!(refLine is Line))
                        break;

                    XYZ ptEnd0 = refLine.GetEndPoint(0);
                    XYZ ptEnd1 = refLine.GetEndPoint(1);
                    IntersectionResult result0 = curve.Project(ptEnd0);
                    IntersectionResult result1 = curve.Project(ptEnd1);
                    
                    XYZ ptSel = result0.XYZPoint;
                    // The endpoint farther from the dimension line is used, so the vector points
                    // along the referenced line away from the dimension.
                    if(ptEnd0.DistanceTo(result0.XYZPoint)< ptEnd1.DistanceTo(result1.XYZPoint))
                    {
                        ptEnd0 = ptEnd1;
                        ptSel = result1.XYZPoint;
                    }
                    XYZ ptNew = new XYZ(ptEnd0.X,ptEnd0.Y,ptSel.Z);
                    vtDir = ptNew - ptSel;
                    vtDir = vtDir.Normalize();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Needs at least one point in lstDimPts. The curve direction is first rotated 90° about Z
        /// at that point, so a dimension along X gives Y. That value is left in vtDir only on the
        /// no-segment path, where GetSingleLineDimDirection replaces it on success.
        /// </summary>
        bool GetLineDimDirection(Dimension dim,List<XYZ> lstDimPts, ref XYZ vtDir)
        {

            Curve curve = dim.Curve;
            Line line = curve as Line;
            if (line == null)
                return false;
            XYZ vtDirection = line.Direction;
            int index = 0;
            double radian = 90.0 * (Math.PI / 180.0);
            XYZ ptOri = lstDimPts[index];
            Transform trans = Transform.CreateRotationAtPoint(XYZ.BasisZ, radian, ptOri);
            XYZ ptDir = ptOri + vtDirection*10.0;
            ptDir = Utility.TransformPoint(ptDir, trans);
            ptDir -= ptOri;
            ptDir = ptDir.Normalize();
            vtDir = ptDir;

            // For segmented dimensions, the first reference's bounding box in the dimension's view
            // is flattened to Z=0. Both corners are projected onto an unbound line through the
            // first point along the dimension.
            if (dim.NumberOfSegments == 0)
                return GetSingleLineDimDirection(dim, ref vtDir);
            vtDir = null;
            ReferenceArray aRef = dim.References;
            if (aRef.Size == 0 || lstDimPts.Count == 0 )
                return false;

             Element refEnt = m_doc.GetElement(aRef[0].ElementId);
           if(refEnt == null)
                return false;
            BoundingBoxXYZ box = refEnt.get_BoundingBox(dim.View);
            if (box == null)
                return false;
            XYZ ptMin = box.Min;
            XYZ ptMax = box.Max;
            XYZ ptLine = lstDimPts[0];
            Line lineProj = Line.CreateUnbound(new XYZ(ptLine.X, ptLine.Y, 0), vtDirection);
            ptMin = new XYZ(ptMin.X, ptMin.Y, 0);
            ptMax = new XYZ(ptMax.X, ptMax.Y, 0);

            IntersectionResult interMin = lineProj.Project(ptMin);
            IntersectionResult interMax = lineProj.Project(ptMax);
            if ((interMin == null) && (interMax == null))
                return false;
            XYZ projMin = interMin.XYZPoint;
            XYZ projMax = interMax.XYZPoint;
            double dMin = projMin.DistanceTo(ptMin);
            double dMax = projMax.DistanceTo(ptMax);
            // The corner farther from the line sets the direction. Example: a line along X at y=0
            // with box corners (0,2) and (4,5) gives distances 2 and 5, so the max corner wins and
            // the direction is +Y.
            if (dMin > dMax)
            {
                XYZ vtNew = ptMin - projMin;
                vtDir = vtNew.Normalize();
            }
            else
            {
                XYZ vtNew = ptMax - projMax;
                vtDir = vtNew.Normalize();
            }
            return true;
        }
    }
}
