/*
 * Runs the column commands for Revit: it lists the document's column and structural-column
 * families and types in a tree control, and places, replaces, reads back and deletes column
 * instances. Placing follows one path: GetInterfaceData copies the dialog's sizes for the current
 * shape interface into fields, ConfirmInsertColumnInstance finds or loads the family and finds or
 * creates a matching type, ConvertOffSetPoint shifts each picked point, and AddInstance spreads
 * the column over levels and calls PlaceColumn per piece. State moves through GlobleVar and the
 * fields dWidth, dHeight, dLeft, dUp, m_dAngle and m_materialId, so both preparing calls must
 * precede any placement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ValdeFen;
using System.IO;


namespace SelmeZo
{
    public partial class TgColumnRequestHandler : IExternalEventHandler
    {
        private string m_sRequest = "";
        /// <summary>
        /// Material for new types and structural columns, set by ConfirmInsertColumnInstance from
        /// the dialog's material text; ElementId(-1) stands for the &lt;按类型&gt; choice or a
        /// material that could not be found. JudgeTangentFamilySymbolExist compares type materials
        /// with it, AddRectangleColumnNewInstanceType writes it into new types, and PlaceColumn
        /// writes it into structural columns.
        /// </summary>
        private ElementId m_materialId;
        /// <summary>
        /// dWidth, dHeight, dLeft and dUp hold the dialog values of the current interface in
        /// display units, filled by GetInterfaceData; their meaning shifts with the interface, e.g.
        /// on interface 3 dWidth holds the side count and dHeight the radius, and on interface 2
        /// dHeight is what gets compared with and written to the diameter. Interface 4 leaves them
        /// as the previous call set them.
        /// </summary>
        private double dWidth;
        private double dHeight;
        private double dLeft;
        private double dUp;
        /// <summary>
        /// Rotation in degrees applied to each new column by PlaceColumn: read from
        /// GlobleVar.GbvColAngle before each batch and, in PointColumn, increased by the jig's
        /// rotation.
        /// </summary>
        private double m_dAngle;
        /// <summary>
        /// Set by AddRectangleColumnNewInstanceType: true when the family document had a 材质
        /// parameter that took m_materialId, false otherwise; when false,
        /// ConfirmInsertColumnInstance sets the material on the loaded type in the project instead.
        /// </summary>
        private bool m_bSetMaterial = true;
        /// <summary>
        /// Families and type maps found by InitializeFamily, split by category into 柱 (the
        /// Architecture lists) and 结构柱 (the Construct lists); InitTreeControl builds the tree from
        /// them, and each InitializeFamily call clears and refills all four.
        /// </summary>
        private ArrayList m_ArchitectureFamily = new ArrayList();
        private ArrayList m_ConstructFamily = new ArrayList();
        private ArrayList m_columnArchitectureMaps = new ArrayList();
        private ArrayList m_columnConstructionMaps = new ArrayList();
        #region 事件响应
        public string RequestCmd
        {
            get
            {
                return m_sRequest;
            }
            set
            {
                m_sRequest = value;
            }
        }
        /// <summary>
        /// Fixed name reported for this external event handler.
        /// </summary>
        public string GetName()
        {
            return "ColumnCmd";
        }
        /// <summary>
        /// Keeps GlobleVar's application, UI document and document pointing at the active document
        /// after each change; a sender that isn't an Application leaves them as they were.
        /// </summary>
        public void TgRequest_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            Autodesk.Revit.ApplicationServices.Application app = sender as Autodesk.Revit.ApplicationServices.Application;
            if (app != null)
            {
                UIApplication uiApp = new UIApplication(app);
                GlobleVar.GbvUIapp = uiApp;
                GlobleVar.GbvUIDoc = uiApp.ActiveUIDocument;
                GlobleVar.GbvDoc = uiApp.ActiveUIDocument.Document;
            }
        }
        #endregion

        #region 节点操作

        /// <summary>
        /// 遍历当前文档的所有族，收集柱和结构柱的族和族类型
        /// </summary>
        /// <returns></returns>
        private bool InitializeFamily()
        {
            // Fills the four lists from every Family element in GlobleVar.GbvDoc, sorted by the
            // family category's name; families of any other category are skipped. Any exception
            // ends the scan and returns false, leaving the lists filled only up to that family;
            // otherwise true is returned.
            try
            {
                // Clearing first keeps repeated calls from InitTreeControl from piling up entries.
                m_columnArchitectureMaps.Clear();
                m_columnConstructionMaps.Clear();
                m_ArchitectureFamily.Clear();
                m_ConstructFamily.Clear();
                FilteredElementIterator collectorFamily = (new FilteredElementCollector(GlobleVar.GbvDoc))
                    .OfClass(typeof(Family))
                    .GetElementIterator();

                while (collectorFamily.MoveNext())
                {
                    Family family = collectorFamily.Current as Family;
                    if (family != null)
                    {
                        // The category is matched by its display name text; a family whose
                        // FamilyCategory is null throws here and ends the scan with false.
                        string sClassificationName = family.FamilyCategory.Name;
                        if ("结构柱" == sClassificationName)
                        {
                            // A family is added only if no family with the same Id is already in
                            // the list.
                            bool bExist = false;
                            foreach (Family family1 in m_ConstructFamily)
                            {
                                if (family.Id == family1.Id)
                                {
                                    bExist = true;
                                    break;
                                }
                            }
                            if (!bExist)
                                m_ConstructFamily.Add(family);

                            // Each type of the family becomes a TgSymbolMap when it resolves to a
                            // FamilySymbol with a category; InitTreeControl later groups these
                            // back under their family by Family.Id.
                            ISet<ElementId> familySymbolIds = family.GetFamilySymbolIds();
                            foreach (ElementId symbolId in familySymbolIds)
                            {
                                Element e = GlobleVar.GbvDoc.GetElement(symbolId);
                                FamilySymbol familySymbol = e as FamilySymbol;
                                if (familySymbol != null && familySymbol.Category != null)
                                {
                                    m_columnConstructionMaps.Add(new TgSymbolMap(familySymbol));
                                }
                            }
                        }
                        else if ("柱" == sClassificationName)
                        {
                            bool bExist = false;
                            foreach (Family family1 in m_ArchitectureFamily)
                            {
                                if (family.Id == family1.Id)
                                {
                                    bExist = true;
                                    break;
                                }
                            }
                            if (!bExist)
                                m_ArchitectureFamily.Add(family);

                            ISet<ElementId> familySymbolIds = family.GetFamilySymbolIds();
                            foreach (ElementId symbolId in familySymbolIds)
                            {
                                Element e = GlobleVar.GbvDoc.GetElement(symbolId);
                                FamilySymbol familySymbol = e as FamilySymbol;
                                if (familySymbol != null && familySymbol.Category != null)
                                {
                                    m_columnArchitectureMaps.Add(new TgSymbolMap(familySymbol));
                                }
                            }

                        }

                    }

                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 初始化树节点
        /// </summary>
        public void InitTreeControl()
        {
            // Rebuilds the two-level column tree in GlobleVar.GbvColTreeCol from freshly scanned
            // family lists; after a failed scan the tree shows whatever the lists hold.
            InitializeFamily();
            // Removes the first node until none remain, so indexes 0 and 1 below always refer to
            // the two category nodes added next.
            while(GlobleVar.GbvColTreeCol.Nodes.Count>0)
            {
                GlobleVar.GbvColTreeCol.Nodes[0].Remove();
            }

            // Tag records node depth: 2 on the two category nodes, 3 on family nodes and 4 on type
            // nodes.
            GlobleVar.GbvColTreeCol.Nodes.Add("柱");
            GlobleVar.GbvColTreeCol.Nodes[0].Tag = 2;

            GlobleVar.GbvColTreeCol.Nodes.Add("结构柱");
            GlobleVar.GbvColTreeCol.Nodes[1].Tag = 2;

            // j is the index of the family node just appended and i the index of the type node
            // under it; Add appends, so for the third family j is 2 and its first matching type
            // sits at Nodes[2].Nodes[0].
            int j = 0;

            foreach (Family family in m_ArchitectureFamily)
            {
                GlobleVar.GbvColTreeCol.Nodes[0].Nodes.Add(family.Name);
                GlobleVar.GbvColTreeCol.Nodes[0].Nodes[j].Tag = 3;

                int i = 0;
                foreach (TgSymbolMap symbolMap in m_columnArchitectureMaps)
                {
                    // Every map entry is checked for each family, so a family's types appear in
                    // the order they were collected, and a family with no usable type gets a node
                    // with no children.
                    if (family.Id == symbolMap.ElementType.Family.Id)
                    {
                        GlobleVar.GbvColTreeCol.Nodes[0].Nodes[j].Nodes.Add(symbolMap.ElementType.Name);
                        GlobleVar.GbvColTreeCol.Nodes[0].Nodes[j].Nodes[i].Tag = 4;
                        i++;
                    }
                }
                j++;
            }
            j = 0;
            #region
            foreach (Family family in m_ConstructFamily)
            {
                GlobleVar.GbvColTreeCol.Nodes[1].Nodes.Add(family.Name);
                GlobleVar.GbvColTreeCol.Nodes[1].Nodes[j].Tag = 3;

                int i = 0;
                foreach (TgSymbolMap symbolMap in m_columnConstructionMaps)
                {
                    if (family.Id == symbolMap.ElementType.Family.Id)
                    {
                        GlobleVar.GbvColTreeCol.Nodes[1].Nodes[j].Nodes.Add(symbolMap.ElementType.Name);
                        GlobleVar.GbvColTreeCol.Nodes[1].Nodes[j].Nodes[i].Tag = 4;
                        i++;
                    }
                }
                j++;
                #endregion
            }
            //m_columnArchitectureMaps 储存柱类型symbol信息
            //m_columnConstructionMaps 储存结构柱类型symbol信息

            GlobleVar.GbvColTreeCol.ExpandAll();
            // After expanding, the 柱 category node is selected.
            GlobleVar.GbvColTreeCol.SelectedNode = GlobleVar.GbvColTreeCol.Nodes[0];
            // GbvSetSplLabelText acts once: the dialog's label is set on the first rebuild after
            // the flag is raised, then the flag is cleared.
            if (GlobleVar.GbvSetSplLabelText)
            {
                GlobleVar.GbvColDlg.SetSplTabLabelText();
                GlobleVar.GbvSetSplLabelText = false;
            }

        }
        /// <summary>
        /// 获取界面数据
        /// </summary>
        private void GetInterfaceData()
        {
            switch (GlobleVar.GbvCurInterface)
            {
                case 1:
                    dWidth = Convert.ToDouble(GlobleVar.GbvRectWidth);
                    dHeight = Convert.ToDouble(GlobleVar.GbvRectDepth);
                    dLeft = Convert.ToDouble(GlobleVar.GbvRectWidthLeft);
                    dUp = Convert.ToDouble(GlobleVar.GbvRectDepthUp);
                    break;
                case 2:
                    dWidth = Convert.ToDouble(GlobleVar.GbvCircleWidth);
                    dHeight = Convert.ToDouble(GlobleVar.GbvCircleDepth);
                    dLeft = Convert.ToDouble(GlobleVar.GbvCircleWidthLeft);
                    dUp = Convert.ToDouble(GlobleVar.GbvCircleDepthUp);
                    break;
                // On interface 3 dWidth receives the side count and dHeight the radius, not sizes
                // along two axes.
                case 3:
                    dWidth = Convert.ToDouble(GlobleVar.GbvMultiSides);
                    dHeight = Convert.ToDouble(GlobleVar.GbvMultiRadius);
                    dLeft = Convert.ToDouble(GlobleVar.GbvMultiWidthLeft);
                    dUp = Convert.ToDouble(GlobleVar.GbvMultiDepthUp);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 创建Jig族文件
        /// </summary>
        private void CreatColumnJigFileAndLoad() 
        {
            // GetInterfaceData must run first so the jig family is built from the dialog's current
            // sizes; the jig is then loaded at the active view's scale.
            GetInterfaceData();
            double dAngle = System.Convert.ToDouble(GlobleVar.GbvColAngle);
            GlobleVar.GbvJig.CreatColumnJigFile(dWidth, dHeight, dLeft, dUp, GlobleVar.GbvCurInterface, dAngle);
            GlobleVar.GbvJig.CreatJigFile(GlobleVar.GbvDoc.ActiveView.Scale);
        }

        #endregion

        #region 具体插入操作
        /// <summary>
        /// 点插方式插入
        /// </summary>
        public void PointColumn(UIApplication uiApp)
        {
            // Places columns at points picked one after another. Interface 4 asks for a plain
            // point; the other interfaces build a temporary jig family with the dialog's shape,
            // let the user place it, read its point and rotation, and delete it before the real
            // column is created.
            try
            {
                if (GlobleVar.GbvCurInterface != 4)
            {
                GlobleVar.GbvJig.GbvbCreatJigFile = true;
                // The jig receives the current process's main window handle and the active UI
                // application and document before its family is built.
                GlobleVar.GbvJig.GbvRevitHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
                GlobleVar.GbvJig.GbvRevitWindow = new TgRevitWindowHandle(GlobleVar.GbvJig.GbvRevitHandle);
                GlobleVar.GbvJig.GbvUIapp = uiApp;
                GlobleVar.GbvJig.GbvUIDoc = uiApp.ActiveUIDocument;
                GlobleVar.GbvJig.GbvDoc = uiApp.ActiveUIDocument.Document;
                CreatColumnJigFileAndLoad();
            }
            XYZ point = new XYZ(0, 0, 0);
            // Each pass places at most one column; the loop ends when a pass gets no jig element,
            // when placing fails, or through an exception.
            while (true)
            {
                TgUtility.SetForegroundWindow(GlobleVar.GbvRevitHandle);
                // Both outputs are cleared every pass so a point or element left by the previous
                // pass can't count as a new placement.
                GlobleVar.GbvJig.GbvAddedElementId = null;
                GlobleVar.GbvJig.GbvAddedPoint = null;
                if (GlobleVar.GbvCurInterface == 4)
                {
                    point = GlobleVar.GbvUIDoc.Selection.PickPoint("请选择要插入结构柱的插入点:");
                }
                else
                {
                    GlobleVar.GbvJig.SetJigToCurrent(null);
                    point = GlobleVar.GbvJig.GbvAddedPoint;
                }

                    // The angle is read afresh each pass, so the jig rotation added below applies
                    // to one placement only.
                    m_dAngle = System.Convert.ToDouble(GlobleVar.GbvColAngle);
                // A pass with no jig element on interfaces 1 to 3 ends the loop; on interface 4,
                // cancelling PickPoint throws instead and leaves through the outer catch.
                if (GlobleVar.GbvJig.GbvAddedElementId != null || GlobleVar.GbvCurInterface == 4)
                {
                    if (GlobleVar.GbvJig.GbvAddedElementId != null)
                    {
                        GlobleVar.GbvJig.DeleteJigElement();
                        // The jig rotation is in radians and 57.29577951308232 is 180/π, so a
                        // quarter turn of π/2 adds 90 degrees to the dialog angle.
                        double dAngle = 57.29577951308232 * GlobleVar.GbvJig.GbvRotation;
                            m_dAngle += dAngle;
                    }
                    FamilySymbol familytype = null;
                    // Type preparation runs before the transaction below, since it may edit the
                    // family document; a result other than 1 (0 on error, 2 when the user declines
                    // a new type) skips this point and the loop asks for the next one.
                    if (ConfirmInsertColumnInstance(ref familytype) == 1)
                    {
                        Transaction trans = new Transaction(GlobleVar.GbvDoc, "CreatColumn");
                        try
                        {
                                trans.Start();
                            double dAPIXOffset = 0;
                            double dAPIYOffset = 0;
                            double dAPIZOffset = 0;
                            // When the jig gives no point nothing is placed, but the empty
                            // transaction is still committed.
                            if (point != null)
                            {
                                ConvertOffSetPoint(point, ref dAPIXOffset, ref dAPIYOffset, ref dAPIZOffset);
                                XYZ point2DOffSet = new XYZ(dAPIXOffset, dAPIYOffset, dAPIZOffset);
                                AddInstance(familytype, point2DOffSet);
                            }

                            if (trans != null)
                                trans.Commit();
                        }
                        catch (Exception e)
                        {
                            // Any exception while placing rolls back this one column and ends the
                            // loop; earlier columns stay committed.
                            trans.RollBack();
                            break;
                        }
                    }
                }
                else
                    break;
            }

            }
            catch (Exception e)
            {
            }

            // Reached after the loop and after any caught exception, so the jig family is unloaded
            // and its file deleted whenever one was built.
            if (GlobleVar.GbvCurInterface != 4)
                GlobleVar.GbvJig.UnloadJigFamilyAndDeleteFile();
        }
        /// <summary>
        /// 轴网交点插入
        /// </summary>
        public void LineColumn()
        {                
            // Places a column at every point where a picked grid crosses another grid in the
            // document, repeating with a new grid until the pick is cancelled (PickObject throws)
            // or type preparation does not return 1.
            try
            {
                GetInterfaceData();
                while (true)
                {
                    Selection selection = GlobleVar.GbvUIDoc.Selection;
                    ISelectionFilter selectionFilter = new TgSelectionFilter("轴网");
                    TgUtility.SetForegroundWindow(GlobleVar.GbvRevitHandle);
                    Reference selElement = selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, selectionFilter, "请选择一条轴网:");

                    FamilySymbol familytype = null;
                    // Any result other than 1, including the user declining a new type, ends the
                    // command.
                    if (ConfirmInsertColumnInstance(ref familytype) == 1)
                    {
                        m_dAngle = System.Convert.ToDouble(GlobleVar.GbvColAngle);
                        Transaction trans = new Transaction(GlobleVar.GbvDoc, "CreatColumn");
                        // CloumnWarningSwallower is attached as this transaction's failures
                        // preprocessor, so failures raised while placing the whole batch go
                        // through it before the commit.
                        FailureHandlingOptions fohTransaction = trans.GetFailureHandlingOptions();
                        fohTransaction.SetFailuresPreprocessor(new CloumnWarningSwallower());
                        trans.SetFailureHandlingOptions(fohTransaction);
                        try
                        {
                            trans.Start();
                            Element e = GlobleVar.GbvDoc.GetElement(selElement);
                            Grid gridFirst = e as Grid;
                            FilteredElementCollector allGridCollector = new FilteredElementCollector(GlobleVar.GbvDoc);
                            try
                            {
                                // An element either is or isn't an element type, so this OR filter
                                // passes every element; the Grid test below then keeps the grids.
                                // An exception from WherePasses is ignored and the collector is
                                // used as it stands.
                                allGridCollector.WherePasses(new LogicalOrFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true)));
                            }
                            catch (Exception ex)
                            {
                            }
                            foreach (Element ele in allGridCollector)
                            {
                                if (ele is Grid)
                                {
                                    Grid gridSecond = ele as Grid;
                                    if (gridFirst.Id != gridSecond.Id)//绘线时避免进入自身
                                    {
                                        XYZ intersectionPnt = new XYZ();
                                        // When GetIntersectionForCurve returns true a column is
                                        // placed at intersectionPnt, one per crossing grid;
                                        // bTestInterSect makes PlaceColumn ask the user before
                                        // keeping a column where another instance already stands.
                                        if (TgUtility.GetIntersectionForCurve(gridFirst.Curve, gridSecond.Curve, ref intersectionPnt))
                                        {
                                            double dAPIXOffset = 0;
                                            double dAPIYOffset = 0;
                                            double dAPIZOffset = 0;
                                            ConvertOffSetPoint(intersectionPnt, ref dAPIXOffset, ref dAPIYOffset, ref dAPIZOffset);
                                            XYZ point2DOffSet = new XYZ(dAPIXOffset, dAPIYOffset, dAPIZOffset);
                                            AddInstance(familytype, point2DOffSet, true);
                                        }

                                    }
                                }
                            }

                            // One commit covers all columns of this grid; an exception anywhere
                            // rolls back all of them and ends the command.
                            trans.Commit();
                        }
                        catch (Exception e)
                        {
                            trans.RollBack();
                            break;
                        }
                    }
                    else
                        break;

                }
            }
            catch (Exception e)
            {
                return;
            }
        }
        /// <summary>
        /// 框选轴网区域的布置交点
        /// </summary>
        public void RegionColumn()
        {
            // Places columns at the crossings of grids chosen by a rectangle, handling each pair
            // of selected grids once within one transaction.
            try
            {
                GetInterfaceData();
                Selection selection = GlobleVar.GbvUIDoc.Selection;
                ISelectionFilter selectionFilter = new TgSelectionFilter("轴网");
                TgUtility.SetForegroundWindow(GlobleVar.GbvRevitHandle);
                IList<Element> elementSet = null;
                // An empty rectangle asks again; cancelling throws and leaves through the outer
                // catch.
                while (elementSet == null || elementSet.Count == 0)
                {
                    elementSet = selection.PickElementsByRectangle(selectionFilter, "请框选来选择一个轴网集：");
                }
                // The copy lets grids already handled be set to null without touching the list
                // being enumerated.
                Element[] gridArray = new Element[elementSet.Count];
                elementSet.CopyTo(gridArray, 0);
                FamilySymbol familytype = null;
                if (ConfirmInsertColumnInstance(ref familytype) == 1)
                {
                    m_dAngle = System.Convert.ToDouble(GlobleVar.GbvColAngle);
                    Transaction trans = new Transaction(GlobleVar.GbvDoc, "CreatColumn");
                    try
                    {
                        trans.Start();
                        // Each pair is handled once: a grid is paired with every non-null grid in
                        // gridArray and then nulled there. With grids A, B and C, A meets B and C,
                        // B then meets only C, and C meets none, giving three crossings rather
                        // than six.
                        foreach (Element e in elementSet)
                        {
                            if (e is Grid)
                            {
                                Grid gridFirst = e as Grid;
                                foreach (Element ele1 in gridArray)
                                {
                                    if (ele1 != null && ele1 is Grid)
                                    {
                                        Grid gridSecond = ele1 as Grid;
                                        if (gridFirst.Id != gridSecond.Id)//绘线时避免进入自身
                                        {
                                            XYZ intersectionPnt = new XYZ();
                                            if (TgUtility.GetIntersectionForCurve(gridFirst.Curve, gridSecond.Curve, ref intersectionPnt))
                                            {
                                                double dAPIXOffset = 0;
                                                double dAPIYOffset = 0;
                                                double dAPIZOffset = 0;
                                                ConvertOffSetPoint(intersectionPnt, ref dAPIXOffset, ref dAPIYOffset, ref dAPIZOffset);
                                                XYZ point2DOffSet = new XYZ(dAPIXOffset, dAPIYOffset, dAPIZOffset);
                                                AddInstance(familytype, point2DOffSet, true);
                                            }
                                        }
                                    }
                                }
                                // i counts positions in gridArray, nulls and non-grids included,
                                // so it stops on gridFirst's own slot, which is then set to null.
                                int i = 0;
                                foreach (Element e1 in gridArray)
                                {
                                    if (e1 == null)
                                    {
                                        i++;
                                        continue;
                                    }
                                    else
                                    {
                                        if (e1 is Grid)
                                        {
                                            Grid gridSecond = e1 as Grid;
                                            if (gridFirst.Id == gridSecond.Id)
                                            {
                                                gridArray[i] = null;
                                                break;

                                            }
                                            else
                                                i++;
                                        }
                                        else
                                            i++;
                                    }
                                }
                            }
                        }

                        // All crossings are committed together; an exception rolls back every
                        // column of the region.
                        trans.Commit();
                    }
                    catch (Exception e)
                    {
                        trans.RollBack();
                    }
                }
            }
            catch (Exception e)
            {
                return;
            }
        }

        /// <summary>
        /// Replaces picked columns with columns of the dialog's type at the same location points,
        /// repeating until a pick is cancelled (PickObjects throws) or a transaction fails.
        /// Deletion and creation use separate transactions, so the old columns are removed and
        /// committed before the new ones are created.
        /// </summary>
        public void ReplaceColumn()
        {
            try
            {
                GetInterfaceData();
                while (true)
                {
                    Selection selection = GlobleVar.GbvUIDoc.Selection;
                    ISelectionFilter selectionFilter = new TgSelectionFilter("柱", "结构柱");
                    TgUtility.SetForegroundWindow(GlobleVar.GbvRevitHandle);
                    IList<Reference> selRefColumns = selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, selectionFilter, "请选择被替换的柱子（支持多选）:");
                    // The picks pass through TgUtility.SelectCurLevelElement, and only the
                    // references it returns are replaced.
                    selRefColumns = TgUtility.SelectCurLevelElement(selRefColumns, GlobleVar.GbvDoc);
                    // The new type is made ready before anything is deleted, so a refused or failed
                    // type leaves the old columns in place.
                    FamilySymbol familytype = null;
                    if (ConfirmInsertColumnInstance(ref familytype) != 1)
                        continue;
                    Transaction trans = new Transaction(GlobleVar.GbvDoc, "CreatColumn");
                    bool bFind = false;
                    // The new columns' angle comes from the dialog, not from the columns being
                    // replaced.
                    m_dAngle = Convert.ToDouble(GlobleVar.GbvColAngle);
                    List<XYZ> columns = new List<XYZ>();
                    try
                    {
                        trans.Start();
                        foreach (Reference r in selRefColumns)
                        {
                            Element e = GlobleVar.GbvDoc.GetElement(r);
                            if (e is FamilyInstance && e is FamilyInstance)
                            {
                                // The point is recorded before the structural-type test, so once
                                // any column is deleted a new one is placed at every recorded
                                // point. An element whose Location is not a LocationPoint makes
                                // locationPoint null, the next line throws, the deletion is rolled
                                // back and the loop ends.
                                LocationPoint locationPoint = e.Location as LocationPoint;
                                XYZ pnt = locationPoint.Point;
                                columns.Add(pnt);

                                FamilyInstance pColumn = e as FamilyInstance;
                                // Only non-structural instances and structural columns are
                                // deleted; a failing delete is ignored and leaves bFind as it was.
                                if (pColumn.StructuralType == StructuralType.NonStructural || pColumn.StructuralType == StructuralType.Column)
                                {
                                    try
                                    {
                                        GlobleVar.GbvDoc.Delete(e.Id);
                                        bFind = true;
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                            }
                        }

                        trans.Commit();
                    }
                    catch (Exception e)
                    {

                        trans.RollBack();
                        break;
                    }
                    // bFind is true when at least one delete went through; otherwise no new
                    // columns are made and the loop asks for another pick.
                    if (bFind)
                    {
                        Transaction tr = new Transaction(GlobleVar.GbvDoc, "CreatColumn");
                        try
                        {
                            tr.Start();
                            double dAPIXOffset = 0;
                            double dAPIYOffset = 0;
                            double dAPIZOffset = 0;
                            foreach (XYZ pnt in columns)
                            {
                                // The three offset variables are reused across points;
                                // ConvertOffSetPoint sets all three on interfaces 1 to 4, so no
                                // value carries over.
                                ConvertOffSetPoint(pnt, ref dAPIXOffset, ref dAPIYOffset, ref dAPIZOffset);
                                XYZ point2DOffSet = new XYZ(dAPIXOffset, dAPIYOffset, dAPIZOffset);
                                AddInstance(familytype, point2DOffSet);
                            }
                            tr.Commit();
                        }
                        catch (Exception e)
                        {
                            // A failure here rolls back the new columns only; the deletions stay
                            // committed and the loop ends.
                            tr.RollBack();
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Reads one picked column back into the dialog: it switches GlobleVar.GbvCurInterface to
        /// the shape its family name matches and passes its size strings through
        /// SetCurInterfaceGetData, which changes what the next placing command builds.
        /// </summary>
        public void PickUpColumn()
        {
            try
            {
                // bInterNot marks a recognised shape family; bRbInter marks a regular-polygon
                // family, whose radius is read after the name chain.
                bool bInterNot = false;
                bool bRbInter = false;
                Selection selection = GlobleVar.GbvUIDoc.Selection;
                ISelectionFilter selectionFilter = new TgSelectionFilter("柱", "结构柱");
                TgUtility.SetForegroundWindow(GlobleVar.GbvRevitHandle);
                Reference selRefColumns = selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, selectionFilter, "请选择要拾取的柱子:");

                Transaction trans = new Transaction(GlobleVar.GbvDoc, "CreatColumn");
                try
                {
                    trans.Start();
                    Element e = GlobleVar.GbvDoc.GetElement(selRefColumns);

                    trans.Commit();
                    if (e is FamilyInstance)
                    {

                        FamilyInstance pColumn = e as FamilyInstance;
                        if (pColumn == null)
                        {
                            return;
                        }
                        string sWidth = "";
                        string sHeight = "";
                        bool bRbRectangle = true;
                        // bRbRectangle is false for any structural type other than NonStructural
                        // and goes to the dialog as the third argument.
                        if (pColumn.StructuralType != StructuralType.NonStructural)
                        {
                            bRbRectangle = false;//结构柱
                        }

                        FamilySymbol familySymbol = pColumn.Symbol;
                        if (familySymbol == null)
                        {
                            return;
                        }
                        // Removing 建筑_ and 结构_ lets both variants of a shape match one name:
                        // Tg结构_正五边形 becomes Tg正五边形, which sets sWidth to "5". The rectangular
                        // families are compared by their full names instead.
                        string sFamName = familySymbol.Family.Name.Replace("建筑_", "").Replace("结构_", "");
                        if (familySymbol.Family.Name == "Tg结构_矩形柱" || familySymbol.Family.Name == "Tg建筑_矩形柱")
                        {
                            bInterNot = true;
                            double depth = 0;
                            double width = 0;
                            // Sizes come from the type's 深度 and 宽度 parameters, converted with
                            // TgUnit.CovertFromAPI, the reverse of the conversion used when types
                            // are created; a missing parameter leaves 0.
                            foreach (Parameter param in familySymbol.Parameters)
                            {
                                if (param.Definition.Name == "深度")
                                {
                                    depth = TgUnit.CovertFromAPI(GlobleVar.GbvDoc, param.AsDouble());
                                }
                                if (param.Definition.Name == "宽度")
                                {
                                    width = TgUnit.CovertFromAPI(GlobleVar.GbvDoc, param.AsDouble());
                                }
                            }
                            // Interface 1 receives width then depth, the same order
                            // GetInterfaceData reads its rectangle fields in.
                            GlobleVar.GbvCurInterface = 1;
                            sWidth = width.ToString();
                            sHeight = depth.ToString();
                        }
                        else if (sFamName == "Tg圆柱")
                        {
                            double diameter = 0;
                            foreach (Parameter param in familySymbol.Parameters)
                            {
                                if (param.Definition.Name == "直径")
                                {
                                    diameter = TgUnit.CovertFromAPI(GlobleVar.GbvDoc, param.AsDouble());
                                }
                            }
                            sWidth = diameter.ToString();
                            GlobleVar.GbvCurInterface = 2;
                            bInterNot = true;
                        }
                        else if (sFamName == "Tg正三角形")
                        {
                            // For polygons sWidth carries the side count, as GbvMultiSides does on
                            // interface 3, and sHeight the radius read below.
                            sWidth = "3";
                            bRbInter = true;
                        }
                        else if (sFamName == "Tg正四边形")
                        {
                            sWidth = "4";
                            bRbInter = true;
                        }
                        else if (sFamName == "Tg正五边形")
                        {
                            sWidth = "5";
                            bRbInter = true;
                        }
                        else if (sFamName == "Tg正六边形")
                        {
                            sWidth = "6";
                            bRbInter = true;
                        }
                        else if (sFamName == "Tg正七边形")
                        {
                            sWidth = "7";
                            bRbInter = true;
                        }
                        else if (sFamName == "Tg正八边形")
                        {
                            sWidth = "8";
                            bRbInter = true;
                        }
                        else if (sFamName == "Tg正九边形")
                        {
                            sWidth = "9";
                            bRbInter = true;
                        }
                        else if (sFamName == "Tg正十边形")
                        {
                            sWidth = "10";
                            bRbInter = true;
                        }
                        else if (sFamName == "Tg正十一边形")
                        {
                            sWidth = "11";
                            bRbInter = true;
                        }
                        else if (sFamName == "Tg正十二边形")
                        {
                            sWidth = "12";
                            bRbInter = true;
                        }

                        // Every polygon family shares the 半径 lookup and interface 3.
                        if (bRbInter)
                        {
                            double radius = 0;
                            foreach (Parameter param in familySymbol.Parameters)
                            {
                                if (param.Definition.Name == "半径")
                                {
                                    radius = TgUnit.CovertFromAPI(GlobleVar.GbvDoc, param.AsDouble());
                                }
                            }
                            sHeight = radius.ToString();
                            GlobleVar.GbvCurInterface = 3;
                            bInterNot = true;
                        }

                        // A family matching none of the names switches to interface 4 with the
                        // family name and type name in place of sizes.
                        if (!bInterNot)
                        {
                            sWidth = familySymbol.Family.Name;
                            sHeight = familySymbol.Name;
                            GlobleVar.GbvCurInterface = 4;
                        }
                        GlobleVar.GbvColDlg.SetCurInterfaceGetData(sWidth, sHeight, bRbRectangle);
                    }
                }
                catch (Exception e)
                {
                    trans.RollBack();
                }

            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Deletes picked non-structural columns and structural columns in one transaction per
        /// pick, repeating until a pick is cancelled (PickObjects throws) or a commit fails; a
        /// delete that fails is skipped without stopping the rest.
        /// </summary>
        public void DeleteColumn()
        {
            try
            {
                while (true)
                {
                    Selection selection = GlobleVar.GbvUIDoc.Selection;
                    ISelectionFilter selectionFilter = new TgSelectionFilter("柱", "结构柱");
                    TgUtility.SetForegroundWindow(GlobleVar.GbvRevitHandle);
                    IList<Reference> selRefColumns = selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, selectionFilter, "请选择要删除的柱子（支持多选）:");
                    // Only references returned by TgUtility.SelectCurLevelElement are deleted.
                    selRefColumns = TgUtility.SelectCurLevelElement(selRefColumns, GlobleVar.GbvDoc);
                    Transaction trans = new Transaction(GlobleVar.GbvDoc, "CreatColumn");
                    try
                    {
                        trans.Start();
                        foreach (Reference r in selRefColumns)
                        {
                            Element e = GlobleVar.GbvDoc.GetElement(r);
                            if (e is FamilyInstance)
                            {
                                FamilyInstance pColumn = e as FamilyInstance;
                                if (pColumn.StructuralType == StructuralType.NonStructural || pColumn.StructuralType == StructuralType.Column)
                                {
                                    try
                                    {
                                        GlobleVar.GbvDoc.Delete(e.Id);
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                            }
                        }

                        trans.Commit();
                    }
                    catch (Exception e)
                    {

                        trans.RollBack();
                        break;
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
        #endregion

        #region 通用函数
        /// <summary>
        /// Builds the expected family name and category for interface iIndex and scans the
        /// document's families for one matching both. A set radio flag gives the 柱 category with
        /// the Tg建筑_ prefix, a cleared one the 结构柱 category with Tg结构_. family is overwritten with
        /// each family examined, so on false it holds the last one seen or null; callers go by the
        /// return value. Any exception returns false.
        /// </summary>
        public bool JudgeTangentFamilyExist(int iIndex, ref Family family)
        {
            string sFamilyName = "";
            string sFamilycategoryName = "";

            switch (iIndex)
            {
                case 1:
                    if (GlobleVar.GbvRectRadio)
                    {
                        sFamilyName = "Tg建筑_矩形柱";
                        sFamilycategoryName = "柱";
                    }
                    else
                    {
                        sFamilyName = "Tg结构_矩形柱";
                        sFamilycategoryName = "结构柱";
                    }
                    break;
                case 2:
                    if (GlobleVar.GbvCircleRadio)
                    {
                        sFamilyName = "Tg建筑_圆柱";
                        sFamilycategoryName = "柱";
                    }
                    else
                    {
                        sFamilyName = "Tg结构_圆柱";
                        sFamilycategoryName = "结构柱";
                    }
                    break;
                // Polygon names end with GetMultiColumnFamilyName: 6 sides on the structural side
                // gives Tg结构_正六边形.
                case 3:
                    if (GlobleVar.GbvMultiRadio)
                    {
                        sFamilyName = "Tg建筑_";
                        sFamilycategoryName = "柱";
                    }
                    else
                    {
                        sFamilyName = "Tg结构_";
                        sFamilycategoryName = "结构柱";
                    }
                    int iSides = Convert.ToInt32(GlobleVar.GbvMultiSides);
                    sFamilyName += GetMultiColumnFamilyName(iSides);
                    break;
                // Interface 4 takes both names from the dialog's selection; an interface outside 1
                // to 4 leaves both names empty.
                case 4:
                    sFamilyName = GlobleVar.GbvColDlg.GetSplPageFamilyText();
                    sFamilycategoryName = GlobleVar.GbvColDlg.GetSplPageFamilycategoryName();
                    break;
            }
            try
            {
                FilteredElementIterator lookUpCollector = (new FilteredElementCollector(GlobleVar.GbvDoc))
                .OfClass(typeof(Family))
                .GetElementIterator();
                bool bFind = false;
                while (lookUpCollector.MoveNext())
                {
                    family = lookUpCollector.Current as Family;
                    if (family != null)
                    {
                        string sClassificationName = family.FamilyCategory.Name;
                        // The category is compared by its display name, the same text
                        // InitializeFamily uses.
                        if (sFamilycategoryName == sClassificationName && family.Name == sFamilyName)
                        {
                            bFind = true;
                            break;
                        }
                    }
                }
                return bFind;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Loads the .rfa file for interface iIndex from the folder given by
        /// TgUtility.GetTgFamilyPath inside its own transaction, returning false when the file is
        /// missing or loading throws. ConfirmInsertColumnInstance searches for the family again
        /// afterwards, so a load that brings in nothing matching is caught there.
        /// </summary>
        public bool LoadTangentFamily(int iIndex, ref Family family)
        {
            string sFamilyPath = TgUtility.GetTgFamilyPath();
            string sFullPath = "";
            Transaction trans = new Transaction(GlobleVar.GbvDoc, "CreatColumn");
            string sFamilyTypeName = "";
            // Architectural files sit under a 建筑 subfolder and structural ones under 结构; with
            // GbvRectRadio set, interface 1 loads the root folder plus \建筑\Tg建筑_矩形柱.rfa.
            switch (iIndex)
            {
                case 1:
                    if (GlobleVar.GbvRectRadio)
                        sFamilyTypeName = "\\建筑\\Tg建筑_矩形柱.rfa";
                    else
                        sFamilyTypeName = "\\结构\\Tg结构_矩形柱.rfa";
                    sFullPath = sFamilyPath + sFamilyTypeName;
                    break;
                case 2:
                    if (GlobleVar.GbvCircleRadio)
                        sFamilyTypeName = "\\建筑\\Tg建筑_圆柱.rfa";
                    else
                        sFamilyTypeName = "\\结构\\Tg结构_圆柱.rfa";
                    sFullPath = sFamilyPath + sFamilyTypeName;
                    break;
                case 3:
                    if (GlobleVar.GbvMultiRadio)
                        sFamilyTypeName = "\\建筑\\Tg建筑_";
                    else
                        sFamilyTypeName = "\\结构\\Tg结构_";
                    int iSides = Convert.ToInt32(GlobleVar.GbvMultiSides);
                    sFullPath = sFamilyPath + sFamilyTypeName + GetMultiColumnFamilyName(iSides) + ".rfa";
                    break;
                // On interface 4 sFamilyTypeName is still empty, so the file is looked for
                // directly in the root folder under the dialog's family name.
                case 4:
                    sFullPath = sFamilyPath + sFamilyTypeName + @"\" + GlobleVar.GbvColDlg.GetSplPageFamilyText() + ".rfa";
                    break;
            }
            try
            {
                // A missing file returns false before any transaction is started.
                if (File.Exists(sFullPath))
                {
                    try
                    {
                        trans.Start();
                        GlobleVar.GbvDoc.LoadFamily(sFullPath, out family);
                        trans.Commit();
                        return true;
                    }
                    catch (Exception e)
                    {
                        trans.RollBack();
                        return false;
                    }
                }
                else return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Finds a type of family by exact name. familyType is overwritten with each symbol
        /// examined, so on false it holds the last one seen, which can be a type of another name;
        /// only the return value tells whether it matched.
        /// </summary>
        public bool JudgeTangentFamilySymbolExist(string sfamilyTypeName, Family family, ref FamilySymbol familyType)
        {
            try
            {
                bool bFind = false;
                foreach (ElementId id in family.GetFamilySymbolIds())
                {
                    Element element = GlobleVar.GbvDoc.GetElement(id);
                    familyType = element as FamilySymbol;
                    if (familyType != null && familyType.Category != null && familyType.Name == sfamilyTypeName)
                    {
                        bFind = true;
                        break;
                    }
                }
                return bFind;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the first type named sfamilyTypeName and scores its parameters against the dialog
        /// values, returning 0, 1 or 2 as the comment below states. Sizes match within 0.01 in the
        /// units TgUnit.CovertFromAPI returns, and the material counts only for the architectural
        /// option of interfaces 1 to 3. On 0, familyType holds the last symbol examined; an
        /// exception returns 0.
        /// </summary>
        public int JudgeTangentFamilySymbolExist(string sfamilyTypeName, Family family, ref FamilySymbol familyType, double dGetWidth, double dGetDepth, int iIndex = 1)
        {
            int iIsFind = 0;//结果,0：名字和参数值都不存在 1：名字存在但是参数值不都相符 2：名称和参数都相符
            try
            {
                foreach (ElementId id in family.GetFamilySymbolIds())
                {
                    Element element = GlobleVar.GbvDoc.GetElement(id);
                    familyType = element as FamilySymbol;
                    if (familyType != null && familyType.Category != null)
                    {
                        int iSign = 0;
                        if (familyType.Name == sfamilyTypeName)
                        {
                            foreach (Parameter param in familyType.Parameters)
                            {
                                switch (iIndex)
                                {
                                    case 1:
                                        // Example: dialog depth 600 and width 400 against a type
                                        // with 600 and 400.005 gives 2 points; with the
                                        // architectural option a matching 材质 adds the third point
                                        // a full match needs.
                                        if (param.Definition.Name == "深度" && Math.Abs(dGetDepth - TgUnit.CovertFromAPI(GlobleVar.GbvDoc, param.AsDouble())) < 0.01)
                                        {
                                            iSign += 1;
                                        }
                                        if (param.Definition.Name == "宽度" && Math.Abs(dGetWidth - TgUnit.CovertFromAPI(GlobleVar.GbvDoc, param.AsDouble())) < 0.01)
                                        {
                                            iSign += 1;
                                        }
                                        // This if governs only the material test, so with the
                                        // structural option the material never adds a point.
                                        if (GlobleVar.GbvRectRadio)
                                            if (param.Definition.Name == "材质" && param.AsElementId() == m_materialId)
                                            {
                                                iSign += 1;
                                            }
                                        break;
                                    case 2:
                                        // Interface 2 compares dGetDepth, which
                                        // ConfirmInsertColumnInstance fills from the circle depth
                                        // text, with the 直径 parameter.
                                        if (param.Definition.Name == "直径" && Math.Abs(dGetDepth - TgUnit.CovertFromAPI(GlobleVar.GbvDoc, param.AsDouble())) < 0.01)
                                        {
                                            iSign += 1;
                                        }
                                        if (GlobleVar.GbvCircleRadio)
                                            if (param.Definition.Name == "材质" && param.AsElementId() == m_materialId)
                                            {
                                                iSign += 1;
                                            }
                                        break;
                                    case 3:
                                        if (param.Definition.Name == "半径" && Math.Abs(dGetDepth - TgUnit.CovertFromAPI(GlobleVar.GbvDoc, param.AsDouble())) < 0.01)
                                        {
                                            iSign += 1;
                                        }
                                        if (GlobleVar.GbvMultiRadio)
                                            if (param.Definition.Name == "材质" && param.AsElementId() == m_materialId)
                                            {
                                                iSign += 1;
                                            }
                                        break;
                                    // Interface 4 adds a point for every parameter, so any type of
                                    // that name with at least one parameter scores as a full
                                    // match.
                                    case 4:
                                        iSign++;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            switch (iIndex)
                            {
                                case 1:
                                    // Points needed for 2: three for an architectural rectangle
                                    // (depth, width, material) and two for a structural one; two
                                    // and one for circles and polygons. Any other count means the
                                    // name exists with other values.
                                    if ((GlobleVar.GbvRectRadio && iSign == 3) || (!GlobleVar.GbvRectRadio && iSign == 2))
                                        iIsFind = 2;
                                    else
                                        iIsFind = 1;
                                    break;
                                case 2:
                                    if ((GlobleVar.GbvCircleRadio && iSign == 2) || (!GlobleVar.GbvCircleRadio && iSign == 1))
                                        iIsFind = 2;
                                    else
                                        iIsFind = 1;
                                    break;
                                case 3:
                                    if ((GlobleVar.GbvMultiRadio && iSign == 2) || (!GlobleVar.GbvMultiRadio && iSign == 1))
                                        iIsFind = 2;
                                    else
                                        iIsFind = 1;
                                    break;
                                case 4:
                                    // A type of that name with no parameters returns 0 at once, as
                                    // if the name were absent.
                                    if (iSign > 0)
                                        iIsFind = 2;
                                    else
                                        return iIsFind;
                                    break;
                                default:
                                    break;
                            }
                            // Only the first type with the name is scored; later symbols are not
                            // examined.
                            break;
                        }
                    }
                }
                return iIsFind;
            }
            catch
            {
                return iIsFind;
            }
        }


        /// <summary>
        /// Maps the dialog's material text to a material Id: &lt;按类型&gt; gives ElementId(-1)
        /// directly, five names are replaced by other material names, and any other text is looked
        /// up as it stands. A name TgUtility.FindMaterialByName cannot resolve to a valid Material
        /// also gives ElementId(-1).
        /// </summary>
        ElementId GetMaterialId(string sMaterial)
        {
            string sAdjustMaterial = "";
            ElementId materialId = new ElementId(-1);
            if (sMaterial == "<按类型>")
            {
                return materialId;
            }
            else if (sMaterial == "石膏板")
            {
                sAdjustMaterial = "填充墙";
            }
            else if (sMaterial == "砖")
            {
                sAdjustMaterial = "砌体-普通砖";
            }
            else if (sMaterial == "空心砖")
            {
                sAdjustMaterial = "砌体-空心砖";
            }
            else if (sMaterial == "耐火砖")
            {
                sAdjustMaterial = "砌体-耐火砖";
            }
            else if (sMaterial == "金属")
            {
                sAdjustMaterial = "结构 - 钢筋托梁层";
            }
            else 
            {
               sAdjustMaterial = sMaterial;
            }
            Material material = TgUtility.FindMaterialByName(GlobleVar.GbvDoc, sAdjustMaterial);
            if (material != null && material.IsValidObject == true)
            {
                return material.Id;
            }
            else
            {
                return materialId;
            }
        }


        /// <summary>
        /// 确认并准备要插入的柱子类型
        /// </summary>
        public int ConfirmInsertColumnInstance(ref FamilySymbol familytype)
        {
            // Makes sure the family and a type matching the dialog exist and returns that type
            // through familytype: 1 when a type is ready, 0 after a warning, 2 when the user
            // declines a differently named type. It may load a family, create a material and edit
            // the family document, each in its own transaction, so callers call it before starting
            // theirs.
            if (GlobleVar.GbvCurInterface == 4 && GlobleVar.GbvColDlg.GetSplPageFamilyText() == "")
            {
                TaskDialog.Show("警告！", "请选中要绘画的柱子类型!");
                return 0;
            }
            Family family = null;
            // Not found: load the .rfa file, then search again, so family is the one found by name
            // after loading.
            if (!JudgeTangentFamilyExist(GlobleVar.GbvCurInterface, ref family))
            {
                if (!LoadTangentFamily(GlobleVar.GbvCurInterface, ref family))
                {
                    TaskDialog.Show("警告！", "要创建的柱子的族rfa文件不存在，无法加载!");
                    return 0;
                }
                // A second miss means the loaded file did not bring in a family with the expected
                // name and category.
                if (!JudgeTangentFamilyExist(GlobleVar.GbvCurInterface, ref family))
                {
                    TaskDialog.Show("警告！", "要创建的柱子的族不存在，无法加载!");
                    return 0;
                }
            }
            string sFamilyTypeName = null;
            string sMatString = GlobleVar.GbvColDlg.GetcmbMatText();
            string sNewString = sMatString;
            // The material prefixes the type name unless it is <按类型>: with material 砖, interface 1
            // depth 600 and width 400 give "砖-600 x 400 mm".
            if (sNewString == "<按类型>")
            {
                sNewString = "";
            }
            else
            {
                sNewString = sNewString + "-";
            }
            switch (GlobleVar.GbvCurInterface)
            {
                case 1:
                    sFamilyTypeName = sNewString + Convert.ToInt32(GlobleVar.GbvRectDepth).ToString() + " x " + Convert.ToInt32(GlobleVar.GbvRectWidth).ToString() + " mm";
                    break;
                case 2:
                    sFamilyTypeName = sNewString + Convert.ToInt32(GlobleVar.GbvCircleDepth).ToString() + "mm 直径";
                    break;
                case 3:
                    sFamilyTypeName = sNewString + Convert.ToInt32(GlobleVar.GbvMultiRadius).ToString() + "mm 半径";
                    break;
                case 4:
                    sFamilyTypeName = GlobleVar.GbvColDlg.GetSplPageFamilyText();
                    break;
                default:
                    break;
            }
            // m_materialId is set here before the type check below, which compares type materials
            // with it.
            m_materialId = GetMaterialId(sMatString);

            // A named material that does not exist yet is created in its own transaction.
            if (m_materialId == new ElementId(-1) && sMatString != "<按类型>")
            {
                Transaction tr = new Transaction(GlobleVar.GbvDoc, "NewMaterial");
                tr.Start();
                m_materialId = TgUtility.CreatNewMaterial(GlobleVar.GbvDoc, sMatString);
                tr.Commit();
            }
            // The type check compares against the dialog's current sizes, the same ones the type
            // name above was built from; the modeless dialog can change them between picks.
            GetInterfaceData();
            int iIndex = JudgeTangentFamilySymbolExist(sFamilyTypeName, family, ref familytype, dWidth, dHeight, GlobleVar.GbvCurInterface);
            #region 插入新类型等
            // 0: no type has this name, so one is added in the family document and then fetched by
            // name from the reloaded family.
            if (iIndex == 0)
            {
                if (!AddRectangleColumnNewInstanceType(ref family, sFamilyTypeName, dWidth, dHeight, GlobleVar.GbvCurInterface))
                {
                    TaskDialog.Show("警告！", "新建柱子类型出错!");
                    return 0;
                }
                if (!JudgeTangentFamilySymbolExist(sFamilyTypeName, family, ref familytype))
                {
                    TaskDialog.Show("警告！", "该柱子类型不存在!");
                    return 0;
                }
                // When the family document took no material, the new type's 材质 parameter is set in
                // the project instead: always on interface 4, and on interfaces 1 to 3 only with
                // the architectural option. The first non-null 材质 parameter gets it, and a failure
                // is rolled back without stopping the command.
                if (!m_bSetMaterial)
                {
                    Transaction tr = new Transaction(GlobleVar.GbvDoc, "SetColumnMaterial");
                    try
                    {
                        tr.Start();
                        if (GlobleVar.GbvCurInterface != 1 || GlobleVar.GbvRectRadio)
                            if (GlobleVar.GbvCurInterface != 2 || GlobleVar.GbvCircleRadio)
                                if (GlobleVar.GbvCurInterface != 3 || GlobleVar.GbvMultiRadio)
                                {
                                    IList<Parameter> ilistPara = familytype.GetParameters("材质");
                                    foreach (Parameter p in ilistPara)
                                    {
                                        if (p != null)
                                        { 
                                            p.Set(m_materialId);
                                            break;
                                        }
                                    }
                                }
                        tr.Commit();
                    }
                    catch (Exception e)
                    {
                        tr.RollBack();
                    }
                }
            }
            else if (iIndex == 1)
            {
                // 1: the name exists with other values; the user chooses between stopping with 2
                // and creating a type under a numbered name.
                string strText = "“" + sFamilyTypeName + "”" + "已存在，但是内部参数并不一致，是否新建一个新类型？";

                TaskDialogResult tdr = TaskDialog.Show("警告", strText, TaskDialogCommonButtons.No | TaskDialogCommonButtons.Yes);
                if (TaskDialogResult.Cancel == tdr || TaskDialogResult.No == tdr)
                    return 2;
                string sAlterName = "";
                // Candidates add " 2", " 3" and so on up to the type count plus 2, one more
                // candidate than there are types, so at least one name is free. Example: "600 x
                // 400 mm" taken in a family of three types tries "600 x 400 mm 2" through "600 x
                // 400 mm 5".
                for (int i = 2; i < family.GetFamilySymbolIds().Count + 3; i++)
                {
                    sAlterName = sFamilyTypeName + " " + i.ToString();
                    // A free name (0) gets a new type, a full match (2) is reused as it is, and a
                    // name holding other values (1) is skipped.
                    int iResult = JudgeTangentFamilySymbolExist(sAlterName, family, ref familytype, dWidth, dHeight, GlobleVar.GbvCurInterface);
                    if (iResult == 0)
                    {
                        if (!AddRectangleColumnNewInstanceType(ref family, sAlterName, dWidth, dHeight, GlobleVar.GbvCurInterface))
                        {
                            TaskDialog.Show("警告！", "新建柱子类型出错!");
                            return 0;
                        }
                        if (!JudgeTangentFamilySymbolExist(sAlterName, family, ref familytype))
                        {
                            TaskDialog.Show("警告！", "该柱子类型不存在!");
                            return 0;
                        }
                        // The new type already carries its material when the family document took
                        // it.
                        if (m_bSetMaterial)
                        {
                            break;
                        }
                        Transaction tr = new Transaction(GlobleVar.GbvDoc, "SetColumnMaterial");
                        try
                        {
                            tr.Start();
                            if (GlobleVar.GbvCurInterface != 1 || GlobleVar.GbvRectRadio)
                                if (GlobleVar.GbvCurInterface != 2 || GlobleVar.GbvCircleRadio)
                                    if (GlobleVar.GbvCurInterface != 3 || GlobleVar.GbvMultiRadio)
                                    {
                                        IList<Parameter> ilistPara = familytype.GetParameters("材质");
                                        foreach (Parameter p in ilistPara)
                                        {
                                            if (p != null)
                                            {
                                                p.Set(m_materialId);
                                                break;
                                            }
                                        }
                                    }
                            tr.Commit();
                        }
                        catch (Exception e)
                        {
                            tr.RollBack();
                        }
                        break;
                    }
                    else if (iResult == 2)
                    {
                        break;
                    }
                }
            }
            #endregion
            // familytype is null only when no type was found; on the 0 and numbered paths it is
            // the type fetched by name.
            if (familytype != null)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Adds a type named sName to family by editing its family document: sets 材质 to
        /// m_materialId and the size parameters of interface iIndex, commits, loads the family back
        /// into GlobleVar.GbvDoc with TgRevitLoadOpts, and replaces family with the reloaded one.
        /// EditFamily needs the project to have no open transaction, which is why
        /// ConfirmInsertColumnInstance runs before the commands open theirs.
        /// </summary>
        public bool AddRectangleColumnNewInstanceType(ref Family family, string sName, double dGetWidth, double dGetDepth, int iIndex)
        {
            Document familyDoc = GlobleVar.GbvDoc.EditFamily(family);
            bool bIfSucess = false;
            if ((familyDoc != null) && familyDoc.IsFamilyDocument)
            {
                FamilyManager famMgr = familyDoc.FamilyManager;
                if (famMgr != null)
                {
                    Transaction trans = new Transaction(familyDoc, "NewColumnType");
                    try
                    {
                        trans.Start();
                        FamilyType newFamType = famMgr.NewType(sName);
                        if (newFamType != null)
                        {
                            try
                            {
                                // m_bSetMaterial is reset for each new type and goes false when
                                // the family has no 材质 parameter or setting it throws; the sizes
                                // are still set either way.
                                m_bSetMaterial = true;
                                FamilyParameter param1 = famMgr.get_Parameter("材质");
                                if (param1 != null)
                                {
                                    famMgr.Set(param1, m_materialId);
                                }
                                else
                                {
                                    m_bSetMaterial = false;
                                }
                            }
                            catch (Exception exc)
                            {
                                m_bSetMaterial = false;
                            }
                            // Sizes go in through TgUnit.CovertToAPI: interface 1 writes width and
                            // depth, 2 writes dGetDepth into 直径, 3 writes dGetDepth into 半径, and 4
                            // sets no size.
                            switch (iIndex)
                            {
                                case 1:
                                    FamilyParameter paraWidth = famMgr.get_Parameter("宽度");
                                    if (paraWidth != null)
                                    {
                                        famMgr.Set(paraWidth, TgUnit.CovertToAPI(dGetWidth, GlobleVar.GbvDoc));
                                    }
                                    FamilyParameter paraDepth = famMgr.get_Parameter("深度");
                                    if (paraDepth != null)
                                    {
                                        famMgr.Set(paraDepth, TgUnit.CovertToAPI(dGetDepth, GlobleVar.GbvDoc));
                                    }
                                    break;
                                case 2:
                                    FamilyParameter paraDiameter = famMgr.get_Parameter("直径");
                                    if (paraDiameter != null)
                                    {
                                        famMgr.Set(paraDiameter, TgUnit.CovertToAPI(dGetDepth, GlobleVar.GbvDoc));
                                    }
                                    break;
                                case 3:
                                    FamilyParameter paraRadius = famMgr.get_Parameter("半径");
                                    if (paraRadius != null)
                                    {
                                        famMgr.Set(paraRadius, TgUnit.CovertToAPI(dGetDepth, GlobleVar.GbvDoc));
                                    }
                                    break;
                                case 4:
                                    break;
                                default:
                                    break;
                            }
                        }
                        trans.Commit();
                    }
                    catch (Exception exc)
                    {
                        trans.RollBack();
                    }
                    // bIfSucess turns false only when reloading throws; a rolled-back type is
                    // caught by the caller's search by name afterwards.
                    bIfSucess = true;

                    // The family goes back to the project only when the new type was committed.
                    if (trans.GetStatus() == TransactionStatus.Committed)
                    {
                        TgRevitLoadOpts famOptions = new TgRevitLoadOpts();
                        try
                        {
                            family = familyDoc.LoadFamily(GlobleVar.GbvDoc, famOptions);
                        }
                        catch (Exception exc)
                        {
                            bIfSucess = false;
                        }
                    }
                    // The family document is closed without saving and disposed; the edited family
                    // lives on only in the project through LoadFamily.
                    familyDoc.Close(false);
                    familyDoc.Dispose();
                }
            }
            return bIfSucess;
        }

        /// <summary>
        /// Turns a picked point into the point a new column is created at, shifting it by the
        /// half-size minus the left and up offsets of the current interface. Any interface other
        /// than 1 to 4 leaves x, y and z as passed in, which the callers set to 0.
        /// </summary>
        void ConvertOffSetPoint(XYZ point, ref double x, ref double y, ref double z)
        {
            double APILeft = 0;
            double APIUp = 0;
            double APIWidth = 0;
            double APIDepth = 0;
            // Interfaces 1 to 3 take the fields GetInterfaceData filled; each value is converted
            // with TgUnit.CovertToAPI before it is added to coordinates.
            if (GlobleVar.GbvCurInterface != 4)
            {
                APILeft = dLeft;
                APIUp = dUp;
                APIWidth = dWidth;
                APIDepth = dHeight;
                APILeft = TgUnit.CovertToAPI(APILeft, GlobleVar.GbvDoc);
                APIUp = TgUnit.CovertToAPI(APIUp, GlobleVar.GbvDoc);
                APIWidth = TgUnit.CovertToAPI(APIWidth, GlobleVar.GbvDoc);
                APIDepth = TgUnit.CovertToAPI(APIDepth, GlobleVar.GbvDoc);
            }
            else
            {
                // Interface 4 takes its left and up offsets from the GbvSpe fields and fixed sizes
                // 400 and 800, converted and then halved.
                APILeft = Convert.ToDouble(GlobleVar.GbvSpeWidthLeft);
                APILeft = TgUnit.CovertToAPI(APILeft, GlobleVar.GbvDoc);
                APIUp = Convert.ToDouble(GlobleVar.GbvSpeDepthUp);
                APIUp = TgUnit.CovertToAPI(APIUp, GlobleVar.GbvDoc);
                APIWidth = 400;
                APIWidth = TgUnit.CovertToAPI(APIWidth, GlobleVar.GbvDoc) / 2;
                APIDepth = 800;
                APIDepth = TgUnit.CovertToAPI(APIDepth, GlobleVar.GbvDoc) / 2;
            }
            switch (GlobleVar.GbvCurInterface)
            {
                case 1:
                    // Example for interface 1: width 400 and left 100 move x by the converted 200
                    // - 100 = 100, and depth 600 with up 100 move y by -(300 - 100) = -200.
                    APIWidth /= 2;
                    APIDepth /= 2;
                    x = point.X + (APIWidth - APILeft);
                    y = point.Y - (APIDepth - APIUp);
                    z = point.Z;
                    break;
                case 2:
                    // Interface 2 uses the full converted circle width, not half of it, on both
                    // axes.
                    x = point.X + (APIWidth - APILeft);
                    y = point.Y - (APIWidth - APIUp);
                    z = point.Z;
                    break;
                // Interface 3 uses the converted radius on both axes; the side count in dWidth
                // plays no part.
                case 3: x = point.X + (APIDepth - APILeft);
                    y = point.Y - (APIDepth - APIUp);
                    z = point.Z;
                    break;
                case 4:
                    x = point.X + (APIWidth - APILeft);
                    y = point.Y - (APIDepth - APIUp);
                    z = point.Z;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 插入实例
        /// </summary>
        public bool AddInstance(FamilySymbol columnSymbol, XYZ point2DOffSet,bool bTestInterSect = false)
        {
            // Creates the column at point2DOffSet from the current level as one instance or one
            // per level span, depending on the dialog's split checkbox and level list. With the
            // last list entry selected the height text decides the top; otherwise the selected
            // index names a level in GlobleVar.GbvArLevelsUp. The result is that of the last
            // PlaceColumn call only, and any exception returns false.
            bool bIfSucess = false;
            try
            {
                Level pBaseLevel = GlobleVar.GbvCurLevel,
                    pTopLevel = GlobleVar.GbvCurLevel;
                // The height text is treated as the same units as the level heights it is
                // subtracted from; a negative value builds downward.
                double columnHeight = Convert.ToDouble(GlobleVar.GbvColDlg.GetColHeightText());
                if (GlobleVar.GbvColDlg.GetcheckBoxDivChecked())
                {
                    if (GlobleVar.GbvColDlg.GetcmblevelSelectedIndex() == GlobleVar.GbvColDlg.GetcmblevelItemsCount() - 1)
                    {
                        double dLastHeight = GlobleVar.GbvCurLevelHeight;
                        if (columnHeight > 0)
                        {
                            // Upward split: each level above gets one column from the previous
                            // level while the remaining height exceeds that span by at least 0.1.
                            // Example: current level at 0, levels at 3000 and 6000, height 7000
                            // gives columns 0 to 3000 and 3000 to 6000, then j reaches the count
                            // and a last column on the 6000 level gets a top offset of 1000.
                            for (int j = 0; j < GlobleVar.GbvArLevelsUp.Count + 1; j++)
                            {

                                if (j != GlobleVar.GbvArLevelsUp.Count)
                                {
                                    KeyValuePair<Level, KeyValuePair<string, double>> item = GlobleVar.GbvArLevelsUp.Values[j];
                                    pTopLevel = item.Key;
                                    if (columnHeight - (item.Value.Value - dLastHeight) >= 0.1)
                                    {
                                        bIfSucess = PlaceColumn(point2DOffSet, columnSymbol, pBaseLevel, pTopLevel,0,0,bTestInterSect);
                                        columnHeight -= item.Value.Value - dLastHeight;
                                        pBaseLevel = pTopLevel;
                                        dLastHeight = item.Value.Value;
                                    }
                                    else if (columnHeight - (item.Value.Value - dLastHeight) < 0.1 && columnHeight - (item.Value.Value - dLastHeight) > -0.1)
                                    {
                                        // Remaining height within 0.1 of the span ends the column
                                        // exactly at that level.
                                        bIfSucess = PlaceColumn(point2DOffSet, columnSymbol, pBaseLevel, pTopLevel,0,0,bTestInterSect);
                                        break;
                                    }
                                    else
                                    {
                                        // Remaining height shorter than the span: the last piece
                                        // stands on pBaseLevel with its top offset by the rest,
                                        // and the loop stops.
                                        bIfSucess = PlaceColumn(point2DOffSet, columnSymbol, pBaseLevel, pBaseLevel, columnHeight, 0,bTestInterSect);
                                        break;
                                    }
                                }
                                else
                                {
                                    bIfSucess = PlaceColumn(point2DOffSet, columnSymbol, pBaseLevel, pBaseLevel, columnHeight, 0,bTestInterSect);
                                }
                            }

                        }
                        else
                        {
                            // Downward split mirrors the upward one over GbvArLevelsDown: the
                            // lower level becomes the column's base and the previous one its top,
                            // columnHeight rises toward 0 as spans are used up, and a leftover
                            // becomes a negative base offset on pBaseLevel.
                            for (int i = 0; i < GlobleVar.GbvArLevelsDown.Count + 1; i++)
                            {
                                if (i != GlobleVar.GbvArLevelsDown.Count)
                                {
                                    KeyValuePair<Level, KeyValuePair<string, double>> item = GlobleVar.GbvArLevelsDown.Values[i];
                                    pTopLevel = item.Key;
                                    if (Math.Abs(columnHeight) - (dLastHeight - item.Value.Value) >= 0.1)
                                    {
                                        bIfSucess = PlaceColumn(point2DOffSet, columnSymbol, pTopLevel, pBaseLevel,0,0,bTestInterSect);
                                        columnHeight += dLastHeight - item.Value.Value;
                                        pBaseLevel = pTopLevel;
                                        dLastHeight = item.Value.Value;
                                    }
                                    else if (Math.Abs(Math.Abs(columnHeight) - (dLastHeight - item.Value.Value)) < 0.1 && Math.Abs(Math.Abs(columnHeight) - (dLastHeight - item.Value.Value)) > -0.1)
                                    {
                                        bIfSucess = PlaceColumn(point2DOffSet, columnSymbol, pTopLevel, pBaseLevel,0,0,bTestInterSect);
                                        break;
                                    }
                                    else
                                    {
                                        bIfSucess = PlaceColumn(point2DOffSet, columnSymbol, pBaseLevel, pBaseLevel, 0, columnHeight,bTestInterSect);
                                        break;
                                    }
                                }
                                else
                                {
                                    
                                    bIfSucess = PlaceColumn(point2DOffSet, columnSymbol, pBaseLevel, pBaseLevel, 0, columnHeight,bTestInterSect);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Split without the height text: one column per level from the current one
                        // up to the selected entry, so index 1 gives current to first level above
                        // and first to second.
                        for (int j = 0; j < GlobleVar.GbvColDlg.GetcmblevelSelectedIndex() + 1; j++)
                        {
                            KeyValuePair<Level, KeyValuePair<string, double>> item = GlobleVar.GbvArLevelsUp.Values[j];
                            pTopLevel = item.Key;
                            bIfSucess = PlaceColumn(point2DOffSet, columnSymbol, pBaseLevel, pTopLevel,0,0,bTestInterSect);
                            pBaseLevel = pTopLevel;
                        }
                    }
                }
                else
                {
                    // No split with the height text: one column on the current level whose top
                    // (positive height) or base (negative height) is offset by the height.
                    if (GlobleVar.GbvColDlg.GetcmblevelSelectedIndex() == GlobleVar.GbvColDlg.GetcmblevelItemsCount() - 1)
                    {
                        if (columnHeight > 0)
                        {
                            bIfSucess = PlaceColumn(point2DOffSet, columnSymbol, pBaseLevel, pTopLevel, columnHeight, 0,bTestInterSect);
                        }
                        else
                        {
                            bIfSucess = PlaceColumn(point2DOffSet, columnSymbol, pBaseLevel, pTopLevel, 0, columnHeight,bTestInterSect);
                        }
                    }
                    else
                    {
                        // No split, level chosen: one column from the current level to the
                        // selected level.
                        KeyValuePair<Level, KeyValuePair<string, double>> item = GlobleVar.GbvArLevelsUp.Values[GlobleVar.GbvColDlg.GetcmblevelSelectedIndex()];
                        pTopLevel = item.Key;
                        bIfSucess = PlaceColumn(point2DOffSet, columnSymbol, pBaseLevel, pTopLevel,0,0,bTestInterSect);
                    }
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return bIfSucess;
        }

        /// <summary>
        /// dTopOS and dBaseOS come in display units and are converted here. Callers pass 0 when the
        /// column should end exactly at its levels. The column is a structural column unless the
        /// option of the current shape is architectural.
        /// </summary>
        private bool PlaceColumn(XYZ pointOffSet, FamilySymbol columnType, Level baseLevel, Level topLevel,double dTopOS = 0, double dBaseOS = 0,bool bTestInterSect = false)
        {

            dTopOS = TgUnit.CovertToAPI(dTopOS, GlobleVar.GbvDoc);
            dBaseOS = TgUnit.CovertToAPI(dBaseOS, GlobleVar.GbvDoc);

            StructuralType structuralType = StructuralType.NonStructural;
            // Structural unless the current shape's architectural option is set: interface 2 reads
            // GbvCircleRadio, 3 reads GbvMultiRadio, and any other interface, 4 included, reads
            // GbvRectRadio.
            if (GlobleVar.GbvCurInterface == 2 ? !GlobleVar.GbvCircleRadio : GlobleVar.GbvCurInterface == 3 ? !GlobleVar.GbvMultiRadio : !GlobleVar.GbvRectRadio)
            {
                structuralType = StructuralType.Column;
            }


            // A family symbol has to be active before an instance of it can be created.
            if (!columnType.IsActive)
            {
                columnType.Activate();
            }
            // The instance starts on baseLevel at the offset point; the top level and offsets are
            // set afterwards.
            FamilyInstance column = GlobleVar.GbvDoc.Create.NewFamilyInstance(
                pointOffSet,
                columnType,
                baseLevel,
                structuralType);

            if (null != column)
            {
                Element p = column;
                #region 修正柱子布置角度
                // Rotation is about the insertion point by m_dAngle degrees.
                TgUtility.RotateElement(GlobleVar.GbvDoc, p, pointOffSet, m_dAngle);
                #endregion

                // Each parameter is null when the instance has none of that kind, and is then
                // skipped.
                Parameter paramBaseLevel = column.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                Parameter paramTopLevel = column.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
                Parameter paramTopOffset = column.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);
                Parameter paramBaseOffset = column.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);
                // dBaseOS is written to both base offset parameters, whichever of them this
                // instance carries.
                Parameter paramBaseOffset2 = column.get_Parameter(BuiltInParameter.COLUMN_LOCATION_POINT_VERT_OFFSET_PARAM);
                if (paramTopLevel != null)
                {
                    ElementId topLevelId = topLevel.Id;
                    paramTopLevel.Set(topLevelId);
                }

                if (paramTopOffset != null)
                {
                    paramTopOffset.Set(dTopOS);
                }

                if (paramBaseOffset != null)
                {
                    paramBaseOffset.Set(dBaseOS);
                }

                if (paramBaseOffset2 != null)
                {
                    paramBaseOffset2.Set(dBaseOS);
                }
                // With bTestInterSect the point is checked for family instances; more than one
                // means another stands there besides the new column, and the user may keep it or
                // cancel, which deletes the new column and returns false.
                if (bTestInterSect)
                {
                    IList<Element> ilistPara = TgUtility.SelectElementsWithPoint(GlobleVar.GbvDoc, pointOffSet, typeof(FamilyInstance));
                    if (ilistPara.Count > 1)
                    {
                        TaskDialog taskDialog = new TaskDialog("警告");
                        taskDialog.MainInstruction = "同一位置处具有相同实例。这将导致在明细表中重复计算。";
                        taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "忽略警告");
                        taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "取消插入");
                        taskDialog.DefaultButton = TaskDialogResult.CommandLink1;

                        switch (taskDialog.Show())
                        {
                            case TaskDialogResult.CommandLink1:
                                break;
                            case TaskDialogResult.CommandLink2:
                                GlobleVar.GbvDoc.Delete(column.Id);
                                return false;
                            default:
                                break;
                        }
                    }
                }
                // Structural columns also get m_materialId as their structural material; the test
                // matches the structural-type test above except that interface 4 is left out.
                if ((GlobleVar.GbvCurInterface == 1 && !GlobleVar.GbvRectRadio) || (GlobleVar.GbvCurInterface == 2 && !GlobleVar.GbvCircleRadio)
                    || (GlobleVar.GbvCurInterface == 3 && !GlobleVar.GbvMultiRadio))
                {
                    Parameter materialParam = column.get_Parameter(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM);
                    if (materialParam != null)
                    {
                        materialParam.Set(m_materialId);
                    }
                }
                // Each new column, including every piece of a split column, is passed to
                // GlobleVar.LinkWallAndColumn.
                GlobleVar.LinkWallAndColumn(GlobleVar.GbvDoc, p);
                return true;
            }
            return false;
        }
        #endregion

        #region 私有函数
        /// <summary>
        /// Gives the Chinese numeral for 1 to 9 and an empty string for 0 or anything else.
        /// </summary>
        private string getNumberCorrespondingString(int n)
        {
            string sReturn = "";
            switch (n)
            {
                case 1: sReturn = "一"; break;
                case 2: sReturn = "二"; break;
                case 3: sReturn = "三"; break;
                case 4: sReturn = "四"; break;
                case 5: sReturn = "五"; break;
                case 6: sReturn = "六"; break;
                case 7: sReturn = "七"; break;
                case 8: sReturn = "八"; break;
                case 9: sReturn = "九"; break;
                case 0: break;
                default: break;
            }
            return sReturn;
        }
        /// <summary>
        /// Builds the polygon part of a family name from the side count, matching the names
        /// PickUpColumn recognises.
        /// </summary>
        private string GetMultiColumnFamilyName(int n)
        {
            int i = 0;
            int j = 0;
            string sReturn = "";
            if (n >= 10)
            {
                i = n / 10;
                j = n % 10;
                // A tens digit of 1 is left out: 10 gives 正十边形 and 12 gives 正十二边形, while 21 gives
                // 正二十一边形.
                sReturn = "正" + ((i == 1) ? "" : this.getNumberCorrespondingString(i)) + "十" + this.getNumberCorrespondingString(j) + "边形";
            }
            else
            {
                j = n;
                // Three sides take 角形 rather than 边形, so 3 gives 正三角形 and 6 gives 正六边形.
                sReturn = "正" + this.getNumberCorrespondingString(j) + ((j != 3) ? "边形" : "角形");
            }
            return sReturn;
        }
        #endregion
    }

}
