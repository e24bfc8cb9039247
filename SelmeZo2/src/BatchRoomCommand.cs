/*
 * Creates rooms in bulk inside a box the user drags around a building's walls, and tags them with
 * a tag family. A view check first decides whether the command may run, showing TgViewDlg when the
 * check fails. All model changes share one transaction: the tag family is loaded and its symbol
 * activated, then every closed plan circuit of the active view's level that has no room yet, and
 * whose inside point falls in the box, gets a new room. Any exception, including a cancelled pick,
 * rolls the whole transaction back.
 */
using System;
using System.Diagnostics;

using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using ValdeFen;

namespace SelmeZo
{
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Automatic)]
    public class BatchRoomCommand : IExternalCommand//批量创建房间
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            UIDocument uiDoc = cmdData.Application.ActiveUIDocument;
            Document doc = uiDoc.Document;
            // When the view check fails, the command continues only if the user closes the dialog
            // with OK; any other result shows a warning and returns Failed before a transaction is
            // opened.
            if (!TgUtility.JudgeCurrentView(doc))
            {
                TgViewDlg dlg = new TgViewDlg(uiDoc, doc);
                IntPtr revitMainwindowHandle = Process.GetCurrentProcess().MainWindowHandle;
                TgRevitWindowHandle myWindow = new TgRevitWindowHandle(revitMainwindowHandle);
                dlg.ShowDialog(myWindow);
                DialogResult result = dlg.DialogResult;
                if (result != DialogResult.OK)
                {
                    TaskDialog.Show("警告！", "当前视图不能执行该操作!");
                    return Result.Failed;
                }
            }
            Level getLevel = null;
            // The transaction is started before the level check, so both the else branch and the
            // catch must roll it back.
            Transaction Trans = new Transaction(doc, "CreatRoom");
            Trans.Start();
            string sPath = TgUtility.GetTgFamilyPath();
            sPath += @"\符号\TG标记_房间-有面积.rfa";
            // GetCurLevel must succeed for any rooms to be made; getLevel itself is not read again
            // in this method.
            if (GetCurLevel(doc, ref getLevel))
            {
                try
                {
                    try
                    {
                        Family family = null;

                        // 加载房间标记族
                        if (doc.LoadFamily(sPath, out family))
                        { 
                            foreach (ElementId id in family.GetFamilySymbolIds())
                            {
                                FamilySymbol s = doc.GetElement(id) as FamilySymbol;
                                if (s != null)
                                {
                                    // The first symbol whose name contains the tag name is
                                    // activated if it is not already active, and the loop stops
                                    // there.
                                    if (s.Name.IndexOf("TG标记_房间-有面积") != -1)
                                    {
                                        if (s.IsActive)
                                            break;
                                        s.Activate();
                                        break;
                                    }
                                }

                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        // A load failure only shows a message; room creation still goes on in the
                        // same transaction.
                        TaskDialog.Show("错误", "加载标记族 " + sPath + " 失败。");
                    }

                    Selection sel = uiDoc.Selection;
                    // Cancelling the pick throws, which lands in the outer catch and rolls back
                    // the transaction.
                    PickedBox box = sel.PickBox(PickBoxStyle.Enclosing, "请选择构成一完整建筑物的所有墙体");

                    // The picked corners may come in any order, so each axis takes the smaller and
                    // larger value separately; for example Min (10, 5) and Max (2, 8) give a lower
                    // corner of (2, 5) and an upper corner of (10, 8).
                    UV minUV = new UV(box.Min.X < box.Max.X ? box.Min.X : box.Max.X, box.Min.Y < box.Max.Y ? box.Min.Y : box.Max.Y);
                    UV maxUV = new UV(box.Min.X > box.Max.X ? box.Min.X : box.Max.X, box.Min.Y > box.Max.Y ? box.Min.Y : box.Max.Y);
                    BoundingBoxUV boxInside = new BoundingBoxUV(minUV.U, minUV.V, maxUV.U, maxUV.V);
                    PlanTopology p = doc.get_PlanTopology(doc.ActiveView.GenLevel);
                    foreach (PlanCircuit circute in p.Circuits)
                    {
                        UV insideUV = circute.GetPointInside();
                        // Circuits that already hold a room are skipped, so running the command
                        // twice does not duplicate rooms.
                        if (!circute.IsRoomLocated)
                        {
                            // The inside-point test is inclusive on all four box edges; passing
                            // null to NewRoom creates a fresh room in the circuit.
                            if (insideUV.U >= boxInside.Min.U && insideUV.U <= boxInside.Max.U && insideUV.V >= boxInside.Min.V && insideUV.V <= boxInside.Max.V)
                                doc.Create.NewRoom(null, circute);
                        }
                    }
                    Trans.Commit();
                    return Result.Succeeded;
                }
                catch (System.Exception)
                {
                    Trans.RollBack();
                }
            }
            else
            {
                Trans.RollBack();
            }
            return Result.Failed;
        }
        /// <summary>
        /// 获取当前视图标高
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="getLevel"></param>
        /// <returns></returns>
        private bool GetCurLevel(Document doc, ref Level getLevel)
        {
            // Views without a sketch plane cannot be matched to a level, so the method returns
            // false at once.
            SketchPlane plane = doc.ActiveView.SketchPlane;
            if (plane == null)
                return false;
            string sLevelNmae = plane.Name;
            FilteredElementIterator iter = null;
            try
            {
                // The level is found by comparing the sketch plane's name with each level's name;
                // the first exact, case-sensitive match wins.
                iter = new FilteredElementCollector(doc).OfClass(typeof(Level)).GetElementIterator();
                iter.Reset();
                while (iter.MoveNext())
                {

                    Level levelTemp = iter.Current as Level;
                    if (null != levelTemp && sLevelNmae.Equals(levelTemp.Name))
                    {
                        getLevel = levelTemp;
                        return true;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // Reached when no level name matches or the search throws; getLevel is then left as
            // passed in.
            return false;

        }
    }
}
