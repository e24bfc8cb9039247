/*
 * Writes a Revit model arc into the export XML as a TCH_ARC element, with its centre, radius,
 * start and end angles and normal, appended under the node ExportXml supplies for the arc's level.
 * Unbound arcs are handed to REVIT_Circle instead. The three-argument constructor serves import
 * through the base class, while the parameterless one serves export, where the caller sets the
 * context fields.
 */
using System.Xml;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace JalveFen
{
    class REVIT_Arc : REVIT_Entity
    {
        public REVIT_Arc(UIApplication app, Level level, XmlNode node)
             : base(app ,level, node)
        { }
        /// <summary>
        /// Leaves all base fields unset; the caller must assign m_app, m_doc and m_xmlDoc before
        /// calling GetXml, as the circle branch below does.
        /// </summary>
        public REVIT_Arc()
        { }

        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            GetXml(ent as ModelArc, ref xmlData);
        }

        private void GetXml(ModelArc modelArc, ref LevelEnityXmlData xmlData)
        {
            LocationCurve loc = modelArc.Location as LocationCurve;
            Arc arc = loc.Curve as Arc;
            // An unbound arc is a full circle, so it is exported by a REVIT_Circle that shares
            // this object's application, document and XML document.
            if (!arc.IsBound)
            {
                REVIT_Circle circle = new REVIT_Circle();
                circle.m_app = this.m_app;
                circle.m_doc = this.m_doc;
                circle.m_xmlDoc = this.m_xmlDoc;
                circle.GetXml(modelArc, ref xmlData);
                return;
            }

            XYZ start = arc.GetEndPoint(0);
            // The level is found from the Z of the start point; when there is no level, or no
            // export node for it, nothing is written.
            Level level = Utility.GetLevel(m_doc, start.Z);
            if (level == null) return;
            XmlNode nodeExport = ExportXml.GetEnitySpecialXml(ref xmlData, level, modelArc);
            if (nodeExport == null) return;

            double H = 0;

            XmlNode ArcRootNode = this.m_xmlDoc.CreateElement("TCH_ARC");
            Utility.SetAttribute(this.m_xmlDoc, ArcRootNode, "name", "几何类型");
            Utility.SetAttribute(this.m_xmlDoc, ArcRootNode, "type", "弧线");

            #region 写入弧线圆心坐标
            XmlNode ArcCenterNode = this.m_xmlDoc.CreateElement("Center");
            Utility.SetAttribute(this.m_xmlDoc, ArcCenterNode, "name", "圆心点");

            XYZ center = arc.Center;

            // The centre's Z is replaced by H (0), so the arc is written flat, then converted from
            // Revit's internal units by Unit.CovertFromAPI.
            center = new XYZ(center.X, center.Y, H);
            center = Unit.CovertFromAPI(this.m_doc, center);
            ArcCenterNode.InnerText = Utility.XYZtoString(center);
            ArcRootNode.AppendChild(ArcCenterNode);
            #endregion


            double rt = arc.Radius;
            rt = Unit.CovertFromAPI(m_doc, rt);

            #region 写入弧线半径
            XmlNode ArcRTNode = this.m_xmlDoc.CreateElement("Radius");
            Utility.SetAttribute(this.m_xmlDoc, ArcRTNode, "name", "半径");

            ArcRTNode.InnerText = rt.ToString();
            ArcRootNode.AppendChild(ArcRTNode);
            #endregion

            XYZ startP = XYZ.Zero,endP = XYZ.Zero;
            // The angles below are measured from the points that GetArcPoints fills in, not from
            // GetEndPoint.
            Utility.GetArcPoints(arc,ref startP,ref endP) ;

            #region 写入弧线法线参数
            // The normal is always the Z axis, whatever the arc's own normal, and both angles are
            // measured counter-clockwise about it.
            XYZ normal = XYZ.BasisZ;
            #endregion


            #region 写入弧线 起始角度值
            double startAngle = 0;
            XYZ XAxis = XYZ.BasisX;
            XYZ CenterToStart = startP - arc.Center;
            // The angle runs from the X axis to the start point, in radians between 0 and 2π and
            // without unit conversion; a centre at the origin with a start at (0,2) gives π/2.
            startAngle = XAxis.AngleOnPlaneTo(CenterToStart, normal);

            XmlNode ArcStartAngleNode = this.m_xmlDoc.CreateElement("Start_Angle");
            Utility.SetAttribute(this.m_xmlDoc, ArcStartAngleNode, "name", "起始角度");

            ArcStartAngleNode.InnerText = startAngle.ToString();
            ArcRootNode.AppendChild(ArcStartAngleNode);
            #endregion

            #region 写入弧线 终止角度值
            double endAngle = 0;
            XYZ CenterToEnd = endP - arc.Center;
            endAngle = XAxis.AngleOnPlaneTo(CenterToEnd, normal);

            XmlNode ArcEndAngleNode = this.m_xmlDoc.CreateElement("End_Angle");
            Utility.SetAttribute(this.m_xmlDoc, ArcEndAngleNode, "name", "终止角度");

            ArcEndAngleNode.InnerText = endAngle.ToString();
            ArcRootNode.AppendChild(ArcEndAngleNode);
            #endregion

            #region 写入弧线法线参数
            XmlNode ArcNormalNode = this.m_xmlDoc.CreateElement("Normal");
            Utility.SetAttribute(this.m_xmlDoc, ArcNormalNode, "name", "法向量");

            ArcNormalNode.InnerText = Utility.XYZtoString(normal);
            ArcRootNode.AppendChild(ArcNormalNode);
            #endregion

            // The arc element is attached to the export node only after all its children are
            // built.
            nodeExport.AppendChild(ArcRootNode);
        }
    }
}
