/*
 * Imports a floor-based drawing from a .tgl or .xml file into the active Revit document, with
 * OpenXml running the whole sequence. The user picks a file, and InitData resets the shared static
 * fields. AnalyXmlFile parses the file and builds one REVIT_XmlFloor per Floor node, pairing each
 * with an existing level. InitEquipmentSystem may then ask for pipe, duct and cable tray types,
 * after which levels are created, entities drawn, grids extended and the active view zoomed. Every
 * step reads the static m_ fields, so each must run after InitData and before CleanData nulls
 * them; PipeUtility classifies pipes and fittings by category and connector count.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Xml.XPath;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;

namespace JalveFen
{
    class ImportXml
    {
        public static UIApplication m_app { get; set; }
        public static Document m_doc { get; set; }
        /// <summary>
        /// Holds REVIT_XmlFloor objects in the document order of the Floor nodes; CreateLevel and
        /// DrawEntity both walk it in that order.
        /// </summary>
        public static ArrayList m_arrXmlFloor { get; set; }
        public static String m_sXmlFileName { get; set; }
        public static XmlDocument m_xmlDoc { get; set; }
        /// <summary>
        /// The three type lists stay null unless the equipment settings dialog is shown and closed
        /// with OK.
        /// </summary>
        public static List<PipeTypeInfo> m_lstPipeType { get; set; }
        public static List<DuctTypeInfo> m_lstDuctType { get; set; }
        public static List<CableTrayTypeInfo> m_lstCableTrayType { get; set; }
        public static SpecialColumnCreateUtils m_specialColumnCreateUtils { get; set; }

        static void InitData(ExternalCommandData cmdData, String sXmlFileName)
        {
            m_app = cmdData.Application;
            m_doc = cmdData.Application.ActiveUIDocument.Document;
            m_sXmlFileName = sXmlFileName;
            // CleanData sets this list to null after every import, so it must be created again
            // here before AnalyXmlFile appends to it.
            m_arrXmlFloor = new ArrayList();
            m_xmlDoc = null;
            m_lstPipeType = null;
            m_lstDuctType = null;
            m_lstCableTrayType = null;
            m_specialColumnCreateUtils = new SpecialColumnCreateUtils();
        }

        static void CleanData()
        {
            m_app = null;
            m_doc = null;
            m_sXmlFileName = null;
            m_arrXmlFloor = null;
            m_xmlDoc = null;
            m_lstPipeType = null;
            m_lstDuctType = null;
            m_lstCableTrayType = null;
            m_specialColumnCreateUtils = null;
        }

        public static void OpenXml(ExternalCommandData cmdData)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = "文件(.tgl, .xml)|*.tgl;*.xml|所有文件|*.*";
            // Cancelling the file dialog returns before any static field is touched, so there is
            // nothing to clean up.
            if (openFileDialog1.ShowDialog() != DialogResult.OK) return;

            InitData(cmdData, openFileDialog1.FileName);
            AnalyXmlFile();
            // Aborts when parsing produced no document (an unrecognised extension, or Tgl2Xml
            // returning null) or when the equipment settings step fails or is cancelled; nothing
            // is drawn in either case.
            if (m_xmlDoc == null || !InitEquipmentSystem())
            {
                CleanData();
                return;
            }

            // Levels are created before entities are drawn, and UpdateGrid runs after both so that
            // ExtendToAllLevels sees every level this import added.
            CreateLevel();
            DrawEntity();
            UpdateGrid();
            ZoomCurView(cmdData);
            CleanData();

            // Runs after CleanData, so it takes the document from cmdData rather than from m_doc,
            // which is null by now.
            ValdeFen.TgUtility.ModifyColor(cmdData.Application.ActiveUIDocument.Document);
        }

        static void AnalyXmlFile()
        {
            String sData = "";
            Utility.LoadFile(m_sXmlFileName, ref sData);

            // The last four characters, upper-cased, pick the parser, so "Plan.Tgl" gives ".TGL";
            // any other extension leaves m_xmlDoc null and OpenXml stops.
            string sExt = m_sXmlFileName.Substring(m_sXmlFileName.Length-4, 4).ToUpper();
            if (sExt == ".TGL")
                m_xmlDoc = Utility.Tgl2Xml(sData);
            else if (sExt == ".XML")
            {
                m_xmlDoc = new XmlDocument();
                // A null XmlResolver keeps the loader from fetching external resources, such as
                // DTDs, that the file refers to.
                m_xmlDoc.XmlResolver = null;
                m_xmlDoc.Load(m_sXmlFileName);
            }
            if (m_xmlDoc == null) return;

            List<Level> sortedLevels = Utility.GetSortedLevel(m_doc);
            XmlNode xmlRoot = m_xmlDoc.DocumentElement;
            // The descendant axes match Floor elements at any depth below Floor_Table, which can
            // itself sit at any depth below Tangent_obj_data.
            XmlNodeList xmlNodeList = xmlRoot.SelectNodes("//Tangent_obj_data//Floor_Table//Floor");
            // Floors take levels by position: the first Floor node gets the first level in the
            // sorted list, the second gets the next, and so on. With 2 levels and 3 Floor nodes,
            // the third floor receives a null level.
            foreach (XmlNode node in xmlNodeList)
            {
                Level level = null;
                if (sortedLevels.Count > 0)
                {
                    level = sortedLevels[0];
                    sortedLevels.RemoveAt(0);
                }
                REVIT_XmlFloor floor = new REVIT_XmlFloor(m_app, node, xmlRoot, level);
                floor.AnalyEntityCollection();
                m_arrXmlFloor.Add(floor);
            }
        }

        static void CreateLevel()
        {
            foreach (REVIT_XmlFloor floor in m_arrXmlFloor)
            {
                floor.DrawLevel();
            }
        }

        static void DrawEntity()
        {
            ShowProgressForm prsForm = new ShowProgressForm();
            prsForm.StartPosition = FormStartPosition.CenterScreen;
            prsForm.Visible = true;

            // The first pass creates each floor's entities and adds up their counts, so the
            // progress bar's range is known before any drawing starts.
            int nAllCount = 0;
            foreach (REVIT_XmlFloor floor in m_arrXmlFloor)
            {
                floor.m_progressForm = prsForm;
                floor.CreateRevitEntity();
                nAllCount += floor.GetEntityCount();
            }
            prsForm.SetProgressRange(0, nAllCount);

            // Only the first floor that includes a grid draws it, and every later floor is set not
            // to. With floors A (no grid), B (grid) and C (grid), B gets true, C gets false, and A
            // is left at whatever value it already had.
            bool bHaveDraw = false;
            foreach (REVIT_XmlFloor floor in m_arrXmlFloor)
            {
                if (!bHaveDraw && floor.IsIncludeGrid())
                {
                    bHaveDraw = true;
                    floor.m_bDrawGrid = true;
                }
                else if (bHaveDraw)
                    floor.m_bDrawGrid = false;

                floor.DrawEntitys();
            }
            prsForm.Close();
        }

        static void UpdateGrid()
        {
            FilteredElementCollector gridCol = new FilteredElementCollector(m_doc);
            gridCol.OfClass(typeof(Grid));
            // With no grids in the document, no transaction is opened.
            if (gridCol.Count() == 0) return;

            // Revit accepts model changes only inside an open transaction; extending each grid
            // makes it appear on every level, including those just created.
            Transaction transGrid = new Transaction(m_doc, "UpdateGrid");
            transGrid.Start();
            foreach (Element ele in gridCol)
            {
                Grid grid = ele as Grid;
                if (grid != null)
                    grid.ExtendToAllLevels();
            }
            transGrid.Commit();
        }

        /// <summary>
        /// Returns true without showing anything when the form reports that no setting is needed.
        /// Returns false, after showing the notice, when the document lacks valid types, and also
        /// returns false when the dialog is cancelled. On OK it copies the chosen type lists into
        /// the static fields.
        /// </summary>
        static bool InitEquipmentSystem()
        {
            EquipmentSettingForm form = new EquipmentSettingForm();
            form.StartPosition = FormStartPosition.CenterScreen;
            form.m_doc = m_doc;
            form.m_xmlDoc = m_xmlDoc;
            form.m_app = m_app;

            if (!form.IsNeedSetting()) return true;

            string notice = "";
            if (!form.DocmentIsIncludeValidType(ref notice))
            {
                TaskDialog.Show("提示", notice);
                return false;
            }

            form.InitSysType();
            if (form.ShowDialog() != DialogResult.OK) return false;

            m_lstDuctType = form.m_lstDuctType;
            m_lstPipeType = form.m_lstPipeType;
            m_lstCableTrayType = form.m_lstCableTrayType;
            return true;
        }

        /// <summary>
        /// Looks for the open UI view that shows the active view and zooms it to the combined
        /// extent of the elements; if no element has a bounding box there, the view is left
        /// unchanged.
        /// </summary>
        static void ZoomCurView(ExternalCommandData cmdData)
        {
            IList<UIView> lstUView = cmdData.Application.ActiveUIDocument.GetOpenUIViews();
            Autodesk.Revit.DB.View curView = cmdData.Application.ActiveUIDocument.Document.ActiveView;
            foreach (UIView uView in lstUView)
            {
                if (uView.ViewId == curView.Id)
                {
                    BoundingBoxXYZ rect = GetElementRange(cmdData.Application.ActiveUIDocument.Document);
                    if(rect == null) break;
                    uView.ZoomAndCenterRectangle(rect.Min, rect.Max);
                    break;
                }
            }
        }

        /// <summary>
        /// Unions the active-view bounding boxes of every cable tray, pipe, duct and family
        /// instance in the document, not only those just imported. For boxes (0,0,0)-(1,1,1) and
        /// (2,-1,0)-(3,0,5), the result is Min (0,-1,0) and Max (3,1,5).
        /// </summary>
        static BoundingBoxXYZ GetElementRange(Document doc)
        {
            List<Element> lstElement = new List<Element>();
            GetCurentDocmentElement(doc, typeof(CableTray), lstElement);
            GetCurentDocmentElement(doc, typeof(Pipe), lstElement);
            GetCurentDocmentElement(doc, typeof(Duct), lstElement);
            GetCurentDocmentElement(doc, typeof(FamilyInstance), lstElement);

            List<XYZ> lstPoint = new List<XYZ>();
            foreach (Element ele in lstElement)
            {
                BoundingBoxXYZ rect = ele.get_BoundingBox(doc.ActiveView);
                // Elements with no bounding box in the active view are skipped.
                if (rect != null)
                {
                    lstPoint.Add(rect.Min);
                    lstPoint.Add(rect.Max);
                }
            }

            int nNum = lstPoint.Count;
            if (nNum == 0) return null;
            double minX = lstPoint[0].X, maxX = lstPoint[0].X;
            double minY = lstPoint[0].Y, maxY = lstPoint[0].Y;
            double minZ = lstPoint[0].Z, maxZ = lstPoint[0].Z;
            for (int i = 1; i < nNum; i++)
            {
                XYZ pntTemp = lstPoint[i];
                if (minX > pntTemp.X) minX = pntTemp.X;
                if (maxX < pntTemp.X) maxX = pntTemp.X;
                if (minY > pntTemp.Y) minY = pntTemp.Y;
                if (maxY < pntTemp.Y) maxY = pntTemp.Y;
                if (minZ > pntTemp.Z) minZ = pntTemp.Z;
                if (maxZ < pntTemp.Z) maxZ = pntTemp.Z;
            }
            BoundingBoxXYZ result = new BoundingBoxXYZ();
            result.Min = new XYZ(minX, minY, minZ);
            result.Max = new XYZ(maxX, maxY, maxZ);
            return result;
        }

        /// <summary>
        /// Appends every element of the given class to the caller's list without clearing it, so
        /// successive calls accumulate.
        /// </summary>
        static void GetCurentDocmentElement(Document doc, Type typeElement, IList<Element> lstElement)
        {
            FilteredElementCollector col = new FilteredElementCollector(doc);
            col.OfClass(typeElement);
            foreach (Element ele in col)
            {
                lstElement.Add(ele);
            }
        }
    }

    static class PipeUtility
    {
        public static bool IsPipe(Element ent)
        {
            if (ent is Pipe) return true; else return false;
        }

        public static bool IsPipeFitting(Element ent)
        {
            // Reads the category id as a BuiltInCategory value, so the element must have a
            // non-null Category.
            BuiltInCategory cateType = (BuiltInCategory)ent.Category.Id.IntegerValue;
            if (cateType == BuiltInCategory.OST_PipeFitting) return true; else return false;
        }

        public static bool IsSprinkler(Element ent)
        {
            BuiltInCategory cateType = (BuiltInCategory)ent.Category.Id.IntegerValue;
            if (cateType == BuiltInCategory.OST_Sprinklers) return true; else return false;
        }

        /// <summary>
        /// Returns 0 for elements that are not family instances or that have no MEP model;
        /// otherwise returns the connector count.
        /// </summary>
        public static int GetPipeFittingConnectorNum(Element ent)
        {
            FamilyInstance family = ent as FamilyInstance;
            if (family == null || family.MEPModel == null) return 0;
            return family.MEPModel.ConnectorManager.Connectors.Size;
        }

        /// <summary>
        /// A two-connector fitting whose connectors point in one straight direction counts as a
        /// union.
        /// </summary>
        public static bool IsPipeUnionFitting(Element ent)
        {
            if (GetPipeFittingConnectorNum(ent) == 2 && !IsPipeEblowFitting(ent)) return true;
            return false;
        }

        /// <summary>
        /// Builds unit directions from the first connector to the insertion point and from there to
        /// the second connector. A bend is reported when both distances exceed 0.001 and the two
        /// directions differ: connectors at (-1,0,0) and (0,1,0) around the origin give (1,0,0) and
        /// (0,1,0), so it is a bend, while (-1,0,0) and (1,0,0) give the same direction, so it is
        /// not.
        /// </summary>
        public static bool IsPipeEblowFitting(Element ent) //bend
        {
            if (GetPipeFittingConnectorNum(ent) != 2) return false;
            FamilyInstance family = ent as FamilyInstance;
            ConnectorSet cs = family.MEPModel.ConnectorManager.Connectors;
            ConnectorSetIterator csit = cs.ForwardIterator();
            csit.MoveNext();
            Connector cntr1 = csit.Current as Connector;
            csit.MoveNext();
            Connector cntr2 = csit.Current as Connector;
            LocationPoint loc = family.Location as LocationPoint;
            XYZ mid = loc.Point;
            XYZ cntr1_mid = mid - cntr1.Origin;
            XYZ mid_cntr2 = cntr2.Origin - mid;
            cntr1_mid = cntr1_mid.Normalize();
            mid_cntr2 = mid_cntr2.Normalize();
            double cntr1_mid_length = mid.DistanceTo(cntr1.Origin);
            double mid_cntr2_length = mid.DistanceTo(cntr2.Origin);
            if (Math.Abs(cntr1_mid_length) > 0.001 && Math.Abs(mid_cntr2_length) > 0.001 && cntr1_mid.DistanceTo(mid_cntr2) > 0.001) return true;
            return false;
        }

        /// <summary>
        /// Classified by connector count alone: 3 means tee, and 4 means cross below.
        /// </summary>
        public static bool IsPipeTeeFitting(Element ent)
        {
            if (GetPipeFittingConnectorNum(ent) == 3) return true;
            return false;
        }

        public static bool IsPipeCrossFitting(Element ent)
        {
            if (GetPipeFittingConnectorNum(ent) == 4) return true;
            return false;
        }
    }
}
