using System;
using System.Collections.Generic;
using System.Xml;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalveFen
{
    // 楼板
    class REVIT_Floor : REVIT_Entity
    {
        public REVIT_Floor(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
        }

        public REVIT_Floor()
            : base()
        {
        }

        /// <summary>
        /// 按轮廓点 (相对楼层) 创建楼板, 类型取文档中第一个楼板类型
        /// </summary>
        public override void Draw()
        {
            List<string> lstPt = Utility.GetValuesFromXml(m_xml, "Outline//*");
            FloorType floorType = new FilteredElementCollector(m_doc).OfClass(typeof(FloorType)).FirstElement() as FloorType;
            if (lstPt == null || lstPt.Count < 3 || floorType == null)
                return;
            CurveArray profile = new CurveArray();
            for (int i = 0; i < lstPt.Count; i++)
            {
                XYZ pt1 = Utility.GetptFormXml(lstPt[i], m_doc);
                XYZ pt2 = Utility.GetptFormXml(lstPt[(i + 1) % lstPt.Count], m_doc);
                profile.Append(Line.CreateBound(Utility.UpdatePointElevation(pt1, m_level), Utility.UpdatePointElevation(pt2, m_level)));
            }
            Transaction trans = new Transaction(m_doc, "create floor");
            try
            {
                trans.Start();
                m_createdEntityId = m_doc.Create.NewFloor(profile, floorType, m_level, false).Id;
                trans.Commit();
            }
            catch (Exception)
            {
                trans.RollBack();
            }
        }

        /// <summary>
        /// 底面外轮廓写成 TCH_SLAB 的轮廓点
        /// </summary>
        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            Level level = m_doc.GetElement(ent.LevelId) as Level;
            List<Curve> lstCurve = new List<Curve>();
            if (level == null || !Utility.GetBottomFaceCurves(ent, ref lstCurve))
                return;
            XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, level, ent);
            if (xmlEntities == null)
                return;

            XmlNode xmlSlab = m_xmlDoc.CreateElement("TCH_SLAB");
            Utility.SetAttribute(m_xmlDoc, xmlSlab, "name", "楼板");
            xmlEntities.AppendChild(xmlSlab);
            Utility.GetIdXml(ent, xmlSlab, m_xmlDoc);

            double dThick = 0;
            Utility.GetPara(ent, BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM, ref dThick);
            XmlNode xmlThick = m_xmlDoc.CreateElement("Thickness");
            Utility.SetAttribute(m_xmlDoc, xmlThick, "name", "厚度");
            xmlThick.InnerText = Unit.CovertFromAPI(m_doc, dThick).ToString();
            xmlSlab.AppendChild(xmlThick);

            XmlNode xmlOutline = m_xmlDoc.CreateElement("Outline");
            Utility.SetAttribute(m_xmlDoc, xmlOutline, "name", "轮廓");
            xmlSlab.AppendChild(xmlOutline);
            int nIndex = 0;
            foreach (Curve curve in lstCurve)
            {
                XYZ pt = curve.GetEndPoint(0);
                XmlNode xmlPt = m_xmlDoc.CreateElement("Point_" + ++nIndex);
                xmlPt.InnerText = Utility.XYZtoString(Unit.CovertFromAPI(m_doc, new XYZ(pt.X, pt.Y, pt.Z - level.Elevation)));
                xmlOutline.AppendChild(xmlPt);
            }
        }
    }
}
