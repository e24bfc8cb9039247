/*
 * Gathers what one export pass collects, a list of levels and a list of XML nodes (both start
 * empty, so callers can add at once), plus a record of an element id and curves.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;

namespace JalveFen
{
    class LevelEnityXmlData
    {
        public LevelEnityXmlData()
        {
            m_lstLevels = new List<Level>();
            m_lstLevelEntityColls = new List<XmlNode>();
        }
        public List<Level> m_lstLevels { get; set; }
        public List<XmlNode> m_lstLevelEntityColls{get;set;}
    }
    class FamilayInfo
    {
        public ElementId id;
        public List<Autodesk.Revit.DB.Curve> lstlstCurve;
    }
}
