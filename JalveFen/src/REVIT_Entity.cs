/*
 * Serves as the abstract base for drawing entities that are read from or written to XML, holding
 * the shared Revit and XML context. Subclasses override GetEntityType, Initialize, Draw and
 * GetXml, whose defaults do nothing or report eUname.
 */
using System.Xml;
using System.Windows;
using System.Collections;

using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;

namespace JalveFen
{
    abstract class REVIT_Entity
    {
        public UIApplication m_app {get;set;}
        public Document m_doc {get;set;}
        public Level m_level {get;set;}
        public XmlDocument m_xmlDoc { get; set; }
        public XmlNode m_xml {get;set;}
        public Wall m_idhost { get; set; }
        public Wall m_id { get; set; }
        public ElementId m_createdEntityId { get; set; }
        public ArrayList m_lstOther { get; set; }

        public REVIT_Entity(UIApplication app,Level level, XmlNode node)
        {
            m_app = app;
            m_doc = app.ActiveUIDocument.Document;
            m_level = level;
            m_xml = node;
            m_id = null;
            m_idhost = null;
            // m_xmlDoc starts null, so an exporter must set it before calling GetXml, since
            // REVIT_Arc builds its nodes from it.
            m_xmlDoc = null;
        }

        /// <summary>
        /// Sets no fields at all; export callers fill in the context themselves.
        /// </summary>
        public REVIT_Entity()
        { }

        public virtual TgType GetEntityType()
        {
            return TgType.eUname;
        }

        public virtual void Initialize()
        { }

        public virtual void Draw()
        { }

        public virtual void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
        }
    }
}
