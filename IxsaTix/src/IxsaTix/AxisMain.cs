/*
 * Builds and labels axis grids in the active Revit document from values kept in the shared
 * GLOBAL_AXIS state. main is the entry point: it prepares the grid and dimension families in one
 * transaction, stores the UI handles in GLOBAL_AXIS.g_axisJig and shows AxisForm. It then either
 * places a rectangular or arc layout, or, in eLabelMulti mode, repeatedly lets the user pick two
 * parallel grids and dimensions and numbers every grid between them. The Updata...BeforeInsert
 * methods only compute curves: once scaled down for the jig preview, and again at full size when
 * CreateRectAxis or CreateArcAxis turns them into grids inside a transaction. The dimension
 * methods rely on PickAxis returning grids sorted from the first pick to the second, and on
 * AddDimension, AddAxisLabel and AddAxisNum making their edits inside the transaction the caller
 * opened.
 */
using System;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using Autodesk.Revit.UI.Selection;
using ValdeFen;

namespace IxsaTix
{
    public class AxisMain
    {
        /// <summary>
        /// Returns Succeeded after a placement or when the user leaves the labelling loop. Returns
        /// Cancelled when the form is cancelled or the jig is closed, and Failed when the view is
        /// rejected or picking throws InvalidOperationException. The int results of the Create
        /// methods are not checked here.
        /// </summary>
        public static Autodesk.Revit.UI.Result main(ExternalCommandData cmdData)
        {
            Document document = cmdData.Application.ActiveUIDocument.Document;
            // These families are committed in their own transaction before any dialog opens, so
            // they stay in the document even when the command is later cancelled or fails.
            Autodesk.Revit.DB.Transaction trans = new Autodesk.Revit.DB.Transaction(document);
            trans.Start("创建天正族");
            TgUtility.CreateTgGridFamily(document);
            TgUtility.CreateTgGridDimFamily(document);
            trans.Commit();       

            // The jig flag starts true and is cleared on every path that ends without preview
            // curves; the block after the mode switch reads it to decide whether the preview runs.
            GLOBAL_AXIS.g_axisJig.GbvbCreatJigFile = true;
            // The Revit main window handle is wrapped so it can be passed as owner to the view
            // dialog below.
            GLOBAL_AXIS.g_axisJig.GbvRevitHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            GLOBAL_AXIS.g_axisJig.GbvRevitWindow = new TgRevitWindowHandle(GLOBAL_AXIS.g_axisJig.GbvRevitHandle);
            GLOBAL_AXIS.g_axisJig.GbvUIapp = cmdData.Application;
            GLOBAL_AXIS.g_axisJig.GbvUIDoc = cmdData.Application.ActiveUIDocument;
            GLOBAL_AXIS.g_axisJig.GbvDoc = cmdData.Application.ActiveUIDocument.Document;

            // When JudgeCurrentView rejects the active view, TgViewDlg lets the user deal with it;
            // any result other than OK stops the command with Failed before the axis form appears.
            if (!TgUtility.JudgeCurrentView(GLOBAL_AXIS.g_axisJig.GbvDoc))
            {
                TgViewDlg dlg = new TgViewDlg(GLOBAL_AXIS.g_axisJig.GbvUIDoc, GLOBAL_AXIS.g_axisJig.GbvDoc);
                dlg.ShowDialog(GLOBAL_AXIS.g_axisJig.GbvRevitWindow);

                System.Windows.Forms.DialogResult DialogResult = dlg.DialogResult;

                if (DialogResult !=  System.Windows.Forms.DialogResult.OK)
                {
                    TaskDialog.Show("警告！", "当前视图不能执行该操作!");
                    return Result.Failed;
                }
            }


            UIDocument uiDoc = cmdData.Application.ActiveUIDocument;
            // The form opens at the location kept in GLOBAL_AXIS.m_DlgData. Everything after it
            // reads the mode and values from the GLOBAL_AXIS state, not from the form object.
            AxisForm form = new AxisForm(cmdData.Application);
            form.Location = GLOBAL_AXIS.m_DlgData.m_DlgLocation;
            form.ShowDialog();
            // Closing the form with Cancel or with no result ends the command and clears the jig
            // flag, so no preview runs.
            if (form.DialogResult == System.Windows.Forms.DialogResult.Cancel || form.DialogResult == System.Windows.Forms.DialogResult.None)
            {
                GLOBAL_AXIS.g_axisJig.GbvbCreatJigFile = false;
                return Result.Cancelled;
            }

            // Curves are first built around the origin; when the preview runs, the jig supplies
            // the real insertion point.
            XYZ ptInsert = new XYZ(0, 0, 0);
            CurveArray Curves = new CurveArray();

            // Only the rectangle and arc modes have a preview. With bjig true the Updata methods
            // divide their lengths by the view scale, so the preview geometry is scaled down. Any
            // other mode, eLabelMulti included, skips the jig.
            if(GLOBAL_AXIS.m_DlgState.m_SubTabState == AxisDlgState.ETabState.eDrawRect)
            {
                UpdataRectCurversBeforeInsert(ptInsert, ref Curves, true);
            }
            else if(GLOBAL_AXIS.m_DlgState.m_SubTabState == AxisDlgState.ETabState.eDrawArc)
            {
                UpdataArcCurversBeforeInsert(ptInsert, ref Curves, true);
            }
            else
            {
                GLOBAL_AXIS.g_axisJig.GbvbCreatJigFile = false;
            }

            if (GLOBAL_AXIS.g_axisJig.GbvbCreatJigFile)
            {
                // An empty curve array, for example a rectangle with no spans in any list, skips
                // the preview, and ptInsert stays at the origin for the insert step.
                if (Curves.Size != 0)
                {
                    GLOBAL_AXIS.g_axisJig.curveArray = Curves;

                    // Create the jig file
                    GLOBAL_AXIS.g_axisJig.CreatJigFile(uiDoc.Document.ActiveView.Scale);

                    // After SetJigToCurrent, GbvAddedPoint becomes the insertion point. A null
                    // GbvAddedElementId ends the command as Cancelled before anything is inserted.
                    GLOBAL_AXIS.g_axisJig.SetJigToCurrent(null);

                    ptInsert = GLOBAL_AXIS.g_axisJig.GbvAddedPoint;
                    if (GLOBAL_AXIS.g_axisJig.GbvAddedElementId == null) //being closed
                    {
                        return Result.Cancelled;
                    }
                }
                else
                {
                    GLOBAL_AXIS.g_axisJig.GbvbCreatJigFile = false;
                }
            }

            Result ret = Result.Succeeded;
            // Only eLabelMulti mode repeats: each pass picks one pair of grids and dimensions
            // them. The draw modes run one insert and leave through the final break.
            while (true)
            {
                if (AxisDlgState.ETabState.eLabelMulti == GLOBAL_AXIS.m_DlgState.m_SubTabState)
                {
                    List<Grid> listGrid = new List<Grid>();

                    bool bIsArc = true;        // 是否为弧线轴网
                    bool bHitInStart = true;    // 是否在起始端选择

                    try
                    {
                        // PickAxis returns false when the collector finds no grids at all, and
                        // that ends the loop as a success.
                        if (!PickAxis(ref listGrid, ref bIsArc, ref bHitInStart))
                        {
                            ret = Result.Succeeded;
                            break;
                        }
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        // A cancelled pick is handled in two steps. If m_bExit is already set, the
                        // loop ends with Succeeded. Otherwise the flag is set and picking starts
                        // again, so a further cancel leaves the command.
                        if (GLOBAL_AXIS.m_DlgState.m_bExit)
                        {
                            ret = Result.Succeeded;
                            break;
                        }
                        GLOBAL_AXIS.m_DlgState.m_bExit = true;
                        continue;
                    }
                    catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                    {
                        TaskDialog.Show("错误", "没有设置Work Plane");
                        // Any InvalidOperationException raised while picking ends the loop with
                        // Failed.
                        ret = Result.Failed;
                        break;
                    }

                    // With false, both dimension methods start their labels at end 1 of the grids,
                    // or at end 0 when eOpposeSide flips the flag.
                    bool bDimInStart = false;

                    // bIsArc is false both for plain straight grids and for a straight segment
                    // pair that PickAxis found inside two multi-segment grids, so both are
                    // dimensioned as lines.
                    if (bIsArc)
                    {
                        CreateArcAxisDimension(listGrid, bDimInStart);
                    }
                    else              // 弧不处理
                    {
                        CreateLineAxisDimension(listGrid, bDimInStart);
                    }

                }
                else
                {
                    XYZ ptBDimPnt = null;     // 标注的基准点
                    try
                    {
                        ptBDimPnt = ptInsert;
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        if (GLOBAL_AXIS.m_DlgState.m_bExit)
                        {
                            ret = Result.Succeeded;
                            break;
                        }
                        GLOBAL_AXIS.m_DlgState.m_bExit = true;
                        continue;
                    }
                    catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                    {
                        TaskDialog.Show("错误", "没有设置Work Plane");
                        ret = Result.Failed;
                        break;
                    }

                    // The insert uses the point from the jig, or the origin when no preview ran.
                    // The loop then ends after this single pass.
                    switch (GLOBAL_AXIS.m_DlgState.m_SubTabState)
                    {
                        case AxisDlgState.ETabState.eDrawRect:
                            CreateRectAxis(ptBDimPnt);
                            break;
                        case AxisDlgState.ETabState.eDrawArc:
                            CreateArcAxis(ptBDimPnt);
                            break;
                        default:
                            break;
                    }
                    break;
                }
            }

            return ret;
        }

        public static void DrawGridTransaction()
        {


        }

        /// <summary>
        /// Lets the user pick two points and returns their straight distance, converted from
        /// internal units by TgUnit.CovertFromAPI. A cancel at either pick returns Cancelled and
        /// leaves dDistance unchanged.
        /// </summary>
        public static Result MeasureLength(ref double dDistance)
        {
            UIDocument uiDoc = GLOBAL_AXIS.m_DlgData.m_Application.ActiveUIDocument;
            Selection sel = uiDoc.Selection;

            XYZ startPnt;
            try
            {
                startPnt = sel.PickPoint("点取第一点:");     
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Cancelled;
            }
            


            XYZ endPnt;
            try
            {
                endPnt = sel.PickPoint("点取第二点:");            
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Cancelled;
            }
            

            double dis = startPnt.DistanceTo(endPnt);
            dDistance = TgUnit.CovertFromAPI(uiDoc.Document, dis);
            return Result.Succeeded;


        }

