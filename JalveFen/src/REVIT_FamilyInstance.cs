using System.Xml;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalveFen
{
    // 常规模型族实例: 按平面范围导出为二维块
    class REVIT_FamilyInstance : REVIT_Entity
    {
        public REVIT_FamilyInstance()
            : base()
        {
        }

        public static bool FamilyInstaceInClass(FamilyInstance famInst)
        {
            return famInst.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel;
        }

        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            Level level = m_doc.GetElement(ent.LevelId) as Level;
            BoundingBoxXYZ box = ent.get_BoundingBox(null);
            if (level == null || box == null)
                return;
            XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, level, ent);
            if (xmlEntities == null)
                return;

            XmlNode xmlBlock = m_xmlDoc.CreateElement("TCH_REVIT_BLOCK_2D");
            Utility.SetAttribute(m_xmlDoc, xmlBlock, "name", ent.Category.Name);
            xmlEntities.AppendChild(xmlBlock);
            XmlNode xmlEle = m_xmlDoc.CreateElement("Block_2d");
            xmlBlock.AppendChild(xmlEle);
            //包围盒的平面轮廓, Z 为相对楼层的底高
            double dZ = box.Min.Z - level.Elevation;
            XYZ[] pts = { new XYZ(box.Min.X, box.Min.Y, dZ), new XYZ(box.Max.X, box.Min.Y, dZ), new XYZ(box.Max.X, box.Max.Y, dZ), new XYZ(box.Min.X, box.Max.Y, dZ) };
            for (int i = 0; i < 4; i++)
            {
                XmlNode xmlType = m_xmlDoc.CreateElement("Curve_type" + (i + 1));
                Utility.SetAttribute(m_xmlDoc, xmlType, "type", "直线");
                xmlEle.AppendChild(xmlType);
                Utility.GetLineXml(Line.CreateBound(pts[i], pts[(i + 1) % 4]), m_xmlDoc, m_doc, xmlType, false);
            }
            Utility.GetIdXml(ent, xmlBlock, m_xmlDoc);
        }
    }
}
