/*
 * Renumbers a run of parallel grids. The user picks a first and a second grid, every parallel grid
 * lying between them is collected in order of distance from the first, and a typed start number is
 * propagated along the run. Main axes take the next main number, and auxiliary axes are written as
 * counter/main pairs derived from the previous new name. All renaming happens in one transaction,
 * and name clashes are cleared or handed to GlobleVar.SolveAxisNameRepeat. A floating prompt
 * dialog drives the interaction, and every exit path closes it and removes the DocumentChanged
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Selection;

using ValdeFen;

namespace IxsaTixOperation
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class AxisReorder : IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            ///记录下当前Document
            GlobleVar.GbvUIDoc_Reorder = cmdData.Application.ActiveUIDocument;
            GlobleVar.GbvDoc_Reorder = cmdData.Application.ActiveUIDocument.Document;
            cmdData.Application.Application.DocumentChanged += new EventHandler<DocumentChangedEventArgs>(Tg_DocumentChanged);
            // If no active window handle is found, an error is shown, but the command continues
            // with the zero handle as the dialog's owner.
            IntPtr UIWnd = new IntPtr();
            if (!TgUtility.GetCurActiveWnd(cmdData.Application.ActiveUIDocument, ref UIWnd))
            {
                TaskDialog.Show("错误", "未找到活动窗口");
            }

            ValdeFen.TgFloatPromptDlg FrmAxisReorders = new ValdeFen.TgFloatPromptDlg(UIWnd);
            FrmAxisReorders.SetFloatState("选择要重排的开始轴线和结束轴线", true, "", false);

            ElementArray GridArray = new ElementArray();
            try
            {
                // PickAxis returns false when it collects no grids, and picking throws
                // OperationCanceledException on Esc. An InvalidOperationException is reported as a
                // missing work plane. Each of these exits closes the prompt and unsubscribes the
                // handler before returning Cancelled.
                if (!PickAxis(cmdData.Application.ActiveUIDocument, ref GridArray))
                {
                    FrmAxisReorders.Close();
                    cmdData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(Tg_DocumentChanged);
                    return Result.Cancelled;
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                FrmAxisReorders.Close();
                cmdData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(Tg_DocumentChanged);
                return Result.Cancelled;
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                TaskDialog.Show("错误", "没有设置Work Plane");
                FrmAxisReorders.Close();
                cmdData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(Tg_DocumentChanged);
                return Result.Cancelled;
            }
            FrmAxisReorders.SetFloatState("输入起始轴网编号", true, "", true);
            FrmAxisReorders.WaitInput();
            // IsCanceled is checked after WaitInput, so a cancelled prompt leaves the document
            // untouched.
            if(FrmAxisReorders.IsCanceled())
            {
                FrmAxisReorders.Close();
                cmdData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(Tg_DocumentChanged);
                return Result.Cancelled;
            }
            string strStartAxisNum = FrmAxisReorders.GetInputValue();
            string FrontString = "";
            string BackString = "";
            // Renaming happens only when SeparateID accepts the typed number. Otherwise the
            // command still returns Succeeded with no change.
            if (GlobleVar.SeparateID(strStartAxisNum, ref FrontString, ref BackString))
            {
                Transaction tgTrans = new Transaction(cmdData.Application.ActiveUIDocument.Document);
                tgTrans.Start("轴号重排");

                List<Grid> TmpUnsortedGrids = new List<Grid>();
                List<string> TmpUnsortedNameList = new List<string>();

                string strCurID = BackString;
                List<string> NameList = new List<string>();
                // This first pass computes every new name into NameList without touching the
                // model. Whether a grid counts as main or auxiliary comes from its current name,
                // while its number is based on the new name already chosen for the previous grid.
                for (int i = 0; i < GridArray.Size; i++)
                {
                    Grid Iter = GridArray[i] as Grid;
                    //如果是第一跟轴线,则使用当前
                    if (0 == i)
                    {
                        // The first grid takes the typed number verbatim.
                        NameList.Add(strStartAxisNum);
                        continue;
                    }
                    //如果是主轴线
                    if (TgUtility.IsMainAxis(GlobleVar.GetGridName(Iter)))
                    {
                        //获取下一个编号

                        if (TgUtility.IsMainAxis(NameList[i - 1]))
                            strCurID = NameList[i - 1];
                        else
                        {
                            //如果当前是辅助轴号
                            int lastIndex = NameList[i - 1].LastIndexOf('/');
                            // After an auxiliary name, the main number is the part after the last
                            // '/', so a previous '2/5' yields '5', which GetNextID then advances.
                            strCurID = NameList[i - 1].Substring(lastIndex + 1, NameList[i - 1].Length - lastIndex - 1);
                        }
                        //处理无法解析ID的情况
                        if (false == GlobleVar.GetNextID(strCurID, ref strCurID, true))
                        {
                            // An unparseable ID aborts the whole reorder: the transaction is
                            // rolled back, so no grid is renamed.
                            tgTrans.RollBack();
                            FrmAxisReorders.Close();
                            cmdData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(Tg_DocumentChanged);
                            return Result.Cancelled;
                        }
                        NameList.Add(strCurID);
                    }
                    else
                    {
                        //如果是副轴线
                        if (TgUtility.IsMainAxis(NameList[i - 1]))
                            strCurID = string.Format("{0}/{1}", 1, NameList[i - 1]);
                        else
                        {
                            //如果当前是辅助轴号
                            int lastIndex = NameList[i - 1].LastIndexOf('/');
                            // For an auxiliary axis after another auxiliary, the text after the
                            // last '/' is the main number and the text before it is the counter.
                            // The counter is advanced and the two are rejoined, so '1/5' becomes
                            // '<next counter>/5'.
                            string strFrontStr = NameList[i - 1].Substring(lastIndex + 1, NameList[i - 1].Length - lastIndex - 1);
                            strCurID = NameList[i - 1].Substring(0, lastIndex);
                            //获取下一个编号
                            //处理无法解析ID的情况
                            if (false == GlobleVar.GetNextID(strCurID, ref strCurID, true))
                            {
                                tgTrans.RollBack();
                                FrmAxisReorders.Close();
                                cmdData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(Tg_DocumentChanged);
                                return Result.Cancelled;
                            }
                            strCurID = string.Format("{0}/{1}", strCurID, strFrontStr);
                        }
                        NameList.Add(strCurID);
                    }
                }
                // This second pass writes the names in list order, and the first grid also gets
                // the grid type returned by GetSubAxisGridType for its current type name.
                for (int i = 0; i < GridArray.Size; i++)
                {
                    Grid Iter = GridArray[i] as Grid;
                    try
                    {
                        if (0 == i)
                        {
                            Iter.GridType = GlobleVar.GetSubAxisGridType(cmdData.Application.ActiveUIDocument.Document, Iter.GridType.Name, true);
                        }
                        GlobleVar.SetGridName(Iter, NameList[i]);
                    }
                    catch (Autodesk.Revit.Exceptions.ArgumentException)
                    {
                        // The ArgumentException is treated as a name clash. If a grid in the run
                        // already holds the name, that grid is given a temporary suffixed name to
                        // free it and this grid is renamed again; a holder later in the run gets
                        // its final name when the loop reaches it. If no grid in the run holds the
                        // name, this grid is queued for SolveAxisNameRepeat.
                        bool NofindRepeat = true;
                        foreach (Grid itergrid in GridArray)
                        {
                            if (itergrid.Name == NameList[i])
                            {
                                try
                                {
                                    GlobleVar.SetGridName(itergrid, GlobleVar.GetGridName(itergrid) + "Tg_Unsorted_NewGrid_" + System.Convert.ToString(new System.Random(1).Next() % 100));
                                    GlobleVar.SetGridName(Iter, NameList[i]);
                                }
                                catch
                                {
                                    // A failure even after freeing the name rolls back every
                                    // rename in the transaction and returns Failed.
                                    FrmAxisReorders.Close();
                                    cmdData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(Tg_DocumentChanged);
                                    tgTrans.RollBack();
                                    return Result.Failed;
                                }
                                NofindRepeat = false;
                                break;
                            }
                        }
                        if (NofindRepeat)
                        {
                            TmpUnsortedGrids.Add(Iter);
                            TmpUnsortedNameList.Add(NameList[i]);
                        }
                    }
                }
                // Queued clashes are resolved in one call before Commit, so they fall inside the
                // same transaction.
                if (TmpUnsortedGrids.Count > 0)
                    GlobleVar.SolveAxisNameRepeat(GlobleVar.GbvUIDoc_Reorder, TmpUnsortedGrids, TmpUnsortedNameList, 1, true);
                tgTrans.Commit();
            }
            FrmAxisReorders.Close();
            cmdData.Application.Application.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(Tg_DocumentChanged);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        /// <summary>
        /// Re-points the reorder command's shared references at the active document after any
        /// document change.
        /// </summary>
        public void Tg_DocumentChanged(Object sender, DocumentChangedEventArgs e)
        {
            Autodesk.Revit.ApplicationServices.Application app = sender as Autodesk.Revit.ApplicationServices.Application;
            if (null != app)
            {
                Autodesk.Revit.UI.UIApplication uiapp = new Autodesk.Revit.UI.UIApplication(app);
                GlobleVar.GbvUIDoc_Reorder = uiapp.ActiveUIDocument;
                GlobleVar.GbvDoc_Reorder = uiapp.ActiveUIDocument.Document;
            }
        }
        /// <summary>
        /// Lets the user pick two parallel grids and fills GridArray with the parallel grids
        /// between them, ordered by distance from the first pick's start point. Returns false if
        /// none are found.
        /// </summary>
        private static bool PickAxis(UIDocument UIDoc, ref ElementArray GridArray)
        {
            Selection sel = UIDoc.Selection;
            ISelectionFilter curvCll = new ValdeFen.TgSelectionFilter("轴网");

            Reference reference1 = null;
            Reference reference2 = null;

            Grid Grid1 = null;
            Grid Grid2 = null;

            string strPrompt = "选取起始轴线";

            reference1 = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, curvCll, strPrompt);
            Grid1 = UIDoc.Document.GetElement(reference1.ElementId) as Grid;

            strPrompt = "选取第二条轴线";
            bool isParallel = false;

            // Asks again until the second pick is acceptable, and the prompt text explains why the
            // previous pick was rejected.
            while (false == isParallel)
            {
                reference2 = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, curvCll, strPrompt);
                Grid2 = UIDoc.Document.GetElement(reference2.ElementId) as Grid;
                ElementId MSGId1 = MultiSegmentGrid.GetMultiSegementGridId(Grid1);
                ElementId MSGId2 = MultiSegmentGrid.GetMultiSegementGridId(Grid2);
                // When both picks belong to multi-segment grids, their segment lists are walked in
                // step, and the first pair of parallel segments replaces the picks. If no pair is
                // parallel, the loop asks again with the same prompt. When exactly one pick is
                // multi-segment, it is rejected with a hint. Two plain grids must be parallel and
                // distinct.
                if(!(MSGId1 == ElementId.InvalidElementId && MSGId2 == ElementId.InvalidElementId))
                {
                    if(MSGId1!= ElementId.InvalidElementId && MSGId2 != ElementId.InvalidElementId)
                    {
                        MultiSegmentGrid MSG1 = UIDoc.Document.GetElement(MSGId1) as MultiSegmentGrid;
                        MultiSegmentGrid MSG2 = UIDoc.Document.GetElement(MSGId2) as MultiSegmentGrid;
                        ICollection<ElementId> ids1= MSG1.GetGridIds();
                        IEnumerator<ElementId> idkey1 = ids1.GetEnumerator();
                        idkey1.Reset();
                        ICollection<ElementId> ids2 = MSG2.GetGridIds();
                        IEnumerator<ElementId> idkey2 = ids2.GetEnumerator();
                        idkey2.Reset();
                        while (idkey1.MoveNext()&& idkey2.MoveNext())
                        {
                            Grid tGrid1 = UIDoc.Document.GetElement(idkey1.Current) as Grid;
                            Grid tGrid2 = UIDoc.Document.GetElement(idkey2.Current) as Grid;
                            if (TgUtility.IsCuverParallel(tGrid1.Curve, tGrid2.Curve))
                            {
                                Grid1 = tGrid1;
                                Grid2 = tGrid2;
                                isParallel = true;
                                break;
                            }
                        }
                    }
                    else if (MSGId1 == ElementId.InvalidElementId && MSGId2 != ElementId.InvalidElementId ||
                        MSGId1 != ElementId.InvalidElementId && MSGId2 == ElementId.InvalidElementId)
                    {
                        isParallel = false;
                        strPrompt = "标注弧线轴网时请点击弧线轴网的出头部分";
                    }
                }
                else
                {
                    isParallel = (TgUtility.IsCuverParallel(Grid1.Curve, Grid2.Curve) && Grid1.Id != Grid2.Id);
                    strPrompt = "选择的第二条轴线必须与第一条轴线平行且与第一条轴线不同";
                }
            }



            // The true argument inverts the filter, so the collector keeps grids whose bounding
            // box is not inside the zero-size outline at the origin.
            Autodesk.Revit.DB.Outline outline = new Outline(new XYZ(0, 0, 0), new XYZ(0, 0, 0));
            BoundingBoxIsInsideFilter InsideFilter = new BoundingBoxIsInsideFilter(outline, true);
            FilteredElementCollector collector = new FilteredElementCollector(UIDoc.Document);
            IList<Element> elems = collector.WherePasses(InsideFilter).OfClass(typeof(Grid)).ToElements();
            if (0 == elems.Count)
                return false;

            Curve CompareCuver = null;
            Curve BaseCuver1 = Grid1.Curve.Clone();
            Curve BaseCuver2 = Grid2.Curve.Clone();
            // Start points are taken before MakeUnbound, and the unbound copies turn each grid
            // into an infinite line, so projections are not clipped to the grid's ends.
            XYZ p1 = BaseCuver1.GetEndPoint(0);
            XYZ p2 = BaseCuver2.GetEndPoint(0);
            BaseCuver1.MakeUnbound();
            BaseCuver2.MakeUnbound();

            //计算第一条轴线起点到第二条轴线的距离
            double CompareDist_P2 = BaseCuver2.Project(p1).Distance;

            SortedList<double, Grid> DistArray = new SortedList<double, Grid>();
            foreach (Element elem in elems)
            {
                CompareCuver = (elem as Grid).Curve.Clone();
                if (!TgUtility.IsCuverParallel(Grid1.Curve, CompareCuver) || !TgUtility.IsCuverInnerRegn(Grid1.Curve, CompareCuver))
                    continue;
                CompareCuver.MakeUnbound();

                // Worked example with a spacing of 8: a grid 3 from the first pick measures 3 and
                // 5 and is kept. A grid at 10 measures 10 and 2 and is dropped. A grid 2 beyond
                // the first pick measures 2 and 10 and is dropped.
                double PointDist1 = CompareCuver.Project(p1).Distance;
                double PointDist2 = CompareCuver.Project(p2).Distance;

                //如果两个点到当前轴线的距离都不大于两条轴线的间距,则当前轴线在BaseCuver1和BaseCuver2中间
                if (PointDist1.CompareTo(CompareDist_P2) <= 0 &&
                    PointDist2.CompareTo(CompareDist_P2) <= 0)
                {
                    //获取此时两点之前的轴线
                    if (!DistArray.ContainsKey(PointDist1))
                    {
                        // Keys are distances from the first pick, so SortedList orders the run
                        // from the first grid toward the second. A later grid at an equal
                        // distance, such as a collinear segment, is skipped. The first pick
                        // itself, if it passes the checks, has key 0 and leads the run.
                        DistArray.Add(PointDist1, elem as Grid);
                    }
                }
            }
            for (int i = 0; i < DistArray.Count; i++)
            {
                GridArray.Append(DistArray.Values[i]);
            }
            if (0 == GridArray.Size)
                return false;
            else
                return true;
        }

    }
}
