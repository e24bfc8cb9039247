/*
 * Exports one Revit corner window as a TCH_CORNER_WINDOW XML element under a parent node supplied
 * by ExportXml. The public GetXml accepts only family instances and records the element's level in
 * m_level, which the private overload uses to find the parent. The node is built from type
 * parameters, the host wall and a second connected wall, a base point snapped to a wall end,
 * library block names and any tag text. It is appended only at the end, so any early return leaves
 * the document unchanged.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using System.Xml;

namespace JalveFen
{
    class REVIT_CornerWindow :REVIT_Entity 
    {
        public REVIT_CornerWindow(UIApplication app, Autodesk.Revit.DB.Level level, XmlNode node)
            : base(app, level, node)
        {
        }
        public REVIT_CornerWindow()
        {
        }
        public Wall m_wall { get; set; }
        public override TgType GetEntityType()
        {
            return TgType.eCornerWin;
        }
        public override void Draw()
        {
           
        }

        /// <summary>
        /// Elements that are not family instances are ignored. m_level must be set before the
        /// overload runs, because the parent lookup is keyed on it.
        /// </summary>
        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            FamilyInstance cornerWindow = ent as FamilyInstance;
            if (null == cornerWindow)
            {
                return;
            }
            m_level = ent.Document.GetElement(ent.LevelId) as Level;
            GetXml(cornerWindow,ref xmlData);
        }
        private void GetXml(FamilyInstance cornerWindow, ref LevelEnityXmlData xmlData)
        {
            // With no parent node there is nowhere to attach output, so nothing is written.
            XmlNode parent = ExportXml.GetEnitySpecialXml(ref xmlData, m_level, cornerWindow);
            if (null == parent)
            {
                return;
            }
            string sfamily = cornerWindow.Symbol.Family.Name;
            double height = 0;
            // Only this one family name is exported; any other family returns without output.
            // CompareTo uses a culture-sensitive comparison, and 0 means the names are equal.
            if (sfamily.CompareTo("转角凸窗-双层两列-直角") == 0)
            {
                XmlNode nodeSelf = m_xmlDoc.CreateElement("TCH_CORNER_WINDOW");

                //门窗高
                XmlNode node_Heighta = m_xmlDoc.CreateElement("Height");
                Utility.SetAttribute(m_xmlDoc, node_Heighta, "name", "门窗高");
                // Height is read from the family type (Symbol), not the instance, and then
                // converted from Revit internal units.
                Utility.GetPara(cornerWindow.Symbol, BuiltInParameter.GENERIC_HEIGHT, ref height);
                height = Unit.CovertFromAPI(m_doc, height);
                node_Heighta.InnerText = height.ToString();
                nodeSelf.AppendChild(node_Heighta);
                					
                //"Object_ID"
                XmlNode node_Object_ID = m_xmlDoc.CreateElement("Object_ID");
                Utility.SetAttribute(m_xmlDoc, node_Object_ID, "name", "对象编号");
                Utility.SetAttribute(m_xmlDoc, node_Object_ID, "comment", "当前对象的句柄");
                node_Object_ID.InnerText = cornerWindow.Id.IntegerValue.ToString();
                nodeSelf.AppendChild(node_Object_ID);
                //连接墙体
                ElementId wallId1 = null, wallId2 = null;
                // If no second wall is found, the method returns before nodeSelf is appended, so
                // the partly built node is dropped and this window leaves no output.
                if (!GetLinkWallIdForRectangularWin(m_doc, cornerWindow, ref wallId1, ref wallId2))
                {
                    return;
                }
                XmlNode node_LinkWall = m_xmlDoc.CreateElement("Link_WALL");
                Utility.SetAttribute(m_xmlDoc, node_LinkWall, "name", "连接墙体");
                nodeSelf.AppendChild(node_LinkWall);

                XmlNode node_Object_ID1 = m_xmlDoc.CreateElement("Link_ID1");
                Utility.SetAttribute(m_xmlDoc, node_Object_ID1, "name", "墙体句柄1");
                node_Object_ID1.InnerText = wallId1.IntegerValue.ToString();
                node_LinkWall.AppendChild(node_Object_ID1);

                XmlNode node_Object_ID2 = m_xmlDoc.CreateElement("Link_ID2");
                Utility.SetAttribute(m_xmlDoc, node_Object_ID2, "name", "墙体句柄2");
                node_Object_ID2.InnerText = wallId2.IntegerValue.ToString();
                node_LinkWall.AppendChild(node_Object_ID2);

                //门窗宽1
                XmlNode node_Length1 = m_xmlDoc.CreateElement("Length1");
                Utility.SetAttribute(m_xmlDoc, node_Length1, "name", "门窗宽1");
                Utility.SetAttribute(m_xmlDoc, node_Length1, "comment", "门窗沿第一道墙宽度");
                // Length1 is the type's window width minus the sill overhang width, taken in
                // internal units before conversion. For example, a width of 3.0 and an overhang of
                // 0.5 give 2.5.
                double roomBoundaryOffset = 0;
                Utility.GetPara(cornerWindow.Symbol, BuiltInParameter.WINDOW_WIDTH, ref roomBoundaryOffset);
                double awningWidth = 0;
                Utility.GetPara(cornerWindow.Symbol, "窗台外挑宽度", ref awningWidth);
                double val = roomBoundaryOffset - awningWidth;
                val = Unit.CovertFromAPI(m_doc, val);
                node_Length1.InnerText = val.ToString();
                nodeSelf.AppendChild(node_Length1);

                //门窗宽2
                XmlNode node_Length2 = m_xmlDoc.CreateElement("Length2");
                Utility.SetAttribute(m_xmlDoc, node_Length2, "name", "门窗宽2");
                Utility.SetAttribute(m_xmlDoc, node_Length2, "comment", "门窗沿第二道墙宽度");
                double glassSideWidth = 0;
                Utility.GetPara(cornerWindow.Symbol, "飘窗侧边宽度", ref glassSideWidth);
                glassSideWidth = Unit.CovertFromAPI(m_doc, glassSideWidth);
                node_Length2.InnerText = glassSideWidth.ToString();
                nodeSelf.AppendChild(node_Length2);

                //出挑长1
                XmlNode node_Protrude1 = m_xmlDoc.CreateElement("Protrude1");
                Utility.SetAttribute(m_xmlDoc, node_Protrude1, "name", "出挑长1");
                // offsetX is read once here and reused below for Extrude1, Extrude2 and GlassDist.
                double offsetX = 0;
                Utility.GetPara(cornerWindow.Symbol, "窗台外挑偏移", ref offsetX);
                // Both Protrude1 and Protrude2 get this same converted overhang width.
                double val2 = awningWidth;
                val2 = Unit.CovertFromAPI(m_doc, val2);
                node_Protrude1.InnerText = val2.ToString();
                nodeSelf.AppendChild(node_Protrude1);

                //出挑长2
                XmlNode node_Protrude2 = m_xmlDoc.CreateElement("Protrude2");
                Utility.SetAttribute(m_xmlDoc, node_Protrude2, "name", "出挑长2");
                node_Protrude2.InnerText = val2.ToString();
                nodeSelf.AppendChild(node_Protrude2);

                //延伸1
                XmlNode node_Extrude1 = m_xmlDoc.CreateElement("Extrude1");
                Utility.SetAttribute(m_xmlDoc, node_Extrude1, "name", "延伸1");
                double val3 = offsetX;
                val3 = Unit.CovertFromAPI(m_doc, val3);
                node_Extrude1.InnerText = val3.ToString();
                nodeSelf.AppendChild(node_Extrude1);

                //延伸2
                XmlNode node_Extrude2 = m_xmlDoc.CreateElement("Extrude2");
                Utility.SetAttribute(m_xmlDoc, node_Extrude2, "name", "延伸2");
                node_Extrude2.InnerText = val3.ToString();
                nodeSelf.AppendChild(node_Extrude2);

                //玻璃内凹
                XmlNode node_GlassDist = m_xmlDoc.CreateElement("GlassDist");
                Utility.SetAttribute(m_xmlDoc, node_GlassDist, "name", "玻璃内凹");
                double val4 = offsetX;
                val4 = Unit.CovertFromAPI(m_doc, val4);
                node_GlassDist.InnerText = val4.ToString();
                nodeSelf.AppendChild(node_GlassDist);


                //基点
                XYZ ptIns = GetRectangularWinPtIns(cornerWindow);
                ptIns = Unit.CovertFromAPI(m_doc, ptIns);
                XmlNode node_Point = m_xmlDoc.CreateElement("Center_point");
                Utility.SetAttribute(m_xmlDoc, node_Point, "name", "基点");
                node_Point.InnerText = Utility.XYZtoString(ptIns);
                nodeSelf.AppendChild(node_Point);



                //Label
                AddOpeningBlockXml(cornerWindow, nodeSelf);

                //Dim
                AddDimXml(cornerWindow, nodeSelf);
                parent.AppendChild(nodeSelf);
            }    
        }
        /// <summary>
        /// Scans every IndependentTag in the window's document and returns the first one whose
        /// TaggedElementId.HostElementId is this window. It returns null if no tag matches. Tags
        /// that point to the window only through a link are not matched.
        /// </summary>
        private ElementId GetLinkeDim(FamilyInstance ent)
        {
            FilteredElementCollector filter1 = new FilteredElementCollector(ent.Document);
            filter1.OfClass(typeof(Autodesk.Revit.DB.IndependentTag));
            foreach (Element ent1 in filter1)
            {
                Autodesk.Revit.DB.IndependentTag tag = ent1 as Autodesk.Revit.DB.IndependentTag;
                if (null == tag)
                {
                    continue;
                }
                if (tag.TaggedElementId.HostElementId == ent.Id)//门标注
                {
                    return tag.Id;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns false with pt and sName unchanged when the window has no tag. Otherwise it fills
        /// them with the tag head position and the tag text.
        /// </summary>
        bool GetDimNamePosition(FamilyInstance ent, ref XYZ pt, ref string sName)
        {
            ElementId dimId = GetLinkeDim(ent);
            if(dimId == null)
            {
                return false;
            }
            Element dimEnt = ent.Document.GetElement(dimId);
            Autodesk.Revit.DB.IndependentTag tag = dimEnt as Autodesk.Revit.DB.IndependentTag;
            pt = tag.TagHeadPosition;
            sName = tag.TagText;
            return true;
        }
        /// <summary>
        /// An untagged window gets no Label or LabelPosition nodes. The tag position is converted
        /// to export units like the other points.
        /// </summary>
        void AddDimXml(FamilyInstance ent, XmlNode xmlParent)
        {
            XYZ pt = XYZ.Zero;
            string sName = "";
            if (!GetDimNamePosition(ent, ref pt, ref sName))
            {
                return;
            }
            pt = Unit.CovertFromAPI(m_doc, pt);
            XmlNode node_Label = m_xmlDoc.CreateElement("Label");
            Utility.SetAttribute(m_xmlDoc, node_Label, "name", "编号");
            node_Label.InnerText = sName;
            xmlParent.AppendChild(node_Label);

            XmlNode node_LabelPosition = m_xmlDoc.CreateElement("LabelPosition");
            Utility.SetAttribute(m_xmlDoc, node_LabelPosition, "name", "编号位置");
            node_LabelPosition.InnerText = Utility.XYZtoString(pt);
            xmlParent.AppendChild(node_LabelPosition);
        }
        /// <summary>
        /// The block lookup is first tried with the bare family name (flag true). On failure, the
        /// name is prefixed with a door or window folder by category and retried with flag false; a
        /// category that is neither keeps the bare name. The retry result is not checked, so the
        /// block names may stay empty strings, but Lib_Block is still always written.
        /// </summary>
        void AddOpeningBlockXml(FamilyInstance ent, XmlNode xmlParent)
        {
            string family = ent.Symbol.Family.Name;
            string s2dBlockName = "", s3dBlockName = "";
            bool bFlag = ExportXml.FindOpeningBlock(family, ref s2dBlockName, ref s3dBlockName, true);
            if(!bFlag)
            {
                // The category id's hash is compared with the built-in category's integer value.
                if(ent.Category.Id.GetHashCode()  == (int)(BuiltInCategory.OST_Doors))
                {
                    family = "门\\" + family;
                }
                else if(ent.Category.Id.GetHashCode()  == (int)(BuiltInCategory.OST_Windows))
                {
                    family = "窗\\" + family;
                }
                ExportXml.FindOpeningBlock(family, ref s2dBlockName, ref s3dBlockName, false);
            }

            XmlNode node_Block = m_xmlDoc.CreateElement("Lib_Block");
            Utility.SetAttribute(m_xmlDoc, node_Block, "name", "图块符号表");
            xmlParent.AppendChild(node_Block);

            XmlNode node_B2 = m_xmlDoc.CreateElement("Lib_2D");
            Utility.SetAttribute(m_xmlDoc, node_B2, "name", "二维门窗块名");
            node_B2.InnerText = s2dBlockName;
            node_Block.AppendChild(node_B2);

            XmlNode node_B3 = m_xmlDoc.CreateElement("Lib_3D");
            Utility.SetAttribute(m_xmlDoc, node_B3, "name", "三维门窗块名");
            node_B3.InnerText = s3dBlockName;
            node_Block.AppendChild(node_B3);
        }
        XYZ GetRectangularWinPtIns(FamilyInstance cornerWin)
        {
            // The window must have a point location, because the cast is unconditional.
            XYZ ptIns = ((LocationPoint)cornerWin.Location).Point;
            Wall linkWall = cornerWin.Host as Wall;
            // If the host is not a wall, the raw location point is returned.
            if (null != linkWall)
            {
                LocationCurve LoC = linkWall.Location as LocationCurve;
                Curve crv = LoC.Curve;
                XYZ pB = crv.GetEndPoint(0), pE = crv.GetEndPoint(1);
                XYZ pB2 = new XYZ(pB.X, pB.Y, 0);
                XYZ pE2 = new XYZ(pE.X, pE.Y, 0);
                XYZ ptNew = new XYZ(ptIns.X, ptIns.Y, 0);
                // Distances are measured in plan, with Z dropped, and ties go to the end point.
                // For example, a window at (2,0) on a wall from (0,0) to (5,0) is 2 from the start
                // and 3 from the end, so the result becomes (0,0) with the window's own Z.
                if (ptNew.DistanceTo(pB2) < ptNew.DistanceTo(pE2))
                {
                    ptIns = new XYZ(pB.X, pB.Y, ptIns.Z);
                }
                else
                {
                    ptIns = new XYZ(pE.X, pE.Y, ptIns.Z);
                }
            }
            return ptIns;
        }
        /// <summary>
        /// Looks for a second wall that has an endpoint at the window base point and runs toward
        /// that point along the window facing direction. wallId1 is always the host wall.
        /// </summary>
        bool GetLinkWallIdForRectangularWin(Document m_doc, FamilyInstance win, ref ElementId wallId1, ref ElementId wallId2)
        {
            Wall linkWall = win.Host as Wall;
            if (null == linkWall)
            {
                return false;
            }
            LocationCurve LoC = linkWall.Location as LocationCurve;
            Autodesk.Revit.DB.Curve crv = LoC.Curve;
            XYZ pB1 = crv.GetEndPoint(0);
            XYZ pE1 = crv.GetEndPoint(1);
            // The corner's Z is replaced by the host wall's start Z. A 3D distance test then only
            // matches walls whose endpoint lies at that elevation within tol.
            XYZ oriPoint = GetRectangularWinPtIns(win);
            XYZ oriPoint2 = new XYZ(oriPoint.X, oriPoint.Y, pB1.Z);
            oriPoint = oriPoint2;
            FilteredElementCollector filter = new FilteredElementCollector(m_doc);
            filter.OfCategory(BuiltInCategory.OST_Walls)
            .OfClass(typeof(Wall));
            XYZ insOrientation = win.FacingOrientation;
            // A single tolerance, in internal units, is used for endpoint coincidence and for
            // direction equality.
            double tol = 0.001;
            foreach (Element ele in filter)
            {
                Wall linkWall2 = ele as Wall;
                if (null == linkWall2)
                {
                    continue;
                }
                LocationCurve LoC2 = linkWall2.Location as LocationCurve;
                if (null == LoC2)
                {
                    continue;
                }
                Autodesk.Revit.DB.Curve crv2 = LoC2.Curve;
                XYZ pB2 = crv2.GetEndPoint(0);
                XYZ pE2 = crv2.GetEndPoint(1);
                double dis1 = pB2.DistanceTo(oriPoint);
                double dis2 = pE2.DistanceTo(oriPoint);
                // Walls with neither endpoint at the corner are skipped.
                if (dis1 > tol && dis2 > tol)
                {
                    continue;
                }
                // The host wall itself is skipped by matching both endpoints in the same order. A
                // wall with the same endpoints reversed is not skipped here.
                if (pB1.DistanceTo(pB2) < tol && pE1.DistanceTo(pE2) < tol)
                {
                    continue;
                }
                // The direction always points from the far end toward the endpoint at the corner;
                // if both ends are near the point, the end point is used as the corner.
                XYZ tempv = pB2 - pE2;
                if (dis2 < tol)
                {
                    tempv = pE2 - pB2;
                }
                // Example: corner at (0,0,0), pB2 = (0,0,0) and pE2 = (0,5,0). dis2 is large, so
                // tempv = pB2 - pE2 = (0,-5,0), which normalizes to (0,-1,0) and matches a facing
                // of (0,-1,0).
                tempv = tempv.Normalize();
                // Two unit vectors closer than tol point in practically the same direction. An
                // opposite or perpendicular wall is rejected.
                if (tempv.DistanceTo(insOrientation) < tol)
                {
                    // The first matching wall in collector order is taken.
                    wallId1 = linkWall.Id;
                    wallId2 = linkWall2.Id;
                    return true;
                }
            }
            // With no match the caller exports nothing for this window.
            return false;
        }
    }
}
