/*
 * Places a pipe-accessory family instance at a point read from the element's XML and splices it
 * into the two pipes that meet there. Draw finds the pipes in m_lstOther whose ends touch the
 * point and picks a family type by nominal diameter through FindValveType. It then creates the
 * instance inside one transaction and calls UpdateLink, which rotates the instance along the
 * pipes, trims both pipes back to its connectors and connects them. BreakPipe works on the
 * XML-side pipe objects, splitting the one pipe whose interior passes through the point; this
 * yields the two pipe ends that FindPipe looks for. Any exception in Draw rolls back the whole
 * transaction.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Xml;

namespace JalveFen
{
	/// <summary>
	/// 管道附件类是管道类作为输入的。
	/// </summary>
    class REVIT_PipeValve : REVIT_Entity
    {
        public REVIT_PipeValve(Autodesk.Revit.UI.UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
        }

        public REVIT_PipeValve() : base()
        {
        }

        public override TgType GetEntityType()
        {
            return TgType.ePipeValve;
        }

        /// <summary>
        /// Does nothing unless exactly two pipes end at the point, and the first pipe's diameter
        /// alone chooses the type. If UpdateLink returns early, the instance is still committed,
        /// possibly unrotated and unconnected.
        /// </summary>
        public override void Draw()
        {
            Transaction trans = null;
            try
            {
                string strLocPt = Utility.GetValueFromXml(m_xml, "Center_point");
                XYZ ptLoc = Utility.GetptFormXml(strLocPt, m_doc);
                List<ElementId> lstPipe = this.FindPipe(ptLoc);
                int size = lstPipe.Count;
                // Zero, one, or three or more touching pipes leave the model unchanged, because no
                // transaction has been opened yet.
                if (size != 2)
                {
                    return;
                }
                Pipe pipe = m_doc.GetElement(lstPipe[0]) as Pipe;
                double dDn = pipe.Diameter;
                FamilySymbol typeSymbol = this.FindValveType(dDn);
                if (typeSymbol == null)
                {
                    return;
                }
                // One transaction covers both the placement and every pipe edit in UpdateLink, so
                // a failure in any of them also undoes the new instance.
                trans = new Transaction(m_doc, "Create pipeValve");
                trans.Start();
                FamilyInstance ins = m_doc.Create.NewFamilyInstance(ptLoc, typeSymbol, m_level, StructuralType.NonStructural);
                this.UpdateLink(lstPipe, ptLoc, ins);

                trans.Commit();
            }
            catch (Exception)
            {
                // trans is still null when the failure came from the lookups that run before the
                // transaction is created.
                if (trans != null)
                {
                    trans.RollBack();
                }
                return;
            }
        }

        /// <summary>
        /// Splits the first horizontal or vertical pipe whose interior contains the center point. A
        /// new REVIT_Pipe from the old start to the point is appended to arrPipe, and the old
        /// object is shortened in place to run from the point to its old end. A pipe that already
        /// ends at the point is not split.
        /// </summary>
        public void BreakPipe(ArrayList arrPipe)
        {
            // 暂时先不管是否管道连接点
            string strLocPt = Utility.GetValueFromXml(m_xml, "Center_point");
            XYZ ptLoc = Utility.GetptFormXml(strLocPt, m_doc);
            REVIT_Pipe objBreak = null;
            foreach (REVIT_Pipe obj in arrPipe)
            {
                XYZ ptS = obj.m_ptS;
                XYZ ptE = obj.m_ptE;
                XYZ ptVec = ptE - ptS;
                ptVec = ptVec.Normalize();
                // Only pipes lying in a horizontal plane (direction nearly perpendicular to Z) or
                // running straight up or down are considered; sloped pipes are skipped.
                if (Math.Abs(ptVec.DotProduct(XYZ.BasisZ)) < 0.001 || ptVec.DistanceTo(XYZ.BasisZ) < 0.001 || ptVec.DistanceTo(-XYZ.BasisZ) < 0.001)
                {
                    bool bFindLine = true;
                    Line line = null;
                    try
                    {
                        // CreateBound throws for degenerate endpoints such as a coincident start
                        // and end; such a pipe is skipped instead of aborting the search.
                        line = Line.CreateBound(ptS, ptE);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    
                    IntersectionResult res = line.Project(ptLoc);
                    // Project gives the closest point on the bounded line, so a distance under
                    // 0.001 means the point lies on the segment.
                    if (res != null && res.Distance < 0.001)
                    {
                        // A point at either end needs no split, since the pipe already ends there.
                        if (ptS.DistanceTo(ptLoc) <= 0.001 || ptE.DistanceTo(ptLoc) <= 0.001) 
                        {
                            bFindLine = false;
                        }
                    }
                    else
                    {
                        bFindLine = false;
                    }

                    if (bFindLine)
                    {
                        objBreak = obj;
                        // Only the first matching pipe is split, and arrPipe is changed only after
                        // leaving this loop, so the enumeration is not disturbed.
                        break;
                    }
                }
            }

            if (objBreak == null)
            {
                return;
            }

            //产生第一个管道
            XYZ farPt1 = objBreak.m_ptS;
            // The new pipe keeps the old start, while both end-point nodes of its XML get the
            // split point and its midpoint is recomputed. Points are converted out of API units
            // before being written, so the midpoint is computed in converted units.
            XYZ nearPt1 = ptLoc;
            farPt1 = Unit.CovertFromAPI(m_doc, farPt1);
            nearPt1 = Unit.CovertFromAPI(m_doc, nearPt1);
            // A deep clone, so editing it leaves the original pipe's XML untouched.
            XmlNode xml = objBreak.m_xml.CloneNode(true);
            XmlNode epNode = xml.SelectSingleNode("Position//End_point1");
            epNode.InnerText = Utility.XYZtoString(nearPt1);
            epNode = xml.SelectSingleNode("Position//End_point2");
            epNode.InnerText = Utility.XYZtoString(nearPt1);
            XYZ ptmid = (farPt1 + nearPt1) * (0.5);
            XmlNode midNode = xml.SelectSingleNode("Position//Mid_point");
            midNode.InnerText = Utility.XYZtoString(ptmid);
            // The new object is built from the edited XML and initialized before it joins arrPipe.
            REVIT_Pipe objNew = new REVIT_Pipe(m_app, m_level, xml);
            objNew.Initialize();
            arrPipe.Add(objNew);

            //产生第二个管道
            farPt1 = ptLoc;
            nearPt1 = objBreak.m_ptE;
            farPt1 = Unit.CovertFromAPI(m_doc, farPt1);
            nearPt1 = Unit.CovertFromAPI(m_doc, nearPt1);
            epNode = objBreak.m_xml.SelectSingleNode("Position//Start_point1");
            epNode.InnerText = Utility.XYZtoString(farPt1);
            epNode = objBreak.m_xml.SelectSingleNode("Position//Start_point2");
            epNode.InnerText = Utility.XYZtoString(farPt1);
            ptmid = (farPt1 + nearPt1) * (0.5);
            midNode = objBreak.m_xml.SelectSingleNode("Position//Mid_point");
            midNode.InnerText = Utility.XYZtoString(ptmid);
            // m_ptS takes the unconverted API point, the same units FindPipe and this method use
            // when comparing with ptLoc; m_ptE stays as it was.
            objBreak.m_ptS = ptLoc;

            return;
        }

        /// <summary>
        /// Returns the family type to place for pipe diameter dDn, or null when the family cannot
        /// be loaded or has no types; the equipment name in the XML chooses which family path is
        /// used.
        /// </summary>
        private FamilySymbol FindValveType(double dDn)
        {
            string strEquipName = Utility.GetValueFromXml(m_xml, "Equip_name");
            string strTypePath = Utility.PIPE_VALVE_RFA_PATH;
            // An equipment name containing the marker text switches to the second family path; a
            // missing name keeps the default.
            if (strEquipName != null && strEquipName.IndexOf("水流指示器") != -1)
            {
                strTypePath = Utility.PIPE_VALVE_RFA_PATH1;
            }
            //1.find is have type
            string  strTypeSymbolName = strTypePath;
            // The family name is taken as the path with its last extension removed; with no dot
            // the whole path is used.
            int nSuffix = strTypePath.LastIndexOf('.');
            if (nSuffix != -1) 
            {
                strTypeSymbolName = strTypePath.Substring(0, nSuffix);
            }
            
            bool isHaveType = false;
            FilteredElementCollector colletor = new FilteredElementCollector(m_doc);
		    colletor.OfClass(typeof(Family));
		    foreach(Family fam in colletor)
		    {
                if (fam.Name == strTypeSymbolName)
                {
                    isHaveType = true;
                    break;
                }
		    }

            // The family is loaded only when no family of that name exists in the document yet.
            if (!isHaveType)
            {
                if (!Utility.LoadFamily(m_doc, strTypePath, false))
                {
                    return null;
                }
            }
            
            
            //2.find most suitable type
            Dictionary<double, FamilySymbol> dirTypeFam = new Dictionary<double, FamilySymbol>();
            FilteredElementCollector col = new FilteredElementCollector(m_doc);
            col.OfClass(typeof(FamilySymbol));
		    foreach(FamilySymbol fam in col)
		    {
                // Types are keyed by their nominal-diameter parameter, so of two types with the
                // same value only the one visited last remains.
                if (fam.Family.Name.CompareTo(strTypeSymbolName) == 0)
                {
                    double nSizeDn = 0.0;
                    Utility.GetPara(fam, "公称直径", ref nSizeDn);
                    dirTypeFam[nSizeDn] = fam;
                }
		    }
            if (dirTypeFam.Count == 0)
            {
                return null;
            }

            FamilySymbol mostSuitableType = null;
            // Takes the first entry visited whose diameter reaches dDn, allowing 0.001 of
            // tolerance. If none does, the last entry visited is returned. The entries are
            // visited in ascending order of diameter.
            List<KeyValuePair<double, FamilySymbol>> lstPair = new List<KeyValuePair<double, FamilySymbol>>(dirTypeFam);
            lstPair.Sort((a, b) => a.Key.CompareTo(b.Key));
            foreach (KeyValuePair<double, FamilySymbol> pair in lstPair)
		    {
                mostSuitableType = pair.Value;
                double dSymbolValue = 0.0;
                Utility.GetPara(pair.Value, "公称直径", ref dSymbolValue);
                // Example: types of 0.05, 0.08 and 0.10 with dDn 0.0656 give 0.08; with dDn 0.2
                // none qualifies and 0.10, the largest, is returned.
                if (dSymbolValue + 0.001 > dDn)
                {
                    break;
                }
		    }

            return mostSuitableType;
        }

        /// <summary>
        /// Aligns the placed valve with the pipes, pulls each pipe's end at the point back to the
        /// nearer valve connector, and connects each pair. Both pipes must pass CanLayValve, and
        /// the orientation is taken from the first pipe alone.
        /// </summary>
        private void UpdateLink(List<ElementId> lstPipe, XYZ ptLoc, FamilyInstance famValve)
        {
            if (!this.CanLayValve(lstPipe)) 
            {
                return;
            }
            
            Pipe pipe1 = m_doc.GetElement(lstPipe[0]) as Pipe;
            LocationCurve pipeCurveLoc1 = pipe1.Location as LocationCurve;
            Curve pipeCurve1 = pipeCurveLoc1.Curve;
            XYZ ptv1_S = pipeCurve1.GetEndPoint(0);
            XYZ ptv1_E = pipeCurve1.GetEndPoint(1);
            XYZ ptVZ1 = ptv1_E - ptv1_S;
            ptVZ1 = ptVZ1.Normalize();
            // For a horizontal pipe the valve turns about a vertical axis through the point by the
            // smaller of the angles from the X axis to the pipe direction and to its reverse.
            // Example: a pipe along +Y gives π/2 and 3π/2, so the valve turns by π/2.
            if (Math.Abs(ptVZ1.DotProduct(XYZ.BasisZ)) < 0.001)
            {
                double dAngle1 = XYZ.BasisX.AngleOnPlaneTo(ptVZ1, XYZ.BasisZ);
                double dAngle2 = XYZ.BasisX.AngleOnPlaneTo(-ptVZ1, XYZ.BasisZ);
                dAngle1 = Utility.AngleIn2PI(dAngle1);
                dAngle2 = Utility.AngleIn2PI(dAngle2);
                double dAnge = dAngle1;
                if (dAngle1 > dAngle2)
                {
                    dAnge = dAngle2;
                }
                Line axis = Line.CreateBound(ptLoc, ptLoc + XYZ.BasisZ);
                ElementTransformUtils.RotateElement(m_doc, famValve.Id, axis, dAnge);
            }
            else
            {
                // Otherwise the pipe is vertical, since CanLayValve admits nothing else, and the
                // valve is given a quarter turn about a Y-direction axis through the point.
                Line axis = Line.CreateBound(ptLoc, ptLoc + XYZ.BasisY);
                ElementTransformUtils.RotateElement(m_doc, famValve.Id, axis, Math.PI * 0.5);
            }

            ConnectorSet cons = famValve.MEPModel.ConnectorManager.Connectors;
            int nIndex = -1;
            XYZ pt1 = null;
            XYZ pt2 = null;
            // Takes the first two valve connectors lying on the pipe axis through the point. The
            // direction from the connector to the point must equal the pipe direction or its
            // reverse, or be zero when the connector sits on the point itself.
            foreach (Connector con in cons)
            {
                XYZ ptvv = ptLoc - con.Origin;
                ptvv = ptvv.Normalize();
                if (ptvv.GetLength() <= 0.001 || ptvv.DistanceTo(ptVZ1) <= 0.001 || ptvv.DistanceTo(-ptVZ1) <= 0.001)
                {
                    nIndex ++;
                    if (nIndex == 0)
                    {
                        pt1 = con.Origin;
                    }
                    else
                    {
                        pt2 = con.Origin;
                        break;
                    }
                }
            }

            // With fewer than two such connectors the valve stays placed and rotated, but no pipe
            // is trimmed or connected.
            if (pt1 == null ||  pt2 == null)
            {
                return;
            }
            

            XYZ p1 = XYZ.Zero;
            XYZ p2 = XYZ.Zero;

            Connector famConP1 = null;
            Connector famConP2 = null;

            {
                Pipe pipe1x = m_doc.GetElement(lstPipe[0]) as Pipe;
                LocationCurve pipeCurveLoc1x = pipe1x.Location as LocationCurve;
                Curve pipeCurve1x = pipeCurveLoc1x.Curve;
                XYZ ptv1_Sx = pipeCurve1x.GetEndPoint(0);
                XYZ ptv1_Ex = pipeCurve1x.GetEndPoint(1);
                // When the pipe starts at the point, its start moves to whichever valve connector
                // is nearer its far end; otherwise its end is taken to be at the point and moves
                // to the connector nearer its start. Example: a pipe 0–10 on X, with the valve at
                // 10 and connectors at 9.9 and 10.1, becomes 0–9.9.
                if (ptv1_Sx.DistanceTo(ptLoc) < 0.001)
                {
                    XYZ ptV3 = ptv1_Ex - ptv1_Sx;
                    ptV3 = ptV3.Normalize();
                    if (ptv1_Ex.DistanceTo(pt1) < ptv1_Ex.DistanceTo(pt2))
                    {
                        p1 = pt1;
                    }
                    else
                    {
                        p1 = pt2;
                    }
                    Line newLine1 = Line.CreateBound(p1, ptv1_Ex);
                    pipeCurveLoc1x.Curve = newLine1;
                }
                else
                {
                    XYZ ptV3 = ptv1_Sx - ptv1_Ex;
                    ptV3 = ptV3.Normalize();
                    if (ptv1_Sx.DistanceTo(pt1) < ptv1_Sx.DistanceTo(pt2))
                    {
                        p1 = pt1;
                    }
                    else
                    {
                        p1 = pt2;
                    }
                    Line newLine1 = Line.CreateBound(ptv1_Sx, p1);
                    pipeCurveLoc1x.Curve = newLine1;
                }

                // After trimming, the pipe connector now sitting at p1 is the one to join with the
                // valve.
                ConnectorSet conteners1 = pipe1x.ConnectorManager.Connectors;
                foreach (Connector con in conteners1)
                {
                    // 一般只有两个口
                    if (con.Origin.DistanceTo(p1) < 0.001)
                    {
                        famConP1 = con;
                        break;
                    }
                }
            }
            

             {
                // The second pipe is trimmed by the same rule, yielding p2 and the pipe connector
                // found there.
                Pipe pipe2x = m_doc.GetElement(lstPipe[1]) as Pipe;
                LocationCurve pipeCurveLocx = pipe2x.Location as LocationCurve;
                Curve pipeCurvex = pipeCurveLocx.Curve;
                XYZ ptv_Sx= pipeCurvex.GetEndPoint(0);
                XYZ ptv_Ex = pipeCurvex.GetEndPoint(1);
                if (ptv_Sx.DistanceTo(ptLoc) < 0.001)
                {
                    XYZ ptVx = ptv_Ex - ptv_Sx;
                    ptVx = ptVx.Normalize();
                    if (ptv_Ex.DistanceTo(pt1) < ptv_Ex.DistanceTo(pt2))
                    {
                        p2 = pt1;
                    }
                    else
                    {
                        p2 = pt2;
                    }
                    Line newLine = Line.CreateBound(p2, ptv_Ex);
                    pipeCurveLocx.Curve = newLine;
                }
                else
                {
                    XYZ ptVx = ptv_Sx - ptv_Ex;
                    ptVx = ptVx.Normalize();
                    if (ptv_Sx.DistanceTo(pt1) < ptv_Sx.DistanceTo(pt2))
                    {
                        p2 = pt1;
                    }
                    else
                    {
                        p2 = pt2;
                    }
                    Line newLine = Line.CreateBound(ptv_Sx, p2);
                    pipeCurveLocx.Curve = newLine;
                }

                ConnectorSet conteners2 = pipe2x.ConnectorManager.Connectors;
                foreach (Connector con in conteners2)
                {
                    // 一般只有两个口
                    if (con.Origin.DistanceTo(p2) < 0.001)
                    {
                        famConP2 = con;
                        break;
                    }
                }
            }

            double dPipeSize1 = pipe1.Diameter;
            double dValSize = 0.0;
            Utility.GetPara(famValve.Symbol, "公称直径", ref dValSize);
            double diffValue = Math.Abs(dPipeSize1 - dValSize);

            ConnectorSet conteners = famValve.MEPModel.ConnectorManager.Connectors;
            // Each valve connector at p1 or p2 is joined to the pipe connector found at that same
            // point.
            foreach (Connector con in conteners)
            {
                // 一般只有两个口
                if (con.Origin.DistanceTo(p1) < 0.001)
                {
                    con.ConnectTo(famConP1);
                }
                else if (con.Origin.DistanceTo(p2) < 0.001)
                {
                    con.ConnectTo(famConP2);
                }
            }     
        }


        /// <summary>
        /// True only when every id resolves to a Pipe whose axis is horizontal or vertical; an
        /// empty list passes.
        /// </summary>
        private bool CanLayValve(List<ElementId> lstPipe)
        {
            for (int i = 0; i < lstPipe.Count; ++i)
            {
                Autodesk.Revit.DB.Plumbing.Pipe pipe = m_doc.GetElement(lstPipe[i]) as Pipe;
                if (pipe == null)
                {
                    return false;
                }
                LocationCurve pipeCurveLoc = pipe.Location as LocationCurve;
                Curve pipeCurve = pipeCurveLoc.Curve;
                XYZ ptV1 = pipeCurve.GetEndPoint(0);
                XYZ ptV2 = pipeCurve.GetEndPoint(1);
                XYZ ptVZ = ptV2 - ptV1;
                ptVZ = ptVZ.Normalize();
                if (!(Math.Abs(ptVZ.DotProduct(XYZ.BasisZ)) < 0.001 || ptVZ.DistanceTo(XYZ.BasisZ) < 0.001 || ptVZ.DistanceTo(-XYZ.BasisZ) < 0.001))
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Collects the created element ids of the pipe objects in m_lstOther that start or end
        /// within 0.001 of the point, and a null list gives an empty result. A pipe whose both ends
        /// qualify is still added once.
        /// </summary>
        private List<ElementId> FindPipe(XYZ ptLoc)
        {
            List<ElementId> lstPipe = new List<ElementId>();
            if (m_lstOther == null)
            {
                return lstPipe;
            }
            foreach (REVIT_Pipe obj in m_lstOther)
            {
                XYZ ptS = obj.m_ptS;
                XYZ ptE = obj.m_ptE;
                if (ptS.DistanceTo(ptLoc) < 0.001 || ptE.DistanceTo(ptLoc) < 0.001)
                {
                    lstPipe.Add(obj.m_createdEntityId);
                }
            }
            return lstPipe;
        }
    }
}
