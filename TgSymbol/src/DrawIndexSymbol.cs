/*
 * A Revit command that places index symbols one after another until the user cancels. The user
 * picks the points interactively while a modeless dialog supplies the settings through the shared
 * global IndexSymbolData. Each pass of the loop runs three pick stages in order: the arrow point
 * and elbow, then the text point, then, for sections only, the side of the section line. It then
 * builds the leader, the description texts, the circle, the index texts and the optional section
 * line in one transaction, and groups them. UpDataJig is the mouse-move callback that draws the
 * preview. It reads the stage number and the point fields that Execute sets before each pick.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Creation;


using ValdeFen;

using TgTools;
namespace TgSymbol
{
    /// <summary>
    /// Manual transaction mode means nothing is written unless the command starts and commits its
    /// own Transaction, as TransTemp does below.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class DrawIndexSymbol : IExternalCommand
    {
        /// <summary>
        /// The three points are fields rather than locals because UpDataJig reads them during
        /// picks: m_ptLeadElbow in stage 2 and m_ptLeadArrow in stage 3.
        /// </summary>
        XYZ m_ptLeadArrow = new XYZ();
        XYZ m_ptLeadElbow = new XYZ();
        XYZ m_ptText = new XYZ();
         TextNote m_textNode = null;


        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            UIDocument RvtUiDoc = cmdData.Application.ActiveUIDocument;

            // When the current view fails JudgeCurrentView, the command continues only if the user
            // confirms TgViewDlg with OK; any other result ends it with Failed.
            if(!ValdeFen.TgUtility.JudgeCurrentView(RvtUiDoc.Document))
            {
                TgViewDlg vw = new TgViewDlg( RvtUiDoc, RvtUiDoc.Document );
                vw.ShowDialog( new ValdeFen.TgRevitWindowHandle(Process.GetCurrentProcess().MainWindowHandle));
                System.Windows.Forms.DialogResult dlgRes = vw.DialogResult;

                if (dlgRes == System.Windows.Forms.DialogResult.OK)
                {
                }
                else
                {
                    // 不执行。
                    TaskDialog.Show("警告！", "当前视图不能执行该操作!");
                    return Result.Failed;
                }
            }


            // 创建文字样式。
            Transaction TransTemp = new Transaction(RvtUiDoc.Document);
            TransTemp.Start("创建天正文字样式");
            // A failure to create the text style is only reported and rolled back; the command
            // still goes on to the placement loop.
            try
            {
                TgUtility.CreateTgTextType(RvtUiDoc.Document);
                TransTemp.Commit();

            }
            catch (Exception e)
            {
                TaskDialog.Show("创建文字样式出错", "创建天正文字样式时出错。");
                TransTemp.RollBack();
            }



            // data is the shared global settings object, so values recorded by the dialog persist
            // between runs. m_bExit is reset here and tested at the top of every loop pass.
            IndexSymbolData data = TgSymbol.GLOBAL_INDEXSYMBOL.m_DlgData;
            data.m_UiDoc = RvtUiDoc;
            data.m_bExit = false;
            TgSymbol.IndexSymbolDlg dlg = new IndexSymbolDlg();
            dlg.Location = data.m_DlgLocation;
            // Show rather than ShowDialog keeps the dialog modeless, so Revit point picking can
            // run while it stays open.
            dlg.Show(new ValdeFen.TgRevitWindowHandle(Process.GetCurrentProcess().MainWindowHandle));

            Selection select = RvtUiDoc.Selection;
            TextNoteType tNTypeIndex = null;
            TextNoteType tNTypeDescription = null;

            // The jig's JigStage value tells UpDataJig which preview to draw; Execute sets it to
            // 1, 2 or 3 before the matching pick.
            TgCurveJig Jig = new TgCurveJig(RvtUiDoc);

            //鼠标移动时的事件。
            Jig.UpData += new TgCurveJig._delegate_UpData(UpDataJig);

            // Each pass places one complete symbol. Cancelling any of the first three picks, the
            // exit flag, or a failed text type preparation leaves the loop and returns Succeeded.
            while (true)
            {
                if (data.m_bExit)
                {
                    // 退出。
                    break;
                }

                m_textNode = null;
                // Jig第一阶段。
                Jig.JigStage = 1;
                // The preview point list is emptied so nothing from the previous symbol remains
                // before the new arrow point is added.
                Jig.Drawer.ClearList();

                try
                {
                    // Pressing Esc in either pick throws OperationCanceledException, which ends
                    // the whole command rather than just this symbol.
                    m_ptLeadArrow = select.PickPoint("请给出索引节点的位置<退出>");
                    Jig.Drawer.AddPtToList(m_ptLeadArrow, true);
                    m_ptLeadElbow = select.PickPoint( "请给出转折点位置<退出>");
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException e)
                {
                    // 结束！
                    break;
                }


                // 记住对话框参数。
                dlg.RecordDlgData();




                // 文本节点的宽度。
                double dWidth = 0.0001;
                // Text notes are laid out along the view's X and Y axes, unrotated.
                XYZ right = new XYZ(1, 0, 0);
                XYZ up = new XYZ(0, 1, 0);



                List<ElementId> ElemIdList = new List<ElementId>();

                // 是否将文字角度调整为固定角度。
                if (data.m_bFixAngle == true)
                {
                    // 箭头方向基矢量。
                    XYZ ArrowDirection = new XYZ(1, 0, 0).Normalize();
                    // 绕Z轴旋转。
                    double angle = data.m_dFixAngle;
                    // The quarter-turn offsets swing the fixed angle into the quadrant where the
                    // elbow lies relative to the arrow. With m_dFixAngle 45: elbow lower-left
                    // gives 45°, lower-right 135°, upper-right 225°, and upper-left 315°.
                    if (m_ptLeadArrow.X >= m_ptLeadElbow.X)
                    {
                        if (!(m_ptLeadArrow.Y >= m_ptLeadElbow.Y))
                        {
                            angle += 270.0;
                        }
                    }
                    else if (m_ptLeadArrow.Y >= m_ptLeadElbow.Y)
                    {
                        angle += 90.0;
                    }
                    else
                    {
                        angle += 180.0;
                    }

                    // The rotation is about the Z axis through the arrow point; the angle is
                    // converted from degrees to radians.
                    Transform trans = Transform.CreateRotationAtPoint(new XYZ(0, 0, 1), angle * Math.PI / 180.0, m_ptLeadArrow);
                    ArrowDirection = trans.OfVector(ArrowDirection);
                    Line UnArrowLine = Line.CreateUnbound(m_ptLeadArrow, ArrowDirection);
                    // The elbow is replaced by its perpendicular projection onto the unbound line
                    // at that angle. The leader keeps the fixed slope while its length follows the
                    // user's pick.
                    m_ptLeadElbow = UnArrowLine.Project(m_ptLeadElbow).XYZPoint;
                }

                // The possibly adjusted elbow is appended so the stage 2 preview starts from the
                // same point the leader will use.
                Jig.Drawer.AddPtToList(m_ptLeadElbow, true);

                // Jig第二阶段。
                Jig.JigStage = 2;

                try
                {
                    m_ptText = select.PickPoint("请给出文字索引号位置<<退出>");
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException e)
                {
                    // 结束！
                    break;
                }


                // The text point keeps the elbow's Y and Z, so the second leader segment is
                // horizontal. For example, elbow (10,5,0) and pick (14,7,0) give (14,5,0).
                Line HorizonLine = Line.CreateUnbound(m_ptLeadElbow, XYZ.BasisX);
                m_ptText = HorizonLine.Project(m_ptText).XYZPoint;

                // 确认是否左视
                bool bLeftView = false;
                // After the projection, elbow minus text point lies along ±X. An angle of exactly
                // 0 to +X means the text point is left of the elbow: elbow x 10 and text x 6 give
                // (4,0,0), so bLeftView is true and dir is −X.
                if ((m_ptLeadElbow - m_ptText).Normalize().AngleTo(new XYZ(1, 0, 0)).CompareTo(0.0) == 0)
                {
                    bLeftView = true;
                }
                // dir points from the elbow side toward where the circle is drawn, and every later
                // offset (base position, centre) is measured along it.
                XYZ dir = ((bLeftView) ? -XYZ.BasisX : XYZ.BasisX).Normalize();

                // The same Transaction object is started once per symbol. Everything created below
                // is committed together at the end of the pass, or rolled back if a preparation
                // step fails.
                TransTemp.Start("新增引出标注");


                // tNTypeIndex is filled through ref; on failure this symbol's transaction is
                // rolled back and the loop ends.
                if (!SymbolUtil.PrepareLeaderType(RvtUiDoc.Document, global::ValdeFen.Properties.Resources.TG_ARROW_NONE, "0", ref tNTypeIndex))
                {
                    TransTemp.RollBack();
                    break;
                }

                // With a lower index text present, the dot note's base is moved two radii along
                // dir, to the far side of the circle; otherwise it sits on the text point.
                XYZ basePos=null;
                if(data.m_strIndexBottom != "")
                {
                    basePos = m_ptText + dir * data.m_dRadius * 2;
                }
                else
                {
                    basePos = m_ptText;
                }

                // This note carries the 90° open leader from the arrow point through the elbow;
                // its own text is a single dot with the tiny width set above.
                m_textNode = RvtUiDoc.Document.Create.NewTextNote(RvtUiDoc.Document.ActiveView, basePos, right, up, dWidth,
                    global::Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_LEFT, TextNoteLeaderTypes.TNLT_OPEN_90,
                    TextNoteLeaderStyles.TNLS_ARROW_BACK_ANGLE_30, m_ptLeadArrow, m_ptLeadElbow, ".");

                m_textNode.TextNoteType = tNTypeIndex;

                // ElemIdList gathers the ids of the created parts so they can be grouped at the
                // end.
                ElemIdList.Add(m_textNode.Id);


                XYZ textpos = null;




                // The description type, named by m_strTextType, is used for the texts above and
                // below the horizontal leader.
                if (!SymbolUtil.PrepareTextType(RvtUiDoc.Document, data.m_strTextType, ref tNTypeDescription))
                {
                    TransTemp.RollBack();
                    break;
                }

                /// 计算长度。
                double dTextWidth = tNTypeDescription.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble();
                // The text size read from the type is converted by TgUnit.CovertFromAPI before it
                // is passed to CalcTextLocation.
                dTextWidth = TgUnit.CovertFromAPI(RvtUiDoc.Document, dTextWidth);

                // 上下对齐方式。
                TextAlignFlags TextAlign = TextAlignFlags.TEF_ALIGN_CENTER;
                // Auto alignment is right-aligned when the text lies left of the elbow and
                // left-aligned otherwise; EEndAlign is the mirror of this. Any other value keeps
                // the centre alignment set above.
                if (data.m_TextAlign == SymbolUtil.SymbolTextAlign.EAutoAlign)
                {
                    if (bLeftView)
                    {
                        TextAlign = TextAlignFlags.TEF_ALIGN_RIGHT;

                    }
                    else
                    {
                        TextAlign = TextAlignFlags.TEF_ALIGN_LEFT;
                    }
                
                }
                else if (data.m_TextAlign == SymbolUtil.SymbolTextAlign.ECenterAlign)
                {
                    TextAlign = TextAlignFlags.TEF_ALIGN_CENTER;
                
                }
                else if (data.m_TextAlign == SymbolUtil.SymbolTextAlign.EEndAlign)
                {
                    if (bLeftView)
                    {
                        TextAlign = TextAlignFlags.TEF_ALIGN_LEFT;
                    }
                    else
                    {
                        TextAlign = TextAlignFlags.TEF_ALIGN_RIGHT;
                    }
                }


                // 索引上标注。
                double height = tNTypeDescription.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble() * tNTypeDescription.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).AsDouble();
                double scale = tNTypeDescription.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).AsDouble();
                TextNote tn;


                // Each description text is created only when its string is non-empty. The last
                // CalcTextLocation argument is true for the upper text and false for the lower
                // one.
                if (data.m_strTextTop != "")
                {
                    dWidth = SymbolUtil.GetStringWidth(data.m_strTextTop, height, scale);
                    // Dividing the view scale by 100 gives the factor passed to CalcTextLocation:
                    // 1:100 gives 1.0 and 1:50 gives 0.5.
                    textpos = SymbolUtil.CalcTextLocation(RvtUiDoc.Document.ActiveView.Scale / 100.0, m_ptLeadElbow, m_ptText, data.m_TextAlign, dTextWidth, TgUnit.CovertFromAPI(RvtUiDoc.Document, dWidth), true);
                    tn = RvtUiDoc.Document.Create.NewTextNote(RvtUiDoc.Document.ActiveView, textpos, right, up, dWidth, TextAlign, data.m_strTextTop);
                    tn.TextNoteType = tNTypeDescription;
                    ElemIdList.Add(tn.Id);
                }


                // 索引下标注。
                if (data.m_strTextBottom != "")
                {
                    dWidth = SymbolUtil.GetStringWidth(data.m_strTextBottom, height, scale);
                    textpos = SymbolUtil.CalcTextLocation(RvtUiDoc.Document.ActiveView.Scale / 100.0, m_ptLeadElbow, m_ptText, data.m_TextAlign, dTextWidth, TgUnit.CovertFromAPI(RvtUiDoc.Document, dWidth), false);
                    tn = RvtUiDoc.Document.Create.NewTextNote(RvtUiDoc.Document.ActiveView, textpos, right, up, dWidth, TextAlign, data.m_strTextBottom);
                    tn.TextNoteType = tNTypeDescription;
                    ElemIdList.Add(tn.Id);
                }



                // 索引符号。
                GraphicsStyle gsDes = null;
                // The symbol line style has weight 1; failing to prepare it rolls back and ends
                // the command with Failed.
                if (!SymbolUtil.PrepareGraphicsStyle(RvtUiDoc.Document, "Tg符号线", 1, ref gsDes))
                {
                    TaskDialog.Show("错误", "创建天正符号线出错。");
                    TransTemp.RollBack();
                    return Result.Failed;
                }

                // The centre lies one radius beyond the text point along dir, so the circle passes
                // through the text point. For example, text at (6,5), dir −X and radius 5 give
                // centre (1,5) and a circle spanning x from −4 to 6.
                XYZ centre = m_ptText + dir * data.m_dRadius;


                // The arc runs from −π to π, so it forms a full circle of the given radius.
                Curve arc = Arc.Create(centre, data.m_dRadius, -Math.PI, Math.PI, new XYZ(1, 0, 0), new XYZ(0, 1, 0));
                arc.MakeBound(-Math.PI, Math.PI);
                DetailCurve dtlCurveArc = RvtUiDoc.Document.Create.NewDetailCurve(RvtUiDoc.Document.ActiveView, arc);
                dtlCurveArc.LineStyle = gsDes;

                if (dtlCurveArc != null)
                {
                    ElemIdList.Add(dtlCurveArc.Id);
                }



                // tNTypeDescription is overwritten with the index type named by m_strIndexType;
                // the description texts above are already created with the previous type.
                if (!SymbolUtil.PrepareTextType(RvtUiDoc.Document, data.m_strIndexType, ref tNTypeDescription))
                {
                    TransTemp.RollBack();
                    break;
                }


                /// 计算长度。
                dTextWidth = tNTypeDescription.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble();
                // As with the description texts, height uses the raw size, and only dTextWidth is
                // converted afterwards.
                height = dTextWidth * tNTypeDescription.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).AsDouble();
                scale = tNTypeDescription.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).AsDouble();
                dTextWidth = TgUnit.CovertFromAPI(RvtUiDoc.Document, dTextWidth);

                // 索引下标注。
                if (data.m_strIndexBottom != "")
                {
                    dWidth = SymbolUtil.GetStringWidth(data.m_strIndexBottom, height, scale);
                    // The centre is passed as both reference points with centre alignment, so the
                    // lower index text is centred under the circle's middle.
                    textpos = SymbolUtil.CalcTextLocation(RvtUiDoc.Document.ActiveView.Scale / 100.0, centre, centre, SymbolUtil.SymbolTextAlign.ECenterAlign, dTextWidth, TgUnit.CovertFromAPI(RvtUiDoc.Document, dWidth), false);
                    tn = RvtUiDoc.Document.Create.NewTextNote(RvtUiDoc.Document.ActiveView, textpos, right, up, dWidth,
                        global::Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_CENTER, data.m_strIndexBottom);
                    tn.TextNoteType = tNTypeDescription;
                    ElemIdList.Add(tn.Id);

                }

                // 索引上标注。
                if (data.m_strIndexTop != "")
                {
                    dWidth = SymbolUtil.GetStringWidth(data.m_strIndexTop, height, scale);
                    // With no lower index text, the upper one is placed half a radius above the
                    // centre. A radius of 5 moves it to centre + (0, 2.5, 0).
                    if (data.m_strIndexBottom == "")
                    {
                        textpos = centre + (XYZ.BasisY.Normalize() * data.m_dRadius / 2);
                    }
                    else
                    {
                        textpos = SymbolUtil.CalcTextLocation(RvtUiDoc.Document.ActiveView.Scale / 100.0, centre, centre, SymbolUtil.SymbolTextAlign.ECenterAlign, dTextWidth, TgUnit.CovertFromAPI(RvtUiDoc.Document, dWidth), true);
                
                    }
                    tn = RvtUiDoc.Document.Create.NewTextNote(RvtUiDoc.Document.ActiveView, textpos, right, up, dWidth,
                        global::Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_CENTER, data.m_strIndexTop);
                    tn.TextNoteType = tNTypeDescription;
                    ElemIdList.Add(tn.Id);

                }






                // 如果剖面类型是剖视。
                if (data.m_IndexKind == IndexSymbolData.IndexKind.EDissect)
                {
                    // Jig第三阶段。
                    Jig.JigStage = 3;



                    // Layout of RawXYZList: [0] arrow point, [1] end of the section length along
                    // the leader, [2] and [3] the offset section line. The two offset entries start
                    // on one side and are overwritten by UpDataJig in stage 3. RawDoubleList[0] holds the offset
                    // distance.
                    XYZ uvDir = (m_ptLeadElbow - m_ptLeadArrow).Normalize();
                    // The section line spans m_dDissecLength along the leader direction from the
                    // arrow point. The default offset uses the leader direction crossed with Z: a
                    // leader along +X with offset 2 gives (0, −2, 0).
                    XYZ ptStart = m_ptLeadArrow;
                    XYZ ptEnd = ptStart + uvDir * data.m_dDissecLength;
                    Jig.Drawer.RawXYZList.Clear();
                    Jig.Drawer.RawXYZList.Add(ptStart);
                    Jig.Drawer.RawXYZList.Add(ptEnd);
                    XYZ offDefault = uvDir.CrossProduct(XYZ.BasisZ) * data.m_dDissecOff;
                    Jig.Drawer.RawXYZList.Add(ptStart + offDefault);
                    Jig.Drawer.RawXYZList.Add(ptEnd + offDefault);
                    Jig.Drawer.RawDoubleList.Add(data.m_dDissecOff);

                    // 捕捉剖视方向。
                    try
                    {
                        // The picked point itself is ignored; only the cursor moves during this
                        // pick matter, because UpDataJig rewrites entries 2 and 3. Cancelling
                        // keeps the last position shown.
                        select.PickPoint("请给出剖视方向<当前>");
                        
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException e)
                    {
                        // CANCEL.
                    }

                    // 剖切符号的剖切线的图元类型: 线宽为5.
                    GraphicsStyle gsDiss = null;
                    // The section line uses its own style with line weight 5.
                    if (!SymbolUtil.PrepareGraphicsStyle(RvtUiDoc.Document, "Tg剖切线", 5, ref gsDiss))
                    {
                        TaskDialog.Show("错误", "创建天正符号线出错。");
                        TransTemp.RollBack();
                        return Result.Failed;
                    }

                    // The section line is built from the offset entries 2 and 3 as they stand
                    // after the pick.
                    Line line = Line.CreateBound(Jig.Drawer.RawXYZList[2], Jig.Drawer.RawXYZList[3]);
                    DetailCurve dtlCurveLine = RvtUiDoc.Document.Create.NewDetailCurve(RvtUiDoc.Document.ActiveView, line);
                    dtlCurveLine.LineStyle = gsDiss;

                }

                // A group is made only when more than one element was collected.
                if (ElemIdList.Count() > 1)
                {
                    Group grp = RvtUiDoc.Document.Create.NewGroup(ElemIdList);
                    try
                    {
                        grp.GroupType.Name = "引出标注";
                    }
                    catch (Autodesk.Revit.Exceptions.ArgumentException)
                    {
                        // 名称已存在时保留默认名称。
                    }
                }




                // 提交当前事务。
                TransTemp.Commit();

                // FinishJig runs after the commit; the next pass then restarts at stage 1.
                Jig.FinishJig();
            }

            // 鼠标移动时的事件。
            Jig.UpData -= new TgCurveJig._delegate_UpData(UpDataJig);

            // The modeless dialog is closed only once the loop has ended.
            dlg.Close();

            return Result.Succeeded;
        }



        /// <summary>
        /// 用于Jig动态过程中，绘制附加的东西。这是个回调函数。
        /// </summary>
        private void UpDataJig(TgCurveJig Jig, MouseEventArgs e)
        {
            // Only plain mouse movement with no button pressed updates the preview.
            if (e.Button == MouseButtons.None)
            {
                XYZ ptMove = Jig.ScreenPtToRevitPt(e.Location);
                if (Jig.JigStage == 1)
                {
                    // In stage 1 the preview follows the cursor freely from the points already
                    // added.
                    Jig.Drawer.SetActivePoint(ptMove);

                }
                else if (Jig.JigStage == 2)
                {
                    // 第二阶段投影到与第一阶段的箭头的值上。
                    Line HorizonLine = Line.CreateUnbound(m_ptLeadElbow, XYZ.BasisX);
                    // The cursor gets the elbow's Z and is projected onto the elbow's horizontal
                    // line, the same projection Execute applies to the picked text point, so
                    // preview and result match.
                    ptMove = new XYZ(ptMove.X, ptMove.Y, m_ptLeadElbow.Z);
                    ptMove = HorizonLine.Project(ptMove).XYZPoint;
                    Jig.Drawer.SetActivePoint(ptMove);
                }
                else if (Jig.JigStage == 3)
                {
                    // 第三阶段。
                    // 投影到索引节点和索引延伸线方向的直线上，用于产生偏移，绘制位置对直。
                    Line lineDir = Line.CreateUnbound(Jig.Drawer.RawXYZList[0], Jig.Drawer.RawXYZList[1] - Jig.Drawer.RawXYZList[0]);
                    ptMove = new XYZ(ptMove.X, ptMove.Y, Jig.Drawer.RawXYZList[0].Z);
                    XYZ ptProject = lineDir.Project(ptMove).XYZPoint;
                    // The offset points from the cursor toward the leader line, so the section
                    // line lands on the side opposite the cursor. For a leader along +X through
                    // the origin, offset 2 and cursor (3,4), the projection is (3,0), giving an
                    // offset of (0,−2,0).
                    XYZ XYZOffset = (ptProject - ptMove).Normalize() * Jig.Drawer.RawDoubleList[0];
                    Jig.Drawer.RawXYZList[2] = Jig.Drawer.RawXYZList[0] + XYZOffset;
                    Jig.Drawer.RawXYZList[3] = Jig.Drawer.RawXYZList[1] + XYZOffset;

                    // The preview list is rebuilt with Pause set to true; it holds the offset
                    // section line, then the arrow point, and Pause is cleared only after the list
                    // is complete.
                    Jig.Drawer.Pause = true;
                    Jig.Drawer.ClearList();
                    Jig.Drawer.AddPtToList(Jig.Drawer.RawXYZList[2], true);
                    Jig.Drawer.AddPtToList(Jig.Drawer.RawXYZList[3], true);
                    Jig.Drawer.AddList(m_ptLeadArrow, false);
                    Jig.Drawer.Pause = false;
                    Jig.Drawer.SetActivePoint(ptMove);

                }
            }

        }

     }
}
