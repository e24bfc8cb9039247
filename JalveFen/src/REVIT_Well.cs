/*
 * Wells reuse the sprinkler placement and point export with their own family path and the XML
 * class TCH_WELL.
 */
using System.Xml;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalveFen
{
    // 集水井、检查井
    class REVIT_Well : REVIT_Sprinkler
    {
        public REVIT_Well(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
        }

        public REVIT_Well()
            : base()
        {
        }

        public override TgType GetEntityType()
        {
            return TgType.eWell;
        }

        // 族名含"井"的为井
        public static bool IsWell(FamilyInstance famInst)
        {
            // Any family whose name contains 井 anywhere counts as a well; the category is not
            // checked.
            return famInst.Symbol.Family.Name.IndexOf("井") != -1;
        }

        public override void Draw()
        {
            PlaceFamily(Utility.WELL_MANHOLE_REA_PATH);
        }

        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            GetPointXml(ent, "TCH_WELL", "井", ref xmlData);
        }
    }
}