        /// <summary>
        /// Builds the full-size rectangle curves at ptInsert and turns them into straight grids in
        /// one transaction. Each new grid gets the hidden line type named by g_strTgLineAxisHide
        /// and is extended to all levels. Returns the value from UpdataRectCurversBeforeInsert, or
        /// -1 when the grid type cannot be prepared.
        /// </summary>
        private static int CreateRectAxis(XYZ ptInsert)
        {
            Document doc = GLOBAL_AXIS.m_DlgData.m_Application.ActiveUIDocument.Document;
            CurveArray rectArray = new CurveArray();
            int nRepeatAxisNamePair = UpdataRectCurversBeforeInsert(ptInsert, ref rectArray);

            if(rectArray.Size > 0 )
            {
                Autodesk.Revit.DB.Transaction ts = new Autodesk.Revit.DB.Transaction(GLOBAL_AXIS.m_DlgData.m_Application.ActiveUIDocument.Document);
                try
                {
                    ts.Start("新增直线轴网");

                    GridType hideGrid = null;
                    // If the hidden type cannot be prepared, nothing is created and the
                    // transaction is rolled back.
                    if(!TgUtility.PrepareTangentGridType(doc, GLOBAL_AXIS.g_strTgLineAxisHide, ref hideGrid))
                    {
                        ts.RollBack();
                        return -1;
                    }

                    // NewGrids creates one grid per curve in the array; the iterator below visits
                    // each of them to set the type and the level extent.
                    ElementSet ret = doc.Create.NewGrids(rectArray);


                    ElementSetIterator it1 = ret.ForwardIterator();
                    while (it1.MoveNext())
                    {
                        (it1.Current as Grid).GridType = hideGrid;
                        (it1.Current as Grid).ExtendToAllLevels();
                    }

                    ts.Commit(); 
                }
                catch(System.Exception)
                {
                    // Any exception rolls the transaction back and is swallowed here, so the
                    // caller still receives the value from the curve builder.
                    ts.RollBack();
                }


                
            }

            return nRepeatAxisNamePair;
        }

        /// <summary>
        /// Builds the full-size arc layout and creates it in one transaction. Straight radial
        /// curves become ordinary grids. Each arc becomes a MultiSegmentGrid of three segments: a
        /// straight stub, the arc and a second stub. Failures roll back and are rethrown to the
        /// caller, unlike in CreateRectAxis.
        /// </summary>
        private static int CreateArcAxis(XYZ ptInsert)
        {
            Document doc = GLOBAL_AXIS.m_DlgData.m_Application.ActiveUIDocument.Document;
            CurveArray ArcAxisCurves = new CurveArray();
            int nRepeatAxisNamePair = UpdataArcCurversBeforeInsert(ptInsert, ref ArcAxisCurves);

            if(ArcAxisCurves.Size > 0)
            {
                Autodesk.Revit.DB.Transaction ts = new Autodesk.Revit.DB.Transaction(GLOBAL_AXIS.m_DlgData.m_Application.ActiveUIDocument.Document);
                try
                {
                    ts.Start("新增弧线轴网");

                    GridType hideArcGrid = null;
                    GridType hideLineGrid = null;
                    // Both hidden types are required: the arc type for the multi-segment grids and
                    // the line type for the radial grids. If either is missing, the transaction is
                    // rolled back and -1 returned.
                    if (!TgUtility.PrepareTangentGridType(doc, GLOBAL_AXIS.g_strTgArcAxisHide, ref hideArcGrid) || !TgUtility.PrepareTangentGridType(doc, GLOBAL_AXIS.g_strTgLineAxisHide, ref hideLineGrid))
                    {
                        ts.RollBack();
                        return -1;
                    }
                    

                    CurveArray ArcAxisLineCurves = new CurveArray();

                    int begin;
                    Autodesk.Revit.DB.Line lineBegin = null;
                    // UpdataArcCurversBeforeInsert appends every radial line before any arc.
                    // Scanning from the back therefore finds the last radial line, and scanning
                    // from the front finds the first one.
                    for (begin = ArcAxisCurves.Size - 1; begin >= 0; begin--)
                    {
                        if (!ArcAxisCurves[begin].IsCyclic)
                        {
                            lineBegin = ArcAxisCurves[begin] as Autodesk.Revit.DB.Line;
                            break;
                        }
                    }
                    Autodesk.Revit.DB.Line lineEnd = null;
                    int end;
                    for (end = 0; end < ArcAxisCurves.Size; end++)
                    {
                        if (!ArcAxisCurves[end].IsCyclic)
                        {
                            lineEnd = ArcAxisCurves[end] as Autodesk.Revit.DB.Line;
                            break;
                        }
                    }
                    // For an anticlockwise layout the two bounding radial lines swap roles, so the
                    // stubs below point away from the grid at both ends.
                    if (!GLOBAL_AXIS.m_DlgState.m_bArcCurAxisClockwise)
                    {
                        Autodesk.Revit.DB.Line lineTemp = lineBegin;
                        lineBegin = lineEnd;
                        lineEnd = lineTemp;
                    }
                    // Each stub direction is the bounding radial direction turned a quarter turn
                    // about Z: minus 90 degrees for the start stub, plus 90 for the end stub.
                    // OfVector applies only the rotation part, so the transform's pivot point does
                    // not change the result.
                    XYZ startVecNorm = lineBegin.Direction.Normalize();
                    Transform trans = Transform.CreateRotationAtPoint(new XYZ(0, 0, 1), (-Math.PI / 2), lineBegin.GetEndPoint(0));
                    startVecNorm = trans.OfVector(startVecNorm);

                    XYZ endVecNorm = lineEnd.Direction.Normalize();
                    trans = Transform.CreateRotationAtPoint(new XYZ(0, 0, 1), (Math.PI / 2), lineEnd.GetEndPoint(0));
                    endVecNorm = trans.OfVector(endVecNorm);

                    // The stub length is a fixed 2000 converted to internal units by TgUnit,
                    // independent of the view scale.
                    double dLen = TgUnit.CovertToAPI(2000, doc);
                    // MultiSegmentGrid.Create needs a sketch plane id; the active view's sketch
                    // plane is used for every arc.
                    SketchPlane sketchPlane = doc.ActiveView.SketchPlane;
                    foreach (Autodesk.Revit.DB.Curve curve in ArcAxisCurves)
                    {
                        if(!curve.IsCyclic)
                        {
                            ArcAxisLineCurves.Append(curve);
                            continue;
                        }
                        
                        // The first stub ends exactly where the arc starts and the second stub
                        // starts where the arc ends, so the three curves join end to end as a
                        // CurveLoop requires.
                        Autodesk.Revit.DB.Line startLine = Autodesk.Revit.DB.Line.CreateBound(curve.GetEndPoint(0) + startVecNorm * dLen, curve.GetEndPoint(0));
                        Autodesk.Revit.DB.Line endLine = Autodesk.Revit.DB.Line.CreateBound(curve.GetEndPoint(1), curve.GetEndPoint(1) + endVecNorm * dLen);
                        CurveLoop loop = new CurveLoop();
                        loop.Append(startLine);
                        loop.Append(curve);
                        loop.Append(endLine);
                        MultiSegmentGrid multiSegmentGrid = MultiSegmentGrid.Create(doc, hideArcGrid.Id, loop, sketchPlane.Id);
                    }
                    // Only the straight curves reach NewGrids; the arcs were already created as
                    // multi-segment grids in the loop above.
                    ElementSet ret = doc.Create.NewGrids(ArcAxisLineCurves);
                    ElementSetIterator it1 = ret.ForwardIterator();

                    // Curved grids get the hidden arc type and straight ones the hidden line type;
                    // each grid is then extended to all levels.
                    while (it1.MoveNext())
                    {
                        if((it1.Current as Grid).IsCurved)
                        {
                            (it1.Current as Grid).GridType = hideArcGrid;
                        }
                        else
                        {
                            (it1.Current as Grid).GridType = hideLineGrid;
                        }
                        
                        (it1.Current as Grid).ExtendToAllLevels();
                    }

                    ts.Commit();
                }
                catch(System.Exception)
                {
                    ts.RollBack();
                    throw;
                }
                
            }


            return nRepeatAxisNamePair;


        }

