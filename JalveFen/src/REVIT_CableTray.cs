/*
 * Converts cable trays between an XML entity description and the Revit model, in both directions.
 * On import, Initialize reads the Start and End points from the entity's XML node and adjusts them
 * against m_level. Draw then picks a tray type from the XML Style value, reads B and H, and
 * creates the tray inside a transaction. Draw relies on the m_ptS and m_ptE values that Initialize
 * sets. On export, the public GetXml reads the tray's location curve and hands each resulting node
 * to the private GetXml. It either splits the tray across levels through ExportXml.CutEntity or
 * writes one node relative to the level found at its start height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Xml;
using Autodesk.Revit.DB.Electrical;

namespace JalveFen
{
    class REVIT_CableTray:REVIT_Entity
    {
        /// <summary>
        /// Start point of the tray to create, set by Initialize after parsing "Start" and passing
        /// it through Utility.UpdatePointElevation with m_level.
        /// </summary>
        public XYZ m_ptS { get; set; }

        /// <summary>
        /// End point, filled the same way from "End".
        /// </summary>
        public XYZ m_ptE { get; set; }

        public REVIT_CableTray(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
           
        }

        public REVIT_CableTray()
            :base()
        {

        }

        public override TgType GetEntityType()
        {
            return TgType.eCableTray;
        }

        public override void Initialize()
        {
            // Both points are parsed with m_doc and then adjusted to m_level, so m_level must be
            // set by the base constructor before this runs.
            string sPtS = Utility.GetValueFromXml(m_xml, "Start");
            m_ptS = Utility.GetptFormXml(sPtS, m_doc);
            m_ptS = Utility.UpdatePointElevation(m_ptS, m_level);
            string sPtE = Utility.GetValueFromXml(m_xml, "End");
            m_ptE = Utility.GetptFormXml(sPtE, m_doc);
            m_ptE = Utility.UpdatePointElevation(m_ptE, m_level);
        }

        public override void Draw()
        {
            //-- 类型
            CableTrayType cableType = this.FindCableTrayType();
            // With no matching type nothing is created and no transaction is opened.
            if (cableType == null) return;

            //-- 宽高;
            string sWidth = Utility.GetValueFromXml(m_xml, "B");
            double width = Convert.ToDouble(sWidth);
            string sHeight = Utility.GetValueFromXml(m_xml, "H");
            double height = Convert.ToDouble(sHeight);

            // B and H in the XML are in the exchange units and are converted to Revit internal
            // units before being written to the width and height parameters.
            width = Unit.CovertToAPI(width, m_doc);
            height = Unit.CovertToAPI(height, m_doc);

            // Creation and both parameter writes share one transaction, so a failure in any of
            // them rolls all of them back together.
            Transaction tran = new Transaction(m_doc, "create cabletray");
            try
            {
                tran.Start();
                CableTray cableTray = CableTray.Create(m_doc, cableType.Id, this.m_ptS, this.m_ptE, m_level.Id);
                Utility.SetPara(cableTray, BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM, width);
                Utility.SetPara(cableTray, BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM, height);
                // Records the new element's id on the entity for use after Draw returns.
                m_createdEntityId = cableTray.Id;
                tran.Commit();
            }
            catch (Exception ex)
            {
                // The exception is not rethrown; the rollback discards whatever this transaction
                // created.
                tran.RollBack();
            }
        }

        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            CableTray cableTray = ent as CableTray;
            XYZ vtNormal = Utility.GetCableTrayNormal(m_doc, cableTray);
            // Trays for which no normal can be found are not exported at all.
            if (vtNormal == null) return;

            var lc = cableTray.Location as LocationCurve;
            var curve = lc.Curve;
            XYZ ptS = curve.GetEndPoint(0);
            XYZ ptE = curve.GetEndPoint(1);
            CutEntityInfo info = new CutEntityInfo();
            // The start Z is passed as the bottom and the end Z as the top, whichever is higher;
            // CutEntity decides whether the span crosses levels and fills the per-level lists.
            info.dBottomElevation = ptS.Z;
            info.dTopElevation = ptE.Z;
            bool bCut = ExportXml.CutEntity(ref info);
            if (bCut)
            {
                //-- set for all level
                double levelOffset = 0, height = 0;
                // lstLevels, lstLevelOffset and lstHeight are read with the same index, so they
                // must have matching lengths.
                int nCount = info.lstLevels.Count;
                for (int i = 0; i < nCount; ++i)
                {
                    var node = ExportXml.GetEnitySpecialXml(ref xmlData, info.lstLevels[i], cableTray);
                    if (node == null) continue;

                    levelOffset = info.lstLevelOffset[i];
                    height = info.lstHeight[i];
                    XYZ ptSOffset = null, ptEOffset = null;
                    // The higher end gets offset plus height and the lower end gets the offset,
                    // which keeps the slope direction; e.g. start Z 12, end Z 3, slice offset 0,
                    // height 4 gives start Z 4 and end Z 0.
                    if(ptS.Z>ptE.Z)
                    {
                        ptSOffset = new XYZ(ptS.X, ptS.Y, levelOffset + height);
                        ptEOffset = new XYZ(ptE.X, ptE.Y, levelOffset);
                    }
                    else
                    {
                        ptSOffset = new XYZ(ptS.X, ptS.Y, levelOffset);
                        ptEOffset = new XYZ(ptE.X, ptE.Y, levelOffset + height);
                    }
                   

                    GetXml(cableTray, cableTray.Id, ptSOffset, ptEOffset, vtNormal, node);
                }
                // Returning here stops the whole-tray node below from also being written for a
                // tray that was split.
                return;
            }

            // The level is chosen from the start height and both Z values are made relative to it;
            // e.g. start Z 15 on a level at elevation 10 becomes 5.
            Level level = Utility.GetLevel(m_doc, ptS.Z);
            var nodeC = ExportXml.GetEnitySpecialXml(ref xmlData, level, ent);
            if (nodeC == null) return;
            ptS = new XYZ(ptS.X, ptS.Y, ptS.Z - level.Elevation);
            ptE = new XYZ(ptE.X, ptE.Y, ptE.Z - level.Elevation);
            GetXml(cableTray, cableTray.Id, ptS, ptE, vtNormal, nodeC);
        }


        /// <summary>
        ///  获取 cabletray xml
        /// </summary>
        /// <param name="cableTray"></param>
        /// <param name="id"></param>
        /// <param name="ptS"></param>
        /// <param name="ptE"></param>
        /// <param name="vtNor"></param>
        /// <param name="xmlEntities"></param>
        private void GetXml(CableTray cableTray,ElementId id, XYZ ptS, XYZ ptE, XYZ vtNor, XmlNode xmlEntities)
        {
            // Builds one TCH_CABLETRY element under xmlEntities, with children in a fixed order:
            // Style, Start, End, B, H, El, Normal, HaveClapboard, Cover, then the id data.
            XmlNode xmlEnt = m_xmlDoc.CreateElement("TCH_CABLETRY");
            Utility.SetAttribute(m_xmlDoc, xmlEnt, "name", "桥架");
            Utility.SetAttribute(m_xmlDoc, xmlEnt, "comment", "Zorvex对象名称");
            xmlEntities.AppendChild(xmlEnt);

            //-- type
            CableTrayShape shape = cableTray.GetShapeType();
            bool bLader = shape == CableTrayShape.Ladder ? true : false;
            XmlNode xmlType = m_xmlDoc.CreateElement("Style");
            Utility.SetAttribute(m_xmlDoc, xmlType, "name", "类型");
            Utility.SetAttribute(m_xmlDoc, xmlType, "comment", "0:槽式,1:盘式,2:梯式");
            // Only Ladder maps to style 2; every other shape is written as 0, so style 1 is
            // never produced here.
            int nStyle = bLader == true ? 2 : 0;
            xmlType.InnerText = nStyle.ToString();
            xmlEnt.AppendChild(xmlType);

            //-- ptS
            XmlNode xmlPtS = m_xmlDoc.CreateElement("Start");
            Utility.SetAttribute(m_xmlDoc, xmlPtS, "name", "起点");
            // Points are converted out of internal units here, and the converted start Z is reused
            // below as the El value.
            ptS = Unit.CovertFromAPI(m_doc, ptS);
            xmlPtS.InnerText = Utility.XYZtoString(ptS);
            xmlEnt.AppendChild(xmlPtS);

            //-- ptE
            XmlNode xmlPtE = m_xmlDoc.CreateElement("End");
            Utility.SetAttribute(m_xmlDoc, xmlPtE, "name", "终点");
            ptE = Unit.CovertFromAPI(m_doc, ptE);
            xmlPtE.InnerText = Utility.XYZtoString(ptE);
            xmlEnt.AppendChild(xmlPtE);
            
            //-- Width
            double width = Unit.CovertFromAPI(m_doc, cableTray.Width);
            XmlNode xmlWidth = m_xmlDoc.CreateElement("B");
            Utility.SetAttribute(m_xmlDoc, xmlWidth, "name", "宽度");
            xmlWidth.InnerText = width.ToString();
            xmlEnt.AppendChild(xmlWidth);

            //-- Height
            double height = Unit.CovertFromAPI(m_doc, cableTray.Height);
            XmlNode xmlHeight = m_xmlDoc.CreateElement("H");
            Utility.SetAttribute(m_xmlDoc, xmlHeight, "name", "高度");
            xmlHeight.InnerText = height.ToString();
            xmlEnt.AppendChild(xmlHeight);
            
            //-- Level
            double dLevel = ptS.Z;
            XmlNode xmlLevel = m_xmlDoc.CreateElement("El");
            Utility.SetAttribute(m_xmlDoc, xmlLevel, "name", "标高");
            xmlLevel.InnerText = dLevel.ToString();
            xmlEnt.AppendChild(xmlLevel);

            //-- Normal
            XmlNode xmlNormal = m_xmlDoc.CreateElement("Normal");
            Utility.SetAttribute(m_xmlDoc, xmlNormal, "name", "法相量");
            xmlNormal.InnerText = Utility.XYZtoString(vtNor);
            xmlEnt.AppendChild(xmlNormal);

            //-- HaveClapboard
            XmlNode xmlHaveClapboard = m_xmlDoc.CreateElement("HaveClapboard");
            Utility.SetAttribute(m_xmlDoc, xmlHaveClapboard, "name", "有无隔板");
            Utility.SetAttribute(m_xmlDoc, xmlHaveClapboard, "comment",
                "0:无,1:有");
            // HaveClapboard and Cover are written as 0 for every tray, whatever the model holds.
            xmlHaveClapboard.InnerText = "0";
            xmlEnt.AppendChild(xmlHaveClapboard);

            //-- Cover
            XmlNode xmlCover = m_xmlDoc.CreateElement("Cover");
            Utility.SetAttribute(m_xmlDoc, xmlCover, "name", "盖板");
            Utility.SetAttribute(m_xmlDoc, xmlCover, "comment",
                "0:不显示,1:显示");
            xmlCover.InnerText = "0";
            xmlEnt.AppendChild(xmlCover);

            //-- get revit id xml
            Utility.GetIdXml(id, xmlEnt, m_xmlDoc);
        }


        /// <summary>
        ///  查找类型
        /// </summary>
        /// <param name="sTypeName"></param>
        /// <returns></returns>
        private CableTrayType GetCableTrayType(string sTypeName)
        {          
            // Scans every CableTrayType in the document and returns the first whose Name matches
            // exactly, or null if none does.
            var collector = new FilteredElementCollector(m_doc);
            collector.OfClass(typeof(CableTrayType));
            if (collector.Count() == 0) return null;

            foreach(CableTrayType type in collector)
            {
                if (type.Name == sTypeName) return type;
            }
            return null;
        }

        /// <summary>
        ///  按样式查找类型
        /// </summary>
        /// <returns></returns>
        private CableTrayType FindCableTrayType()
        {
            // The candidate types come from ImportXml.m_lstCableTrayType; a null list returns
            // null, and Draw then creates nothing.
            List<CableTrayTypeInfo> lstType = ImportXml.m_lstCableTrayType;
            if (lstType == null) return null;

            string sStyle = Utility.GetValueFromXml(m_xml, "Style");
            // Convert.ToInt32 throws on a missing or non-integer Style.
            int nStyle = Convert.ToInt32(sStyle);
            foreach (CableTrayTypeInfo info in lstType)
            {
                // Style 2 returns the first eLadder entry. Any other style returns the first entry
                // whose style value is 0, so style 1 is treated like 0. For example, Style 1 with
                // the list [eLadder, style 0] returns the second entry.
                if (nStyle == 2)
                {
                    if (info.style == CableTrayTypeInfo.CableTrayStyle.eLadder) return info.type;
                    continue;
                }
                if ((int)info.style == 0) return info.type;
            }
            // If nothing matches, the method returns null, and Draw then creates nothing.
            return null;
        }
    }
}
