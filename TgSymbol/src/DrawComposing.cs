/*
 * Implements a Revit external command that places a multi-line leader annotation in the active
 * view. It first checks the view, then prepares the text type setup and the "Tg符号线" line
 * subcategory in one transaction. It then shows a modeless ComposingDlg and loops, picking a first
 * point, a text baseline point and a third point that a TgCurveJig previews through UpDataJig.
 * Execute seeds the jig's RawXYZList and RawDoubleList with the base point, stacking direction and
 * line count, and UpDataJig rewrites the stroke pairs as the mouse moves. After FinishJig, Execute
 * reads those pairs back to create detail lines and text notes, then groups them in a second
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using ValdeFen;
using System.Diagnostics;
using System.Windows.Forms;

namespace TgSymbol
{
    /// <summary>
    /// 绘制做法标注
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class DrawComposing : IExternalCommand
    {
        #region IExternalCommand Members

        /// <summary>
        /// Returns Failed only when the view check is refused or PrepareGraphicsStyle reports
        /// failure; a cancelled pick or a missing text type ends the drawing loop and the command
        /// still returns Succeeded.
        /// </summary>
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            #region 准备相应的对话框

            UIDocument uidoc = cmdData.Application.ActiveUIDocument;

            //协同视图下弹出协同视图
            if (!TgUtility.JudgeCurrentView(uidoc.Document))
            {
                // When TgUtility.JudgeCurrentView rejects the active view, a TgViewDlg is shown
                // modally, and any result other than OK aborts the command with a warning.
                TgViewDlg viewDlg = new TgViewDlg(uidoc, uidoc.Document);
                // TgRevitWindowHandle wraps the Revit process main window handle so the dialog is
                // owned by Revit's window.
                viewDlg.ShowDialog(new TgRevitWindowHandle(Process.GetCurrentProcess().MainWindowHandle));
                System.Windows.Forms.DialogResult result = viewDlg.DialogResult;

                if (result != System.Windows.Forms.DialogResult.OK)
                {
                    Autodesk.Revit.UI.TaskDialog.Show("警告！", "当前视图不能执行该操作!");
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }

            GraphicsStyle linestyle = null;

            // One Transaction object is reused for every stage; each Start must be matched by
            // Commit or RollBack before the next Start on the same object.
            Autodesk.Revit.DB.Transaction TG_Trans = new Autodesk.Revit.DB.Transaction(uidoc.Document);

            TG_Trans.Start("创建天正样式");

            //创建符合天正的文字类型
            try
            {
                // A failure here only rolls back and warns; the command still goes on to the line
                // style step.
                TgUtility.CreateTgTextType(uidoc.Document);
            }
            catch (Exception)
            {
                TaskDialog.Show("创建文字样式出错", "创建天正文字样式时出错。");
                TG_Trans.RollBack();
            }
            
            // When HasStarted reports false, as after the rollback above, the transaction is
            // started again so PrepareGraphicsStyle still runs inside a transaction.
            if (!TG_Trans.HasStarted())
            { 
                //创建文字样式出错回滚后需要重新开始事务
                TG_Trans.Start("创建天正样式");
            }
            
            #region 创建符合天正的各种样式

            //创建符合天正的线型
            if (!SymbolUtil.PrepareGraphicsStyle(uidoc.Document, "Tg符号线", 1, ref linestyle))
            {
                // PrepareGraphicsStyle returns false only when enumerating graphics styles throws;
                // the transaction is then rolled back and the command fails before any dialog
                // opens.
                Autodesk.Revit.UI.TaskDialog.Show("错误", "创建天正符号线出错。");
                TG_Trans.RollBack();
                return Autodesk.Revit.UI.Result.Failed;
            }
            // Commits the subcategory and text style before the drawing loop, so later rollbacks
            // of single annotations cannot undo them.
            TG_Trans.Commit();

            #endregion

            #endregion

            #region 准备当前绘图的数据

            // The UI document is stored in the shared GLOBAL_COMPOSING data before the dialog is
            // created, so it is set before anything in the dialog reads it.
            GLOBAL_COMPOSING.m_DlgData.m_UiDoc = uidoc;
            //必要的数据
            ComposingData dlgData = GLOBAL_COMPOSING.m_DlgData;
            
            // The dialog is shown modeless with Show, so the user can change settings while points
            // are being picked; its position is restored from m_DlgLocation.
            ComposingDlg dlg = new ComposingDlg();
            dlg.Location = dlgData.m_DlgLocation;
            dlg.Show(new TgRevitWindowHandle(Process.GetCurrentProcess().MainWindowHandle)); //设定所属

            //准备Jig
            TgCurveJig jig = new TgCurveJig(uidoc);
            // UpDataJig receives the jig's mouse events and uses JigStage to decide whether to
            // draw a simple rubber line or the full text stack.
            jig.UpData += UpDataJig;
            Selection sel = uidoc.Selection;

            XYZ ptStart = null;
            XYZ ptEnd = null; //落点

            #endregion

            
            // Each pass draws one annotation; the loop exits only through a break, on a cancelled
            // pick or a text type that cannot be found.
            while (true)
            {
                // Stage 1 makes UpDataJig move only the active point, giving a rubber line from
                // the points already added.
                jig.JigStage = 1;
                TG_Trans.Start("绘制做法标注");

                #region 拾取落点
                try
                {
                    // After the first pick, the preview starts at ptStart; after the second, the
                    // list is cleared and restarted at ptEnd so the rubber line now runs from the
                    // baseline point.
                    ptStart = sel.PickPoint("请给出标注第一点<退出>");
                    jig.Drawer.AddPtToList(ptStart, true);
                    ptEnd = sel.PickPoint("请给出文字基线位置<退出>");
                    jig.Drawer.ClearList();
                    jig.Drawer.AddPtToList(ptEnd, true);

                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // Esc raises OperationCanceledException; rolling back discards everything from
                    // the current pass before leaving the loop.
                    TG_Trans.RollBack();
                    break;
                }
                #endregion

                #region 创建标注
                // Copies the current dialog values into the shared data at the start of each
                // annotation, so edits made in the modeless dialog between annotations are used.
                dlg.RecordDlgData();

                #region 获取文字类型等基本要素
                //获得文字类型
                TextNoteType textType = null;
                // Looks for the first text type whose name contains m_strTextType; when none is
                // found the pass is rolled back and drawing stops.
                if (!SymbolUtil.PrepareTextType(uidoc.Document, dlgData.m_strTextType, ref textType))
                {
                    TG_Trans.RollBack();
                    break;
                }
                #endregion
                #region 准备箭头
                #endregion


                //放置线段记录列表
                List<ElementId> element_list = new List<ElementId>();

                //绘制引出线
                Autodesk.Revit.DB.Line line = Line.CreateBound(ptStart, ptEnd);
                // The leader from the first point to the baseline point is the first element
                // recorded for the group.
                DetailCurve curve = uidoc.Document.Create.NewDetailCurve(uidoc.Document.ActiveView, line);
                curve.LineStyle = linestyle; //设定为天正图层
                if (curve != null)
                {
                    element_list.Add(curve.Id);
                }


                //标注放置
                double height = textType.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble() * 1.8 * uidoc.Document.ActiveView.Scale;
                // Projects ptEnd onto the vertical line through ptStart, so the text stacking
                // direction is +Y or -Y; e.g. ptStart (0,0,0), ptEnd (5,3,0) projects to (0,3,0),
                // giving (0,1,0). The height above is the line pitch: text size times 1.8 times
                // the view scale.
                XYZ mainlineDir = (Line.CreateUnbound(ptStart, XYZ.BasisY).Project(ptEnd).XYZPoint - ptStart).Normalize();
                bool bupon = (dlgData.m_ListMainText.Count() > 1) ? true : false;

                //放置初始点压栈
                jig.Drawer.RawXYZList.Clear();
                // RawXYZList layout read by UpDataJig: [0] base point, [1] stacking direction, [2]
                // baseline direction, then one start/end pair per text line. With 3 lines, 7 zeros
                // are added, giving 9 entries with pairs at 3-4, 5-6 and 7-8.
                jig.Drawer.RawXYZList.Add(ptEnd);
                jig.Drawer.RawXYZList.Add(mainlineDir);
                for (int i = 0; i < dlgData.m_ListMainText.Count() * 2 + 1; i++)
                {
                    jig.Drawer.RawXYZList.Add(XYZ.Zero);
                }
                jig.Drawer.RawDoubleList.Clear();
                // RawDoubleList holds [0] the number of text lines and [1] the line pitch, both
                // read back in UpDataJig.
                jig.Drawer.RawDoubleList.Add((double)dlgData.m_ListMainText.Count());
                jig.Drawer.RawDoubleList.Add(height);

                //自定义拖拽
                jig.JigStage = 2;
                // Stage 2 makes UpDataJig rebuild the whole stack on each mouse move; the point
                // returned by this pick is discarded, and the geometry used is what UpDataJig last
                // wrote into RawXYZList.
                try
                {
                    sel.PickPoint("请给出文字基线方向和长度<退出>");
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // Cancelling here also rolls back the leader line created earlier in this
                    // pass.
                    TG_Trans.RollBack();
                    break;
                }
                //创建引线
                jig.FinishJig();


                //重新加载数据
                bool bXPos = (jig.Drawer.RawXYZList[2].IsAlmostEqualTo(XYZ.BasisX)) ? true : false;
                // Pairs start at index 3, matching the layout seeded above and written by
                // UpDataJig.
                int startIndex = 3;
                double textWidth = 0.0001; //文字宽度
                // dHeight, text size times width scale, is passed to GetStringWidth as the
                // per-character width.
                Double dHeight = textType.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble() *
                                textType.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).AsDouble();// 根据文字样式，逆推文字缩放系数
                double dWidthScale = textType.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).AsDouble();
                TextAlignFlags textAlign = TextAlignFlags.TEF_ALIGN_LEFT;
                // Each text note is anchored at the end of its stroke. For EOnPort, the text is
                // vertically centred there and aligned away from the stroke, left when the
                // baseline runs toward +X and right otherwise. Otherwise the text is
                // bottom-aligned, right-aligned when the baseline runs toward +X and left-aligned
                // when it runs toward -X, so it sits over the stroke.
                if (dlgData.m_enumTextAlign == ComposingData.IndexSymbolType.EOnPort)
                {
                    if (bXPos) { textAlign = TextAlignFlags.TEF_ALIGN_LEFT | TextAlignFlags.TEF_ALIGN_MIDDLE; }
                    else { textAlign = TextAlignFlags.TEF_ALIGN_RIGHT | TextAlignFlags.TEF_ALIGN_MIDDLE; }
                }
                else
                {
                    if (bXPos) { textAlign = TextAlignFlags.TEF_ALIGN_RIGHT | TextAlignFlags.TEF_ALIGN_BOTTOM; }
                    else { textAlign = TextAlignFlags.TEF_ALIGN_LEFT | TextAlignFlags.TEF_ALIGN_BOTTOM; }
                }


                XYZ ptDetailui = null;
                // For each text line, creates a detail line for its stroke and a text note at the
                // stroke's end point.
                for (int i = 0; i < dlgData.m_ListMainText.Count(); i++)
                {
                    //生成纵轴引出线
                    line = Line.CreateBound(jig.Drawer.RawXYZList[startIndex + 2 * i], jig.Drawer.RawXYZList[startIndex + 2 * i + 1]);
                    curve = uidoc.Document.Create.NewDetailCurve(uidoc.Document.ActiveView, line);
                    curve.LineStyle = linestyle; //设定为天正图层
                    element_list.Add(curve.Id);

                    //计算文字宽度
                    int index = i;
                    // When lines stack upward, stroke 0 is the lowest, so entries are reversed to
                    // keep the first entry on top; with 3 entries, i = 0 shows entry 2 and i = 2
                    // shows entry 0.
                    if (mainlineDir.IsAlmostEqualTo(XYZ.BasisY))
                    {
                        index = dlgData.m_ListMainText.Count() - i - 1;
                    }
                    // The note width comes from the rough character-count estimate in
                    // GetStringWidth, not from measured glyphs.
                    textWidth = SymbolUtil.GetStringWidth(dlgData.m_ListMainText[index], dHeight, dWidthScale);
                    ptDetailui = jig.Drawer.RawXYZList[startIndex + 2 * i + 1];

                    //生成标注文本
                    TextNote note = uidoc.Document.Create.NewTextNote(uidoc.Document.ActiveView, ptDetailui, 
                        XYZ.BasisX, XYZ.BasisY, textWidth, textAlign, dlgData.m_ListMainText[index]);
                    if (note != null)
                    {
                        note.TextNoteType = textType;
                    }
                    element_list.Add(note.Id);
                }

                // With two or more lines, one more detail line joins the start of the first stroke
                // to the start of the last, running along the stacking direction.
                if (dlgData.m_ListMainText.Count() > 1)
                {
                    line = Line.CreateBound(jig.Drawer.RawXYZList[startIndex], jig.Drawer.RawXYZList[startIndex + 2 * (dlgData.m_ListMainText.Count() - 1)]);
                    curve = uidoc.Document.Create.NewDetailCurve(uidoc.Document.ActiveView, line);
                    curve.LineStyle = linestyle; //设定为天正图层
                    if (curve != null)
                    {
                        element_list.Add(curve.Id);
                    }
                }

                // Commits the lines and notes before grouping, so the group is created from
                // elements that already exist.
                TG_Trans.Commit();

                #endregion

                #region 编组
                // Grouping runs in its own transaction; a single element is left ungrouped.
                TG_Trans.Start("引出标注");
                if (element_list.Count() > 1) //如果还有其他的线段的话
                {
                    Group groupDetail = uidoc.Document.Create.NewGroup(element_list);
                    // Renames the new group's type only while no other group type already uses
                    // this name; otherwise the type keeps its default name.
                    bool bNameUsed = new FilteredElementCollector(uidoc.Document).OfClass(typeof(GroupType))
                        .Any(t => t.Name == "引出标注");
                    if (!bNameUsed)
                    {
                        groupDetail.GroupType.Name = "引出标注";
                    }
                }
                TG_Trans.Commit();
                #endregion

            }

            // Closes the modeless dialog once the loop ends, whether through cancel or a missing
            // text type.
            dlg.Close();
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        #endregion

        #region 绘制过程

        /// <summary>
        /// 更新简易图形过程中的相关数据
        /// </summary>
        /// <param name="e"></param>
        void UpDataJig(TgCurveJig Jig, MouseEventArgs e)
        {
            //只有在鼠标不按的时候才会更新
            if (e.Button == MouseButtons.None)
            {

                #region 拖拽更新

                // Only mouse moves with no button held reach this point; the screen position is
                // mapped to a model point by the jig.
                XYZ currentLocation = Jig.ScreenPtToRevitPt(e.Location); //当前鼠标点

                if (Jig.JigStage == 1)
                {
                    // Stage 1 moves only the active point, so the preview is a rubber line from
                    // the points in the list.
                    Jig.Drawer.SetActivePoint(currentLocation);
                }
                else if (Jig.JigStage == 2)
                {
                    //先校正鼠标当前点
                    currentLocation = new XYZ(currentLocation.X, currentLocation.Y, Jig.Drawer.RawXYZList[0].Z);


                    //现在有必要的数据
                    //文字的点集起始点
                    double height = Jig.Drawer.RawDoubleList[1];
                    // Reads the stacking direction and line pitch that Execute stored before stage
                    // 2.
                    XYZ mainlineDir = Jig.Drawer.RawXYZList[1];
                    XYZ rightpoint = null; //底部线段起始点
                    XYZ rightlineendpoint = null;//引出线过渡点

                    //基线方向为初始点到落点的差,这个与文字位置有关
                    XYZ rightlineDir = (Line.CreateUnbound(Jig.Drawer.RawXYZList[0], XYZ.BasisX).Project(currentLocation).XYZPoint - Jig.Drawer.RawXYZList[0]).Normalize();
                    // Projecting the cursor onto the horizontal line through the base point gives
                    // a baseline direction of +X or -X; base (10,0,0) and cursor (4,7,0) give
                    // (-1,0,0). Execute reads slot 2 afterwards to choose the text alignment.
                    Jig.Drawer.RawXYZList[2] = rightlineDir;
                    // Stroke length is the straight distance from base to cursor, not its
                    // horizontal part; for the example above it is sqrt(36 + 49), about 9.22.
                    double distance = currentLocation.DistanceTo(Jig.Drawer.RawXYZList[0]);

                    int startIndex = 3; //第三个点开始就是线段

                    //判断更新条件
                    Jig.Drawer.Pause = true;
                    // The preview list is rebuilt from scratch on each move while the drawer is
                    // paused.
                    Jig.Drawer.ClearList();
                    // The count is the line total that Execute stored in RawDoubleList[0].
                    for (int i = 0; i < Jig.Drawer.RawDoubleList[0]; i++) //循环,算法保证了从Jig.Drawer.RawXYZList[2]开始到list最后xyz是pair形式
                    {
                        if (i == 0)
                        {
                            rightpoint = Jig.Drawer.RawXYZList[0];
                        }
                        else
                        {
                            // Each stroke starts one pitch further along the stacking direction;
                            // with a pitch of 2.7 upward, the starts are base, base + (0,2.7,0)
                            // and base + (0,5.4,0).
                            rightpoint = rightpoint + mainlineDir * height; //文字行间距为1.8倍文字高度
                        }
                        // Writes each start/end pair back into RawXYZList, where Execute reads it
                        // after FinishJig to create the real detail lines.
                        Jig.Drawer.RawXYZList[startIndex + 2 * i] = rightpoint;
                        rightlineendpoint = rightpoint + rightlineDir * distance;
                        Jig.Drawer.RawXYZList[startIndex + 2 * i + 1] = rightlineendpoint;

                        // Adds each stroke to the preview as a segment from its start to its end.
                        Jig.Drawer.AddList(rightpoint, false);
                        Jig.Drawer.AddPtToList(rightlineendpoint, true);
                    }
                    // Closes the preview with a segment from the last stroke start back to the
                    // base point, which previews the connecting line.
                    Jig.Drawer.AddList(rightpoint, false);
                    Jig.Drawer.AddPtToList(Jig.Drawer.RawXYZList[0], true);

                    // Drawing resumes only after the list is complete, and the active point then
                    // follows the corrected cursor.
                    Jig.Drawer.Pause = false;


                    Jig.Drawer.SetActivePoint(currentLocation);

                }
                #endregion
            }

        }
        #endregion
    }
}