        /// <summary>
        /// Adds dimensions and axis numbers, in one transaction, to grids sorted by PickAxis from
        /// the first pick to the second. bHitInStart chooses which end of the grids carries the
        /// labels; eOpposeSide flips it and eDoubleSide adds a second set at the other end.
        /// m_AxisDimensionType decides whether only dimensions, only numbers, or both are added.
        /// Returns 1 on success, 0 for an empty list and -1 when a name clash or a grid type cannot
        /// be resolved.
        /// </summary>
        private static int CreateLineAxisDimension(List<Grid> ListGrid, bool bHitInStart)
        {
            Document doc = GLOBAL_AXIS.m_DlgData.m_Application.ActiveUIDocument.Document;
            Autodesk.Revit.DB.Transaction ts = new Autodesk.Revit.DB.Transaction(doc);

            ts.Start("添加轴网标注");


            bool bHitStart = bHitInStart;
            if (ListGrid.Count < 1)
            {
                return 0;
            }

            Autodesk.Revit.DB.Line lineStart = ListGrid[0].Curve as Autodesk.Revit.DB.Line;
            Autodesk.Revit.DB.Line lineEnd = ListGrid[ListGrid.Count - 1].Curve as Autodesk.Revit.DB.Line;


            // A null dimType is allowed: AddAxisLabel then keeps whatever type NewDimension gave
            // each dimension.
            DimensionType dimType = null;
            TgUtility.PrepareTgDimensionType(doc, GLOBAL_AXIS.g_strTgDimType, ref dimType);


            List<Grid> listOtherSideGrids = new List<Grid>();
            
            // 计算首尾轴网的标注点
            bHitStart = bHitInStart;
            if(GLOBAL_AXIS.m_DlgData.m_AxisLabelType == AxisDlgData.EAxisLabel.eOpposeSide)
            {
                bHitStart = !bHitInStart;
            }
          

            // LabelStart and LabelEnd are matching ends of the first and last grids, and the
            // dimension lines run between them.
            XYZ LabelStart = lineStart.GetEndPoint(bHitStart ? 0 : 1);
            FindDimLabelPoint(lineStart, LabelStart, ref LabelStart);
            XYZ LabelEnd = null;
            XYZ dirOfEndLine = null;
            // When the last grid runs the other way, its ends are swapped, so the opposite end
            // index keeps it on the same side. Example: first grid pointing +Y, last grid pointing
            // −Y, bHitStart false. LabelStart is end 1 of the first grid, its top. LabelEnd is end
            // 0 of the last grid, which is also its top.
            if (lineEnd.Direction.IsAlmostEqualTo(lineStart.Direction))
            {
                dirOfEndLine = lineEnd.GetEndPoint(bHitStart ? 0 : 1);
            }
            else
            {
                dirOfEndLine = lineEnd.GetEndPoint(bHitStart ? 1 : 0);
            }
            FindDimLabelPoint(lineEnd, dirOfEndLine, ref dirOfEndLine);
            LabelEnd = dirOfEndLine;

            
            XYZ vecLine = null;
            // vecLine points from the labelled end of the first grid back toward its other end;
            // AddDimension offsets both dimension lines along it.
            vecLine = (lineStart.GetEndPoint(bHitStart ? 1 : 0) - lineStart.GetEndPoint(bHitStart ? 0 : 1)).Normalize();

            if (GLOBAL_AXIS.m_DlgData.m_AxisDimensionType != AxisDlgData.EAxisDimenType.OnlyLabel)   //  标注轴网尺寸
            {

                AddDimension(ListGrid, LabelStart, LabelEnd, vecLine, dimType);
                // Grids that belong to no MultiSegmentGrid are plain straight grids, so for
                // eDoubleSide the second set reuses them with swapped ends and a reversed vecLine.
                // Otherwise the picked grids are segments of multi-segment grids, and their other
                // straight segments are dimensioned as well, whatever the label type.
                if (MultiSegmentGrid.GetMultiSegementGridId(ListGrid[0]) == ElementId.InvalidElementId)
                {
                    if (GLOBAL_AXIS.m_DlgData.m_AxisLabelType == AxisDlgData.EAxisLabel.eDoubleSide)
                    {
                        LabelStart = lineStart.GetEndPoint(bHitStart ? 1 : 0);
                        FindDimLabelPoint(lineStart, LabelStart, ref LabelStart);
                        
                        if (lineEnd.Direction.IsAlmostEqualTo(lineStart.Direction))
                        {
                            dirOfEndLine = lineEnd.GetEndPoint(bHitStart ? 1 : 0);
                        }
                        else
                        {
                            dirOfEndLine = lineEnd.GetEndPoint(bHitStart ? 0 : 1);
                        }
                        FindDimLabelPoint(lineEnd, dirOfEndLine, ref dirOfEndLine);
                        LabelEnd = dirOfEndLine;

                        vecLine = (lineStart.GetEndPoint(bHitStart ? 0 : 1) - lineStart.GetEndPoint(bHitStart ? 1 : 0)).Normalize();

                        AddDimension(ListGrid, LabelStart, LabelEnd, vecLine, dimType);
                    }
                }
                else
                {
                    // For each picked segment, every other straight segment of the same
                    // multi-segment grid is collected; the arc segment is skipped by the IsCyclic
                    // test.
                    foreach (Grid grid in ListGrid)
                    {
                        MultiSegmentGrid multiSegmentGrid = doc.GetElement(MultiSegmentGrid.GetMultiSegementGridId(grid)) as MultiSegmentGrid;
                        if (multiSegmentGrid != null)
                        {
                            IList<ElementId> gridIds = multiSegmentGrid.GetGridIds() as IList<ElementId>;
                            foreach (ElementId gridId in gridIds)
                            {
                                if (gridId == grid.Id)
                                {
                                    continue;
                                }
                                else
                                {
                                    Grid curGrid = doc.GetElement(gridId) as Grid;
                                    if (!curGrid.Curve.IsCyclic)
                                    {
                                        listOtherSideGrids.Add(curGrid);
                                    }
                                }
                            }
                        }
                    }

                    // The collected segments are dimensioned at the ends opposite the first set,
                    // with vecLine reversed in the same way as in the double-side case.
                    lineStart = listOtherSideGrids[0].Curve as Autodesk.Revit.DB.Line;
                    lineEnd = listOtherSideGrids[listOtherSideGrids.Count - 1].Curve as Autodesk.Revit.DB.Line;

                    LabelStart = lineStart.GetEndPoint(bHitStart ? 1 : 0);
                    FindDimLabelPoint(lineStart, LabelStart, ref LabelStart);
                    if (lineEnd.Direction.IsAlmostEqualTo(lineStart.Direction))
                    {
                        dirOfEndLine = lineEnd.GetEndPoint(bHitStart ? 1 : 0);
                    }
                    else
                    {
                        dirOfEndLine = lineEnd.GetEndPoint(bHitStart ? 0 : 1);
                    }

                    FindDimLabelPoint(lineEnd, dirOfEndLine, ref dirOfEndLine);
                    LabelEnd = dirOfEndLine;
                    vecLine = (lineStart.GetEndPoint(bHitStart ? 0 : 1) - lineStart.GetEndPoint(bHitStart ? 1 : 0)).Normalize();

                    AddDimension(listOtherSideGrids, LabelStart, LabelEnd, vecLine, dimType);
                }
            }

            // In OnlyDimension mode the work ends here, and numbering and type changes are
            // skipped.
            if (GLOBAL_AXIS.m_DlgData.m_AxisDimensionType == AxisDlgData.EAxisDimenType.OnlyDimension)
            {
                ts.Commit();
                return 1;       // 只标注轴网尺寸
            }

            List<Grid> ListGridKJ = new List<Grid>();
            List<Grid> ListGridJS = new List<Grid>();

            string strLastAxisNum = @"A";
            // A start number is accepted only if it consists of letters, digits and hyphens. One
            // trailing hyphen is removed and the trimmed value is written back to the shared
            // dialog data. Example: "B-" becomes "B", and "B--" becomes "B-". An empty or
            // non-matching value falls back to "A".
            if(System.Text.RegularExpressions.Regex.IsMatch(GLOBAL_AXIS.m_DlgData.strStartAxisNumKJ, "^[a-zA-Z0-9\\-]+$"))
            {
                int iLen = GLOBAL_AXIS.m_DlgData.strStartAxisNumKJ.Length;
                if(System.Text.RegularExpressions.Regex.IsMatch(GLOBAL_AXIS.m_DlgData.strStartAxisNumKJ[iLen-1].ToString(), "^[\\-]+$"))
                {
                    GLOBAL_AXIS.m_DlgData.strStartAxisNumKJ = GLOBAL_AXIS.m_DlgData.strStartAxisNumKJ.Substring(0, iLen - 1);
                }

                strLastAxisNum = GLOBAL_AXIS.m_DlgData.strStartAxisNumKJ;
            }
            

            string strLastCodeNum = @"1";
            // The JS start value follows the same rule and falls back to "1".
            if(System.Text.RegularExpressions.Regex.IsMatch(GLOBAL_AXIS.m_DlgData.strStartAxisNumJS, "^[a-zA-Z0-9\\-]+$"))
            {
                int iLen = GLOBAL_AXIS.m_DlgData.strStartAxisNumJS.Length;
                if(System.Text.RegularExpressions.Regex.IsMatch(GLOBAL_AXIS.m_DlgData.strStartAxisNumJS[iLen-1].ToString(), "^[\\-]+$"))
                {
                    GLOBAL_AXIS.m_DlgData.strStartAxisNumJS = GLOBAL_AXIS.m_DlgData.strStartAxisNumJS.Substring(0,iLen - 1);
                }

                strLastCodeNum = GLOBAL_AXIS.m_DlgData.strStartAxisNumJS;
            }

            GLOBAL_AXIS.m_DlgData.strAxisStartNum = "";

            // DistinguishKJAndJSGrid keeps the sorted order inside each group, so each group is
            // numbered in the order PickAxis found its grids.
            DistinguishKJAndJSGrid(ListGrid, ref ListGridKJ, ref ListGridJS);

            // 添加轴网名字
            List<Grid> ListGridRepeat = new List<Grid>();
            List<string> ListNameRepeat = new List<string>();
            // With |, both groups are named even when KJ naming already hit a duplicate. Both go to
            // the repeat resolver together.
            if (!AddAxisNum(ListGridKJ, strLastAxisNum, ref ListGridRepeat, ref ListNameRepeat)
                | !AddAxisNum(ListGridJS, strLastCodeNum, ref ListGridRepeat, ref ListNameRepeat))
            {
                // SolveAxisNameRepeat receives every grid whose name clashed, together with the
                // name it should have had. A false result rolls back the whole transaction,
                // including the dimensions added above.
                if (!IxsaTixOperation.GlobleVar.SolveAxisNameRepeat(GLOBAL_AXIS.g_axisJig.GbvUIDoc, ListGridRepeat, ListNameRepeat))
                {
                    ts.RollBack();
                    return -1;
                }
            }


            bHitStart = bHitInStart;
            GridType labelLineType = null;
            // Label types are changed only for eDoubleSide. Picked grids get the shown line type,
            // and the multi-segment grids behind the collected segments get the shown arc type. A
            // type that cannot be prepared returns -1.
            if (!TgUtility.PrepareTangentGridType(doc, GLOBAL_AXIS.g_strTgLineAxisShow, ref labelLineType))
            {
                return -1;
            }
            foreach (Grid g in ListGrid)
            {
                if (GLOBAL_AXIS.m_DlgData.m_AxisLabelType == AxisDlgData.EAxisLabel.eDoubleSide)
                {
                    g.GridType = labelLineType;
                }
            }

            labelLineType = null;
            if (!TgUtility.PrepareTangentGridType(doc, GLOBAL_AXIS.g_strTgArcAxisShow, ref labelLineType))
            {
                return -1;
            }
            // listOtherSideGrids is filled only when dimensions were added for multi-segment
            // grids, so in OnlyLabel mode this loop has nothing to change.
            foreach (Grid g in listOtherSideGrids)
            {
                AxisDlgData.EAxisLabel eAxisLabel = GLOBAL_AXIS.m_DlgData.m_AxisLabelType;
                if (eAxisLabel == AxisDlgData.EAxisLabel.eDoubleSide)
                {
                    ElementId multiSegGridId = MultiSegmentGrid.GetMultiSegementGridId(g);
                    (doc.GetElement(multiSegGridId) as MultiSegmentGrid).ChangeTypeId(labelLineType.Id);
                }
            }

            ts.Commit();

            return 1;
        }

