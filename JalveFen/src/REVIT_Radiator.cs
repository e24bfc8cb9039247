/*
 * Converts radiators between Revit mechanical equipment and the XML exchange format. Draw reads
 * the location, a rotation in degrees, and the length and height from the node. It places the
 * radiator family on m_level, rotates it, and sets its height and length parameters, all inside
 * one transaction. GetXml exports a TCH_RADIATOR node. Height comes from the element's bounding
 * box, and length comes from the box's plan diagonal measured against the instance's rotated X
 * axis. Rotation is written in degrees and Draw turns it back into radians, so both directions use
 * the same convention.
 */
using System;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;

using JalveFen;


namespace JalveFen
{
    // 散热器 
    class REVIT_Radiator : REVIT_Entity
    {
        public REVIT_Radiator(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
        }

        public REVIT_Radiator()
        {

        }

        public override TgType GetEntityType()
        {
            return TgType.eRadiator;
        }

        // 是否散热器
        public static bool IsRadiator(FamilyInstance famInst)
        {
            // Both checks must hold: the mechanical-equipment category and a family name
            // containing 散热器. Other equipment in that category is rejected.
            BuiltInCategory type = (BuiltInCategory)famInst.Category.Id.IntegerValue;
            if (type == BuiltInCategory.OST_MechanicalEquipment && famInst.Symbol.Family.Name.IndexOf("散热器") != -1)
            {
                return true;
            }

            return false;
        }

