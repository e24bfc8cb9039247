/*
 * Creates door and window instances in Revit from imported XML and writes existing doors and
 * windows back out. Draw reads size, sill height, position and the 2D block name, picks a door,
 * double door or window type from that name, and finds a wall on the level under the insertion
 * point. It then places the instance hosted in that wall inside one transaction. GetXml is the
 * reverse path: it writes a TCH_OPENING with a level-relative insertion point and the block names,
 * and that Block_2d value is what Draw later uses to choose the type.
 */
using System;
using System.Xml;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace JalveFen
{
    // 门窗
    class REVIT_Opening : REVIT_Entity
    {
        public REVIT_Opening(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
        }

        public REVIT_Opening()
            : base()
        {
        }

        public override TgType GetEntityType()
        {
            return TgType.eOpening;
        }

        /// <summary>
        /// 按二维块名定门窗类型, 在插入点处找宿主墙放置
        /// </summary>
        public override void Draw()
        {
            // Width and height go to NewOpeningType as read from the XML; only the sill height is
            // passed through Unit.CovertToAPI before it is set on the instance.
            double dWidth = Convert.ToDouble(Utility.GetValueFromXml(m_xml, "Width"));
            double dHeight = Convert.ToDouble(Utility.GetValueFromXml(m_xml, "Height"));
            double dSill = Unit.CovertToAPI(Convert.ToDouble(Utility.GetValueFromXml(m_xml, "Sill_height")), m_doc);
            XYZ pt = Utility.GetptFormXml(Utility.GetValueFromXml(m_xml, "Position"), m_doc);
            // Position Z is level-relative, as GetXml writes it, so the point goes through
            // UpdatePointElevation with m_level before placement.
            pt = Utility.UpdatePointElevation(pt, m_level);
            string sBlk2d = Utility.GetValueFromXml(m_xml, "Block_2d") ?? "";

            TgOpenType eOpenType = TgOpenType.eWindow;
            // The test ignores case through ToUpper, so a name like dorlib2d_m1 makes a door, and
            // IsDoubleDoor then picks single or double; any other name, including the empty one a
            // missing Block_2d becomes, keeps eWindow.
            if (sBlk2d.ToUpper().IndexOf("DORLIB2D") != -1)
                eOpenType = Utility.IsDoubleDoor(sBlk2d) ? TgOpenType.eDoorDouble : TgOpenType.eDoor;
            FamilySymbol symbol = Utility.NewOpeningType(m_app, dWidth, dHeight, 0, 0, eOpenType);
            // The host wall is searched before the transaction opens, so with no type or no wall
            // no transaction is started and nothing is created.
            Wall wall = FindHostWall(pt);
            if (symbol == null || wall == null)
                return;

            Transaction trans = new Transaction(m_doc, "create opening");
            try
            {
                trans.Start();
                // Activating a symbol changes the document, so it must happen inside the started
                // transaction and before NewFamilyInstance uses the symbol.
                if (!symbol.IsActive)
                    symbol.Activate();
                FamilyInstance opening = m_doc.Create.NewFamilyInstance(pt, symbol, wall, m_level, StructuralType.NonStructural);
                Utility.SetPara(opening, BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM, dSill);
                m_createdEntityId = opening.Id;
                trans.Commit();
            }
            catch (Exception)
            {
                // Any failure in placement or in setting the sill rolls back the whole
                // transaction, so a half-set opening is not kept.
                trans.RollBack();
            }
        }

        // 本层定位线经过插入点 (半个墙厚内) 的墙
        private Wall FindHostWall(XYZ pt)
        {
            // The point is moved to the curve's start Z so height difference does not add to the
            // projected distance; with the 0.001 slack, a wall of width 0.6 accepts points up to
            // 0.301 from its location line. Walls without a curve location are skipped, and where
            // several qualify the first in collector order wins.
            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            collector.OfClass(typeof(Wall));
            foreach (Wall wall in collector)
            {
                LocationCurve lc = wall.Location as LocationCurve;
                if (lc == null || wall.LevelId != m_level.Id)
                    continue;
                XYZ ptPlan = new XYZ(pt.X, pt.Y, lc.Curve.GetEndPoint(0).Z);
                if (lc.Curve.Project(ptPlan).Distance <= wall.Width * 0.5 + 0.001)
                    return wall;
            }
            return null;
        }

        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            // Nothing is written when the instance has no point location, its level cannot be
            // found, or GetEnitySpecialXml returns no entities node for it.
            FamilyInstance opening = ent as FamilyInstance;
            LocationPoint lp = opening.Location as LocationPoint;
            Level level = m_doc.GetElement(opening.LevelId) as Level;
            if (lp == null || level == null)
                return;
            XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, level, opening);
            if (xmlEntities == null)
                return;

            // Door or window is decided by category, not by family name; the choice sets both the
            // name attribute and the block name prefix used in the retry below.
            bool bDoor = opening.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors;
            double dWidth = 0, dHeight = 0, dSill = 0;
            // Width and height come from the type's parameters named 宽度 and 高度, sill height from
            // the instance; each starts at 0, which is written if GetPara leaves it unchanged.
            Utility.GetPara(opening.Symbol, "宽度", ref dWidth);
            Utility.GetPara(opening.Symbol, "高度", ref dHeight);
            Utility.GetPara(opening, BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM, ref dSill);

            //二维、三维块名: 先在门窗库中找, 找不到按门/窗取配置或缺省
            string sFamilyName = opening.Symbol.Family.Name;
            string sBlk2d = "", sBlk3d = "";
            // Example: a door family M0921 with no library entry is retried as 门_M0921 with the
            // extra false argument.
            if (!ExportXml.FindOpeningBlock(sFamilyName, ref sBlk2d, ref sBlk3d))
                ExportXml.FindOpeningBlock((bDoor ? "门" : "窗") + "_" + sFamilyName, ref sBlk2d, ref sBlk3d, false);

            XmlNode xmlOpening = m_xmlDoc.CreateElement("TCH_OPENING");
            Utility.SetAttribute(m_xmlDoc, xmlOpening, "name", bDoor ? "门" : "窗");
            xmlEntities.AppendChild(xmlOpening);
            Utility.GetIdXml(opening, xmlOpening, m_xmlDoc);

            XmlNode xmlWidth = m_xmlDoc.CreateElement("Width");
            Utility.SetAttribute(m_xmlDoc, xmlWidth, "name", "宽度");
            xmlWidth.InnerText = Unit.CovertFromAPI(m_doc, dWidth).ToString();
            xmlOpening.AppendChild(xmlWidth);

            XmlNode xmlHeight = m_xmlDoc.CreateElement("Height");
            Utility.SetAttribute(m_xmlDoc, xmlHeight, "name", "高度");
            xmlHeight.InnerText = Unit.CovertFromAPI(m_doc, dHeight).ToString();
            xmlOpening.AppendChild(xmlHeight);

            XmlNode xmlSill = m_xmlDoc.CreateElement("Sill_height");
            Utility.SetAttribute(m_xmlDoc, xmlSill, "name", "窗台高");
            xmlSill.InnerText = Unit.CovertFromAPI(m_doc, dSill).ToString();
            xmlOpening.AppendChild(xmlSill);

            //插入点: Z 相对楼层
            XmlNode xmlPos = m_xmlDoc.CreateElement("Position");
            Utility.SetAttribute(m_xmlDoc, xmlPos, "name", "插入点");
            // Example: a point at Z 3.5 on a level at elevation 3.0 is written with Z 0.5, the
            // form Draw reads back.
            XYZ pt = new XYZ(lp.Point.X, lp.Point.Y, lp.Point.Z - level.Elevation);
            xmlPos.InnerText = Utility.XYZtoString(Unit.CovertFromAPI(m_doc, pt));
            xmlOpening.AppendChild(xmlPos);

            XmlNode xmlBlk2d = m_xmlDoc.CreateElement("Block_2d");
            Utility.SetAttribute(m_xmlDoc, xmlBlk2d, "name", "二维块");
            xmlBlk2d.InnerText = sBlk2d;
            xmlOpening.AppendChild(xmlBlk2d);

            XmlNode xmlBlk3d = m_xmlDoc.CreateElement("Block_3d");
            Utility.SetAttribute(m_xmlDoc, xmlBlk3d, "name", "三维块");
            xmlBlk3d.InnerText = sBlk3d;
            xmlOpening.AppendChild(xmlBlk3d);

            if (opening.Host != null)
            {
                XmlNode xmlHost = m_xmlDoc.CreateElement("Host_ID");
                Utility.SetAttribute(m_xmlDoc, xmlHost, "name", "所在墙编号");
                xmlHost.InnerText = opening.Host.Id.ToString();
                xmlOpening.AppendChild(xmlHost);
            }
        }
    }
}
