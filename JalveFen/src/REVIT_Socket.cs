/*
 * Converts socket family instances between Revit and an XML description, in both directions. Draw
 * reads a center point and angle from the entity's XML node, finds a wall side face that contains
 * the point, and places a face-based instance of a fixed family inside a transaction. GetXml works
 * the other way for wall-hosted instances: it measures the plan direction from the wall's location
 * line to the socket, subtracts a quarter turn, and appends a TCH_BLOCK_SOCKET node with type,
 * center, angle and ratio children. The parent node for that output comes from
 * ExportXml.GetEnitySpecialXml.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace JalveFen
{
    class REVIT_Socket : REVIT_Entity
    {
        public REVIT_Socket(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
         }

        public REVIT_Socket()
        {
        }

        public override TgType GetEntityType()
        {
            return TgType.eSocket;
        }

        /// <summary>
        /// An instance counts as a socket only when its category is electrical fixtures and its
        /// type name contains 插座 somewhere in it.
        /// </summary>
        public static bool IsSocket( FamilyInstance famInst)
        {
            BuiltInCategory enumCat = (BuiltInCategory)(famInst.Category.Id.IntegerValue);
            if (enumCat == BuiltInCategory.OST_ElectricalFixtures
                && famInst.Name.IndexOf("插座") != -1)
            {
                return true;
            }
            return false;
        }


        public override void Draw()
        {
            // Nothing is created when the family cannot be found or when no wall side face
            // contains the stored point, and both checks run before the transaction opens.
            FamilySymbol famSymbol = Utility.FindFamilySymbol(m_app, m_doc, Utility.FIVE_HOLE_SOCKET_RFA_PATH, "");
            if (famSymbol == null)
                return;
            string ptLoc = Utility.GetValueFromXml(m_xml, "Center_point");
            XYZ pt = Utility.GetptFormXml(ptLoc, m_doc);
            string angle = Utility.GetValueFromXml(m_xml, "RotateAngle");
            double dAngle = Convert.ToDouble(angle);

            Reference refWall = GetWallFaceIncludeXYZ(pt);
            if (refWall == null)
                return;
            // Any exception inside the transaction rolls it back, so a failed placement leaves no
            // partial socket in the model.
            Transaction ts = new Transaction(m_doc, "create socket");
            try
            {
                ts.Start();
                // The stored angle is the one GetXml wrote, already reduced by a quarter turn.
                // RotateBy gets BasisX, the Z axis and that angle, and the normalized, negated
                // result becomes the reference direction on the wall face.
                XYZ ptdir = Utility.RotateBy(XYZ.BasisX, XYZ.BasisZ, dAngle);
                ptdir = ptdir.Normalize();
                FamilyInstance famInst = m_doc.Create.NewFamilyInstance(refWall, pt, -ptdir, famSymbol);
               
                ts.Commit();
            }
            catch (Exception)
            {
                ts.RollBack();
            }
        }


        //获取XML数据
        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            FamilyInstance famInst = ent as FamilyInstance;
            if (famInst == null)
                return;
            LocationPoint lp = famInst.Location as LocationPoint;
            XYZ point = lp.Point;
            // The level comes from the instance's own elevation. If GetEnitySpecialXml returns no
            // node, the socket is skipped.
            Level level = Utility.GetLevel(m_doc, point.Z);
            XmlNode nodeSpec = ExportXml.GetEnitySpecialXml(ref xmlData, level, famInst);
            if (nodeSpec == null) return;

            double angle = 0;
            if (!GetSocketAngle(famInst, point, ref angle))
                return;
            // Example: for a wall along X and a socket at (2, 1), the perpendicular points along
            // +Y, so GetSocketAngle gives π/2 and the stored angle is 0.
            angle -= Math.PI / 2;
            XmlNode nodeSocket = m_xmlDoc.CreateElement("TCH_BLOCK_SOCKET");
            Utility.SetAttribute(m_xmlDoc, nodeSocket, "name", "灯");
            nodeSpec.AppendChild(nodeSocket);

            //插座类型
            XmlNode nodeSocketType = m_xmlDoc.CreateElement("Type");
            Utility.SetAttribute(m_xmlDoc, nodeSocketType, "name", "插座类型");
            nodeSocketType.InnerText = famInst.Name;
            nodeSocket.AppendChild(nodeSocketType);

            //中心点
            XmlNode nodeCenter = m_xmlDoc.CreateElement("Center_point");
            Utility.SetAttribute(m_xmlDoc, nodeCenter, "name", "中心点");
            XYZ ptCenter = Unit.CovertFromAPI(m_doc, point);
            // Z is dropped so that the exported center is a plan position.
            ptCenter = new XYZ(ptCenter.X, ptCenter.Y, 0);
            nodeCenter.InnerText = Utility.XYZtoString(ptCenter);
            nodeSocket.AppendChild(nodeCenter);

            //旋转角度
            XmlNode RotateAngle = m_xmlDoc.CreateElement("RotateAngle");
            Utility.SetAttribute(m_xmlDoc, RotateAngle, "name", "旋转角度");
            RotateAngle.InnerText = angle.ToString();
            nodeSocket.AppendChild(RotateAngle);

            //图块比例
            XmlNode Ratio = m_xmlDoc.CreateElement("Ratio");
            Utility.SetAttribute(m_xmlDoc, Ratio, "name", "图块比例");
            // The ratio is the same fixed value for every socket and does not depend on the
            // instance.
            XYZ pt = new XYZ(500, 500, 500);
            Ratio.InnerText = Utility.XYZtoString(pt);
            nodeSocket.AppendChild(Ratio);

            Utility.GetIdXml(ent, nodeSocket, m_xmlDoc);
        }

        /// <summary>
        /// Returns false and leaves dAngle unchanged when the host is not a wall, when projection
        /// onto the wall curve fails, or when the point is within 0.001 of that curve in plan,
        /// where no direction exists. Otherwise dAngle is the counter-clockwise angle about Z from
        /// +X to the curve-to-point vector, which AngleOnPlaneTo keeps in [0, 2π).
        /// </summary>
        private  bool GetSocketAngle(FamilyInstance famInst, XYZ ptLoc, ref double dAngle)
        {
            if (famInst.Host == null ||
                !(famInst.Host is Wall))
                return false;

            Wall wall = famInst.Host as Wall;
            LocationCurve lc = wall.Location as LocationCurve;
            Curve c = lc.Curve;
            IntersectionResult ir = c.Project(ptLoc);
            if (ir == null)
                return false;
            ptLoc = new XYZ(ptLoc.X, ptLoc.Y, 0);
            XYZ ptInter = new XYZ(ir.XYZPoint.X, ir.XYZPoint.Y, 0);
            if (ptLoc.DistanceTo(ptInter) < 0.001)
                return false;
            XYZ vec = ptLoc - ptInter;
            dAngle = XYZ.BasisX.AngleOnPlaneTo(vec, XYZ.BasisZ);
            return true;
        }

        /// <summary>
        /// Checks each nearby wall's interior side faces before its exterior ones. It returns the
        /// first face onto which the point projects within 0.001 of itself, which is a face the
        /// point lies on, and returns null when no face matches.
        /// </summary>
        private Reference GetWallFaceIncludeXYZ(XYZ pt)
        {
            List<Element> listEnts = Utility.GetElementsNearXYZ(m_app, m_doc, pt, 3);
            foreach (Wall ent in listEnts)
            {
                if (ent == null)
                    continue;
                IList<Reference> sideFaces1 = HostObjectUtils.GetSideFaces(ent, ShellLayerType.Interior);
                IList<Reference> sideFaces2 = HostObjectUtils.GetSideFaces(ent, ShellLayerType.Exterior);
                
                foreach (Reference re in sideFaces1)
                {
                    Face f = ent.GetGeometryObjectFromReference(re) as Face;
                    IntersectionResult ir = f.Project(pt);
                    if (ir != null)
                    {
                        if (ir.XYZPoint.DistanceTo(pt) < 0.001)
                        {
                            return re;
                        }
                    }
                }
                foreach (Reference re in sideFaces2)
                {
                    Face f = ent.GetGeometryObjectFromReference(re) as Face;
                    IntersectionResult ir = f.Project(pt);
                    if (ir != null)
                    {
                        if (ir.XYZPoint.DistanceTo(pt) < 0.001)
                        {
                            return re;
                        }
                    }

                }
            }
            return null;
        }
    }
}
