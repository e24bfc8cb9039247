using System.Xml;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalveFen
{
    // 消火栓
    class REVIT_FireHydrant : REVIT_Sprinkler
    {
        public REVIT_FireHydrant(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
        }

        public override TgType GetEntityType()
        {
            return TgType.eFireHydrant;
        }

        public override void Draw()
        {
            PlaceFamily(Utility.FIRE_HYDRANT_RFA_PATH);
        }
    }
}