        /// <summary>
        /// Arc counterpart of CreateLineAxisDimension for arc grids sorted by PickAxis. Dimensions
        /// run between matching ends of the first and last arcs, with a second set at the other
        /// ends for eDoubleSide. Numbering and the shown arc type follow as in the line version.
        /// Returns 1, 0 for an empty list, or -1 on an unresolved name clash or missing type.
        /// </summary>
        private static int CreateArcAxisDimension(List<Grid> ListGrid, bool bDimInStart)
        {
            Document doc = GLOBAL_AXIS.m_DlgData.m_Application.ActiveUIDocument.Document;
            Autodesk.Revit.DB.Transaction ts = new Autodesk.Revit.DB.Transaction(doc);

            ts.Start("添加轴网标注");
            if (ListGrid.Count < 1)
            {
                return 0;
            }

            Autodesk.Revit.DB.Arc arcStart = ListGrid[0].Curve as Autodesk.Revit.DB.Arc;
            Autodesk.Revit.DB.Arc arcEnd = ListGrid[ListGrid.Count - 1].Curve as Autodesk.Revit.DB.Arc;

            DimensionType dimType = null;
            TgUtility.PrepareTgDimensionType(doc, GLOBAL_AXIS.g_strTgDimType, ref dimType);


            // 计算首尾轴网的标注点
            if (GLOBAL_AXIS.m_DlgData.m_AxisLabelType == AxisDlgData.EAxisLabel.eOpposeSide)
            {
                bDimInStart = !bDimInStart;
            }
            XYZ LabelStart = arcStart.GetEndPoint(bDimInStart ? 0 : 1);
            FindDimLabelPoint(arcStart, LabelStart, ref LabelStart);
            XYZ LabelEnd = null;
            XYZ dirOfEndLine;
            // Arcs that share a center keep their ends on the same side, so the same end index
            // applies; otherwise the opposite end is taken, as for reversed lines.
            if (arcEnd.Center.IsAlmostEqualTo(arcStart.Center))
            {
                dirOfEndLine = arcEnd.GetEndPoint(bDimInStart ? 0 : 1);
            }
            else
            {
                dirOfEndLine = arcEnd.GetEndPoint(bDimInStart ? 1 : 0);
            }
            FindDimLabelPoint(arcEnd, dirOfEndLine, ref dirOfEndLine);
            LabelEnd = dirOfEndLine;
            
            // vec joins the first and last arcs at the ends opposite the labelled ones. It is
            // given a quarter turn about Z through RotatePointWithTrans and then normalized to
            // give the offset direction for the dimension lines.
            XYZ vec = arcStart.GetEndPoint(bDimInStart ? 1 : 0) - arcEnd.GetEndPoint(bDimInStart ? 1 : 0);

            Transform trans = Transform.CreateRotationAtPoint(new XYZ(0, 0, 1), (Math.PI / 2), arcStart.GetEndPoint(bDimInStart ? 1 : 0));
            XYZ vecLine = AxisDlgData.RotatePointWithTrans(trans, vec).Normalize();

            if (GLOBAL_AXIS.m_DlgData.m_AxisDimensionType != AxisDlgData.EAxisDimenType.OnlyLabel)   //  标注轴网尺寸
            {
                AddDimension(ListGrid, LabelStart, LabelEnd, vecLine, dimType);
                if(GLOBAL_AXIS.m_DlgData.m_AxisLabelType == AxisDlgData.EAxisLabel.eDoubleSide)
                {
                    LabelStart = arcStart.GetEndPoint(bDimInStart ? 1 : 0);
                    FindDimLabelPoint(arcStart, LabelStart, ref LabelStart);
                    if (arcEnd.Center.IsAlmostEqualTo(arcStart.Center))
                    {
                        LabelEnd = arcEnd.GetEndPoint(bDimInStart ? 1 : 0);
                    }
                    else
                    {
                        LabelEnd = arcEnd.GetEndPoint(bDimInStart ? 0 : 1);
                    }
                    FindDimLabelPoint(arcEnd, LabelEnd, ref LabelEnd);

                    vec = arcStart.GetEndPoint(bDimInStart ? 0 : 1) - arcEnd.GetEndPoint(bDimInStart ? 0 : 1);

                    trans = Transform.CreateRotationAtPoint(new XYZ(0, 0, 1), (Math.PI / 2), arcStart.GetEndPoint(bDimInStart ? 0 : 1));
                    vecLine = AxisDlgData.RotatePointWithTrans(trans, vec).Normalize();

                    AddDimension(ListGrid, LabelStart, LabelEnd, vecLine, dimType);
                }
            }
            if (GLOBAL_AXIS.m_DlgData.m_AxisDimensionType == AxisDlgData.EAxisDimenType.OnlyDimension)
            {
                ts.Commit();
                return 1;       // 只标注轴网尺寸
            }


            // Numbering below uses only the JS start value; the KJ value is still trimmed and
            // written back to the shared data.
            string strLastAxisNum = @"A";
            if (System.Text.RegularExpressions.Regex.IsMatch(GLOBAL_AXIS.m_DlgData.strStartAxisNumKJ, "^[a-zA-Z0-9\\-]+$"))
            {
                int iLen = GLOBAL_AXIS.m_DlgData.strStartAxisNumKJ.Length;
                if (System.Text.RegularExpressions.Regex.IsMatch(GLOBAL_AXIS.m_DlgData.strStartAxisNumKJ[iLen - 1].ToString(), "^[\\-]+$"))
                {
                    GLOBAL_AXIS.m_DlgData.strStartAxisNumKJ = GLOBAL_AXIS.m_DlgData.strStartAxisNumKJ.Substring(0, iLen - 1);
                }

                strLastAxisNum = GLOBAL_AXIS.m_DlgData.strStartAxisNumKJ;
            }

            string strLastCodeNum = @"1";
            if (System.Text.RegularExpressions.Regex.IsMatch(GLOBAL_AXIS.m_DlgData.strStartAxisNumJS, "^[a-zA-Z0-9\\-]+$"))
            {
                int iLen = GLOBAL_AXIS.m_DlgData.strStartAxisNumJS.Length;
                if (System.Text.RegularExpressions.Regex.IsMatch(GLOBAL_AXIS.m_DlgData.strStartAxisNumJS[iLen - 1].ToString(), "^[\\-]+$"))
                {
                    GLOBAL_AXIS.m_DlgData.strStartAxisNumJS = GLOBAL_AXIS.m_DlgData.strStartAxisNumJS.Substring(0, iLen - 1);
                }
                strLastCodeNum = GLOBAL_AXIS.m_DlgData.strStartAxisNumJS;
            }

            // 添加轴网名字
            List<Grid> ListGridRepeat = new List<Grid>();
            List<string> ListNameRepeat = new List<string>();
            // All arcs are numbered as one group in their sorted order, without the KJ/JS split
            // used for lines.
            if (!AddAxisNum(ListGrid, strLastCodeNum, ref ListGridRepeat, ref ListNameRepeat))
            {
                if (!IxsaTixOperation.GlobleVar.SolveAxisNameRepeat(GLOBAL_AXIS.g_axisJig.GbvUIDoc, ListGridRepeat, ListNameRepeat))
                {
                    ts.RollBack();
                    return -1;
                }
            }

              // For eDoubleSide every arc grid gets the shown arc type; other label types leave
              // the types unchanged.
              GridType labelArcLineType = null;
            if(!TgUtility.PrepareTangentGridType(doc, GLOBAL_AXIS.g_strTgArcAxisShow, ref labelArcLineType))
            {
                return -1;
            }
            Grid gridEle = null;
            foreach (Grid g in ListGrid)
            {
                gridEle = g;
                AxisDlgData.EAxisLabel eAxisLabel = GLOBAL_AXIS.m_DlgData.m_AxisLabelType;
                if(eAxisLabel == AxisDlgData.EAxisLabel.eDoubleSide)
                {
                    gridEle.GridType = labelArcLineType;
                }
            }

            ts.Commit();

            return 1;
        }

        /// <summary>
        /// Creates one dimension along line in the active view, referencing the grids in list
        /// order. Dimensions are view-specific, so it appears only in that view.
        /// </summary>
        private static void AddAxisLabel(List<Grid> listGrid, Autodesk.Revit.DB.Line line, DimensionType dimType)
        {
            Document doc = GLOBAL_AXIS.m_DlgData.m_Application.ActiveUIDocument.Document;
            ReferenceArray arr = new ReferenceArray();
            foreach (Grid g in listGrid)
            {
                arr.Append(new Reference(g));
            }

            Dimension dim = doc.Create.NewDimension(doc.ActiveView, line, arr);
            if (dimType != null)
            {
                dim.DimensionType = dimType;
            }
        }

