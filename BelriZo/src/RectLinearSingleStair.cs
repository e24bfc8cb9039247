using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace BelriZo
{
    /// <summary>
    /// 直线单跑楼梯的创建, 与双跑楼梯 (RectStairCommand.CreateStairs) 同样在 StairsEditScope 里建梯段
    /// </summary>
    public class RectLinearSingleStair
    {
        /// <summary>
        /// 当前标高到上一标高, 一跑; 梯段沿局部 X, 宽度沿局部 Y, InsertPosIndex 指定的角点 (左下/右下/右上/左上)
        /// 落在 ptIns, 再绕 ptIns 转 dAngle. bCreate 为 false 时只取包围盒, 编辑回滚
        /// </summary>
        public static bool CreateLinearSingleStair(Document doc, ref string strFlag, XYZ ptIns, LinearSingleStairForm form, ref BoundingBoxXYZ box, double dAngle, bool bCreate)
        {
            UIDocument uiDoc = new UIDocument(doc);
            if (uiDoc.ActiveView == null || uiDoc.ActiveView.GenLevel == null)
                return false;
            //当前标高及其上一标高
            List<Level> levels = CommonTool.GetSortedLevel(doc);
            int i = levels.FindIndex(l => l.Id == uiDoc.ActiveView.GenLevel.Id);
            if (i < 0 || i == levels.Count - 1)
            {
                strFlag = "当前标高之上没有标高, 无法创建楼梯";
                return false;
            }
            Level level1 = levels[i], level2 = levels[i + 1];
            double dHeight = level2.Elevation - level1.Elevation;
            double dRiser = CommonTool.CovertToAPI(form.StepHeight, doc);
            double dLength = CommonTool.CovertToAPI(form.StairLength, doc);
            double dWidth = CommonTool.CovertToAPI(form.StairWidth, doc);
            //踢面数取整, 踏步数比踢面数少一
            int nRisers = dRiser > 0 ? (int)Math.Ceiling(dHeight / dRiser - 1e-6) : 0;
            if (nRisers < 2 || dLength <= 0 || dWidth <= 0)
                return false;
            StairsType stairsType = StairsTool.FindStairsType(doc, CommonTool.CovertFromAPI(doc, dHeight / nRisers),
                CommonTool.CovertFromAPI(doc, dLength / (nRisers - 1)), form.StairWidth);
            if (stairsType == null)
                return false;

            StairsEditScope editscop = new StairsEditScope(doc, "New Stairs");
            ElementId stairsId = editscop.Start(level1.Id, level2.Id);
            Stairs stairs = doc.GetElement(stairsId) as Stairs;
            Transaction trans = new Transaction(doc, "create Stairs");
            try
            {
                trans.Start();
                stairs.ChangeTypeId(stairsType.Id);
                //插入角点
                XYZ ptCorner = XYZ.Zero;
                if (form.InsertPosIndex == 1)
                    ptCorner = new XYZ(dLength, 0, 0);
                else if (form.InsertPosIndex == 2)
                    ptCorner = new XYZ(dLength, dWidth, 0);
                else if (form.InsertPosIndex == 3)
                    ptCorner = new XYZ(0, dWidth, 0);
                Transform t = Transform.CreateRotationAtPoint(XYZ.BasisZ, dAngle, XYZ.Zero);
                XYZ ptBase = new XYZ(ptIns.X, ptIns.Y, 0);
                XYZ p1 = ptBase + t.OfVector(new XYZ(0, dWidth / 2, 0) - ptCorner);
                XYZ p2 = ptBase + t.OfVector(new XYZ(dLength, dWidth / 2, 0) - ptCorner);
                StairsRun.CreateStraightRun(doc, stairsId, Line.CreateBound(p1, p2), StairsRunJustification.Center);
                box = stairs.get_BoundingBox(doc.ActiveView);
                if (!bCreate)
                {
                    trans.RollBack();
                    editscop.Cancel();
                    return true;
                }
                trans.Commit();
                editscop.Commit(new StairWarningSwallower());
                //扶手类型
                RailingType rType = form.RailType;
                if (rType != null)
                {
                    trans.Start();
                    foreach (ElementId railId in stairs.GetAssociatedRailings())
                    {
                        Railing rail = doc.GetElement(railId) as Railing;
                        if (rail.IsValidType(rType.Id))
                            rail.ChangeTypeId(rType.Id);
                    }
                    trans.Commit();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (trans.HasStarted() && !trans.HasEnded())
                    trans.RollBack();
                if (editscop.IsActive)
                    editscop.Cancel();
                strFlag = "无法创建楼梯: " + ex.Message;
                return false;
            }
        }
    }
}