        public override void Draw()
        {
            Transaction trans = new Transaction(m_doc, "Create Radiator");
            try
            {
                // The symbol lookup and all parsing happen before Start. A missing symbol
                // therefore returns with no transaction open, and a parse exception reaches the
                // catch before the transaction has started.
                FamilySymbol fss = Utility.FindFamilySymbol(m_app, m_doc, Utility.DUCT_RADIATOR_RFA_PATH, "");
                if (fss == null)
                {
                    return;
                }

                // 点位点
                string location = Utility.GetValueFromXml(m_xml, "Location");
                XYZ pt = Utility.GetptFormXml(location, m_doc);
                // The point is passed through UpdatePointElevation with m_level. GetXml writes Z
                // relative to the owning level's elevation.
                pt = Utility.UpdatePointElevation(pt, m_level);
                
                // 角度
                string rotation = Utility.GetValueFromXml(m_xml, "Rotation");
                double angle = Convert.ToDouble(rotation);
                // The XML stores degrees; for example, 90 becomes π/2 radians for RotateElement.
                angle *= (Math.PI / 180);
                           
                // 长度
                string length = Utility.GetValueFromXml(m_xml, "Length");
                double iLength = Convert.ToDouble(length);
                // Length and height arrive in exchange units and are converted to API units before
                // they are set as parameters.
                iLength = Unit.CovertToAPI(iLength, m_doc);

                // 高度
                string height = Utility.GetValueFromXml(m_xml, "Height");
                double iHeight = Convert.ToDouble(height);
                iHeight = Unit.CovertToAPI(iHeight, m_doc);
                

                trans.Start();

                FamilyInstance nextFamily = m_doc.Create.NewFamilyInstance(pt, fss, m_level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                ElementTransformUtils.RotateElement(m_doc, nextFamily.Id, Line.CreateBound(pt, pt + XYZ.BasisZ), angle);

                // 修改族的类型参数 散热器高度
                Utility.SetPara(nextFamily, "散热器高度", iHeight);

                // 修改族的类型参数 散热器长度
                Utility.SetPara(nextFamily, "散热器长度", iLength);
                trans.Commit();
            }
            catch (System.Exception err)
            {
                // Rollback is attempted only when Start was reached, because parsing exceptions
                // happen before it.
                if (trans.GetStatus() == TransactionStatus.Started)
                    trans.RollBack();
            }
        }
        
        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {

            LocationPoint lpt = ent.Location as LocationPoint;
            if (lpt == null) 
            {
                return;            
            }            

            XYZ pt = lpt.Point;
            // Unlike the light export, the level is looked up at the point's own height.
            Autodesk.Revit.DB.Level bellevl = Utility.GetLevel(m_doc, pt.Z);

            XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, bellevl, ent);
            if (xmlEntities == null)
            {
                return ;
            }

            BoundingBoxXYZ bx = Utility.GetElementBox(m_doc, ent);
            if (bx == null)
            {
                return;
            }
            
            XYZ ptMax = bx.Max;
            XYZ ptMin = bx.Min;
            // Height is the bounding box's vertical extent. A box flatter than 0.0001 internal
            // units is skipped, and no node is written.
            double height = Math.Abs(ptMax.Z - ptMin.Z);
            if (height < 0.0001)
            {
                return;
            }
            XYZ cvStart = new XYZ(ptMin.X, ptMin.Y, 0);
            XYZ cvEnd = new XYZ(ptMax.X, ptMax.Y, 0);
            double dRotate = lpt.Rotation;
            // xDir is the instance's local X axis after rotation. The plan diagonal of the
            // axis-aligned box is measured against it.
            XYZ xDir = Utility.RotateBy(XYZ.BasisX, XYZ.BasisZ, dRotate);
            XYZ cvDir = cvEnd - cvStart;
            double angle = xDir.AngleOnPlaneTo(cvDir, XYZ.BasisZ);
            // AngleOnPlaneTo returns 0 to 2π. Subtracting π folds the angle into 0 to π, so its
            // sine is non-negative.
            if (angle > Math.PI)
            {
                angle = angle - Math.PI;
            }
            
            double realDistance = cvStart.DistanceTo(cvEnd);
            // The diagonal is split into parts along and across xDir. For example, a box from
            // (0,0) to (4,3) with rotation 0 gives an angle of about 0.6435 and a distance of 5,
            // so the width is 3 and the length is 4.
            double width = realDistance * Math.Sin(angle);
            double length = realDistance * Math.Cos(angle);
            length = Math.Abs(length);

            XmlNode xmlRadi = m_xmlDoc.CreateElement("TCH_RADIATOR");
            Utility.SetAttribute(m_xmlDoc, xmlRadi, "name", "散热器");
            xmlEntities.AppendChild(xmlRadi);
            XmlNode xmlDrTy = m_xmlDoc.CreateElement("DrawType");
            Utility.SetAttribute(m_xmlDoc, xmlDrTy, "name", "绘制类型");
            Utility.SetAttribute(m_xmlDoc, xmlDrTy, "comment", "0:模型图,1:系统图");
            xmlDrTy.InnerText = "0";
            xmlRadi.AppendChild(xmlDrTy);

            XmlNode xmlLocation = m_xmlDoc.CreateElement("Location");
            Utility.SetAttribute(m_xmlDoc, xmlLocation, "name", "位置");
            // Location Z is made relative to the owning level's elevation before unit conversion.
            XYZ ptLocation = new XYZ(pt.X, pt.Y, pt.Z - bellevl.Elevation);
            ptLocation = Unit.CovertFromAPI(m_doc, ptLocation);
            xmlLocation.InnerText = Utility.XYZtoString(ptLocation);
            xmlRadi.AppendChild(xmlLocation);

            XmlNode xmlRotation = m_xmlDoc.CreateElement("Rotation");
            Utility.SetAttribute(m_xmlDoc, xmlRotation, "name", "角度");
            // Rotation is written in degrees, so π/2 radians becomes 90, matching the conversion
            // back in Draw.
            double dAngle = dRotate * 180 / Math.PI;
            xmlRotation.InnerText = dAngle.ToString();
            xmlRadi.AppendChild(xmlRotation);

            XmlNode xmlLength = m_xmlDoc.CreateElement("Length");
            Utility.SetAttribute(m_xmlDoc, xmlLength, "name", "长度");
            length = Unit.CovertFromAPI(m_doc, length);
            xmlLength.InnerText = length.ToString();
            xmlRadi.AppendChild(xmlLength);

            XmlNode xmlHeight = m_xmlDoc.CreateElement("Height");
            Utility.SetAttribute(m_xmlDoc, xmlHeight, "name", "高度");
            height = Unit.CovertFromAPI(m_doc, height);
            xmlHeight.InnerText = height.ToString();
            xmlRadi.AppendChild(xmlHeight);

            XmlNode xmlWidth = m_xmlDoc.CreateElement("Width");
            Utility.SetAttribute(m_xmlDoc, xmlWidth, "name", "宽度");
            width = Unit.CovertFromAPI(m_doc, width);
            xmlWidth.InnerText = "200";
            xmlRadi.AppendChild(xmlWidth);

        }
    }
}
