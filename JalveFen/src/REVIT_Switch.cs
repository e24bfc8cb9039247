/*
 * Converts switch family instances between Revit and an XML description, in both directions. Draw
 * reads a center point and angle, finds the wall whose side face contains that point and the
 * normal of that face, and places a wall-hosted instance. If the instance's facing disagrees with
 * the normal, Draw replaces it with a mirrored copy. GetXml exports wall-hosted switches, but its
 * center is not the instance location. GetSwitchAngle takes a corner of the switch's solid
 * geometry, measures the plan perpendicular from the wall line to it, and moves the exported point
 * onto the wall face on that side. The wall and normal lookups use the same near-point search and
 * the same interior-then-exterior face order.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace JalveFen
{
    class REVIT_Switch : REVIT_Entity
    {
        public REVIT_Switch(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
        }

        public REVIT_Switch()
        {
        }

        public override TgType GetEntityType()
        {
            return TgType.eSwitch;
        }

        /// <summary>
        /// This is the same category test as the socket check, but it looks for 开关 in the type
        /// name.
        /// </summary>
        public static bool IsSwitch(FamilyInstance famInst)
        {
            BuiltInCategory enumCat = (BuiltInCategory)(famInst.Category.Id.IntegerValue);
            if (enumCat == BuiltInCategory.OST_ElectricalFixtures
                && famInst.Name.IndexOf("开关") != -1)
            {
                return true;
            }
            return false;
        }


        public override void Draw()
        {
            // Nothing is placed unless the family, the wall and the normal of the face holding the
            // point are all found. The wall lookup and the normal lookup each repeat the search
            // separately.
            FamilySymbol famSymbol = Utility.FindFamilySymbol(m_app, m_doc, Utility.THREE_WAY_SWITCH_RFA_PATH, "");
            if (famSymbol == null)
                return;
            string ptLoc = Utility.GetValueFromXml(m_xml, "Center_point");
            XYZ pt = Utility.GetptFormXml(ptLoc, m_doc);
            string angle = Utility.GetValueFromXml(m_xml, "RotateAngle");
            double dAngle = Convert.ToDouble(angle);

            Wall wall = GetWallIncludeXYZ(pt);
            XYZ ptWallDir = GetWallFaceNormalIncludeXYZ(pt);
            if (wall == null || ptWallDir == null)
                return;
            Transaction ts = new Transaction(m_doc, "create switch");
            try
            {
                ts.Start();

                XYZ ptdir = Utility.RotateBy(XYZ.BasisX, XYZ.BasisZ, dAngle + Math.PI / 2);
                ptdir = ptdir.Normalize();

                // The instance is hosted by the wall at the stored point. Its facing is then read
                // back from the LocationPoint rotation plus a quarter turn, and the result is
                // compared with the face normal by point distance, so any gap above 0.001 counts
                // as a mismatch.
                FamilyInstance famInst = m_doc.Create.NewFamilyInstance(pt, famSymbol, wall, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                LocationPoint lp = famInst.Location as LocationPoint;
                XYZ ptdirSym = Utility.RotateBy(XYZ.BasisX, XYZ.BasisZ, lp.Rotation + Math.PI / 2);

                // When the facing does not match the face normal, the instance is mirrored across
                // a plane through the switch point and the original is deleted, leaving only
                // the mirrored copy.
                if (ptdirSym.DistanceTo(ptWallDir) > 0.001) //我的开关族反向了，镜像
                {
                    LocationCurve lc = wall.Location as LocationCurve;
                    Curve c = lc.Curve;
                    Autodesk.Revit.DB.Plane planeWall = new Plane(ptWallDir, pt);
                    ElementTransformUtils.MirrorElement(m_doc, famInst.Id, planeWall);
                    m_doc.Delete(famInst.Id);
                }

                ts.Commit();
            }
            catch (Exception)
            {
                // Any exception, including one from the mirror or the delete, rolls back the whole
                // transaction, so no half-placed switch remains.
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
            // The level is taken from the original location point. GetSwitchAngle then replaces
            // point with a position on the wall face, and that position becomes the exported
            // center.
            Level level = Utility.GetLevel(m_doc, point.Z);
            XmlNode nodeSpec = ExportXml.GetEnitySpecialXml(ref xmlData, level, famInst);
            if (nodeSpec == null) return;

            double angle = 0;
            if (!GetSwitchAngle(famInst, ref point, ref angle))
                return;
            // The same quarter-turn offset is used for sockets, and Draw adds it back before
            // rotating.
            angle -= Math.PI / 2;
            XmlNode nodeSwitch = m_xmlDoc.CreateElement("TCH_BLOCK_SWITCH");
            Utility.SetAttribute(m_xmlDoc, nodeSwitch, "name", "开关");
            nodeSpec.AppendChild(nodeSwitch);

            //开关类型
            XmlNode nodeSwitchTyep = m_xmlDoc.CreateElement("Type");
            Utility.SetAttribute(m_xmlDoc, nodeSwitchTyep, "name", "开关类型");
            nodeSwitchTyep.InnerText = famInst.Name;
            nodeSwitch.AppendChild(nodeSwitchTyep);

            //中心点
            XmlNode nodeCenter = m_xmlDoc.CreateElement("Center_point");
            Utility.SetAttribute(m_xmlDoc, nodeCenter, "name", "中心点");
            XYZ ptCenter = Unit.CovertFromAPI(m_doc, point);
            ptCenter = new XYZ(ptCenter.X, ptCenter.Y, 0);
            nodeCenter.InnerText = Utility.XYZtoString(ptCenter);
            nodeSwitch.AppendChild(nodeCenter);

            //旋转角度
            XmlNode RotateAngle = m_xmlDoc.CreateElement("RotateAngle");
            Utility.SetAttribute(m_xmlDoc, RotateAngle, "name", "旋转角度");
            RotateAngle.InnerText = angle.ToString();
            nodeSwitch.AppendChild(RotateAngle);

            //图块比例
            XmlNode Ratio = m_xmlDoc.CreateElement("Ratio");
            Utility.SetAttribute(m_xmlDoc, Ratio, "name", "图块比例");
            // The ratio is a fixed value and is not read from the instance.
            XYZ pt = new XYZ(500, 500, 500);
            Ratio.InnerText = Utility.XYZtoString(pt);
            nodeSwitch.AppendChild(Ratio);

            Utility.GetIdXml(ent, nodeSwitch, m_xmlDoc);
        }

        /// <summary>
        /// 获取开关的角度
        /// </summary>
        private bool GetSwitchAngle(FamilyInstance famInst, ref XYZ ptLoc, ref double dAngle)
        {
            if (famInst.Host == null ||
                !(famInst.Host is Wall))
                return false;

            Wall wall = famInst.Host as Wall;
            LocationCurve lc = wall.Location as LocationCurve;
            Curve c = lc.Curve;
            XYZ pt = GetSwitchPoint(famInst);
            if (pt == null)
                return false;
            IntersectionResult ir = c.Project(pt);
            if (ir == null)
                return false;
            
            pt = new XYZ(pt.X, pt.Y, 0);
            XYZ ptInter = new XYZ(ir.XYZPoint.X, ir.XYZPoint.Y, 0);
            if (pt.DistanceTo(ptInter) < 0.001)
                return false;
            XYZ vec = pt - ptInter;
            dAngle = XYZ.BasisX.AngleOnPlaneTo(vec, XYZ.BasisZ);
            
            vec = vec.Normalize();
            ptLoc = ptInter + vec * wall.Width * 0.5;
            return true;
        }

        /// <summary>
        /// Returns the start point of the first edge of the first solid that has any edges; solids
        /// without edges are passed over. Which corner this is depends on the order the geometry is
        /// reported in, and the result is null when no solid has an edge.
        /// </summary>
        private XYZ GetSwitchPoint(FamilyInstance famInst)
        {
            List<Solid> listSolid = new List<Solid>();
            Utility.GetGeoSolid(famInst, ref listSolid);
            foreach (Solid solid in listSolid)
            {
                EdgeArray edgeArr = solid.Edges;
                
                foreach (Edge edge in edgeArr) //找第一条边的一个端点
                {
                    Curve c = edge.AsCurve();
                    XYZ endPoint = c.GetEndPoint(0);
                    return endPoint;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same search and face order as the face lookup, but returns the wall that owns
        /// the first face containing the point.
        /// </summary>
        private Wall GetWallIncludeXYZ(XYZ pt)
        {
            List<Element> listEnts = Utility.GetElementsNearXYZ(m_app, m_doc, pt, 3);
            foreach (Wall ent in listEnts)
            {
                if (ent == null)
                    continue;
                IList<Reference> sideFaces1 = HostObjectUtils.GetSideFaces(ent, ShellLayerType.Interior);
                IList<Reference> sideFaces2 =  HostObjectUtils.GetSideFaces(ent, ShellLayerType.Exterior);

                foreach(Reference re in sideFaces1)
                {
                    Face f = ent.GetGeometryObjectFromReference(re) as Face;
                    IntersectionResult ir = f.Project(pt);
                    if(ir != null)
                    {
                        if (ir.XYZPoint.DistanceTo(pt) < 0.001)
                        {
                            return ent;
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
                            return ent;
                        }
                    }
                
                }
            }
            return null;
        }

        //获取墙体的法向量
        private XYZ GetWallFaceNormalIncludeXYZ(XYZ pt)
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
                            if(f is PlanarFace)
                            {
                                PlanarFace pf = f as PlanarFace;
                                return pf.Normal;
                            }
                            else
                            {
                                return null;
                            }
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
                            if (f is PlanarFace)
                            {
                                PlanarFace pf = f as PlanarFace;
                                return pf.Normal;
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }

                }
            }
            return null;
        }
    }
}
