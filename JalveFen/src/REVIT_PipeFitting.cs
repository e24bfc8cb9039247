/*
 * Rebuilds a pipe fitting in a Revit document from an XML description, joining pipes that have
 * already been created. Draw reads the numbered interface points and diameters plus the fitting
 * location, and the number of interfaces picks the fitting kind: two become a union or an elbow,
 * three a tee, four a cross. Each builder looks through the pipes in m_lstOther for connectors
 * whose recorded end lies within 0.001 of the location. It gives up unless it finds exactly as
 * many as the fitting needs. Tee and cross connectors are reordered so the straight run comes
 * first, and each fitting is created in its own transaction that rolls back on any exception. An
 * acute two-pipe bend is instead built from a trimmed pair of pipes, a short connecting pipe and
 * two elbows.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using ValdeFen;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.Exceptions;

namespace JalveFen
{
    /// <summary>
    /// Entity for one fitting node that relies on the base class for the XML node, document, level
    /// and neighbouring entities. Every entry of m_lstOther is cast to REVIT_Pipe when it is
    /// scanned, and neighbours without a created element are ignored.
    /// </summary>
    class REVIT_PipeFitting:REVIT_Entity
    {
        public REVIT_PipeFitting(UIApplication app, Level level, XmlNode node) : base(app, level, node) { }
        public REVIT_PipeFitting()
        {
        }
        public override TgType GetEntityType()
        {
            return TgType.ePipeFitting;
        }
        public XYZ m_ptLoc { get; set; }
        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            
        }
        public override void Draw()
        {
            List<XYZ> lstPts = new List<XYZ>();
            List<double> lstDns = new List<double>();

            // Interfaces are numbered from 1. iPt is incremented before use, so the first lookup
            // is Point1 and DN1.
            int iPt = 0;
            while (true)
            {
                iPt++;
                string sPtXml = Utility.GetValueFromXml(m_xml, "Interface//Point" + iPt);
                string sDnXml = Utility.GetValueFromXml(m_xml, "Interface//DN" + iPt);
                // The scan stops at the first index where either the point or the diameter is
                // missing, so a gap in the numbering hides all later interfaces.
                if (sPtXml == null || sDnXml == null)
                {
                    break;
                }
                XYZ pt = Utility.GetptFormXml(sPtXml, m_doc);
                // Points are moved to the level's elevation so they can be compared with pipe
                // ends, which FindPipeConnector converts the same way.
                pt = Utility.UpdatePointElevation(pt, m_level);
                double dn = Convert.ToDouble(sDnXml);
                lstDns.Add(dn);
                lstPts.Add(pt);
            }

            string sLocpt = Utility.GetValueFromXml(m_xml, "Location");
            XYZ ptLoc = Utility.GetptFormXml(sLocpt, m_doc);
            ptLoc = Utility.UpdatePointElevation(ptLoc, m_level);
            string sStyle = Utility.GetValueFromXml(m_xml, "Style");

            // Any other count, including zero or more than four, draws nothing.
            int iCtorNum = lstPts.Count;
            if (iCtorNum == 2)
            {
                DrawTwo(ptLoc, lstPts, lstDns, sStyle);
            }
            else if (iCtorNum == 3)
            {
                DrawTeeFitting(ptLoc, lstPts, lstDns, sStyle);
            }
            else if (iCtorNum == 4)
            {
                DrawCrossFitting(ptLoc, lstPts, lstDns, sStyle);
            }
        }

        /// <summary>
        /// Chooses between a straight union and an elbow by comparing the direction into the
        /// location from the first point with the direction out toward the second. Example: pt1
        /// (0,0,0), ptLoc (1,0,0) and pt2 (2,0,0) give both directions as (1,0,0) and a distance of
        /// 0, so a union is drawn. With pt2 at (1,1,0) the second direction is (0,1,0), the
        /// distance is about 1.41, and an elbow is drawn.
        /// </summary>
        private void DrawTwo(XYZ ptLoc, List<XYZ> lstPts, List<double> lstDns, string sSysType)
        {
            XYZ pt1 = lstPts[0];
            XYZ pt2 = lstPts[1];
            XYZ dir1 = ptLoc - pt1;
            XYZ dir2 = pt2 - ptLoc;
            dir1 = dir1.Normalize();
            dir2 = dir2.Normalize();
            if(dir1.DistanceTo(dir2) < 0.001)
            {
                DrawUnionFitting(ptLoc, lstPts, lstDns, sSysType);
            }
            else
            {
                DrawElbowFitting(ptLoc, lstPts, lstDns, sSysType);
            }
        }
        /// <summary>
        /// Joins the two pipe ends meeting at ptLoc with a single Revit elbow, unless the pipes
        /// meet at an acute angle, in which case the work passes to DrawElbowFitting2.
        /// lstOtherPoint receives each pipe's far end, in the same order as the connectors.
        /// </summary>
        private void DrawElbowFitting(XYZ ptLoc, List<XYZ> lstPts, List<double> lstDns, string sSysType)
        {
            List<XYZ> lstOtherPoint = new List<XYZ>();
            List<Connector> lstCtor = GetLinkedPipeConnector(ptLoc,ref lstOtherPoint);
            // With fewer or more than two matching pipe ends there is no unique pair to join, so
            // nothing is drawn.
            if(lstCtor.Count != 2)
            {
                return ;
            }
            // The angle test uses the pipes' far ends rather than the XML interface points, so it
            // reflects the pipes as they were drawn.
            if(IsAcuteAngles(ptLoc,lstOtherPoint[0],lstOtherPoint[1]))
            {
                //两管线构成锐角的情况下
                DrawElbowFitting2(ptLoc, lstPts, lstDns, sSysType);
                return;
            }
            // PipeFittingWarningSwallower is set as the failure preprocessor before Start. Any
            // exception from NewElbowFitting rolls the whole transaction back and leaves the pipes
            // untouched.
            Transaction trans = new Transaction(m_doc, "CreatePipeFitting");
            try
            {
                FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new PipeFittingWarningSwallower());
                trans.SetFailureHandlingOptions(options);
                trans.Start();
                FamilyInstance famIst = m_doc.Create.NewElbowFitting(lstCtor[0], lstCtor[1]);
                trans.Commit();
            }
            catch (System.Exception ex)
            {
                trans.RollBack();
                return;
            }
        }
        /// <summary>
        /// Builds an acute bend from two elbows joined by a short connecting pipe. Pipe 1 is cut
        /// back from ptLoc by dLen and pipe 2 by dLen2, and the new pipe runs between the two cut
        /// ends. Because dLen2 = dLen·cos(angle), the connecting pipe is perpendicular to pipe 2,
        /// and its length dLen·sin(angle) equals the room needed for both elbows plus dDis.
        /// </summary>
        private void DrawElbowFitting2(XYZ ptLoc, List<XYZ> lstPts, List<double> lstDns, string sSysType)
        {
            List<REVIT_Pipe> lstPipes = GetLinkedPipe(ptLoc);
            if(lstPipes.Count != 2)
            {
                return ;
            }
            // Only the first pipe's type decides the elbow family, and the new connecting pipe
            // also takes that pipe's type and level.
            FamilySymbol famEblow = GetElbowFittingFromPipeType(lstPipes[0]);
            if(famEblow == null)
            {
                return ;
            }
            // Here the angle comes from the XML interface points. GetAngle folds a reading near π
            // back toward 0.
            double angle = GetAngle(ptLoc,lstPts[0],lstPts[1]);
            XYZ basis1 = XYZ.BasisY;
            XYZ basis2 = Utility.RotateBy(XYZ.BasisX, XYZ.BasisZ, angle);
            double angle1 = (-basis1).AngleOnPlaneTo(basis2, XYZ.BasisZ);
            // The larger of the two diameters sizes both the measuring elbows and the connecting
            // pipe, after conversion to Revit internal units.
            double dn = GetMaxDn(lstDns);
            dn = Unit.CovertToAPI(dn, m_doc);
            // Each measurement opens and commits its own transaction, so both must run before the
            // transaction below is started. One elbow is measured at a right angle for the joint
            // at pipe 2, the other at π minus the pipe angle.
            double dEblowFittingLen1 = GetElbowFittingLen(famEblow, dn, Math.PI / 2.0);
            double dEblowFittingLen2 = GetElbowFittingLen(famEblow, dn, Math.PI - angle);
            double dDis = 0.12499865078739239;
            // Worked example: with angle π/6 and dEblowFittingLen 1.0, dLen = 1.0 / 0.5 = 2.0 and
            // dLen2 = 2.0 × 0.866 ≈ 1.732. The cut points then lie 2.0 × sin(π/6) = 1.0 apart.
            double dEblowFittingLen = dEblowFittingLen1 + dEblowFittingLen2 + dDis;
            double dLen = dEblowFittingLen / Math.Sin(angle);
            double dLen2 = dLen * Math.Cos(angle);
            Transaction trans = new Transaction(m_doc, "创建直角，钝角弯头，构成锐角弯头");
            try
            {
                FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new PipeWarningSwallower());
                trans.SetFailureHandlingOptions(options);
                trans.Start();
                XYZ pt1 = XYZ.Zero, pt2 = XYZ.Zero;
                Connector ctor1 = null, ctor2 = null;
                
                Pipe revPipe1 = m_doc.GetElement(lstPipes[0].m_createdEntityId) as Pipe;
                LocationCurve loc1 = revPipe1.Location as LocationCurve;
                Curve curve1 = loc1.Curve;
                XYZ pt1Tmp = curve1.GetEndPoint(0);
                XYZ pt2Tmp = curve1.GetEndPoint(1);
                // Whichever end of pipe 1 sits at ptLoc is replaced by pt1, a point dLen back
                // along the pipe toward its far end, which stays fixed.
                if(pt1Tmp.DistanceTo(ptLoc) < 0.001)
                {
                    XYZ dir = pt2Tmp - pt1Tmp;
                    dir = dir.Normalize();
                    pt1 = ptLoc + dir * dLen;
                    Line line1 = Line.CreateBound(pt1, pt2Tmp);
                    loc1.Curve = line1;
                }
                else
                {
                    XYZ dir = pt1Tmp - pt2Tmp;
                    dir = dir.Normalize();
                    pt1 = ptLoc + dir * dLen;
                    Line line1 = Line.CreateBound(pt1Tmp, pt1);
                    loc1.Curve = line1;
                }

                Pipe revPipe2 = m_doc.GetElement(lstPipes[1].m_createdEntityId) as Pipe;
                LocationCurve loc2 = revPipe2.Location as LocationCurve;
                Curve curve2 = loc2.Curve;
                XYZ pt3Tmp = curve2.GetEndPoint(0);
                XYZ pt4Tmp = curve2.GetEndPoint(1);
                // The same trim is applied to pipe 2, using dLen2.
                if(pt3Tmp.DistanceTo(ptLoc) < 0.001)
                {
                    XYZ dir = pt4Tmp - pt3Tmp;
                    dir = dir.Normalize();
                    pt2 = ptLoc + dir * dLen2;
                    Line line2 = Line.CreateBound(pt2, pt4Tmp);
                    loc2.Curve = line2;
                }
                else
                {
                    XYZ dir = pt3Tmp - pt4Tmp;
                    dir = dir.Normalize();
                    pt2 = ptLoc + dir * dLen2;
                    Line line2 = Line.CreateBound(pt3Tmp, pt2);
                    loc2.Curve = line2;
                }

                //创建管线
                //查询 默认系统
                PipingSystemType psType = null;
                // The connecting pipe takes the first piping system type classified as hydronic
                // supply or return. If the document has none, psType stays null, Pipe.Create
                // throws, and the catch rolls back the trims as well.
                FilteredElementCollector sysTypecollector = new FilteredElementCollector(m_doc);
                IList<Element> lstSysType = sysTypecollector.OfClass(typeof(PipingSystemType)).ToElements();
                foreach(PipingSystemType type in lstSysType)
                {
                    if (type.SystemClassification == MEPSystemClassification.SupplyHydronic ||
                        type.SystemClassification == MEPSystemClassification.ReturnHydronic)
                    {
                        psType = type;
                        break;
                    }
                }

                Pipe tmpPipePipe = Pipe.Create(m_doc, psType.Id, revPipe1.PipeType.Id, revPipe1.LevelId, pt1, pt2);
                // The new pipe's diameter is set to the converted maximum DN.
                Utility.SetPara(tmpPipePipe, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, dn);
                // The trimmed pipes' connectors have moved with their curves, so they are found
                // again by matching the new end points pt1 and pt2.
                ConnectorSet ctorSet3 = revPipe1.ConnectorManager.Connectors;
                foreach (Connector tmpCtor in ctorSet3)
                {
                    if (tmpCtor.Origin.DistanceTo(pt1) < 0.001)
                    {
                        ctor1 = tmpCtor;
                        break;
                    }
                }

                ConnectorSet ctorSet4 = revPipe2.ConnectorManager.Connectors;
                foreach (Connector tmpCtor in ctorSet4)
                {
                    if (tmpCtor.Origin.DistanceTo(pt2) < 0.001)
                    {
                        ctor2 = tmpCtor;
                        break;
                    }
                }

                ConnectorSet ctorSet2 = tmpPipePipe.ConnectorManager.Connectors;
                // The new pipe's connector at pt1 is elbowed to pipe 1. Any connector not at pt1
                // is joined to pipe 2.
                foreach (Connector tmpCtor1 in ctorSet2)
                {
                    if(tmpCtor1.Origin.DistanceTo(pt1) < 0.001)
                    {
                        m_doc.Create.NewElbowFitting(tmpCtor1, ctor1);
                    }
                    else
                    {
                        m_doc.Create.NewElbowFitting(tmpCtor1, ctor2);
                    }
                }
                
                trans.Commit();
            }
            catch (System.Exception ex)
            {
                // A failure at any step undoes the trims, the new pipe and any elbow already
                // placed.
                trans.RollBack();
                return;
            }
        }

        /// <summary>
        /// Returns the neighbouring pipes that have a connector at ptLoc, in m_lstOther order. The
        /// far-end point set by FindPipeConnector is discarded.
        /// </summary>
        private List<REVIT_Pipe> GetLinkedPipe(XYZ ptLoc)
        {
            List<REVIT_Pipe> lstPipe = new List<REVIT_Pipe>();
            if(m_lstOther == null)
            {
                return lstPipe;
            }

            XYZ pt = XYZ.Zero;
            foreach (REVIT_Pipe revPipe in m_lstOther)
            {
                Connector ctor = FindPipeConnector(ptLoc, revPipe,ref pt);
                if(ctor != null)
                {
                    lstPipe.Add(revPipe);
                }
            }

            return lstPipe;
        }

        /// <summary>
        /// Picks the elbow family from the first rule of the pipe type's elbow routing preferences.
        /// Returns null when the pipe has no created element, the element is not a Pipe, or there
        /// are no elbow rules.
        /// </summary>
        private FamilySymbol GetElbowFittingFromPipeType(REVIT_Pipe revPipe)
        {
            if(revPipe.m_createdEntityId == null)
            {
                return null;
            }
            Pipe ele = m_doc.GetElement(revPipe.m_createdEntityId) as Pipe;
            if(ele == null)
            {
                return null;
            }
            PipeType pipeType = ele.PipeType;
            RoutingPreferenceManager rpm = pipeType.RoutingPreferenceManager;
            int iNum = rpm.GetNumberOfRules(RoutingPreferenceRuleGroupType.Elbows);
            if(iNum == 0)
            {
                return null;
            }

            RoutingPreferenceRule rule = rpm.GetRule(RoutingPreferenceRuleGroupType.Elbows, 0);
            return m_doc.GetElement(rule.MEPPartId) as FamilySymbol;
        }

        /// <summary>
        /// Measures how far an elbow's connector sits from its insertion point. It places a
        /// temporary instance at the origin on the current level, sizes it, reads one connector,
        /// then deletes the instance and commits, so the document is left without it. Returns 0.0
        /// if any step throws.
        /// </summary>
        private double GetElbowFittingLen(FamilySymbol famEblow ,double dDn ,double dAngle)
        {
            FamilySymbol famSymbolEblow = famEblow;
            //查询弯头连接点
            Transaction trans = new Transaction(m_doc, "CreatePipeConector");

            try
            {
                XYZ pt = XYZ.Zero;
                double dRetLen = 0.0;
                FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new PipeFittingWarningSwallower());
                trans.SetFailureHandlingOptions(options);
                trans.Start();
                FamilyInstance famIst = m_doc.Create.NewFamilyInstance(XYZ.Zero, famSymbolEblow, m_level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                // Parameters are set by name: the radius parameter gets half the diameter, and the
                // angle parameter gets the bend angle in radians.
                Utility.SetPara(famIst, "公称半径", dDn * 0.5);
                Utility.SetPara(famIst, "角度", dAngle);
                ConnectorSet ctorSet = famIst.MEPModel.ConnectorManager.Connectors;
                // Only the first connector is read, so the result is that connector's distance
                // from the origin.
                foreach (Connector ctor in ctorSet)
                {
                    dRetLen = XYZ.Zero.DistanceTo(ctor.Origin);
                    break;
                }
                m_doc.Delete(famIst.Id);
                trans.Commit();

                return dRetLen;
            }
            catch (System.Exception ex)
            {
                trans.RollBack();
                return 0.0;
            }
        }

        /// <summary>
        /// 获取角度
        /// </summary>
        /// <param name="ptLoc"></param>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <returns></returns>
        private double GetAngle(XYZ ptLoc, XYZ pt1, XYZ pt2)
        {
            // Takes the angle from dir1 to dir2 about their own cross product, which gives a value
            // between 0 and π. A value within 0.001 of π, as for nearly opposite directions, is
            // reduced by π to near 0. Example: dir1 (1,0,0) and dir2 (0,1,0) give Z = (0,0,1) and
            // an angle of π/2.
            XYZ dir1 = pt1 - ptLoc;
            XYZ dir2 = pt2 - ptLoc;
            XYZ Z = dir1.CrossProduct(dir2);
            Z = Z.Normalize();
            double angle = dir1.AngleOnPlaneTo(dir2, Z);
            if(angle + 0.001 > Math.PI)
            {
                angle = angle - Math.PI;
            }
            return angle;
        }

        /// <summary>
        /// 是否是锐角
        /// </summary>
        /// <param name="ptLoc"></param>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <returns></returns>
        private bool IsAcuteAngles(XYZ ptLoc, XYZ pt1, XYZ pt2)
        {
            double angle = GetAngle(ptLoc, pt1, pt2);
            // Zero and right angles are not acute: π/3 returns true, while π/2 returns false.
            if(angle > 0.0 && angle < Math.PI / 2.0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// For each neighbouring pipe with an end at ptLoc, collects its connector there and adds
        /// the pipe's other end point at the same position in lstPts. lstPts is appended to, not
        /// cleared.
        /// </summary>
        private List<Connector> GetLinkedPipeConnector(XYZ ptLoc, ref List<XYZ> lstPts)
        {
            List<Connector> lstCtor = new List<Connector>();
            if(m_lstOther == null)
            {
                return lstCtor;
            }

            // pt is reused across pipes, and each found connector's far point is added right after
            // the call that set it.
            XYZ pt = XYZ.Zero;
            foreach(REVIT_Pipe revPipe in m_lstOther)
            {
                Connector ctor = FindPipeConnector(ptLoc, revPipe, ref pt);
                if (ctor != null)
                {
                    lstCtor.Add(ctor);
                    lstPts.Add(pt);
                }
            }
            
            return lstCtor;
        }

        /// <summary>
        /// Matches the pipe by its XML start and end points, moved to this fitting's level, but
        /// then looks up the connector using the pipe's stored m_ptS or m_ptE. The start point wins
        /// if both ends are within 0.001 of ptLoc. Returns null and leaves ptOther unchanged when
        /// the pipe has no created element, neither end matches, or no connector lies at the stored
        /// end point.
        /// </summary>
        private Connector FindPipeConnector(XYZ ptLoc, REVIT_Pipe pipe, ref XYZ ptOther)
        {
            if(pipe.m_createdEntityId == null)
            {
                return null;
            }
            string sXmlPtS = Utility.GetValueFromXml(pipe.m_xml, "Position//Start_point1");
            XYZ ptS = Utility.GetptFormXml(sXmlPtS, m_doc);
            ptS = Utility.UpdatePointElevation(ptS, m_level);
            string sXmlPtE = Utility.GetValueFromXml(pipe.m_xml, "Position//End_point1");
            XYZ ptE = Utility.GetptFormXml(sXmlPtE, m_doc);
            ptE = Utility.UpdatePointElevation(ptE, m_level);
            XYZ ptTmp = null;
            if (ptS.DistanceTo(ptLoc) < 0.001)
            {
                ptTmp = pipe.m_ptS;
                ptOther = pipe.m_ptE;
            }
            else if(ptE.DistanceTo(ptLoc) < 0.001)
            {
                ptTmp = pipe.m_ptE;
                ptOther = pipe.m_ptS;
            }
            if(ptTmp == null)
            {
                return null;
            }
            Pipe tmpPipe = m_doc.GetElement(pipe.m_createdEntityId) as Pipe;
            ConnectorSet ctorSet = tmpPipe.ConnectorManager.Connectors;
            foreach (Connector ctor in ctorSet)
            {
                if (ptTmp.DistanceTo(ctor.Origin) < 0.001)
                {
                    return ctor;
                }
            }

            return null;
        }

        /// <summary>
        /// Joins the two collinear pipe ends at ptLoc with a Revit union fitting. It needs exactly
        /// two matching connectors, and failures roll back as they do for the elbow.
        /// </summary>
        private void DrawUnionFitting(XYZ ptLoc, List<XYZ> lstPts, List<double> lstDns, string sSysType)
        {
            List<XYZ> lstOtherPoint = new List<XYZ>();
            List<Connector> lstCtor = GetLinkedPipeConnector(ptLoc, ref lstOtherPoint);
            if(lstCtor.Count != 2)
            {
                return ;
            }
            Transaction trans = new Transaction(m_doc, "CreatePipeFitting");
            try
            {
                FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new PipeFittingWarningSwallower());
                trans.SetFailureHandlingOptions(options);
                trans.Start();
                FamilyInstance famIst = m_doc.Create.NewUnionFitting(lstCtor[0],lstCtor[1]);
                trans.Commit();
            }
            catch (System.Exception ex)
            {
                trans.RollBack();
                return;
            }
        }

        /// <summary>
        /// Creates a tee only when exactly three pipe ends meet at ptLoc and two of them form a
        /// straight run. The run connectors are passed first and the branch last.
        /// </summary>
        private void DrawTeeFitting(XYZ ptLoc, List<XYZ> lstPts, List<double> lstDns, string sSysType)
        {
            List<XYZ> lstOtherPoint = new List<XYZ>();
            List<Connector> lstCtor = GetLinkedPipeConnector(ptLoc, ref lstOtherPoint);
            if(lstCtor.Count != 3)
            {
                return ;
            }
            if(!SortTeeFittingConnectors(ref lstCtor,lstOtherPoint))
            {
                return ;
            }
            Transaction trans = new Transaction(m_doc, "CreatePipeFitting");
            try
            {
                FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new PipeFittingWarningSwallower());
                trans.SetFailureHandlingOptions(options);
                trans.Start();
                FamilyInstance famIst = m_doc.Create.NewTeeFitting(lstCtor[0], lstCtor[1],lstCtor[2]);
                trans.Commit();
            }
            catch (System.Exception ex)
            {
                trans.RollBack();
                return;
            }
        }

        /// <summary>
        /// Reorders lstCtor so its first two connectors are an opposite pair and the third is the
        /// branch, using each pipe's direction from its connector toward its far end. Returns false
        /// when no pair is opposite within 0.001.
        /// </summary>
        private bool SortTeeFittingConnectors(ref List<Connector> lstCtor, List<XYZ> lstPipeOtherPoint)
        {
            List<XYZ> lstXYZ = new List<XYZ>();
            int ictorNums = lstCtor.Count;
            for(int i = 0 ; i < ictorNums ;i++)
            {
                XYZ dir = lstPipeOtherPoint[i] - lstCtor[i].Origin;
                dir = dir.Normalize();
                // Non-vertical directions are flattened to the XY plane before comparing, so a run
                // with a slight slope still pairs up. Straight up or down directions are kept as
                // they are.
                if (dir.DistanceTo(XYZ.BasisZ) > 0.001 && dir.DistanceTo(-XYZ.BasisZ) > 0.001)
                {
                    dir = new XYZ(dir.X, dir.Y, 0.0);
                }
                dir = dir.Normalize();
                lstXYZ.Add(dir);
            }

            // Takes the first opposite pair in index order, and the lstXYZ swaps keep each
            // direction aligned with its connector. Example: a pair at indices 1 and 2 is moved by
            // swapping 0 with 1 and then 1 with 2, leaving the old connector 0 last as the branch.
            int idx1 = -1, idx2 = -1;
            for(int i = 0; i < ictorNums; i++)
            {
                for(int j = i + 1 ;j < ictorNums ;j++)
                {
                    if(lstXYZ[i].DistanceTo(-lstXYZ[j]) < 0.001)
                    {
                        idx1 = i;
                        idx2 = j;
                        break;
                    }
                }
                if(idx1 != -1)
                {
                    break;
                }
            }
            if(idx1 == -1)
            {
                return false;
            }
            //交换connector和方向  让基础pipe方向方法第一个和第二个connector
            if(idx1 != 0)
            {
                Connector ctor = lstCtor[0];
                lstCtor[0] = lstCtor[idx1];
                lstCtor[idx1] = ctor;
                XYZ dir = lstXYZ[0];
                lstXYZ[0] = lstXYZ[idx1];
                lstXYZ[idx1] = dir;
            }
            if(idx2 != 1)
            {
                Connector ctor = lstCtor[1];
                lstCtor[1] = lstCtor[idx2];
                lstCtor[idx2] = ctor;
                XYZ dir = lstXYZ[1];
                lstXYZ[1] = lstXYZ[idx2];
                lstXYZ[idx2] = dir;
            }

            //确保lstCtor[0].CoordinateSystem.BasisZ 方向与 lstCtor[2]相反
            XYZ X = lstXYZ[0].CrossProduct(lstXYZ[2]);
            X = X.Normalize();
            double angle = lstXYZ[0].AngleOnPlaneTo(lstXYZ[2], X);
            if (angle > Math.PI && angle < 2 * Math.PI)
            {
                //交换0and1
                Connector ctor = lstCtor[0];
                lstCtor[0] = lstCtor[1];
                lstCtor[1] = ctor;
            }
            return true;
        }

        /// <summary>
        /// Creates a cross when exactly four pipe ends meet at ptLoc, one opposite pair is found,
        /// and the two side branches lie on opposite sides. Otherwise nothing is drawn.
        /// </summary>
        private void DrawCrossFitting(XYZ ptLoc, List<XYZ> lstPts, List<double> lstDns, string sSysType)
        {
            List<XYZ> lstOtherPoint = new List<XYZ>();
            List<Connector> lstCtor = GetLinkedPipeConnector(ptLoc, ref lstOtherPoint);
            if (lstCtor.Count != 4)
            {
                return;
            }
            if (!SortCrossFittingConnectors(ref lstCtor, lstOtherPoint))
            {
                return;
            }
            Transaction trans = new Transaction(m_doc, "CreatePipeFitting");
            try
            {
                FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new PipeFittingWarningSwallower());
                trans.SetFailureHandlingOptions(options);
                trans.Start();
                FamilyInstance famIst = m_doc.Create.NewCrossFitting(lstCtor[0],lstCtor[1],lstCtor[2],lstCtor[3]);
                trans.Commit();
            }
            catch (System.Exception ex)
            {
                trans.RollBack();
                return;
            }
        }

        /// <summary>
        /// Uses the same pairing as the tee, but directions are compared without flattening, so a
        /// sloped run must be opposite within 0.001 in full 3D.
        /// </summary>
        private bool SortCrossFittingConnectors(ref List<Connector> lstCtor, List<XYZ> lstPipeOtherPoint)
        {
            List<XYZ> lstXYZ = new List<XYZ>();
            int ictorNums = lstCtor.Count;
            for (int i = 0; i < ictorNums; i++)
            {
                XYZ dir = lstPipeOtherPoint[i] - lstCtor[i].Origin;
                dir = dir.Normalize();
                lstXYZ.Add(dir);
            }

            int idx1 = -1, idx2 = -1;
            for (int i = 0; i < ictorNums; i++)
            {
                for (int j = i + 1; j < ictorNums; j++)
                {
                    if (lstXYZ[i].DistanceTo(-lstXYZ[j]) < 0.001)
                    {
                        idx1 = i;
                        idx2 = j;
                        break;
                    }
                }
                if (idx1 != -1)
                {
                    break;
                }
            }
            if (idx1 == -1)
            {
                return false;
            }
            //交换connector和方向  让基础pipe方向方法第一个和第二个connector
            if (idx1 != 0)
            {
                Connector ctor = lstCtor[0];
                lstCtor[0] = lstCtor[idx1];
                lstCtor[idx1] = ctor;
                XYZ dir = lstXYZ[0];
                lstXYZ[0] = lstXYZ[idx1];
                lstXYZ[idx1] = dir;
            }
            if (idx2 != 1)
            {
                Connector ctor = lstCtor[1];
                lstCtor[1] = lstCtor[idx2];
                lstCtor[idx2] = ctor;
                XYZ dir = lstXYZ[1];
                lstXYZ[1] = lstXYZ[idx2];
                lstXYZ[idx2] = dir;
            }

            //确保lstCtor[0].CoordinateSystem.BasisZ 方向与 lstCtor[2]相反
            XYZ X = lstXYZ[0].CrossProduct(lstXYZ[2]);
            X = X.Normalize();
            // Both side directions are measured about the cross product of the run direction and
            // the third direction.
            double angle0 = lstXYZ[0].AngleOnPlaneTo(lstXYZ[2], X);
            double angle1 = lstXYZ[0].AngleOnPlaneTo(lstXYZ[3], X);
            // If both angles fall in the same half-turn, the two branches are on the same side of
            // the run and no cross is built.
            if ((angle0 > 0 && angle0 < Math.PI && angle1 > 0 && angle1 < Math.PI) ||
                (angle0 > Math.PI && angle0 < 2 * Math.PI && angle1 > Math.PI && angle1 < 2 * Math.PI))
            {
                //不能同向 都是同一附近
                return false;
            }
            //让 idx=2 与idx = 0方向相反
            if (angle1 > 0 && angle1 < Math.PI)
            {
                //交换2and3
                Connector ctor = lstCtor[2];
                lstCtor[2] = lstCtor[3];
                lstCtor[3] = ctor;
            }
            return true;
        }
        private List<Connector> GetConnectors(FamilyInstance famInst)
        {
            ConnectorSet ctorSet = famInst.MEPModel.ConnectorManager.Connectors;
            List<Connector> lstCtor = new List<Connector>();
            foreach(Connector ctor in ctorSet)
            {
                lstCtor.Add(ctor);
            }
            return lstCtor;
        }

        /// <summary>
        /// Returns the largest value. The list must not be empty, because lstDns[0] is read first.
        /// Example: [50, 80] starts at 50 and returns 80.
        /// </summary>
        private double GetMaxDn(List<double> lstDns)
        {
            double dDn = lstDns[0];
            int iCt = lstDns.Count;
            for(int i = 1 ; i < iCt ; i++)
            {
                if(lstDns[i] > dDn)
                {
                    dDn = lstDns[i];
                }
            }

            return dDn;
        }
    }
}
