/*
 * Converts curtain walls between an XML description and Revit walls, in both directions. Draw
 * reads the baseline, height, width and cell rows and columns from m_xml. It creates a curtain
 * wall on m_level, adds grid lines at the running sums of the cell sizes, and puts mullions on
 * them, creating mullion types from a template type when they are missing. The public GetXml goes
 * the other way: it reads a wall's baseline, arc angle and grid spacing, asks ExportXml.CutEntity
 * whether the wall must be split across levels, and writes one TCH_CURTAIN_WALL node per piece.
 * The XML element names written by the export match the paths Draw reads, so exported data can be
 * drawn again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalveFen
{
    /// <summary>
    /// Both directions share the inherited document, level and XML state: Draw works from m_xml
    /// into m_doc, and the export writes into m_xmlDoc.
    /// </summary>
    class REVIT_CurtainWall : REVIT_Entity
    {
        /// <summary>
        /// Passes the application, level and XML node to the base constructor; Draw later reads
        /// m_doc, m_level and m_xml.
        /// </summary>
        public REVIT_CurtainWall(UIApplication app, Level level,XmlNode node):base(app,level,node)
        {

        }
        /// <summary>
        /// Used on the export path, where the public GetXml assigns m_level from the exported
        /// element itself.
        /// </summary>
        public REVIT_CurtainWall()
        {

        }
        /// <summary>
        /// Linear scan of the document's mullion types with an exact, case-sensitive name
        /// comparison; the first match wins and null means no type has that name.
        /// </summary>
        private MullionType FindMullionType(string sMullionName)
        {//根据名称查找是否有同名幕墙竖梃，有则返回该类型

            MullionTypeSet setMullionType = m_doc.MullionTypes;
            foreach (MullionType mullionType in setMullionType)
            {
                if (sMullionName == mullionType.Name)
                    return mullionType;
            }

            return null;
        }

        /// <summary>
        /// Needs a mullion type named "50 x 150 mm" as a template. When it is missing, this returns
        /// null before any transaction is opened.
        /// </summary>
        private MullionType NewMullionType(string sMullionName)
        {
            string sMullionTypeName = "50 x 150 mm";
            MullionType mullionType = FindMullionType(sMullionTypeName);

            if (mullionType == null)
            {//族库中没有找到相应的竖梃族，则返回null
                return null;
            }
            // Duplicate modifies the document, so it runs in its own transaction. Revit allows
            // only one open transaction at a time, which is why Draw calls this only between its
            // own commits.
            Transaction trans = new Transaction(m_doc, "createMullion");
            trans.Start();
            MullionType mullionTypeNew = mullionType.Duplicate(sMullionName) as MullionType;
            trans.Commit();

            return mullionTypeNew;

        }

        /// <summary>
        /// Only a newly created type is sized. An existing type with the same name is returned
        /// unchanged, even if its thickness and width differ from dThick and dWidth.
        /// </summary>
        private MullionType GetMullionType(string sMullionName, double dThick, double dWidth)
        {
            //先根据名称获取幕墙竖梃类型
            MullionType mullionType = FindMullionType(sMullionName);
            if (mullionType == null)
            {//没有找到名称的类型，则新建
                mullionType = NewMullionType(sMullionName);
                //新建标记尺寸
                if (mullionType != null)
                {//找到幕墙族
                    Transaction trans = new Transaction(m_doc, "ModifyMullion");
                    trans.Start();
                    //设置竖梃宽度：调用函数参数是
                    dThick = Unit.CovertToAPI(dThick, m_doc);
                    Utility.SetPara(mullionType, BuiltInParameter.RECT_MULLION_THICK, dThick);//设置竖梃厚度
                    dWidth = Unit.CovertToAPI(dWidth, m_doc);
                    // The width is split evenly over the two sides, so a converted width of 50
                    // gives 25 to WIDTH1 and 25 to WIDTH2.
                    Utility.SetPara(mullionType, BuiltInParameter.RECT_MULLION_WIDTH1, dWidth * 0.5);
                    Utility.SetPara(mullionType, BuiltInParameter.RECT_MULLION_WIDTH2, dWidth * 0.5);
                    trans.Commit();
                }
            }

            return mullionType;
        }

        /// <summary>
        /// The steps run in a fixed order. First all XML values are read, then the wall is created
        /// and committed. Next, grid lines are added in a second transaction, the mullion types are
        /// fetched or created, and finally mullions are placed in a third transaction.
        /// </summary>
        public override void Draw()
        {
            //创建幕墙
            //1.获取基线参数
            string sValue = Utility.GetValueFromXml(m_xml, "Baseline//Start_point");
            XYZ ptS = null;
            ptS = Utility.GetptFormXml(sValue, m_doc);
            XYZ pts = new XYZ(ptS.X, ptS.Y, ptS.Z);


            sValue = Utility.GetValueFromXml(m_xml, "Baseline//End_point");
            XYZ ptE = null;
            ptE = Utility.GetptFormXml(sValue, m_doc);

            XYZ ptEnd = new XYZ(ptE.X, ptE.Y, ptE.Z);


            sValue = Utility.GetValueFromXml(m_xml, "Baseline//Central_ang");

            double dAng = System.Convert.ToDouble(sValue);

            sValue = Utility.GetValueFromXml(m_xml, "Height//Net_height");
            double dHeight = System.Convert.ToDouble(sValue);
            // Only the height is converted now. Left_Width and Right_Width stay in XML units until
            // they are used for the baseline offset.
            dHeight = Unit.CovertToAPI(dHeight, m_doc);


            sValue = Utility.GetValueFromXml(m_xml, "Width//Left_Width");
            double dLeftWidth = System.Convert.ToDouble(sValue);

            sValue = Utility.GetValueFromXml(m_xml, "Width//Right_Width");
            double dRightWidth = System.Convert.ToDouble(sValue);

            double dWidth = Unit.CovertToAPI(dLeftWidth + dRightWidth, m_doc);

            //2.竖向行数及行高
            List<double> lstCellHeight = new List<double>();
            int nCellHeight = 0;
            // Reads Cell_height1, Cell_height2 and so on until the first index that returns null.
            // If heights 1 to 3 exist and 4 does not, the list holds three converted heights; a
            // gap in the numbering ends the list early.
            while (true)
            {
                nCellHeight++;
                
                sValue = Utility.GetValueFromXml(m_xml, "Cell_grid//Cell_rows//Cell_height" + nCellHeight);
                if (sValue == null)
                    break;
                double dTemp = System.Convert.ToDouble(sValue);
                dTemp = Unit.CovertToAPI(dTemp,m_doc);
                lstCellHeight.Add(dTemp);
            }

            List<double> lstCellWidth = new List<double>();
            int nCellWidth = 0;

            // Same numbering scheme for Cell_width1, Cell_width2 and so on, also ending at the
            // first missing index.
            while (true)
            {
                nCellWidth++;               

                sValue = Utility.GetValueFromXml(m_xml, "Cell_grid//Cell_columns//Cell_width" + nCellWidth);
                if (sValue == null)
                    break;
                double dTemp = System.Convert.ToDouble(sValue);
                dTemp = Unit.CovertToAPI(dTemp,m_doc);
                lstCellWidth.Add(dTemp);
            }

            
            //1.获取墙体类型
            WallType wallType = Utility.GetWallType(m_app, "幕墙");
            // When no wall type is found under that name, Draw creates nothing and leaves m_id as
            // it was.
            if (wallType != null)
            {//获取幕墙墙体类型成功
                //2.创建建筑墙体
                Transaction trans = new Transaction(m_doc, "create");
                // WallWarningSwallower is registered as the failures preprocessor, so Revit passes
                // it the failures posted while this transaction is committed.
                FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new WallWarningSwallower());
                trans.SetFailureHandlingOptions(options);                
                trans.Start();
                // CreateArc gets the two end points and the central angle; the arc's direction is
                // whatever that helper produces.
                if (dAng > 0.001)//如果基线是圆弧绘制
                {
                    Arc baseArc = Utility.CreateArc(m_app, pts, ptEnd, dAng);
                    m_id = Wall.Create(m_doc, baseArc, wallType.Id, m_level.Id, (dHeight), 0, false, false);
                }
                else
                {//基线是直线绘制
                    Line line = Line.CreateBound(pts, ptEnd);
                    // The straight baseline is shifted by half the difference of the two side
                    // widths. With Left_Width 100 and Right_Width 60, the shift is 20 in XML units
                    // before conversion; equal widths give no shift.
                    Line lineNew = Utility.GetOffsetLine(line, Unit.CovertToAPI((dLeftWidth - dRightWidth) * 0.5, m_doc));
                    m_id = Wall.Create(m_doc, lineNew, wallType.Id, m_level.Id, (dHeight), 0, false, false);
                }

                // Wall.Create was given offset 0, so the start point's Z becomes the wall's base
                // offset above its level.
                double dTopOffset = pts.Z;
                BuiltInParameter para = BuiltInParameter.WALL_BASE_OFFSET;
                Utility.SetPara(m_id, para, dTopOffset);
                trans.Commit();

                // The first commit regenerates the document with the new wall in place. The same
                // Transaction object is then started again for the grid lines.
                trans.Start();

                CurtainGrid curtainGrid = m_id.CurtainGrid;
                //3.绘制横向分割线
                int nCount = lstCellHeight.Count();
                // Positions are built upward from the level elevation in API units. The
                // isUGridLine flag is true here, so these horizontal lines are the grid's U lines.
                double dCurHeight = m_level.Elevation;//高程值按照api单位值计算
                // n rows need only n-1 interior lines, because the last row ends at the wall top.
                // Heights 1, 2 and 3 on a start Z of z0 give lines at z0+E+1 and z0+E+3, where E
                // is the level elevation. An empty list adds none.
                for (int i = 0; i < nCount - 1; i++)
                {
                    XYZ pt = null;
                    dCurHeight = dCurHeight + lstCellHeight[i];
                    pt = new XYZ(pts.X, pts.Y, pts.Z + dCurHeight);
                   
                    curtainGrid.AddGridLine(true, pt, false);
                }

                //4.绘制纵向分割线
                //首先计算分割分割点坐标
                //从绘制的面与Z轴平面的交线，绘制纵向分割线（从第二个点开始绘制）

                //4.1.基线起始点坐标向上平移m_level.Elevation
                XYZ curS = new XYZ(pts.X, pts.Y, pts.Z + m_level.Elevation);
                XYZ curE = new XYZ(ptEnd.X, ptEnd.Y, ptEnd.Z + m_level.Elevation);

                // On an arc, each running sum of column widths is an arc length, turned into an
                // angle by dividing by the radius. With radius 10 and widths 2, 3 and 4, curS is
                // rotated by 0.2 and 0.5 rad; the last column needs no line.
                if (dAng > 0.001)
                {
                    //4.2.根据基线创建圆弧
                    Arc baseArc = Utility.CreateArc(m_app, curS, curE, dAng);

                    XYZ ptCenter = baseArc.Center;
                    //4.3.求出圆心起始向量
                    XYZ vectorStart = curS - ptCenter;


                    double dRadius = baseArc.Radius;

                    double dDeltaRadius = 0;
                    //4.4.根据纵向分割线的编号
                    nCount = lstCellWidth.Count();
                    for (int i = 0; i < nCount - 1; i++)
                    {       
                        dDeltaRadius += lstCellWidth[i];
                        double dAngle = dDeltaRadius / dRadius;
                        // A positive angle about +Z turns counterclockwise, so the points move
                        // away from curS in that sense around the arc centre.
                        Transform transform = Transform.CreateRotationAtPoint(XYZ.BasisZ, dAngle, ptCenter);

                       
                        XYZ pt = Utility.TransformPoint(curS, transform);
                        curtainGrid.AddGridLine(false, pt, false);

                    }
                    
                }
                else
                {

                    //4.3.求基线向量singleVector
                    XYZ singleVector = (curE - curS).Normalize();
                   
                    nCount = lstCellWidth.Count();
                    double dDeltaLen = 0;
                    for (int i = 0; i < nCount - 1; i++)
                    {                      
                        dDeltaLen = dDeltaLen + lstCellWidth[i];
                        XYZ pt = curS + singleVector * dDeltaLen;
                        curtainGrid.AddGridLine(false, pt, false);
                    }
                }
                trans.Commit();

                //获取竖梃布置偏移量                
                sValue = Utility.GetValueFromXml(m_xml, "Cell_grid//Mullion_offset");
                // When Mullion_offset is missing, the pair "150,50" is parsed instead; Frame_size
                // below gets the same default.
                if(sValue == null)
                {
                    sValue = "150,50";
                }
                double dh1 = 0;
                double dw1 = 0;
                Utility.GetDoubleFromString(sValue, ref dh1, ref dw1);

                //获取边框布置偏移量
                sValue = Utility.GetValueFromXml(m_xml, "Cell_grid//Frame_size");
                if (sValue == null)
                {
                    sValue = "150,50";
                }
                double dh2 = 0;
                double dw2 = 0;
                Utility.GetDoubleFromString(sValue, ref dh2, ref dw2);

                // The names are built width first. With dw1 = 50 and dh1 = 150 the name is
                // "TgMullion-50x150mm". Equal sizes therefore give equal names, so GetMullionType
                // finds and reuses the type instead of duplicating the template again.
                string sMullionTypeName = "TgMullion-" + dw1.ToString() + "x" + dh1.ToString() + "mm";
                string sMullionHoriTypeName = "TgMullion-" + dw2.ToString() + "x" + dh2.ToString() + "mm";
                //5.竖梃布置
                //5.1.获取竖梃类型，返回空则直接返回

                //粗竖梃（边框竖梃)
                MullionType mullionType = GetMullionType(sMullionHoriTypeName, dh2, dw2);

                //六/七系列主龙骨竖梃
                MullionType mullionMainKeelType = GetMullionType(sMullionTypeName, dh1, dw1);

                // The grid-line transaction is already committed, so an early return here leaves a
                // wall that has grid lines but no mullions.
                if (mullionType == null || mullionMainKeelType == null)
                {
                    return;
                }

                //5.2.获取竖向竖梃Id集合
                trans.Start();

                // U grid lines receive the frame type; V grid lines receive the main keel type.
                // Passing false for oneSegmentOnly puts the mullion on every segment of the line.
                ICollection<ElementId> idsVertGridLine = curtainGrid.GetUGridLineIds();

                foreach (ElementId id in idsVertGridLine)
                {
                   
                    CurtainGridLine cygl = m_doc.GetElement(id) as CurtainGridLine;
                    cygl.AddMullions(cygl.AllSegmentCurves[0], mullionType, false);
                }

                //5.3.获取横向竖梃Id集合
                ICollection<ElementId> idsHorizGridLine = curtainGrid.GetVGridLineIds();
                foreach (ElementId id in idsHorizGridLine)
                {

                    CurtainGridLine cygl = m_doc.GetElement(id) as CurtainGridLine;
                    cygl.AddMullions(cygl.AllSegmentCurves[0], mullionMainKeelType, false);
                }
                trans.Commit();
            }
        }

        /// <summary>
        /// Elements that are not walls are ignored. m_level is set from the element's own level
        /// because the unsplit export path looks up its XML node with it.
        /// </summary>
        public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            Wall wallCurtain = ent as Wall;

            if (wallCurtain != null)
            {
                m_level = ent.Document.GetElement(ent.LevelId) as Level;
                GetXml(wallCurtain, ref xmlData);
            }
        }
        /// <summary>
        /// Elevations are measured from the base-constraint level plus the base offset. CutEntity
        /// receives the bottom and top elevations and decides whether the wall spans more than one
        /// level.
        /// </summary>
        private void GetXml(Wall curtainWall,ref LevelEnityXmlData xmlData)
        {
            double dBottomEle = GetBottomElevation(curtainWall);
            double dTopEle = GetTopElevation(curtainWall);
            CutEntityInfo cutInfo = new CutEntityInfo();
            {
                cutInfo.dBottomElevation = dBottomEle;
                cutInfo.dTopElevation = dTopEle;
            }
            // When CutEntity returns true, cutInfo.lstLevels and cutInfo.lstHeight are read as
            // parallel lists, holding one level and one piece height per index.
            if (ExportXml.CutEntity(ref cutInfo))
            {//需要切分处理
               //获取基线参数
                XYZ ptS = XYZ.Zero;
                XYZ ptE = XYZ.Zero;
                double dAngle = 0;
                bool bAngle = GetPoints(curtainWall, ref ptS, ref ptE, ref dAngle);               
                //求出分割线的起始点，以及长度
                List<double> lstWidth = new List<double>();
                List<double> lstHeight = new List<double>();

                // The lists are passed in the order (lstHeight, lstWidth) into parameters named
                // (lstWidth, lstHeight). As a result, lstWidth here receives the vertical segment
                // lengths, which is why its running sums are compared with the cut heights below.
                GetGridWidthHeight(curtainWall, ref lstHeight, ref lstWidth);

                if (bAngle)
                {
                    // GetPoints swapped the ends of a clockwise arc, so the horizontal spans are
                    // reversed to start from the new start point.
                    lstHeight.Reverse();
                }

                double dOffset = 0;
                // lstV holds running sums of the vertical spans. Spans 3, 3 and 4 give 3, 6 and
                // 10.
                List<double> lstV = new List<double>();
                int nCount = lstWidth.Count();
                for (int i = 0;i< nCount;i++)
                {
                    dOffset = dOffset + lstWidth[i];
                    lstV.Add(dOffset);
                }

                int nCutCount = cutInfo.lstLevels.Count;
                double dTempHeight = 0;


                // Each running cut height is inserted as a breakpoint unless a value lies within
                // 0.001 of it. Cuts of 4 and 6 against 3, 6 and 10 insert 4, giving 3, 4, 6 and
                // 10, while the sum 10 already exists. A sum above every entry is not added.
                for (int i = 0; i < nCutCount; i++)
                {                    
                    dTempHeight = dTempHeight + cutInfo.lstHeight[i];
                    nCount = lstV.Count;
                    for (int j = 0; j < nCount; j++)
                    {
                        if (System.Math.Abs(dTempHeight - lstV[j]) < 0.001)
                        {
                            break;
                        }
                        else if (dTempHeight < lstV[j])
                        {
                            lstV.Insert(j, dTempHeight);
                            break;
                        }
                    }                   
                }

                //获取底部偏移
                double dOffSetBottom = 0;
                double dHeight = 0;
                dTempHeight = 0;
                // For each level piece, an XML node is requested. A null node means the wall was
                // already exported for that level; dTempHeight still advances so later pieces keep
                // their place.
                for (int i = 0; i < nCutCount; i++)
                {

                    dHeight = cutInfo.lstHeight[i];
                    XmlNode xmlNode = ExportXml.GetEnitySpecialXml(ref xmlData, cutInfo.lstLevels[i], curtainWall);

                    if (xmlNode == null)
                    {//重复存在对象的情况下，仅导出一次
                        dTempHeight += dHeight;
                        continue;
                    }

                    List<double> lstTempV = new List<double>();
                    nCount = lstV.Count;
                    // The first piece takes the differences from 0 up to the breakpoint equal to
                    // its own height. With 3, 4, 6, 10 and a height of 4, this gives 3 and 1.
                    if (i == 0)
                    {
                        for (int j = 0; j < nCount; j++)
                        {
                            if (j == 0)
                            {
                                lstTempV.Add(lstV[j]);
                            }
                            else
                            {
                                lstTempV.Add(lstV[j] - lstV[j - 1]);
                            }
                            if (System.Math.Abs(dHeight - lstV[j]) < 0.001)
                                break;                            
                        }
                    }
                    else
                    {
                        // Later pieces first find the breakpoint at their start height, then take
                        // the differences up to the breakpoint at their top. With a start of 4 and
                        // a height of 6, this gives 6-4=2 and 10-6=4, stopping at 10.
                        int nStartIndex = -1;
                        for(int j = 0;j<nCount;j++)
                        {                           
                            if(System.Math.Abs(dTempHeight-lstV[j])<0.001)
                            {
                                nStartIndex = j;
                                break;
                            }
                        }
                        
                        for (int j = nStartIndex; j < nCount;j++)
                        {                            
                            if(System.Math.Abs(dTempHeight+dHeight-lstV[j])<0.001)
                            {
                                break;
                            }                            
                            lstTempV.Add(lstV[j+1]-lstV[j]);                            
                        }
                                              
                    }

                    // Each piece is written with a bottom offset of 0 and its own height. The
                    // piece's vertical spans go in the row slot and the horizontal spans in the
                    // column slot.
                    GetXml(curtainWall, curtainWall.Id, ptS, ptE, dAngle,dHeight, dOffSetBottom, lstTempV, lstHeight, xmlNode);
                    dTempHeight = dTempHeight+dHeight;
                }

            }
            else
            {//纵向分割线影响。需要移动

                // The unsplit wall is written once under m_level; a null node means it is already
                // present.
                XmlNode xmlNode = ExportXml.GetEnitySpecialXml(ref xmlData, m_level, curtainWall);

                if (xmlNode == null)
                {//重复存在对象的情况下，仅导出一次
                    return;
                }
                //获取基线参数
                XYZ ptS = XYZ.Zero;
                XYZ ptE = XYZ.Zero;
                double dAngle = 0;
                bool bAngle = GetPoints(curtainWall, ref ptS, ref ptE, ref dAngle);

                //求出分割线的起始点，以及长度
                List<double> lstWidth = new List<double>();
                List<double> lstHeight = new List<double>();

                GetGridWidthHeight(curtainWall, ref lstHeight, ref lstWidth);

                if (bAngle)
                {
                    lstHeight.Reverse();
                }

                // The bottom offset and height come straight from the wall parameters, not from a
                // cut.
                double dOffSetBottom = GetBottomOffset(curtainWall);    
                double dHeight = GetHeight(curtainWall);
                GetXml(curtainWall, curtainWall.Id, ptS, ptE, dAngle,dHeight, dOffSetBottom, lstWidth, lstHeight, xmlNode);
            }
                    
        }
        /// <summary>
        /// Values are converted back from API units, and the element names mirror the paths Draw
        /// reads, such as Baseline/Start_point and Cell_grid/Cell_rows/Cell_height1. The node is
        /// appended to xmlEntities only at the end, once it is complete.
        /// </summary>
        private void GetXml(Wall curtainWall, ElementId id, XYZ ptS, XYZ ptE, double dAngle,double dHeight, double dOffset,
            List<double> lstU, List<double> lstV, XmlNode xmlEntities)
        {

            XmlNode xmlCurtainWall = m_xmlDoc.CreateElement("TCH_CURTAIN_WALL");
            Utility.SetAttribute(m_xmlDoc, xmlCurtainWall, "name", "幕墙");
            
            //1.object_ID
            XmlNode xmlObjId = m_xmlDoc.CreateElement("Object_ID");
            Utility.SetAttribute(m_xmlDoc, xmlObjId, "name", "对象编号");
            xmlObjId.InnerText = id.ToString();
            xmlCurtainWall.AppendChild(xmlObjId);
            //2.Width
            double dWidth = Unit.CovertFromAPI(m_doc, curtainWall.Width);

            XmlNode xmlWidth = m_xmlDoc.CreateElement("Width");
            Utility.SetAttribute(m_xmlDoc, xmlWidth, "name", "墙体宽度参数");
            xmlCurtainWall.AppendChild(xmlWidth);

            // The wall width is split evenly, so Draw's left-minus-right baseline shift is zero on
            // re-import. A width of 200 gives 100 per side.
            double dLeftW = dWidth * 0.5;
            XmlNode xmlLeftW = m_xmlDoc.CreateElement("Left_Width");
            Utility.SetAttribute(m_xmlDoc, xmlLeftW, "name", "墙体左宽");
            Utility.SetContent(xmlLeftW, dLeftW.ToString());
            xmlWidth.AppendChild(xmlLeftW);

            double dRightW = dLeftW;
            XmlNode xmlRightW = m_xmlDoc.CreateElement("Right_Width");
            Utility.SetAttribute(m_xmlDoc, xmlRightW, "name", "墙体右宽");
            Utility.SetContent(xmlRightW, dRightW.ToString());
            xmlWidth.AppendChild(xmlRightW);

            //3.Height
            dHeight = Unit.CovertFromAPI(m_doc, dHeight);

            XmlNode xmlHeight = m_xmlDoc.CreateElement("Height");
            Utility.SetAttribute(m_xmlDoc, xmlHeight, "name", "墙体高度参数");
            xmlCurtainWall.AppendChild(xmlHeight);


            XmlNode xmlNetHeight = m_xmlDoc.CreateElement("Net_height");
            Utility.SetAttribute(m_xmlDoc, xmlNetHeight, "name", "墙体高");
            Utility.SetContent(xmlNetHeight, dHeight.ToString());
            xmlHeight.AppendChild(xmlNetHeight);

            //4.Baseline
            //4.1.起点，终点，圆心角
            XmlNode xmlBaseLine = m_xmlDoc.CreateElement("Baseline");
            Utility.SetAttribute(m_xmlDoc, xmlBaseLine, "name", "基线参数");           
            xmlCurtainWall.AppendChild(xmlBaseLine);

            // Both points take dOffset as Z, because Draw turns the start point's Z into the base
            // offset.
            ptS = new XYZ(ptS.X, ptS.Y, dOffset);
            ptS = Unit.CovertFromAPI(m_doc, ptS);

            XmlNode xmlStartPoint = m_xmlDoc.CreateElement("Start_point");
            Utility.SetAttribute(m_xmlDoc, xmlStartPoint, "name", "起始点");
            Utility.SetContent(xmlStartPoint, Utility.XYZtoString(ptS));           
            xmlBaseLine.AppendChild(xmlStartPoint);

            ptE = new XYZ(ptE.X, ptE.Y, dOffset);
            ptE = Unit.CovertFromAPI(m_doc, ptE);
            XmlNode xmlEndPoint = m_xmlDoc.CreateElement("End_point");
            Utility.SetAttribute(m_xmlDoc, xmlEndPoint, "name", "结束点");
            Utility.SetContent(xmlEndPoint, Utility.XYZtoString(ptE));            
            xmlBaseLine.AppendChild(xmlEndPoint);

            XmlNode xmlAngEle = m_xmlDoc.CreateElement("Central_ang");
            Utility.SetAttribute(m_xmlDoc, xmlAngEle, "name", "圆心角");
            // The angle is written without conversion, as returned by GetPoints. Draw treats any
            // value above 0.001 as an arc.
            Utility.SetContent(xmlAngEle, dAngle.ToString());
            xmlBaseLine.AppendChild(xmlAngEle);

           
            XmlNode xmlCellGrid = m_xmlDoc.CreateElement("Cell_grid");
            Utility.SetAttribute(m_xmlDoc, xmlCellGrid, "name", "幕墙分格参数");
            xmlCurtainWall.AppendChild(xmlCellGrid);

            XmlNode xmlCelRow = m_xmlDoc.CreateElement("Cell_rows");  
            Utility.SetAttribute(m_xmlDoc, xmlCelRow, "name", "竖向行数");
            
            xmlCellGrid.AppendChild(xmlCelRow);

            // The node text is the count followed by a newline, and the numbered children follow
            // it. The numbering starts at 1 with no gaps, which Draw's reading loop requires.
            xmlCelRow.InnerText = lstU.Count.ToString() + "\n";

            int nTemp = 1;
            foreach (double p in lstU)
            {
                double pLen = (double)p;
                double pLenNew = Unit.CovertFromAPI(m_doc, pLen);
                string sName = "Cell_height";
                sName = sName + nTemp;
                nTemp++;
                
                XmlNode xmlCellRowHeight = m_xmlDoc.CreateElement(sName);
                Utility.SetAttribute(m_xmlDoc, xmlCellRowHeight, "name", "竖向行高");
                xmlCellRowHeight.InnerText = pLenNew.ToString();                
                xmlCelRow.AppendChild(xmlCellRowHeight);
            }

            XmlNode xmlCelCol = m_xmlDoc.CreateElement("Cell_columns");
            Utility.SetAttribute(m_xmlDoc, xmlCelCol, "name", "横向列数");
            xmlCellGrid.AppendChild(xmlCelCol);

            xmlCelCol.InnerText = lstV.Count.ToString() + "\n";

            nTemp = 1;
            foreach (double p in lstV)
            {
                double pLen = (double)p;
                double pLenNew = Unit.CovertFromAPI(m_doc, pLen);

                pLenNew = Unit.CovertFromAPI(m_doc, pLen);

                string sName = "Cell_width";
                sName = sName + nTemp;
                nTemp++;

                XmlNode xmlCellColWidth = m_xmlDoc.CreateElement(sName);
                Utility.SetAttribute(m_xmlDoc, xmlCellColWidth, "name", "横向列宽");
                xmlCellColWidth.InnerText = pLenNew.ToString();                
                xmlCelCol.AppendChild(xmlCellColWidth);
            }
            
            xmlEntities.AppendChild(xmlCurtainWall);
        }

        //获取幕墙底部高程，top_offset+level->elevation
        private double GetBottomElevation(Wall wall)
        {
            //1.先获取level
            ElementId idLevel = null;
            // Bottom elevation is the base-constraint level's elevation plus WALL_BASE_OFFSET. A
            // level at 3.0 with an offset of 0.5 gives 3.5.
            Utility.GetPara(wall, BuiltInParameter.WALL_BASE_CONSTRAINT, ref idLevel);
            Level level = m_doc.GetElement(idLevel) as Level;
            return level.Elevation + GetBottomOffset(wall);
        }
        private double GetTopElevation(Wall wall)
        {            
            // The top adds the WALL_USER_HEIGHT_PARAM height to the bottom elevation.
            return GetHeight(wall) + GetBottomElevation(wall);
        }

        //获取底部标高 
        private double GetBottomOffset(Wall wall)
        {           
            double dOffset = 0;
            BuiltInParameter para = BuiltInParameter.WALL_BASE_OFFSET;
            Utility.GetPara(wall, para, ref dOffset);
            return dOffset;
        }
        //获取幕墙基线的参数
        private bool GetPoints(Wall curtainWall,ref XYZ ptS,ref XYZ ptE, ref double dAngle)
        {
            Level level = curtainWall.Document.GetElement(curtainWall.LevelId) as Level;
            double elev = level.Elevation;
            // The ends come from the wall's location curve. For a straight wall they are returned
            // as found, with angle 0 and no swap.
            LocationCurve crv = curtainWall.Location as LocationCurve;
            Curve curve = crv.Curve;

            ptS = curve.GetEndPoint(0);
            ptE = curve.GetEndPoint(1);
            dAngle = 0;//圆心角            
            bool bAngle = false;//是否翻转标志
            if(curve as Arc != null)
            {
                Arc arc = curve as Arc;                
                XYZ pArcCenter = arc.Center;
                XYZ mid = arc.Evaluate(0.5, true);
                double bc = mid.DistanceTo(pArcCenter);
                double be = ptE.DistanceTo(pArcCenter);
                double e = mid.DistanceTo(ptE);
                // Law of cosines on the triangle formed by the centre, the arc midpoint and the
                // end point, with both radii equal, gives half the central angle. Doubling it
                // gives the full angle, which lies between 0 and 2π.
                dAngle = System.Math.Acos((bc * bc + be * be - e * e) / (2 * bc * be));
                dAngle = dAngle * 2;
                XYZ arcVecStart = mid - pArcCenter;
                XYZ arcVecEnd = ptE - pArcCenter;
                // AngleOnPlaneTo measures counterclockwise about +Z from the midpoint to the end.
                // For a counterclockwise arc this is half the angle, so the doubled value matches
                // dAngle. For a clockwise arc it is 2π minus half the angle, so the values differ
                // and the ends are swapped. The exported start-to-end direction therefore runs
                // counterclockwise, the sense in which Draw rotates its points.
                double dAngTemp = arcVecStart.AngleOnPlaneTo(arcVecEnd, XYZ.BasisZ) * 2;
                //判断圆弧方向，比对当前方向和存储的结束终点方向
                if (System.Math.Abs(dAngle - dAngTemp) > 0.001)
                {
                    XYZ ptTemp = ptE;
                    ptE = ptS;
                    ptS = ptTemp;
                    bAngle = true;
                }
            }
            // True tells callers the ends were swapped, so they reverse the horizontal spans to
            // match.
            return bAngle;
        }
        


        //根据切分后的节点，修改分格线的起始点，获取竖向行和横向列宽
        private void GetGridWidthHeight(Wall wall, ref List<double> lstWidth, ref List<double> lstHeight)
        {
            // Both lists are cleared first, so the caller's contents are replaced rather than
            // extended.
            lstHeight.Clear();
            lstWidth.Clear();

            CurtainGrid curtainGrid = wall.CurtainGrid;
            ICollection<ElementId> idsU = curtainGrid.GetUGridLineIds();
            ICollection<ElementId> idsV = curtainGrid.GetVGridLineIds();

            int nUCount = idsU.Count;
            int nVCount = idsV.Count;
            // With lines in both directions, only the first U line and the first V line in each
            // collection are measured. Their segment lengths, split where crossing lines cut them,
            // become the two spacing lists.
            if (nUCount > 0 && nVCount > 0)
            {//都不为零
                foreach (ElementId id in idsU)
                {
                    CurtainGridLine cygl = m_doc.GetElement(id) as CurtainGridLine;
                    CurveArray curveArrary = cygl.AllSegmentCurves;
                    int nSize = curveArrary.Size;
                    for(int i = 0;i<nSize;i++)
                    {
                        Curve curve = curveArrary[i];
                        lstWidth.Add(curve.Length);
                    }
                    break;
                }

                foreach (ElementId id in idsV)
                {
                    CurtainGridLine cygl = m_doc.GetElement(id) as CurtainGridLine;
                    CurveArray curveArrary = cygl.AllSegmentCurves;
                    int nSize = curveArrary.Size;
                    for (int i = 0; i < nSize; i++)
                    {
                        Curve curve = curveArrary[i];
                        lstHeight.Add(curve.Length);
                    }
                    break;
                }
            }
            else if(nUCount >0 && nVCount == 0)
            {
                double dBottom = GetButtomEle(wall);
                double dTop = GetTopEle(wall);

                List<double> lstV = new List<double>();
                lstV.Add(dTop);

                foreach (ElementId id in idsU)
                {
                    CurtainGridLine cygl = m_doc.GetElement(id) as CurtainGridLine;

                    Curve line = cygl.FullCurve;
                    XYZ pt = line.GetEndPoint(0);
                    lstV.Add(pt.Z);
                    if (lstWidth.Count == 0)
                    {
                        lstWidth.Add(line.Length);
                    }
                }

                //对横向列排序
                lstV.Sort();
                foreach (double p in lstV)
                {
                    double pZ = (double)p;
                    lstHeight.Add(pZ - dBottom);
                    dBottom = pZ;
                }
            }
            else if (nUCount == 0 && nVCount > 0)
            {
                List<XYZ> lstV = new List<XYZ>();

                foreach (ElementId id in idsV)
                {
                    CurtainGridLine cygl = m_doc.GetElement(id) as CurtainGridLine;

                    Line line = cygl.FullCurve as Line;
                    XYZ pt = line.GetEndPoint(0);
                    lstV.Add(new XYZ(pt.X, pt.Y, 0));
                }

                XYZ pt1 = XYZ.Zero;
                XYZ pt2 = XYZ.Zero;
                GetXYZ(wall, ref pt1, ref pt2);

                lstV.Add(new XYZ(pt2.X, pt2.Y, 0));

                pt1 = new XYZ(pt1.X, pt1.Y, 0);
                Dictionary<double, XYZ> dicTemp = new Dictionary<double, XYZ>();
                //根据起点对列的点坐标排序
                List<double> lstSortDouble = new List<double>();
                int nCount = lstV.Count;
                for (int i = 0; i < nCount; i++)
                {
                    XYZ p = lstV[i];
                    double dLen = pt1.DistanceTo(p);
                    dicTemp.Add(dLen, p);
                    lstSortDouble.Add(dLen);
                }

                lstSortDouble.Sort();

                foreach (double p in lstSortDouble)
                {
                    double dLen = (double)p;
                    XYZ pt = dicTemp[dLen];
                    lstWidth.Add(pt1.DistanceTo(pt));
                    pt1 = pt;
                }

                double dBottom = GetButtomEle(wall);
                double dTop = GetTopEle(wall);
                lstHeight.Add(dTop - dBottom);
            }
            else
            {
                // With no grid lines, the wall is one cell: its full height, and the straight
                // distance between the baseline ends.
                double dBottom = GetButtomEle(wall);
                double dTop = GetTopEle(wall);

                lstHeight.Add(dTop - dBottom);

                XYZ pt1 = XYZ.Zero;
                XYZ pt2 = XYZ.Zero;
                GetXYZ(wall,ref pt1,ref pt2);
                lstWidth.Add(pt1.DistanceTo(pt2));
            }
        }

        private void GetXYZ(Wall wall, ref XYZ ptS, ref XYZ ptE)
        {
            // Returns the location curve's ends as stored, without the arc-direction swap that
            // GetPoints applies.
            LocationCurve crv = wall.Location as LocationCurve;
            Curve curve = crv.Curve;

            ptS = curve.GetEndPoint(0);
            ptE = curve.GetEndPoint(1);

        }

        //获取底部标高
        private double GetButtomEle(Wall wall)
        {
            // The bottom is taken as the Z of the location curve's start point.
            XYZ ptS = XYZ.Zero;
            XYZ ptE = XYZ.Zero;

            GetXYZ(wall, ref ptS, ref ptE);
            return ptS.Z;
        }

        //获取顶部标高
        private double GetTopEle(Wall wall)
        {
            // The top adds the user height parameter to that bottom Z.
            return GetButtomEle(wall)+GetHeight(wall);
        }

        //获取幕墙高度
        private double GetHeight(Wall wall)
        {           
            double dHeight = 0;
            // The height is read from the WALL_USER_HEIGHT_PARAM parameter.
            BuiltInParameter para = BuiltInParameter.WALL_USER_HEIGHT_PARAM;
            Utility.GetPara(wall, para, ref dHeight);
            return dHeight;
        }
    }
}
