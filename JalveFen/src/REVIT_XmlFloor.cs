/*
 * Builds one floor of an imported XML file in Revit. The methods run in order:
 * AnalyEntityCollection gathers the entity nodes this floor refers to, DrawLevel creates the level
 * when none was given, CreateRevitEntity turns each node into an entity on its level, and
 * DrawEntitys initialises and draws them. CreateRevitEntity needs m_level set, so when the
 * constructor gets no level DrawLevel must run first. m_lstEntityNode and m_lstEntity carry data
 * between these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalveFen
{
    /// <summary>
    /// 导入的一个楼层: 按 Entities_Index 找到实体集合, 建出实体后在本层绘制
    /// </summary>
    class REVIT_XmlFloor
    {
        public UIApplication m_app { get; set; }
        public Document m_doc { get; set; }
        public Level m_level { get; set; }
        public XmlNode m_xmlFloor { get; set; }
        public XmlNode m_xmlRoot { get; set; }
        public ShowProgressForm m_progressForm { get; set; }
        public bool m_bDrawGrid { get; set; }

        private List<KeyValuePair<XmlNode, double>> m_lstEntityNode = new List<KeyValuePair<XmlNode, double>>();    //实体节点及其相对楼层的高差
        private List<REVIT_Entity> m_lstEntity = new List<REVIT_Entity>();

        public REVIT_XmlFloor(UIApplication app, XmlNode floor, XmlNode root, Level level)
        {
            m_app = app;
            m_doc = app.ActiveUIDocument.Document;
            m_xmlFloor = floor;
            m_xmlRoot = root;
            m_level = level;
            // Grids are drawn by default; clearing m_bDrawGrid makes DrawEntitys skip every
            // REVIT_Grid.
            m_bDrawGrid = true;
        }

        /// <summary>
        /// 解析本层的实体集合索引: 每个索引号对应一个 Entity_Collection 下各 Content 的实体
        /// </summary>
        public void AnalyEntityCollection()
        {
            // Clearing first lets the method run again without duplicating nodes.
            m_lstEntityNode.Clear();
            foreach (XmlNode index in m_xmlFloor.SelectNodes("Entities_Index"))
            {
                double dDispersion = 0;
                // A missing Dispersion attribute puts the collection on this floor, offset 0.
                XmlAttribute attr = index.Attributes["Dispersion"];
                if (attr != null)
                    dDispersion = Convert.ToDouble(attr.Value);
                string sIndex = index.InnerText.Trim();
                // The path starts with //, so it searches the whole document from its root, not
                // only under m_xmlRoot; every collection whose Collection_Index equals the trimmed
                // index text matches, and an index listed twice adds its nodes twice.
                foreach (XmlNode coll in m_xmlRoot.SelectNodes("//Entity_Table//Entity_Collection"))
                {
                    if (Utility.GetValueFromXml(coll, "Collection_Index") != sIndex)
                        continue;
                    foreach (XmlNode content in coll.SelectNodes("Content"))
                    {
                        foreach (XmlNode node in content.ChildNodes)
                        {
                            // Only element children are entities; text and comment nodes between
                            // them are skipped.
                            if (node.NodeType == XmlNodeType.Element)
                                m_lstEntityNode.Add(new KeyValuePair<XmlNode, double>(node, dDispersion));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 文档中标高不够时按楼层绝对标高新建标高及其楼层平面
        /// </summary>
        public void DrawLevel()
        {
            if (m_level != null)
                return;
            double dElevation = Convert.ToDouble(Utility.GetValueFromXml(m_xmlFloor, "Floor_Elevation"));
            Transaction trans = new Transaction(m_doc, "create level");
            trans.Start();
            m_level = Level.Create(m_doc, Unit.CovertToAPI(dElevation, m_doc));
            m_level.Name = "楼层 " + Utility.GetValueFromXml(m_xmlFloor, "Floor_Num");
            trans.Commit();
            // The floor plan view is made after the level's transaction has committed.
            Utility.CreateNewFloorViewPlan(m_doc, m_level);
        }

        // 实体所在标高: 高差为 0 的在本层, 否则取相应高程上的标高
        private Level GetEntityLevel(double dDispersion)
        {
            // Dispersion is compared in XML units before conversion. Example: 3000 looks for a
            // level at m_level's elevation plus converted 3000, and if none is found the entity
            // stays on this floor.
            if (Math.Abs(dDispersion) < 0.001)
                return m_level;
            Level level = Utility.GetLevel(m_doc, m_level.Elevation + Unit.CovertToAPI(dDispersion, m_doc));
            return level ?? m_level;
        }

        public void CreateRevitEntity()
        {
            m_lstEntity.Clear();
            foreach (KeyValuePair<XmlNode, double> item in m_lstEntityNode)
            {
                // The node's element name picks the entity class; nodes the factory returns null
                // for are dropped, so GetEntityCount can be below the node count.
                REVIT_Entity ent = EntityFactory.CreateEntity(m_app, item.Key.Name, GetEntityLevel(item.Value), item.Key);
                if (ent != null)
                    m_lstEntity.Add(ent);
            }
        }

        public int GetEntityCount()
        {
            return m_lstEntity.Count;
        }

        public bool IsIncludeGrid()
        {
            foreach (REVIT_Entity ent in m_lstEntity)
            {
                if (ent is REVIT_Grid)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 绘制顺序: 墙柱轴网与管线, 再门窗 (要宿主墙), 最后管件阀门 (要相连的管线)
        /// </summary>
        public void DrawEntitys()
        {
            ArrayList arrPipe = new ArrayList();
            ArrayList arrDuct = new ArrayList();
            ArrayList arrCableTray = new ArrayList();
            foreach (REVIT_Entity ent in m_lstEntity)
            {
                // Every entity is initialised before any valve or fitting uses the pipe and duct
                // lists, so pipe end points are already read.
                ent.Initialize();
                if (ent is REVIT_Pipe)
                    arrPipe.Add(ent);
                else if (ent is REVIT_Duct)
                    arrDuct.Add(ent);
                else if (ent is REVIT_CableTray)
                    arrCableTray.Add(ent);
            }

            //阀门打断水管, 变径调整风管
            foreach (REVIT_Entity ent in m_lstEntity)
            {
                // This runs before anything is drawn, so pipes are drawn already broken and duct
                // fittings have adjusted the ducts in arrDuct.
                if (ent is REVIT_PipeValve)
                    (ent as REVIT_PipeValve).BreakPipe(arrPipe);
                else if (ent is REVIT_DuctFitting)
                {
                    ent.m_lstOther = arrDuct;
                    (ent as REVIT_DuctFitting).UpdateDuct();
                }
            }

            List<REVIT_Entity> lstFirst = new List<REVIT_Entity>();
            List<REVIT_Entity> lstOpening = new List<REVIT_Entity>();
            List<REVIT_Entity> lstLinked = new List<REVIT_Entity>();
            foreach (REVIT_Entity ent in m_lstEntity)
            {
                // Skipped grids are neither drawn nor counted by the progress form.
                if (ent is REVIT_Grid && !m_bDrawGrid)
                    continue;
                if (ent is REVIT_Opening || ent is REVIT_CornerWindow)
                    lstOpening.Add(ent);
                else if (ent is REVIT_PipeFitting || ent is REVIT_PipeValve)
                {
                    ent.m_lstOther = arrPipe;
                    lstLinked.Add(ent);
                }
                else if (ent is REVIT_DuctFitting || ent is REVIT_DuctValve)
                {
                    ent.m_lstOther = arrDuct;
                    lstLinked.Add(ent);
                }
                else if (ent is REVIT_CableTrayFitting)
                {
                    ent.m_lstOther = arrCableTray;
                    lstLinked.Add(ent);
                }
                else if (!(ent is REVIT_Pipe))
                    lstFirst.Add(ent);
            }
            //打断后新增的水管也要绘制
            foreach (REVIT_Entity ent in arrPipe)
                lstFirst.Add(ent);
            // Pipes were kept out of the first loop and come only from arrPipe, so each is drawn
            // once; openings and then linked items follow them.
            lstFirst.AddRange(lstOpening);
            lstFirst.AddRange(lstLinked);

            foreach (REVIT_Entity ent in lstFirst)
            {
                ent.Draw();
                // Progress advances once per drawn entity, which is fewer than GetEntityCount when
                // grids are skipped.
                if (m_progressForm != null)
                    m_progressForm.UpdateProgress(1);
            }
        }
    }
}