        /// <summary>
        /// Computes the straight grid lines of a rectangular layout at ptInsert into rectArray.
        /// Lines from the top and bottom lists run along Y and are spaced along X. Lines from the
        /// left and right lists are built the same way and then rotated by dRectAxisAngle. When
        /// both opposite lists hold offsets, a position found in only one of them gets a line that
        /// stops 1.5 times dApart short of the other side. With bjig true, every length is divided
        /// by the view scale for the preview.
        /// </summary>
        private static int UpdataRectCurversBeforeInsert(XYZ ptInsert, ref CurveArray rectArray, bool bjig = false)
        {
            Document doc = GLOBAL_AXIS.m_DlgData.m_Application.ActiveUIDocument.Document;
            double dScale = System.Convert.ToDouble(doc.ActiveView.Scale);

            int nRepeatAxisNamePair = 0;
            
            // 中距
            double dApart = TgUnit.CovertToAPI(500, doc);
            
            // 外伸长度交点与控制点之间的距离
            double dApartCtrlPt = TgUnit.CovertToAPI(5000, doc);

            // 轴线超出第一道尺寸线的距离
            double dFirstDim = TgUnit.CovertToAPI(0, doc);

            // 外伸长度
            double dBeyondBegin = TgUnit.CovertToAPI(GLOBAL_AXIS.g_dTagedAdditionalLen, doc);
            double dBeyondEnd = TgUnit.CovertToAPI(GLOBAL_AXIS.g_dUntagedAdditionalLen, doc);
            // Normally the start gets the tagged extension and the end the untagged one;
            // eDoubleSide gives both ends the tagged length.
            if (AxisDlgData.EAxisLabel.eDoubleSide == GLOBAL_AXIS.m_DlgData.m_AxisLabelType)
            {
                dBeyondEnd = TgUnit.CovertToAPI(GLOBAL_AXIS.g_dTagedAdditionalLen, doc);
            }

            if (bjig)
            {
                dApart /= dScale;
                dApartCtrlPt /= dScale;
                dFirstDim /= dScale;
                dBeyondBegin /= dScale;
                dBeyondEnd /= dScale;
            }

            double YByRow;
            double XByCol;
            
            double EastSpan = AxisDlgData.CalcListSum(GLOBAL_AXIS.m_DlgData.RectListTop);
            double WestSpan = AxisDlgData.CalcListSum(GLOBAL_AXIS.m_DlgData.RectListBottom);
            double NorthSpan = AxisDlgData.CalcListSum(GLOBAL_AXIS.m_DlgData.RectListLeft);
            double SouthSpan = AxisDlgData.CalcListSum(GLOBAL_AXIS.m_DlgData.RectListRight);

            // XByCol is the larger of the top and bottom totals, and it sets the length of the
            // rotated set. YByRow, from the left and right totals, sets the height of the first
            // set. Example: if CalcListSum gives 9000 for top and 7000 for bottom, XByCol is 9000
            // converted. A zero total falls back to dApartCtrlPt so the lines still have a length.
            if (EastSpan > WestSpan)
            {
                XByCol = TgUnit.CovertToAPI(EastSpan, doc);
            }
            else
            {
                XByCol = TgUnit.CovertToAPI(WestSpan, doc);
            }
            if(bjig)
            {
                XByCol /= dScale;
            }
            if(TgUtility.doubleEquals(XByCol, 0))
            {
                XByCol = dApartCtrlPt;
            }
            if(NorthSpan > SouthSpan)
            {
                YByRow = TgUnit.CovertToAPI(NorthSpan, doc);
            }
            else
            {
                YByRow = TgUnit.CovertToAPI(SouthSpan, doc);
            }
            if(bjig)
            {
                YByRow /= dScale;
            }
            if(TgUtility.doubleEquals(YByRow, 0))
            {
                YByRow = dApartCtrlPt;
            }


            // The while loop merges the two offset lists from CalcDistanceList like sorted lists,
            // taking the smaller next offset each time, so it assumes both lists ascend.
            if (GLOBAL_AXIS.m_DlgData.RectListTop.Count() != 0 || GLOBAL_AXIS.m_DlgData.RectListBottom.Count() != 0)
            {
                // 获取将要绘制的东西轴线的起始点与终点

                XYZ ptXStart = new XYZ();
                XYZ ptXEnd = new XYZ();

                double dAxisMove = dApart * 1.5;
                bool bOverLaid = false;
                if (GLOBAL_AXIS.m_DlgData.RectListTop.Count != 0 && GLOBAL_AXIS.m_DlgData.RectListBottom.Count != 0)
                {
                    bOverLaid = true;
                }

                ptXStart = ptInsert;
                ptXStart += new XYZ(0, -dFirstDim - dBeyondBegin, 0);

                ptXEnd = ptInsert;
                ptXEnd += new XYZ(0, YByRow + dFirstDim + dBeyondEnd, 0);

                // The line at offset zero spans the full height with both extensions, whichever
                // lists are filled.
                Autodesk.Revit.DB.Line geomLineX = Autodesk.Revit.DB.Line.CreateBound(ptXStart, ptXEnd);
                rectArray.Append(geomLineX);

                // 分解轴网轴号的拼接
                List<double> topSplitList = new List<double>();
                List<double> downSplitList = new List<double>();
                AxisDlgData.CalcDistanceList(GLOBAL_AXIS.m_DlgData.RectListTop, ref topSplitList);
                AxisDlgData.CalcDistanceList(GLOBAL_AXIS.m_DlgData.RectListBottom, ref downSplitList);

                // Example: top offsets 3000 and 6000, bottom offsets 3000 and 7000, totallySize 4.
                // 3000 is in both lists, so one full line is drawn and pos jumps to 3. 6000 is
                // only in top, so a line shortened at the bottom is drawn and pos becomes 4. pos
                // now equals totallySize, so 7000 gets a full line and the loop stops.
                int j = 0; // 东侧列表遍历
                int k = 0; // 西侧列表遍历
                int pos = 1; // 绘制位置
                int totallySize = topSplitList.Count() + downSplitList.Count();

                while (j < topSplitList.Count() || k < downSplitList.Count())
                {
                    // double.MaxValue marks an exhausted list, so the other list wins every
                    // comparison.
                    double dNextHLen = double.MaxValue;
                    if (j < topSplitList.Count())
                    {
                        dNextHLen = topSplitList.ElementAt(j);
                    }

                    double dNextFLen = double.MaxValue;
                    if (k < downSplitList.Count())
                    {
                        dNextFLen = downSplitList.ElementAt(k);
                    }

                    // The last position is drawn full length at both ends, whichever list it came
                    // from.
                    if (pos == totallySize)
                    {
                        double dXMove = dNextHLen <= dNextFLen ? dNextHLen : dNextFLen;
                        ptXStart = ptInsert + new XYZ(0, -dFirstDim - dBeyondBegin, 0);
                        ptXEnd = ptInsert + new XYZ(0, YByRow + dFirstDim + dBeyondEnd, 0);

                        // 工具轴线轴网的偏移
                        double dXWitchAdd = TgUnit.CovertToAPI(dXMove, doc);
                        if(bjig)
                        {
                            dXWitchAdd /= dScale;
                        }
                        ptXStart = ptXStart.Add(new XYZ(dXWitchAdd, 0, 0));
                        ptXEnd = ptXEnd.Add(new XYZ(dXWitchAdd, 0, 0));

                        Autodesk.Revit.DB.Line geomLineXWitchAdd = Autodesk.Revit.DB.Line.CreateBound(ptXStart, ptXEnd);
                        rectArray.Append(geomLineXWitchAdd);

                        break;
                    }

                    ptXStart = ptInsert;
                    ptXEnd = ptInsert + new XYZ(0, YByRow, 0);

                    // Equal offsets on both sides produce one shared full-length line and advance
                    // both lists.
                    if (TgUtility.doubleEquals(dNextHLen - dNextFLen, 0))
                    {
                        // 工具轴线轴网的偏移
                        double dXMove = TgUnit.CovertToAPI(dNextHLen, doc);
                        if(bjig)
                        {
                            dXMove /= dScale;
                        }
                        XYZ vecXMove = new XYZ(dXMove, 0, 0);
                        ptXStart = ptXStart.Add(vecXMove);
                        ptXEnd = ptXEnd.Add(vecXMove);

                        ptXStart += new XYZ(0, -dFirstDim - dBeyondBegin, 0);
                        ptXEnd += new XYZ(0, dFirstDim + dBeyondEnd, 0);

                        Autodesk.Revit.DB.Line geomLine = Autodesk.Revit.DB.Line.CreateBound(ptXStart, ptXEnd);
                        rectArray.Append(geomLine);
                        j++;
                        k++;
                        pos += 2;
                    }
                    else if (dNextHLen < dNextFLen)
                    {
                        // 工具轴线轴网的偏移
                        double dXMove = TgUnit.CovertToAPI(dNextHLen, doc);
                        if(bjig)
                        {
                            dXMove /= dScale;
                        }
                        XYZ vecXMove = new XYZ(dXMove, 0, 0);
                        ptXStart = ptXStart.Add(vecXMove);
                        ptXEnd = ptXEnd.Add(vecXMove);

                        ptXEnd += new XYZ(0, dFirstDim + dBeyondEnd, 0);

                        // When both lists are in use, a top-only line starts dAxisMove above the
                        // base instead of reaching past it; with one list filled, it gets the full
                        // lower extension.
                        if (bOverLaid)
                        {
                            ptXStart += new XYZ(0, dAxisMove, 0);
                        }
                        else
                        {
                            ptXStart += new XYZ(0, -dFirstDim - dBeyondBegin, 0);
                        }
                        Autodesk.Revit.DB.Line geomLine = Autodesk.Revit.DB.Line.CreateBound(ptXStart, ptXEnd);
                        rectArray.Append(geomLine);
                        j++;
                        pos++;
                    }
                    else if (dNextFLen < dNextHLen)
                    {
                        // 工具轴线轴网的偏移
                        double dXMove = TgUnit.CovertToAPI(dNextFLen, doc);
                        if(bjig)
                        {
                            dXMove /= dScale;
                        }
                        XYZ vecXMove = new XYZ(dXMove, 0, 0);
                        ptXStart = ptXStart.Add(vecXMove);
                        ptXEnd = ptXEnd.Add(vecXMove);

                        ptXStart += new XYZ(0, -dFirstDim - dBeyondBegin, 0);

                        // Mirror case: a bottom-only line keeps its lower extension and, when both
                        // lists are in use, stops dAxisMove short of the top.
                        if (bOverLaid)
                        {
                            ptXEnd += new XYZ(0, -dAxisMove, 0);
                        }
                        else
                        {
                            ptXEnd += new XYZ(0, dFirstDim + dBeyondEnd, 0);
                        }

                        Autodesk.Revit.DB.Line geomLine = Autodesk.Revit.DB.Line.CreateBound(ptXStart, ptXEnd);
                        rectArray.Append(geomLine);
                        k++;
                        pos++;
                    }
                }
            }

            if (GLOBAL_AXIS.m_DlgData.RectListLeft.Count() != 0 || GLOBAL_AXIS.m_DlgData.RectListRight.Count() != 0)
            {

                // The second set is built upright at a shifted origin and then rotated. At 90
                // degrees the shift and the pivot place it exactly over the first set's box.
                // Example with XByCol 9000, YByRow 6000 and origin O: the shift is 1500 on both
                // axes. The built box spans x 1500..7500 and y 1500..10500, centred at (4500,
                // 6000), and the pivot is (6000, 4500). A 90 degree turn moves that centre to
                // (4500, 3000), the centre of the first set.
                ptInsert += new XYZ((XByCol - YByRow) / 2, (XByCol - YByRow) / 2, 0);

                Transform trans = Transform.CreateRotationAtPoint(new XYZ(0, 0, 1), GLOBAL_AXIS.m_DlgData.dRectAxisAngle * Math.PI / 180, new XYZ(ptInsert.X + XByCol / 2, ptInsert.Y + YByRow / 2, 0));

                // 获取将要绘制的南北轴线的起始点与终点
                XYZ ptYStart = new XYZ();
                XYZ ptYEnd = new XYZ();

                double dAxisMove = dApart * 1.5;
                bool bOverLaid = false;
                if (GLOBAL_AXIS.m_DlgData.RectListLeft.Count != 0 && GLOBAL_AXIS.m_DlgData.RectListRight.Count != 0)
                {
                    bOverLaid = true;
                }

                ptYStart = ptInsert;
                ptYStart += new XYZ(0, -dFirstDim - dBeyondBegin, 0);

                ptYEnd = ptInsert;
                ptYEnd += new XYZ(0, XByCol + dFirstDim + dBeyondEnd, 0);

                // Every point of this set goes through the same rotation before becoming a line.
                Autodesk.Revit.DB.Line geomLineY = Autodesk.Revit.DB.Line.CreateBound(AxisDlgData.RotatePointWithTrans(trans, ptYStart), AxisDlgData.RotatePointWithTrans(trans, ptYEnd));
                rectArray.Append(geomLineY);

                // 分解轴网轴号的拼接
                List<double> leftSplitList = new List<double>();
                List<double> rightSplitList = new List<double>();
                AxisDlgData.CalcDistanceList(GLOBAL_AXIS.m_DlgData.RectListLeft, ref leftSplitList);
                AxisDlgData.CalcDistanceList(GLOBAL_AXIS.m_DlgData.RectListRight, ref rightSplitList);
                int j = 0; // 东侧列表遍历
                int k = 0; // 西侧列表遍历
                int pos = 1; // 绘制位置
                int totallySize = leftSplitList.Count() + rightSplitList.Count();

                // Same merge as for the first set, using the left and right offsets; offsets still
                // move along X before the rotation is applied.
                while (j < leftSplitList.Count() || k < rightSplitList.Count())
                {
                    double dNextHLen = double.MaxValue;
                    if (j < leftSplitList.Count())
                    {
                        dNextHLen = leftSplitList.ElementAt(j);
                    }

                    double dNextFLen = double.MaxValue;
                    if (k < rightSplitList.Count())
                    {
                        dNextFLen = rightSplitList.ElementAt(k);
                    }

                    if (pos == totallySize)
                    {
                        double dXMove = dNextHLen <= dNextFLen ? dNextHLen : dNextFLen;
                        ptYStart = ptInsert + new XYZ(0, -dFirstDim - dBeyondBegin, 0);
                        ptYEnd = ptInsert + new XYZ(0, XByCol + dFirstDim + dBeyondEnd, 0);

                        double dYWitchAdd = TgUnit.CovertToAPI(dXMove, doc);
                        if(bjig)
                        {
                            dYWitchAdd /= dScale;
                        }
                        ptYStart = ptYStart.Add(new XYZ(dYWitchAdd, 0, 0));
                        ptYEnd = ptYEnd.Add(new XYZ(dYWitchAdd, 0, 0));

                        Autodesk.Revit.DB.Line geomLineY_1 = Autodesk.Revit.DB.Line.CreateBound(AxisDlgData.RotatePointWithTrans(trans, ptYStart), AxisDlgData.RotatePointWithTrans(trans, ptYEnd));
                        rectArray.Append(geomLineY_1);
                        break;
                    }

                    ptYStart = ptInsert;
                    ptYEnd = ptInsert + new XYZ(0, XByCol, 0);

                    // 找出最小值系数，进行替换
                    if (TgUtility.doubleEquals(dNextHLen - dNextFLen, 0))
                    {
                        // 工具轴线轴网的偏移
                        double dYMove = TgUnit.CovertToAPI(dNextHLen, doc);
                        if(bjig)
                        {
                            dYMove /= dScale;
                        }
                        XYZ vecYMove = new XYZ(dYMove, 0, 0);
                        ptYStart = ptYStart.Add(vecYMove);
                        ptYEnd = ptYEnd.Add(vecYMove);

                        ptYStart += new XYZ(0, -dFirstDim - dBeyondBegin, 0);
                        ptYEnd += new XYZ(0, dFirstDim + dBeyondEnd, 0);

                        Autodesk.Revit.DB.Line geomLine = Autodesk.Revit.DB.Line.CreateBound(AxisDlgData.RotatePointWithTrans(trans, ptYStart), AxisDlgData.RotatePointWithTrans(trans, ptYEnd));
                        rectArray.Append(geomLine);
                        j++;
                        k++;
                        pos += 2;
                    }
                    else if (dNextHLen < dNextFLen)
                    {
                        // 工具轴线轴网的偏移
                        double dYMove = TgUnit.CovertToAPI(dNextHLen, doc);
                        if(bjig)
                        {
                            dYMove /= dScale;
                        }
                        XYZ vecYMove = new XYZ(dYMove, 0, 0);
                        ptYStart = ptYStart.Add(vecYMove);
                        ptYEnd = ptYEnd.Add(vecYMove);

                        ptYEnd += new XYZ(0, dFirstDim + dBeyondEnd, 0);

                        if (bOverLaid)
                        {
                            ptYStart += new XYZ(0, dAxisMove, 0);
                        }
                        else
                        {
                            ptYStart += new XYZ(0, -dFirstDim - dBeyondBegin, 0);
                        }
                        Autodesk.Revit.DB.Line geomLine = Autodesk.Revit.DB.Line.CreateBound(AxisDlgData.RotatePointWithTrans(trans, ptYStart), AxisDlgData.RotatePointWithTrans(trans, ptYEnd));
                        rectArray.Append(geomLine);
                        j++;
                        pos++;
                    }
                    else if (dNextFLen < dNextHLen)
                    {
                        // 工具轴线轴网的偏移
                        double dYMove = TgUnit.CovertToAPI(dNextFLen, doc);
                        if(bjig)
                        {
                            dYMove /= dScale;
                        }
                        XYZ vecYMove = new XYZ(dYMove, 0, 0);

                        ptYStart = ptYStart.Add(vecYMove);
                        ptYEnd = ptYEnd.Add(vecYMove);

                        ptYStart += new XYZ(0, -dFirstDim - dBeyondBegin, 0);

                        if (bOverLaid)
                        {
                            ptYEnd += new XYZ(0, -dAxisMove, 0);
                        }
                        else
                        {
                            ptYEnd += new XYZ(0, dFirstDim + dBeyondEnd, 0);
                        }
                        Autodesk.Revit.DB.Line geomLine = Autodesk.Revit.DB.Line.CreateBound(AxisDlgData.RotatePointWithTrans(trans, ptYStart), AxisDlgData.RotatePointWithTrans(trans, ptYEnd));
                        rectArray.Append(geomLine);
                        k++;
                        pos++;
                    }
                }

            }


            return nRepeatAxisNamePair;
        }

