/*
 * Converts pipes between the imported XML and Revit. Initialize reads start point, end point and
 * diameter into the public properties and Draw creates the pipe from them, so Initialize must run
 * first; the properties stay open for other code to read or change in between. On export, a level
 * pipe becomes one TCH_PIPE on the level at its start height. A sloped or vertical pipe is split
 * by ExportXml.CutEntity into one TCH_PIPE per level span, each written by the private GetXml
 * overload.
 */
using System;
using System.Xml;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;

namespace JalveFen
{
    // 水管
    class REVIT_Pipe : REVIT_Entity
    {
        public REVIT_Pipe(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
        }

        public REVIT_Pipe()
            : base()
        {
        }

        //成员变量
        public XYZ m_ptS { get; set; }

        public XYZ m_ptE { get; set; }

        public double m_dDiameter { get; set; }

        public override TgType GetEntityType()
        {
            return TgType.ePipe;
        }

        public override void Initialize()
        {
            // Only Start_point1 and End_point1 are read; the second copies that GetXml writes are
            // not used on import.
            m_ptS = Utility.GetptFormXml(Utility.GetValueFromXml(m_xml, "Position//Start_point1"), m_doc);
            m_ptS = Utility.UpdatePointElevation(m_ptS, m_level);
            m_ptE = Utility.GetptFormXml(Utility.GetValueFromXml(m_xml, "Position//End_point1"), m_doc);
            m_ptE = Utility.UpdatePointElevation(m_ptE, m_level);
            m_dDiameter = Unit.CovertToAPI(Convert.ToDouble(Utility.GetValueFromXml(m_xml, "Diameter")), m_doc);
        }

        public override void Draw()
        {
            //管道类型取设置的第一个, 系统类型取文档中第一个
            if (ImportXml.m_lstPipeType == null || ImportXml.m_lstPipeType.Count == 0)
                return;
            PipeType pipeType = ImportXml.m_lstPipeType[0].type;
            // The system type is the first PipingSystemType the collector yields; if the document
            // has none, no pipe is made.
            Element sysType = new FilteredElementCollector(m_doc).OfClass(typeof(PipingSystemType)).FirstElement();
            if (pipeType == null || sysType == null)
                return;

            Transaction trans = new Transaction(m_doc, "create Pipe");
            FailureHandlingOptions options = trans.GetFailureHandlingOptions();
            // PipeWarningSwallower is set as this transaction's failures preprocessor before
            // Start, so it handles failures raised while the pipe is created and committed.
            options.SetFailuresPreprocessor(new PipeWarningSwallower());
            trans.SetFailureHandlingOptions(options);
            try
            {
                trans.Start();
                Pipe pipe = Pipe.Create(m_doc, sysType.Id, pipeType.Id, m_level.Id, m_ptS, m_ptE);
                // Diameter is set after creation because Pipe.Create takes only the types, level
                // and end points.
                Utility.SetPara(pipe, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, m_dDiameter);
                m_createdEntityId = pipe.Id;
                trans.Commit();
            }
            catch (Exception)
            {
                trans.RollBack();
            }
        }

        /// <summary>
        /// 水平管写在起点所在楼层; 立管、坡管按楼层切开
        /// </summary>
        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            Pipe pipe = ent as Pipe;
            Curve curve = (pipe.Location as LocationCurve).Curve;
            XYZ ptS = curve.GetEndPoint(0);
            XYZ ptE = curve.GetEndPoint(1);
            // Ends within 0.001 in height count as horizontal and are written whole, not split.
            if (Math.Abs(ptE.Z - ptS.Z) < 0.001)
            {
                Level level = Utility.GetLevel(m_doc, ptS.Z);
                XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, level, pipe);
                if (xmlEntities == null)
                    return;
                // Both ends are made relative to the level found at the start height.
                GetXml(pipe, new XYZ(ptS.X, ptS.Y, ptS.Z - level.Elevation), new XYZ(ptE.X, ptE.Y, ptE.Z - level.Elevation), xmlEntities);
                return;
            }

