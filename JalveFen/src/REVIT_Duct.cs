/*
 * Turns one duct node from an XML file into a Revit duct, and writes Revit ducts back out as duct
 * XML. Initialize reads the endpoints, size, bulge and section type from m_xml into the
 * properties, and Draw uses them, so Initialize has to run first. Draw builds one straight duct
 * inside a transaction, with its type taken from the shared ImportXml.m_lstDuctType list. Export
 * goes the other way: a level duct becomes one XML entry with its ends pulled in at fittings,
 * while a sloped duct is split by ExportXml.CutEntity and written once per level.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using ValdeFen;
using ElementId = Autodesk.Revit.DB.ElementId;
using XYZ = Autodesk.Revit.DB.XYZ;
using System.Collections.Generic;
using System.Xml;

namespace JalveFen
{
    /// <summary>
    /// Works through the base-class state m_doc, m_xml, m_xmlDoc, m_level and m_createdEntityId.
    /// </summary>
    class REVIT_Duct : REVIT_Entity
    {
        public REVIT_Duct(UIApplication app, Level level, XmlNode node) : base(app, level, node)
        {

        }

        public REVIT_Duct() : base()
        {

        }

        //成员变量
        public XYZ m_ptS { get; set; }

        /// <summary>
        /// End point in Revit internal units, after Utility.UpdatePointElevation has applied
        /// m_level; the start point is handled the same way.
        /// </summary>
        public XYZ m_ptE { get; set; }

        /// <summary>
        /// Width in internal units; for a round section Draw writes this value as the diameter.
        /// </summary>
        public double m_dWidth { get; set; }

        /// <summary>
        /// Height in internal units, applied only when the section type is 0.
        /// </summary>
        public double m_dHeight { get; set; }

        /// <summary>
        /// Parsed as it is, with no unit conversion.
        /// </summary>
        public double m_dbulge { get; set; }

        /// <summary>
        /// Only 0 is tested, for rectangular; any other value is treated as round by Draw and
        /// FindDuctType.
        /// </summary>
        public int m_nSectionType { get; set; }


        public override TgType GetEntityType()
        {
            return TgType.eDuct;
        }

        public override void Initialize()
        {
            string sStart = Utility.GetValueFromXml(m_xml, "Start_point");
            m_ptS = Utility.GetptFormXml(sStart, m_doc);
            m_ptS = Utility.UpdatePointElevation(m_ptS, m_level);

            string sEnd = Utility.GetValueFromXml(m_xml, "End_point");
            m_ptE = Utility.GetptFormXml(sEnd, m_doc);
            m_ptE = Utility.UpdatePointElevation(m_ptE, m_level);

            string sWidth = Utility.GetValueFromXml(m_xml, "Width");
            m_dWidth = Convert.ToDouble(sWidth);
            // Lengths go through Unit.CovertToAPI so they are in the units Revit's API expects.
            m_dWidth = Unit.CovertToAPI(m_dWidth, m_doc);

            string sHeight = Utility.GetValueFromXml(m_xml, "Height");
            m_dHeight = Convert.ToDouble(sHeight);
            m_dHeight = Unit.CovertToAPI(m_dHeight, m_doc);

            string sbulge = Utility.GetValueFromXml(m_xml, "Bulge");
            m_dbulge = Convert.ToDouble(sbulge);

            string sSection = Utility.GetValueFromXml(m_xml, "SectionType");
            m_nSectionType = Convert.ToInt16(sSection);
        }

        public override void Draw()
        {
            // The transaction is created here but started only after the checks below, so the
            // early returns leave nothing open.
            Transaction trans = new Transaction(m_doc, "create Duct");
            try
            {
                string sBulge = Utility.GetValueFromXml(m_xml, "Bulge");
                double dBulge = Convert.ToDouble(sBulge);
                // A bulge above 0.001 in either sign makes Draw return with no duct, so only
                // straight segments are created; the value is read again from the XML, not from
                // m_dbulge.
                if (Math.Abs(dBulge) > 0.001)
                {
                    return;
                }

                // A null type, from a missing list or no entry of the needed style, skips
                // creation.
                DuctType ductType = FindDuctType();
                if (ductType == null)
                {
                    return;
                }

                trans.Start();
                Duct duct = m_doc.Create.NewDuct(m_ptS, m_ptE, ductType);
                //截面类型==矩形
                if (m_nSectionType == 0)
                {
                    // Size is set after creation through the built-in width and height parameters,
                    // because NewDuct takes only the endpoints and type.
                    Utility.SetPara(duct, BuiltInParameter.RBS_CURVE_WIDTH_PARAM, m_dWidth);
                    Utility.SetPara(duct, BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, m_dHeight);
                }
                else//截面类型==圆形
                {
                    Utility.SetPara(duct, BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, m_dWidth);
                }
                // Recording the id lets callers find the element this entity produced.
                m_createdEntityId = duct.Id;
                trans.Commit();
            }
            catch (Exception)
            {
                // Any exception during creation or parameter setting rolls back the whole duct.
                trans.RollBack();
            }
        }

        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {

            // Elements that are not ducts are ignored.
            Duct duct = ent as Duct;

            if (duct == null)
            {
                return;
            }
            //求出Location startPoint EndPoint
            LocationCurve lc = duct.Location as LocationCurve;
            Curve workCurve = lc.Curve;
            XYZ ptS = workCurve.GetEndPoint(0);
            XYZ ptE = workCurve.GetEndPoint(1);
            // Ends within 0.001 internal units of the same Z count as level and are exported to
            // the single level found from the start Z.
            if (Math.Abs(ptE.Z - ptS.Z) < 0.001)
            {
                XYZ vtNormal = XYZ.BasisZ;
                Level level = Utility.GetLevel(m_doc, ptS.Z);
                XmlNode xmlEntity = ExportXml.GetEnitySpecialXml(ref xmlData, level, duct);
                if (xmlEntity == null)
                {
                    return;
                }

                //处理连接件头尾问题
                XYZ midPt = ptS - ptE;
                // Unit vector from the end toward the start. Example: a duct from (0,0) to (10,0)
                // gives (-1,0), so subtracting it moves the start to (o,0) and adding it moves the
                // end to (10-o,0), shortening each end by o.
                midPt = midPt.Normalize();
                // Offset o is 0.1 converted to internal units, and it applies only at ends that
                // meet a duct fitting.
                double offsetValue = Unit.CovertToAPI(0.1, m_doc);
                if (IsLinkedFitting(duct, ptS))
                {
                    ptS -= (midPt * offsetValue);
                }

                if (IsLinkedFitting(duct, ptE))
                {
                    ptE += (midPt * offsetValue);
                }

                // Z is made relative to the level elevation, since the entry is stored under that
                // level.
                ptS = new XYZ(ptS.X, ptS.Y, ptS.Z - level.Elevation);
                ptE = new XYZ(ptE.X, ptE.Y, ptE.Z - level.Elevation);

                GetXml(duct, ptS, ptE, vtNormal, xmlEntity);
            }
            //管道不在同一个坡度下
            else
            {
                // Bottom and top are taken from the start and end as they are, even when the start
                // is higher.
                CutEntityInfo cutInfo = new CutEntityInfo();
                cutInfo.dBottomElevation = ptS.Z;
                cutInfo.dTopElevation = ptE.Z;
                bool bCut = ExportXml.CutEntity(ref cutInfo);
                if (!bCut)
                {
                    return;
                }

                // Every piece shares one section normal, found from the solid geometry.
                XYZ vtNormal = GetDuctNormal(duct);

                double dBottomElev = 0.0;
                double dHeigth = 0.0;
                int nLevelCount = cutInfo.lstLevels.Count;
                for (int i = 0; i < nLevelCount; i++)
                {
                    XmlNode xmlEntity = ExportXml.GetEnitySpecialXml(ref xmlData, cutInfo.lstLevels[i], duct);
                    if (xmlEntity == null)
                    {
                        continue;
                    }

                    // Each piece's bottom Z and height come from matching indices in the cut
                    // lists, while its XY runs the full length of the duct.
                    dBottomElev = cutInfo.lstLevelOffset[i];
                    dHeigth = cutInfo.lstHeight[i];
                    XYZ tmpS = null;
                    XYZ tmpE = null;
                    // The piece always runs from the lower Z to the upper Z, and it takes the XY
                    // of the lower end as its start.
                    if (ptS.Z < ptE.Z)
                    {
                        tmpS = new XYZ(ptS.X, ptS.Y, dBottomElev);
                        tmpE = new XYZ(ptE.X, ptE.Y, dBottomElev + dHeigth);
                    }
                    else
                    {
                        tmpS = new XYZ(ptE.X, ptE.Y, dBottomElev);
                        tmpE = new XYZ(ptS.X, ptS.Y, dBottomElev + dHeigth);
                    }
                    GetXml(duct, tmpS, tmpE, vtNormal, xmlEntity);
                }
            }
        }

        /// <summary>
        /// 输出风管数据到XML
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="ptS"></param>
        /// <param name="ptE"></param>
        /// <param name="vtNor"></param>
        /// <param name="xmlEnity"></param>
        private void GetXml(Duct duct, XYZ ptS, XYZ ptE, XYZ vtNor, XmlNode xmlEnity)
        {
            // Element and child names match those Initialize reads back, so an exported duct can
            // be imported again.
            XmlNode xmlDuct = m_xmlDoc.CreateElement("TCH_DBHVACDUCT");
            Utility.SetAttribute(m_xmlDoc, xmlDuct, "name", "风管");
            xmlEnity.AppendChild(xmlDuct);

            //截面类型
            int nShape = GetDuctShape(duct);
            XmlNode xmlSection = m_xmlDoc.CreateElement("SectionType");
            Utility.SetAttribute(m_xmlDoc, xmlSection, "name", "截面类型");
            Utility.SetAttribute(m_xmlDoc, xmlSection, "commnet", "风管截面的形状0:矩形,1:圆形");
            xmlSection.InnerText = nShape.ToString();
            xmlDuct.AppendChild(xmlSection);

            double dWidth = 0.0;
            double dHeight = 0.0;
            // A round duct writes its diameter as both width and height.
            if (nShape == 0)
            {
                dWidth = Unit.CovertFromAPI(m_doc, duct.Width);
                dHeight = Unit.CovertFromAPI(m_doc, duct.Height);
            }
            else
            {
                dWidth = Unit.CovertFromAPI(m_doc, duct.Diameter);
                dHeight = Unit.CovertFromAPI(m_doc, duct.Diameter);
            }

            //宽度
            XmlNode xmlWidth = m_xmlDoc.CreateElement("Width");
            Utility.SetAttribute(m_xmlDoc, xmlWidth, "name", "宽度");
            xmlWidth.InnerText = dWidth.ToString();
            xmlDuct.AppendChild(xmlWidth);

            //高度
            XmlNode xmlHeight = m_xmlDoc.CreateElement("Height");
            Utility.SetAttribute(m_xmlDoc, xmlHeight, "name", "高度");
            xmlHeight.InnerText = dHeight.ToString();
            xmlDuct.AppendChild(xmlHeight);

            //法向量
            XmlNode xmlNormal = m_xmlDoc.CreateElement("NormalDir");
            Utility.SetAttribute(m_xmlDoc, xmlNormal, "name", "法向量");
            xmlNormal.InnerText = Utility.XYZtoString(vtNor);
            xmlDuct.AppendChild(xmlNormal);

            //起始点
            XmlNode xmlStart = m_xmlDoc.CreateElement("Start_point");
            Utility.SetAttribute(m_xmlDoc, xmlStart, "name", "起始点");
            // Points go back from internal units through Unit.CovertFromAPI.
            XYZ ptStart = Unit.CovertFromAPI(m_doc, ptS);
            Utility.SetContent(xmlStart, Utility.XYZtoString(ptStart));
            xmlDuct.AppendChild(xmlStart);

            //结束点
            XmlNode xmlEnd = m_xmlDoc.CreateElement("End_point");
            Utility.SetAttribute(m_xmlDoc, xmlEnd, "name", "结束点");
            XYZ ptEnd = Unit.CovertFromAPI(m_doc, ptE);
            Utility.SetContent(xmlEnd, Utility.XYZtoString(ptEnd));
            xmlDuct.AppendChild(xmlEnd);

            //凸度
            XmlNode xmlBulge = m_xmlDoc.CreateElement("Bulge");
            Utility.SetAttribute(m_xmlDoc, xmlBulge, "name", "凸度");
            // Bulge is always written as 0 because every exported piece is a straight segment.
            Utility.SetContent(xmlBulge, "0");
            xmlDuct.AppendChild(xmlBulge);
        }

        /// <summary>
        /// 判断管道是否连接有弯头、三通
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        private bool IsLinkedFitting(Duct duct, XYZ pt)
        {
            // Only connectors within 0.001 of pt are checked, which picks out the connector at
            // that end.
            ConnectorSet ductConnector = duct.ConnectorManager.Connectors;
            foreach (Connector connector in ductConnector)
            {
                if (connector.Origin.DistanceTo(pt) > 0.001)
                {
                    continue;
                }

                // Returns true as soon as any connected element at that end is in the duct-fitting
                // category; an end with no connections gives false.
                foreach (Connector refCon in connector.AllRefs)
                {
                    // Owners without a category are skipped, since their category id cannot be
                    // read.
                    if (refCon.Owner.Category == null)
                    {
                        continue;
                    }

                    BuiltInCategory bic = (BuiltInCategory)refCon.Owner.Category.Id.IntegerValue;
                    if (bic == BuiltInCategory.OST_DuctFitting)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 判断截面是否是矩形
        /// </summary>
        /// <param name="duct"></param>
        /// <returns></returns>
        private int GetDuctShape(Duct duct)
        {
            // Only the first connector decides the shape: 1 if round, otherwise 0. A duct with no
            // connectors defaults to 0.
            ConnectorSet ductConnector = duct.ConnectorManager.Connectors;
            foreach (Connector connector in ductConnector)
            {
                //圆形
                if (connector.Shape == ConnectorProfileType.Round)
                {
                    return 1;
                }
                return 0;
            }
            //默认矩形
            return 0;
        }

        //求出Duct截面法向量
        private XYZ GetDuctNormal(Duct duct)
        {
            //求出轴线法向量N1
            LocationCurve lc = duct.Location as LocationCurve;
            Curve workCurve = lc.Curve;
            XYZ ptS = workCurve.GetEndPoint(0);
            XYZ ptE = workCurve.GetEndPoint(1);
            // Unit axis direction of the duct's location curve.
            XYZ N1 = ptS - ptE;
            N1 = N1.Normalize();

            //求出截面法向量
            List<Solid> lstSolid = new List<Solid>();
            Utility.GetGeoSolid(duct, ref lstSolid);
            foreach (Solid solid in lstSolid)
            {
                FaceArray faces = solid.Faces;
                foreach (Face face in faces)
                {
                    if (face is PlanarFace)
                    {
                        PlanarFace planarFace = face as PlanarFace;
                        // A dot product near zero means the face normal is perpendicular to the
                        // axis, so the face is a side face running along the duct.
                        double angle = planarFace.Normal.DotProduct(N1);
                        if (Math.Abs(angle) <= 0.001)
                        {
                            //如果是圆形风管, 返回
                            if (Math.Abs(duct.Width - duct.Height) < 0.001)
                            {
                                return planarFace.Normal;
                            }

                            //如果是矩形风管, 取出边界线匹配
                            EdgeArrayArray edgeArrayArray = face.EdgeLoops;
                            foreach (EdgeArray edgeArray in edgeArrayArray)
                            {
                                foreach (Edge edge in edgeArray)
                                {
                                    // Only an edge as long as the width matches.
                                    if (Math.Abs(edge.AsCurve().Length - duct.Width) < 0.001)
                                    {
                                        return planarFace.Normal;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // If no solid or face matches, the vertical axis is returned.
            return XYZ.BasisZ;
        }

        /// <summary>
        /// 查找矩形风管类型
        /// </summary>
        /// <param name="sName"></param>
        /// <returns></returns>
        private DuctType FindRectDuctType(string sName)
        {
            // Scans every DuctType in the document, keeps those whose family name is the
            // rectangular-duct literal, and returns the first whose type name equals sName, or
            // null. The round-duct search below works the same way with its own literal.
            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            //查找矩形风管
            collector.OfClass(typeof(DuctType));
            foreach (DuctType ductType in collector)
            {
                string sType = "";
                Utility.GetPara(ductType, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, ref sType);
                if (sType != "矩形风管")
                {
                    continue;
                }

                //类型名
                if (ductType.Name == sName)
                {
                    return ductType;
                }
            }
            return null;
        }

        /// <summary>
        /// 查找圆形风管类型
        /// </summary>
        /// <param name="sName"></param>
        /// <returns></returns>
        private DuctType FindCircleDuctType(string sName)
        {
            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            //查找圆形风管
            collector.OfClass(typeof(DuctType));
            foreach (DuctType ductType in collector)
            {
                string sType = "";
                Utility.GetPara(ductType, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, ref sType);
                if (sType != "圆形风管")
                {
                    continue;
                }

                //类型名
                if (ductType.Name == sName)
                {
                    return ductType;
                }
            }
            return null;
        }

        /// <summary>
        /// 查找等效风管类型
        /// </summary>
        /// <returns></returns>
        private DuctType FindDuctType()
        {
            // Reads the shared list filled on the import side; Draw depends on it being set before
            // it runs.
            List<DuctTypeInfo> lstDuctType = ImportXml.m_lstDuctType;
            if (lstDuctType == null)
            {
                return null;
            }

            // Returns the first entry of the needed style, so list order decides which type is
            // used when there are several.
            if (m_nSectionType == 0)
            {
                foreach (DuctTypeInfo info in lstDuctType)
                {
                    if (info.style == DuctTypeInfo.DuctStyle.eRect)
                    {
                        return info.type;
                    }
                }
            }
            else
            {
                foreach (DuctTypeInfo info in lstDuctType)
                {
                    if (info.style == DuctTypeInfo.DuctStyle.eCircle)
                    {
                        return info.type;
                    }
                }
            }
            return null;
        }
    }
}
