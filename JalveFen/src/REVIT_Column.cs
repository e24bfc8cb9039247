using System;
using System.Xml;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace JalveFen
{
    // 柱
    class REVIT_Column : REVIT_Entity
    {
        public REVIT_Column(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
        }

        public REVIT_Column()
            : base()
        {
        }

        public override TgType GetEntityType()
        {
            return TgType.eColumn;
        }

        /// <summary>
        /// 按截面形状、尺寸取柱类型, 在插入点 (相对楼层) 放置, 转角为度
        /// </summary>
        public override void Draw()
        {
            bool bIsCir = Utility.GetValueFromXml(m_xml, "Column_shape") == "1";
            double dWidth = Convert.ToDouble(Utility.GetValueFromXml(m_xml, "Width"));
            double dDepth = Convert.ToDouble(Utility.GetValueFromXml(m_xml, "Depth"));
            double dHeight = Unit.CovertToAPI(Convert.ToDouble(Utility.GetValueFromXml(m_xml, "Height")), m_doc);
            double dAngle = Convert.ToDouble(Utility.GetValueFromXml(m_xml, "Rotation")) * Math.PI / 180;
            XYZ pt = Utility.GetptFormXml(Utility.GetValueFromXml(m_xml, "Position"), m_doc);
            pt = Utility.UpdatePointElevation(pt, m_level);

            //矩形柱尺寸按内部单位, 圆柱直径按显示单位
            FamilySymbol symbol = bIsCir ? Utility.NewColumnType(m_app, dWidth, dWidth, true)
                : Utility.NewColumnType(m_app, Unit.CovertToAPI(dDepth, m_doc), Unit.CovertToAPI(dWidth, m_doc), false);
            if (symbol == null)
                return;

            Transaction trans = new Transaction(m_doc, "create column");
            try
            {
                trans.Start();
                if (!symbol.IsActive)
                    symbol.Activate();
                FamilyInstance column = m_doc.Create.NewFamilyInstance(pt, symbol, m_level, StructuralType.NonStructural);
                Utility.SetPara(column, "高度", dHeight);
                if (Math.Abs(dAngle) > 0.0001)
                    ElementTransformUtils.RotateElement(m_doc, column.Id, Line.CreateBound(pt, pt + XYZ.BasisZ), dAngle);
                m_createdEntityId = column.Id;
                trans.Commit();
            }
            catch (Exception)
            {
                trans.RollBack();
            }
        }

        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            FamilyInstance column = ent as FamilyInstance;
            LocationPoint lp = column.Location as LocationPoint;
            Level level = m_doc.GetElement(column.LevelId) as Level;
            if (lp == null || level == null)
                return;
            XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, level, column);
            if (xmlEntities == null)
                return;

            //截面: 有直径参数的为圆柱
            double dWidth = 0, dDepth = 0;
            bool bIsCir = Utility.GetPara(column.Symbol, "直径", ref dWidth);
            if (bIsCir)
                dDepth = dWidth;
            else
            {
                Utility.GetPara(column.Symbol, "宽度", ref dWidth);
                Utility.GetPara(column.Symbol, "深度", ref dDepth);
            }
            BoundingBoxXYZ box = column.get_BoundingBox(null);
            double dHeight = box.Max.Z - box.Min.Z;

            XmlNode xmlColumn = m_xmlDoc.CreateElement("TCH_COLUMN");
            Utility.SetAttribute(m_xmlDoc, xmlColumn, "name", "柱");
            xmlEntities.AppendChild(xmlColumn);
            Utility.GetIdXml(column, xmlColumn, m_xmlDoc);

            XmlNode xmlShape = m_xmlDoc.CreateElement("Column_shape");
            Utility.SetAttribute(m_xmlDoc, xmlShape, "name", "截面形状");
            Utility.SetAttribute(m_xmlDoc, xmlShape, "comment", "0:矩形,1:圆形");
            xmlShape.InnerText = bIsCir ? "1" : "0";
            xmlColumn.AppendChild(xmlShape);

            XmlNode xmlWidth = m_xmlDoc.CreateElement("Width");
            Utility.SetAttribute(m_xmlDoc, xmlWidth, "name", "宽度");
            xmlWidth.InnerText = Unit.CovertFromAPI(m_doc, dWidth).ToString();
            xmlColumn.AppendChild(xmlWidth);

            XmlNode xmlDepth = m_xmlDoc.CreateElement("Depth");
            Utility.SetAttribute(m_xmlDoc, xmlDepth, "name", "深度");
            xmlDepth.InnerText = Unit.CovertFromAPI(m_doc, dDepth).ToString();
            xmlColumn.AppendChild(xmlDepth);

            XmlNode xmlHeight = m_xmlDoc.CreateElement("Height");
            Utility.SetAttribute(m_xmlDoc, xmlHeight, "name", "高度");
            xmlHeight.InnerText = Unit.CovertFromAPI(m_doc, dHeight).ToString();
            xmlColumn.AppendChild(xmlHeight);

            //插入点: Z 相对楼层
            XmlNode xmlPos = m_xmlDoc.CreateElement("Position");
            Utility.SetAttribute(m_xmlDoc, xmlPos, "name", "插入点");
            XYZ pt = new XYZ(lp.Point.X, lp.Point.Y, lp.Point.Z - level.Elevation);
            xmlPos.InnerText = Utility.XYZtoString(Unit.CovertFromAPI(m_doc, pt));
            xmlColumn.AppendChild(xmlPos);

            XmlNode xmlRotation = m_xmlDoc.CreateElement("Rotation");
            Utility.SetAttribute(m_xmlDoc, xmlRotation, "name", "角度");
            xmlRotation.InnerText = (lp.Rotation * 180 / Math.PI).ToString();
            xmlColumn.AppendChild(xmlRotation);
        }
    }
}
