/*
 * Moves lighting fixtures between Revit and the XML exchange format. Draw reads a light node,
 * picks a family symbol by keywords in its type text, places an instance, and rotates it about a
 * vertical axis inside one transaction. GetXml works the other way: it writes a TCH_BLOCK_LIGHT
 * node with the family name, a flattened center point, the rotation, a fixed scale and a block
 * name. IsLight is the category test that decides whether a FamilyInstance belongs here. The state
 * both directions use comes from the REVIT_Entity base: m_xml and m_doc for drawing, m_xmlDoc for
 * export.
 */
using System;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using System.Security.Cryptography;

using JalveFen;

namespace JalveFen
{
    // 灯 
    class REVIT_Light : REVIT_Entity
    {
        public REVIT_Light(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {
        }

        public REVIT_Light()
        {

        }

        public override TgType GetEntityType()
        {
            return TgType.eLight;
        }

        // 是否灯具
        public static bool IsLight(FamilyInstance famInst)
        {
            // Only the category id is tested, so any family in the lighting-fixtures category
            // counts, whatever its name.
            BuiltInCategory type = (BuiltInCategory)famInst.Category.Id.IntegerValue;
            if (type == BuiltInCategory.OST_LightingFixtures)
            {
                return true;
            }

            return false;
        }

        public override void Draw()
        {
            // With no matching family symbol, nothing is created and no transaction is opened.
            FamilySymbol fsl = GetLightFamilySymbol();
            if (fsl == null)
            {
                return;
            }

            // 点位点
            string location = Utility.GetValueFromXml(m_xml, "Center_point");
            XYZ pt = Utility.GetptFormXml(location, m_doc);

            string rotation = Utility.GetValueFromXml(m_xml, "RotateAngle");
            // The angle goes to RotateElement unconverted, so it is read as radians. GetXml writes
            // LocationPoint.Rotation, which is also in radians, so an exported value comes back
            // unchanged.
            double angle = Convert.ToDouble(rotation);
             
            Transaction trans = new Transaction(m_doc, "create light");
            try
            {
                trans.Start();

             
                FamilyInstance nextFamily = m_doc.Create.NewFamilyInstance(pt, fsl, StructuralType.NonStructural);

                // The rotation axis is a vertical line through the insertion point. Only its
                // direction matters; the segment just needs a nonzero length for Line.CreateBound.
                ElementTransformUtils.RotateElement(m_doc, nextFamily.Id, Line.CreateBound(pt, pt + XYZ.BasisZ * 2), angle);

                trans.Commit();
            }
            catch (System.Exception err)
            {
                // A failure after Start undoes the placement and the rotation together, so no
                // half-rotated light is left in the model.
                trans.RollBack();
            }
        }

        // 获取灯的特定族类型
        private FamilySymbol GetLightFamilySymbol()
        {
            string lightType = "";
            string familyName = "";

            // Keyword order decides the family. Text containing 荧光灯 is checked first, then 三管
            // gives three-tube and 双管 gives double-tube, with single-tube as the default.
            // Otherwise 格栅 selects the square grille lamp, and anything else, including empty
            // text, falls to the downlight. For example, "双管荧光灯" gives the double-tube path.
            string light = Utility.GetValueFromXml(m_xml, "Type");
            
            if (light.IndexOf("荧光灯") != -1)
            {
                if (light.IndexOf("三管") != -1)
                {
                    lightType = Utility.THREE_TUBE_FLUORESCENT_LAMP_RFA_PATH;
                }
                else if(light.IndexOf("双管") != -1)
                {
                    lightType = Utility.DOUBLE_TUBE_FLUORESCENT_LAMP_RFA_PATH;
                }
                else
                {
                    lightType = Utility.SINGLE_TUBE_FLUORESCENT_LAMP_RFA_PATH;
                }
            }
            else if (light.IndexOf("格栅") != -1)
            {
                lightType = Utility.SQUARE_GRILLE_LAMP_RFA_PATH;
            }
            else
            {
                lightType = Utility.DOWNLIGHT_SPOT_LIGHT_RFA_PATH;
            }
            FamilySymbol fs = Utility.FindFamilySymbol(m_app, m_doc, lightType, familyName);

            return fs;
        }

        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            FamilyInstance fi = ent as FamilyInstance;
            if(fi == null)
            {
                return;
            }
            LocationPoint lcPoint = fi.Location as Autodesk.Revit.DB.LocationPoint;
            XYZ ptLoca = lcPoint.Point;
            double dRotate = lcPoint.Rotation;

            // The level is looked up one internal unit below the insertion height.
            Autodesk.Revit.DB.Level belongLevel = Utility.GetLevel(m_doc, ptLoca.Z - 1);

            XmlNode xmlEntities = ExportXml.GetEnitySpecialXml(ref xmlData, belongLevel, ent);
            if (xmlEntities == null)
            {
                return;
            }

            XmlNode xmlLight = m_xmlDoc.CreateElement("TCH_BLOCK_LIGHT");
            Utility.SetAttribute(m_xmlDoc, xmlLight, "name", "灯");
            xmlEntities.AppendChild(xmlLight);

            XmlNode xmlType = m_xmlDoc.CreateElement("Type");
            Utility.SetAttribute(m_xmlDoc, xmlType, "name", "灯类型");
            // The Revit family name is written as the type. On re-import, the keyword matching in
            // GetLightFamilySymbol runs against this family name, so a family whose name contains
            // 荧光灯 maps back to a fluorescent symbol.
            xmlType.InnerText = fi.Symbol.Family.Name;
            xmlLight.AppendChild(xmlType);

            XmlNode xmlCP = m_xmlDoc.CreateElement("Center_point");
            Utility.SetAttribute(m_xmlDoc, xmlCP, "name", "中心点");
           
            XYZ ptLocation = Unit.CovertFromAPI(m_doc, ptLoca);
            // Z is zeroed after unit conversion, so the exported center is a plan point with no
            // elevation.
            ptLocation = new XYZ(ptLocation.X, ptLocation.Y, 0);
            xmlCP.InnerText = Utility.XYZtoString(ptLocation);
            xmlLight.AppendChild(xmlCP);

            XmlNode xmlRotate = m_xmlDoc.CreateElement("RotateAngle");
            Utility.SetAttribute(m_xmlDoc, xmlRotate, "name", "旋转角度");
            xmlRotate.InnerText = dRotate.ToString();
            xmlLight.AppendChild(xmlRotate);

            XmlNode xmlRatio = m_xmlDoc.CreateElement("Ratio");
            Utility.SetAttribute(m_xmlDoc, xmlRatio, "name", "图块比例");

            // The scale is a fixed 500 on every axis, whatever the instance.
            XYZ ptScale = new XYZ(500, 500, 500);
            xmlRatio.InnerText = Utility.XYZtoString(ptScale);
            xmlLight.AppendChild(xmlRatio);

            XmlNode xmlBlock = m_xmlDoc.CreateElement("Block_2D");
            Utility.SetAttribute(m_xmlDoc, xmlBlock, "name", "图块名");

            // The block name defaults to one fixed symbol and switches to the other only when the
            // family name contains 荧光灯.
            string blockName = "$equip$00001147";
            if(fi.Symbol.Family.Name.IndexOf("荧光灯") != -1)
            {
                blockName = "$equip$00001160";
            }
            xmlBlock.InnerText = blockName;
            xmlLight.AppendChild(xmlBlock);

            Utility.GetIdXml(fi, xmlLight, m_xmlDoc);
        }
    }
}
