/*
 * Exports the active Revit document to a .tgl file. SaveXml asks for floors and a target file,
 * then builds an XmlDocument with a floor table and an entity table, passes it through
 * Utility.Xml2Tgl and writes the result. The static fields hold the document, application, XML
 * document and chosen floors for one export, so SaveXml must set them before GetLevelXml,
 * GetLevelEntity and the per-element writers run. Each element is written by a REVIT_Entity from
 * EntityFactory. The public helpers keep shared flange, sprinkler, family-info and
 * temporary-element lists, and CleanTempElement deletes or clears most of them once the file is
 * saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;


namespace JalveFen
{
    /// <summary>
    /// Every member is static, so all exports share this state. Values from one run stay until
    /// SaveXml overwrites them or CleanTempElement clears them.
    /// </summary>
    internal static class ExportXml
    {
        /// <summary>
        /// AddFamilyInfo keeps this list unique by element id. CleanTempElement does not clear it,
        /// so its entries persist from one export to the next.
        /// </summary>
        private static List<FamilayInfo> m_lstFamilyInfo = new List<FamilayInfo>();    //图元
        /// <summary>
        /// Set by SaveXml and handed to every REVIT_Entity in GetEntityXml.
        /// </summary>
        private static Autodesk.Revit.UI.UIApplication m_app { get; set; }          //UI的应用

        /// <summary>
        /// Set by SaveXml before any table is built. GetLevelXml uses it for unit conversion, and
        /// CutEntity uses it to read the document's levels.
        /// </summary>
        private static Autodesk.Revit.DB.Document m_doc { get; set; }               //当前的RevitDoc
        /// <summary>
        /// Every node-creating helper here calls CreateElement on this document, so those helpers
        /// can only run after SaveXml assigns it.
        /// </summary>
        private static System.Xml.XmlDocument m_xmlDoc { get; set; }
        /// <summary>
        /// Holds the FloorData entries returned by the dialog. Each entry supplies its levels
        /// (lstLevels), floor numbers (lstFloorNum) and floor height (dFloorHeight).
        /// </summary>
        private static ArrayList m_lstFloors {get;set;}

        /// <summary>
        /// CleanTempElement resets this to null after an export.
        /// </summary>
        private static List<BLOCKNODE> m_lstOpening;

        /// <summary>
        /// Holds elements created during the export. CleanTempElement deletes them from the
        /// document once the file is written.
        /// </summary>
        private static List<Element> m_lstTempElement = new List<Element>();
        /// <summary>
        /// Holds flange positions, matched with IsAlmostEqualTo instead of exact equality.
        /// </summary>
        private static List<XYZ> m_lstFlange = new List<XYZ>();                         // 法兰
        /// <summary>
        /// Stores each sprinkler pair once, with the smaller id as key and the larger as value.
        /// </summary>
        private static Dictionary<ElementId, ElementId> m_dictSprinkler = new Dictionary<ElementId, ElementId>();

        /// <summary>
        /// Uses a linear lookup, so adding a second info with an id already present is silently
        /// ignored and the first one is kept.
        /// </summary>
        public static void AddFamilyInfo(FamilayInfo info)
        {
            FamilayInfo f = GetFamilyInfo(info.id);
            if (f != null)
                return;
            m_lstFamilyInfo.Add(info);
        }

        /// <summary>
        /// Returns the first entry whose id matches, or null when there is none.
        /// </summary>
        public static FamilayInfo GetFamilyInfo(ElementId id)
        {
            foreach (FamilayInfo info in m_lstFamilyInfo)
            {
                if (info.id != id)
                    continue;
                return info;
            }

            return null;
        }

        /// <summary>
        /// 查找法兰
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static bool FindFlange(XYZ pt)
        {
            // Points are matched within the default tolerance of IsAlmostEqualTo.
            if (m_lstFlange.Exists(p => p.IsAlmostEqualTo(pt)))
                return true;

            return false;
        }


        /// <summary>
        /// 添加法兰
        /// </summary>
        /// <param name="pt"></param>
        public static void AddFlange(XYZ pt)
        {
            // Uses the same tolerance as FindFlange, so a point close to one already stored is
            // dropped rather than added.
            if (m_lstFlange.Exists(p => p.IsAlmostEqualTo(pt)))
                return;
            m_lstFlange.Add(pt);
        }

        /// <summary>
        /// Orders the pair so that (7, 3) and (3, 7) are both stored as key 3 with value 7.
        /// Dictionary.Add throws ArgumentException if the smaller id is already a key, and that
        /// includes adding the same pair twice.
        /// </summary>
        public static void AddUpDownSprinkler(ElementId id1, ElementId id2)
        {
            if (id1 > id2)
                m_dictSprinkler.Add(id2, id1);
            else
                m_dictSprinkler.Add(id1, id2);
        }

        public static bool IsUpDownSprinkler(ElementId id)
        {
            // Checks both keys and values, so either member of a pair matches. The Values check is
            // a linear scan.
            if (m_dictSprinkler.Keys.Contains(id) || m_dictSprinkler.Values.Contains(id))
                return true;
            return false;
        }
        /// <summary>
        /// 查找符号文件
        /// </summary>
        /// <param name="familyFileName">符号文件名称</param>
        /// <param name="path">搜索路径</param>
        /// <returns></returns>
        public static string FindFamilySymbolFile(string familyFileName, string path )
        {   
            // Searches depth-first. It tests the file directly in path before recursing into
            // subdirectories in the order GetDirectories returns them, and the first match wins. A
            // path that does not exist yields null.
            if(Directory.Exists(path))
            {
                if(File.Exists(path + "\\" + familyFileName))
                {
                    return path + "\\" + familyFileName;
                }

                string[] dirs = Directory.GetDirectories(path);

                foreach(string dir in dirs)
                {
                    string strPath =  FindFamilySymbolFile(familyFileName, dir);
                    if(strPath != null)
                        return strPath;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the 2D and 3D block names for a door or window family. With bFindPath it
        /// derives the type and style from the folder holding the .rfa file. Otherwise it takes
        /// them from the name itself: for "窗-ABC" the type is "窗" and the style is "ABC", because
        /// the second character is skipped.
        /// </summary>
        public static bool FindOpeningBlock(string sOpeningFamilyName, ref string sBlk2dName, ref string sBlk3dName, bool bFindPath = true)
        {
            string sPath = null;
            string sWDType = null;
            //转化为type类型
            if (bFindPath)
            {
                // Returns null when the family file is not found under the door/window library
                // folder. The null-conditional keeps that null, which leads to the false return
                // below. Separators are normalized to backslashes so the IndexOf and LastIndexOf
                // calls that follow work.
                sPath = ExportXml.FindFamilySymbolFile(sOpeningFamilyName + ".rfa", ValdeFen.TgUtility.GetTgFamilyPath() + "\\建筑\\门窗")?.Replace(Path.DirectorySeparatorChar, '\\');
                if (sPath != null)
                {
                    // The type comes from the subfolder the file lives in. A file outside both the
                    // door and window subfolders is rejected.
                    if (sPath.IndexOf("\\建筑\\门窗\\门\\") != -1)
                        sWDType = "门";
                    else if (sPath.IndexOf("\\建筑\\门窗\\窗\\") != -1)
                        sWDType = "窗";
                    else
                        return false;

                    // Strips the file name and keeps only the parent folder's name. For example,
                    // …\门窗\门\单扇\X.rfa becomes …\门窗\门\单扇 and then "单扇", which the check below turns
                    // into "平开门单扇".
                    int idx = sPath.LastIndexOf("\\");
                    sPath = sPath.Substring(0, idx);

                    idx = sPath.LastIndexOf("\\");
                    sPath = sPath.Substring(idx + 1);

                    if (sPath == "单扇" || sPath == "双扇")
                    {
                        sPath = "平开门" + sPath;
                    }
                }
                else
                    return false;
            }
            else
            {
                // Substring throws ArgumentOutOfRangeException if the name is shorter than two
                // characters.
                sWDType = sOpeningFamilyName.Substring(0, 1);
                sPath = sOpeningFamilyName.Substring(2, sOpeningFamilyName.Length - 2);
            }


            // These are the default values passed to the ini lookups. For a type that is neither
            // window nor door they stay empty.
            string sID = "";
            string sID2 = "";
            if (sWDType.CompareTo("窗") == 0)
            {
                sID = "$WinLib2D$00000001";
                sID2 = "$WDLib3D$00000012";
            }
            else if (sWDType.CompareTo("门") == 0)
            {
                sID = "$DorLib2D$00000001";
                sID2 = "$WDLib3D$00000106";
            }

            // The ini section is the type, and the keys are the style plus "2D" or "3D". The
            // method returns true only when both lookups report success. Because &&
            // short-circuits, the 3D lookup is skipped if the 2D one fails.
            if (Utility.GetValueFromIni(sWDType, sPath + "2D", sID, ref sBlk2dName)
                && Utility.GetValueFromIni(sWDType, sPath + "3D", sID2, ref sBlk3dName))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 保存成xml
        /// </summary>
        public static void SaveXml(ExternalCommandData cmdData)
        {
           UIApplication uiApp = cmdData.Application;
           Autodesk.Revit.DB.Document curDoc = cmdData.Application.ActiveUIDocument.Document;
           ExportXmlForm frmExportXml = new ExportXmlForm(curDoc);
           frmExportXml.StartPosition = FormStartPosition.CenterScreen;
           // Cancel ends the command before any state is touched, so the static fields keep their
           // previous values.
           DialogResult dlgResult = frmExportXml.ShowDialog();
           if (dlgResult == DialogResult.Cancel)
           {
               return;
           }
            
           // With no floors chosen, the method returns before the save dialog is shown.
           m_lstFloors = frmExportXml.GetFloorInfo();
           if (m_lstFloors.Count == 0)
            return;
            
        
           SaveFileDialog dlgOpenFile = new SaveFileDialog();
           dlgOpenFile.Filter = "tgl文件 (*.tgl)|*.tgl;";
           dlgOpenFile.RestoreDirectory = true;
           // Suggests the project name as the default file name by dropping the folder and the
           // last four characters, so "C:\p\Tower.rvt" becomes "Tower.tgl". An empty PathName
           // leaves no default.
           string path = curDoc.PathName;
           if (path.Count() > 0)
           {
               int idx = path.LastIndexOf('\\');
               if (idx != -1)
               {
                   string n1 = path.Substring(idx + 1);
                   string n2 = n1.Substring(0, n1.Count() - 4);

                   dlgOpenFile.FileName = n2 + ".tgl";
               }
           }
            
           DialogResult result = dlgOpenFile.ShowDialog();
            
            if (result == DialogResult.OK)
            {
                string tgl = dlgOpenFile.FileName.ToString();

                //设置当前的doc
                m_doc = curDoc;
                // Both fields must be set before the table builders below run, because those
                // builders read them instead of taking parameters.
                m_app = uiApp;
            
                // This deduplicated list fixes the 1-based collection index of every level. The
                // floor table and the entity table both rely on this same order.
                ArrayList lstLevels = GetExportLevels();


                XmlDocument xmlDoc = new XmlDocument();
                m_xmlDoc = xmlDoc;
                xmlDoc.CreateXmlDeclaration("1.0", "GB2312", "yes");

                // All children are attached to the root before the root itself is appended to the
                // document.
                XmlNode rootNode = xmlDoc.CreateElement("Tangent_obj_data");
                XmlAttribute aec = xmlDoc.CreateAttribute("name");
                aec.Value = "天正对象接口";
                rootNode.Attributes.Append(aec);
                aec = xmlDoc.CreateAttribute("comment");
                aec.Value = "示例公司版权所有";
                rootNode.Attributes.Append(aec);

                XmlNode projNode = xmlDoc.CreateElement("Project_name");
                aec = xmlDoc.CreateAttribute("name");
                aec.Value = "工程项目名称";
                projNode.Attributes.Append(aec);
                aec = xmlDoc.CreateAttribute("comment");
                aec.Value = "11";
                projNode.Attributes.Append(aec);
                rootNode.AppendChild(projNode);

               
                XmlNode floorTableNode = xmlDoc.CreateElement("Floor_Table");
                aec = xmlDoc.CreateAttribute("name");
                aec.Value = "楼层范围";
                floorTableNode.Attributes.Append(aec);

                //添加楼层动态表
                GetLevelXml(lstLevels, floorTableNode);
                rootNode.AppendChild(floorTableNode);


                XmlNode entityTableNode = xmlDoc.CreateElement("Entity_Table");
                aec = xmlDoc.CreateAttribute("name");
                aec.Value = "实体区域";
                entityTableNode.Attributes.Append(aec);
                // Creates one Entity_Collection per level in lstLevels, then writes every element
                // into the collections.
                GetLevelEntity(lstLevels, entityTableNode);
                rootNode.AppendChild(entityTableNode);

                xmlDoc.AppendChild(rootNode);
                // 解析Xml
                string strTmp = Utility.Xml2Tgl(xmlDoc);
                Utility.SaveFile(tgl, strTmp, FileMode.Create);

                //清除创建的临时图元，如视图剖面、执行sweeps的临时图元等
                CleanTempElement();

            }
        }
        /// <summary>
        /// 获取楼层
        /// </summary>
        /// <returns></returns>
        private static ArrayList GetExportLevels()
        {
            // Merges the levels of all chosen floors in first-seen order, skipping repeated ids.
            // For example, floors with [L1, L2] and [L2, L3] give [L1, L2, L3].
            ArrayList lstLevels = new ArrayList();
            ArrayList lstTmp = new ArrayList();
            foreach(FloorData d in m_lstFloors)
            {
                ArrayList lstLevelTmp = d.lstLevels;
                foreach (Level level in lstLevelTmp)
                {
                    ElementId id = level.Id;
                    if (lstTmp.IndexOf(id.IntegerValue) == -1)
                    {
                        lstTmp.Add(id.IntegerValue);
                        lstLevels.Add(level);
                    }
                }
            }

            return lstLevels;
        }

        /// <summary>
        /// 获取楼层标高
        /// </summary>
        /// <param name="lstLevel"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        private static double GetLevelHeight(ArrayList lstLevel, Level level)
        {
            // Returns the distance from level up to the nearest strictly higher level in lstLevel,
            // or 0 when level is the highest. For elevations 0, 10 and 20, level 0 gives 10 and
            // level 20 gives 0.
            bool bFound = false;
            double posLevel = 0.0;
            foreach (Level l in lstLevel)
            {
                if (l.Id == level.Id)//跳过自己
                    continue;
                if (l.Elevation > level.Elevation)
                {

                    if (!bFound || l.Elevation < posLevel)
                    {
                        bFound = true;
                        posLevel = l.Elevation;
                    }
                }
            }

            if (bFound)
                return posLevel - level.Elevation;

            return 0;
        }

        /// <summary>
        /// 生成楼层表节点
        /// </summary>
        /// <param name="lstLevel"></param>
        /// <param name="xmlFloorTable"></param>
        private static void GetLevelXml(ArrayList lstLevel, XmlNode xmlFloorTable)
        {
            Document doc = m_doc;

            //获取所有关于楼层的信息
            ArrayList lstFloorNum = new ArrayList();
            ArrayList lstFloorElevation = new ArrayList();
            ArrayList lstFloorHeight = new ArrayList();

            // Builds three parallel lists sorted by floor number. The same index j picks a floor's
            // absolute elevation and its height.
            GetFloorNumHeight(ref lstFloorNum, ref lstFloorElevation, ref lstFloorHeight);
            
            //读取每个楼层
            foreach (FloorData data in m_lstFloors)
            {
                ArrayList floorlevels = data.lstLevels;
                // The last level after sorting is the zero point, so each Dispersion below is a
                // level's elevation minus that level's elevation.
                Utility.GetSortedLevel(ref floorlevels);

                int sz = floorlevels.Count;
                double entities_ele_base = (floorlevels[sz - 1] as Level).Elevation;

                foreach (int iFloorNum in data.lstFloorNum)
               {
                  
                   XmlNode floorNode = m_xmlDoc.CreateElement("Floor");
                   //每个楼层上的最大标高为该楼层的底标高
                 
                   //获取每个楼层的标高
                   foreach (Level levelitem in floorlevels)
                   {
                       double dLevelAbsHeight = (double)levelitem.Elevation - entities_ele_base;
                       // Converts the offset from Revit's internal units with Unit.CovertFromAPI
                       // before writing it.
                       dLevelAbsHeight = Unit.CovertFromAPI(doc, dLevelAbsHeight);

                       //Entities_Index 实体集合索引号
                       XmlNode indexEntityNode = m_xmlDoc.CreateElement("Entities_Index");
                       Utility.SetAttribute(m_xmlDoc, indexEntityNode, "name", "实体集合索引号");
                       Utility.SetAttribute(m_xmlDoc, indexEntityNode, "Dispersion", dLevelAbsHeight.ToString());

                       // idx becomes the 1-based position of levelitem in lstLevel, which matches
                       // the Collection_Index written by GetLevelEntity. If the level is absent,
                       // idx ends at the list's count.
                       int idx = 0;
                       foreach (Level level in lstLevel)
                       {
                           idx++;
                           if (level.Id == levelitem.Id)
                               break;

                       }
                       indexEntityNode.InnerText = idx.ToString();
                       floorNode.AppendChild(indexEntityNode);
                   }

                    //层号，楼层索引号，为每段层高创建一个xml节点

                    int j = lstFloorNum.IndexOf(iFloorNum);
                    //Floor_Num 楼层
                    XmlNode indexFloorNumNode = m_xmlDoc.CreateElement("Floor_Num");
                    Utility.SetAttribute(m_xmlDoc, indexFloorNumNode, "name", "楼层");
                    indexFloorNumNode.InnerText = iFloorNum.ToString();
                    floorNode.AppendChild(indexFloorNumNode);


                    //Floor_Elevation 楼层绝对标高
                    XmlNode indexFloorElevationNode = m_xmlDoc.CreateElement("Floor_Elevation");
                    Utility.SetAttribute(m_xmlDoc, indexFloorElevationNode, "name", "楼层绝对标高");
                    // j comes from IndexOf, so a floor number listed by several FloorData always
                    // resolves to its first sorted occurrence.
                    indexFloorElevationNode.InnerText = lstFloorElevation[j].ToString();
                    floorNode.AppendChild(indexFloorElevationNode);

                    double dTmpHeight = Convert.ToDouble(lstFloorHeight[j]);

                    //Floor_Height  本楼层高度
                    XmlNode indexFloorHeight = m_xmlDoc.CreateElement("Floor_Height");
                    Utility.SetAttribute(m_xmlDoc, indexFloorHeight, "name", "本楼层高度");
                    indexFloorHeight.InnerText = dTmpHeight.ToString();
                    floorNode.AppendChild(indexFloorHeight);

                    xmlFloorTable.AppendChild(floorNode);
               }
            }
        }

        /// <summary>
        /// For each floor number, the height is taken from the first FloorData that contains it. A
        /// floor's elevation is the sum of the heights of the positive floors below it. For a
        /// negative floor, it is minus the sum of its own height and those of the negative floors
        /// above it.
        /// </summary>
        private static void GetFloorNumHeight(ref ArrayList lstFloorNum, ref ArrayList lstFloorElevation, ref ArrayList lstFloorHeight)
        {
            //获取完每个楼层数的集合
            foreach (FloorData data in m_lstFloors)
            {
                foreach (int index in data.lstFloorNum)
                {
                    lstFloorNum.Add(index);
                }
            }

            // Sorts the numbers ascending, so basement floors come first and the elevation loops
            // below can walk neighbours by index.
            lstFloorNum.Sort();//排序

            //获取每个楼层的高度
            foreach (int index in lstFloorNum)
            {
                //最大的楼层
                foreach (FloorData data in m_lstFloors)
                {
                    //找出存在该index的最大楼层
                    int idx = data.lstFloorNum.IndexOf(index);
                    if (idx == -1)
                        continue;
                    // The break keeps the first FloorData that contains the number, so each number
                    // adds exactly one height and the list stays parallel to lstFloorNum.
                    lstFloorHeight.Add(data.dFloorHeight);
                    break;
                }

            }

            int count = lstFloorNum.Count;

            int i = 0;
            foreach (int index in lstFloorNum)
            {
                double dTmpHeight = 0;

                // Worked example: floors -2, -1, 1, 2 and 3 with heights 3, 4, 5, 5 and 5. Floor
                // -2 gets -(3+4) = -7, floor -1 gets -4, floor 1 gets 0, floor 2 gets 5 and floor
                // 3 gets 10.
                if (index < 0)//是地下部分
                {
                    int j = i;
                    while (j < count && Convert.ToInt32(lstFloorNum[j]) < 0)
                    {
                        dTmpHeight += Convert.ToDouble(lstFloorHeight[j]) * -1;
                        j++;
                    }
                }
                else
                {
                    int j = i;
                    // Only the floors with numbers above zero before this one count. Floor 0, or
                    // the first positive floor, therefore gets elevation 0.
                    while (j > 0 && Convert.ToInt32(lstFloorNum[j - 1]) > 0)
                    {
                        dTmpHeight += Convert.ToDouble(lstFloorHeight[j - 1]);
                        j--;
                    }

                }
                lstFloorElevation.Add(dTmpHeight);

                i++;
            }

        }

        /// <summary>
        /// Creates the collections first, so any element can be routed to any level's node. It then
        /// exports elements one by one.
        /// </summary>
        private static void GetLevelEntity(ArrayList lstLevel, XmlNode xmlEntityTable)
        {
            List<Element> lstEnts = new List<Element>();//获取要处理的Element

            GetCurDocmentEnts(ref lstEnts, ref lstLevel);
            //初始化所有的楼层数据
            int entCount = lstEnts.Count;

            ShowProgressForm frmProgress = new ShowProgressForm();
            frmProgress.StartPosition = FormStartPosition.CenterScreen;
            frmProgress.Text = "正在导出TGL...";
            frmProgress.SetProgressRange(0, entCount);
            frmProgress.Show();


            // xmlData keeps collection nodes and levels in parallel lists. GetEnitySpecialXml
            // relies on the same index in both.
            LevelEnityXmlData xmlData = new LevelEnityXmlData();
            int levelNum = 0;
            foreach (Level level in lstLevel)
            {
                levelNum++;
                //<Entity_Collection name="实体集合"> 
                XmlNode entityCollectionNode = m_xmlDoc.CreateElement("Entity_Collection");
                //<Collection_Index name="集合索引号"/>
                XmlNode entityCollectionIndexNode = m_xmlDoc.CreateElement("Collection_Index");
                // levelNum is 1-based and follows lstLevel order, matching the Entities_Index
                // values written in GetLevelXml.
                entityCollectionIndexNode.InnerText = levelNum.ToString();
                entityCollectionNode.AppendChild(entityCollectionIndexNode);

                xmlEntityTable.AppendChild(entityCollectionNode);

                xmlData.m_lstLevelEntityColls.Add(entityCollectionNode);
                xmlData.m_lstLevels.Add(level);
            }

            frmProgress.ShowTipText("正在导出.....");
            foreach (Element ent in lstEnts)  
            {
                try
                {
                    //先收集信息
                    GetEntityXml(ent, ref xmlData);
                }
                catch (System.Exception)//如果失败，跳过该实体
                {
                    // An element whose export throws is skipped, so one failure does not abort the
                    // file. Any nodes it appended before throwing remain.
                    continue;
                }
                finally
                {
                    // The finally block advances the progress bar for every element, whether it
                    // succeeded, failed or returned early.
                    frmProgress.UpdateProgress(1);
                }
            }

            frmProgress.Close();
        }

        private static void GetCurDocmentEnts(ref List<Element> lstEnts, ref ArrayList lstExportLevels)
        {

            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            // Combining the element-type filter with its inverse matches every element in the
            // document, including type elements. EntityFactory decides which of them produce
            // output.
            collector.WherePasses(new LogicalOrFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true)));
            foreach (Element element in collector)
            {
                lstEnts.Add(element);
            }
        }

        private static XmlNode GetEnitySpecialXml(ref XmlNode xmlRecord, Element ent)
        {

            EntitySpecial type = GetEntitySpecial(ent);
            // Classifies the element by discipline and returns the Content node for that
            // discipline, creating the node if needed.
            return GetEnitySpecialXml(ref xmlRecord, type);
        }

        /// <summary>
        /// Returns null when the level is not one of the exported levels. Otherwise it finds the
        /// level's collection node through the index shared by m_lstLevels and
        /// m_lstLevelEntityColls.
        /// </summary>
        public static XmlNode GetEnitySpecialXml(ref LevelEnityXmlData xmlData, Level level, Element ent)
        {
            bool bFind = false;
            int iFloorIndex = -1;//在第几个楼层节点
            foreach (Level floor in xmlData.m_lstLevels)
            {
                iFloorIndex++;
                if (level.Id == floor.Id)
                {
                    bFind = true;
                    break;
                }
            }

            if (!bFind)
                return null;

            //根据类型
            XmlNode xmlRecord = xmlData.m_lstLevelEntityColls[iFloorIndex];
            return GetEnitySpecialXml(ref xmlRecord, ent);
        }

        private static XmlNode GetEnitySpecialXml(ref XmlNode xmlRecord, EntitySpecial type)
        {
            // eNone has no name, so such elements get no Content node.
            string sName = GetEntitySpecialName(type);
            if (sName == null)
                return null;

            XmlNode typeNode = null;

            XmlNodeList nodeList = xmlRecord.ChildNodes;
            // Reuses an existing Content node whose name attribute matches. As a result, each
            // collection holds at most one node per discipline name. Nodes without the attribute,
            // such as Collection_Index, are passed over.
            foreach (XmlNode n in nodeList)
            {
                XmlAttributeCollection attrCol = n.Attributes;
                if (attrCol == null)
                    continue;
                XmlAttribute attr = attrCol["name"];
                if (attr != null && attr.Value == sName)
                {
                    typeNode = n;
                    break;
                }
            }

            if (typeNode == null)
            {
                typeNode = CreateEntitySpecialXml(type);
                if (typeNode != null)
                    xmlRecord.AppendChild(typeNode);
            }

            return typeNode;
        }
        /// <summary>
        /// 获取实体的对象类型
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private static EntitySpecial GetEntitySpecial(Element obj)
        {
            // Pipe, cable tray and duct instances are classified by class first. Family instances
            // are then classified by category. Anything else counts as architecture.
            if (obj is Pipe)
                return EntitySpecial.eTwt;
            else if (obj is Autodesk.Revit.DB.Electrical.CableTray)
                return EntitySpecial.eElec;
            else if (obj is Autodesk.Revit.DB.Mechanical.Duct)
                return EntitySpecial.eHavc;

            if (obj is FamilyInstance)
            {
                BuiltInCategory cat = (BuiltInCategory)obj.Category.Id.IntegerValue;
                if (cat == BuiltInCategory.OST_PipeFitting || cat == BuiltInCategory.OST_PipeAccessory
                    || cat == BuiltInCategory.OST_Sprinklers)
                    return EntitySpecial.eTwt;
                else if (cat == BuiltInCategory.OST_DuctFitting || cat == BuiltInCategory.OST_DuctTerminal)
                {
                    return EntitySpecial.eHavc;
                }
                else if (cat == BuiltInCategory.OST_CableTrayFitting || cat == BuiltInCategory.OST_LightingFixtures || cat == BuiltInCategory.OST_ElectricalFixtures)
                {
                    return EntitySpecial.eElec;
                }
            }

            return EntitySpecial.eTArch;
        }

        private static XmlNode CreateEntitySpecialXml(EntitySpecial type)
        {
            string sName = GetEntitySpecialName(type);
            if (sName == null)
                return null;

            XmlNode typeNode = m_xmlDoc.CreateElement("Content");
            Utility.SetAttribute(m_xmlDoc, typeNode, "name", sName);

            return typeNode;

        }
        /// <summary>
        /// 获取特殊的实体类型描述
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static string GetEntitySpecialName(EntitySpecial type)
        {
            if (type == EntitySpecial.eNone)
                return null;
            // Enum values not listed below keep this generic name.
            string sRet = "天正对象";
            if (type == EntitySpecial.eTArch)
                sRet = "天正建筑专业对象";
            else if (type == EntitySpecial.eElec)
                sRet = "天正电气专业对象";
            else if (type == EntitySpecial.eTwt)
                sRet = "天正给排水专业对象";
            else if (type == EntitySpecial.eHavc)
                sRet = "天正暖通专业对象";

            return sRet;
        }

        /// <summary>
        /// Splits a vertical span into level segments. It fills the parallel lists lstLevels,
        /// lstLevelOffset and lstHeight in info. It returns false for a span under 0.01, a document
        /// with no levels, or a result with no levels left.
        /// </summary>
        public static bool CutEntity(ref CutEntityInfo info)
        {
            double to = info.dBottomElevation;
            double eo = info.dTopElevation;

            //在空间范围内可以切割
            if (Math.Abs(to - eo) < 0.01)//底标高与顶标高相同
                return false;


            // Swaps the values so that `to` is always the lower elevation and eo the upper.
            if (to > eo)//倒置一下
            {
                double td = eo;
                eo = to;
                to = td;
            }

            List<Level> lstLevels = Utility.GetSortedLevel(m_doc);
            int szLevels = lstLevels.Count;

            if (szLevels == 0)
                return false;

            Level bottomLevel = null;
            Level topLevel = null;

            // Walking down from the end, the bottom level is the highest level at or below `to`,
            // within 0.001. The top level is the lowest level at or above eo. Both searches treat
            // lstLevels as ascending.
            for (int i = szLevels - 1; i >= 0; i--)
            {
                if (to + 0.001 >= lstLevels[i].Elevation)//底标高倒过来
                {
                    bottomLevel = lstLevels[i];
                    break;
                }
            }

            for (int i = 0; i < szLevels; i++)//寻找顶标高的那个楼层
            {
                if (eo <= lstLevels[i].Elevation + 0.001)
                {
                    topLevel = lstLevels[i];
                    break;
                }
            }
            //为空直接取最后一个
            if (topLevel == null)
                topLevel = lstLevels[szLevels - 1];

            if (bottomLevel == null)
                bottomLevel = lstLevels[0];


            List<Level> lstCutLevels = new List<Level>();

            // Collects the levels from bottom up to just below top. The top level is added only
            // when the span rises more than 0.001 above it. With levels 0, 10, 20 and 30, a span
            // from 5 to 25 gives [0, 10, 20], and a span from 5 to 20 gives [0, 10].
            for (int i = 0; i < szLevels; i++)//先添加至少两层以上的
            {
                if (lstLevels[i] == bottomLevel)
                {
                    for (int j = i; j < szLevels; j++)//寻找顶标高的那个楼层
                    {
                        if (lstLevels[j] == topLevel)//顶标高
                        {
                            if (topLevel.Elevation + 0.001 < eo)
                                lstCutLevels.Add(lstLevels[j]);
                            break;
                        }
                        //添加一个，下一个Level的计算会用到
                        lstCutLevels.Add(lstLevels[j]);
                    }
                }
            }

            //遍历每个楼层的level，如果有两个level是连续的，那么就中断剪切范围
            List<int> lstBreakPoint = new List<int>();



            // For each chosen floor with at least two levels, the code finds those levels'
            // positions in lstCutLevels by name. When two positions are consecutive, the higher
            // one is marked for removal, which merges it into the segment below.
            foreach (FloorData data in m_lstFloors)
            {
                //先按索引排序
                if (data.lstLevels.Count < 2)//只有一个标高的剪切无效
                    continue;
                ArrayList lstDataLevels = data.lstLevels;
                Utility.GetSortedLevel(ref lstDataLevels);

                szLevels = lstCutLevels.Count;
                int dataLevelNum = lstDataLevels.Count;

                List<int> lstLevelIdx = new List<int>();//记录分界索引
                for (int i = 0; i < dataLevelNum; i++)
                {
                    for (int j = 0; j < szLevels; j++)
                    {
                        if (lstCutLevels[j].Name == (lstDataLevels[i] as Level).Name)
                        {
                            if (!lstLevelIdx.Contains(j))
                                lstLevelIdx.Add(j);
                        }
                    }
                }
                if (lstLevelIdx.Count >= 2)
                {
                    //判断是否连续
                    for (int j = lstLevelIdx.Count - 1; j > 0; j--)
                    {
                        if (lstLevelIdx[j] == lstLevelIdx[j - 1] + 1)//连续
                        {
                            if (!lstBreakPoint.Contains(lstLevelIdx[j]))
                                lstBreakPoint.Add(lstLevelIdx[j]);


                        }
                    }
                }

            }

            //根据断点拆分成两个范围
            lstBreakPoint.Sort();
            int breakCount = lstBreakPoint.Count;

            // Removes from the highest index down, so the break indices still to be removed stay
            // valid.
            for (int i = breakCount - 1; i >= 0; i--)
            {
                lstCutLevels.RemoveAt(lstBreakPoint[i]);

            }
            if (lstCutLevels.Count == 0)
                return false;
            info.lstLevels = lstCutLevels;

            //计算楼层高度

            List<double> lstEles = new List<double>();
            foreach (Level d in lstCutLevels)
            {
                lstEles.Add(d.Elevation);
            }

            double bottomEle = to;
            double topEle = eo;

            double dLevelOffset = 0.0;
            double dCutHeight = 0.0;

            szLevels = lstEles.Count;

            info.lstLevelOffset = new List<double>();
            info.lstHeight = new List<double>();

            // The first segment's offset is how far the span starts above its level. The middle
            // segments cover full level gaps, and the last runs up to the top of the span. Tracing
            // [0, 10] with a span from 5 to 25 gives an offset of 5 with height 5, then an offset
            // of 0 with height 15.
            for (int i = 0; i < szLevels; i++)
            {
                if (i == 0)//第一个
                {
                    dLevelOffset = bottomEle - lstEles[i];//底部不为底标高，则切掉顶部一部分

                    if (i == szLevels - 1)
                        dCutHeight = topEle - bottomEle;//顶部比底部高
                    else
                        dCutHeight = lstEles[i + 1] - bottomEle;
                    
                }
                else if (i == szLevels - 1)
                {
                    dLevelOffset = 0;

                    dCutHeight = topEle - lstEles[i];
                }
                else
                {
                    dLevelOffset = 0;
                    dCutHeight = lstEles[i + 1] - lstEles[i];
                }
                info.lstLevelOffset.Add(dLevelOffset);
                info.lstHeight.Add(dCutHeight);
            }
            
            return true;
        }

        private static void GetEntityXml(Element ent, ref LevelEnityXmlData xmlData)
        {
            // EntityFactory returns null for elements it does not export. The shared document, XML
            // document and application are given to the entity before GetXml runs.
            REVIT_Entity revitEnt = EntityFactory.CreateEntity(ent);
            if (revitEnt == null)
                return;

            revitEnt.m_doc = m_doc;
            revitEnt.m_xmlDoc = m_xmlDoc;
            revitEnt.m_app = m_app;
            revitEnt.GetXml(ent, ref xmlData);
        }

        public static void AddCreatedTempElement(Element ent)
        {
            // An element whose id is already registered is not added again, so cleanup deletes it
            // only once.
            IEnumerable<Element> idxs = m_lstTempElement.Where(a => a.Id == ent.Id);
            if (idxs.Count() != 0)
                return;

            m_lstTempElement.Add(ent);
        }

        public static ViewPlan FindCreatedTempViewPlan(Level level)
        {
            // Returns the first registered temporary plan view generated from the given level, or
            // null when there is none.
            IEnumerable<Element> elems = m_lstTempElement.Where(a => a is ViewPlan && (a as ViewPlan).GenLevel != null && (a as ViewPlan).GenLevel.Id == level.Id);

            if (elems.Count() == 0)
                return null;

            return elems.First() as ViewPlan;
        }

        public static View3D FindCreatedTempView3D()
        {
            // Returns the first registered temporary 3D view, or null when there is none.
            IEnumerable<Element> elems = m_lstTempElement.Where(a => a is View3D);

            if (elems.Count() == 0)
                return null;

            return elems.First() as View3D;
        }

        /// <summary>
        /// Deletes every registered temporary element, then clears the flange and sprinkler
        /// records, so the next export starts without them. The family-info list is left as it is.
        /// </summary>
        private static void CleanTempElement()
        {
            foreach (Element e in m_lstTempElement)
            {
                Utility.DeleteElement(m_doc, e);
            }

            m_lstTempElement.Clear();

            m_lstFlange.Clear();
            m_dictSprinkler.Clear();

            if (m_lstOpening != null)
                m_lstOpening = null;

        }
    }
}
