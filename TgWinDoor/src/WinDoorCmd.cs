/*
 * Runs the placement part of the door and window commands. Insert finds or loads the family and
 * reuses or duplicates a type named from the sizes. It then loops on the shared WinDoorJig: each
 * pick is matched to a wall, turned into a point for the chosen mode and inserted in its own
 * transaction. A DocumentChanged handler on the jig is attached for the whole loop. The handler,
 * the jig element and the jig family are removed in the finally block, even if an exception
 * escapes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using ValdeFen;

namespace TgWinDoor
{
    /// <summary>
    /// 门窗命令的插入过程: 载入族, 按尺寸取类型 (没有则复制一个), 用引导取点, 插入到点取处的墙里, Esc 结束
    /// </summary>
    public static class WinDoorCmd
    {
        // 有定位代码的插入方式
        public static readonly WinDoorData.EDrawType[] s_DrawTypes = { WinDoorData.EDrawType.eFreeInsert, WinDoorData.EDrawType.eFixWidth,
            WinDoorData.EDrawType.eBasisOfAxisAvgInsert, WinDoorData.EDrawType.eBasisOfWallAvgInsert, WinDoorData.EDrawType.eArcInsert };
        /// <summary>
        /// Parallel to s_DrawTypes: the dialogs fill their mode list from these names and map the
        /// selected index back into s_DrawTypes, so both arrays must keep the same length and
        /// order.
        /// </summary>
        public static readonly string[] s_DrawNames = { "自由插入", "垛宽定距", "轴线等分", "墙段等分", "弧墙插入" };

        /// <summary>
        /// 尺寸均为毫米; dStage 窗台高 (门为门槛高); dPrincipalWidth, dWinStage 只对子母门/门连窗有用
        /// </summary>
        public static Result Insert(UIApplication app, BuiltInCategory category, string strPath, double dWidth, double dHeight, double dStage,
            double dPrincipalWidth, double dWinStage, bool bAutoID, string strID, string strType, string strMater,
            bool bFlipFace, bool bFlipHead, WinDoorData.EDrawType eDrawType, double dFixWidth)
        {
            Document doc = app.ActiveUIDocument.Document;
            string strFamily = WinDoorUtility.GetFileName(strPath);
            // Only a family file name containing one of these two door kinds counts as two-part,
            // and only then does a duplicated type get the principal width and window height.
            bool bTwoPart = strFamily.IndexOf("子母门") != -1 || strFamily.IndexOf("门连窗") != -1;

            //载入族
            Family family = WinDoorUtility.FindFamily(app, strFamily);
            // A family already found by name is reused. Otherwise it is loaded in its own
            // transaction; a failed load rolls back, shows the path and ends the command as
            // Failed.
            if (family == null)
            {
                Transaction trans = new Transaction(doc, "载入门窗族");
                trans.Start();
                if (!doc.LoadFamily(strPath, out family))
                {
                    trans.RollBack();
                    TaskDialog.Show("门窗", "无法载入族文件: " + strPath);
                    return Result.Failed;
                }
                trans.Commit();
            }

            //按尺寸取类型
            string strName = WinDoorUtility.GenerateFamilySymbolName(strPath, dWidth, dHeight, dPrincipalWidth);
            if (bAutoID)
                strID = WinDoorUtility.GenerateFamilySymbolID(strPath, strType, dWidth, dHeight);
            // A type whose generated name already exists is reused, so equal sizes share one type.
            // A failed duplicate ends the command as Failed.
            FamilySymbol symbol = WinDoorUtility.GetFamilySymbol(family, strName);
            if (symbol == null && bTwoPart)
                symbol = WinDoorUtility.DumplicateFamilySymbol(family, strName, dWidth, dHeight, strID, strType, strMater, dWinStage, dPrincipalWidth);
            else if (symbol == null)
                symbol = WinDoorUtility.DumplicateFamilySymbol(family, strName, dWidth, dHeight, strID, strType, strMater);
            if (symbol == null)
                return Result.Failed;

            Level level = WinDoorUtility.GetCurLevel();
            // Without a current level the elevation counts as 0. The millimetre sill height is
            // converted before it is added, and this Z goes to every insertion point calculation.
            double dZ = (level == null ? 0 : level.Elevation) + TgUnit.CovertToAPI(dStage, doc);

            //引导
            WinDoorJig jig = GLOBAL_WINDOOR.m_Jig;
            jig.GbvUIapp = app;
            jig.GbvUIDoc = app.ActiveUIDocument;
            jig.GbvDoc = doc;
            jig.GbvRevitHandle = Process.GetCurrentProcess().MainWindowHandle;
            jig.GbvRevitWindow = new TgRevitWindowHandle(jig.GbvRevitHandle);
            jig.m_dWidth = dWidth;
            if (!jig.CreatJigFile(doc.ActiveView.Scale))
                return Result.Failed;

            EventHandler<DocumentChangedEventArgs> handler = new EventHandler<DocumentChangedEventArgs>(jig.Tg_DocumentChanged);
            app.Application.DocumentChanged += handler;
            try
            {
                // The loop ends when SetJigToCurrent returns false or no point was added. Any
                // other pick either inserts an element or shows a message and waits for the next
                // pick.
                while (jig.SetJigToCurrent() && jig.GbvAddedPoint != null)
                {
                    XYZ ptPick = jig.GbvAddedPoint;
                    jig.DeleteJigElement();
                    Wall wall = FindWall(doc, ptPick);
                    XYZ ptInsert = wall == null ? null : CalcInsertLocation(doc, wall, ptPick, eDrawType, category,
                        TgUnit.CovertToAPI(dWidth, doc), TgUnit.CovertToAPI(dFixWidth, doc), dZ);
                    if (ptInsert == null)
                    {
                        TaskDialog.Show("门窗", wall == null ? "点取处没有墙" : "此插入方式不适用于所选的墙");
                        continue;
                    }

                    // Each insertion commits its own transaction, so each placed element is a
                    // separate undo step. The type is activated first because Revit needs an
                    // active symbol to place instances.
                    Transaction trans = new Transaction(doc, "插入门窗");
                    trans.Start();
                    if (!symbol.IsActive)
                        symbol.Activate();
                    WinDoorUtility.AddNewInstance(doc, ptInsert, symbol, wall, level, bFlipFace, bFlipHead);
                    trans.Commit();
                }
            }
            finally
            {
                app.Application.DocumentChanged -= handler;
                jig.DeleteJigElement();
                jig.UnloadJigFamilyAndDeleteFile();
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// 点取处的墙: 点到定位线的距离不超过半个墙厚
        /// </summary>
        public static Wall FindWall(Document doc, XYZ pt)
        {
            // Returns the first wall, in collector order, whose location curve lies within half
            // its width plus tolerance of the pick. The pick is moved to the curve's start Z, so
            // only plan distance counts. For example, a wall 0.5 ft wide accepts picks up to 0.25
            // ft from its curve.
            foreach (Element ele in new FilteredElementCollector(doc).OfClass(typeof(Wall)).ToElements())
            {
                Curve curve = (ele.Location as LocationCurve).Curve;
                XYZ ptFlat = new XYZ(pt.X, pt.Y, curve.GetEndPoint(0).Z);
                if (curve.Distance(ptFlat) <= (ele as Wall).Width / 2 + TgUtility.DOUBLE_PRECISION)
                    return ele as Wall;
            }
            return null;
        }

        /// <summary>
        /// 各插入方式的插入点 (窗台高 dZ 为 Z); 方式不适用时返回 null
        /// </summary>
        public static XYZ CalcInsertLocation(Document doc, Wall wall, XYZ ptPick, WinDoorData.EDrawType eDrawType,
            BuiltInCategory category, double dWidth, double dFixWidth, double dZ)
        {
            Curve curve = (wall.Location as LocationCurve).Curve;
            // The flattened pick is projected onto the wall curve. eFreeInsert has no case below
            // and uses this point as it is.
            XYZ pt = curve.Project(new XYZ(ptPick.X, ptPick.Y, curve.GetEndPoint(0).Z)).XYZPoint;
            List<XYZ> pts = null;
            switch (eDrawType)
            {
                case WinDoorData.EDrawType.eFixWidth:
                    // Fixed-width mode returns the helper's point directly, skipping the Z
                    // replacement at the end.
                    return WinDoorUtility.CalcFixWidthInsertLocation(doc, wall.Id, pt, dWidth, dFixWidth, dZ, category);
                case WinDoorData.EDrawType.eBasisOfAxisAvgInsert:
                    pts = WinDoorUtility.FindIntersectPointWithAxis(doc, wall, pt);
                    // Takes the midpoint of the first two points the helper returns, so it needs
                    // at least two of them.
                    pt = (pts[0] + pts[1]) / 2;
                    break;
                case WinDoorData.EDrawType.eBasisOfWallAvgInsert:
                    Wall wallStart = null, wallEnd = null;
                    pts = WinDoorUtility.FindIntersectPointWithWall(doc, wall, pt, ref wallStart, ref wallEnd);
                    pt = (pts[0] + pts[1]) / 2;
                    break;
                case WinDoorData.EDrawType.eArcInsert:
                    Arc arc = curve as Arc;
                    // The angle from the arc centre to the projected point is passed in degrees; a
                    // point straight along +Y from the centre gives 90. A wall that is not an arc,
                    // or a false result, gives null.
                    if (arc == null || !WinDoorUtility.CalcArcInsertLocation(arc, Math.Atan2(pt.Y - arc.Center.Y, pt.X - arc.Center.X) * 180 / Math.PI, ref pt))
                        return null;
                    break;
            }
            return new XYZ(pt.X, pt.Y, dZ);
        }
    }
}