        /// <summary>
        /// Computes the curves of an arc layout around the centre ptInsert into ArcAxisCurves: all
        /// radial lines first, then concentric arcs. Each ArcListAngle entry adds Value further
        /// radial lines, each turned Key degrees from the previous one, clockwise when
        /// m_bArcCurAxisClockwise is set. Arcs follow at dArcRadius when it is nonzero, then at
        /// each cumulative ArcListDeep step. Returns how many radial lines CreateBound rejected.
        /// </summary>
        private static int UpdataArcCurversBeforeInsert(XYZ ptInsert, ref CurveArray ArcAxisCurves, bool bjig=false)
        {
            Document doc = GLOBAL_AXIS.m_DlgData.m_Application.ActiveUIDocument.Document;
            // The view scale is used only as a divisor when bjig asks for preview geometry.
            double dScale = System.Convert.ToDouble(doc.ActiveView.Scale);

            int nRepeatAxisNamePair = 0;
            // 扩出的长度
            double dExtLen = TgUnit.CovertToAPI(GLOBAL_AXIS.g_dArcAdditionalLen, doc);
            double dBaseDist = TgUnit.CovertToAPI(GLOBAL_AXIS.g_dBaseDist, doc);
            double dNoExtLen = TgUnit.CovertToAPI(GLOBAL_AXIS.g_dNoArcAddtionLen, doc);
            double dLineLen = TgUnit.CovertToAPI(GLOBAL_AXIS.g_AxisLength, doc);
            double dTaged = TgUnit.CovertToAPI(GLOBAL_AXIS.g_dTagedAdditionalLen, doc);
            double dUnTaged = TgUnit.CovertToAPI(GLOBAL_AXIS.g_dUntagedAdditionalLen, doc);

            if (bjig)
            {
                dExtLen /= dScale;
                dBaseDist /= dScale;
                dNoExtLen /= dScale;
                dLineLen /= dScale;
                dTaged /= dScale;
                dUnTaged /= dScale;
            }
            // For eDoubleSide the outer end gets the same tagged extension as the inner end.
            if (AxisDlgData.EAxisLabel.eDoubleSide == GLOBAL_AXIS.m_DlgData.m_AxisLabelType)
            {
                dUnTaged = dTaged;
            }

            double dRad = 0;
            // The outer reach of radial lines is the radius plus the depth total plus the arc
            // extension when depths exist, otherwise the radius plus g_AxisLength. Example without
            // the jig: radius 3000 and a depth total of 6000 give 9000 converted, plus dExtLen.
            if (GLOBAL_AXIS.m_DlgData.ArcListDeep.Count != 0)
            {
                dRad = TgUnit.CovertToAPI(GLOBAL_AXIS.m_DlgData.dArcRadius + AxisDlgData.CalcListSum(GLOBAL_AXIS.m_DlgData.ArcListDeep), doc) + dExtLen;
            }
            else
            {
                dRad = TgUnit.CovertToAPI(GLOBAL_AXIS.m_DlgData.dArcRadius, doc) + dLineLen;
            }
            if (bjig)
            {
                dRad /= dScale;
            }

            if (GLOBAL_AXIS.m_DlgData.ArcListAngle.Count() != 0)
            {
                XYZ ptAxisStart = new XYZ();
                XYZ ptAxisEnd = new XYZ();

                double dRot = -GLOBAL_AXIS.m_DlgData.dArcOrigAngle;
                // The rotation is about Z at ptInsert; positive angles turn anticlockwise, so
                // negating dArcOrigAngle turns the first line clockwise by that many degrees.
                Transform trans = Transform.CreateRotationAtPoint(new XYZ(0, 0, 1), dRot * Math.PI / 180, ptInsert);

                double dTempRadius = TgUnit.CovertToAPI(GLOBAL_AXIS.m_DlgData.dArcRadius, doc);
                if(bjig)
                {
                    dTempRadius /= dScale;
                }
                // Radial lines start dTaged inside the inner radius. With a zero radius they cross
                // the centre instead and start dNoExtLen + dTaged on the far side.
                dTempRadius -= dTaged;

                if (!TgUtility.doubleEquals(GLOBAL_AXIS.m_DlgData.dArcRadius, 0))
                {
                    ptAxisStart = ptInsert + new XYZ(dTempRadius, 0, 0);
                }
                else
                {
                    ptAxisStart = ptInsert + new XYZ(-dNoExtLen - dTaged, 0, 0);
                }

                ptAxisEnd = ptInsert + new XYZ(dRad + dUnTaged, 0, 0);

                ptAxisStart = AxisDlgData.RotatePointWithTrans(trans, ptAxisStart);
                ptAxisEnd = AxisDlgData.RotatePointWithTrans(trans, ptAxisEnd);


                // The first radial line is appended unrotated by the step angles; the loop below
                // keeps rotating its end points to produce the others.
                Autodesk.Revit.DB.Line geomLine = Autodesk.Revit.DB.Line.CreateBound(ptAxisStart, ptAxisEnd);
                ArcAxisCurves.Append(geomLine);

                // Entries are visited in their stored order; each key is a step angle in degrees
                // and each value a repeat count.
                foreach (KeyValuePair<double, int> k in GLOBAL_AXIS.m_DlgData.ArcListAngle)
                {
                    // The sign of each step angle sets the sweep direction; anticlockwise uses the
                    // angle as entered.
                    dRot = GLOBAL_AXIS.m_DlgState.m_bArcCurAxisClockwise ? -k.Key : k.Key;
                    trans = Transform.CreateRotationAtPoint(new XYZ(0, 0, 1), dRot * Math.PI / 180, ptInsert);
                    // Each repeat rotates the previous line again, so a Key of 30 with a Value of
                    // 3 adds lines at 30, 60 and 90 degrees past the first one.
                    for (int i = 0; i < k.Value; ++i)
                    {
                        try
                        {
                            ptAxisStart = AxisDlgData.RotatePointWithTrans(trans, ptAxisStart);
                            ptAxisEnd = AxisDlgData.RotatePointWithTrans(trans, ptAxisEnd);

                            geomLine = Autodesk.Revit.DB.Line.CreateBound(ptAxisStart, ptAxisEnd);

                            ArcAxisCurves.Append(geomLine);


                        }
                        catch (ArgumentException)
                        {
                            // A line that CreateBound rejects is counted rather than aborting the
                            // layout, and the count becomes the return value.
                            ++nRepeatAxisNamePair;
                        }
                    }
                    
                }
                if (GLOBAL_AXIS.m_DlgData.ArcListDeep.Count() != 0)
                {
                    double dStart = 0;
                    // The arc spans the sum of all step angles. Anticlockwise runs 0..sum; clockwise
                    // the span is mirrored to −sum..0. Example: steps totalling 90 give 0..90 or
                    // −90..0.
                    double dEnd = AxisDlgData.CalcListSum(GLOBAL_AXIS.m_DlgData.ArcListAngle);

                    if (GLOBAL_AXIS.m_DlgState.m_bArcCurAxisClockwise)
                    {
                        double dTemp = dEnd;
                        dEnd = dStart;
                        dStart = -dTemp;
                        dEnd = -dEnd;
                    }

                    // The arcs are shifted by the same origin angle as the first radial line so
                    // they start on it. Example: an anticlockwise span 0..90 with dArcOrigAngle 15
                    // becomes −15..75.
                    dStart -= GLOBAL_AXIS.m_DlgData.dArcOrigAngle;
                    dEnd -= GLOBAL_AXIS.m_DlgData.dArcOrigAngle;

                    double dAPIRadius = TgUnit.CovertToAPI(GLOBAL_AXIS.m_DlgData.dArcRadius, doc);
                    if(bjig)
                    {
                        dAPIRadius /= dScale;
                    }
                    if (!TgUtility.doubleEquals(GLOBAL_AXIS.m_DlgData.dArcRadius, 0))
                    {
                        double dArcEdgeLen = TgUnit.CovertToAPI(GLOBAL_AXIS.m_DlgData.dArcRadius, doc);
                        if(bjig)
                        {
                            dArcEdgeLen /= dScale;
                        }
                        // Arc.Create takes angles in radians, measured from the X axis in the XY
                        // plane, so the degree values are converted here.
                        Autodesk.Revit.DB.Arc newArc = Autodesk.Revit.DB.Arc.Create(ptInsert, dArcEdgeLen, dStart * Math.PI / 180, dEnd * Math.PI / 180, new XYZ(1, 0, 0), new XYZ(0, 1, 0));

                        // A span of 360 degrees or more is rebound to one full turn from −π to π.
                        if (dEnd - dStart >= 360)
                        {
                            newArc.MakeBound(-Math.PI, Math.PI);
                        }

                        // The inner arc at dArcRadius is added only for a nonzero radius; the
                        // depth arcs follow outward from it.
                        ArcAxisCurves.Append(newArc);
                    }

                    foreach (KeyValuePair<double, int> k in GLOBAL_AXIS.m_DlgData.ArcListDeep)
                    {
                        for (int i = 0; i < k.Value; ++i)
                        {
                            double dTempKey = TgUnit.CovertToAPI(k.Key, doc);
                            if(bjig)
                            {
                                dTempKey /= dScale;
                            }
                            // dAPIRadius accumulates over every repeat of every depth entry.
                            // Example without the jig: radius 6000 and a depth of 3000 repeated
                            // twice give arcs at 9000 and 12000.
                            dAPIRadius += dTempKey;

                            Autodesk.Revit.DB.Arc newArc = Autodesk.Revit.DB.Arc.Create(ptInsert, dAPIRadius, dStart * Math.PI / 180, dEnd * Math.PI / 180, new XYZ(1, 0, 0), new XYZ(0, 1, 0));

                            if (dEnd - dStart >= 360)
                            {
                                newArc.MakeBound(-Math.PI, Math.PI);
                            }
                            ArcAxisCurves.Append(newArc);
                        }
                    }
                }
            }

            return nRepeatAxisNamePair;
        }