            CutEntityInfo cutInfo = new CutEntityInfo();
            cutInfo.dBottomElevation = Math.Min(ptS.Z, ptE.Z);
            cutInfo.dTopElevation = Math.Max(ptS.Z, ptE.Z);
            // If CutEntity reports no split, a sloped or vertical pipe is not written at all.
            if (!ExportXml.CutEntity(ref cutInfo))
                return;
            XYZ ptLow = ptS.Z < ptE.Z ? ptS : ptE;
            XYZ ptHigh = ptS.Z < ptE.Z ? ptE : ptS;
            // dRise is at least 0.001 here, since smaller rises took the horizontal branch, so the
            // divisions below cannot be by zero.
            double dRise = ptHigh.Z - ptLow.Z;
            for (int i = 0; i < cutInfo.lstLevels.Count; i++)
            {
                XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, cutInfo.lstLevels[i], pipe);
                if (xmlEntities == null)
                    continue;
                //按高程在管线上插值, Z 相对该楼层
                double dBottom = cutInfo.lstLevels[i].Elevation + cutInfo.lstLevelOffset[i];
                // Each span starts at the level's elevation plus its offset and rises by its
                // height. Example: low end Z 0, high end Z 10, span bottom 3 and height 3 give
                // fractions 0.3 and 0.6, so points at Z 3 and 6, written as 0 and 3 for a level at
                // 3.
                XYZ pt1 = ptLow + (ptHigh - ptLow) * ((dBottom - ptLow.Z) / dRise);
                XYZ pt2 = ptLow + (ptHigh - ptLow) * ((dBottom + cutInfo.lstHeight[i] - ptLow.Z) / dRise);
                double dElev = cutInfo.lstLevels[i].Elevation;
                GetXml(pipe, new XYZ(pt1.X, pt1.Y, pt1.Z - dElev), new XYZ(pt2.X, pt2.Y, pt2.Z - dElev), xmlEntities);
            }
        }

        private void GetXml(Pipe pipe, XYZ ptS, XYZ ptE, XmlNode xmlEntities)
        {
            XmlNode xmlPipe = m_xmlDoc.CreateElement("TCH_PIPE");
            Utility.SetAttribute(m_xmlDoc, xmlPipe, "name", "管道");
            xmlEntities.AppendChild(xmlPipe);
            Utility.GetIdXml(pipe, xmlPipe, m_xmlDoc);

            // Diameter is read from the pipe itself, so every cut piece carries the same value.
            double dDiameter = 0;
            Utility.GetPara(pipe, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, ref dDiameter);
            XmlNode xmlDiameter = m_xmlDoc.CreateElement("Diameter");
            Utility.SetAttribute(m_xmlDoc, xmlDiameter, "name", "管径");
            xmlDiameter.InnerText = Unit.CovertFromAPI(m_doc, dDiameter).ToString();
            xmlPipe.AppendChild(xmlDiameter);

            //位置: 起点、终点各两份 (两端截面), 中点
            XmlNode xmlPos = m_xmlDoc.CreateElement("Position");
            Utility.SetAttribute(m_xmlDoc, xmlPos, "name", "位置");
            xmlPipe.AppendChild(xmlPos);
            // Points are converted before the midpoint is taken, so Mid_point is the average of
            // the converted ends.
            ptS = Unit.CovertFromAPI(m_doc, ptS);
            ptE = Unit.CovertFromAPI(m_doc, ptE);
            string[] names = { "Start_point1", "Start_point2", "End_point1", "End_point2", "Mid_point" };
            XYZ[] pts = { ptS, ptS, ptE, ptE, (ptS + ptE) * 0.5 };
            for (int i = 0; i < names.Length; i++)
            {
                XmlNode xmlPt = m_xmlDoc.CreateElement(names[i]);
                xmlPt.InnerText = Utility.XYZtoString(pts[i]);
                xmlPos.AppendChild(xmlPt);
            }
        }
    }
}
