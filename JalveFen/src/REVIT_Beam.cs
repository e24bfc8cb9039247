/*
 * Exports Revit structural framing instances as rectangular beam entries in XML. GetXml sets
 * m_level from the beam's host and takes its straight location line. It then fetches the
 * cross-section curves from the beam's family, cached per family through ExportXml. Only sections
 * of four lines with opposite edges parallel are exported. Width and height come from those edges,
 * and the bottom and top elevations from the justification parameter. ExportXml.CutEntity then
 * picks the levels the beam spans, and one TCH_VERTSLAB node per level is written with width,
 * height and a base line shifted for side justification.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Xml;
using Autodesk.Revit.DB.Structure;

namespace JalveFen
{
    class REVIT_Beam : REVIT_Entity
    {
        public REVIT_Beam(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
        }
        public REVIT_Beam()
        {
        }

        public override TgType GetEntityType()
        {
            return TgType.eBeam;
        }
        /// <summary>
        /// 辨别梁
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static bool IsBeam(FamilyInstance ent)
        {
            // The category is identified by casting the integer value of its element id to
            // BuiltInCategory, so only structural framing counts as a beam.
            BuiltInCategory cateId = (BuiltInCategory)ent.Category.Id.IntegerValue;
            if (cateId == BuiltInCategory.OST_StructuralFraming)
            {
                return true;
            }
            return false;
        }

        public override void Draw()
        {
            return;
        }

        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            // Elements that are not family instances produce no XML at all.
            FamilyInstance beam = ent as FamilyInstance;
            if (beam != null)
            {              
                // m_level is set before the overload runs; if the host is not a Level, the cast
                // leaves it null.
                m_level = beam.Host as Level;
                GetXml(beam, ref xmlData);
            }

        }

        private void GetXml(FamilyInstance beam, ref LevelEnityXmlData xmlData)
        {
            // Instances without a location curve are skipped.
            LocationCurve location = beam.Location as LocationCurve;
            if (location == null)
            {
                return;
            }

            Curve curve = location.Curve;
            // Only straight beams are exported; curved location curves fall through and write
            // nothing.
            if (curve is Line)
            {
                Line line = curve as Line;
                // The section comes from the family cache or from opening the family, and null
                // means the profile could not be read.
                List<Curve> lstSection = GetBeamSection(beam, line);
                if (lstSection==null)
                {
                    return;
                }
                if (IsRectBeam(lstSection))
                {
                    // IsRectBeam checks edges 0 and 2 as a parallel pair, so edges 0 and 1 here
                    // are two adjacent sides of the rectangle.
                    Line lenLine = lstSection[0] as Line;
                    Line heightLine = lstSection[1] as Line;
                    XYZ heightp1 = heightLine.GetEndPoint(0);
                    XYZ heightp2 = heightLine.GetEndPoint(1);

                    double dLen = 0;
                    double dHeight = 0;
                    // The section is in the profile plane's own coordinates, so an edge with
                    // constant X runs along the plane's Y axis and is taken as the height. For
                    // example, edges (0,0)-(0.5,0) and (0.5,0)-(0.5,1) give width 0.5 and height
                    // 1; otherwise the two are swapped.
                    if (Math.Abs(heightp1.X - heightp2.X) < 0.001)
                    {
                        dLen = lenLine.Length;
                        dHeight = heightLine.Length;
                    }
                    else
                    {
                        dLen = heightLine.Length;
                        dHeight = lenLine.Length;
                    }
                    double dBottomElevation = GetRectBeamBottomElevation(beam, line, dHeight);
                    double dTopElevation = GetRectBeamTopElevaion(beam, line, dHeight);
                    CutEntityInfo info = new CutEntityInfo();
                    info.dBottomElevation = dBottomElevation;
                    info.dTopElevation = dTopElevation;
                    // CutEntity decides which levels the beam's elevation range falls into.
                    // Nothing is written unless it returns true.
                    bool bCut = ExportXml.CutEntity(ref info);
                    if (bCut)
                    {
                        // lstLevelOffset is read with the same index as lstLevels, so each level
                        // is paired with its own offset height.
                        for (int i = 0, iCount = info.lstLevels.Count; i < iCount; ++i)
                        {
                            // A null node for a level skips that level and leaves the others
                            // untouched.
                            XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, info.lstLevels[i], beam);
                            if (xmlEntities != null)
                            {
                                double dOffsetHeight = info.lstLevelOffset[i];
                                GetRectBeamXml(beam, beam.Id, dLen, dHeight, dOffsetHeight, line, ref xmlEntities);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 矩形梁的底标高
        /// </summary>
        /// <param name="beam"></param>
        /// <param name="line"></param>
        /// <param name="dHeight"></param>
        /// <returns></returns>
        private double GetRectBeamBottomElevation(FamilyInstance beam,Line line, double dHeight)
        {
            // Both ends are adjusted the same way and the lower result is returned, so a sloped
            // beam reports its lowest point.
            XYZ p1 = line.GetEndPoint(0);
            XYZ p2 = line.GetEndPoint(1);
            double dElevation1 = p1.Z;
            double dElevation2 = p2.Z;

            // iPJRH starts at 0, which is the top-face case, if GetPara leaves it unchanged.
            int iPJRH = 0;
            Utility.GetPara(beam, BuiltInParameter.STRUCTURAL_BEAM_JUSTIFICATION, ref iPJRH);
            if (iPJRH == 0)
            {//顶面
                // The location line lies on the top face here, so the bottom is one height below
                // it: end Z 10 with height 2 gives 8.
                dElevation1 -= dHeight;
                dElevation2 -= dHeight;
            }
            else if (iPJRH == 1)
            {//中心
                dElevation1 -= dHeight * 0.5;
                dElevation2 -= dHeight * 0.5;
            }
            else if (iPJRH == 2)
            {//底面
            }
            else if (iPJRH == 3)
            {//CL
                // For case 3 the STRUCTURAL_ELEVATION_AT_TOP value is added to the line's Z to
                // reach the top face, and then the height is taken off.
                double dZJZl = 0;
                Utility.GetPara(beam, BuiltInParameter.STRUCTURAL_ELEVATION_AT_TOP, ref dZJZl);
                dElevation1 += dZJZl - dHeight;

                dElevation2 += dZJZl - dHeight;
            }

            // With ends at 8 and 9 the result is 8.
            if (dElevation1 > dElevation2)
            {
                return dElevation2;
            }
            else
            {
                return dElevation1;
            }
        }

        /// <summary>
        /// 矩形梁的顶标高
        /// </summary>
        /// <param name="beam"></param>
        /// <param name="line"></param>
        /// <param name="dHeight"></param>
        /// <returns></returns>
        private double GetRectBeamTopElevaion(FamilyInstance beam, Line line, double dHeight)
        {
            XYZ p1 = line.GetEndPoint(0);
            XYZ p2 = line.GetEndPoint(1);
            // Mirrors the bottom calculation and returns the higher end, so a sloped beam reports
            // its highest point.
            double dElevation1 = p1.Z;
            double dElevation2 = p2.Z;

            int iPJRH = 0;
            Utility.GetPara(beam, BuiltInParameter.STRUCTURAL_BEAM_JUSTIFICATION, ref iPJRH);
            if (iPJRH == 0)
            {//顶面
            }
            else if (iPJRH == 1)
            {//中心
                // The line is at mid-height, so half the height is added: end Z 10 with height 2
                // gives 11.
                dElevation1 += dHeight * 0.5;
                dElevation2 += dHeight * 0.5;
            }
            else if (iPJRH == 2)
            {//底面
                dElevation1 += dHeight;
                dElevation2 += dHeight;
            }
            else if (iPJRH == 3)
            {//CL
                double dZJZl = 0;
                Utility.GetPara(beam, BuiltInParameter.STRUCTURAL_ELEVATION_AT_TOP, ref dZJZl);
                dElevation1 += dZJZl;

                dElevation2 += dZJZl;
            }

            if (dElevation1 > dElevation2)
            {
                return dElevation1;
            }
            else
            {
                return dElevation2;
            }
        }

        /// <summary>
        /// dWidth and dHeight arrive in API units and are converted to output units before being
        /// written. dOffsetHeight is the level offset supplied by CutEntity.
        /// </summary>
        private void GetRectBeamXml(FamilyInstance beam,ElementId id,double dWidth,double dHeight,double dOffsetHeight, Line line, ref XmlNode xmlEntities)
        {
            // The beam node is attached to the caller's node first, and its children are added
            // afterwards.
            XmlNode xmlBeam = m_xmlDoc.CreateElement("TCH_VERTSLAB");
            Utility.SetAttribute(m_xmlDoc, xmlBeam, "name", "矩形梁");
            xmlEntities.AppendChild(xmlBeam);

            // dWidth now holds the converted value, which is why the side shift below converts it
            // back to API units before using it as a distance.
            dWidth = Unit.CovertFromAPI(m_doc, dWidth);
            XmlNode xmlWidth = m_xmlDoc.CreateElement("Width");
            Utility.SetAttribute(m_xmlDoc, xmlWidth, "name", "宽度");
            Utility.SetContent(xmlWidth, dWidth.ToString());
            xmlBeam.AppendChild(xmlWidth);

            dHeight = Unit.CovertFromAPI(m_doc, dHeight);
            XmlNode xmlHeight = m_xmlDoc.CreateElement("Height");
            Utility.SetAttribute(m_xmlDoc, xmlHeight, "name", "高度");
            xmlHeight.InnerText = dHeight.ToString();
            xmlBeam.AppendChild(xmlHeight);

            XmlNode xmlBaseLine = m_xmlDoc.CreateElement("Baseline");
            Utility.SetAttribute(m_xmlDoc, xmlBaseLine, "name", "基线参数");
            xmlBeam.AppendChild(xmlBaseLine);

            XYZ p1 = line.GetEndPoint(0);
            XYZ p2 = line.GetEndPoint(1);
            int iPJRH = 0;
            Utility.GetPara(beam, BuiltInParameter.Y_JUSTIFICATION, ref iPJRH);
            // Side justification shifts the base line by half the width, perpendicular to the beam
            // in plan. The direction is flattened before the 90 degree turn about Z so a sloped
            // beam still moves only horizontally. The direction is normalised, so the shift
            // is half the width whatever the beam's length.
            if (iPJRH == (int)YJustification.Left)
            {//左
                double dStep = Unit.CovertToAPI(dWidth, m_doc) * 0.5;
                XYZ dir = p2 - p1;
                dir = new XYZ(dir.X, dir.Y, 0).Normalize();
                dir = Utility.RotateBy(dir, XYZ.BasisZ, 90 * Math.PI / 180);
                p1 = p1 + dir * dStep;
                p2 = p2 + dir * dStep;
            }
            else if (iPJRH == (int)YJustification.Right)
            {//右
                double dStep = Unit.CovertToAPI(dWidth, m_doc) * 0.5;
                XYZ dir = p2 - p1;
                dir = new XYZ(dir.X, dir.Y, 0).Normalize();
                dir = Utility.RotateBy(dir, XYZ.BasisZ, 90 * Math.PI / 180);
                p1 = p1 - dir * dStep;
                p2 = p2 - dir * dStep;
            }

            // The output Z values hold only the rise of the higher end above the lower one, and
            // the lower end gets 0. For example, p1.Z 12 and p2.Z 10 give 2 and 0. A difference
            // under 0.001 is treated as level.
            double dElevation1 = 0;
            double dElevation2 = 0;
            if (Math.Abs(p1.Z-p2.Z)>0.001)
            {
                if(p1.Z>p2.Z)
                {
                    dElevation1 = p1.Z - p2.Z;
                }
                else
                {
                    dElevation2 = p2.Z - p1.Z;
                }
            }
            // Each rise is converted separately. These values and the offset must all be in output
            // units before they are added together.
            dElevation1 = Unit.CovertFromAPI(m_doc, dElevation1);
            dElevation2 = Unit.CovertFromAPI(m_doc, dElevation2);

            dOffsetHeight = Unit.CovertFromAPI(m_doc, dOffsetHeight);
            p1 = Unit.CovertFromAPI(m_doc, p1);
            // The converted point keeps its X and Y, but its absolute Z is replaced by the level
            // offset plus its rise. Elevations are therefore relative to the level from CutEntity.
            p1 = new XYZ(p1.X, p1.Y, dOffsetHeight + dElevation1);
            XmlNode xmlp1 = m_xmlDoc.CreateElement("Start_point");
            Utility.SetAttribute(m_xmlDoc, xmlp1, "name", "起始点");
            Utility.SetContent(xmlp1, Utility.XYZtoString(p1));
            xmlBaseLine.AppendChild(xmlp1);

            p2 = Unit.CovertFromAPI(m_doc, p2);
            p2 = new XYZ(p2.X, p2.Y, dOffsetHeight + dElevation2);
            XmlNode xmlp2 = m_xmlDoc.CreateElement("End_point");
            Utility.SetAttribute(m_xmlDoc, xmlp2, "name", "结束点");
            Utility.SetContent(xmlp2, Utility.XYZtoString(p2));
            xmlBaseLine.AppendChild(xmlp2);

            Utility.GetIdXml(beam,xmlBeam,m_xmlDoc);
        }

        /// <summary>
        /// 是否为矩形梁
        /// </summary>
        /// <param name="lstCurves"></param>
        /// <returns></returns>
        private bool IsRectBeam(List<Curve> lstCurves)
        {
            // Only edges 0 and 2 are compared; edges 1 and 3 are not checked against each other.
            if (lstCurves.Count !=4)
            {
                return false;
            }
            foreach (Curve curve in lstCurves)
            {
                if (!(curve is Line))
                {
                    return false;
                }
            }
            Line lenLine = lstCurves[0] as Line;
            Line heightLine = lstCurves[2] as Line;
            XYZ len1 = lenLine.GetEndPoint(0);
            XYZ len2 = lenLine.GetEndPoint(1);
            XYZ height1 = heightLine.GetEndPoint(0);
            XYZ height2 = heightLine.GetEndPoint(1);
            // The edge vectors are compared with their lengths, so they must be equal or exactly
            // opposite within 0.001. For example, (0,0)-(0.5,0) gives (-0.5,0,0) and (0.5,1)-(0,1)
            // gives (0.5,0,0), which equals -v2, so the result is true.
            XYZ v1 = len1 - len2;
            XYZ v2 = height1 - height2;
            if (v1.DistanceTo(v2) < 0.001 || v1.DistanceTo(-v2)<0.001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 梁截面形状
        /// </summary>
        /// <param name="beam"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        private List<Curve> GetBeamSection(FamilyInstance beam,Line line)
        {
            // A family already read once is served from the ExportXml cache without opening it
            // again.
            Family beamFamily = beam.Symbol.Family;
            FamilayInfo finfo = ExportXml.GetFamilyInfo(beamFamily.Id);
            if (finfo != null)
            {
                return finfo.lstlstCurve;
            }

            // The family document opened here is closed without saving on each return path that
            // follows.
            Document familyDoc = m_doc.EditFamily(beamFamily);
            if (familyDoc != null && familyDoc.IsFamilyDocument)
            {
                FilteredElementCollector col = new FilteredElementCollector(familyDoc);
                col.OfClass(typeof(Sweep));
                IList<Element> eless = col.ToElements();
                // The family must contain exactly one sweep; zero or several give no section.
                if (eless.Count!=1)
                {
                    familyDoc.Close(false);
                    return null;
                }
                Sweep sweep = eless[0] as Sweep;
                Sketch sk = sweep.ProfileSketch;
                FamilySymbolProfile fp = sweep.ProfileSymbol;

                //族文件中Profile法
                if (sk != null)
                {
                    CurveArrArray cas = sk.Profile;
                    // Only a single closed loop is accepted, so profiles with holes or several
                    // loops are rejected.
                    if (cas.Size != 1)
                    {
                        familyDoc.Close(false);
                        return null;
                    }
                    SketchPlane sp = sk.SketchPlane;
                    Plane pp = sp.GetPlane();
                    // The transform is built from the sketch plane's axes and origin and then
                    // inverted. It maps the profile into plane-local coordinates, which is what
                    // the X comparison in GetXml relies on.
                    Transform trnf = Transform.Identity;
                    trnf.BasisX = pp.XVec;
                    trnf.BasisY = pp.YVec;
                    trnf.BasisZ = pp.Normal;
                    trnf.Origin = pp.Origin;
                    trnf = trnf.Inverse;

                    CurveArray cur = cas.get_Item(0);
                    List<Curve> lstCurve = new List<Curve>();
                    foreach (Curve curve in cur)
                    {
                        // Each curve is transformed into a new curve, so the list stays usable
                        // after the family document is closed.
                        lstCurve.Add(curve.CreateTransformed(trnf));
                    }
                    familyDoc.Close(false);

                    ExportXml.AddFamilyInfo(new FamilayInfo { id = beamFamily.Id, lstlstCurve = lstCurve });
                    return lstCurve;
                }
                else if (fp != null)
                {//载入的训轮廓族的话，其实无法区分出来  像做在族里的效果，，
                    // beamFamily is reassigned to the profile family, which is opened as a nested
                    // family from familyDoc.
                    beamFamily = fp.Profile.Family;
                    Document profileFamilyDoc = familyDoc.EditFamily(beamFamily);
                    if (profileFamilyDoc != null && profileFamilyDoc.IsFamilyDocument)
                    {
                        FilteredElementCollector col1 = new FilteredElementCollector(profileFamilyDoc);
                        col1.OfClass(typeof(CurveElement));
                        IList<Element> eles = col1.ToElements();
                        List<Curve> lstCurves = new List<Curve>();
                        foreach (Element ele in eles)
                        {
                            // Every CurveElement is taken as a DetailCurve, and its curve is
                            // cloned so it outlives the closed profile document. No plane
                            // transform is applied, so the curves stay in the profile family's
                            // coordinates.
                            DetailCurve dc = ele as DetailCurve;
                            LocationCurve lc = dc.Location as LocationCurve;
                            lstCurves.Add(lc.Curve.Clone());
                        }
                        profileFamilyDoc.Close(false);
                        familyDoc.Close(false);

                        // The order matters because IsRectBeam and GetXml read the edges by index.
                        lstCurves = Utility.SortCurves(lstCurves, m_app);
                        
                        // The cache key is the beam's own family id, not the profile family's, so
                        // later lookups at the top of this method find it.
                        ExportXml.AddFamilyInfo(new FamilayInfo { id = beam.Symbol.Family.Id, lstlstCurve = lstCurves });
                        return lstCurves;
                    }
                    else
                    {
                        profileFamilyDoc.Close(false);
                        familyDoc.Close(false);
                        return null;
                    }
                }
            }
            // Reached when the opened document is not a family document; it is still closed
            // without saving.
            familyDoc.Close(false);
            return null;
        }


    }
}
