/*
 * Places rooms from imported XML and exports existing rooms. Draw creates a room on m_level at the
 * plan point of Position, names it when the XML has a Name, and rolls back on any failure. GetXml
 * writes a TCH_SPACE with the room name, a fixed area feature and the level-relative location
 * point.
 */
using System;
using System.Xml;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace JalveFen
{
    // 房间
    class REVIT_Room : REVIT_Entity
    {
        public REVIT_Room(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
        }

        public REVIT_Room()
            : base()
        {
        }

        /// <summary>
        /// 在房间点处放置房间, 名称取 Name
        /// </summary>
        public override void Draw()
        {
            // Only X and Y of Position are used, because NewRoom takes a plan point on m_level;
            // the Z value is ignored.
            XYZ pt = Utility.GetptFormXml(Utility.GetValueFromXml(m_xml, "Position"), m_doc);
            string sName = Utility.GetValueFromXml(m_xml, "Name");
            Transaction trans = new Transaction(m_doc, "create room");
            FailureHandlingOptions options = trans.GetFailureHandlingOptions();
            // Failures raised while the room is created go to RoomWarningSwallower, attached
            // before Start.
            options.SetFailuresPreprocessor(new RoomWarningSwallower());
            trans.SetFailureHandlingOptions(options);
            try
            {
                trans.Start();
                Room room = m_doc.Create.NewRoom(m_level, new UV(pt.X, pt.Y));
                // Without a Name the new room keeps its default name.
                if (sName != null)
                    room.Name = sName;
                m_createdEntityId = room.Id;
                trans.Commit();
            }
            catch (Exception)
            {
                trans.RollBack();
            }
        }

        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            Room room = ent as Room;
            LocationPoint lp = room.Location as LocationPoint;
            Level level = m_doc.GetElement(room.LevelId) as Level;
            // Rooms without a point location or without a resolvable level are skipped.
            if (lp == null || level == null)
                return;
            XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, level, room);
            if (xmlEntities == null)
                return;

            XmlNode xmlRoom = m_xmlDoc.CreateElement("TCH_SPACE");
            Utility.SetAttribute(m_xmlDoc, xmlRoom, "name", "房间");
            xmlEntities.AppendChild(xmlRoom);
            Utility.GetIdXml(room, xmlRoom, m_xmlDoc);

            XmlNode xmlName = m_xmlDoc.CreateElement("Name");
            Utility.SetAttribute(m_xmlDoc, xmlName, "name", "名称");
            xmlName.InnerText = room.Name;
            xmlRoom.AppendChild(xmlName);

            //面积属性: 非"建筑面积"的空间导入为房间
            XmlNode xmlArea = m_xmlDoc.CreateElement("Area");
            Utility.SetAttribute(m_xmlDoc, xmlArea, "name", "面积");
            xmlRoom.AppendChild(xmlArea);
            XmlNode xmlFeature = m_xmlDoc.CreateElement("Area_feature");
            Utility.SetAttribute(m_xmlDoc, xmlFeature, "name", "面积属性");
            // This value is the same for every exported room, so each one is marked as a room
            // area.
            xmlFeature.InnerText = "房间面积";
            xmlArea.AppendChild(xmlFeature);

            XmlNode xmlPos = m_xmlDoc.CreateElement("Position");
            Utility.SetAttribute(m_xmlDoc, xmlPos, "name", "房间点");
            // Z is stored relative to the room's level, e.g. a point at 6.2 on a level at 6.0
            // gives 0.2.
            XYZ pt = new XYZ(lp.Point.X, lp.Point.Y, lp.Point.Z - level.Elevation);
            xmlPos.InnerText = Utility.XYZtoString(Unit.CovertFromAPI(m_doc, pt));
            xmlRoom.AppendChild(xmlPos);
        }
    }
}
