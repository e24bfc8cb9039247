/*
 * Creates walls from imported XML and writes Revit walls back as one TCH_WALL per level span. Draw
 * reads the baseline, central angle, net height and left and right widths, and gets a wall type
 * for the total width through GetWallType. It then creates either an arc wall or a straight wall
 * moved onto the wall centre. Export splits a wall by levels through ExportXml.CutEntity and
 * writes each part with equal half widths, a baseline whose Z is the part's offset above its
 * level, and a counterclockwise central angle, the form Draw reads back.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalveFen
{
    // 墙体
    class REVIT_Wall : REVIT_Entity
    {
        public REVIT_Wall(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
        }

        public REVIT_Wall()
            : base()
        {
        }

        public override TgType GetEntityType()
        {
            return TgType.eWall;
        }

        /// <summary>
        /// 按基线、墙宽、墙高创建墙体; 基线 Z 为相对楼层的底高
        /// </summary>
        public override void Draw()
        {
            XYZ ptS = Utility.GetptFormXml(Utility.GetValueFromXml(m_xml, "Baseline//Start_point"), m_doc);
            XYZ ptE = Utility.GetptFormXml(Utility.GetValueFromXml(m_xml, "Baseline//End_point"), m_doc);
            double dAng = Convert.ToDouble(Utility.GetValueFromXml(m_xml, "Baseline//Central_ang"));
            // Only the height is converted here; the widths stay in XML units because GetWallType
            // compares them with converted type widths.
            double dHeight = Unit.CovertToAPI(Convert.ToDouble(Utility.GetValueFromXml(m_xml, "Height//Net_height")), m_doc);
            double dLeftWidth = Convert.ToDouble(Utility.GetValueFromXml(m_xml, "Width//Left_Width"));
            double dRightWidth = Convert.ToDouble(Utility.GetValueFromXml(m_xml, "Width//Right_Width"));

            WallType wallType = GetWallType(dLeftWidth + dRightWidth);
            if (wallType == null)
                return;

            Transaction trans = new Transaction(m_doc, "create wall");
            FailureHandlingOptions options = trans.GetFailureHandlingOptions();
            options.SetFailuresPreprocessor(new WallWarningSwallower());
            trans.SetFailureHandlingOptions(options);
            try
            {
                trans.Start();
                // The baseline is flattened to Z 0, and ptS.Z is passed to Wall.Create as the base
                // offset from m_level instead.
                XYZ pts = new XYZ(ptS.X, ptS.Y, 0);
                XYZ pte = new XYZ(ptE.X, ptE.Y, 0);
                // Angles up to 0.001 count as straight, so a near-zero Central_ang gives a line
                // wall.
                if (dAng > 0.001)//圆弧墙
                {
                    // Arc walls are not offset, so unequal widths keep the given baseline.
                    m_id = Wall.Create(m_doc, Utility.CreateArc(m_app, pts, pte, dAng), wallType.Id, m_level.Id, dHeight, ptS.Z, false, false);
                }
                else
                {
                    //左右宽不等时基线偏到墙中线
                    Line line = Utility.GetOffsetLine(Line.CreateBound(pts, pte), Unit.CovertToAPI((dLeftWidth - dRightWidth) * 0.5, m_doc));
                    // Example: left 150 and right 90 give a type width of 240 and an offset of
                    // (150 - 90) * 0.5 = 30, converted, so the line moves from the given baseline
                    // to the wall's centre.
                    m_id = Wall.Create(m_doc, line, wallType.Id, m_level.Id, dHeight, ptS.Z, false, false);
                }
                // The new wall is kept in m_id and its id recorded as the created entity.
                m_createdEntityId = m_id.Id;
                trans.Commit();
            }
            catch (Exception)
            {
                trans.RollBack();
            }
        }

        /// <summary>
        /// 墙类型 (按宽度); 项目里没有样板的砖墙类型时取同宽的基本墙, 没有则复制一个基本墙类型并把核心层设为该宽度
        /// </summary>
        private WallType GetWallType(double dWidth)
        {
            // The project's wall types are searched only when Utility.NewWallType returns nothing.
            WallType wallType = Utility.NewWallType(m_app, dWidth);
            if (wallType != null)
                return wallType;
            WallType basicType = null;
            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            collector.OfClass(typeof(WallType));
            foreach (WallType t in collector)
            {
                // The first basic type whose converted width is within 0.5 of dWidth is reused,
                // e.g. a 240.3 type serves a 240 request; the first basic type seen is kept as
                // template in case none matches.
                if (t.Kind == WallKind.Basic && Math.Abs(Unit.CovertFromAPI(m_doc, t.Width) - dWidth) < 0.5)
                    return t;
                if (t.Kind == WallKind.Basic && basicType == null)
                    basicType = t;
            }
            // With no basic wall type at all, Draw gets null and creates no wall.
            if (basicType == null)
                return null;
            Transaction trans = new Transaction(m_doc, "create wall type");
            trans.Start();
            // The copy is named from dWidth with no decimals, e.g. 常规 - 240mm, and its layers are
            // replaced by one structural layer of the converted width, so the type's width equals
            // dWidth.
            wallType = basicType.Duplicate("常规 - " + dWidth.ToString("F0") + "mm") as WallType;
            CompoundStructure cs = wallType.GetCompoundStructure();
            CompoundStructureLayer layer = new CompoundStructureLayer();
            layer.Function = MaterialFunctionAssignment.Structure;
            layer.Width = Unit.CovertToAPI(dWidth, m_doc);
            cs.SetLayers(new List<CompoundStructureLayer> { layer });
            wallType.SetCompoundStructure(cs);
            trans.Commit();
            return wallType;
        }

        /// <summary>
        /// 墙跨多个楼层时按楼层切开, 每层一个 TCH_WALL
        /// </summary>
        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            Wall wall = ent as Wall;
            LocationCurve lc = wall.Location as LocationCurve;
            if (lc == null)
                return;
            Level level = m_doc.GetElement(wall.LevelId) as Level;
            double dOffset = 0, dHeight = 0;
            Utility.GetPara(wall, BuiltInParameter.WALL_BASE_OFFSET, ref dOffset);
            Utility.GetPara(wall, BuiltInParameter.WALL_USER_HEIGHT_PARAM, ref dHeight);

            CutEntityInfo cutInfo = new CutEntityInfo();
            // The wall runs from its level elevation plus base offset up by its user height, e.g.
            // level 3.0, offset 0.5 and height 3.0 give 3.5 to 6.5.
            cutInfo.dBottomElevation = level.Elevation + dOffset;
            cutInfo.dTopElevation = cutInfo.dBottomElevation + dHeight;
            // Without a split the wall is written once on its own level with its own offset and
            // height.
            if (!ExportXml.CutEntity(ref cutInfo))
            {
                XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, level, wall);
                if (xmlEntities != null)
                    GetXml(wall, lc.Curve, dOffset, dHeight, xmlEntities);
                return;
            }
            for (int i = 0; i < cutInfo.lstLevels.Count; i++)
            {
                XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, cutInfo.lstLevels[i], wall);
                if (xmlEntities == null)
                    continue;
                // Each part takes the offset and height CutEntity gave its level, while the plan
                // curve stays the same.
                GetXml(wall, lc.Curve, cutInfo.lstLevelOffset[i], cutInfo.lstHeight[i], xmlEntities);
            }
        }

        private void GetXml(Wall wall, Curve curve, double dOffset, double dHeight, XmlNode xmlEntities)
        {
            XmlNode xmlWall = m_xmlDoc.CreateElement("TCH_WALL");
            Utility.SetAttribute(m_xmlDoc, xmlWall, "name", "墙");
            xmlEntities.AppendChild(xmlWall);
            Utility.GetIdXml(wall, xmlWall, m_xmlDoc);

            //墙宽: 左右各一半
            double dHalf = Unit.CovertFromAPI(m_doc, wall.Width) * 0.5;
            XmlNode xmlWidth = m_xmlDoc.CreateElement("Width");
            Utility.SetAttribute(m_xmlDoc, xmlWidth, "name", "墙体宽度参数");
            xmlWall.AppendChild(xmlWidth);
            // Width is split evenly, e.g. 240 gives 120 left and 120 right, so uneven widths from
            // import are not kept.
            XmlNode xmlLeftW = m_xmlDoc.CreateElement("Left_Width");
            Utility.SetAttribute(m_xmlDoc, xmlLeftW, "name", "墙体左宽");
            Utility.SetContent(xmlLeftW, dHalf.ToString());
            xmlWidth.AppendChild(xmlLeftW);
            XmlNode xmlRightW = m_xmlDoc.CreateElement("Right_Width");
            Utility.SetAttribute(m_xmlDoc, xmlRightW, "name", "墙体右宽");
            Utility.SetContent(xmlRightW, dHalf.ToString());
            xmlWidth.AppendChild(xmlRightW);

            XmlNode xmlHeight = m_xmlDoc.CreateElement("Height");
            Utility.SetAttribute(m_xmlDoc, xmlHeight, "name", "墙体高度参数");
            xmlWall.AppendChild(xmlHeight);
            XmlNode xmlNetHeight = m_xmlDoc.CreateElement("Net_height");
            Utility.SetAttribute(m_xmlDoc, xmlNetHeight, "name", "墙体高");
            Utility.SetContent(xmlNetHeight, Unit.CovertFromAPI(m_doc, dHeight).ToString());
            xmlHeight.AppendChild(xmlNetHeight);

            //基线: Z 为相对楼层的底高
            XmlNode xmlBaseLine = m_xmlDoc.CreateElement("Baseline");
            Utility.SetAttribute(m_xmlDoc, xmlBaseLine, "name", "基线参数");
            xmlWall.AppendChild(xmlBaseLine);
            XYZ ptS = curve.GetEndPoint(0), ptE = curve.GetEndPoint(1);
            double dAngle = 0;
            Arc arc = curve as Arc;
            if (arc != null)
            {
                // The central angle in radians is arc length over radius, e.g. length 7.854 on
                // radius 5 gives about 1.571.
                dAngle = arc.Length / arc.Radius;
                //圆心角按逆时针, 顺时针的弧调换起终点
                if (arc.Normal.Z < 0)
                {
                    // A downward normal means a clockwise arc seen from above; swapping ends makes
                    // it run counterclockwise from start to end, matching the positive angle.
                    XYZ pt = ptS; ptS = ptE; ptE = pt;
                }
            }
            XmlNode xmlStartPoint = m_xmlDoc.CreateElement("Start_point");
            Utility.SetAttribute(m_xmlDoc, xmlStartPoint, "name", "起始点");
            // Each point's Z is the part's offset above its level, not the curve's height; Draw
            // passes it back as the base offset.
            Utility.SetContent(xmlStartPoint, Utility.XYZtoString(Unit.CovertFromAPI(m_doc, new XYZ(ptS.X, ptS.Y, dOffset))));
            xmlBaseLine.AppendChild(xmlStartPoint);
            XmlNode xmlEndPoint = m_xmlDoc.CreateElement("End_point");
            Utility.SetAttribute(m_xmlDoc, xmlEndPoint, "name", "结束点");
            Utility.SetContent(xmlEndPoint, Utility.XYZtoString(Unit.CovertFromAPI(m_doc, new XYZ(ptE.X, ptE.Y, dOffset))));
            xmlBaseLine.AppendChild(xmlEndPoint);
            XmlNode xmlAngEle = m_xmlDoc.CreateElement("Central_ang");
            Utility.SetAttribute(m_xmlDoc, xmlAngEle, "name", "圆心角");
            Utility.SetContent(xmlAngEle, dAngle.ToString());
            xmlBaseLine.AppendChild(xmlAngEle);
        }
    }
}
