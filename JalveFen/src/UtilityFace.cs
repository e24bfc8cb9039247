using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace JalveFen
{
    static partial class Utility
    {
        /// <summary>
        /// 图元实体中法向朝下、位置最低的平面
        /// </summary>
        public static bool GetBottomFace(Element ent, ref Face face)
        {
            List<Solid> lstSolid = new List<Solid>();
            GetGeoSolid(ent, ref lstSolid);
            double dMinZ = double.MaxValue;
            foreach (Solid solid in lstSolid)
            {
                foreach (Face f in solid.Faces)
                {
                    PlanarFace pf = f as PlanarFace;
                    if (pf == null || pf.FaceNormal.Z > -0.999 || pf.Origin.Z >= dMinZ)
                        continue;
                    dMinZ = pf.Origin.Z;
                    face = f;
                }
            }
            return face != null;
        }
    }
}
