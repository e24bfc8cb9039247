/*
 * Converts Revit cable tray fittings between model elements and XML. On export, GetXml sorts a
 * family instance by its connector count and, for two connectors, by whether they lie on one line
 * through the insertion point. One of four Get*Xml methods then writes a TCH_EFITTING node holding
 * level-relative positions, converted lengths and sizes, branch directions and the normal of the
 * first linked tray. On import, Draw picks a builder from the node's comment label, and each
 * builder works out the tray end positions from Mid, the branch vectors and the lengths (Start and
 * End for a reducer). It finds the already-created trays in m_lstOther whose connectors sit at
 * those positions, stretches them to the fitting centre inside a transaction, and has Revit create
 * the fitting from their connectors. Trays must be drawn before their fittings so that
 * m_createdEntityId is set, and a fitting whose trays cannot all be found is skipped.
 */
#region header
using System;
using System.Collections.Generic;
using ValdeFen;
using System.Xml;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;

using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
#endregion

namespace JalveFen
{
    /// <summary>
    /// Entity wrapper for one cable tray fitting: GetXml writes an existing fitting into XML, and
    /// Draw recreates a fitting from the node held in m_xml.
    /// </summary>
    class REVIT_CableTrayFitting:REVIT_Entity
    {
        /// <summary>
        /// Import-side constructor; the application, target level and XML node go unchanged to
        /// REVIT_Entity, and this class adds no state of its own.
        /// </summary>
        public REVIT_CableTrayFitting(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        { }
        /// <summary>
        /// Parameterless constructor that assigns nothing itself; any fields the export methods
        /// use, such as m_doc and m_xmlDoc, are not set here.
        /// </summary>
        public REVIT_CableTrayFitting()
        {

        }
        /// <summary>
        /// Tags this wrapper as a cable tray fitting for code that handles entities by type.
        /// </summary>
        public override TgType GetEntityType()
        {
            return TgType.eCableTrayFitting;
        }
        /// <summary>
        /// Chooses the builder from the label returned by GetFittingType. A label that matches none
        /// of the four branches draws nothing and raises no error.
        /// </summary>
        public override void Draw()
        {
            //获取类型
            string fittingType = GetFittingType();
            // The four labels compared here are the same comment values that GetUnionFittingXml,
            // GetEblowFittingXml, GetTeeFittingXml and GetCrossFittingXml write on their
            // TCH_EFITTING node, so an exported node leads back to the matching Draw method.
            if ("弯通" == fittingType)
            {
                DrawEblowFitting();
                return;
            }
            if ("变径" == fittingType)
            {
                DrawUnionFitting();
                return;
            }
            if ("三通" == fittingType)
            {
                DrawTeeFitting();
                return;
            }
            if ("四通" == fittingType)
            {
                DrawCrossFitting();
                return;
            }
        }
        #region get xmlData
        /// <summary>
        /// Export path: the entity node comes from ExportXml.GetEnitySpecialXml, and one child
        /// TCH_EFITTING node is added beneath it by the method chosen below. A connector count
        /// other than 2, 3 or 4, or a rejection inside that method, leaves the entity node with no
        /// fitting child.
        /// </summary>
        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            FamilyInstance famInst = ent as FamilyInstance;

            LocationPoint ptLocation = famInst.Location as LocationPoint;
            // ptLoc, the instance's insertion point, is the reference for every direction vector
            // computed in the export methods and is the value written as Mid for elbows, tees and
            // crosses.
            XYZ ptLoc = ptLocation.Point;

            // The level is found from the insertion point's height. Its Elevation is subtracted
            // from every Z written later, so all stored coordinates are relative to this level.
            Level Level = Utility.GetLevel(m_doc, ptLoc.Z);
            // A null node means no entity node was made for this element, so nothing else is
            // written.
            XmlNode xmlEntity = ExportXml.GetEnitySpecialXml( ref xmlData,Level, ent);
            if (null == xmlEntity)
                return;

            // Connector count picks the fitting kind: two connectors mean a reducer or an elbow
            // depending on geometry, three a tee, and four a cross.
            ConnectorSet connSet = famInst.MEPModel.ConnectorManager.Connectors;
            int connCount = connSet.Size;
            switch (connCount)
            {
                case 2:
                    // ForwardIterator order decides which connector is Conn1. For a reducer, the
                    // same order becomes the Start and End order in the output.
                    ConnectorSetIterator connIter2 = connSet.ForwardIterator();
                    connIter2.MoveNext();
                    Connector Conn1 = connIter2.Current as Connector;
                    connIter2.MoveNext();
                    Connector Conn2 = connIter2.Current as Connector;

                    XYZ ptOrg = Conn1.Origin;
                    XYZ ptOrg2 = Conn2.Origin;
                    // vDir1 points from the insertion point toward the first connector, and vDir2
                    // from the second connector toward the insertion point. On a straight run,
                    // both therefore point the same way.
                    XYZ vDir1 = ptOrg - ptLoc;
                    vDir1 = vDir1.Normalize();

                    XYZ vDir2 = ptLoc - ptOrg2;
                    vDir2 = vDir2.Normalize();

                    // Matching directions mean both connectors lie on one line through ptLoc, and
                    // the fitting is written as a reducer; otherwise the arms meet at an angle and
                    // it is written as an elbow. Example: ptLoc (0,0,0) with origins (1,0,0) and
                    // (-1,0,0) gives vDir1 = vDir2 = (1,0,0), a reducer; origins (1,0,0) and
                    // (0,1,0) give vDir2 = (0,-1,0), about 1.414 away, an elbow. A vector shorter
                    // than 0.001 after Normalize also counts as a reducer.
                    if (vDir1.DistanceTo(vDir2) < 0.001 ||
                        vDir1.GetLength() < 0.001 ||
                        vDir2.GetLength() < 0.001)
                    {//变径
                        GetUnionFittingXml(famInst, Level, ptLoc, xmlEntity);
                    }
                    else
                    {//弯头
                        GetEblowFittingXml(famInst, Level, ptLoc, xmlEntity);
                    }
                    break;
                case 3://三通
                    GetTeeFittingXml(famInst, Level, ptLoc, xmlEntity);
                    break;
                case 4://四通
                    GetCrossFittingXml(famInst, Level, ptLoc, xmlEntity);
                    break;
            }
        }
        //获取变径数据
        private void GetUnionFittingXml(FamilyInstance famInst, Level Level,
            XYZ ptLoc, XmlNode xmlEntity)
        {
            //获取桥架法相
            XYZ normalDir = GetUnionNormal(famInst);
            // With no linked CableTray there is no normal, so the reducer is dropped before any
            // child is added to xmlEntity.
            if (null == normalDir)
                return;

            // The name attribute of TCH_EFITTING carries a numeric kind code: 4 here, 2 for the
            // elbow, 5 for the tee and 7 for the cross.
            XmlNode xmlFitting = m_xmlDoc.CreateElement("TCH_EFITTING");
            Utility.SetAttribute(m_xmlDoc, xmlFitting, "name", "4");
            Utility.SetAttribute(m_xmlDoc, xmlFitting, "comment", "变径");

            xmlEntity.AppendChild(xmlFitting);

            //获取桥架类型
            CableTrayShape shape = GetCableTrayFittingShape(famInst);

            //Style
            XmlNode xmlStyle = m_xmlDoc.CreateElement("Style");
            Utility.SetAttribute(m_xmlDoc, xmlStyle, "name", "类型");
            Utility.SetAttribute(m_xmlDoc, xmlStyle, "comment", "0:槽式,1:盘式,2:梯式");
            // Ladder trays are written as 2 and every other shape as 0.
            xmlStyle.InnerText = (CableTrayShape.Ladder == shape) ? "2" : "0";
            xmlFitting.AppendChild(xmlStyle);
            //Reducer
            XmlNode xmlReducer = m_xmlDoc.CreateElement("Reducer");
            Utility.SetAttribute(m_xmlDoc, xmlReducer, "name", "变径样式");
            Utility.SetAttribute(m_xmlDoc, xmlReducer, "comment", "1:槽式下平异径接头..");

            // Trough trays get reducer style 1 and every other shape gets 2.
            xmlReducer.InnerText = (CableTrayShape.Ladder == shape) ? "2" : "1";
            xmlFitting.AppendChild(xmlReducer);


            // Connectors are read again in the same ForwardIterator order GetXml used, so Conn1
            // and Conn2 are the pair whose directions were tested there.
            ConnectorSetIterator connIter2 = famInst.MEPModel.ConnectorManager.Connectors.ForwardIterator();
            connIter2.MoveNext();
            Connector Conn1 = connIter2.Current as Connector;
            connIter2.MoveNext();
            Connector Conn2 = connIter2.Current as Connector;

            XYZ ptOrg1 = Conn1.Origin;
            XYZ ptOrg2 = Conn2.Origin;
            //Start
            XmlNode xmlStart = m_xmlDoc.CreateElement("Start");
            Utility.SetAttribute(m_xmlDoc, xmlStart, "name", "起点");
            // Start and End are the two connector origins with the level elevation removed from Z,
            // then passed through Unit.CovertFromAPI. DrawUnionFitting reads them back as the two
            // tray ends to join.
            XYZ ptBegin = new XYZ(ptOrg1.X, ptOrg1.Y, ptOrg1.Z - Level.Elevation);
            ptBegin = Unit.CovertFromAPI(m_doc, ptBegin);
            xmlStart.InnerText = Utility.XYZtoString(ptBegin);
            xmlFitting.AppendChild(xmlStart);
            //End
            XmlNode xmlEnd = m_xmlDoc.CreateElement("End");
            Utility.SetAttribute(m_xmlDoc, xmlEnd, "name", "终点");
            XYZ ptEnd = new XYZ(ptOrg2.X, ptOrg2.Y, ptOrg2.Z - Level.Elevation);
            ptEnd = Unit.CovertFromAPI(m_doc, ptEnd);
            xmlEnd.InnerText = Utility.XYZtoString(ptEnd);
            xmlFitting.AppendChild(xmlEnd);
            //L
            XmlNode xmlL = m_xmlDoc.CreateElement("L");
            Utility.SetAttribute(m_xmlDoc, xmlL, "name", "长度");
            // L is the straight distance between the two connector origins, measured in internal
            // units before conversion; origins 2 apart give L = CovertFromAPI of 2.
            double dLength = ptOrg1.DistanceTo(ptOrg2);
            xmlL.InnerText = Unit.CovertFromAPI(m_doc, dLength).ToString();
            xmlFitting.AppendChild(xmlL);
            //B1
            XmlNode xmlB1 = m_xmlDoc.CreateElement("B1");
            Utility.SetAttribute(m_xmlDoc, xmlB1, "name", "宽度1");
            // B1/H1 belong to the first connector and B2/H2 to the second, so a size change across
            // the reducer shows as differing pairs.
            xmlB1.InnerText = Unit.CovertFromAPI(m_doc, Conn1.Width).ToString();
            xmlFitting.AppendChild(xmlB1);
            //H1
            XmlNode xmlH1 = m_xmlDoc.CreateElement("H1");
            Utility.SetAttribute(m_xmlDoc, xmlH1, "name", "高度1");
            xmlH1.InnerText = Unit.CovertFromAPI(m_doc, Conn1.Height).ToString();
            xmlFitting.AppendChild(xmlH1);
            //B2
            XmlNode xmlB2 = m_xmlDoc.CreateElement("B2");
            Utility.SetAttribute(m_xmlDoc, xmlB2, "name", "宽度2");
            xmlB2.InnerText = Unit.CovertFromAPI(m_doc, Conn2.Width).ToString();
            xmlFitting.AppendChild(xmlB2);
            //H2
            XmlNode xmlH2 = m_xmlDoc.CreateElement("H2");
            Utility.SetAttribute(m_xmlDoc, xmlH2, "name", "高度2");
            xmlH2.InnerText = Unit.CovertFromAPI(m_doc, Conn2.Height).ToString();
            xmlFitting.AppendChild(xmlH2);

            //Mjdir
            XmlNode xmlMjdir = m_xmlDoc.CreateElement("Mndir");
            Utility.SetAttribute(m_xmlDoc, xmlMjdir, "name", "主分支向量");
            // The run direction is the unit vector from the first connector to the second; origins
            // (0,0,0) and (0,3,0) give (0,1,0).
            XYZ vDir = ptOrg2 - ptOrg1;
            vDir = vDir.Normalize();
            xmlMjdir.InnerText = Utility.XYZtoString(vDir);
            xmlFitting.AppendChild(xmlMjdir);
            //Normal
            XmlNode xmlNormal = m_xmlDoc.CreateElement("Normal");
            Utility.SetAttribute(m_xmlDoc, xmlNormal, "name", "法相量");
            // The same tray normal, found by GetUnionNormal, is written by all four export
            // methods.
            xmlNormal.InnerText = Utility.XYZtoString(normalDir);
            xmlFitting.AppendChild(xmlNormal);
            //HaveClapboard
            XmlNode xmlHaveClapboard = m_xmlDoc.CreateElement("HaveClapboard");
            Utility.SetAttribute(m_xmlDoc, xmlHaveClapboard, "name", "有无隔板");
            Utility.SetAttribute(m_xmlDoc, xmlHaveClapboard, "comment", "0:无,1:有");
            // HaveClapboard and Cover are written as 0 by every export method in this class,
            // whatever the instance holds.
            xmlHaveClapboard.InnerText = "0";
            xmlFitting.AppendChild(xmlHaveClapboard);
            //Cover
            XmlNode xmlCover = m_xmlDoc.CreateElement("Cover");
            Utility.SetAttribute(m_xmlDoc, xmlCover, "name", "盖板");
            Utility.SetAttribute(m_xmlDoc, xmlCover, "comment", "0:不显示,1:显示");
            xmlCover.InnerText = "0";
            xmlFitting.AppendChild(xmlCover);
        }
        //获取开口方向
        private XYZ GetUnionNormal(FamilyInstance famInst)
        {
            // Serves all four export methods. It returns the normal that
            // Utility.GetCableTrayNormal gives for the first CableTray among the elements
            // Utility.GetElementLinkedElement reports for the fitting, or null when none of them
            // is a CableTray.
            List<Element> lstLinkEnts = Utility.GetElementLinkedElement(famInst);
            foreach (Element e1 in lstLinkEnts)
            {
                CableTray cableTray = e1 as CableTray;
                if (null != cableTray)
                {
                    return Utility.GetCableTrayNormal(m_doc, cableTray);
                }
            }
            return null;
        }
        //获取弯通数据
        private void GetEblowFittingXml(FamilyInstance famInst, Level Level,
            XYZ ptLoc, XmlNode xmlEntity)
        {
            //获取桥架法相
            XYZ normalDir = GetUnionNormal(famInst);
            // Without a linked tray normal, the elbow is not exported.
            if (null == normalDir)
                return;

            // conn1 becomes the major branch and conn2 the minor branch in the output, following
            // iterator order.
            ConnectorSetIterator connIter2 = famInst.MEPModel.ConnectorManager.Connectors.ForwardIterator();
            connIter2.MoveNext();
            Connector conn1 = connIter2.Current as Connector;
            connIter2.MoveNext();
            Connector conn2 = connIter2.Current as Connector;
            XYZ ptOrg1 = conn1.Origin;
            XYZ ptOrg2 = conn2.Origin;

            //判断主开口方向
            bool standardDir = true;

            // The two arms run from the insertion point to each connector origin, and their cross
            // product is the normal of the plane the bend lies in.
            XYZ vOrgDir1 = ptOrg1 - ptLoc;
            XYZ vOrgDir2 = ptOrg2 - ptLoc;

            XYZ vDirNormal = vOrgDir1.CrossProduct(vOrgDir2);
            vDirNormal = vDirNormal.Normalize();
            // The bend plane's normal must equal the tray normal or its negative within 0.001.
            // Example: arms (1,0,0) and (0,1,0) give (0,0,1), which passes for a tray normal of
            // (0,0,1) or (0,0,-1) but fails for (1,0,0). A failing elbow returns before
            // TCH_EFITTING is created.
            if (vDirNormal.DistanceTo(normalDir) > 0.001 && vDirNormal.DistanceTo(-normalDir) > 0.001)
            {
                standardDir = false;
            }
            if (!standardDir)
                return ;
            XmlNode xmlFitting = m_xmlDoc.CreateElement("TCH_EFITTING");
            Utility.SetAttribute(m_xmlDoc, xmlFitting, "name", "2");
            Utility.SetAttribute(m_xmlDoc, xmlFitting, "comment", "弯通");

            xmlEntity.AppendChild(xmlFitting);

            //获取桥架类型
            CableTrayShape cableTrayShape = GetCableTrayFittingShape(famInst);

            //style
            XmlNode xmlStyle = m_xmlDoc.CreateElement("Style");
            Utility.SetAttribute(m_xmlDoc, xmlStyle, "name", "类型");
            Utility.SetAttribute(m_xmlDoc, xmlStyle, "comment", "0:槽式,1:盘式,2:梯式");
            xmlStyle.InnerText = (CableTrayShape.Ladder == cableTrayShape) ? "2" : "0";
            xmlFitting.AppendChild(xmlStyle);
            //Elbow
            XmlNode xmlElbow = m_xmlDoc.CreateElement("Elbow");
            Utility.SetAttribute(m_xmlDoc, xmlElbow, "name", "弯通型号");
            // Elbow and Corner are written as fixed values and are not read from the instance.
            xmlElbow.InnerText = "1";
            xmlFitting.AppendChild(xmlElbow);
            //Corner
            XmlNode xmlCorner = m_xmlDoc.CreateElement("Corner");
            Utility.SetAttribute(m_xmlDoc, xmlCorner, "name", "拐角样式");
            xmlCorner.InnerText = "0";
            xmlFitting.AppendChild(xmlCorner);
            //Mid
            XmlNode xmlMid = m_xmlDoc.CreateElement("Mid");
            Utility.SetAttribute(m_xmlDoc, xmlMid, "name", "中点");
            // Mid is the insertion point itself, stored relative to the level in the same way as
            // Start and End for reducers.
            XYZ ptMid = new XYZ(ptLoc.X, ptLoc.Y, ptLoc.Z - Level.Elevation);
            ptMid = Unit.CovertFromAPI(m_doc, ptMid);
            xmlMid.InnerText = Utility.XYZtoString(ptMid);
            xmlFitting.AppendChild(xmlMid);
            //L
            double dLength = ptOrg1.DistanceTo(ptLoc) + conn1.Width * 0.5;
            XmlNode xmlL = m_xmlDoc.CreateElement("L");
            Utility.SetAttribute(m_xmlDoc, xmlL, "name", "长度");
            // L is the distance from the centre to the first connector plus half that connector's
            // width, and DrawEblowFitting subtracts half of B again. Example: origin 3 from ptLoc
            // and width 1 give L = 3.5, and drawing uses 3.5 - 0.5 = 3.
            xmlL.InnerText = Unit.CovertFromAPI(m_doc, dLength).ToString();
            xmlFitting.AppendChild(xmlL);
            //B
            XmlNode xmlB = m_xmlDoc.CreateElement("B");
            Utility.SetAttribute(m_xmlDoc, xmlB, "name", "宽度");
            xmlB.InnerText = Unit.CovertFromAPI(m_doc, conn1.Width).ToString();
            xmlFitting.AppendChild(xmlB);
            //H
            XmlNode xmlH = m_xmlDoc.CreateElement("H");
            Utility.SetAttribute(m_xmlDoc, xmlH, "name", "高度");
            xmlH.InnerText = Unit.CovertFromAPI(m_doc, conn2.Height).ToString();
            xmlFitting.AppendChild(xmlH);
            //MajBr
            XmlNode xmlMajBr = m_xmlDoc.CreateElement("MajBr");
            Utility.SetAttribute(m_xmlDoc, xmlMajBr, "name", "主分支向量");
            // MajBr is written negated, so it points from the first connector toward the centre,
            // while MinBr points from the centre toward the second connector. DrawEblowFitting
            // relies on this: Mid minus MajBr leads back to the first end, and Mid plus MinBr to
            // the second.
            XYZ vBrMajDir = (ptOrg1 - ptLoc);
            vBrMajDir = vBrMajDir.Normalize();
            xmlMajBr.InnerText = Utility.XYZtoString(-vBrMajDir);
            xmlFitting.AppendChild(xmlMajBr);
            //MinBr
            XmlNode xmlMinBr = m_xmlDoc.CreateElement("MinBr");
            Utility.SetAttribute(m_xmlDoc, xmlMinBr, "name", "分支向量");
            XYZ vBrMinDir = (ptOrg2 - ptLoc);
            vBrMinDir = vBrMinDir.Normalize();
            xmlMinBr.InnerText = Utility.XYZtoString(vBrMinDir);
            xmlFitting.AppendChild(xmlMinBr);
            //MajNor
            XmlNode xmlMajNor = m_xmlDoc.CreateElement("MajNor");
            Utility.SetAttribute(m_xmlDoc, xmlMajNor, "name", "主开口方向");
            // MajNor, MinNor and Normal all carry the same tray normal; no separate value is
            // worked out for the minor branch.
            xmlMajNor.InnerText = Utility.XYZtoString(normalDir);
            xmlFitting.AppendChild(xmlMajNor);
            //MinNor
            XmlNode xmlMinNor = m_xmlDoc.CreateElement("MinNor");
            Utility.SetAttribute(m_xmlDoc, xmlMinNor, "name", "次开口方向");
            xmlMinNor.InnerText = Utility.XYZtoString(normalDir);
            xmlFitting.AppendChild(xmlMinNor);
            //Normal
            XmlNode xmlNormal = m_xmlDoc.CreateElement("Normal");
            Utility.SetAttribute(m_xmlDoc, xmlNormal, "name", "法相量");
            xmlNormal.InnerText = Utility.XYZtoString(normalDir);
            xmlFitting.AppendChild(xmlNormal);
            //HaveClapboard
            XmlNode xmlHaveClapboard = m_xmlDoc.CreateElement("HaveClapboard");
            Utility.SetAttribute(m_xmlDoc, xmlHaveClapboard, "name", "有无隔板");
            Utility.SetAttribute(m_xmlDoc, xmlHaveClapboard, "comment", "0:无,1:有");
            xmlHaveClapboard.InnerText = "0";
            xmlFitting.AppendChild(xmlHaveClapboard);
            //Cover
            XmlNode xmlCover = m_xmlDoc.CreateElement("Cover");
            Utility.SetAttribute(m_xmlDoc, xmlCover, "name", "盖板");
            Utility.SetAttribute(m_xmlDoc, xmlCover, "comment", "0:不显示,1:显示");
            xmlCover.InnerText = "0";
            xmlFitting.AppendChild(xmlCover);
        }
        //获取三通数据
        private void GetTeeFittingXml(FamilyInstance famInst, Level Level,
            XYZ ptLoc, XmlNode xmlEntity)
        {
            //获取桥架法相
            XYZ normalDir = GetUnionNormal(famInst);
            // No linked tray normal means the tee is not exported.
            if (null == normalDir)
                return;

            // Three connectors are read in iterator order and reordered below, because that order
            // does not say which one is the branch.
            ConnectorSetIterator connIter2 = famInst.MEPModel.ConnectorManager.Connectors.ForwardIterator();
            connIter2.MoveNext();
            Connector Conn1 = connIter2.Current as Connector;
            connIter2.MoveNext();
            Connector Conn2 = connIter2.Current as Connector;
            connIter2.MoveNext();
            Connector Conn3 = connIter2.Current as Connector;
            // Each direction points from a connector toward the insertion point. Two connectors
            // face each other across the centre when their vectors are opposite within 0.001.
            XYZ vDir1 = ptLoc - Conn1.Origin;
            XYZ vDir2 = ptLoc - Conn2.Origin;

            vDir1 = vDir1.Normalize();
            vDir2 = vDir2.Normalize();

            // The reordering must leave Conn1 and Conn2 opposite each other as the main run, with
            // Conn3 as the branch; if 1 and 2 are already opposite, nothing changes.
            if (vDir1.DistanceTo(-vDir2) > 0.001)
            {
                XYZ vDir3 = ptLoc - Conn3.Origin;
                vDir3 = vDir3.Normalize();
                // Conn1 opposite Conn3: swapping Conn2 and Conn3 makes 1 and 2 the main run.
                // Example: origins (-1,0,0), (0,1,0), (1,0,0) around ptLoc (0,0,0) give vDir1
                // (1,0,0) and vDir3 (-1,0,0), so the connector at (0,1,0) ends up as Conn3.
                if (vDir1.DistanceTo(-vDir3) < 0.001)
                {
                    Connector connTemp = Conn2;
                    Conn2 = Conn3;
                    Conn3 = connTemp;

                }
                else if (vDir2.DistanceTo(-vDir3) < 0.001)
                {
                    // Conn2 opposite Conn3: Conn1 and Conn3 trade places, so the old third
                    // connector joins Conn2 on the main run and the old first becomes the branch.
                    Connector connTemp = Conn1;
                    Conn1 = Conn3;
                    Conn3 = connTemp;
                }
                else
                {
                    // No opposite pair means there is no straight main run, and the tee is not
                    // exported.
                    return;
                }
            }

            XYZ ptOrg1 = Conn1.Origin;
            XYZ ptOrg2 = Conn2.Origin;
            XYZ ptOrg3 = Conn3.Origin;

            //判断主开口方向
            bool standardDir = true;

            // The bend-plane test used for elbows applies here, with the first main connector and
            // the branch connector as the two arms.
            XYZ vOrgDir1 = ptOrg1 - ptLoc;
            XYZ vOrgDir2 = ptOrg3 - ptLoc;

            XYZ vDirNormal = vOrgDir1.CrossProduct(vOrgDir2);
            vDirNormal = vDirNormal.Normalize();
            if (vDirNormal.DistanceTo(normalDir) > 0.001 && vDirNormal.DistanceTo(-normalDir) > 0.001)
            {
                standardDir = false;
            }
            if (!standardDir)
                return;

            XmlNode xmlFitting = m_xmlDoc.CreateElement("TCH_EFITTING");
            // Kind code 5 marks a tee, in the same name attribute the other export methods use.
            Utility.SetAttribute(m_xmlDoc, xmlFitting, "name", "5");
            Utility.SetAttribute(m_xmlDoc, xmlFitting, "comment", "三通");

            xmlEntity.AppendChild(xmlFitting);

            //获取桥架类型
            CableTrayShape cableTrayShape = GetCableTrayFittingShape(famInst);

            //Style
            XmlNode xmlStyle = m_xmlDoc.CreateElement("Style");
            Utility.SetAttribute(m_xmlDoc, xmlStyle, "name", "类型");
            Utility.SetAttribute(m_xmlDoc, xmlStyle, "comment", "0:槽式,1:盘式,2:梯式");
            xmlStyle.InnerText = (CableTrayShape.Ladder == cableTrayShape) ? "2" : "0";
            xmlFitting.AppendChild(xmlStyle);

            // Main and branch widths are compared within 0.001 internal units. Equal widths write
            // a single B, unequal widths write MajBrB and MinBrB, and bTransFit records which was
            // done. Example: widths 1.0 and 0.5 give bTransFit 1.
            bool bSameWidth = (Math.Abs(Conn1.Width - Conn3.Width) < 0.001);
            //Tee
            XmlNode xmlTee = m_xmlDoc.CreateElement("Tee");
            Utility.SetAttribute(m_xmlDoc, xmlTee, "name", "三通样式");
            Utility.SetAttribute(m_xmlDoc, xmlTee, "comment", "1:槽式水平等径..");
            // Tee and Corner are written as fixed values, as in the elbow output.
            xmlTee.InnerText = "1";
            xmlFitting.AppendChild(xmlTee);
            //Corner
            XmlNode xmlCorner = m_xmlDoc.CreateElement("Corner");
            Utility.SetAttribute(m_xmlDoc, xmlCorner, "name", "三通拐角样式");
            xmlCorner.InnerText = "0";
            xmlFitting.AppendChild(xmlCorner);
            //Mid
            XmlNode xmlMid = m_xmlDoc.CreateElement("Mid");
            Utility.SetAttribute(m_xmlDoc, xmlMid, "name", "中点");
            // Mid is the level-relative insertion point, which DrawTeeFitting uses as the shared
            // end of all three trays.
            XYZ ptMid = new XYZ(ptLoc.X, ptLoc.Y, ptLoc.Z - Level.Elevation);
            ptMid = Unit.CovertFromAPI(m_doc, ptMid);
            xmlMid.InnerText = Utility.XYZtoString(ptMid);
            xmlFitting.AppendChild(xmlMid);
            //bTransFit
            XmlNode xmlTransFit = m_xmlDoc.CreateElement("bTransFit");
            Utility.SetAttribute(m_xmlDoc, xmlTransFit, "name", "变径");
            Utility.SetAttribute(m_xmlDoc, xmlTransFit, "comment", "0:不变径,1:变径");
            xmlTransFit.InnerText = bSameWidth ? "0" : "1";
            xmlFitting.AppendChild(xmlTransFit);

            //B
            if (bSameWidth)
            {
                XmlNode xmlB = m_xmlDoc.CreateElement("B");
                Utility.SetAttribute(m_xmlDoc, xmlB, "name", "宽度");
                xmlB.InnerText = Unit.CovertFromAPI(m_doc, Conn1.Width).ToString();
                xmlFitting.AppendChild(xmlB);
            }
            else
            {
                XmlNode xmlMajBrB = m_xmlDoc.CreateElement("MajBrB");
                Utility.SetAttribute(m_xmlDoc, xmlMajBrB, "name", "主宽度");
                xmlMajBrB.InnerText = Unit.CovertFromAPI(m_doc, Conn1.Width).ToString();
                xmlFitting.AppendChild(xmlMajBrB);
                XmlNode xmlMinBrB = m_xmlDoc.CreateElement("MinBrB");
                Utility.SetAttribute(m_xmlDoc, xmlMinBrB, "name", "次宽度");
                xmlMinBrB.InnerText = Unit.CovertFromAPI(m_doc, Conn3.Width).ToString();
                xmlFitting.AppendChild(xmlMinBrB);
            }
            //H
            XmlNode xmlH = m_xmlDoc.CreateElement("H");
            Utility.SetAttribute(m_xmlDoc, xmlH, "name", "高度");
            xmlH.InnerText = Unit.CovertFromAPI(m_doc, Conn1.Height).ToString();
            xmlFitting.AppendChild(xmlH);
            //L1
            XmlNode xmlL = m_xmlDoc.CreateElement("L1");
            Utility.SetAttribute(m_xmlDoc, xmlL, "name", "长度1");
            // L1 spans the whole main run between the two opposite connectors. DrawTeeFitting
            // places the main ends L1/2 on each side of Mid, so L1 = 4 gives ends 2 from the
            // centre.
            double dLength = ptOrg1.DistanceTo(ptOrg2);
            xmlL.InnerText = Unit.CovertFromAPI(m_doc, dLength).ToString();
            xmlFitting.AppendChild(xmlL);
            //L2
            XmlNode xmlL2 = m_xmlDoc.CreateElement("L2");
            Utility.SetAttribute(m_xmlDoc, xmlL2, "name", "长度2");
            // L2 is the branch length from the centre to the branch connector plus half the main
            // width; DrawTeeFitting takes half of B off again. Example: branch origin 3 away and
            // main width 1 give L2 = 3.5.
            double dLength2 = ptOrg3.DistanceTo(ptLoc) + Conn1.Width * 0.5;
            xmlL2.InnerText = Unit.CovertFromAPI(m_doc, dLength2).ToString();

            xmlFitting.AppendChild(xmlL2);

            //MajBr
            XmlNode xmlMajBr = m_xmlDoc.CreateElement("MajBr");
            Utility.SetAttribute(m_xmlDoc, xmlMajBr, "name", "主分支向量");
            // Unlike the elbow, MajBr here is not negated and points from the centre toward the
            // first main connector.
            XYZ vBrMajDir = (ptOrg1 - ptLoc);
            vBrMajDir = vBrMajDir.Normalize();
            xmlMajBr.InnerText = Utility.XYZtoString(vBrMajDir);
            xmlFitting.AppendChild(xmlMajBr);
            //MinBr
            XmlNode xmlMinBr = m_xmlDoc.CreateElement("MinBr");
            Utility.SetAttribute(m_xmlDoc, xmlMinBr, "name", "分支向量");
            // MinBr points from the centre toward the branch connector, so Mid plus MinBr times
            // the branch length reaches it.
            XYZ vBrMinDir = (ptOrg3 - ptLoc);
            vBrMinDir = vBrMinDir.Normalize();
            xmlMinBr.InnerText = Utility.XYZtoString(vBrMinDir);
            xmlFitting.AppendChild(xmlMinBr);
            //MajNor
            XmlNode xmlMajNor = m_xmlDoc.CreateElement("MajNor");
            Utility.SetAttribute(m_xmlDoc, xmlMajNor, "name", "主开口方向");
            xmlMajNor.InnerText = Utility.XYZtoString(normalDir);
            xmlFitting.AppendChild(xmlMajNor);
            //MinNor
            XmlNode xmlMinNor = m_xmlDoc.CreateElement("MinNor");
            Utility.SetAttribute(m_xmlDoc, xmlMinNor, "name", "次开口方向");
            xmlMinNor.InnerText = Utility.XYZtoString(normalDir);
            xmlFitting.AppendChild(xmlMinNor);
            //Normal
            XmlNode xmlNormal = m_xmlDoc.CreateElement("Normal");
            Utility.SetAttribute(m_xmlDoc, xmlNormal, "name", "法相量");
            xmlNormal.InnerText = Utility.XYZtoString(normalDir);
            xmlFitting.AppendChild(xmlNormal);
            //HaveClapboard
            XmlNode xmlHaveClapboard = m_xmlDoc.CreateElement("HaveClapboard");
            Utility.SetAttribute(m_xmlDoc, xmlHaveClapboard, "name", "有无隔板");
            Utility.SetAttribute(m_xmlDoc, xmlHaveClapboard, "comment", "0:无,1:有");
            xmlHaveClapboard.InnerText = "0";
            xmlFitting.AppendChild(xmlHaveClapboard);
            //Cover
            XmlNode xmlCover = m_xmlDoc.CreateElement("Cover");
            Utility.SetAttribute(m_xmlDoc, xmlCover, "name", "盖板");
            Utility.SetAttribute(m_xmlDoc, xmlCover, "comment", "0:不显示,1:显示");
            xmlCover.InnerText = "0";
            xmlFitting.AppendChild(xmlCover);

        }
        //获取四通数据
        private void GetCrossFittingXml(FamilyInstance famInst, Level Level,
            XYZ ptLoc, XmlNode xmlEntity)
        {
            //获取桥架法相
            XYZ normalDir = GetUnionNormal(famInst);
            // No linked tray normal means the cross is not exported.
            if (null == normalDir)
                return;

            // Four connectors are read in iterator order and regrouped below into two opposite
            // pairs.
            ConnectorSetIterator connIter2 = famInst.MEPModel.ConnectorManager.Connectors.ForwardIterator();
            connIter2.MoveNext();
            Connector Conn1 = connIter2.Current as Connector;
            connIter2.MoveNext();
            Connector Conn2 = connIter2.Current as Connector;
            connIter2.MoveNext();
            Connector Conn3 = connIter2.Current as Connector;
            connIter2.MoveNext();
            Connector Conn4 = connIter2.Current as Connector;

            // Each direction points from a connector toward the centre, and opposite vectors
            // within 0.001 mark two connectors on one straight run.
            XYZ vDir1 = ptLoc - Conn1.Origin;
            XYZ vDir2 = ptLoc - Conn2.Origin;
            XYZ vDir3 = ptLoc - Conn3.Origin;
            XYZ vDir4 = ptLoc - Conn4.Origin;

            vDir1 = vDir1.Normalize();
            vDir2 = vDir2.Normalize();
            vDir3 = vDir3.Normalize();
            vDir4 = vDir4.Normalize();

            // The regrouping must leave (Conn1, Conn2) as the main run and (Conn3, Conn4) as the
            // crossing run; if both pairs already face each other, nothing changes.
            if (vDir1.DistanceTo(-vDir2) > 0.001 ||
                vDir3.DistanceTo(-vDir4) > 0.001)
            {
                // Pairs (1,3) and (2,4) face each other: swapping Conn2 and Conn3 turns them into
                // (1,2) and (3,4).
                if (vDir1.DistanceTo(-vDir3) < 0.001 &&
                    vDir2.DistanceTo(-vDir4) < 0.001)
                {
                    Connector connTemp2 = Conn2;
                    Conn2 = Conn3;
                    Conn3 = connTemp2;
                }
                else if (vDir1.DistanceTo(-vDir4) < 0.001 &&
                    vDir2.DistanceTo(-vDir3) < 0.001)
                {
                    // Pairs (1,4) and (2,3) face each other: swapping Conn2 and Conn4 turns them
                    // into (1,2) and (3,4).
                    Connector connTemp3 = Conn2;
                    Conn2 = Conn4;
                    Conn4 = connTemp3;
                }
                else
                {
                    // With no way to split the four connectors into two opposite pairs, the cross
                    // is not exported.
                    return;
                }
            }

            XYZ ptOrg1 = Conn1.Origin;
            XYZ ptOrg2 = Conn2.Origin;
            XYZ ptOrg3 = Conn3.Origin;
            XYZ ptOrg4 = Conn4.Origin;

            //判断主开口方向
            bool standardDir = true;

            // Bend-plane test with the first connector of each run as the two arms; the runs must
            // cross in a plane whose normal matches the tray normal up to sign.
            XYZ vOrgDir1 = ptOrg1 - ptLoc;
            XYZ vOrgDir2 = ptOrg3 - ptLoc;

            XYZ vDirNormal = vOrgDir1.CrossProduct(vOrgDir2);
            vDirNormal = vDirNormal.Normalize();
            if (vDirNormal.DistanceTo(normalDir) > 0.001 && vDirNormal.DistanceTo(-normalDir) > 0.001)
            {
                standardDir = false;
            }
            if (!standardDir)
                return;

            XmlNode xmlFitting = m_xmlDoc.CreateElement("TCH_EFITTING");
            // Kind code 7 marks a cross.
            Utility.SetAttribute(m_xmlDoc, xmlFitting, "name", "7");
            Utility.SetAttribute(m_xmlDoc, xmlFitting, "comment", "四通");

            xmlEntity.AppendChild(xmlFitting);

            //获取桥架类型
            CableTrayShape eCableShape = GetCableTrayFittingShape(famInst);

            //Style
            XmlNode xmlStyle = m_xmlDoc.CreateElement("Style");
            Utility.SetAttribute(m_xmlDoc, xmlStyle, "name", "类型");
            Utility.SetAttribute(m_xmlDoc, xmlStyle, "comment", "0:槽式,1:盘式,2:梯式");
            xmlStyle.InnerText = (CableTrayShape.Ladder == eCableShape) ? "2" : "0";
            xmlFitting.AppendChild(xmlStyle);

            // Widths of the first main and first crossing connector decide between one B and the
            // MajBrB/MinBrB pair, as for the tee.
            bool bSameWidth = (Math.Abs(Conn1.Width - Conn3.Width) < 0.001);
            //Tee
            XmlNode xmlTee = m_xmlDoc.CreateElement("Tee");
            Utility.SetAttribute(m_xmlDoc, xmlTee, "name", "三通样式");
            Utility.SetAttribute(m_xmlDoc, xmlTee, "comment", "1:槽式水平等径..");
            xmlTee.InnerText = "1";
            xmlFitting.AppendChild(xmlTee);
            //Mid
            XmlNode xmlMid = m_xmlDoc.CreateElement("Mid");
            Utility.SetAttribute(m_xmlDoc, xmlMid, "name", "中点");
            XYZ ptMid = new XYZ(ptLoc.X, ptLoc.Y, ptLoc.Z - Level.Elevation);
            ptMid = Unit.CovertFromAPI(m_doc, ptMid);
            xmlMid.InnerText = Utility.XYZtoString(ptMid);
            xmlFitting.AppendChild(xmlMid);
            //bTransFit
            XmlNode xmlTransFit = m_xmlDoc.CreateElement("bTransFit");
            Utility.SetAttribute(m_xmlDoc, xmlTransFit, "name", "变径");
            Utility.SetAttribute(m_xmlDoc, xmlTransFit, "comment", "0:不变径,1:变径");
            xmlTransFit.InnerText = bSameWidth ? "0" : "1";
            xmlFitting.AppendChild(xmlTransFit);
            //Corner
            XmlNode xmlCorner = m_xmlDoc.CreateElement("Corner");
            Utility.SetAttribute(m_xmlDoc, xmlCorner, "name", "四通拐角样式");
            xmlCorner.InnerText = "0";
            xmlFitting.AppendChild(xmlCorner);
            //B 
            if (bSameWidth)
            {
                XmlNode xmlB = m_xmlDoc.CreateElement("B");
                Utility.SetAttribute(m_xmlDoc, xmlB, "name", "宽度");
                xmlB.InnerText = Unit.CovertFromAPI(m_doc, Conn1.Width).ToString();
                xmlFitting.AppendChild(xmlB);
            }
            else
            {
                XmlNode xmlMajBrB = m_xmlDoc.CreateElement("MajBrB");
                Utility.SetAttribute(m_xmlDoc, xmlMajBrB, "name", "主宽度");
                xmlMajBrB.InnerText = Unit.CovertFromAPI(m_doc, Conn1.Width).ToString();
                xmlFitting.AppendChild(xmlMajBrB);
                XmlNode xmlMinBrB = m_xmlDoc.CreateElement("MinBrB");
                Utility.SetAttribute(m_xmlDoc, xmlMinBrB, "name", "次宽度");
                xmlMinBrB.InnerText = Unit.CovertFromAPI(m_doc, Conn3.Width).ToString();
                xmlFitting.AppendChild(xmlMinBrB);
            }
            //H
            XmlNode xmlH = m_xmlDoc.CreateElement("H");
            Utility.SetAttribute(m_xmlDoc, xmlH, "name", "高度");
            xmlH.InnerText = Unit.CovertFromAPI(m_doc, Conn1.Height).ToString();
            xmlFitting.AppendChild(xmlH);
            //L
            XmlNode xmlL = m_xmlDoc.CreateElement("L");
            Utility.SetAttribute(m_xmlDoc, xmlL, "name", "长度");
            // L is the full length of the main run between its two opposite connectors, and
            // DrawCrossFitting places every end L/2 from the centre.
            double dLength = ptOrg1.DistanceTo(ptOrg2);
            xmlL.InnerText = Unit.CovertFromAPI(m_doc, dLength).ToString();
            xmlFitting.AppendChild(xmlL);

            //MajBr
            XmlNode xmlMajBr = m_xmlDoc.CreateElement("MajBr");
            Utility.SetAttribute(m_xmlDoc, xmlMajBr, "name", "主分支向量");
            // MajBr points from the centre toward the first main connector and MinBr toward the
            // first crossing connector; the builder reaches the other ends by going the opposite
            // way.
            XYZ vBrMajDir = (ptOrg1 - ptLoc);
            vBrMajDir = vBrMajDir.Normalize();
            xmlMajBr.InnerText = Utility.XYZtoString(vBrMajDir);
            xmlFitting.AppendChild(xmlMajBr);
            //MinBr
            XmlNode xmlMinBr = m_xmlDoc.CreateElement("MinBr");
            Utility.SetAttribute(m_xmlDoc, xmlMinBr, "name", "分支向量");
            XYZ vBrMinDir = (ptOrg3 - ptLoc);
            vBrMinDir = vBrMinDir.Normalize();
            xmlMinBr.InnerText = Utility.XYZtoString(vBrMinDir);
            xmlFitting.AppendChild(xmlMinBr);
            //Normal
            XmlNode xmlNormal = m_xmlDoc.CreateElement("Normal");
            Utility.SetAttribute(m_xmlDoc, xmlNormal, "name", "法相量");
            xmlNormal.InnerText = Utility.XYZtoString(normalDir);
            xmlFitting.AppendChild(xmlNormal);
            //HaveClapboard
            XmlNode xmlHaveClapboard = m_xmlDoc.CreateElement("HaveClapboard");
            Utility.SetAttribute(m_xmlDoc, xmlHaveClapboard, "name", "有无隔板");
            Utility.SetAttribute(m_xmlDoc, xmlHaveClapboard, "comment", "0:无,1:有");
            xmlHaveClapboard.InnerText = "0";
            xmlFitting.AppendChild(xmlHaveClapboard);
            //Cover
            XmlNode xmlCover = m_xmlDoc.CreateElement("Cover");
            Utility.SetAttribute(m_xmlDoc, xmlCover, "name", "盖板");
            Utility.SetAttribute(m_xmlDoc, xmlCover, "comment", "0:不显示,1:显示");
            xmlCover.InnerText = "0";
            xmlFitting.AppendChild(xmlCover);
        }
        //从桥架宿主图元中获取桥架类型
        private CableTrayShape GetCableTrayFittingShape(FamilyInstance famInst)
        {
            // Returns the shape of the first CableTray among the linked elements, checked in the
            // same order as GetUnionNormal.
            List<Element> lstLinkEnts = Utility.GetElementLinkedElement(famInst);
            foreach (Element e1 in lstLinkEnts)
            {
                CableTray cableTray = e1 as CableTray;
                if (null != cableTray)
                {
                    return cableTray.GetShapeType() ;
                }
            }

            // Ladder is the fallback when no linked element is a CableTray, which would make Style
            // 2.
            return CableTrayShape.Ladder;
        }
        #endregion
        #region draw
        //创建弯通
        private void DrawEblowFitting()
        {
            // Reads the branch directions, centre, length and width that GetEblowFittingXml wrote,
            // rebuilds the two tray end points, and joins the matching trays with a Revit elbow.
            string sMjDir = Utility.GetValueFromXml(m_xml, "MajBr");
            XYZ ptMjDir = Utility.GetptFormXml(sMjDir, m_doc);
            ptMjDir = ptMjDir.Normalize();

            string sMinDir = Utility.GetValueFromXml(m_xml, "MinBr");
            XYZ ptMinDir = Utility.GetptFormXml(sMinDir, m_doc);
            ptMinDir = ptMinDir.Normalize();

            string sMid = Utility.GetValueFromXml(m_xml, "Mid");
            XYZ ptMid = Utility.GetptFormXml(sMid, m_doc);
            // Mid was written with Z relative to its level, so Utility.UpdatePointElevation is
            // applied with m_level before the point is used.
            ptMid = Utility.UpdatePointElevation(ptMid, m_level);
            // The offsets below are computed after CovertFromAPI, in the units in which GetXml
            // wrote L and B. The results go back through CovertToAPI before they are matched
            // against tray connectors.
            ptMid = Unit.CovertFromAPI(m_doc, ptMid);

            string strLength = Utility.GetValueFromXml(m_xml, "L");
            double dLength = Convert.ToDouble(strLength);
            string strWidth = Utility.GetValueFromXml(m_xml, "B");
            double dWidth = Convert.ToDouble(strWidth);

            // Both ends sit L - B/2 from the centre: the first along -MajBr, the second along
            // +MinBr. Example: Mid (0,0,0), MajBr (-1,0,0), MinBr (0,1,0), L 3.5 and B 1 give ends
            // (3,0,0) and (0,3,0).
            XYZ ptPos0 = ptMid - ptMjDir * (dLength - dWidth * 0.5);
            XYZ ptPos1 = ptMid + ptMinDir * (dLength - dWidth * 0.5);

            ptPos0 = Unit.CovertToAPI(ptPos0, m_doc);
            ptPos1 = Unit.CovertToAPI(ptPos1, m_doc);
            ptMid = Unit.CovertToAPI(ptMid, m_doc);

            // Changes to the Revit model need an open Transaction; this one is started only after
            // every tray has been found.
            Transaction transaction = new Transaction(m_doc, "创建桥架弯头");
            try
            {
                // Trays are found by their current ends at the computed points, before any end is
                // moved. A missing tray returns before Start, so no transaction is opened.
                REVIT_CableTray revCableTray0 = FindCableTray(ptPos0);
                REVIT_CableTray revCableTray1 = FindCableTray(ptPos1);
                if (null == revCableTray0 || null == revCableTray1)
                    return;
                transaction.Start();
                // Each tray's end at its position is moved to the centre so both trays end at
                // ptMid. This must follow FindCableTray, which needs the unmoved ends, and come
                // before GetCableTrayConnector, which looks for connectors at ptMid.
                UpdateCableTrayPoint(revCableTray0, ptPos0, ptMid);
                UpdateCableTrayPoint(revCableTray1, ptPos1, ptMid);


                Connector conn0 = GetCableTrayConnector(revCableTray0, ptMid);
                Connector conn1 = GetCableTrayConnector(revCableTray1, ptMid);
                if (null == conn0 || null == conn1)
                {
                    // Throwing instead of returning sends control to the catch block, which rolls
                    // back the tray ends already moved in this transaction.
                    throw new Exception("没有找到弯头连接的桥架");
                }
                // Revit creates the elbow from the two tray connectors meeting at the centre.
                m_doc.Create.NewElbowFitting(conn0, conn1);

                transaction.Commit();
            }
            catch (Exception)
            {
                // Every exception ends here: the transaction is rolled back, and Draw returns
                // normally with nothing created.
                transaction.RollBack();
            }

        }
        //创建变径
        private void DrawUnionFitting()
        {
            // The reducer is rebuilt from the Start and End points alone, without L, B1 or B2 and
            // without unit conversion of the points.
            string strOrg = Utility.GetValueFromXml(m_xml, "Start");
            XYZ ptOrg = Utility.GetptFormXml(strOrg, m_doc);
            // Both points get the same level elevation treatment as Mid in the other builders.
            ptOrg = Utility.UpdatePointElevation(ptOrg, m_level);

            string strInOrg = Utility.GetValueFromXml(m_xml, "End");
            XYZ ptInOrg = Utility.GetptFormXml(strInOrg, m_doc);
            ptInOrg = Utility.UpdatePointElevation(ptInOrg, m_level);

            Transaction transaction = new Transaction(m_doc, "创建桥架变径");
            try
            {
                // Each point must match an end of an already-created tray within 0.001 before
                // anything changes.
                REVIT_CableTray revCableTray0 = FindCableTray(ptOrg);
                REVIT_CableTray revCableTray1 = FindCableTray(ptInOrg);
                if (null == revCableTray0 || null == revCableTray1)
                    return;
                transaction.Start();
                // The trays are stretched to the midpoint between the two ends, and the union
                // fitting is placed there; ends (0,0,0) and (2,0,0) meet at (1,0,0).
                XYZ ptMid = (ptOrg + ptInOrg)*0.5;
                UpdateCableTrayPoint(revCableTray0, ptOrg, ptMid);
                UpdateCableTrayPoint(revCableTray1, ptInOrg, ptMid);

                Connector conn0 = GetCableTrayConnector(revCableTray0, ptMid);
                Connector conn1 = GetCableTrayConnector(revCableTray1, ptMid);
                if (null == conn0 || null == conn1)
                {
                    throw new Exception("没有找到变径连接的桥架");
                }
                // Revit creates the reducer between the two connectors now meeting at the
                // midpoint.
                m_doc.Create.NewUnionFitting(conn0, conn1);
                transaction.Commit();
            }
            catch (Exception)
            {
                transaction.RollBack(); 
            }
        }
        //创建三通
        private void DrawTeeFitting()
        {
            string sMjDir = Utility.GetValueFromXml(m_xml, "MajBr");
            XYZ ptMjDir = Utility.GetptFormXml(sMjDir, m_doc);
            ptMjDir = ptMjDir.Normalize();

            string sMinDir = Utility.GetValueFromXml(m_xml, "MinBr");
            XYZ ptMinDir = Utility.GetptFormXml(sMinDir, m_doc);
            ptMinDir = ptMinDir.Normalize();

            string sMid = Utility.GetValueFromXml(m_xml, "Mid");
            XYZ ptMid = Utility.GetptFormXml(sMid, m_doc);
            ptMid = Utility.UpdatePointElevation(ptMid, m_level);
            ptMid = Unit.CovertFromAPI(m_doc, ptMid);


            // L1 is the full main-run length and L2 the branch length including half the main
            // width, as written by GetTeeFittingXml.
            string strMjLength = Utility.GetValueFromXml(m_xml, "L1");
            double dMjLength = Convert.ToDouble(strMjLength);
            string strMinLength = Utility.GetValueFromXml(m_xml, "L2");
            double dMinLength = Convert.ToDouble(strMinLength);

            // B is the single width written when main and branch widths are equal; it is used to
            // take half the width back off L2.
            string strWidth = Utility.GetValueFromXml(m_xml, "B");
            //主口宽度
            double dWidth = Convert.ToDouble(strWidth);

            //主口1
            XYZ ptPos0 = ptMid - ptMjDir * dMjLength * 0.5;
            //主口2
            XYZ ptPos1 = ptMid + ptMjDir * dMjLength * 0.5;
            //支口1
            XYZ ptPos2 = ptMid + ptMinDir * (dMinLength - dWidth * 0.5);

            // The main ends lie L1/2 on either side of Mid along MajBr, and the branch end lies L2
            // - B/2 along MinBr. Example: Mid (0,0,0), MajBr (1,0,0), MinBr (0,1,0), L1 4, L2 3.5
            // and B 1 give (-2,0,0), (2,0,0) and (0,3,0).
            ptPos0 = Unit.CovertToAPI(ptPos0, m_doc);
            ptPos1 = Unit.CovertToAPI(ptPos1, m_doc);
            ptPos2 = Unit.CovertToAPI(ptPos2, m_doc);
            ptMid = Unit.CovertToAPI(ptMid, m_doc);

            Transaction transaction = new Transaction(m_doc, "创建桥架三通");
            try
            {
                // All three trays must be found at their computed ends; otherwise the method
                // returns without opening the transaction.
                REVIT_CableTray revCableTray0 = FindCableTray(ptPos0);
                REVIT_CableTray revCableTray1 = FindCableTray(ptPos1);
                REVIT_CableTray revCableTray2 = FindCableTray(ptPos2);
                if (null == revCableTray0 || null == revCableTray1 || null == revCableTray2)
                    return;
                transaction.Start();

                // All three trays are stretched to the centre before any connector is looked up
                // there.
                UpdateCableTrayPoint(revCableTray0, ptPos0, ptMid);
                UpdateCableTrayPoint(revCableTray1, ptPos1, ptMid);
                UpdateCableTrayPoint(revCableTray2, ptPos2, ptMid);

                Connector conn0 = GetCableTrayConnector(revCableTray0, ptMid);
                Connector conn1 = GetCableTrayConnector(revCableTray1, ptMid);
                Connector conn2 = GetCableTrayConnector(revCableTray2, ptMid);
                if (null == conn0 || null == conn1 || null == conn2)
                {
                    throw new Exception("没有找到三通连接的桥架");
                }
                // Revit receives the two main-run connectors first and the branch connector third.
                m_doc.Create.NewTeeFitting(conn0, conn1, conn2);

                transaction.Commit();

            }
            catch (Exception)
            {
                transaction.RollBack();

            }
        }
        //创建四通
        private void DrawCrossFitting()
        {
            string sMjDir = Utility.GetValueFromXml(m_xml, "MajBr");
            XYZ ptMjDir = Utility.GetptFormXml(sMjDir, m_doc);
            ptMjDir = ptMjDir.Normalize();

            string sMinDir = Utility.GetValueFromXml(m_xml, "MinBr");
            XYZ ptMinDir = Utility.GetptFormXml(sMinDir, m_doc);
            ptMinDir = ptMinDir.Normalize();

            string sMid = Utility.GetValueFromXml(m_xml, "Mid");
            XYZ ptMid = Utility.GetptFormXml(sMid, m_doc);
            ptMid = Utility.UpdatePointElevation(ptMid, m_level);
            ptMid = Unit.CovertFromAPI(m_doc, ptMid);

            // A cross holds only one length, L, and it is used for both runs.
            string strMjLength = Utility.GetValueFromXml(m_xml, "L");
            double dMjLength = Convert.ToDouble(strMjLength);

            //主口1
            XYZ ptPos0 = ptMid - ptMjDir * dMjLength * 0.5;
            //主口2
            XYZ ptPos1 = ptMid + ptMjDir * dMjLength * 0.5;
            //支口1
            XYZ ptPos2 = ptMid - ptMinDir * dMjLength * 0.5;

            // Every end lies L/2 from the centre, with the crossing ends along ±MinBr. Example:
            // Mid (0,0,0), MajBr (1,0,0), MinBr (0,1,0) and L 4 give (-2,0,0), (2,0,0), (0,-2,0)
            // and (0,2,0).
            XYZ ptPos3 = ptMid + ptMinDir * dMjLength * 0.5;

            ptPos0 = Unit.CovertToAPI(ptPos0, m_doc);
            ptPos1 = Unit.CovertToAPI(ptPos1, m_doc);
            ptPos2 = Unit.CovertToAPI(ptPos2, m_doc);
            ptPos3 = Unit.CovertToAPI(ptPos3, m_doc);
            ptMid = Unit.CovertToAPI(ptMid, m_doc);

            Transaction transaction = new Transaction(m_doc, "创建桥架四通");
            try
            {
                // All four trays must be found at their computed ends before the transaction
                // starts.
                REVIT_CableTray revCableTray0 = FindCableTray(ptPos0);
                REVIT_CableTray revCableTray1 = FindCableTray(ptPos1);
                REVIT_CableTray revCableTray2 = FindCableTray(ptPos2);
                REVIT_CableTray revCableTray3 = FindCableTray(ptPos3);
                if (null == revCableTray0 || null == revCableTray1 ||
                    null == revCableTray2 || null == revCableTray3)
                    return;
                transaction.Start();

                UpdateCableTrayPoint(revCableTray0, ptPos0, ptMid);
                UpdateCableTrayPoint(revCableTray1, ptPos1, ptMid);
                UpdateCableTrayPoint(revCableTray2, ptPos2, ptMid);
                UpdateCableTrayPoint(revCableTray3, ptPos3, ptMid);

                Connector conn0 = GetCableTrayConnector(revCableTray0, ptMid);
                Connector conn1 = GetCableTrayConnector(revCableTray1, ptMid);
                Connector conn2 = GetCableTrayConnector(revCableTray2, ptMid);
                Connector conn3 = GetCableTrayConnector(revCableTray3, ptMid);
                if (null == conn0 || null == conn1 || null == conn2 || null == conn3)
                {
                    throw new Exception("无法找到连接四通的桥架");
                }
                // Revit receives the main-run pair first and the crossing pair second, matching
                // the pairing used on export.
                m_doc.Create.NewCrossFitting(conn0, conn1, conn2, conn3);

                transaction.Commit();
            }
            catch (Exception)
            {
                transaction.RollBack();
            }

        }
        //查找端点位于指定点的桥架
        private REVIT_CableTray FindCableTray(XYZ pt)
        {
            // With no m_lstOther to search, no tray can be found, and the calling builder returns
            // without drawing.
            if (null == m_lstOther)
                return null;
            // Each element of m_lstOther is handled as a REVIT_CableTray wrapper, and the first
            // one whose tray has a connector at pt is returned.
            foreach (REVIT_CableTray revCableTray in m_lstOther)
            {
                // Wrappers with no m_createdEntityId have no tray in the model yet and are
                // skipped, so trays must be drawn before the fittings that join them.
                if (null == revCableTray.m_createdEntityId)
                    continue;
                CableTray cableTray = m_doc.GetElement(revCableTray.m_createdEntityId) as CableTray;
                ConnectorSet connSet = cableTray.ConnectorManager.Connectors;
                foreach (Connector conn1 in connSet)
                {
                    // Either end of the tray counts, as long as its connector lies within 0.001
                    // internal units of pt.
                    if (pt.DistanceTo(conn1.Origin) < 0.001)
                    {
                        return revCableTray ;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the connector of this one tray that lies within 0.001 of pt, or null if the tray
        /// was not created or has no connector there. The builders call it with ptMid after
        /// stretching.
        /// </summary>
        private Connector GetCableTrayConnector(REVIT_CableTray revCableTray, XYZ pt)
        {
            if (null == revCableTray.m_createdEntityId)
                return null;

            CableTray cableTray = m_doc.GetElement(revCableTray.m_createdEntityId) as CableTray;

            ConnectorSet connSet = cableTray.ConnectorManager.Connectors;
            foreach (Connector conn1 in connSet)
            {
                if (conn1.Origin.DistanceTo(pt) < 0.001)
                {
                    return conn1;
                }
            }
            return null;
        }
        /// <summary>
        /// Same scan as FindCableTray, but it returns the matching connector instead of the
        /// wrapper.
        /// </summary>
        private Connector FindCableTrayConnector(XYZ pt)
        {
            if (null == m_lstOther)
                return null;
            foreach (REVIT_CableTray revCableTray in m_lstOther)
            {
                if (null == revCableTray.m_createdEntityId)
                    continue;
                CableTray cableTray = m_doc.GetElement(revCableTray.m_createdEntityId) as CableTray;
                ConnectorSet connSet = cableTray.ConnectorManager.Connectors;
                foreach (Connector conn1 in connSet)
                {
                    if (pt.DistanceTo(conn1.Origin) < 0.001)
                    {
                        return conn1;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Moves whichever end of the tray's location line lies within 0.001 of ptSrc to ptRes by
        /// replacing the curve with a new bound line. The start end is tested first. False means
        /// the tray was not created or neither end matched, and the curve is left unchanged.
        /// </summary>
        private bool UpdateCableTrayPoint(REVIT_CableTray revCableTray, XYZ ptSrc, XYZ ptRes)
        {
            if (null == revCableTray.m_createdEntityId)
                return false;

            CableTray cableTray = m_doc.GetElement(revCableTray.m_createdEntityId) as CableTray;
            LocationCurve lctCurve = cableTray.Location as LocationCurve;
            Curve curve = lctCurve.Curve;

            // Index 0 is the curve's start and index 1 its end; the untouched end keeps its
            // original position in the new line.
            XYZ ptBegin = curve.GetEndPoint(0);
            XYZ ptEnd = curve.GetEndPoint(1);

            Line line = null;
            // Example: a tray from (0,0,0) to (5,0,0) with ptSrc (5,0,0) and ptRes (6,0,0) becomes
            // a line from (0,0,0) to (6,0,0).
            if (ptBegin.DistanceTo(ptSrc) < 0.001)
            {
                line = Line.CreateBound(ptRes, ptEnd);
            }
            else if (ptEnd.DistanceTo(ptSrc) < 0.001)
            {
                line = Line.CreateBound(ptBegin, ptRes);
            }
            if (line != null)
            {
                // Assigning LocationCurve.Curve changes the model, so callers must have a
                // transaction open, as all four builders do.
                lctCurve.Curve = line;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the value of the first attribute named comment on m_xml; if there is none, the
        /// empty initial value comes back and Draw matches no branch.
        /// </summary>
        private string GetFittingType()
        {
            string strType = "";
            // The scan stops at the first match, so only the first comment attribute is used.
            foreach (XmlAttribute att in m_xml.Attributes)
            {
                if (att.Name == "comment")
                {
                    strType = att.Value;
                    break;
                }
            }
            return strType;
        }

        #endregion
    }
}
