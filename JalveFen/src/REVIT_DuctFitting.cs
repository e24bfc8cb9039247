/*
 * Converts Revit duct fittings to and from a TCH_DBHFITTING XML description. On export, GetXml
 * sorts a fitting by its connector count and geometry into an elbow, transition, tee or cross. It
 * appends that element, then one flange element per connector whose origin ExportXml has not yet
 * recorded. On import, Draw reads the fitting's name attribute from m_xml and rebuilds the fitting
 * between ducts in m_lstOther, matched by connector origins within 0.001 of the XML points, so
 * those ducts need an m_createdEntityId first. Elbow and cross drawing first stretch duct ends to
 * the fitting centre and call Revit's fitting creation methods; if that throws, they place a
 * family symbol from the duct type's routing preferences and connect it by hand.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace JalveFen
{
    /// <summary>
    /// One entity class covers both export (GetXml on a Revit element) and import (Draw from
    /// m_xml). It uses the inherited m_doc, m_xmlDoc, m_xml, m_level and m_lstOther, and adds no
    /// fields of its own.
    /// </summary>
    class REVIT_DuctFitting : REVIT_Entity
    {
        public REVIT_DuctFitting(UIApplication app, Level level, System.Xml.XmlNode node)
            : base(app, level, node)
        {
        }

        public REVIT_DuctFitting():base()
        {
        }

        /// <summary>
        /// Overrides the base type tag with eDuctFitting.
        /// </summary>
        public override TgType GetEntityType()
        {
            return TgType.eDuctFitting;
        }

        /// <summary>
        /// True only when the instance's category id, read as a BuiltInCategory, is
        /// OST_DuctFitting; every other category returns false. The instance must have a category,
        /// because Category is dereferenced without a check.
        /// </summary>
        public static bool IsDuctFitting(FamilyInstance ent)
        {
            BuiltInCategory bic = (BuiltInCategory)ent.Category.Id.IntegerValue;
            
            if (bic == BuiltInCategory.OST_DuctFitting)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The four strings compared here are the same ones the elbow, transition, tee and cross
        /// writers put in the name attribute of TCH_DBHFITTING. Any other value, including the
        /// flange name, draws nothing, as does a missing attribute (null).
        /// </summary>
        public override void Draw()
        {
            string sDuctFittngType = GetDuctFittingType();

            if (sDuctFittngType == null)
            {
                return;
            }

            if (sDuctFittngType == "弯头")
            {
                DrawEblowFitting();
            }
            else if (sDuctFittngType == "变径")
            {
                DrawUnionFitting();
            }
            else if (sDuctFittngType == "三通")
            {
                DrawTeeFitting();
            }
            else if (sDuctFittngType == "四通")
            {
                DrawCrossFitting();
            }
        }

        // 根据Revit风管配件类型，判断Tangent风管配件类型，并获取相关几何信息
        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            // Only a FamilyInstance has the MEPModel connectors and point location used below; any
            // other element returns without writing anything.
            FamilyInstance famInst = ent as FamilyInstance;

            if (famInst == null)
            {
                return;
            }

            // The location point is the reference that every direction vector below is measured
            // from; the code expects a point-based location and dereferences it directly.
            LocationPoint location = famInst.Location as LocationPoint;
            XYZ ptLoc = location.Point;
            // The level comes from the location's Z rather than from the instance itself; its
            // Elevation is later subtracted from every exported Z so the written points are
            // level-relative.
            Level level = Utility.GetLevel(m_doc, ptLoc.Z);

            // GetEnitySpecialXml supplies the per-entity node that all fitting and flange elements
            // are appended to; when it returns null nothing is exported, flanges included.
            XmlNode xmlEntity = ExportXml.GetEnitySpecialXml(ref xmlData, level, ent);

            if (xmlEntity == null)
            {
                return;
            }

            // Connector count picks the fitting kind: 3 gives a tee, 4 a cross, and 2 a transition
            // or an elbow decided by geometry. Any other count writes no fitting element, but the
            // flange loop below still runs over its connectors.
            int nConnectorNum = famInst.MEPModel.ConnectorManager.Connectors.Size;
            if (nConnectorNum == 3)
            {
                GetTeeFittingXml(famInst, ptLoc, level, xmlEntity);
            }
            else if (nConnectorNum == 4)
            {
                GetCrossFittingXml(famInst, ptLoc, level, xmlEntity);
            }
            else if (nConnectorNum == 2)
            {
                // The two connectors are taken in iterator order. GetEblowFittingXml and
                // GetUnionFittingXml read them again in the same way from a fresh iterator, so
                // conn1 is their start end.
                ConnectorSetIterator iter = famInst.MEPModel.ConnectorManager.Connectors.ForwardIterator();
                iter.MoveNext();
                Connector conn1 = iter.Current as Connector;
                iter.MoveNext();
                Connector conn2 = iter.Current as Connector;

                // vectQ points from the location out to conn1 and vectZ from conn2 in to the
                // location, so a straight piece gives two equal vectors. Example: location
                // (0,0,0), conn1 (1,0,0), conn2 (-1,0,0) gives vectQ = vectZ = (1,0,0) and a
                // transition; conn2 at (0,1,0) gives vectZ = (0,-1,0) and an elbow.
                XYZ vectQ = conn1.Origin - ptLoc;
                XYZ vectZ = ptLoc - conn2.Origin;
                vectQ = vectQ.Normalize();
                vectZ = vectZ.Normalize();

                // A vector of zero length after Normalize, which happens when a connector sits on
                // the location point, is also treated as straight, so such a fitting is exported
                // as a transition.
                if (vectQ.DistanceTo(XYZ.Zero) < 0.001 ||
                        vectZ.DistanceTo(XYZ.Zero) < 0.001 ||
                        vectQ.DistanceTo(vectZ) < 0.001)
                {
                    GetUnionFittingXml(famInst, ptLoc, level, xmlEntity);
                }
                else
                {
                    GetEblowFittingXml(famInst, ptLoc, level, xmlEntity);
                }
            }

            // Every connector gets a flange unless FindFlange reports its origin as already
            // exported. AddFlange records the origin before the element is written, so a later
            // fitting whose connector has the same origin, as FindFlange judges it, skips that
            // flange.
            foreach (Connector conn in famInst.MEPModel.ConnectorManager.Connectors)
            {
                if (ExportXml.FindFlange(conn.Origin))
                {
                    continue;
                }

                double dWidth = 0.0;
                double dHeight = 0.0;

                // 取出风管尺寸
                if (conn.Shape == ConnectorProfileType.Round)
                {
                    // A round profile is described by its diameter in both dimensions. These sizes
                    // stay in API units because GetFlangeXml converts them itself.
                    dWidth = conn.Radius * 2.0;
                    dHeight = conn.Radius * 2.0;
                }
                else
                {
                    dWidth = conn.Width;
                    dHeight = conn.Height;
                }

                ExportXml.AddFlange(conn.Origin);

                // vectMove points from the fitting's location out through the connector, and the
                // flange is a segment of twice dFlangeSize centred on the connector origin along
                // it. Example: origin (3,0,0), location (0,0,0), size s gives ptS (3−s,0,0) and
                // ptE (3+s,0,0).
                XYZ vectMove = conn.Origin - ptLoc;
                vectMove = vectMove.Normalize();

                // 0.1 is converted into API units here because ptS and ptE are built in API space
                // and GetFlangeXml converts them back with CovertFromAPI; adding the raw 0.1 would
                // mix unit systems.
                double dFlangeSize = Unit.CovertToAPI(0.1, m_doc);
                XYZ ptS = conn.Origin - vectMove * dFlangeSize;
                XYZ ptE = conn.Origin + vectMove * dFlangeSize;
                // Only Z is shifted by the level elevation, matching what the fitting writers do
                // to their points before conversion.
                ptS = new XYZ(ptS.X, ptS.Y, ptS.Z - level.Elevation);
                ptE = new XYZ(ptE.X, ptE.Y, ptE.Z - level.Elevation);

                // The normal is taken from the fitting's own solid geometry at the connector
                // origin, still in API space; draw style 1 and the fitting's section shape are
                // passed along unchanged.
                XYZ vectNormal = GetFlangeNormal(
                    famInst, dWidth, dHeight, conn.Origin);

                GetFlangeXml(ptS, ptE, dWidth, dHeight, vectNormal, 1, 
                    GetFittingShape(famInst), xmlEntity);
            }
        }

        /// <summary>
        /// Finds the first planar face of the fitting's solids that contains pt, takes the first
        /// edge of its first loop, and returns the unit vector from pt to that edge's midpoint. For
        /// a non-square section with a straight edge, the choice between the loop's first two edges
        /// is made by length against width and height. BasisZ is returned when no face contains pt.
        /// </summary>
        private XYZ GetFlangeNormal(FamilyInstance famInst, 
            double dWidth, double dHeight, XYZ pt)
        {
            List<Solid> lstSolid = new List<Solid>();
            Utility.GetGeoSolid(famInst, ref lstSolid);

            foreach (Solid sld in lstSolid)
            {
                foreach (Face face in sld.Faces)
                {
                    if (!(face is PlanarFace))
                    {
                        continue;
                    }

                    // Project gives the closest point on the face, or null. Only a projection
                    // within 0.001 of pt counts as the face containing pt; the rest are skipped.
                    IntersectionResult ret = face.Project(pt);

                    if (ret == null)
                    {
                        continue;
                    }

                    if (pt.DistanceTo(ret.XYZPoint) > 0.001)
                    {
                        continue;
                    }

                    foreach (EdgeArray curArry in face.EdgeLoops)
                    {
                        foreach (Edge e in curArry)
                        {
                            Curve curve = e.AsCurve();

                            // The edge swap applies only when the first edge is a straight line
                            // and width and height differ by more than 0.001. Round or square
                            // sections and curved edges keep the first edge as is.
                            if (curve is Line &&
                                    Math.Abs(dWidth - dHeight) > 0.001)
                            {
                                if (curArry.Size > 1)
                                {
                                    Edge e1 = curArry.get_Item(0);
                                    Edge e2 = curArry.get_Item(1);

                                    Curve c1 = e1.AsCurve();
                                    Curve c2 = e2.AsCurve();

                                    // Example: width 0.8, height 0.4 and a loop whose first two
                                    // edges are 0.4 and 0.8 long: c1 is shorter while width >
                                    // height, so c2 (the 0.8 edge) is used. With width 0.4, height
                                    // 0.8 and first edges 0.8 then 0.4, c1 is longer while width <
                                    // height, so c2 (the 0.4 edge) is used; other cases keep the
                                    // current edge.
                                    if ((c1.Length < c2.Length && dWidth > dHeight) ||
                                            (c1.Length > c2.Length && dWidth < dHeight))
                                    {
                                        curve = c2;
                                    }
                                }
                            }

                            // Evaluate with normalized parameter 0.5 gives the edge midpoint. The
                            // method returns on the first edge it reaches, so no later edge, loop,
                            // face or solid is examined.
                            XYZ ptMid = curve.Evaluate(0.5, true);
                            XYZ vect = ptMid - pt;
                            XYZ vectNormale = vect.Normalize();

                            return vectNormale;
                        }
                    }
                }
            }

            // Reached when no planar face contains pt, for example when GetGeoSolid fills no
            // solids.
            return XYZ.BasisZ;
        }

        // 弯头
        private void GetEblowFittingXml(FamilyInstance famInst,
            XYZ ptLoc, Level level, XmlNode xmlEntity)
        {
            // <TCH_DBHFITTING>
            XmlNode xmlFitting = m_xmlDoc.CreateElement("TCH_DBHFITTING");
            // Elbow layout: DrawStyle 1, SectionType, a BasisZ normal, then start, inflection and
            // end points followed by start and end sizes. The name value written here is what Draw
            // matches to call DrawEblowFitting.
            Utility.SetAttribute(m_xmlDoc, xmlFitting, "name", "弯头");
            xmlEntity.AppendChild(xmlFitting);

            // <DrawStyle>
            XmlNode xmlDrawStyle = m_xmlDoc.CreateElement("DrawStyle");
            Utility.SetAttribute(m_xmlDoc, xmlDrawStyle, "name", "绘制样式");
            Utility.SetAttribute(m_xmlDoc, xmlDrawStyle, "comment", "绘制表现形式1:内外圆弧,2:消音,3…");
            xmlDrawStyle.InnerText = "1";
            xmlFitting.AppendChild(xmlDrawStyle);

            // Section type comes from the first connector only, and decides below whether
            // Width/Height or the diameter is written for both ends.
            int nSectionType = GetFittingShape(famInst);
            // <SectionType>
            XmlNode xmlSectionType = m_xmlDoc.CreateElement("SectionType");
            Utility.SetAttribute(m_xmlDoc, xmlSectionType, "name", "截面类型");
            Utility.SetAttribute(m_xmlDoc, xmlSectionType, "comment", "风管截面的形状0:矩形,1:圆形");
            xmlSectionType.InnerText = nSectionType.ToString();
            xmlFitting.AppendChild(xmlSectionType);

            ConnectorSetIterator iter = famInst.MEPModel.ConnectorManager.Connectors.ForwardIterator();

            iter.MoveNext();
            Connector conn1 = iter.Current as Connector;
            iter.MoveNext();
            Connector conn2 = iter.Current as Connector;

            // <NormalDir>
            XmlNode xmlNormalDir = m_xmlDoc.CreateElement("NormalDir");
            Utility.SetAttribute(m_xmlDoc, xmlNormalDir, "name", "法向量");
            // The normal is always written as BasisZ, whatever plane the elbow bends in.
            // DrawEblowFitting(ptS, ptE) reads it back to measure the bend angle.
            xmlNormalDir.InnerText = Utility.XYZtoString(XYZ.BasisZ);
            xmlFitting.AppendChild(xmlNormalDir);

            // dOffset is added after CovertFromAPI, so it is in the converted units. Each end
            // point moves that far toward the location point. Example: conn1 at (2,0,0) and
            // location (0,0,0) give vectMove (−1,0,0), so the start shifts by −0.1 in X.
            double dOffset = 0.1;

            // <Start_point>
            XmlNode xmlStartPoint = m_xmlDoc.CreateElement("Start_point");
            Utility.SetAttribute(m_xmlDoc, xmlStartPoint, "name", "起点位置");
            // Z is made level-relative before conversion, the same order used for every point this
            // class exports.
            XYZ ptS = new XYZ(conn1.Origin.X, conn1.Origin.Y, conn1.Origin.Z - level.Elevation);
            ptS = Unit.CovertFromAPI(m_doc, ptS);
            XYZ vectMove = ptLoc - conn1.Origin;
            vectMove = vectMove.Normalize();
            ptS += vectMove * dOffset;
            Utility.SetContent(xmlStartPoint, Utility.XYZtoString(ptS));
            xmlFitting.AppendChild(xmlStartPoint);

            // <Inflection_point>
            XmlNode xmlInflectionPoint = m_xmlDoc.CreateElement("Inflection_point");
            Utility.SetAttribute(m_xmlDoc, xmlInflectionPoint, "name", "拐点位置");
            // The inflection point is the location point itself, with only the level shift and
            // conversion applied and no offset.
            XYZ ptInflection = new XYZ(ptLoc.X, ptLoc.Y, ptLoc.Z - level.Elevation);
            ptInflection = Unit.CovertFromAPI(m_doc, ptInflection);
            Utility.SetContent(xmlInflectionPoint, Utility.XYZtoString(ptInflection));
            xmlFitting.AppendChild(xmlInflectionPoint);

            // <End_point>
            XmlNode xmlEndPoint = m_xmlDoc.CreateElement("End_point");
            Utility.SetAttribute(m_xmlDoc, xmlEndPoint, "name", "终点位置");
            XYZ ptE = new XYZ(conn2.Origin.X, conn2.Origin.Y, conn2.Origin.Z - level.Elevation);
            ptE = Unit.CovertFromAPI(m_doc, ptE);
            // vectZ also points inward, from conn2 toward the location, so both end points move
            // toward the inflection point by the same amount.
            XYZ vectZ = ptLoc - conn2.Origin;
            vectZ = vectZ.Normalize();
            ptE += vectZ * dOffset;
            Utility.SetContent(xmlEndPoint, Utility.XYZtoString(ptE));
            xmlFitting.AppendChild(xmlEndPoint);

            double dWidthS = 0.0;
            double dWidthE = 0.0;
            double dHeightS = 0.0;
            double dHeightE = 0.0;

            // Rectangular sections write each end's Width and Height; round ones write the
            // diameter into both, so the same four elements are present either way.
            if (nSectionType == 0)
            {
                dWidthS = Unit.CovertFromAPI(m_doc, conn1.Width);
                dHeightS = Unit.CovertFromAPI(m_doc, conn1.Height);
                dWidthE = Unit.CovertFromAPI(m_doc, conn2.Width);
                dHeightE = Unit.CovertFromAPI(m_doc, conn2.Height);
            }
            else
            {
                dWidthS = Unit.CovertFromAPI(m_doc, conn1.Radius * 2.0);
                dHeightS = Unit.CovertFromAPI(m_doc, conn1.Radius * 2.0);
                dWidthE = Unit.CovertFromAPI(m_doc, conn2.Radius * 2.0);
                dHeightE = Unit.CovertFromAPI(m_doc, conn2.Radius * 2.0);
            }

            // <Width_Start>
            XmlNode xmlWidthS = m_xmlDoc.CreateElement("Width_start");
            Utility.SetAttribute(m_xmlDoc, xmlWidthS, "name", "起始端宽度");
            xmlWidthS.InnerText = dWidthS.ToString();
            xmlFitting.AppendChild(xmlWidthS);

            // <Width_End>
            XmlNode xmlWidthE = m_xmlDoc.CreateElement("Width_end");
            Utility.SetAttribute(m_xmlDoc, xmlWidthE, "name", "终止端宽度");
            xmlWidthE.InnerText = dWidthE.ToString();
            xmlFitting.AppendChild(xmlWidthE);

            // <Height_Start>
            XmlNode xmlHeightS = m_xmlDoc.CreateElement("Height_start");
            Utility.SetAttribute(m_xmlDoc, xmlHeightS, "name", "起始端高度");
            xmlHeightS.InnerText = dHeightS.ToString();
            xmlFitting.AppendChild(xmlHeightS);

            // <Height_End>
            XmlNode xmlHeightE = m_xmlDoc.CreateElement("Height_end");
            Utility.SetAttribute(m_xmlDoc, xmlHeightE, "name", "终止端高度");
            xmlHeightE.InnerText = dHeightE.ToString();
            xmlFitting.AppendChild(xmlHeightE);
        }

        // 轴心线变径
        private void GetUnionFittingXml(FamilyInstance famInst,
            XYZ ptLoc, Level level, XmlNode xmlEntity)
        {
            // <TCH_DBHFITTING>
            XmlNode xmlFitting = m_xmlDoc.CreateElement("TCH_DBHFITTING");
            // Transition layout: start and end section types, both the single value from
            // GetFittingShape, then per-end sizes and a BasisZ normal. Start and end points are
            // pulled inward along the conn1→conn2 axis, followed by a start direction and a fixed
            // PlusEdge of 50.
            Utility.SetAttribute(m_xmlDoc, xmlFitting, "name", "变径");
            xmlEntity.AppendChild(xmlFitting);

            int nSectionType = GetFittingShape(famInst);
            // <SectionType_start>
            XmlNode xmlSectionTypeStart = m_xmlDoc.CreateElement("SectionType_start");
            Utility.SetAttribute(m_xmlDoc, xmlSectionTypeStart, "name", "起始端截面类型");
            Utility.SetAttribute(m_xmlDoc, xmlSectionTypeStart, "comment", "风管截面的形状0:矩形,1:圆形");
            xmlSectionTypeStart.InnerText = nSectionType.ToString();
            xmlFitting.AppendChild(xmlSectionTypeStart);

            // <SectionType_end>
            XmlNode xmlSectionTypeEnd = m_xmlDoc.CreateElement("SectionType_end");
            Utility.SetAttribute(m_xmlDoc, xmlSectionTypeEnd, "name", "终止端截面类型");
            Utility.SetAttribute(m_xmlDoc, xmlSectionTypeEnd, "comment", "风管截面的形状0:矩形,1:圆形");
            xmlSectionTypeEnd.InnerText = nSectionType.ToString();
            xmlFitting.AppendChild(xmlSectionTypeEnd);

            // Connectors come in iterator order, the same order GetXml used when it judged this
            // two-connector fitting to be straight.
            ConnectorSetIterator iter = famInst.MEPModel.ConnectorManager.Connectors.ForwardIterator();

            iter.MoveNext();
            Connector conn1 = iter.Current as Connector;
            iter.MoveNext();
            Connector conn2 = iter.Current as Connector;

            double dWidthS = 0.0;
            double dWidthE = 0.0;
            double dHeightS = 0.0;
            double dHeightE = 0.0;

            if (nSectionType == 0)
            {
                dWidthS = Unit.CovertFromAPI(m_doc, conn1.Width);
                dHeightS = Unit.CovertFromAPI(m_doc, conn1.Height);
                dWidthE = Unit.CovertFromAPI(m_doc, conn2.Width);
                dHeightE = Unit.CovertFromAPI(m_doc, conn2.Height);
            }
            else
            {
                dWidthS = Unit.CovertFromAPI(m_doc, conn1.Radius * 2.0);
                dHeightS = Unit.CovertFromAPI(m_doc, conn1.Radius * 2.0);
                dWidthE = Unit.CovertFromAPI(m_doc, conn2.Radius * 2.0);
                dHeightE = Unit.CovertFromAPI(m_doc, conn2.Radius * 2.0);
            }

            // <Width_Start>
            XmlNode xmlWidthS = m_xmlDoc.CreateElement("Width_Start");
            Utility.SetAttribute(m_xmlDoc, xmlWidthS, "name", "起始端宽度");
            xmlWidthS.InnerText = dWidthS.ToString();
            xmlFitting.AppendChild(xmlWidthS);

            // <Width_End>
            XmlNode xmlWidthE = m_xmlDoc.CreateElement("Width_End");
            Utility.SetAttribute(m_xmlDoc, xmlWidthE, "name", "终止端宽度");
            xmlWidthE.InnerText = dWidthE.ToString();
            xmlFitting.AppendChild(xmlWidthE);

            // <Height_Start>
            XmlNode xmlHeightS = m_xmlDoc.CreateElement("Height_Start");
            Utility.SetAttribute(m_xmlDoc, xmlHeightS, "name", "起始端高度");
            xmlHeightS.InnerText = dHeightS.ToString();
            xmlFitting.AppendChild(xmlHeightS);

            // <Height_End>
            XmlNode xmlHeightE = m_xmlDoc.CreateElement("Height_End");
            Utility.SetAttribute(m_xmlDoc, xmlHeightE, "name", "终止端高度");
            xmlHeightE.InnerText = dHeightE.ToString();
            xmlFitting.AppendChild(xmlHeightE);

            // <NormalDir>
            XmlNode xmlNormalDir = m_xmlDoc.CreateElement("NormalDir");
            Utility.SetAttribute(m_xmlDoc, xmlNormalDir, "name", "法向量");
            xmlNormalDir.InnerText = Utility.XYZtoString(XYZ.BasisZ);
            xmlFitting.AppendChild(xmlNormalDir);

            double dOffset = 0.1;

            // vect runs from conn1 to conn2. As a unit vector it can be applied after conversion:
            // the start moves along it and the end against it, so both move 0.1 toward each other.
            // Example: converted ends (0,0,0) and (c,0,0) become (0.1,0,0) and (c−0.1,0,0).
            XYZ vect = conn2.Origin - conn1.Origin;
            vect = vect.Normalize();

            // <Start_point>
            XmlNode xmlStartPoint = m_xmlDoc.CreateElement("Start_point");
            Utility.SetAttribute(m_xmlDoc, xmlStartPoint, "name", "起点位置");
            XYZ ptS = new XYZ(conn1.Origin.X, conn1.Origin.Y, conn1.Origin.Z - level.Elevation);
            ptS = Unit.CovertFromAPI(m_doc, ptS);
            ptS += vect * dOffset;
            Utility.SetContent(xmlStartPoint, Utility.XYZtoString(ptS));
            xmlFitting.AppendChild(xmlStartPoint);

            // <Start_direction>
            XmlNode xmlStartDirection = m_xmlDoc.CreateElement("Start_direction");
            Utility.SetAttribute(m_xmlDoc, xmlStartDirection, "name", "起点方向");
            // Start_direction is the conn1→conn2 unit vector itself, written without conversion.
            Utility.SetContent(xmlStartDirection, Utility.XYZtoString(vect));
            xmlFitting.AppendChild(xmlStartDirection);

            // <End_point>
            XmlNode xmlEndPoint = m_xmlDoc.CreateElement("End_point");
            Utility.SetAttribute(m_xmlDoc, xmlEndPoint, "name", "终点位置");
            XYZ ptE = new XYZ(conn2.Origin.X, conn2.Origin.Y, conn2.Origin.Z - level.Elevation);
            ptE = Unit.CovertFromAPI(m_doc, ptE);
            ptE -= vect * dOffset;
            Utility.SetContent(xmlEndPoint, Utility.XYZtoString(ptE));
            xmlFitting.AppendChild(xmlEndPoint);

            // PlusEdge gets an empty name attribute and the fixed text 50, the same as in the tee
            // and cross writers.
            XmlNode xmlPlusEdge = m_xmlDoc.CreateElement("PlusEdge");
            Utility.SetAttribute(m_xmlDoc, xmlPlusEdge, "name", "");
            xmlPlusEdge.InnerText = "50";
            xmlFitting.AppendChild(xmlPlusEdge);
        }

        // 三通
        private void GetTeeFittingXml(FamilyInstance famInst,
            XYZ ptLoc, Level level, XmlNode xmlEntity)
        {
            // <TCH_DBHFITTING>
            XmlNode xmlFitting = m_xmlDoc.CreateElement("TCH_DBHFITTING");
            // Tee layout: after sorting, conn1 and conn2 form the straight run written as Start
            // and End, and conn3 is the branch. Each point is pulled 0.1 toward the location and
            // paired with its outward unit direction, followed by the three sizes.
            Utility.SetAttribute(m_xmlDoc, xmlFitting, "name", "三通");
            xmlEntity.AppendChild(xmlFitting);

            // <DrawStyle>
            XmlNode xmlDrawStyle = m_xmlDoc.CreateElement("DrawStyle");
            Utility.SetAttribute(m_xmlDoc, xmlDrawStyle, "name", "绘制样式");
            Utility.SetAttribute(m_xmlDoc, xmlDrawStyle, "comment", "绘制表现形式1:内外圆弧,2:消音,3…");
            xmlDrawStyle.InnerText = "1";
            xmlFitting.AppendChild(xmlDrawStyle);

            int nSectionType = GetFittingShape(famInst);
            // <SectionType>
            XmlNode xmlSectionType = m_xmlDoc.CreateElement("SectionType");
            Utility.SetAttribute(m_xmlDoc, xmlSectionType, "name", "截面类型");
            Utility.SetAttribute(m_xmlDoc, xmlSectionType, "comment", "风管截面的形状0:矩形,1:圆形");
            xmlSectionType.InnerText = nSectionType.ToString();
            xmlFitting.AppendChild(xmlSectionType);

            ConnectorSetIterator iter = famInst.MEPModel.ConnectorManager.Connectors.ForwardIterator();

            iter.MoveNext();
            Connector conn1 = iter.Current as Connector;
            iter.MoveNext();
            Connector conn2 = iter.Current as Connector;
            iter.MoveNext();
            Connector conn3 = iter.Current as Connector;

            // All three vectors point outward from the location toward their connectors; they are
            // used only for sorting and are recomputed afterwards.
            XYZ vect1 = conn1.Origin - ptLoc;
            XYZ vect2 = conn2.Origin - ptLoc;
            XYZ vect3 = conn3.Origin - ptLoc;
            vect1 = vect1.Normalize();
            vect2 = vect2.Normalize();
            vect3 = vect3.Normalize();

            // Sorts so conn1 and conn2 point opposite ways and conn3 is the branch. If 1 and 2 are
            // opposite nothing moves; if 1 is opposite 3, then 2 and 3 swap; otherwise 1 and 3
            // swap. Example: vect1 (0,1,0), vect2 (1,0,0), vect3 (−1,0,0) fails both tests, so 1
            // and 3 swap, leaving (−1,0,0) and (1,0,0) as the run and (0,1,0) as the branch.
            if (vect1.DistanceTo(-vect2) > 0.001)
            {
                if (vect1.DistanceTo(-vect3) < 0.001)
                {
                    Connector conn = conn3;
                    conn3 = conn2;
                    conn2 = conn;
                }
                else
                {
                    Connector temp = conn3;
                    conn3 = conn1;
                    conn1 = temp;
                }
            }

            // <NormalDir>
            XmlNode xmlNormalDir = m_xmlDoc.CreateElement("NormalDir");
            Utility.SetAttribute(m_xmlDoc, xmlNormalDir, "name", "法向量");
            xmlNormalDir.InnerText = Utility.XYZtoString(XYZ.BasisZ);
            xmlFitting.AppendChild(xmlNormalDir);

            double dOffset = 0.1;
            // Directions are recomputed because after a swap the earlier vect1 to vect3 belong to
            // the old order.
            vect1 = conn1.Origin - ptLoc;
            vect1 = vect1.Normalize();

            // <Start_point>
            XmlNode xmlStartPoint = m_xmlDoc.CreateElement("Start_point");
            Utility.SetAttribute(m_xmlDoc, xmlStartPoint, "name", "起点位置");
            XYZ ptS = new XYZ(conn1.Origin.X, conn1.Origin.Y, conn1.Origin.Z - level.Elevation);
            ptS = Unit.CovertFromAPI(m_doc, ptS);
            // vect1 points outward, so subtracting moves the start point 0.1 toward the location,
            // while Start_direction keeps the outward vector.
            ptS -= vect1 * dOffset;
            Utility.SetContent(xmlStartPoint, Utility.XYZtoString(ptS));
            xmlFitting.AppendChild(xmlStartPoint);

            // <Start_direction>
            XmlNode xmlStartDirection = m_xmlDoc.CreateElement("Start_direction");
            Utility.SetAttribute(m_xmlDoc, xmlStartDirection, "name", "起点方向");
            Utility.SetContent(xmlStartDirection, Utility.XYZtoString(vect1));
            xmlFitting.AppendChild(xmlStartDirection);

            vect2 = conn2.Origin - ptLoc;
            vect2 = vect2.Normalize();

            // <End_point>
            XmlNode xmlEndPoint = m_xmlDoc.CreateElement("End_point");
            Utility.SetAttribute(m_xmlDoc, xmlEndPoint, "name", "终点位置");
            XYZ ptE = new XYZ(conn2.Origin.X, conn2.Origin.Y, conn2.Origin.Z - level.Elevation);
            ptE = Unit.CovertFromAPI(m_doc, ptE);
            ptE -= vect2 * dOffset;
            Utility.SetContent(xmlEndPoint, Utility.XYZtoString(ptE));
            xmlFitting.AppendChild(xmlEndPoint);

            // <End_direction>
            XmlNode xmlEndDirection = m_xmlDoc.CreateElement("End_direction");
            Utility.SetAttribute(m_xmlDoc, xmlEndDirection, "name", "终点方向");
            Utility.SetContent(xmlEndDirection, Utility.XYZtoString(vect2));
            xmlFitting.AppendChild(xmlEndDirection);

            vect3 = conn3.Origin - ptLoc;
            vect3 = vect3.Normalize();

            // <Branch_point>
            XmlNode xmlBranchPoint = m_xmlDoc.CreateElement("Branch_point");
            Utility.SetAttribute(m_xmlDoc, xmlBranchPoint, "name", "支管位置");
            XYZ ptB = new XYZ(conn3.Origin.X, conn3.Origin.Y, conn3.Origin.Z - level.Elevation);
            ptB = Unit.CovertFromAPI(m_doc, ptB);
            ptB -= vect3 * dOffset;
            Utility.SetContent(xmlBranchPoint, Utility.XYZtoString(ptB));
            xmlFitting.AppendChild(xmlBranchPoint);

            // <Branch_direction>
            XmlNode xmlBranchDirection = m_xmlDoc.CreateElement("Branch_direction");
            Utility.SetAttribute(m_xmlDoc, xmlBranchDirection, "name", "支管方向");
            Utility.SetContent(xmlBranchDirection, Utility.XYZtoString(vect3));
            xmlFitting.AppendChild(xmlBranchDirection);

            double dWidthS = 0.0;
            double dWidthE = 0.0;
            double dWidthB = 0.0;
            double dHeightS = 0.0;
            double dHeightE = 0.0;
            double dHeightB = 0.0;

            // Sizes follow the sorted order: Width_Start and Width_End belong to the run, and
            // Width_Branch to conn3.
            if (nSectionType == 0)
            {
                dWidthS = Unit.CovertFromAPI(m_doc, conn1.Width);
                dWidthE = Unit.CovertFromAPI(m_doc, conn2.Width);
                dHeightS = Unit.CovertFromAPI(m_doc, conn1.Height);
                dHeightE = Unit.CovertFromAPI(m_doc, conn2.Height);
                dWidthB = Unit.CovertFromAPI(m_doc, conn3.Width);
                dHeightB = Unit.CovertFromAPI(m_doc, conn3.Height);
            }
            else
            {
                dWidthS = Unit.CovertFromAPI(m_doc, conn1.Radius * 2);
                dHeightS = Unit.CovertFromAPI(m_doc, conn1.Radius * 2);
                dWidthE = Unit.CovertFromAPI(m_doc, conn2.Radius * 2);
                dHeightE = Unit.CovertFromAPI(m_doc, conn2.Radius * 2);
                dWidthB = Unit.CovertFromAPI(m_doc, conn3.Radius * 2);
                dHeightB = Unit.CovertFromAPI(m_doc, conn3.Radius * 2);
            }

            // <Width_Start>
            XmlNode xmlWidthS = m_xmlDoc.CreateElement("Width_Start");
            Utility.SetAttribute(m_xmlDoc, xmlWidthS, "name", "起始端宽度");
            xmlWidthS.InnerText = dWidthS.ToString();
            xmlFitting.AppendChild(xmlWidthS);

            // <Width_End>
            XmlNode xmlWidthE = m_xmlDoc.CreateElement("Width_End");
            Utility.SetAttribute(m_xmlDoc, xmlWidthE, "name", "终止端宽度");
            xmlWidthE.InnerText = dWidthE.ToString();
            xmlFitting.AppendChild(xmlWidthE);

            // <Width_Branch>
            XmlNode xmlWidthBranch = m_xmlDoc.CreateElement("Width_Branch");
            Utility.SetAttribute(m_xmlDoc, xmlWidthBranch, "name", "分支端宽度");
            xmlWidthBranch.InnerText = dWidthB.ToString();
            xmlFitting.AppendChild(xmlWidthBranch);

            // <Height_Start>
            XmlNode xmlHeightS = m_xmlDoc.CreateElement("Height_Start");
            Utility.SetAttribute(m_xmlDoc, xmlHeightS, "name", "起始端高度");
            xmlHeightS.InnerText = dHeightS.ToString();
            xmlFitting.AppendChild(xmlHeightS);

            // <Height_End>
            XmlNode xmlHeightE = m_xmlDoc.CreateElement("Height_End");
            Utility.SetAttribute(m_xmlDoc, xmlHeightE, "name", "终止端高度");
            xmlHeightE.InnerText = dHeightE.ToString();
            xmlFitting.AppendChild(xmlHeightE);

            // <Height_Branch>
            XmlNode xmlHeightBranch = m_xmlDoc.CreateElement("Height_Branch");
            Utility.SetAttribute(m_xmlDoc, xmlHeightBranch, "name", "分支端高度");
            xmlHeightBranch.InnerText = dHeightB.ToString();
            xmlFitting.AppendChild(xmlHeightBranch);

            // Fixed PlusEdge as in the other writers, written after the sizes.
            XmlNode xmlPlusEdge = m_xmlDoc.CreateElement("PlusEdge");
            Utility.SetAttribute(m_xmlDoc, xmlPlusEdge, "name", "");

            xmlPlusEdge.InnerText = "50";
            xmlFitting.AppendChild(xmlPlusEdge);
        }

        // 四通
        private void GetCrossFittingXml(FamilyInstance famInst,
            XYZ ptLoc, Level level, XmlNode xmlEntity)
        {
            // <TCH_DBHFITTING>
            XmlNode xmlFitting = m_xmlDoc.CreateElement("TCH_DBHFITTING");
            // Cross layout: like the tee but with two branches, written as Branch1 and Branch2
            // with their own sizes. The draw code later projects Branch1_point onto the Start–End
            // line to find the centre.
            Utility.SetAttribute(m_xmlDoc, xmlFitting, "name", "四通");
            xmlEntity.AppendChild(xmlFitting);

            // <DrawStyle>
            XmlNode xmlDrawStyle = m_xmlDoc.CreateElement("DrawStyle");
            Utility.SetAttribute(m_xmlDoc, xmlDrawStyle, "name", "绘制样式");
            Utility.SetAttribute(m_xmlDoc, xmlDrawStyle, "comment", "绘制表现形式1:内外圆弧,2:消音,3…");
            xmlDrawStyle.InnerText = "1";
            xmlFitting.AppendChild(xmlDrawStyle);

            int nSectionType = GetFittingShape(famInst);
            // <SectionType>
            XmlNode xmlSectionType = m_xmlDoc.CreateElement("SectionType");
            Utility.SetAttribute(m_xmlDoc, xmlSectionType, "name", "截面类型");
            Utility.SetAttribute(m_xmlDoc, xmlSectionType, "comment", "风管截面的形状0:矩形,1:圆形");
            xmlSectionType.InnerText = nSectionType.ToString();
            xmlFitting.AppendChild(xmlSectionType);

            ConnectorSetIterator iter = famInst.MEPModel.ConnectorManager.Connectors.ForwardIterator();

            iter.MoveNext();
            Connector conn1 = iter.Current as Connector;
            iter.MoveNext();
            Connector conn2 = iter.Current as Connector;
            iter.MoveNext();
            Connector conn3 = iter.Current as Connector;
            iter.MoveNext();
            Connector conn4 = iter.Current as Connector;

            XYZ vect1 = conn1.Origin - ptLoc;
            XYZ vect2 = conn2.Origin - ptLoc;
            XYZ vect3 = conn3.Origin - ptLoc;
            XYZ vect4 = conn4.Origin - ptLoc;
            vect1 = vect1.Normalize();
            vect2 = vect2.Normalize();
            vect3 = vect3.Normalize();
            vect4 = vect4.Normalize();

            // Sorting only brings conn1's opposite partner into slot 2; conn3 and conn4 are
            // whatever remains. If 1 and 2 are opposite nothing changes; if 1 is opposite 3, 2 and
            // 3 swap; otherwise 2 and 4 swap. Example: (1,0,0), (0,1,0), (0,−1,0), (−1,0,0) → 2
            // and 4 swap, giving run (1,0,0)/(−1,0,0) and branches (0,−1,0)/(0,1,0).
            if (vect1.DistanceTo(-vect2) > 0.001)
            {
                if (vect1.DistanceTo(-vect3) < 0.001)
                {
                    Connector conn = conn3;
                    conn3 = conn2;
                    conn2 = conn;
                }
                else
                {
                    Connector conn = conn4;
                    conn4 = conn2;
                    conn2 = conn;
                }
            }

            // <NormalDir>
            XmlNode xmlNormalDir = m_xmlDoc.CreateElement("NormalDir");
            Utility.SetAttribute(m_xmlDoc, xmlNormalDir, "name", "法向量");
            xmlNormalDir.InnerText = Utility.XYZtoString(XYZ.BasisZ);
            xmlFitting.AppendChild(xmlNormalDir);

            double dOffset = 0.1;
            // Recomputed after the swap, as in the tee writer; each point below is pulled 0.1
            // toward the location along its own outward direction.
            vect1 = conn1.Origin - ptLoc;
            vect1 = vect1.Normalize();

            // <Start_point>
            XmlNode xmlStartPoint = m_xmlDoc.CreateElement("Start_point");
            Utility.SetAttribute(m_xmlDoc, xmlStartPoint, "name", "起点位置");
            XYZ ptS = new XYZ(conn1.Origin.X, conn1.Origin.Y, conn1.Origin.Z - level.Elevation);
            ptS = Unit.CovertFromAPI(m_doc, ptS);
            ptS -= vect1 * dOffset;
            Utility.SetContent(xmlStartPoint, Utility.XYZtoString(ptS));
            xmlFitting.AppendChild(xmlStartPoint);

            // <Start_direction>
            XmlNode xmlStartDirection = m_xmlDoc.CreateElement("Start_direction");
            Utility.SetAttribute(m_xmlDoc, xmlStartDirection, "name", "起点方向");
            Utility.SetContent(xmlStartDirection, Utility.XYZtoString(vect1));
            xmlFitting.AppendChild(xmlStartDirection);

            vect2 = conn2.Origin - ptLoc;
            vect2 = vect2.Normalize();

            // <End_point>
            XmlNode xmlEndPoint = m_xmlDoc.CreateElement("End_point");
            Utility.SetAttribute(m_xmlDoc, xmlEndPoint, "name", "终点位置");
            XYZ ptE = new XYZ(conn2.Origin.X, conn2.Origin.Y, conn2.Origin.Z - level.Elevation);
            ptE = Unit.CovertFromAPI(m_doc, ptE);
            ptE -= vect2 * dOffset;
            Utility.SetContent(xmlEndPoint, Utility.XYZtoString(ptE));
            xmlFitting.AppendChild(xmlEndPoint);

            // <End_direction>
            XmlNode xmlEndDirection = m_xmlDoc.CreateElement("End_direction");
            Utility.SetAttribute(m_xmlDoc, xmlEndDirection, "name", "终点方向");
            Utility.SetContent(xmlEndDirection, Utility.XYZtoString(vect2));
            xmlFitting.AppendChild(xmlEndDirection);

            vect3 = conn3.Origin - ptLoc;
            vect3 = vect3.Normalize();

            // <Branch_point1>
            XmlNode xmlBranchPoint1 = m_xmlDoc.CreateElement("Branch1_point");
            Utility.SetAttribute(m_xmlDoc, xmlBranchPoint1, "name", "支管1位置");
            XYZ ptB1 = new XYZ(conn3.Origin.X, conn3.Origin.Y, conn3.Origin.Z - level.Elevation);
            ptB1 = Unit.CovertFromAPI(m_doc, ptB1);
            ptB1 -= vect3 * dOffset;
            Utility.SetContent(xmlBranchPoint1, Utility.XYZtoString(ptB1));
            xmlFitting.AppendChild(xmlBranchPoint1);

            // <Branch_direction1>
            XmlNode xmlBranchDirection1 = m_xmlDoc.CreateElement("Branch1_direction");
            Utility.SetAttribute(m_xmlDoc, xmlBranchDirection1, "name", "支管1方向");
            Utility.SetContent(xmlBranchDirection1, Utility.XYZtoString(vect3));
            xmlFitting.AppendChild(xmlBranchDirection1);

            vect4 = conn4.Origin - ptLoc;
            vect4 = vect4.Normalize();

            // <Branch_point2>
            XmlNode xmlBranchPoint2 = m_xmlDoc.CreateElement("Branch2_point");
            Utility.SetAttribute(m_xmlDoc, xmlBranchPoint2, "name", "支管2位置");
            XYZ ptB2 = new XYZ(conn4.Origin.X, conn4.Origin.Y, conn4.Origin.Z - level.Elevation);
            ptB2 = Unit.CovertFromAPI(m_doc, ptB2);
            ptB2 -= vect4 * dOffset;
            Utility.SetContent(xmlBranchPoint2, Utility.XYZtoString(ptB2));
            xmlFitting.AppendChild(xmlBranchPoint2);

            // <Branch_direction2>
            XmlNode xmlBranchDirection2 = m_xmlDoc.CreateElement("Branch2_direction");
            Utility.SetAttribute(m_xmlDoc, xmlBranchDirection2, "name", "支管2方向");
            Utility.SetContent(xmlBranchDirection2, Utility.XYZtoString(vect4));
            xmlFitting.AppendChild(xmlBranchDirection2);

            double dWidthS = 0.0;
            double dWidthE = 0.0;
            double dWidthB1 = 0.0;
            double dWidthB2 = 0.0;
            double dHeightS = 0.0;
            double dHeightE = 0.0;
            double dHeightB1 = 0.0;
            double dHeightB2 = 0.0;

            // Widths and heights use the sorted slots: Start and End for the run, Branch1 for
            // conn3 and Branch2 for conn4.
            if (nSectionType == 0)
            {
                dWidthS = Unit.CovertFromAPI(m_doc, conn1.Width);
                dWidthE = Unit.CovertFromAPI(m_doc, conn2.Width);
                dHeightS = Unit.CovertFromAPI(m_doc, conn1.Height);
                dHeightE = Unit.CovertFromAPI(m_doc, conn2.Height);
                dWidthB1 = Unit.CovertFromAPI(m_doc, conn3.Width);
                dHeightB1 = Unit.CovertFromAPI(m_doc, conn3.Height);
                dWidthB2 = Unit.CovertFromAPI(m_doc, conn4.Width);
                dHeightB2 = Unit.CovertFromAPI(m_doc, conn4.Height);
            }
            else
            {
                dWidthS = Unit.CovertFromAPI(m_doc, conn1.Radius * 2);
                dHeightS = Unit.CovertFromAPI(m_doc, conn1.Radius * 2);
                dWidthE = Unit.CovertFromAPI(m_doc, conn2.Radius * 2);
                dHeightE = Unit.CovertFromAPI(m_doc, conn2.Radius * 2);
                dWidthB1 = Unit.CovertFromAPI(m_doc, conn3.Radius * 2);
                dHeightB1 = Unit.CovertFromAPI(m_doc, conn3.Radius * 2);
                dWidthB2 = Unit.CovertFromAPI(m_doc, conn4.Radius * 2);
                dHeightB2 = Unit.CovertFromAPI(m_doc, conn4.Radius * 2);
            }

            // <WidthS>
            XmlNode xmlWidthS = m_xmlDoc.CreateElement("Width_Start");
            Utility.SetAttribute(m_xmlDoc, xmlWidthS, "name", "起始端宽度");
            xmlWidthS.InnerText = dWidthS.ToString();
            xmlFitting.AppendChild(xmlWidthS);

            // <WidthE>
            XmlNode xmlWidthE = m_xmlDoc.CreateElement("Width_End");
            Utility.SetAttribute(m_xmlDoc, xmlWidthE, "name", "终止端宽度");
            xmlWidthE.InnerText = dWidthE.ToString();
            xmlFitting.AppendChild(xmlWidthE);

            // <Width_Branch1>
            XmlNode xmlWidthBranch1 = m_xmlDoc.CreateElement("Width_Branch1");
            Utility.SetAttribute(m_xmlDoc, xmlWidthBranch1, "name", "分支1宽度");
            xmlWidthBranch1.InnerText = dWidthB1.ToString();
            xmlFitting.AppendChild(xmlWidthBranch1);

            // <Width_Branch2>
            XmlNode xmlWidthBranch2 = m_xmlDoc.CreateElement("Width_Branch2");
            Utility.SetAttribute(m_xmlDoc, xmlWidthBranch2, "name", "分支2宽度");
            xmlWidthBranch2.InnerText = dWidthB2.ToString();
            xmlFitting.AppendChild(xmlWidthBranch2);

            // <Height_Start>
            XmlNode xmlHeightS = m_xmlDoc.CreateElement("Height_Start");
            Utility.SetAttribute(m_xmlDoc, xmlHeightS, "name", "起始端高度");
            xmlHeightS.InnerText = dHeightS.ToString();
            xmlFitting.AppendChild(xmlHeightS);

            // <Height_End>
            XmlNode xmlHeightE = m_xmlDoc.CreateElement("Height_End");
            Utility.SetAttribute(m_xmlDoc, xmlHeightE, "name", "终止端高度");
            xmlHeightE.InnerText = dHeightE.ToString();
            xmlFitting.AppendChild(xmlHeightE);

            // <Height_Branch1>
            XmlNode xmlHeightBranch1 = m_xmlDoc.CreateElement("Height_Branch1");
            Utility.SetAttribute(m_xmlDoc, xmlHeightBranch1, "name", "分支1高度");
            xmlHeightBranch1.InnerText = dHeightB1.ToString();
            xmlFitting.AppendChild(xmlHeightBranch1);

            // <Height_Branch2>
            XmlNode xmlHeightBranch2 = m_xmlDoc.CreateElement("Height_Branch2");
            Utility.SetAttribute(m_xmlDoc, xmlHeightBranch2, "name", "分支2高度");
            xmlHeightBranch2.InnerText = dHeightB2.ToString();
            xmlFitting.AppendChild(xmlHeightBranch2);

            XmlNode xmlPlusEdge = m_xmlDoc.CreateElement("PlusEdge");
            Utility.SetAttribute(m_xmlDoc, xmlPlusEdge, "name", "");

            xmlPlusEdge.InnerText = "50";
            xmlFitting.AppendChild(xmlPlusEdge);
        }

        // 法兰
        private void GetFlangeXml(XYZ ptS, XYZ ptE, double dWidth, double dHeight,
            XYZ vtNor, int nDrawStyle, int nSectionType, XmlNode xmlEntity)
        {
            // <TCH_DBHFITTING>
            XmlNode xmlFitting = m_xmlDoc.CreateElement("TCH_DBHFITTING");
            // Flange layout: the passed draw style and section type, the computed normal, start
            // and end points, a fixed SkirtSize of 25, and the connector width and height.
            Utility.SetAttribute(m_xmlDoc, xmlFitting, "name", "法兰");
            xmlEntity.AppendChild(xmlFitting);

            // <DrawStyle>
            XmlNode xmlDrawStyle = m_xmlDoc.CreateElement("DrawStyle");
            Utility.SetAttribute(m_xmlDoc, xmlDrawStyle, "name", "绘制样式");
            Utility.SetAttribute(m_xmlDoc,
                xmlDrawStyle, "comment", "绘制表现形式1:单线,2:双线开口,3…");
            xmlDrawStyle.InnerText = nDrawStyle.ToString();
            xmlFitting.AppendChild(xmlDrawStyle);

            // <SectionType>
            XmlNode xmlSectionType = m_xmlDoc.CreateElement("SectionType");
            Utility.SetAttribute(m_xmlDoc, xmlSectionType, "name", "截面类型");
            Utility.SetAttribute(m_xmlDoc, xmlSectionType, "comment", "截面形状0:矩形,1:圆形");
            xmlSectionType.InnerText = nSectionType.ToString();
            xmlFitting.AppendChild(xmlSectionType);

            // <NormalDir>
            XmlNode xmlNormalDir = m_xmlDoc.CreateElement("NormalDir");
            Utility.SetAttribute(m_xmlDoc, xmlNormalDir, "name", "法向量");
            xmlNormalDir.InnerText = Utility.XYZtoString(vtNor);
            xmlFitting.AppendChild(xmlNormalDir);

            // <Start_point>
            XmlNode xmlStartPoint = m_xmlDoc.CreateElement("Start_point");
            Utility.SetAttribute(m_xmlDoc, xmlStartPoint, "name", "起点位置");
            // Points arrive in API units with Z already level-relative and are converted only
            // here. The normal above is a unit vector and is written without conversion.
            XYZ ptFlangeS = Unit.CovertFromAPI(m_doc, ptS);
            Utility.SetContent(xmlStartPoint, Utility.XYZtoString(ptFlangeS));
            xmlFitting.AppendChild(xmlStartPoint);

            // <End_point>
            XmlNode xmlEndPoint = m_xmlDoc.CreateElement("End_point");
            Utility.SetAttribute(m_xmlDoc, xmlEndPoint, "name", "终点位置");
            XYZ ptFlangeE = Unit.CovertFromAPI(m_doc, ptE);
            Utility.SetContent(xmlEndPoint, Utility.XYZtoString(ptFlangeE));
            xmlFitting.AppendChild(xmlEndPoint);

            // <SkirtSize>
            XmlNode xmlSkirtSize = m_xmlDoc.CreateElement("SkirtSize");
            Utility.SetAttribute(m_xmlDoc, xmlSkirtSize, "name", "出头量");
            Utility.SetAttribute(m_xmlDoc, xmlSkirtSize, "comment", "超出风管尺寸部分");
            // SkirtSize is fixed text, independent of the connector size passed in.
            xmlSkirtSize.InnerText = "25";
            xmlFitting.AppendChild(xmlSkirtSize);

            // <Width>
            XmlNode xmlWidth = m_xmlDoc.CreateElement("Width");
            Utility.SetAttribute(m_xmlDoc, xmlWidth, "name", "宽度");
            dWidth = Unit.CovertFromAPI(m_doc, dWidth);
            xmlWidth.InnerText = dWidth.ToString();
            xmlFitting.AppendChild(xmlWidth);

            // <Height>
            XmlNode xmlHeight = m_xmlDoc.CreateElement("Height");
            Utility.SetAttribute(m_xmlDoc, xmlHeight, "name", "高度");
            dHeight = Unit.CovertFromAPI(m_doc, dHeight);
            xmlHeight.InnerText = dHeight.ToString();
            xmlFitting.AppendChild(xmlHeight);
        }

        // 获取风管配件截面类型
        private int GetFittingShape(FamilyInstance famInst)
        {
            // Decides from the first connector the set yields: 1 if round, 0 for any other
            // profile. Both branches return, so later connectors are never checked; an empty set
            // gives 0.
            ConnectorSet conSet = famInst.MEPModel.ConnectorManager.Connectors;

            foreach (Connector conn in conSet)
            {
                if (conn.Shape == ConnectorProfileType.Round)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }

            return 0;
        }

        private string GetDuctFittingType()
        {
            // Returns the value of the first attribute named name on m_xml, or null when there is
            // none. Draw and UpdateDuct both do nothing on that null.
            string sDuctFittingType = null;

            // 检查XML属性是否合法
            foreach (XmlAttribute xmlAttri in m_xml.Attributes)
            {
                if (xmlAttri.Name == "name")
                {
                    sDuctFittingType = xmlAttri.Value;
                    break;
                }
            }
            return sDuctFittingType;
        }

        // 绘制弯头
        private void DrawEblowFitting()
        {
            // 寻找两端风管另外端点
            string sPointS = Utility.GetValueFromXml(m_xml, "Start_point");
            // Each point from the XML goes through GetptFormXml and then UpdatePointElevation
            // against m_level. Every draw method treats its points this way before comparing them
            // with duct connector origins.
            XYZ ptS = Utility.GetptFormXml(sPointS, m_doc);
            ptS = Utility.UpdatePointElevation(ptS, m_level);

            string sPointE = Utility.GetValueFromXml(m_xml, "End_point");
            XYZ ptE = Utility.GetptFormXml(sPointE, m_doc);
            ptE = Utility.UpdatePointElevation(ptE, m_level);

            string sPointInfected = Utility.GetValueFromXml(m_xml, "Inflection_point");
            XYZ ptInflected = Utility.GetptFormXml(sPointInfected, m_doc);
            ptInflected = Utility.UpdatePointElevation(ptInflected, m_level);

            // First attempt: stretch both ducts to the inflection point and let NewElbowFitting
            // join them. Any exception rolls back and falls through to the manual placement at the
            // end, while a normal return skips it.
            Transaction tr = new Transaction(m_doc, "create ductFitting");

            try
            {
                REVIT_Duct startDuct = FindDuct(ptS);
                REVIT_Duct endDuct = FindDuct(ptE);

                // Missing ducts end the method before the transaction starts and without the
                // manual fallback.
                if (startDuct == null || endDuct == null)
                {
                    return;
                }

                // 处理风管与弯头重叠情况
                FailureHandlingOptions options = tr.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new DuctFittingWarningSwallower());
                tr.SetFailureHandlingOptions(options);

                tr.Start();

                // Order matters: each duct's end at ptS or ptE is moved onto the inflection point
                // first, so the connectors looked up next at ptInflected exist; otherwise
                // GetDuctConnector returns null and the exception path runs. Example: duct
                // (0,0,0)–(4.9,0,0), ptS (4.9,0,0), inflection (5,0,0) → (0,0,0)–(5,0,0).
                UpdateDuctPoint(startDuct, ptS, ptInflected);
                UpdateDuctPoint(endDuct, ptE, ptInflected);

                Connector startDuctConn = GetDuctConnector(startDuct, ptInflected);
                Connector endDuctConn = GetDuctConnector(endDuct, ptInflected);

                if (startDuctConn == null || endDuctConn == null)
                {
                    throw new Exception("找不到与弯头连接的风管");
                }

                // The two connectors now share the inflection point; the commit happens only after
                // NewElbowFitting returns.
                m_doc.Create.NewElbowFitting(startDuctConn, endDuctConn);
                tr.Commit();

                return;
            }
            catch (Exception)
            {
                tr.RollBack();
            }

            // Runs only after an exception. The rollback has restored the ducts' original ends, so
            // FindDuct(ptS) inside the fallback still matches.
            DrawEblowFitting(ptS, ptE);
        }

        // 直接绘制弯头，风管寻找方式比较简单
        private void DrawEblowFitting(XYZ ptS, XYZ ptE)
        {
            // Only the start duct is looked up here; its type supplies the elbow family, and both
            // duct ends are paired later by FindLinkConnectors.
            REVIT_Duct sldDuct = FindDuct(ptS);

            if (sldDuct == null)
            {
                return;
            }

            FamilySymbol symbol = GetEblowFittingFromDuctType(sldDuct);

            if (symbol == null)
            {
                return;
            }

            // The normal goes through the same readers as a point and is then normalized, so only
            // its direction matters.
            string sNormalDir = Utility.GetValueFromXml(m_xml, "NormalDir");
            XYZ ptNormalVect = Utility.GetptFormXml(sNormalDir, m_doc);
            ptNormalVect = Unit.CovertFromAPI(m_doc, ptNormalVect);
            ptNormalVect = ptNormalVect.Normalize();

            string sPointInfected = Utility.GetValueFromXml(m_xml, "Inflection_point");
            XYZ ptInflected = Utility.GetptFormXml(sPointInfected, m_doc);
            ptInflected = Utility.UpdatePointElevation(ptInflected, m_level);

            // Both vectors point away from the inflection point, toward each end.
            XYZ vect1 = ptS - ptInflected;
            vect1 = vect1.Normalize();

            XYZ vect2 = ptE - ptInflected;
            vect2 = vect2.Normalize();

            // AngleOnPlaneTo measures counter-clockwise about the normal and can exceed π. Such an
            // angle is replaced by 2π minus itself and the normal flipped, so the angle used lies
            // between 0 and π. Example: vect1 (−1,0,0), vect2 (0,1,0) and normal +Z give 3π/2,
            // which becomes π/2 with normal −Z.
            double dBaseAngle = vect1.AngleOnPlaneTo(vect2, ptNormalVect);

            if (dBaseAngle > Math.PI)
            {
                dBaseAngle = 2 * Math.PI - dBaseAngle;
                ptNormalVect *= -1;
            }

            // vectDir, from the start end toward the inflection point, is the reference direction
            // passed to NewFamilyInstance.
            XYZ vectDir = ptInflected - ptS;
            vectDir = vectDir.Normalize();

            // The elbow is sized from the start end alone. Height_start and Width_start use the
            // lower-case spelling GetEblowFittingXml writes and are converted back to API units;
            // an unparsable value throws here, before any transaction.
            string sHeight = Utility.GetValueFromXml(m_xml, "Height_start");
            double dHeight = Convert.ToDouble(sHeight);
            dHeight = Unit.CovertToAPI(dHeight, m_doc);

            string sWidth = Utility.GetValueFromXml(m_xml, "Width_start");
            double dWidth = Convert.ToDouble(sWidth);
            dWidth = Unit.CovertToAPI(dWidth, m_doc);

            // Creation and sizing share one transaction. If anything throws it is rolled back, the
            // delete below runs only if the instance is still valid afterwards, and the method
            // returns without connecting anything.
            Transaction tran = new Transaction(m_doc, "create duct eblow");

            FamilyInstance eblow = null;

            try
            {
                FailureHandlingOptions options = tran.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new DuctFittingWarningSwallower());
                tran.SetFailureHandlingOptions(options);

                tran.Start();
                eblow = m_doc.Create.NewFamilyInstance(ptInflected, symbol, vectDir,
                    null, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                // 设置弯头几何参数
                Utility.SetPara(eblow, "角度", dBaseAngle);
                Utility.SetPara(eblow, "风管高度", dHeight);
                Utility.SetPara(eblow, "风管宽度", dWidth);

                // 调整弯头角度
                if (Math.Abs(ptNormalVect.DotProduct(XYZ.BasisZ)) < 0.001 ||
                        Math.Abs(ptNormalVect.DotProduct(-XYZ.BasisZ)) < 0.001)
                {
                    // Reached only when the normal is perpendicular to Z within 0.001, meaning the
                    // bend lies in a vertical plane. The instance is then rotated by dBaseAngle
                    // about a line through the inflection point along the normal; a bend with a ±Z
                    // normal keeps its placement.
                    XYZ ptS1 = ptInflected + ptNormalVect;
                    Line lineAxis = Line.CreateBound(ptInflected, ptS1);
                    ElementTransformUtils.RotateElement(m_doc, eblow.Id, lineAxis, dBaseAngle);
                }

                tran.Commit();
            }
            catch (Exception)
            {
                tran.RollBack();

                // 删除已创建的弯头
                if (eblow != null && eblow.IsValidObject)
                {
                    tran.Start();

                    m_doc.Delete(eblow.Id);

                    tran.Commit();
                }

                return;
            }

            // Second phase, reusing the same Transaction object: each end's duct connector is
            // moved onto the matching elbow connector and connected. If either end has no link
            // nothing happens; an exception rolls back only this phase, and the committed elbow
            // stays.
            try
            {
                Connector ductCntrS = null;
                Connector fittingCntrS = null;
                Connector ductCntrE = null;
                Connector fittingCntrE = null;

                if (FindLinkConnectors(ptS, eblow, out ductCntrS, out fittingCntrS) &&
                        FindLinkConnectors(ptE, eblow, out ductCntrE, out fittingCntrE))
                {
                    FailureHandlingOptions options = tran.GetFailureHandlingOptions();
                    options.SetFailuresPreprocessor(new DuctFittingWarningSwallower());
                    tran.SetFailureHandlingOptions(options);

                    tran.Start();

                    // 调整风管端点
                    UpdateDuctConnectorPoint(ref ductCntrS, fittingCntrS.Origin);
                    UpdateDuctConnectorPoint(ref ductCntrE, fittingCntrE.Origin);

                    // Both connector origins now coincide, which ConnectTo works on.
                    fittingCntrS.ConnectTo(ductCntrS);
                    fittingCntrE.ConnectTo(ductCntrE);

                    tran.Commit();
                }
            }
            catch (Exception)
            {
                tran.RollBack();
            }
        }

        // 轴心线变径
        private void DrawUnionFitting()
        {
            string sStartPoint = Utility.GetValueFromXml(m_xml, "Start_point");
            XYZ ptS = Utility.GetptFormXml(sStartPoint, m_doc);
            ptS = Utility.UpdatePointElevation(ptS, m_level);

            string sEndPoint = Utility.GetValueFromXml(m_xml, "End_point");
            XYZ ptE = Utility.GetptFormXml(sEndPoint, m_doc);
            ptE = Utility.UpdatePointElevation(ptE, m_level);

            // The ducts must already end within 0.001 of Start_point and End_point, since nothing
            // is stretched here; if either is missing nothing is drawn.
            Connector connDuct1 = FindDuctConnector(ptS);
            Connector connDuct2 = FindDuctConnector(ptE);

            if (connDuct1 == null || connDuct2 == null)
            {
                return;
            }

            Transaction tr = new Transaction(m_doc, "create ductFitting");

            try
            {
                FailureHandlingOptions options = tr.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new DuctFittingWarningSwallower());
                tr.SetFailureHandlingOptions(options);
                tr.Start();

                // NewUnionFitting joins the two duct connectors. On failure the transaction rolls
                // back and there is no manual fallback for transitions.
                m_doc.Create.NewUnionFitting(connDuct1, connDuct2);
                tr.Commit();
            }
            catch (Exception)
            {
                tr.RollBack();
            }
        }

        // 绘制三通
        private void DrawTeeFitting()
        {
            // 获取三个连接点位置
            string sStartPoint = Utility.GetValueFromXml(m_xml, "Start_point");
            XYZ ptS = Utility.GetptFormXml(sStartPoint, m_doc);
            ptS = Utility.UpdatePointElevation(ptS, m_level);

            string sEndPoint = Utility.GetValueFromXml(m_xml, "End_point");
            XYZ ptE = Utility.GetptFormXml(sEndPoint, m_doc);
            ptE = Utility.UpdatePointElevation(ptE, m_level);

            string sBranchPoint = Utility.GetValueFromXml(m_xml, "Branch_point");
            XYZ ptBranch = Utility.GetptFormXml(sBranchPoint, m_doc);
            ptBranch = Utility.UpdatePointElevation(ptBranch, m_level);

            // 查找与三通连接的风管
            Connector connDuntS = FindDuctConnector(ptS);
            Connector connDuntE = FindDuctConnector(ptE);
            Connector connDuntB = FindDuctConnector(ptBranch);

            // All three duct ends must already lie on the XML points, because this path does no
            // stretching.
            if (connDuntS == null || connDuntE == null || connDuntB == null)
            {
                return;
            }

            Transaction tr = new Transaction(m_doc, "create ductFitting");

            try
            {
                // NewTeeFitting takes the two run connectors first and the branch last.
                // GetTeeFittingXml wrote the opposite pair as Start and End, which supplies that
                // order; a failure rolls back with no fallback.
                FailureHandlingOptions options = tr.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new DuctFittingWarningSwallower());
                tr.SetFailureHandlingOptions(options);

                tr.Start();

                // 绘制三通
                m_doc.Create.NewTeeFitting(connDuntS, connDuntE, connDuntB);
                tr.Commit();
            }
            catch (Exception)
            {
                tr.RollBack();
            }
        }

        // 绘制四通
        private void DrawCrossFitting()
        {
            // 获取四个连接点位置
            string sStartPoint = Utility.GetValueFromXml(m_xml, "Start_point");
            XYZ ptS = Utility.GetptFormXml(sStartPoint, m_doc);
            ptS = Utility.UpdatePointElevation(ptS, m_level);

            string sEndPoint = Utility.GetValueFromXml(m_xml, "End_point");
            XYZ ptE = Utility.GetptFormXml(sEndPoint, m_doc);
            ptE = Utility.UpdatePointElevation(ptE, m_level);

            string sBranch1Point = Utility.GetValueFromXml(m_xml, "Branch1_point");
            XYZ ptB1 = Utility.GetptFormXml(sBranch1Point, m_doc);
            ptB1 = Utility.UpdatePointElevation(ptB1, m_level);

            string sBranch2Point = Utility.GetValueFromXml(m_xml, "Branch2_point");
            XYZ ptB2 = Utility.GetptFormXml(sBranch2Point, m_doc);
            ptB2 = Utility.UpdatePointElevation(ptB2, m_level);

            // The centre is the closest point on the Start–End segment to Branch1_point; Branch2
            // plays no part in locating it. Example: ptS (0,0,0), ptE (10,0,0), ptB1 (4,3,0) →
            // ptNew (4,0,0).
            Line lineMain = Line.CreateBound(ptS, ptE);
            IntersectionResult ret = lineMain.Project(ptB1);

            if (ret == null)
            {
                return;
            }

            XYZ ptNew = ret.XYZPoint;

            // 查找与四通连接的风管
            REVIT_Duct sldDunt = FindDuct(ptS);
            REVIT_Duct endDunt = FindDuct(ptE);
            REVIT_Duct branchDunt1 = FindDuct(ptB1);
            REVIT_Duct branchDunt2 = FindDuct(ptB2);

            // A missing duct ends the method without trying the manual path; that path runs only
            // after Revit's own creation fails.
            if (sldDunt == null || endDunt == null ||
                branchDunt1 == null || branchDunt2 == null)
            {
                return;
            }

            // 根据四通族，调整原先风管连接点
            Transaction tr = new Transaction(m_doc, "create ductFitting");

            // newEntity is set only when NewCrossFitting returns, and the check after the catch
            // uses it to decide whether to draw the cross by hand.
            FamilyInstance newEntity = null;

            try
            {
                FailureHandlingOptions options = tr.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new DuctFittingWarningSwallower());
                tr.SetFailureHandlingOptions(options);

                tr.Start();
                // All four duct ends move onto the centre before their connectors are looked up
                // there, the same order the elbow path uses.
                UpdateDuctPoint(sldDunt, ptS, ptNew);
                UpdateDuctPoint(endDunt, ptE, ptNew);
                UpdateDuctPoint(branchDunt1, ptB1, ptNew);
                UpdateDuctPoint(branchDunt2, ptB2, ptNew);

                // 取得相应风管连接件
                Connector cntrSldDunt = GetDuctConnector(sldDunt, ptNew);
                Connector cntrEndDunt = GetDuctConnector(endDunt, ptNew);
                Connector cntrBranchDunt1 = GetDuctConnector(branchDunt1, ptNew);
                Connector cntrBranchDunt2 = GetDuctConnector(branchDunt2, ptNew);

                if (cntrSldDunt == null || cntrEndDunt == null ||
                    cntrBranchDunt1 == null || cntrBranchDunt2 == null)
                {
                    throw new Exception("没有找到与四通相连的四个风管");
                }

                // 根据风管绘制四通
                newEntity = m_doc.Create.NewCrossFitting(
                    cntrSldDunt, cntrEndDunt, cntrBranchDunt1, cntrBranchDunt2);
                tr.Commit();
            }
            catch (Exception)
            {
                tr.RollBack();
            }

            // 绘制四通失败，采用手动绘制风管方式
            if (newEntity == null)
            {
                ManuallyDrawCrossFitting();
            }
        }

        // 直接绘制四通,风管寻找方式比较麻烦
        private void ManuallyDrawCrossFitting()
        {
            // Only crosses whose NormalDir is ±Z within 0.001 after normalizing are placed by
            // hand; any other normal draws nothing.
            string sNormalDir = Utility.GetValueFromXml(m_xml, "NormalDir");
            XYZ vectNormal = Utility.GetptFormXml(sNormalDir, m_doc);
            vectNormal = vectNormal.Normalize();

            if (!(vectNormal.DistanceTo(XYZ.BasisZ) < 0.001) &&
                !(vectNormal.DistanceTo(-XYZ.BasisZ) < 0.001))
            {
                return;
            }

            vectNormal = XYZ.BasisZ;

            // 根据轴点找到其连接风管并得到其族类型
            string sStartPoint = Utility.GetValueFromXml(m_xml, "Start_point");
            XYZ ptS = Utility.GetptFormXml(sStartPoint, m_doc);
            ptS = Utility.UpdatePointElevation(ptS, m_level);

            REVIT_Duct revDuct = FindDuct(ptS);
            if (revDuct == null)
            {
                return;
            }

            // The family is the first Crosses rule of the start duct's type; without one nothing
            // is placed.
            FamilySymbol symbol = GetCrossFittingFromDuctType(revDuct);

            if (symbol == null)
            {
                return;
            }

            // 得到四通所用到的六个控制点
            string sEndPoint = Utility.GetValueFromXml(m_xml, "End_point");
            XYZ ptE = Utility.GetptFormXml(sEndPoint, m_doc);
            ptE = Utility.UpdatePointElevation(ptE, m_level);

            string sBranch1Point = Utility.GetValueFromXml(m_xml, "Branch1_point");
            XYZ ptB1 = Utility.GetptFormXml(sBranch1Point, m_doc);
            ptB1 = Utility.UpdatePointElevation(ptB1, m_level);

            string sBranch2Point = Utility.GetValueFromXml(m_xml, "Branch2_point");
            XYZ ptB2 = Utility.GetptFormXml(sBranch2Point, m_doc);
            ptB2 = Utility.UpdatePointElevation(ptB2, m_level);

            // 根据轴线和支线的空间位置关系，计算插入点
            Line lineMain = Line.CreateBound(ptS, ptE);
            IntersectionResult ret = lineMain.Project(ptB1);

            if (ret == null)
            {
                return;
            }

            XYZ ptNew = ret.XYZPoint;
            // Start_direction is the outward direction from the centre to the start connector, as
            // GetCrossFittingXml wrote it, and it orients the new instance.
            String sStartDir = Utility.GetValueFromXml(m_xml, "Start_direction");
            XYZ vectDir = Utility.GetptFormXml(sStartDir, m_doc);
            vectDir = vectDir.Normalize();

            String sWidthS = Utility.GetValueFromXml(m_xml, "Width_Start");
            double dWidthS = Convert.ToDouble(sWidthS);
            dWidthS = Unit.CovertToAPI(dWidthS, m_doc);

            String sHeightS = Utility.GetValueFromXml(m_xml, "Height_Start");
            double dHeightS = Convert.ToDouble(sHeightS);
            dHeightS = Unit.CovertToAPI(dHeightS, m_doc);

            String sWidthE = Utility.GetValueFromXml(m_xml, "Width_End");
            double dWidthE = Convert.ToDouble(sWidthE);
            dWidthE = Unit.CovertToAPI(dWidthE, m_doc);

            String sHeightE = Utility.GetValueFromXml(m_xml, "Height_End");
            double dHeightE = Convert.ToDouble(sHeightE);
            dHeightE = Unit.CovertToAPI(dHeightE, m_doc);

            String sWidthB1 = Utility.GetValueFromXml(m_xml, "Width_Branch1");
            double dWidthB1 = Convert.ToDouble(sWidthB1);
            dWidthB1 = Unit.CovertToAPI(dWidthB1, m_doc);

            String sHeightB1 = Utility.GetValueFromXml(m_xml, "Height_Branch1");
            double dHeightB1 = Convert.ToDouble(sHeightB1);
            dHeightB1 = Unit.CovertToAPI(dHeightB1, m_doc);

            String sWidthB2 = Utility.GetValueFromXml(m_xml, "Width_Branch2");
            double dWidthB2 = Convert.ToDouble(sWidthB2);
            dWidthB2 = Unit.CovertToAPI(dWidthB2, m_doc);

            String sHeightB2 = Utility.GetValueFromXml(m_xml, "Height_Branch2");
            double dHeightB2 = Convert.ToDouble(sHeightB2);
            dHeightB2 = Unit.CovertToAPI(dHeightB2, m_doc);

            Transaction tran = new Transaction(m_doc, "create duct cross");

            FamilyInstance crossEntity = null;

            try
            {
                // 创建并调整四通角度
                tran.Start();

                // Parameter mapping: "风管宽度 1" gets the End width, "风管宽度 3" Branch1, "风管宽度 4"
                // Branch2, and "风管高度" the Start height.
                crossEntity = m_doc.Create.NewFamilyInstance(ptNew,
                    symbol, vectDir, null, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                Utility.SetPara(crossEntity, "风管宽度 1", dWidthE);
                Utility.SetPara(crossEntity, "风管宽度 3", dWidthB1);
                Utility.SetPara(crossEntity, "风管宽度 4", dWidthB2);
                Utility.SetPara(crossEntity, "风管高度", dHeightS);

                // The placement is committed on its own, so the cross survives a failure in the
                // connection step; that is why the catch deletes it explicitly in a new
                // transaction.
                tran.Commit();

                // 查找四通所连风管的连接件，并调整端点
                FailureHandlingOptions options = tran.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new DuctFittingWarningSwallower());
                tran.SetFailureHandlingOptions(options);

                tran.Start();

                Connector ductCntr1S = null;
                Connector cntrFitting1S = null;
                Connector ductCntr1E = null;
                Connector cntrFitting1E = null;
                Connector ductCntr2S = null;
                Connector cntrFitting2S = null;
                Connector ductCntr2E = null;
                Connector cntrFitting2E = null;

                // All four ends must find both a duct connector and a fitting connector. If any
                // one fails, the exception below discards the whole connection step.
                if (FindLinkConnectors(ptS, crossEntity, out ductCntr1S, out cntrFitting1S) &&
                        FindLinkConnectors(ptE, crossEntity, out ductCntr1E, out cntrFitting1E) &&
                        FindLinkConnectors(ptB1, crossEntity, out ductCntr2S, out cntrFitting2S) &&
                        FindLinkConnectors(ptB2, crossEntity, out ductCntr2E, out cntrFitting2E))
                {
                    // Each duct end moves onto its fitting connector first, so ConnectTo or
                    // NewUnionFitting works with coincident origins.
                    UpdateDuctConnectorPoint(ref ductCntr1S, cntrFitting1S.Origin);
                    UpdateDuctConnectorPoint(ref ductCntr1E, cntrFitting1E.Origin);
                    UpdateDuctConnectorPoint(ref ductCntr2S, cntrFitting2S.Origin);
                    UpdateDuctConnectorPoint(ref ductCntr2E, cntrFitting2E.Origin);

                    // A width or height difference above 0.001 gets a transition fitting between
                    // duct and cross instead of a direct connection. Example: a 0.8×0.4 duct on a
                    // 0.6×0.4 fitting connector goes through NewUnionFitting, while 0.8×0.4 on
                    // 0.8×0.4 uses ConnectTo.
                    if (Math.Abs(ductCntr1S.Width - cntrFitting1S.Width) > 0.001 ||
                            Math.Abs(ductCntr1S.Height - cntrFitting1S.Height) > 0.001)
                    {
                        m_doc.Create.NewUnionFitting(ductCntr1S, cntrFitting1S);
                    }
                    else
                    {
                        ductCntr1S.ConnectTo(cntrFitting1S);
                    }

                    if (Math.Abs(ductCntr1E.Width - cntrFitting1E.Width) > 0.001 ||
                            Math.Abs(ductCntr1E.Height - cntrFitting1E.Height) > 0.001)
                    {
                        m_doc.Create.NewUnionFitting(ductCntr1E, cntrFitting1E);
                    }
                    else
                    {
                        ductCntr1E.ConnectTo(cntrFitting1E);
                    }

                    if (Math.Abs(ductCntr2S.Width - cntrFitting2S.Width) > 0.001 ||
                            Math.Abs(ductCntr2S.Height - cntrFitting2S.Height) > 0.001)
                    {
                        m_doc.Create.NewUnionFitting(ductCntr2S, cntrFitting2S);
                    }
                    else
                    {
                        ductCntr2S.ConnectTo(cntrFitting2S);
                    }

                    if (Math.Abs(ductCntr2E.Width - cntrFitting2E.Width) > 0.001 ||
                            Math.Abs(ductCntr2E.Height - cntrFitting2E.Height) > 0.001)
                    {
                        m_doc.Create.NewUnionFitting(ductCntr2E, cntrFitting2E);
                    }
                    else
                    {
                        ductCntr2E.ConnectTo(cntrFitting2E);
                    }
                }
                else
                {
                    throw new Exception("四通不能与风管连接");
                }

                tran.Commit();
            }
            catch (Exception)
            {
                // Rollback undoes only the connection step. The cross committed earlier is still
                // valid and is deleted, so no unconnected cross is left.
                tran.RollBack();

                // 删除已创建的四通
                if (crossEntity != null && crossEntity.IsValidObject)
                {
                    tran.Start();

                    m_doc.Delete(crossEntity.Id);

                    tran.Commit();
                }
            }
        }

        /// <summary>
        /// Returns the first connector, taking ducts in m_lstOther order, whose origin is within
        /// 0.001 of pt. Entries without m_createdEntityId or whose element is not a Duct are
        /// skipped, a null list gives null, and every entry is treated as REVIT_Duct.
        /// </summary>
        private Connector FindDuctConnector(XYZ pt)
        {
            if (m_lstOther == null)
            {
                return null;
            }

            foreach (REVIT_Duct ent in m_lstOther)
            {
                if (ent.m_createdEntityId == null)
                {
                    continue;
                }

                Duct duct = m_doc.GetElement(ent.m_createdEntityId) as Duct;

                if (duct != null)
                {
                    ConnectorSet cntrs = duct.ConnectorManager.Connectors;

                    foreach (Connector cntr in cntrs)
                    {
                        if (pt.DistanceTo(cntr.Origin) < 0.001)
                        {
                            return cntr;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Pairs the duct connector at pt with a connector of famInst: one lying at pt, or the
        /// first whose direction from the fitting's location matches the direction to pt. Example:
        /// fitting at (0,0,0), its connector at (0.5,0,0), duct end (2,0,0): both normalize to
        /// (1,0,0) and pair.
        /// </summary>
        private bool FindLinkConnectors(XYZ pt, FamilyInstance famInst, out Connector ctorDuct, out Connector ctorFitting)
        {
            ctorDuct = null;
            ctorFitting = null;

            ctorDuct = FindDuctConnector(pt);

            if (ctorDuct == null)
            {
                return false;
            }

            LocationPoint location = famInst.Location as LocationPoint;
            XYZ ptLoc = location.Point;

            ConnectorSet conSet = famInst.MEPModel.ConnectorManager.Connectors;
            foreach (Connector cntr in conSet)
            {
                if (cntr.Origin.DistanceTo(pt) < 0.001)
                {
                    ctorFitting = cntr;
                    return true;
                }

                XYZ vect1 = cntr.Origin - ptLoc;
                XYZ vect2 = pt - ptLoc;
                vect1 = vect1.Normalize();
                vect2 = vect2.Normalize();

                // A zero-length direction, from a connector or pt on the location point, matches
                // at once, so that connector pairs with any pt.
                if (vect1.GetLength() < 0.001 ||
                        vect2.GetLength() < 0.001 ||
                        vect1.DistanceTo(vect2) < 0.001)
                {
                    ctorFitting = cntr;
                    return true;
                }
            }

            // Both outs are cleared, so false never comes with a duct connector set.
            ctorDuct = null;
            ctorFitting = null;
            return false;
        }

        /// <summary>
        /// Same search as FindDuctConnector, but it returns the wrapper owning the matching
        /// connector; here each created element is used as a Duct without a type check.
        /// </summary>
        private REVIT_Duct FindDuct(XYZ pt)
        {
            if (m_lstOther == null)
            {
                return null;
            }

            foreach (REVIT_Duct ent in m_lstOther)
            {
                if (ent.m_createdEntityId == null)
                {
                    continue;
                }

                Duct duct = m_doc.GetElement(ent.m_createdEntityId) as Duct;
                ConnectorSet cntrs = duct.ConnectorManager.Connectors;

                foreach (Connector cntr in cntrs)
                {
                    if (pt.DistanceTo(cntr.Origin) < 0.001)
                    {
                        return ent;
                    }
                }
            }

            return null;
        }

        // 更新风管端点
        private bool UpdateDuctPoint(REVIT_Duct revDuct, XYZ ptRes, XYZ ptSrc)
        {
            // Moves whichever end of the duct's location line lies within 0.001 of ptRes onto
            // ptSrc and keeps the other end; the start end wins if both match. False means nothing
            // changed. Example: duct (0,0,0)–(5,0,0), ptRes (5,0,0), ptSrc (5.3,0,0) →
            // (0,0,0)–(5.3,0,0); callers run it inside a started transaction.
            if (revDuct.m_createdEntityId == null)
            {
                return false;
            }

            Duct duct = m_doc.GetElement(revDuct.m_createdEntityId) as Duct;
            LocationCurve crvLoc = duct.Location as LocationCurve;
            Curve curve = crvLoc.Curve;
            XYZ ptCurveS = curve.GetEndPoint(0);
            XYZ ptCurveE = curve.GetEndPoint(1);

            if (ptCurveS.DistanceTo(ptRes) < 0.001)
            {
                crvLoc.Curve = Line.CreateBound(ptSrc, ptCurveE);
                return true;
            }
            else if (ptCurveE.DistanceTo(ptRes) < 0.001)
            {
                crvLoc.Curve = Line.CreateBound(ptCurveS, ptSrc);
                return true;
            }

            return false;
        }

        private Connector GetDuctConnector(REVIT_Duct revDuct, XYZ pt)
        {
            // Searches only the given duct's connectors, so callers use it after UpdateDuctPoint
            // has moved that duct's end onto pt. Returns null if no connector is within 0.001.
            if (revDuct.m_createdEntityId == null)
            {
                return null;
            }

            Duct duct = m_doc.GetElement(revDuct.m_createdEntityId) as Duct;
            ConnectorSet cntrs = duct.ConnectorManager.Connectors;

            foreach (Connector cntr in cntrs)
            {
                if (cntr.Origin.DistanceTo(pt) < 0.001)
                {
                    return cntr;
                }
            }

            return null;
        }

        // 更新风管长度
        public void UpdateDuct()
        {
            // Adjusts the stored m_ptS and m_ptE of ducts in m_lstOther, not Revit elements, and
            // only around a transition; every other fitting type returns at once.
            string sType = GetDuctFittingType();

            // 目前只有变径进行了特殊处理
            if (sType == null || sType != "变径")
            {
                return;
            }

            if (m_lstOther == null)
            {
                return;
            }

            string sStartPoint = Utility.GetValueFromXml(m_xml, "Start_point");
            XYZ ptS = Utility.GetptFormXml(sStartPoint, m_doc);
            ptS = Utility.UpdatePointElevation(ptS, m_level);

            string sEndPoint = Utility.GetValueFromXml(m_xml, "End_point");
            XYZ ptE = Utility.GetptFormXml(sEndPoint, m_doc);
            ptE = Utility.UpdatePointElevation(ptE, m_level);

            // When both transition ends already touch a stored duct end, nothing needs adjusting.
            if (FindDuct2(ptS) != null &&
                    FindDuct2(ptE) != null)
            {
                return;
            }

            // For every duct parallel to the transition, in either direction within 0.001, the end
            // lying on one transition point moves to the other, and only the first matching case
            // applies. Example: duct (0,0,0)–(5,0,0), ptS (5,0,0), ptE (5.2,0,0): its m_ptE equals
            // ptS, so m_ptE becomes (5.2,0,0).
            XYZ vect = ptS - ptE;
            vect = vect.Normalize();

            foreach (REVIT_Duct revDuct in m_lstOther)
            {
                XYZ ptDct1 = revDuct.m_ptS;
                XYZ ptDct2 = revDuct.m_ptE;
                XYZ vectDct = ptDct1 - ptDct2;
                vectDct = vectDct.Normalize();

                if (vect.DistanceTo(vectDct) < 0.001 ||
                        vect.DistanceTo(-vectDct) < 0.001)
                {
                    if (ptDct1.DistanceTo(ptS) < 0.001)
                    {
                        revDuct.m_ptS = ptE;
                    }
                    else if (ptDct1.DistanceTo(ptE) < 0.001)
                    {
                        revDuct.m_ptS = ptS;
                    }
                    else if (ptDct2.DistanceTo(ptS) < 0.001)
                    {
                        revDuct.m_ptE = ptE;
                    }
                    else if (ptDct2.DistanceTo(ptE) < 0.001)
                    {
                        revDuct.m_ptE = ptS;
                    }
                }
            }
        }

        private REVIT_Duct FindDuct2(XYZ pt)
        {
            // Stored-point counterpart of FindDuct: returns the first wrapper whose m_ptS or m_ptE
            // is within 0.001 of pt, without needing a created element.
            if (m_lstOther == null)
            {
                return null;
            }

            foreach (REVIT_Duct revDuct in m_lstOther)
            {
                XYZ ptDct1 = revDuct.m_ptS;
                XYZ ptDct2 = revDuct.m_ptE;

                if (ptDct1.DistanceTo(pt) < 0.001 ||
                        ptDct2.DistanceTo(pt) < 0.001)
                {
                    return revDuct;
                }
            }

            return null;
        }

        private void UpdateDuctConnectorPoint(ref Connector ctor, XYZ pt)
        {
            // Moves the duct end that carries ctor onto pt by rebuilding the location line. A
            // connector already at pt, an owner that is not a Duct, or a connector at neither
            // curve end leaves everything unchanged; it must run inside a started transaction.
            if (ctor.Origin.DistanceTo(pt) < 0.001)
            {
                return;
            }

            Duct duct = ctor.Owner as Duct;

            if (duct == null)
            {
                return;
            }

            LocationCurve crvLoc = duct.Location as LocationCurve;
            Curve curve = crvLoc.Curve;
            XYZ curveS = curve.GetEndPoint(0);
            XYZ curveE = curve.GetEndPoint(1);

            Line line = null;
            if (curveS.DistanceTo(ctor.Origin) < 0.001)
            {
                line = Line.CreateBound(pt, curveE);
            }
            else if (curveE.DistanceTo(ctor.Origin) < 0.001)
            {
                line = Line.CreateBound(curveS, pt);
            }

            if (line != null)
            {
                crvLoc.Curve = line;
            }
        }

        // 从风管提取弯头族
        private FamilySymbol GetEblowFittingFromDuctType(REVIT_Duct revDuct)
        {
            // Returns the family symbol of the first rule in the duct type's Elbows routing
            // preference group. It returns null when the duct is not created or not a Duct, the
            // group is empty, or the rule's part is not a FamilySymbol; later rules are not
            // consulted.
            if (revDuct.m_createdEntityId == null)
            {
                return null;
            }

            Duct duct = m_doc.GetElement(revDuct.m_createdEntityId) as Duct;

            if (duct == null)
            {
                return null;
            }

            DuctType type = duct.DuctType;

            RoutingPreferenceManager navi = type.RoutingPreferenceManager;

            int nCount = navi.GetNumberOfRules(
                RoutingPreferenceRuleGroupType.Elbows);

            if (nCount == 0)
            {
                return null;
            }

            RoutingPreferenceRule rule = navi.GetRule(
                RoutingPreferenceRuleGroupType.Elbows, 0);

            return m_doc.GetElement(rule.MEPPartId) as FamilySymbol;
        }

        // 从风管提取四通族
        private FamilySymbol GetCrossFittingFromDuctType(REVIT_Duct revDuct)
        {
            // Same lookup as for elbows, but in the Crosses group at index 0, with the same null
            // cases.
            if (revDuct.m_createdEntityId == null)
            {
                return null;
            }

            Duct duct = m_doc.GetElement(revDuct.m_createdEntityId) as Duct;

            if (duct == null)
            {
                return null;
            }

            DuctType type = duct.DuctType;

            RoutingPreferenceManager navi = type.RoutingPreferenceManager;

            int nCount = navi.GetNumberOfRules(
                RoutingPreferenceRuleGroupType.Crosses);

            if (nCount == 0)
            {
                return null;
            }

            RoutingPreferenceRule rule = navi.GetRule(
                RoutingPreferenceRuleGroupType.Crosses, 0);

            return m_doc.GetElement(rule.MEPPartId) as FamilySymbol;
        }
    }
}
