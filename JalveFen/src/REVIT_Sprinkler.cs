/*
 * Places sprinkler families at a point read from XML and exports point-located elements.
 * PlaceFamily and GetPointXml are protected so subclasses reuse them with their own family path,
 * XML class and name, as REVIT_Well does. GetEntityType, being virtual, names the transaction
 * after the subclass.
 */
using System;
using System.Xml;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace JalveFen
{
    // 喷头
    class REVIT_Sprinkler : REVIT_Entity
    {
        public REVIT_Sprinkler(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
        }

        public REVIT_Sprinkler()
            : base()
        {
        }

        public override TgType GetEntityType()
        {
            return TgType.eSprinkler;
        }

        public override void Draw()
        {
            PlaceFamily(Utility.SPRINKLER_RFA_PATH);
        }

        /// <summary>
        /// 在 Center_point (相对楼层) 放置族的第一个类型
        /// </summary>
        protected void PlaceFamily(string sRfa)
        {
            // With no symbol found for the family path, placement stops before any transaction.
            FamilySymbol symbol = Utility.FindFamilySymbol(m_app, m_doc, sRfa, "");
            if (symbol == null)
                return;
            XYZ pt = Utility.GetptFormXml(Utility.GetValueFromXml(m_xml, "Center_point"), m_doc);
            pt = Utility.UpdatePointElevation(pt, m_level);
            // The transaction name uses the enum's text, so a well is created under a name like
            // create eWell.
            Transaction trans = new Transaction(m_doc, "create " + GetEntityType());
            try
            {
                trans.Start();
                // Activation changes the document, so it sits inside the transaction, before the
                // symbol is placed.
                if (!symbol.IsActive)
                    symbol.Activate();
                // This overload places an unhosted, level-based instance, unlike openings, which
                // need a wall.
                m_createdEntityId = m_doc.Create.NewFamilyInstance(pt, symbol, m_level, StructuralType.NonStructural).Id;
                trans.Commit();
            }
            catch (Exception)
            {
                trans.RollBack();
            }
        }

        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            GetPointXml(ent, "TCH_EQUIPMENTTWT", "喷头", ref xmlData);
        }

        /// <summary>
        /// 点状设备: Object_ID 与插入点 (相对楼层)
        /// </summary>
        protected void GetPointXml(Element ent, string sClass, string sName, ref LevelEnityXmlData xmlData)
        {
            LocationPoint lp = ent.Location as LocationPoint;
            Level level = m_doc.GetElement(ent.LevelId) as Level;
            // Elements without a point location or a resolvable level produce no XML.
            if (lp == null || level == null)
                return;
            XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, level, ent);
            if (xmlEntities == null)
                return;
            XmlNode xmlEnt = m_xmlDoc.CreateElement(sClass);
            Utility.SetAttribute(m_xmlDoc, xmlEnt, "name", sName);
            xmlEntities.AppendChild(xmlEnt);
            Utility.GetIdXml(ent, xmlEnt, m_xmlDoc);
            XmlNode xmlCP = m_xmlDoc.CreateElement("Center_point");
            Utility.SetAttribute(m_xmlDoc, xmlCP, "name", "插入点");
            // Z is made relative to the element's own level, the form PlaceFamily expects
            // Center_point to have.
            xmlCP.InnerText = Utility.XYZtoString(Unit.CovertFromAPI(m_doc, new XYZ(lp.Point.X, lp.Point.Y, lp.Point.Z - level.Elevation)));
            xmlEnt.AppendChild(xmlCP);
        }
    }
}
