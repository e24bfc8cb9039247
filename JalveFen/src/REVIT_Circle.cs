using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System.Xml;
using Autodesk.Revit.Exceptions;

namespace JalveFen
{
	class REVIT_Circle:REVIT_Entity
	{
        public REVIT_Circle(UIApplication app, Level level, XmlNode node) : base(app, level, node)
		{
		}
		public REVIT_Circle() { }

		/// <summary>
		/// Casts the element to ModelArc and hands it to the typed overload, which does the export.
		/// </summary>
		public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
		{
			GetXml(ent as ModelArc, ref xmlData);
		}
		void GetXml(ModelArc modelArc, ref LevelEnityXmlData xmlData)
		{
			LocationCurve locCurve = modelArc.Location as LocationCurve;
			Arc arc = locCurve.Curve as Arc;
			XYZ pt = arc.Center;
			// The level is looked up from the arc centre's Z; if none matches, nothing is written
			// for this element.
			Level tempLevel = Utility.GetLevel(m_doc, pt.Z);
            if (tempLevel == null)
                return;

            // A null result means there is no entity node to attach to, so the export stops here.
            XmlNode eity = ExportXml.GetEnitySpecialXml(ref xmlData, tempLevel, modelArc);
            if (eity == null)
				return;

			double valueZ = 0;

			//创建分类节点
			XmlNode typeNode = m_xmlDoc.CreateElement("TCH_CIRCLE");
			Utility.SetAttribute(m_xmlDoc, typeNode, "name", "几何类型");
			Utility.SetAttribute(m_xmlDoc, typeNode, "type", "圆");
			
			//创建子节点-圆心点
			XmlNode node = m_xmlDoc.CreateElement("Center");
			Utility.SetAttribute(m_xmlDoc, node, "name", "圆心点");
			// Only X and Y come from the arc; Z is replaced by valueZ (0) before unit conversion.
			pt = arc.Center; pt = new XYZ(pt.X, pt.Y, valueZ);
            pt = Unit.CovertFromAPI(m_doc, pt);
            node.InnerText = Utility.XYZtoString(pt);
			typeNode.AppendChild(node);
			
			//创建子节点--半径
			double lf = arc.Radius;
            // The radius goes through the same API-to-document unit conversion as the centre
            // point.
            lf = Unit.CovertFromAPI(m_doc, lf);
            node = m_xmlDoc.CreateElement("Radius");
			Utility.SetAttribute(m_xmlDoc, node, "name", "半径");
			
			node.InnerText = lf.ToString();
			typeNode.AppendChild(node);

			//创建子节点--法向量
			node = m_xmlDoc.CreateElement("Normal");
			Utility.SetAttribute(m_xmlDoc, node, "name", "法向量");
			// The normal is a direction, so it is written without unit conversion.
			node.InnerText = Utility.XYZtoString(arc.Normal);
			typeNode.AppendChild(node);
			eity.AppendChild(typeNode);
		}
	}
}
