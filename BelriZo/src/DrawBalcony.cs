/*
 * Revit command that places balconies one after another from points picked on screen, building a
 * floor slab and fence walls for each and grouping them. Execute checks the active view, opens the
 * balcony dialog modeless, and drives a TgCurveJig through three picking stages. UpDataJig is the
 * jig's mouse callback; it redraws the preview from the values Execute stores in the drawer's
 * RawXYZList and RawDoubleList. The loop ends only when a pick is cancelled; the dialog then
 * closes and the command reports success. Each balcony uses two transactions, one to create the
 * elements and one to group them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using ValdeFen;

namespace BelriZo
{
    /// <summary>
    /// Manual transaction mode means Execute opens and commits its own transactions, as it does for
    /// each balcony.
    /// </summary>
    [TransactionAttribute( TransactionMode.Manual )]
    [RegenerationAttribute( RegenerationOption.Manual )]
    [JournalingAttribute( JournalingMode.UsingCommandData )]
    public class DrawBalcony : IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            // Settings are read from the shared GLOBLE_BALCONY.m_data. RecordDlgData is called
            // after each first pick, before any value is read for that balcony.
            TgBalconyData data = GLOBLE_BALCONY.m_data;
            UIDocument UIdoc = cmdData.Application.ActiveUIDocument;
            // When the current view is rejected, the user is offered a view dialog; anything but
            // OK returns Failed before any element is created.
            if (!TgUtility.JudgeCurrentView(UIdoc.Document))
            {
                TgViewDlg viewDlg = new TgViewDlg(UIdoc, UIdoc.Document);
                viewDlg.ShowDialog(new TgRevitWindowHandle(Process.GetCurrentProcess().MainWindowHandle));
                System.Windows.Forms.DialogResult dlgRslt = viewDlg.DialogResult;
                if (dlgRslt != System.Windows.Forms.DialogResult.OK)
                {
                    TaskDialog.Show("警告！", "当前视图不能执行该操作!");
                    return Result.Failed;
                }
            }
            TgBalconyDlg balDialog = new TgBalconyDlg();
            balDialog.Location = data.m_DlgLocation;
            // The dialog is shown modeless, so it stays open while the pick loop runs.
            balDialog.Show(new TgRevitWindowHandle(Process.GetCurrentProcess().MainWindowHandle));

            ValdeFen.TgCurveJig curveJig = new ValdeFen.TgCurveJig(UIdoc);
            // At stage 0, UpDataJig returns at once, so nothing is previewed before the first
            // point is picked.
            curveJig.JigStage = 0;
            // Registers UpDataJig as the mouse callback of this jig.
            curveJig.UpData = curveJig.UpData + new TgCurveJig._delegate_UpData(UpDataJig);

            Selection sel = UIdoc.Selection;
            while( true )
            {
                double scale;
                double level;
                double hostFloorThick;
                double excendLength;
                double fenceWidth;
                double fenceheight;
                double wallThick;
                double beamHeigh = 0;
                XYZ p1;
                XYZ p2;
                try
                {
                    // PickPoint throws OperationCanceledException when the user escapes; the catch
                    // below turns that into the loop's only exit.
                    p1 = sel.PickPoint("阳台起点<退出>");
                    balDialog.RecordDlgData();
                    // Converted lengths are scaled by the view scale relative to 1:100: at 1:50
                    // the scale is 0.5 and every length is halved; at 1:200 every length is
                    // doubled.
                    scale = UIdoc.Document.ActiveView.Scale / 100.0;
                    //----初始化
                    level = UIdoc.Document.ActiveView.GenLevel.Elevation;//此视图标高
                    // The scale factor is applied once after conversion, as for the other lengths.
                    hostFloorThick = TgUnit.CovertToAPI(data.m_dLevel, UIdoc.Document)* scale;
                    excendLength = TgUnit.CovertToAPI(data.m_dExcendLength, UIdoc.Document) * scale;
                    fenceWidth = TgUnit.CovertToAPI(data.m_dFenceWidth, UIdoc.Document) * scale;
                    fenceheight = TgUnit.CovertToAPI(data.m_dFenceHeight, UIdoc.Document) * scale;
                    wallThick = TgUnit.CovertToAPI(data.m_dFenceWidth, UIdoc.Document) * scale;
                    if( data.m_bBalHasBeam )
                    {
                        beamHeigh = TgUnit.CovertToAPI(data.m_dBalBeamHeigh, UIdoc.Document) * scale;
                    }
                    curveJig.Drawer.ClearList();
                    curveJig.Drawer.RawXYZList.Clear();
                    curveJig.Drawer.RawDoubleList.Clear();
                    // RawDoubleList[0] is the extension length and [1] the fence width, and
                    // UpDataJig passes them to CalcJigPoint in that order. RawXYZList[0] is the
                    // start point, whose Z flattens every cursor position.
                    curveJig.Drawer.RawDoubleList.Add(excendLength);
                    curveJig.Drawer.RawDoubleList.Add(fenceWidth);
                    curveJig.Drawer.RawXYZList.Add(p1);
                    curveJig.Drawer.AddList(p1, false);
                    // Stage 1 previews the balcony between the start point and the moving cursor.
                    curveJig.JigStage = 1;

                    p2 = sel.PickPoint("阳台终点<退出>");
                    curveJig.Drawer.ClearList();
                    // Index [1] is the end point. Index [2] holds the side direction, first the
                    // clockwise side of the stage-1 preview, which UpDataJig overwrites during stage 2.
                    curveJig.Drawer.RawXYZList.Add(p2);
                    curveJig.Drawer.RawXYZList.Add((p2 - p1).CrossProduct(XYZ.BasisZ).Normalize());
                    curveJig.Drawer.AddList(p2, false);
                    // Stage 2 keeps both end points fixed and lets the cursor choose which side
                    // the balcony extends to.
                    curveJig.JigStage = 2;
                    XYZ pDir = sel.PickPoint("阳台方向<当前>");

                    // Resetting the stage before FinishJig makes UpDataJig return without
                    // redrawing while the elements are built.
                    curveJig.JigStage = 0;
                    curveJig.FinishJig();
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    break;
                }
                System.Collections.Generic.List<ElementId> idLst = new List<ElementId>();
                Transaction trans = new Transaction(UIdoc.Document);
                trans.Start("绘制阳台");
                TgBalconyUtil.BalconyDrawStruct drawStruct = new TgBalconyUtil.BalconyDrawStruct();
                Line line = Line.CreateUnbound(p1, p2 - p1);
                // If the mouse never moved during stage 2, this is still the stage-1 side.
                XYZ pDirection = curveJig.Drawer.RawXYZList[2];
                // CalcDrawPoint fills drawStruct with the floor outline and the wall lines WallA,
                // WallB and WallC used below.
                TgBalconyUtil.CalcDrawPoint(UIdoc,p1, p2, pDirection, level, excendLength, fenceWidth, ref drawStruct);
                //绘制阳台楼板
                Floor leftFlr = null;
                FloorType leftFlrType = null;
                double balPlankThick = TgUnit.CovertToAPI(data.m_dBalPlankThick, UIdoc.Document) * scale;
                // The floor type name comes from the first material and the plank thickness as
                // typed, while the type's thickness is the converted, scaled value.
                string floorTypeName = TgBalconyUtil.GetFloorTypeName(TgBalconyData.arrMaterial[0], data.m_dBalPlankThick);
                TgBalconyUtil.CreateBalconyFloorType(UIdoc.Document, floorTypeName, TgBalconyData.arrMaterial[0], balPlankThick, out leftFlrType);
                XYZ planeZ = XYZ.BasisZ;
                try
                {
                    // A floor creation error is reported but does not stop the walls; the floor id
                    // is then missing from idLst.
                    leftFlr = UIdoc.Document.Create.NewFloor(drawStruct.FloorCurveArray, leftFlrType, UIdoc.Document.ActiveView.GenLevel, true, planeZ);
                    // FLOOR_HEIGHTABOVELEVEL_PARAM lifts the slab by hostFloorThick above the
                    // view's level.
                    leftFlr.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).Set(hostFloorThick);
                    idLst.Add(leftFlr.Id);
                }
                catch (Exception e)
                {
                    Autodesk.Revit.UI.TaskDialog.Show("错误", "创建楼板出错:" + e.Message);
                }

                //绘制外挡墙
                WallType wallType = null;
                TgBalconyUtil.CreateBalconyWallType(UIdoc.Document, TgBalconyUtil.GetWallTypeName(data.m_strMaterial, data.m_dFenceWidth), data.m_strMaterial, wallThick, out wallType);
                // Height and base offset together keep the wall top at hostFloorThick +
                // fenceheight above the level, while the wall reaches down by beamHeigh. Example:
                // hostFloorThick 0.5, beamHeigh 1.0 and fenceheight 3.5 give base offset -0.5 and
                // height 4.5, so the top sits at 4.0. Without a beam, beamHeigh stays 0 and the
                // wall starts at slab height.
                Wall outWall1 = Wall.Create(UIdoc.Document, drawStruct.WallB, wallType.Id, UIdoc.ActiveView.GenLevel.Id, fenceheight + beamHeigh, 0, false, true);
                outWall1.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_BASE_OFFSET).Set(hostFloorThick - beamHeigh);
                idLst.Add(outWall1.Id);
                // Three-side adds both side walls, half-side adds only WallC, and dented adds
                // nothing beyond the outer wall WallB.
                switch (data.m_EBalKind)
                {
                    case TgBalconyData.BalKind.ETreeSideBal:
                        //左右两个侧墙
                        Wall wlA = Wall.Create(UIdoc.Document, drawStruct.WallA, wallType.Id, UIdoc.ActiveView.GenLevel.Id, fenceheight + beamHeigh, 0, false, true);
                        wlA.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_BASE_OFFSET).Set(hostFloorThick - beamHeigh);
                        // Joining is disallowed at end 0 of each side wall, so Revit does not
                        // auto-join that end.
                        WallUtils.DisallowWallJoinAtEnd(wlA, 0);
                        idLst.Add(wlA.Id);
                        Wall wlC = Wall.Create(UIdoc.Document, drawStruct.WallC, wallType.Id, UIdoc.ActiveView.GenLevel.Id, fenceheight + beamHeigh, 0, false, true);
                        wlC.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_BASE_OFFSET).Set(hostFloorThick - beamHeigh);
                        WallUtils.DisallowWallJoinAtEnd(wlC, 0);
                        idLst.Add(wlC.Id);
                        break;
                    case TgBalconyData.BalKind.EHalfSideBal:
                        //右侧墙
                        Wall wlCC = Wall.Create(UIdoc.Document, drawStruct.WallC, wallType.Id, UIdoc.ActiveView.GenLevel.Id, fenceheight + beamHeigh, 0, false, true);
                        wlCC.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WALL_BASE_OFFSET).Set(hostFloorThick - beamHeigh);
                        WallUtils.DisallowWallJoinAtEnd(wlCC, 0);
                        idLst.Add(wlCC.Id);
                        break;
                    case TgBalconyData.BalKind.EDentedBal:
                        break;
                }
                // The elements are committed before grouping; the failure preprocessor set below
                // applies to the second transaction.
                trans.Commit();
                //编组
                FailureHandlingOptions failOptLsit = trans.GetFailureHandlingOptions();
                failOptLsit.SetFailuresPreprocessor(new BalconyFailsSwallower());
                trans.SetFailureHandlingOptions(failOptLsit);
                trans.Start("阳台编组");
                // Grouping needs at least two ids; a dented balcony whose floor failed leaves only
                // the outer wall, which stays ungrouped.
                if (idLst.Count > 1)
                {
                    Group group = UIdoc.Document.Create.NewGroup(idLst);
                    // The first balcony group type takes this name; if it is already in use, the
                    // default name is kept.
                    try
                    {
                        group.GroupType.Name = "阳台";
                    }
                    catch (Autodesk.Revit.Exceptions.ArgumentException)
                    {
                    }
                }
                trans.Commit();
            }//end while
            // Reached only through a cancelled pick, so the dialog closes and Succeeded is
            // returned even when nothing was drawn.
            balDialog.Close();
            return Result.Succeeded;
        }
        /// <summary>
        /// Acts only while no mouse button is pressed, so the preview follows the hovering cursor.
        /// </summary>
        private void UpDataJig(TgCurveJig Jig, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.None)
            {
                XYZ pt = Jig.ScreenPtToRevitPt(e.Location);
                if (Jig.JigStage == 0)//未开始Jig
                {
                    return;
                }
                TgBalconyUtil.BalconyJigStruct jStruct = new TgBalconyUtil.BalconyJigStruct();
                // The cursor point is brought to the start point's height, so the preview stays in
                // the picking plane.
                pt = new XYZ(pt.X, pt.Y, Jig.Drawer.RawXYZList[0].Z);
                if (Jig.JigStage == 1)//绘制阳台宽度点
                {
                    //计算当前点距起点方向
                    XYZ pDir = pt - Jig.Drawer.RawXYZList[0];
                    // Rotating the start-to-cursor vector by -90° about Z gives its clockwise
                    // side: (1,0,0) becomes (0,-1,0). Execute stores the same side from (p2 - p1)
                    // × Z, so stage 2 starts from the side already shown.
                    Transform t = Transform.CreateRotation(XYZ.BasisZ, -Math.PI / 2);
                    pDir = t.OfVector(pDir).Normalize();
                    TgBalconyUtil.CalcJigPoint(Jig.Drawer.RawXYZList[0], pt, pDir, Jig.Drawer.RawDoubleList[0], Jig.Drawer.RawDoubleList[1], ref jStruct);
                }
                else if (Jig.JigStage == 2)//计算阳台外墙方向点
                {
                    pt = new XYZ(pt.X, pt.Y, Jig.Drawer.RawXYZList[0].Z);
                    Line line = Line.CreateUnbound(Jig.Drawer.RawXYZList[0], Jig.Drawer.RawXYZList[1] - Jig.Drawer.RawXYZList[0]);
                    // The direction is the unit vector from the cursor's projection on the
                    // start-end line to the cursor; storing it in RawXYZList[2] makes Execute
                    // build on the side last hovered.
                    XYZ pDir = (pt - line.Project(pt).XYZPoint).Normalize();
                    Jig.Drawer.RawXYZList[2] = pDir;

                    TgBalconyUtil.CalcJigPoint(Jig.Drawer.RawXYZList[0], Jig.Drawer.RawXYZList[1], pDir, Jig.Drawer.RawDoubleList[0], Jig.Drawer.RawDoubleList[1], ref jStruct);
                }
                // The drawer's list is rebuilt between Pause = true and Pause = false.
                Jig.Drawer.Pause = true;
                Jig.Drawer.ClearList();
                // Points go in this order: outer points 1 to 4, then the side points for the
                // chosen kind, then outer point 1 to outer point 4 to close the shape.
                Jig.Drawer.AddList(jStruct.ptWallOut1, false);
                Jig.Drawer.AddPtToList(jStruct.ptWallOut2, true);
                Jig.Drawer.AddPtToList(jStruct.ptWallOut3, true);
                Jig.Drawer.AddPtToList(jStruct.ptWallOut4, true);
                switch (GLOBLE_BALCONY.m_data.m_EBalKind)
                {
                    case TgBalconyData.BalKind.EDentedBal:
                        Jig.Drawer.AddList(jStruct.ptLeftSide, false);
                        Jig.Drawer.AddPtToList(jStruct.ptRightSide, true);
                        break;
                    case TgBalconyData.BalKind.ETreeSideBal:
                        Jig.Drawer.AddList(jStruct.ptWallIn1, false);
                        Jig.Drawer.AddPtToList(jStruct.ptWallIn2, true);
                        Jig.Drawer.AddPtToList(jStruct.ptWallIn3, true);
                        Jig.Drawer.AddPtToList(jStruct.ptWallIn4, true);
                        break;
                    case TgBalconyData.BalKind.EHalfSideBal:
                        Jig.Drawer.AddList(jStruct.ptLeftSide, false);
                        Jig.Drawer.AddPtToList(jStruct.ptWallIn3, true);
                        Jig.Drawer.AddPtToList(jStruct.ptWallIn4, true);
                        break;
                }
                Jig.Drawer.AddList(jStruct.ptWallOut1, false);
                Jig.Drawer.AddPtToList(jStruct.ptWallOut4, true);
                Jig.Drawer.Pause = false;
                // Passes the flattened cursor point to the drawer as its active point.
                Jig.Drawer.SetActivePoint(pt);
            }
        }
    }
}