        /// <summary>
        /// Splits grids into KJ and JS by direction, keeping input order. Grids that belong to a
        /// MultiSegmentGrid always go to JS. For the rest, the chord from end 0 to end 1 is
        /// compared with +X; AngleTo returns 0..π, so a grid is KJ when the angle is under 45 or
        /// over 135 degrees, and JS when it lies from 45 to 135 inclusive. Example: a grid along −X
        /// (π) is KJ, and one along +Y (π/2) is JS.
        /// </summary>
        private static void DistinguishKJAndJSGrid(List<Grid> ListGrid, ref List<Grid> KJGrid, ref List<Grid> JSGrid)
        {
            XYZ vY = new XYZ(1, 0, 0);
            Grid curG = null;
            // 区分开间轴网与进深轴网
            foreach (Grid g in ListGrid)
            {
                curG = g;
                if(MultiSegmentGrid.GetMultiSegementGridId(curG) == ElementId.InvalidElementId)
                {
                    // A line through the two end points gives a chord direction for any curve
                    // type.
                    XYZ curGVec = Autodesk.Revit.DB.Line.CreateBound(curG.Curve.GetEndPoint(0), curG.Curve.GetEndPoint(1)).Direction;
                    double dNewAngle = vY.AngleTo(curGVec);
                    if (!(dNewAngle >= Math.PI / 4 && dNewAngle <= Math.PI * 1.75 && !(dNewAngle > 3 * Math.PI / 4 && dNewAngle < Math.PI * 1.25f)))
                    {
                        KJGrid.Add(curG);
                    }
                    else
                    {
                        JSGrid.Add(curG);
                    }
                }
                else
                {
                    JSGrid.Add(curG);
                }
            }
        }

        /// <summary>
        /// Adds two dimensions between labelStart and labelEnd, each offset along vecLine. The
        /// first is a chain over every grid the label line crosses, offset by
        /// g_dSectionLabelLength. The second is an overall dimension over the first and last grids
        /// only, offset by g_dUniteLabelLength.
        /// </summary>
        private static void AddDimension(List<Grid> ListGrid, XYZ labelStart, XYZ labelEnd, XYZ vecLine, DimensionType dimType)
        {
            Document doc = GLOBAL_AXIS.m_DlgData.m_Application.ActiveUIDocument.Document;
            // Offsets scale with the view relative to 1:100. Example: at a view scale of 200 the
            // factor is 2, so both label lengths are doubled before conversion.
            double dScale = doc.ActiveView.Scale/100.0;
            Autodesk.Revit.DB.Line curLine = Autodesk.Revit.DB.Line.CreateBound(labelStart, labelEnd);
            
            List<Grid> ListGridStart = new List<Grid>();
            foreach (Grid g in ListGrid)
            {
                // Only grids for which AxisDlgData.IntersectionPoint finds a crossing with the
                // label line take part in the chain dimension.
                XYZ v = AxisDlgData.IntersectionPoint(curLine, g.Curve);
                if (v != null)
                {
                    ListGridStart.Add(g);
                }
            }

            // 横向的轴线标注
            XYZ xyzOffset = TgUnit.CovertToAPI(GLOBAL_AXIS.g_dSectionLabelLength * dScale, doc) * vecLine;
            Autodesk.Revit.DB.Line lineTrans = Autodesk.Revit.DB.Line.CreateBound(labelStart + xyzOffset, labelEnd + xyzOffset);
           
            AddAxisLabel(ListGridStart, lineTrans, dimType);

            // 纵向的轴线标注
            List<Grid> ListGridSEPos = new List<Grid>();
            ListGridSEPos.Add(ListGrid[0]);
            ListGridSEPos.Add(ListGrid[ListGrid.Count - 1]);


            xyzOffset = TgUnit.CovertToAPI(GLOBAL_AXIS.g_dUniteLabelLength * dScale, doc) * vecLine;
            lineTrans = Autodesk.Revit.DB.Line.CreateBound(labelStart + xyzOffset, labelEnd + xyzOffset);
            AddAxisLabel(ListGridSEPos, lineTrans, dimType);
        }

