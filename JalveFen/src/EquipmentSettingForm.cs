/*
 * A Revit add-in dialog that lets the user pick which Revit pipe, duct and cable tray types to use
 * for objects listed in an XML export before they are converted. The caller assigns m_doc,
 * m_xmlDoc and m_app, may call IsNeedSetting and DocmentIsIncludeValidType to decide whether to
 * show the dialog, and then calls InitSysType. InitSysType scans the XML for pipes, rectangular or
 * round ducts, and channel or ladder trays, fills and enables only the matching combo boxes, and
 * opens the tab for the first category found. On OK, each enabled combo either names an existing
 * type or holds the "自动类型" entry, which loads fitting families and creates or reuses a dedicated
 * type inside a transaction. The chosen types are left in the three public lists for the caller to
 * read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using System.Xml;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;


namespace JalveFen
{
    /// <summary>
    /// All dialog state is held in the public fields, and the Enabled flag of each combo box
    /// records whether the XML contains that category. That flag is set by InitSysType and read
    /// back by the Get* methods when OK is clicked.
    /// </summary>
    public class EquipmentSettingForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and the null check in Dispose
        /// skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        /// <summary>
        /// When enabled, index 0 always holds the "自动类型" entry, and the Revit pipe type names
        /// follow from index 1. GetPipeType compares the selected text against that literal.
        /// </summary>
        private ComboBox m_pipeTypeCmb;
        private Button OK;
        private Button Cancel;
        /// <summary>
        /// Tab order is fixed by the designer: index 0 is pipes, 1 is ducts and 2 is cable trays.
        /// InitSysType selects tabs by these numbers.
        /// </summary>
        private TabControl m_sysTab;
        private TabPage pipePage;
        private TabPage ductPage;
        private TabPage cableTrayPage;
        /// <summary>
        /// Holds only types whose family name parameter is "圆形风管", after the shared "自动类型" entry.
        /// </summary>
        private ComboBox m_circleDuctTypeCmb;
        /// <summary>
        /// Holds only types whose family name parameter is "矩形风管", after the shared "自动类型" entry.
        /// </summary>
        private ComboBox m_rectDuctTypeCmb;
        private Label label5;
        private Label label4;
        /// <summary>
        /// Entries after "自动类型" are "familyName/typeName" strings. GetCableTrayType rebuilds the
        /// same string to find the chosen type again.
        /// </summary>
        private ComboBox m_ladderCableTrayTypeCmb;
        /// <summary>
        /// Uses the same "familyName/typeName" entry format as the ladder combo.
        /// </summary>
        private ComboBox m_channelCableTrayTypeCmb;
        private Label label3;
        private Label label2;

        // 管道类型
        public List<PipeTypeInfo> m_lstPipeType = null;
        // 风管类型
        public List<DuctTypeInfo> m_lstDuctType = null;
        // 桥架类型
        public List<CableTrayTypeInfo> m_lstCableTrayType = null;
        // 当前文档
        public Document m_doc = null;
        // 待转换模型
        public XmlDocument m_xmlDoc = null;
        /// <summary>
        /// Passed to Utility.FindFamilySymbol by every Create*Type method, so it must be set before
        /// OK is clicked if any "自动类型" entry may be chosen.
        /// </summary>
        public UIApplication m_app = null;

        /// <summary>
        /// Only the controls are built here, and all data fields remain null. m_xmlDoc must be
        /// assigned before any check or init method, because each one calls SelectNodes on it.
        /// </summary>
        public EquipmentSettingForm()
        {
            InitializeComponent();
        }

        /// <summary>
        ///  模型中是否存在需要配置的管件
        /// </summary>
        /// <returns></returns>
        public bool IsNeedSetting()
        {
            // The XPath starts at the root element named Tangent_obj_data and uses "//" between
            // steps, so it finds TCH_PIPE elements at any depth under each Content node, not only
            // direct children.
            XmlNodeList pipeList = m_xmlDoc.SelectNodes("Tangent_obj_data//Entity_Table//Entity_Collection//Content//TCH_PIPE");
            XmlNodeList ductList = m_xmlDoc.SelectNodes("Tangent_obj_data//Entity_Table//Entity_Collection//Content//TCH_DBHVACDUCT");
            XmlNodeList cableTrayList = m_xmlDoc.SelectNodes("Tangent_obj_data//Entity_Table//Entity_Collection//Content//TCH_CABLETRY");
            // Returns false only when all three element kinds are absent. Any single pipe, duct or
            // tray element makes the dialog relevant.
            if (pipeList.Count == 0 && ductList.Count == 0 && cableTrayList.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 模型中需要转换的对象是否采用了与模板不配套的类型
        /// </summary>
        /// <returns></returns>
        public bool DocmentIsIncludeValidType(ref string sTip)
        {
            // 先取得模型中包含的的转换对象
            XmlNodeList pipeList = m_xmlDoc.SelectNodes("Tangent_obj_data//Entity_Table//Entity_Collection//Content//TCH_PIPE");
            // A category is checked only when the XML actually contains objects of it. A project
            // with no pipe types still passes if the export has no pipes.
            if (pipeList.Count > 0)
            {
                FilteredElementCollector typeCollector = new FilteredElementCollector(m_doc);
                typeCollector.OfClass(typeof(Autodesk.Revit.DB.Plumbing.PipeType));
                // Count() here is the LINQ extension over the collector, which walks every
                // PipeType element in the document.
                if (typeCollector.Count() == 0)
                {
                    // The checks run in the order pipes, ducts, trays. sTip receives only the
                    // message for the first category that fails, and later categories are not
                    // examined.
                    sTip = "当前项目中不存在管道类型！可通过单击工具栏“系统/管道”命令，" +
                            "然后后立即取消命令即可完成添加管道类型。";
                    return false;
                }
            }

            // Same XPath pattern as in IsNeedSetting, using the duct element name.
            XmlNodeList ductList = m_xmlDoc.SelectNodes("Tangent_obj_data//Entity_Table//Entity_Collection//Content//TCH_DBHVACDUCT");
            if (ductList.Count > 0)
            {
                FilteredElementCollector typeCollector = new FilteredElementCollector(m_doc);
                typeCollector.OfClass(typeof(Autodesk.Revit.DB.Mechanical.DuctType));
                if (typeCollector.Count() == 0)
                {
                    sTip = "当前项目中不存在风管类型！可通过单击工具栏“系统/风管”命令，" +
                                        "然后后立即取消命令即可完成添加风管类型。";
                    return false;
                }
            }

            // Same XPath pattern as in IsNeedSetting, using the cable tray element name.
            XmlNodeList cableTrayList = m_xmlDoc.SelectNodes("Tangent_obj_data//Entity_Table//Entity_Collection//Content//TCH_CABLETRY");
            if (cableTrayList.Count > 0)
            {
                FilteredElementCollector typeCollector = new FilteredElementCollector(m_doc);
                typeCollector.OfClass(typeof(Autodesk.Revit.DB.Electrical.CableTrayType));
                if (typeCollector.Count() == 0)
                {
                    sTip = "当前项目中不存在桥架类型！可通过单击工具栏“系统/电缆桥架”命令，" +
                                        "然后立即取消命令即可完成添加桥架类型。";
                    return false;
                }
            }
            // sTip is left untouched on success, so the caller's previous value survives.
            return true;
        }

        /// <summary>
        /// 初始化对话框数据
        /// </summary>
        public void InitSysType()
        {
            // 初始化管件类型
            InitPipeTypeData();
            // Each Init* call re-runs the XML scans through the IsInclude* helpers. Items are
            // appended without clearing, so every call adds another full set of entries to the
            // combos.
            InitDuctTypeData();
            InitCableTrayTypeData();

            // Tab choice follows priority: pipes keep the designer default tab 0, any duct moves
            // to tab 1, and otherwise tab 2 is chosen. Tab 2 is also chosen when the XML has
            // nothing convertible at all.
            if (IsIncludePipe())
            {
                return;
            }
            else if (IsIncludeRectDuct() || IsIncludeCircleDuct())
            {
                // Both duct kinds share tab 1, so either a rectangular or a round duct is enough
                // to select it.
                m_sysTab.SelectedIndex = 1;
                return;
            }
            else
            {
                m_sysTab.SelectedIndex = 2;
            }
            // Reached only on the last branch, because the two earlier branches return first.
            this.Update();
        }

        /// <summary>
        ///  初始化管道管件类型
        /// </summary>
        /// <returns></returns>
        private void InitPipeTypeData()
        {
            // A disabled, empty combo is the marker that GetPipeType uses to return null instead
            // of a list.
            if (IsIncludePipe() == false)
            {
                m_pipeTypeCmb.Enabled = false;
                return;
            }
            FilteredElementCollector typeCollector = new FilteredElementCollector(m_doc);
            typeCollector.OfClass(typeof(Autodesk.Revit.DB.Plumbing.PipeType));
            // The "自动类型" entry goes in first so that index 0 is always the automatic choice.
            // Selecting 0 below makes it the default.
            m_pipeTypeCmb.Items.Add("自动类型");
            // Entries are displayed by Name only. GetPipeType resolves the selection by taking the
            // first type with an equal name, so two pipe types sharing a name cannot be told
            // apart.
            foreach (Autodesk.Revit.DB.Plumbing.PipeType type in typeCollector)
            {
                m_pipeTypeCmb.Items.Add(type.Name);
            }
            m_pipeTypeCmb.SelectedIndex = 0;
        }

        /// <summary>
        /// 得到所有风管类型
        /// </summary>
        private void InitDuctTypeData()
        {
            // The two flags are computed separately, so one duct combo can be enabled while the
            // other is disabled. For example, XML with only SectionType "1" disables the
            // rectangular combo and leaves the round one active.
            bool isCheckRectDuct = IsIncludeRectDuct();
            bool isCheckCircleDuct = IsIncludeCircleDuct();
            if (!isCheckRectDuct)
            {
                m_rectDuctTypeCmb.Enabled = false;
            }
            if (!isCheckCircleDuct)
            {
                m_circleDuctTypeCmb.Enabled = false;
            }
            // Returning here leaves both combos empty. SelectedIndex is therefore never set on an
            // empty list.
            if (!isCheckCircleDuct && !isCheckRectDuct)
            {
                return;
            }
            FilteredElementCollector typeCollector = new FilteredElementCollector(m_doc);
            typeCollector.OfClass(typeof(Autodesk.Revit.DB.Mechanical.DuctType));
            // "自动类型" is added to both combos even if one of them is disabled. This makes setting
            // SelectedIndex to 0 below valid for both.
            m_rectDuctTypeCmb.Items.Add("自动类型");
            m_circleDuctTypeCmb.Items.Add("自动类型");
            string ductClass = "";
            foreach (Autodesk.Revit.DB.Mechanical.DuctType type in typeCollector)
            {
                ductClass = "";
                // ductClass is reset before each read so that a failed lookup cannot keep the
                // previous type's family name.
                Utility.GetPara(type, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, ref ductClass);
                // Classification uses the family name parameter, not the type name. A type whose
                // family is neither "矩形风管" nor "圆形风管" appears in neither list.
                if (isCheckRectDuct && ductClass == "矩形风管")
                {
                    m_rectDuctTypeCmb.Items.Add(type.Name);
                }
                else if (isCheckCircleDuct && ductClass == "圆形风管")
                {
                    m_circleDuctTypeCmb.Items.Add(type.Name);
                }
            }

            m_rectDuctTypeCmb.SelectedIndex = 0;
            m_circleDuctTypeCmb.SelectedIndex = 0;
        }

        /// <summary>
        /// 得到所有桥架类型
        /// </summary>
        private void InitCableTrayTypeData()
        {
            // Channel and ladder presence are computed independently from the XML Style values,
            // mirroring the duct handling above.
            bool isCheckChannel = IsIncludeChannelCableTray();
            bool isCheckLadder = IsIncludeLadderCableTray();
            if (!isCheckChannel)
            {
                m_channelCableTrayTypeCmb.Enabled = false;
            }
            if (!isCheckLadder)
            {
                m_ladderCableTrayTypeCmb.Enabled = false;
            }
            if (!isCheckLadder && !isCheckChannel)
            {
                return;
            }
            FilteredElementCollector typeCollector = new FilteredElementCollector(m_doc);
            typeCollector.OfClass(typeof(Autodesk.Revit.DB.Electrical.CableTrayType));
            // As with ducts, "自动类型" is added to both combos even if one is disabled, so index 0
            // exists for both.
            m_channelCableTrayTypeCmb.Items.Add("自动类型");
            m_ladderCableTrayTypeCmb.Items.Add("自动类型");
            string shapeClass = "";
            foreach (Autodesk.Revit.DB.Electrical.CableTrayType type in typeCollector)
            {
                shapeClass = "";
                Utility.GetPara(type, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, ref shapeClass);
                // Trays are sorted by characters in the type name ("槽" or "梯"), not by ShapeType.
                // Because of the else-if, a name containing both characters lands only in the
                // channel list.
                if (isCheckChannel && type.Name.IndexOf("槽") != -1)
                {
                    // The entry combines family and type name. For example, family "F" and type
                    // "T槽" are shown as "F/T槽", and that exact string is what GetCableTrayType
                    // later matches.
                    m_channelCableTrayTypeCmb.Items.Add(shapeClass + "/" + type.Name);
                }
                else if (isCheckLadder && type.Name.IndexOf("梯") != -1)
                {
                    m_ladderCableTrayTypeCmb.Items.Add(shapeClass + "/" + type.Name);
                }
            }

            m_channelCableTrayTypeCmb.SelectedIndex = 0;
            m_ladderCableTrayTypeCmb.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns true on the first duct whose SectionType is exactly "0". A missing or null value
        /// counts as neither rectangular nor round.
        /// </summary>
        private bool IsIncludeRectDuct()
        {
            XmlNodeList ductList = m_xmlDoc.SelectNodes("Tangent_obj_data//Entity_Table//Entity_Collection//Content//TCH_DBHVACDUCT");
            if (ductList.Count == 0)
            {
                return false;
            }
            // 只筛选矩形风管类型
            foreach (XmlNode ductNode in ductList)
            {
                string sectionType = Utility.GetValueFromXml(ductNode, "SectionType");
                // The null check covers GetValueFromXml finding no SectionType value.
                if (sectionType != null && sectionType == "0")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true on the first duct whose SectionType is exactly "1". Any other value,
        /// including "0", is skipped.
        /// </summary>
        private bool IsIncludeCircleDuct()
        {
            XmlNodeList ductList = m_xmlDoc.SelectNodes("Tangent_obj_data//Entity_Table//Entity_Collection//Content//TCH_DBHVACDUCT");
            if (ductList.Count == 0)
            {
                return false;
            }
            // 只筛选圆形风管类型
            foreach (XmlNode ductNode in ductList)
            {
                string sectionType = Utility.GetValueFromXml(ductNode, "SectionType");
                if (sectionType != null && sectionType == "1")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the presence of TCH_PIPE elements matters. Pipes are not split into subtypes the
        /// way ducts and trays are.
        /// </summary>
        private bool IsIncludePipe()
        {
            XmlNodeList pipeList = m_xmlDoc.SelectNodes("Tangent_obj_data//Entity_Table//Entity_Collection//Content//TCH_PIPE");
            if (pipeList.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Style "0" or "1" counts as a channel tray. The loop stops at the first match, so one
        /// qualifying tray is enough.
        /// </summary>
        private bool IsIncludeChannelCableTray()
        {
            XmlNodeList cableTrayList = m_xmlDoc.SelectNodes("Tangent_obj_data//Entity_Table//Entity_Collection//Content//TCH_CABLETRY");
            if (cableTrayList.Count == 0)
            {
                return false;
            }
            // 只筛选槽体式桥架类型
            foreach (XmlNode cableTrayNode in cableTrayList)
            {
                string style = Utility.GetValueFromXml(cableTrayNode, "Style");
                if (style != null)
                {
                    if (style == "0" || style == "1")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only Style "2" counts as a ladder tray. A tray with any other Style enables neither the
        /// ladder nor the channel combo.
        /// </summary>
        private bool IsIncludeLadderCableTray()
        {
            XmlNodeList cableTrayList = m_xmlDoc.SelectNodes("Tangent_obj_data//Entity_Table//Entity_Collection//Content//TCH_CABLETRY");
            if (cableTrayList.Count == 0)
            {
                return false;
            }
            // 只筛选梯式桥架类型
            foreach (XmlNode cableTrayNode in cableTrayList)
            {
                string style = Utility.GetValueFromXml(cableTrayNode, "Style");
                if (style != null)
                {
                    if (style == "2")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when the XML had no pipes. Otherwise it returns a list with at most one
        /// entry, and the list is empty if the named type can no longer be found.
        /// </summary>
        private List<PipeTypeInfo> GetPipeType()
        {
            if (m_pipeTypeCmb.Enabled == false)
            {
                return null;
            }
            List<PipeTypeInfo> lstRet = new List<PipeTypeInfo>();
            // SelectedIndex is valid here because InitPipeTypeData always sets it to 0 on an
            // enabled combo, and the drop-down list style prevents free text.
            string sPipeTypeName = m_pipeTypeCmb.Items[m_pipeTypeCmb.SelectedIndex] as string;
            if (sPipeTypeName == "自动类型")
            {
                // The families are loaded first so that CreatePipeType can find their symbols
                // through the same path constants.
                LoadPipeFitting();
                // CreatePipeType returns null on failure. The entry is still added below, so the
                // caller can receive an info whose type is null.
                PipeType pipeType = CreatePipeType();
                PipeTypeInfo info = new PipeTypeInfo();
                info.type = pipeType;
                lstRet.Add(info);
            }
            else
            {
                FilteredElementCollector typeCollector = new FilteredElementCollector(m_doc);
                typeCollector.OfClass(typeof(Autodesk.Revit.DB.Plumbing.PipeType));
                foreach (Autodesk.Revit.DB.Plumbing.PipeType type in typeCollector)
                {
                    // The match is on the displayed name only, and the loop stops at the first
                    // equal name.
                    if (type.Name == sPipeTypeName)
                    {
                        PipeTypeInfo info = new PipeTypeInfo();
                        info.type = type;
                        lstRet.Add(info);
                        break;
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Returns null only when both duct combos are disabled. Otherwise it returns up to two
        /// entries, the rectangular one first and then the round one, each tagged with its style.
        /// </summary>
        private List<DuctTypeInfo> GetDuctType()
        {
            if (m_rectDuctTypeCmb.Enabled == false && m_circleDuctTypeCmb.Enabled == false)
            {
                return null;
            }
            List<DuctTypeInfo> lstRet = new List<DuctTypeInfo>();
            if (m_rectDuctTypeCmb.Enabled == true)
            {
                string sRectDuctTypeName = m_rectDuctTypeCmb.Items[m_rectDuctTypeCmb.SelectedIndex] as string;
                // Choosing "自动类型" loads the rectangular fittings and creates or reuses the
                // dedicated rectangular type. The entry is added even if creation returns null.
                if (sRectDuctTypeName == "自动类型")
                {
                    LoadRectDuctFitting();
                    DuctType ductType = CreateRectDuctType();
                    DuctTypeInfo info = new DuctTypeInfo();
                    info.style = DuctTypeInfo.DuctStyle.eRect;
                    info.type = ductType;
                    lstRet.Add(info);
                }
                else
                {
                    FilteredElementCollector typeCollector = new FilteredElementCollector(m_doc);
                    typeCollector.OfClass(typeof(Autodesk.Revit.DB.Mechanical.DuctType));
                    string ductClass = "";
                    foreach (Autodesk.Revit.DB.Mechanical.DuctType type in typeCollector)
                    {
                        ductClass = "";
                        Utility.GetPara(type, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, ref ductClass);
                        // Both the family name and the type name must match. A round type with the
                        // same name as the selection is therefore never chosen here.
                        if (ductClass == "矩形风管" && type.Name == sRectDuctTypeName)
                        {
                            DuctTypeInfo info = new DuctTypeInfo();
                            info.style = DuctTypeInfo.DuctStyle.eRect;
                            info.type = type;
                            lstRet.Add(info);
                            break;
                        }
                    }
                }
            }
            // This block runs independently of the rectangular one, so both automatic paths can
            // run in one click, each in its own transaction.
            if (m_circleDuctTypeCmb.Enabled == true)
            {
                string sCircleDuctTypeName = m_circleDuctTypeCmb.Items[m_circleDuctTypeCmb.SelectedIndex] as string;
                if (sCircleDuctTypeName == "自动类型")
                {
                    LoadCircleDuctFitting();
                    DuctType ductType = CreateCircleDuctType();
                    DuctTypeInfo info = new DuctTypeInfo();
                    info.style = DuctTypeInfo.DuctStyle.eCircle;
                    info.type = ductType;
                    lstRet.Add(info);
                }
                else
                {
                    FilteredElementCollector typeCollector = new FilteredElementCollector(m_doc);
                    typeCollector.OfClass(typeof(Autodesk.Revit.DB.Mechanical.DuctType));
                    string ductClass = "";
                    foreach (Autodesk.Revit.DB.Mechanical.DuctType type in typeCollector)
                    {
                        ductClass = "";
                        Utility.GetPara(type, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, ref ductClass);
                        // The family name must be "圆形风管", matching the filter used when the combo
                        // was filled.
                        if (ductClass == "圆形风管" && type.Name == sCircleDuctTypeName)
                        {
                            DuctTypeInfo info = new DuctTypeInfo();
                            info.style = DuctTypeInfo.DuctStyle.eCircle;
                            info.type = type;
                            lstRet.Add(info);
                            break;
                        }
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// The order mirrors GetDuctType, but here the ladder entry is added before the channel
        /// entry.
        /// </summary>
        private List<CableTrayTypeInfo> GetCableTrayType()
        {
            if (m_ladderCableTrayTypeCmb.Enabled == false && m_channelCableTrayTypeCmb.Enabled == false)
            {
                return null;
            }
            List<CableTrayTypeInfo> lstRet = new List<CableTrayTypeInfo>();
            if (m_ladderCableTrayTypeCmb.Enabled == true)
            {
                string sLadderCableTrayTypeName = m_ladderCableTrayTypeCmb.Items[m_ladderCableTrayTypeCmb.SelectedIndex] as string;
                // Choosing "自动类型" loads the ladder fittings and then creates or reuses the ladder
                // type. A null creation result is still wrapped and added.
                if (sLadderCableTrayTypeName == "自动类型")
                {
                    LoadLadderCableTrayFitting();
                    CableTrayType cableTrayType = CreateLadderCableTrayType();
                    CableTrayTypeInfo info = new CableTrayTypeInfo();
                    info.style = CableTrayTypeInfo.CableTrayStyle.eLadder;
                    info.type = cableTrayType;
                    lstRet.Add(info);
                }
                else
                {
                    FilteredElementCollector typeCollector = new FilteredElementCollector(m_doc);
                    typeCollector.OfClass(typeof(Autodesk.Revit.DB.Electrical.CableTrayType));
                    string shapeClass = "";
                    foreach (Autodesk.Revit.DB.Electrical.CableTrayType type in typeCollector)
                    {
                        shapeClass = "";
                        Utility.GetPara(type, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, ref shapeClass);
                        // The lookup key is rebuilt exactly as InitCableTrayTypeData built it, so
                        // the two formats must change together.
                        string sName = shapeClass + "/" + type.Name;
                        if (sName == sLadderCableTrayTypeName)
                        {
                            CableTrayTypeInfo info = new CableTrayTypeInfo();
                            info.style = CableTrayTypeInfo.CableTrayStyle.eLadder;
                            info.type = type;
                            lstRet.Add(info);
                            break;
                        }
                    }
                }
            }
            if (m_channelCableTrayTypeCmb.Enabled == true)
            {
                // The channel selection is handled the same way as the ladder one, but produces an
                // entry with the eChannel style.
                string sChannelCableTrayTypeName = m_channelCableTrayTypeCmb.Items[m_channelCableTrayTypeCmb.SelectedIndex] as string;
                if (sChannelCableTrayTypeName == "自动类型")
                {
                    LoadChannelCableTrayFitting();
                    CableTrayType cableTrayType = CreateChannelCableTrayType();
                    CableTrayTypeInfo info = new CableTrayTypeInfo();
                    info.style = CableTrayTypeInfo.CableTrayStyle.eChannel;
                    info.type = cableTrayType;
                    lstRet.Add(info);
                }
                else
                {
                    FilteredElementCollector typeCollector = new FilteredElementCollector(m_doc);
                    typeCollector.OfClass(typeof(Autodesk.Revit.DB.Electrical.CableTrayType));
                    string shapeClass = "";
                    foreach (Autodesk.Revit.DB.Electrical.CableTrayType type in typeCollector)
                    {
                        shapeClass = "";
                        Utility.GetPara(type, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, ref shapeClass);
                        string sName = shapeClass + "/" + type.Name;
                        if (sName == sChannelCableTrayTypeName)
                        {
                            CableTrayTypeInfo info = new CableTrayTypeInfo();
                            info.style = CableTrayTypeInfo.CableTrayStyle.eChannel;
                            info.type = type;
                            lstRet.Add(info);
                            break;
                        }
                    }
                }
            }
            return lstRet;
        }

        /// <summary>
        /// The OK button has DialogResult set to OK in the designer, so the dialog closes with that
        /// result after this handler returns. Any "自动类型" choice changes the document before it
        /// closes.
        /// </summary>
        private void OK_Click(object sender, EventArgs e)
        {

            // 管道类型
            this.m_lstPipeType = GetPipeType();
            // 风管类型
            this.m_lstDuctType = GetDuctType();
            // 桥架类型
            this.m_lstCableTrayType = GetCableTrayType();
        }
        #region 加载管件
        /// <summary>
        /// 加载当前管道of类型所需的所有管件类型
        /// </summary>
        private void LoadPipeFitting()
        {
            // A separate progress window is shown while the four pipe fitting families load. The
            // range of 0 to 4 matches the four loads below.
            ShowProgressForm showForm = new ShowProgressForm();
            showForm.StartPosition = FormStartPosition.CenterScreen;
            showForm.Visible = true;
            showForm.Text = "加载管件";
            showForm.SetProgressRange(0, 4);

            showForm.Show();
            showForm.ShowTipText("管道弯头");
            // The elbow, tee, cross and reducer families loaded here are the ones CreatePipeType
            // later looks up with the same path constants.
            Utility.LoadFamily(m_doc, Utility.PIPE_EBLOW_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.ShowTipText("管道三通");
            Utility.LoadFamily(m_doc, Utility.PIPE_TEE_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.ShowTipText("管道四通");
            Utility.LoadFamily(m_doc, Utility.PIPE_CROSS_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.ShowTipText("管道变径");
            Utility.LoadFamily(m_doc, Utility.FITTING_TWO_DN_RFA_PATH, false);
            showForm.UpdateProgress(1);

            // The progress window is closed only on normal completion. An exception from
            // LoadFamily skips this line.
            showForm.Close();
        }
        /// <summary>
        /// 加载当前风管类型所需的所有管件类型（矩形）
        /// </summary>
        private void LoadRectDuctFitting()
        {
            // Follows the same pattern as LoadPipeFitting, with the four rectangular duct fittings
            // that CreateRectDuctType uses.
            ShowProgressForm showForm = new ShowProgressForm();
            showForm.StartPosition = FormStartPosition.CenterScreen;
            showForm.Visible = true;
            showForm.Text = "加载矩形风管附件";
            showForm.SetProgressRange(0, 4);

            showForm.Show();
            showForm.ShowTipText("风管四通");
            Utility.LoadFamily(m_doc, Utility.RECT_DUCT_CROSS_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.ShowTipText("风管弯头");
            Utility.LoadFamily(m_doc, Utility.RECT_DUCT_EBLOW_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.ShowTipText("风管三通");
            Utility.LoadFamily(m_doc, Utility.RECT_DUCT_TEE_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.ShowTipText("风管变径");
            Utility.LoadFamily(m_doc, Utility.RECT_DUCT_UNION_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.Close();
        }

        /// <summary>
        /// 加载当前风管类型所需的所有管件类型（圆形）
        /// </summary>
        private void LoadCircleDuctFitting()
        {
            // Follows the same pattern, with the four round duct fittings that
            // CreateCircleDuctType uses.
            ShowProgressForm showForm = new ShowProgressForm();
            showForm.StartPosition = FormStartPosition.CenterScreen;
            showForm.Visible = true;
            showForm.Text = "加载圆形风管附件";
            showForm.SetProgressRange(0, 4);

            showForm.Show();
            showForm.ShowTipText("风管四通");
            Utility.LoadFamily(m_doc, Utility.CIRCLE_DUCT_CROSS_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.ShowTipText("风管弯头");
            Utility.LoadFamily(m_doc, Utility.CIRCLE_DUCT_EBLOW_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.ShowTipText("风管三通");
            Utility.LoadFamily(m_doc, Utility.CIRCLE_DUCT_TEE_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.ShowTipText("风管变径");
            Utility.LoadFamily(m_doc, Utility.CIRCLE_DUCT_UNION_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.Close();
        }
        #endregion

        #region 管道、风管类型操作
        /// <summary>
        /// 创建管道类型
        /// </summary>
        private PipeType CreatePipeType()
        {
            // The pipe type named "TgPipe" is reused when present, so repeated conversions do not
            // try to duplicate it a second time. In that case its routing rules are left as they
            // are.
            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            collector.OfClass(typeof(Autodesk.Revit.DB.Plumbing.PipeType));
            foreach (PipeType findType in collector)
            {
                if (findType.Name == "TgPipe")
                {
                    return findType;
                }
            }
            // 模板上必须要有一个管道类型，才能复制出新管道类型。
            Autodesk.Revit.DB.Plumbing.PipeType sampleType = collector.FirstElement() as Autodesk.Revit.DB.Plumbing.PipeType;
            // A project without any PipeType gives null here, and the method returns null without
            // opening a transaction.
            if (sampleType == null)
            {
                return null;
            }

            // Duplicating the type and editing its routing rules both change the document, so they
            // run in one transaction that commits or rolls back as a unit.
            Transaction trans = new Transaction(m_doc, "Create PipeType");
            PipeType pipeType = null;
            try
            {
                trans.Start();

                // 复制管道类型
                pipeType = sampleType.Duplicate("TgPipe") as Autodesk.Revit.DB.Plumbing.PipeType;
                // 清除原有管件规则
                List<RoutingPreferenceRuleGroupType> lstType = new List<RoutingPreferenceRuleGroupType>();
                // Five rule groups are emptied, but only four are refilled below. Unions therefore
                // ends up with no rules on the new type.
                lstType.Add(RoutingPreferenceRuleGroupType.Elbows);
                lstType.Add(RoutingPreferenceRuleGroupType.Unions);
                lstType.Add(RoutingPreferenceRuleGroupType.Junctions);
                lstType.Add(RoutingPreferenceRuleGroupType.Crosses);
                lstType.Add(RoutingPreferenceRuleGroupType.Transitions);

                RoutingPreferenceManager rpm = pipeType.RoutingPreferenceManager;
                foreach (RoutingPreferenceRuleGroupType type in lstType)
                {
                    int nRule = rpm.GetNumberOfRules(type);
                    // Rules are removed from the highest index down so that the remaining indices
                    // stay valid. With three rules, indices 2, 1 and 0 are removed in that order.
                    for (int i = nRule - 1; i >= 0; i--)
                    {
                        rpm.RemoveRule(type, i);
                    }
                }
                // Each group gets a rule only if its symbol is found. A missing family leaves that
                // group empty without raising an error.
                FamilySymbol fs = Utility.FindFamilySymbol(m_app, m_doc, Utility.PIPE_EBLOW_RFA_PATH, "");
                if (fs != null)
                {
                    RoutingPreferenceRule rule = new RoutingPreferenceRule(fs.Id, "弯头");
                    rpm.AddRule(RoutingPreferenceRuleGroupType.Elbows, rule);
                }
                FamilySymbol fs2 = Utility.FindFamilySymbol(m_app, m_doc, Utility.FITTING_TWO_DN_RFA_PATH, "");
                if (fs2 != null)
                {
                    RoutingPreferenceRule rule = new RoutingPreferenceRule(fs2.Id, "变径");
                    rpm.AddRule(RoutingPreferenceRuleGroupType.Transitions, rule);
                }
                FamilySymbol fs3 = Utility.FindFamilySymbol(m_app, m_doc, Utility.PIPE_TEE_RFA_PATH, "");
                if (fs3 != null)
                {
                    RoutingPreferenceRule rule = new RoutingPreferenceRule(fs3.Id, "三通");
                    rpm.AddRule(RoutingPreferenceRuleGroupType.Junctions, rule);
                }
                FamilySymbol fs4 = Utility.FindFamilySymbol(m_app, m_doc, Utility.PIPE_CROSS_RFA_PATH, "");
                if (fs4 != null)
                {
                    RoutingPreferenceRule rule = new RoutingPreferenceRule(fs4.Id, "四通");
                    rpm.AddRule(RoutingPreferenceRuleGroupType.Crosses, rule);
                }

                // The type and its rules become permanent only here.
                trans.Commit();
            }
            catch (System.Exception)
            {
                // Any exception, including one from Duplicate, rolls the transaction back. The
                // duplicated type disappears and the caller receives null.
                trans.RollBack();
                return null;
            }
            return pipeType;
        }

        /// <summary>
        /// 创建矩形风管类型
        /// </summary>
        /// <returns></returns>
        private DuctType CreateRectDuctType()
        {
            // The duct type named "TgRectDuct" is reused when present, with its existing rules
            // untouched.
            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            collector.OfClass(typeof(Autodesk.Revit.DB.Mechanical.DuctType));
            foreach (DuctType findType in collector)
            {
                if (findType.Name == "TgRectDuct")
                {
                    return findType;
                }
            }
            // The source for duplication is the first duct type whose family name parameter is
            // "矩形风管", so the copy keeps the rectangular family.
            Autodesk.Revit.DB.Mechanical.DuctType sampleType = null;
            foreach (Autodesk.Revit.DB.Mechanical.DuctType type in collector)
            {
                string sClass = "";
                Utility.GetPara(type, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, ref sClass);
                if (sClass == "矩形风管")
                {
                    sampleType = type;
                    break;
                }
            }
            // 模板上必须要有一个风管类型，才能复制出新风管类型。
            if (sampleType == null)
            {
                return null;
            }

            Transaction trans = new Transaction(m_doc, "Create DuctType");
            DuctType ductType = null;
            try
            {
                trans.Start();

                // 复制风管类型
                ductType = sampleType.Duplicate("TgRectDuct") as Autodesk.Revit.DB.Mechanical.DuctType;
                // 清除原有管件规则
                List<RoutingPreferenceRuleGroupType> lstType = new List<RoutingPreferenceRuleGroupType>();
                // The same five groups are cleared as for pipes, and the Unions group is again
                // left empty afterwards.
                lstType.Add(RoutingPreferenceRuleGroupType.Elbows);
                lstType.Add(RoutingPreferenceRuleGroupType.Unions);
                lstType.Add(RoutingPreferenceRuleGroupType.Junctions);
                lstType.Add(RoutingPreferenceRuleGroupType.Crosses);
                lstType.Add(RoutingPreferenceRuleGroupType.Transitions);

                RoutingPreferenceManager rpm = ductType.RoutingPreferenceManager;
                foreach (RoutingPreferenceRuleGroupType type in lstType)
                {
                    int nRule = rpm.GetNumberOfRules(type);
                    for (int i = nRule - 1; i >= 0; i--)
                    {
                        rpm.RemoveRule(type, i);
                    }
                }
                // Only the elbow lookup here passes a specific symbol name, "1.0 W". The other
                // lookups in this method pass an empty string.
                FamilySymbol fs = Utility.FindFamilySymbol(m_app, m_doc, Utility.RECT_DUCT_EBLOW_RFA_PATH, "1.0 W");
                if (fs != null)
                {
                    RoutingPreferenceRule rule = new RoutingPreferenceRule(fs.Id, "弯头");
                    rpm.AddRule(RoutingPreferenceRuleGroupType.Elbows, rule);
                }
                FamilySymbol fs2 = Utility.FindFamilySymbol(m_app, m_doc, Utility.RECT_DUCT_UNION_RFA_PATH, "");
                if (fs2 != null)
                {
                    RoutingPreferenceRule rule = new RoutingPreferenceRule(fs2.Id, "变径");
                    rpm.AddRule(RoutingPreferenceRuleGroupType.Transitions, rule);
                }
                FamilySymbol fs3 = Utility.FindFamilySymbol(m_app, m_doc, Utility.RECT_DUCT_TEE_RFA_PATH, "");
                if (fs3 != null)
                {
                    RoutingPreferenceRule rule = new RoutingPreferenceRule(fs3.Id, "三通");
                    rpm.AddRule(RoutingPreferenceRuleGroupType.Junctions, rule);
                }
                FamilySymbol fs4 = Utility.FindFamilySymbol(m_app, m_doc, Utility.RECT_DUCT_CROSS_RFA_PATH, "");
                if (fs4 != null)
                {
                    RoutingPreferenceRule rule = new RoutingPreferenceRule(fs4.Id, "四通");
                    rpm.AddRule(RoutingPreferenceRuleGroupType.Crosses, rule);
                }

                // Nothing is kept if any step before the commit throws, because the catch rolls
                // back the whole transaction.
                trans.Commit();
            }
            catch (System.Exception)
            {
                trans.RollBack();
                return null;
            }
            return ductType;
        }
        /// <summary>
        /// 创建圆形风管类型
        /// </summary>
        /// <returns></returns>
        private DuctType CreateCircleDuctType()
        {
            // The duct type named "TgCircleDuct" is reused when present, so the rectangular and
            // round dedicated types stay separate.
            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            collector.OfClass(typeof(Autodesk.Revit.DB.Mechanical.DuctType));
            foreach (DuctType findType in collector)
            {
                if (findType.Name == "TgCircleDuct")
                {
                    return findType;
                }
            }
            // The source is the first duct type whose family name parameter is "圆形风管".
            Autodesk.Revit.DB.Mechanical.DuctType sampleType = null;
            foreach (Autodesk.Revit.DB.Mechanical.DuctType type in collector)
            {
                string sClass = "";
                Utility.GetPara(type, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, ref sClass);
                if (sClass == "圆形风管")
                {
                    sampleType = type;
                    break;
                }
            }
            // 模板上必须要有一个风管类型，才能复制出新风管类型。
            if (sampleType == null)
            {
                return null;
            }

            Transaction trans = new Transaction(m_doc, "Create DuctType");
            DuctType ductType = null;
            try
            {
                trans.Start();

                // 复制风管类型
                ductType = sampleType.Duplicate("TgCircleDuct") as Autodesk.Revit.DB.Mechanical.DuctType;
                // 清除原有管件规则
                List<RoutingPreferenceRuleGroupType> lstType = new List<RoutingPreferenceRuleGroupType>();
                lstType.Add(RoutingPreferenceRuleGroupType.Elbows);
                lstType.Add(RoutingPreferenceRuleGroupType.Unions);
                lstType.Add(RoutingPreferenceRuleGroupType.Junctions);
                lstType.Add(RoutingPreferenceRuleGroupType.Crosses);
                lstType.Add(RoutingPreferenceRuleGroupType.Transitions);

                RoutingPreferenceManager rpm = ductType.RoutingPreferenceManager;
                foreach (RoutingPreferenceRuleGroupType type in lstType)
                {
                    int nRule = rpm.GetNumberOfRules(type);
                    for (int i = nRule - 1; i >= 0; i--)
                    {
                        rpm.RemoveRule(type, i);
                    }
                }
                FamilySymbol fs = Utility.FindFamilySymbol(m_app, m_doc, Utility.CIRCLE_DUCT_EBLOW_RFA_PATH, "");
                if (fs != null)
                {
                    RoutingPreferenceRule rule = new RoutingPreferenceRule(fs.Id, "弯头");
                    rpm.AddRule(RoutingPreferenceRuleGroupType.Elbows, rule);
                }
                // In this method, only the transition lookup passes a specific symbol name, "45
                // 度".
                FamilySymbol fs2 = Utility.FindFamilySymbol(m_app, m_doc, Utility.CIRCLE_DUCT_UNION_RFA_PATH, "45 度");
                if (fs2 != null)
                {
                    RoutingPreferenceRule rule = new RoutingPreferenceRule(fs2.Id, "变径");
                    rpm.AddRule(RoutingPreferenceRuleGroupType.Transitions, rule);
                }
                FamilySymbol fs3 = Utility.FindFamilySymbol(m_app, m_doc, Utility.CIRCLE_DUCT_TEE_RFA_PATH, "");
                if (fs3 != null)
                {
                    RoutingPreferenceRule rule = new RoutingPreferenceRule(fs3.Id, "三通");
                    rpm.AddRule(RoutingPreferenceRuleGroupType.Junctions, rule);
                }
                FamilySymbol fs4 = Utility.FindFamilySymbol(m_app, m_doc, Utility.CIRCLE_DUCT_CROSS_RFA_PATH, "");
                if (fs4 != null)
                {
                    RoutingPreferenceRule rule = new RoutingPreferenceRule(fs4.Id, "四通");
                    rpm.AddRule(RoutingPreferenceRuleGroupType.Crosses, rule);
                }

                // The commit publishes the duplicated round duct type together with its four
                // fitting rules.
                trans.Commit();
            }
            catch (System.Exception)
            {
                trans.RollBack();
                return null;
            }
            return ductType;
        }
        #endregion

        #region 桥架类型操作
        /// <summary>
        /// 加载当前桥架类型所需的所有桥架配件类型（槽式）
        /// </summary>
        private void LoadChannelCableTrayFitting()
        {
            // Shows progress while loading the four channel tray fittings that
            // CreateChannelCableTrayType later looks up.
            ShowProgressForm showForm = new ShowProgressForm();
            showForm.StartPosition = FormStartPosition.CenterScreen;
            showForm.Visible = true;
            showForm.Text = "加载桥架配件";
            showForm.SetProgressRange(0, 4);

            showForm.Show();
            showForm.ShowTipText("槽式水平弯通");
            Utility.LoadFamily(m_doc, Utility.CHANNEL_CABLETRAY_HOR_EBLOW_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.ShowTipText("槽式异径接头");
            Utility.LoadFamily(m_doc, Utility.CHANNEL_CABLETRAY_HOR_UNION_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.ShowTipText("槽式水平三通");
            Utility.LoadFamily(m_doc, Utility.CHANNEL_CABLETRAY_HOR_TEE_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.ShowTipText("槽式水平四通");
            Utility.LoadFamily(m_doc, Utility.CHANNEL_CABLETRAY_HOR_CROSS_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.Close();
        }


        /// <summary>
        /// Follows the same pattern as the channel loader, using the ladder fitting paths that
        /// CreateLadderCableTrayType looks up.
        /// </summary>
        private void LoadLadderCableTrayFitting()
        {
            ShowProgressForm showForm = new ShowProgressForm();
            showForm.StartPosition = FormStartPosition.CenterScreen;
            showForm.Visible = true;
            showForm.Text = "加载桥架配件";
            showForm.SetProgressRange(0, 4);

            showForm.Show();
            showForm.ShowTipText("梯式水平弯通");
            Utility.LoadFamily(m_doc, Utility.LADDER_CABLETRAY_HOR_EBLOW_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.ShowTipText("梯式异径接头");
            Utility.LoadFamily(m_doc, Utility.LADDER_CABLETRAY_HOR_UNION_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.ShowTipText("梯式水平三通");
            Utility.LoadFamily(m_doc, Utility.LADDER_CABLETRAY_HOR_TEE_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.ShowTipText("梯式水平四通");
            Utility.LoadFamily(m_doc, Utility.LADDER_CABLETRAY_HOR_CROSS_RFA_PATH, false);
            showForm.UpdateProgress(1);

            showForm.Close();
        }

        /// <summary>
        /// 创建槽式桥架类型
        /// </summary>
        /// <returns></returns>
        private CableTrayType CreateChannelCableTrayType()
        {
            // The cable tray type named "TgChannelCableTray" is reused when present.
            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            collector.OfClass(typeof(Autodesk.Revit.DB.Electrical.CableTrayType));
            foreach (CableTrayType findType in collector)
            {
                if (findType.Name == "TgChannelCableTray")
                {
                    return findType;
                }
            }

            Autodesk.Revit.DB.Electrical.CableTrayType sampleType = null;
            foreach (Autodesk.Revit.DB.Electrical.CableTrayType type in collector)
            {
                // The source type is chosen by ShapeType Channel. The combo filled in
                // InitCableTrayTypeData sorts by "槽" in the name instead, so the two selections
                // can differ.
                if (type.ShapeType == Autodesk.Revit.DB.Electrical.CableTrayShape.Channel)
                {
                    sampleType = type;
                    break;
                }
            }

            // 模板上必须要有一个桥架类型，才能复制出新桥架类型。
            if (sampleType == null)
            {
                return null;
            }

            // Duplicating the type and setting its default fitting parameters share one
            // transaction.
            Transaction trans = new Transaction(m_doc, "Create CableTrayType");
            CableTrayType cableTrayType = null;
            try
            {
                trans.Start();

                // 复制桥架类型
                cableTrayType = sampleType.Duplicate("TgChannelCableTray") as Autodesk.Revit.DB.Electrical.CableTrayType;

                // 设置桥架类型默认配件
                FamilySymbol fs = Utility.FindFamilySymbol(m_app, m_doc, Utility.CHANNEL_CABLETRAY_HOR_EBLOW_RFA_PATH, "");
                // Cable tray types use default fitting parameters instead of routing preference
                // rules. Each parameter is set only when its symbol is found.
                if (fs != null)
                {
                    // 水平弯通
                    Utility.SetPara(cableTrayType, BuiltInParameter.RBS_CURVETYPE_DEFAULT_HORIZONTAL_BEND_PARAM, fs.Id);
                }
                FamilySymbol fs2 = Utility.FindFamilySymbol(m_app, m_doc, Utility.CHANNEL_CABLETRAY_HOR_UNION_RFA_PATH, "");
                if (fs2 != null)
                {
                    // 异径接头
                    Utility.SetPara(cableTrayType, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM, fs2.Id);
                }
                FamilySymbol fs3 = Utility.FindFamilySymbol(m_app, m_doc, Utility.CHANNEL_CABLETRAY_HOR_TEE_RFA_PATH, "");
                if (fs3 != null)
                {
                    // 水平三通
                    Utility.SetPara(cableTrayType, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TEE_PARAM, fs3.Id);
                    // 垂直三通为空
                }
                FamilySymbol fs4 = Utility.FindFamilySymbol(m_app, m_doc, Utility.CHANNEL_CABLETRAY_HOR_CROSS_RFA_PATH, "");
                if (fs4 != null)
                {
                    // 水平四通
                    Utility.SetPara(cableTrayType, BuiltInParameter.RBS_CURVETYPE_DEFAULT_CROSS_PARAM, fs4.Id);
                    // 垂直4通为空
                }

                // Only horizontal bend, transition, tee and cross defaults are set. The vertical
                // fittings keep whatever the duplicate inherited from the source type.
                trans.Commit();
            }
            catch (System.Exception)
            {
                // On any exception the duplicate is rolled back and null is returned.
                // GetCableTrayType still wraps that null in an entry.
                trans.RollBack();
                return null;
            }
            return cableTrayType;
        }

        /// <summary>
        /// 创建梯式桥架类型
        /// </summary>
        /// <returns></returns>
        private CableTrayType CreateLadderCableTrayType()
        {
            // The cable tray type named "TgLadderCableTray" is reused when present.
            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            collector.OfClass(typeof(Autodesk.Revit.DB.Electrical.CableTrayType));
            foreach (CableTrayType findType in collector)
            {
                if (findType.Name == "TgLadderCableTray")
                {
                    return findType;
                }
            }

            Autodesk.Revit.DB.Electrical.CableTrayType sampleType = null;
            foreach (Autodesk.Revit.DB.Electrical.CableTrayType type in collector)
            {
                // The source type is chosen by ShapeType Ladder, independent of the "梯" name test
                // used to fill the combo.
                if (type.ShapeType == Autodesk.Revit.DB.Electrical.CableTrayShape.Ladder)
                {
                    sampleType = type;
                    break;
                }
            }
            // 模板上必须要有一个桥架类型，才能复制出新桥架类型。
            if (sampleType == null)
            {
                return null;
            }

            // Ladder type creation follows the channel version step for step, using the ladder
            // fitting paths.
            Transaction trans = new Transaction(m_doc, "Create CableTrayType");
            CableTrayType cableTrayType = null;
            try
            {
                trans.Start();

                // 复制桥架类型
                cableTrayType = sampleType.Duplicate("TgLadderCableTray") as Autodesk.Revit.DB.Electrical.CableTrayType;

                // 设置桥架类型默认配件
                FamilySymbol fs = Utility.FindFamilySymbol(m_app, m_doc, Utility.LADDER_CABLETRAY_HOR_EBLOW_RFA_PATH, "");
                if (fs != null)
                {
                    // 水平弯通
                    Utility.SetPara(cableTrayType, BuiltInParameter.RBS_CURVETYPE_DEFAULT_HORIZONTAL_BEND_PARAM, fs.Id);
                }
                FamilySymbol fs2 = Utility.FindFamilySymbol(m_app, m_doc, Utility.LADDER_CABLETRAY_HOR_UNION_RFA_PATH, "");
                if (fs2 != null)
                {
                    // 异径接头
                    Utility.SetPara(cableTrayType, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM, fs2.Id);
                }
                FamilySymbol fs3 = Utility.FindFamilySymbol(m_app, m_doc, Utility.LADDER_CABLETRAY_HOR_TEE_RFA_PATH, "");
                if (fs3 != null)
                {
                    // 水平三通
                    Utility.SetPara(cableTrayType, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TEE_PARAM, fs3.Id);
                    // 垂直三通为空
                }
                FamilySymbol fs4 = Utility.FindFamilySymbol(m_app, m_doc, Utility.LADDER_CABLETRAY_HOR_CROSS_RFA_PATH, "");
                if (fs4 != null)
                {
                    // 水平四通
                    Utility.SetPara(cableTrayType, BuiltInParameter.RBS_CURVETYPE_DEFAULT_CROSS_PARAM, fs4.Id);
                    // 垂直4通为空
                }

                // The commit makes the ladder type and its default fittings permanent together.
                trans.Commit();
            }
            catch (System.Exception)
            {
                trans.RollBack();
                return null;
            }
            return cableTrayType;
        }
        #endregion

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. The base call releases the form's own
            // controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.m_pipeTypeCmb = new System.Windows.Forms.ComboBox();
            this.OK = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.m_sysTab = new System.Windows.Forms.TabControl();
            this.pipePage = new System.Windows.Forms.TabPage();
            this.ductPage = new System.Windows.Forms.TabPage();
            this.m_circleDuctTypeCmb = new System.Windows.Forms.ComboBox();
            this.m_rectDuctTypeCmb = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cableTrayPage = new System.Windows.Forms.TabPage();
            this.m_ladderCableTrayTypeCmb = new System.Windows.Forms.ComboBox();
            this.m_channelCableTrayTypeCmb = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.m_sysTab.SuspendLayout();
            this.pipePage.SuspendLayout();
            this.ductPage.SuspendLayout();
            this.cableTrayPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 31);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(59, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "管道类型:";
            // 
            // m_pipeTypeCmb
            // 
            this.m_pipeTypeCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_pipeTypeCmb.FormattingEnabled = true;
            this.m_pipeTypeCmb.Location = new System.Drawing.Point(82, 28);
            this.m_pipeTypeCmb.Name = "m_pipeTypeCmb";
            this.m_pipeTypeCmb.Size = new System.Drawing.Size(160, 20);
            this.m_pipeTypeCmb.TabIndex = 3;
            // 
            // OK
            // 
            this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OK.Location = new System.Drawing.Point(97, 185);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(75, 23);
            this.OK.TabIndex = 6;
            this.OK.Text = "确定";
            this.OK.UseVisualStyleBackColor = true;
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(206, 185);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(75, 23);
            this.Cancel.TabIndex = 7;
            this.Cancel.Text = "取消";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // m_sysTab
            // 
            this.m_sysTab.Controls.Add(this.pipePage);
            this.m_sysTab.Controls.Add(this.ductPage);
            this.m_sysTab.Controls.Add(this.cableTrayPage);
            this.m_sysTab.Location = new System.Drawing.Point(12, 12);
            this.m_sysTab.Name = "m_sysTab";
            this.m_sysTab.SelectedIndex = 0;
            this.m_sysTab.Size = new System.Drawing.Size(323, 167);
            this.m_sysTab.TabIndex = 8;
            // 
            // pipePage
            // 
            this.pipePage.Controls.Add(this.label1);
            this.pipePage.Controls.Add(this.m_pipeTypeCmb);
            this.pipePage.Location = new System.Drawing.Point(4, 21);
            this.pipePage.Name = "pipePage";
            this.pipePage.Padding = new System.Windows.Forms.Padding(3);
            this.pipePage.Size = new System.Drawing.Size(315, 142);
            this.pipePage.TabIndex = 0;
            this.pipePage.Text = "管道类型";
            this.pipePage.UseVisualStyleBackColor = true;
            // 
            // ductPage
            // 
            this.ductPage.Controls.Add(this.m_circleDuctTypeCmb);
            this.ductPage.Controls.Add(this.m_rectDuctTypeCmb);
            this.ductPage.Controls.Add(this.label5);
            this.ductPage.Controls.Add(this.label4);
            this.ductPage.Location = new System.Drawing.Point(4, 21);
            this.ductPage.Name = "ductPage";
            this.ductPage.Padding = new System.Windows.Forms.Padding(3);
            this.ductPage.Size = new System.Drawing.Size(315, 142);
            this.ductPage.TabIndex = 1;
            this.ductPage.Text = "风管类型";
            this.ductPage.UseVisualStyleBackColor = true;
            // 
            // m_circleDuctTypeCmb
            // 
            this.m_circleDuctTypeCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_circleDuctTypeCmb.FormattingEnabled = true;
            this.m_circleDuctTypeCmb.Location = new System.Drawing.Point(82, 63);
            this.m_circleDuctTypeCmb.Name = "m_circleDuctTypeCmb";
            this.m_circleDuctTypeCmb.Size = new System.Drawing.Size(184, 20);
            this.m_circleDuctTypeCmb.TabIndex = 3;
            // 
            // m_rectDuctTypeCmb
            // 
            this.m_rectDuctTypeCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_rectDuctTypeCmb.FormattingEnabled = true;
            this.m_rectDuctTypeCmb.Location = new System.Drawing.Point(82, 28);
            this.m_rectDuctTypeCmb.Name = "m_rectDuctTypeCmb";
            this.m_rectDuctTypeCmb.Size = new System.Drawing.Size(184, 20);
            this.m_rectDuctTypeCmb.TabIndex = 2;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(32, 66);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(35, 12);
            this.label5.TabIndex = 1;
            this.label5.Text = "圆形:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(32, 33);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(35, 12);
            this.label4.TabIndex = 0;
            this.label4.Text = "矩形:";
            // 
            // cableTrayPage
            // 
            this.cableTrayPage.Controls.Add(this.m_ladderCableTrayTypeCmb);
            this.cableTrayPage.Controls.Add(this.m_channelCableTrayTypeCmb);
            this.cableTrayPage.Controls.Add(this.label3);
            this.cableTrayPage.Controls.Add(this.label2);
            this.cableTrayPage.Location = new System.Drawing.Point(4, 21);
            this.cableTrayPage.Name = "cableTrayPage";
            this.cableTrayPage.Padding = new System.Windows.Forms.Padding(3);
            this.cableTrayPage.Size = new System.Drawing.Size(315, 142);
            this.cableTrayPage.TabIndex = 2;
            this.cableTrayPage.Text = "桥架类型";
            this.cableTrayPage.UseVisualStyleBackColor = true;
            // 
            // m_ladderCableTrayTypeCmb
            // 
            this.m_ladderCableTrayTypeCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ladderCableTrayTypeCmb.FormattingEnabled = true;
            this.m_ladderCableTrayTypeCmb.Location = new System.Drawing.Point(82, 63);
            this.m_ladderCableTrayTypeCmb.Name = "m_ladderCableTrayTypeCmb";
            this.m_ladderCableTrayTypeCmb.Size = new System.Drawing.Size(219, 20);
            this.m_ladderCableTrayTypeCmb.TabIndex = 3;
            // 
            // m_channelCableTrayTypeCmb
            // 
            this.m_channelCableTrayTypeCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_channelCableTrayTypeCmb.FormattingEnabled = true;
            this.m_channelCableTrayTypeCmb.Location = new System.Drawing.Point(82, 28);
            this.m_channelCableTrayTypeCmb.Name = "m_channelCableTrayTypeCmb";
            this.m_channelCableTrayTypeCmb.Size = new System.Drawing.Size(219, 20);
            this.m_channelCableTrayTypeCmb.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(31, 66);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(35, 12);
            this.label3.TabIndex = 1;
            this.label3.Text = "梯式:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(31, 31);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "槽式:";
            // 
            // EquipmentSettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(347, 212);
            this.Controls.Add(this.m_sysTab);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EquipmentSettingForm";
            this.ShowInTaskbar = false;
            this.Text = "系统配置";
            this.m_sysTab.ResumeLayout(false);
            this.pipePage.ResumeLayout(false);
            this.pipePage.PerformLayout();
            this.ductPage.ResumeLayout(false);
            this.ductPage.PerformLayout();
            this.cableTrayPage.ResumeLayout(false);
            this.cableTrayPage.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