        /// <summary>
        /// Names each grid in list order, starting at strFirstNum and advancing after every grid. A
        /// name Revit rejects with ArgumentException is recorded in listGridRepeat and
        /// listNameRepeat. Returns false when the shared repeat lists hold any entry, including
        /// entries added by an earlier call with the same lists.
        /// </summary>
        private static bool AddAxisNum(List<Grid> ListGrid, string strFirstNum, ref List<Grid> listGridRepeat, ref List<string> listNameRepeat)
        {
            string strAxisNum = strFirstNum;

            Grid g = null;


            // 添加轴网名字
            foreach (Grid curGrid in ListGrid)
            {
                g = curGrid;

                ElementId multiSegmentGridId = MultiSegmentGrid.GetMultiSegementGridId(g);
                // The owning MultiSegmentGrid, if any, is renamed first. A rejected name there is
                // ignored, and only the grid's own failure is recorded.
                if(multiSegmentGridId != ElementId.InvalidElementId)
                {
                    MultiSegmentGrid multiSegmentGrid = GLOBAL_AXIS.m_DlgData.m_Application.ActiveUIDocument.Document.GetElement(multiSegmentGridId) as MultiSegmentGrid;
                    try
                    {
                        multiSegmentGrid.Name = strAxisNum;
                    }
                    catch (Autodesk.Revit.Exceptions.ArgumentException)
                    {
                    }
                    
                }

                try
                {
                    g.Name = strAxisNum;
                }
                catch (Autodesk.Revit.Exceptions.ArgumentException)
                {
                    listGridRepeat.Add(g);
                    listNameRepeat.Add(strAxisNum);
                }


                // Purely numeric names advance with CalcDigitalAxisNum; anything else goes to
                // CalcLetterAxisNum with the m_bChangeRear option. The name advances even after a
                // clash, so later grids keep their intended numbers.
                if(System.Text.RegularExpressions.Regex.IsMatch(strAxisNum, "^[0-9]+$"))
                {
                    strAxisNum = AxisDlgData.CalcDigitalAxisNum(strAxisNum);
                }
                else
                {
                    strAxisNum = AxisDlgData.CalcLetterAxisNum(strAxisNum, GLOBAL_AXIS.m_DlgState.m_bChangeRear);
                }
            }


            if (listGridRepeat.Count != 0)
            {
                return false;
            }
            else
            {

                return true;
            }


        }

        /// <summary>
        /// Asks the user for two parallel grids and fills ListGrid with the parallel grids between
        /// them, sorted by distance from the first. bHitInStart tells whether the first pick was
        /// nearer end 0, and bIsArc whether the first grid is curved. A cancelled pick throws
        /// OperationCanceledException to the caller. Returns false when the collector finds no
        /// grids.
        /// </summary>
        private static bool PickAxis(ref List<Grid> ListGrid, ref bool bIsArc, ref bool bHitInStart)
        {
            Document doc = GLOBAL_AXIS.m_DlgData.m_Application.ActiveUIDocument.Document;

            Selection sel = GLOBAL_AXIS.m_DlgData.m_Application.ActiveUIDocument.Selection;

            ISelectionFilter selFilter = new GridSelectionFilter();
                      
            Reference refPick1 = null;
            Reference refPick2 = null;

            Grid gFirst = null;
            Grid gSecond = null;

            String strSelectGridPrompt = "选取第一条轴线";
            refPick1 = sel.PickObject(ObjectType.Element, selFilter, strSelectGridPrompt);
            gFirst = doc.GetElement(refPick1.ElementId) as Grid;

            // The pick point is compared with both ends; a tie counts as the start.
            if (refPick1.GlobalPoint.DistanceTo(gFirst.Curve.GetEndPoint(0)) <= refPick1.GlobalPoint.DistanceTo(gFirst.Curve.GetEndPoint(1)))
            {
                bHitInStart = true;
            }
            else
            {
                bHitInStart = false;
            }

            if (gFirst.Curve.IsCyclic)
            {
                bIsArc = true;
            }
            else
            {
                bIsArc = false;
            }

            strSelectGridPrompt = "选取第二条轴线";
            bool bSec = false;
            // The second pick repeats until a valid pair is found, changing the prompt to say what
            // was wrong.
            while (!bSec)
            {
                refPick2 = sel.PickObject(ObjectType.Element, selFilter, strSelectGridPrompt);
                gSecond = doc.GetElement(refPick2.ElementId) as Grid;

                ElementId multiSegmentIdFir = MultiSegmentGrid.GetMultiSegementGridId(gFirst);
                ElementId multiSegmentIdSec = MultiSegmentGrid.GetMultiSegementGridId(gSecond);

                // If both picks belong to multi-segment grids, their segment lists are walked in
                // step and the first parallel pair replaces the picks, treated as straight lines.
                // If no such pair turns up, the user picks again. If only one pick is
                // multi-segment, the prompt asks for the arc grid's straight part.
                if(multiSegmentIdFir != ElementId.InvalidElementId || multiSegmentIdSec != ElementId.InvalidElementId)
                {
                    if(multiSegmentIdFir != ElementId.InvalidElementId && multiSegmentIdSec != ElementId.InvalidElementId)
                    {
                        MultiSegmentGrid multiSegmentGridFir = doc.GetElement(multiSegmentIdFir) as MultiSegmentGrid;
                        MultiSegmentGrid multiSegmentGridSec = doc.GetElement(multiSegmentIdSec) as MultiSegmentGrid;

                        ICollection<ElementId> gridIdListFir = multiSegmentGridFir.GetGridIds();
                        IEnumerator<ElementId> gridIdIterFir = gridIdListFir.GetEnumerator();
                        gridIdIterFir.Reset();

                        ICollection<ElementId> gridIdListSec = multiSegmentGridSec.GetGridIds();
                        IEnumerator<ElementId> gridIdIterSec = gridIdListSec.GetEnumerator();
                        gridIdIterSec.Reset();

                        while (gridIdIterFir.MoveNext() && gridIdIterSec.MoveNext())
                        {
                            Grid curGridFir = doc.GetElement(gridIdIterFir.Current) as Grid;
                            Grid curGridSec = doc.GetElement(gridIdIterSec.Current) as Grid;

                            if(TgUtility.IsCuverParallel(curGridFir.Curve, curGridSec.Curve))
                            {
                                bIsArc = false;
                                gFirst = curGridFir;
                                gSecond = curGridSec;
                                bSec = true;
                                break;
                            }

                        }                       
                    }
                    else if((multiSegmentIdFir == ElementId.InvalidElementId && multiSegmentIdSec != ElementId.InvalidElementId) || (multiSegmentIdFir != ElementId.InvalidElementId && multiSegmentIdSec == ElementId.InvalidElementId))
                    {
                        bSec = false;
                        strSelectGridPrompt = "标注弧线轴网时请点击弧线轴网的出头部分";
                    }
                }
                else
                {
                    // Two plain grids are accepted only when they are parallel and distinct.
                    bSec = TgUtility.IsCuverParallel(gFirst.Curve, gSecond.Curve) && gFirst.Id != gSecond.Id;
                    strSelectGridPrompt = "选择的第二条轴线必须与第一条轴线平行且与第一条轴线不同";
                }
            }

            XYZ point = new XYZ(0, 0, 0);
            Outline outline = new Outline(point, point);
            // With the inverted flag set, the filter keeps grids whose bounding box is not inside
            // the zero-size box at the origin, so the collector gathers grids from the whole
            // document rather than from a region.
            BoundingBoxIsInsideFilter bboxfilter = new BoundingBoxIsInsideFilter(outline, true);
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            IList<Element> elements = collector.WherePasses(bboxfilter).OfClass(typeof(Grid)).ToElements();

            if (elements.Count == 0)
            {
                return false;
            }

            Autodesk.Revit.DB.Curve curGrid = null;

            // The clones are made unbound so that Project measures the distance to the infinite
            // line or full circle, not to the bounded segment. secProj, the distance from the
            // first grid's start to the second grid, is the spacing every candidate must fit
            // within.
            Autodesk.Revit.DB.Curve cureGFirst = gFirst.Curve.Clone();
            Autodesk.Revit.DB.Curve cureGSecond = gSecond.Curve.Clone();
            XYZ firStart = cureGFirst.GetEndPoint(0);
            XYZ secStart = cureGSecond.GetEndPoint(0);
            cureGFirst.MakeUnbound();
            cureGSecond.MakeUnbound();
            double secProj = cureGSecond.Project(firStart).Distance;

            // key : distance
            SortedList<double, Grid> distanceSortedList = new SortedList<double, Grid>();
            foreach (Element ele in elements)
            {
                curGrid = ((Grid)ele).Curve.Clone();
                if (TgUtility.IsCuverParallel(gFirst.Curve, curGrid))
                {
                    // Parallel grids outside the region that IsCuverInnerRegn accepts for the
                    // first grid are skipped.
                    if (!TgUtility.IsCuverInnerRegn(gFirst.Curve, curGrid))
                    {
                        continue;
                    }

                    curGrid.MakeUnbound();
                    double firToProj = curGrid.Project(firStart).Distance;
                    double secToProj = curGrid.Project(secStart).Distance;

                    // A candidate is kept when its distances to both picked grids are within the
                    // spacing, or when it coincides with one of them. Example: with picks 6000
                    // apart, a grid 2000 from the first and 4000 from the second is kept under key
                    // 2000, while a grid 8000 from the first is dropped.
                    if ((firToProj.CompareTo(secProj) <= 0 && secToProj.CompareTo(secProj) <= 0) || (TgUtility.doubleEquals(firToProj, secProj) && TgUtility.doubleEquals(secToProj, 0)) || (TgUtility.doubleEquals(secToProj, secProj) && TgUtility.doubleEquals(firToProj, 0)))
                    {
                        // Grids are keyed by distance from the first picked line, so the result
                        // runs in order from first to second. Two grids at the same distance share
                        // a key, so only the first grid found at that distance is kept.
                        if (!distanceSortedList.ContainsKey(firToProj))
                        {
                            distanceSortedList.Add(firToProj, ele as Grid);
                        }
                    }
                }
                else
                {
                    continue;
                }
            }

            // Enumerating the SortedList yields the grids in ascending distance from the first
            // pick.
            foreach (KeyValuePair<double, Grid> kvp in distanceSortedList)
            {
                ListGrid.Add(kvp.Value);
            }

            if (elements.Count == 0)
            {
                return false;
            }

            return true;
        }

        private static bool FindDimLabelPoint(Autodesk.Revit.DB.Curve line, XYZ ptSource, ref XYZ ptNearest)
        {
            return true;
        }



    }

}
