/*
 * Turns two picked straight walls that meet at a corner into three walls of the same type: both
 * originals are shortened back from their meeting point and joined by either a circular arc or a
 * straight segment. Execute runs when the external event fires; it hides the dialog, lets the user
 * pick two walls, and then builds the corner in one transaction. Doors and windows on the old
 * walls are recorded into arDoorAndWin before the walls are deleted. They are re-placed in a
 * second transaction, but only after the first has committed. Shared state, such as the picked
 * walls, the distances and the dialog, is read from and written to TgWallCorGlobleVar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using ValdeFen;


namespace SelmeZo
{
    /// <summary>
    /// External event handler whose work is chosen by RequestCmd, which must be set before the
    /// event is raised.
    /// </summary>
    public class TgWallCorRequestHandler : IExternalEventHandler
    {
        /// <summary>
        /// Any value other than "ArcWallCorner" or "StraightWallCorner" makes Execute do nothing.
        /// </summary>
        public string RequestCmd
        {
            get { return m_sRequest; }
            set { m_sRequest = value; }
        }

        /// <summary>
        /// Name Revit reports for this external event handler.
        /// </summary>
        public string GetName()
        {
            return "WallCornerCmd";
        }

        /// <summary>
        /// Runs in Revit's API context when the external event is raised, so picking and
        /// transactions are allowed here.
        /// </summary>
        public void Execute(UIApplication uiApp)
        {
            if (m_sRequest == "ArcWallCorner")
            {
                // The modeless dialog is hidden so the user can pick in the view; every failure
                // path below shows it again, and success closes it.
                TgWallCorGlobleVar.GbvWallCornerDlg.Hide();
                // Sets GbvbCreat to true only if both picks produced walls; a cancelled pick
                // leaves it false.
                RegionTwoWall(uiApp.ActiveUIDocument);
                if (TgWallCorGlobleVar.GbvbCreat)
                {
                    // Door and window data from any earlier run is discarded so only the inserts
                    // of the walls about to be deleted get re-placed.
                    arDoorAndWin.Clear();
                    // On failure CreatArcWallCorner has already shown its own warning, so only the
                    // dialog is restored here.
                    if (!CreatArcWallCorner(uiApp.ActiveUIDocument.Document))
                    {
                        TgWallCorGlobleVar.GbvWallCornerDlg.Show();
                        return;
                    }
                }
                else
                {
                    TaskDialog.Show("警告！", "请选择两个相交的同类型墙体!");
                    TgWallCorGlobleVar.GbvWallCornerDlg.Show();
                    return;
                }
            }
            else if (m_sRequest == "StraightWallCorner")
            {
                TgWallCorGlobleVar.GbvWallCornerDlg.Hide();
                // Unlike the arc path, this stores References in Gbvelement1/2 rather than Wall
                // objects; CreatStraightWallCorner resolves them later.
                PickUpTwoWall(uiApp.ActiveUIDocument);
                if (TgWallCorGlobleVar.GbvbCreat)
                {
                    arDoorAndWin.Clear();
                    if (!CreatStraightWallCorner(uiApp.ActiveUIDocument.Document))
                    {
                        TgWallCorGlobleVar.GbvWallCornerDlg.Show();
                        return;
                    }
                }
                else
                {
                    TaskDialog.Show("警告！", "请选择两个相交的同类型墙体!");
                    TgWallCorGlobleVar.GbvWallCornerDlg.Show();
                }
            }
        }

        //获取界面上两个墙
        private void GetWallInstance(ref Wall wall1, ref Wall wall2)
        {

            // Resolves the stored references through the dialog's document; if an element is not a
            // Wall, the matching ref argument is left unchanged.
            Element element1 = TgWallCornerDlg.m_Doc.GetElement(TgWallCorGlobleVar.Gbvelement1);
            if (element1 is Wall) wall1 = element1 as Wall;

            Element element2 = TgWallCornerDlg.m_Doc.GetElement(TgWallCorGlobleVar.Gbvelement2);
            if (element2 is Wall) wall2 = element2 as Wall;

        }

        //创建圆弧形墙阴角
        private bool CreatArcWallCorner(Document doc)
        {
            // Uses the Wall objects stored by RegionTwoWall.
            Wall wall1 = TgWallCorGlobleVar.GbvWall1; 
            Wall wall2 = TgWallCorGlobleVar.GbvWall2; ;

            // Wall.Name is the wall type name, so walls of different types are refused because the
            // new walls all take wall1's type.
            if (wall1.Name != wall2.Name) //判断两个墙类型一样
            {
                TaskDialog.Show("警告！", "两个墙不是一个类型，请重新选择！");
                TgWallCorGlobleVar.GbvbCreat = false;
                return false;
            }

            if (wall1.UniqueId == wall2.UniqueId) //判断两个墙 不是同一个墙
            {
                TaskDialog.Show("警告！", "两个墙相同，请重新选择！");
                TgWallCorGlobleVar.GbvbCreat = false;
                return false;
            }

            // Walls deleted or otherwise invalidated since picking are skipped, and the method
            // returns false.
            if (wall1.IsValidObject && wall2.IsValidObject)
            {
                LocationCurve lc1 = wall1.Location as LocationCurve;
                LocationCurve lc2 = wall2.Location as LocationCurve;
                // Only straight location lines are handled, because the corner geometry below
                // assumes both curves are lines.
                if (!(lc1.Curve is Line) || !(lc2.Curve is Line)) //判断两个墙都是直墙
                {
                    TaskDialog.Show("警告！", "请选择直墙！");
                    TgWallCorGlobleVar.GbvbCreat = false;
                    return false;
                }
                else
                {
                    // Original start-to-end directions, kept so the replacement lines can be given
                    // the same orientation by GetCorrectLine.
                    XYZ unitDir1 = (lc1.Curve.GetEndPoint(0) - lc1.Curve.GetEndPoint(1)).Normalize(); //墙体线条方向
                    XYZ unitDir2 = (lc2.Curve.GetEndPoint(0) - lc2.Curve.GetEndPoint(1)).Normalize();

                    XYZ interSectionPoint = new XYZ();
                    // Intersects the walls' unbounded lines, so walls that only meet when extended
                    // still qualify; a false result is reported as parallel walls.
                    if (TgUtility.GetIntersectionForUnboundCurve(lc1.Curve, lc2.Curve, ref interSectionPoint, false)) //相交点
                    {
                        XYZ wall1Tip1 = new XYZ();
                        XYZ wall1Tip2 = new XYZ();
                        XYZ wall2Tip1 = new XYZ();
                        XYZ wall2Tip2 = new XYZ();

                        wall1Tip1 = TgUtility.GetWallStartPoint(wall1); //墙体起点
                        wall1Tip2 = TgUtility.GetWallEndPoint(wall1);   //墙体终点

                        wall2Tip1 = TgUtility.GetWallStartPoint(wall2); //墙体起点
                        wall2Tip2 = TgUtility.GetWallEndPoint(wall2);    //墙体终点

                        XYZ farWall1 = new XYZ();
                        XYZ juWall1 = new XYZ();
                        XYZ farWall2 = new XYZ();
                        XYZ juWall2 = new XYZ();

                        // The endpoint farther from the intersection is the end that is kept; the
                        // nearer end is the one cut back.
                        if (interSectionPoint.DistanceTo(wall1Tip1) > interSectionPoint.DistanceTo(wall1Tip2))
                        {
                            farWall1 = wall1Tip1;
                        }
                        else farWall1 = wall1Tip2;

                        if (interSectionPoint.DistanceTo(wall2Tip1) > interSectionPoint.DistanceTo(wall2Tip2))
                        {
                            farWall2 = wall2Tip1;
                        }
                        else farWall2 = wall2Tip2;


                        // Unit vectors pointing from each kept end toward the corner.
                        XYZ farForIntersect1 = (interSectionPoint - farWall1).Normalize(); //墙体线条方向
                        XYZ farForIntersect2 = (interSectionPoint - farWall2).Normalize();

                        // The angle between the two inward vectors equals the corner angle, so
                        // this is half the corner angle.
                        double oldAngle = farForIntersect1.AngleTo(farForIntersect2) / 2; //原来转角角度的一半
                        double dThick = TgUnit.CovertToAPI(Convert.ToDouble(TgWallCorGlobleVar.GbvsDistance1), doc);
                        // Tangent distance of a circle of radius dThick fitted into the corner:
                        // for a 90° corner and dThick = 1 ft, oldAngle = 45°, tan = 1, so each
                        // wall is cut 1 ft back from the intersection.
                        double dOffset = dThick / Math.Tan(oldAngle);

                        // Tangent points on each wall, measured back from the intersection toward
                        // the kept end.
                        juWall1 = interSectionPoint - farForIntersect1 * dOffset;//剪切后的位置
                        juWall2 = interSectionPoint - farForIntersect2 * dOffset;

                        // Sum of the two inward vectors, which points along the bisector away from
                        // the inside of the corner.
                        XYZ centerPoint = (farForIntersect1 + farForIntersect2).Normalize();
                        // Distance from the intersection to the fitted circle's centre; for the
                        // 90° example, 1 / sin 45° ≈ 1.4142 ft.
                        double radio = dThick / Math.Sin(oldAngle);
                        // Moving radio − dThick (≈ 0.4142 ft in the example) inward along the
                        // bisector gives the arc's midpoint nearest the corner, not its centre.
                        XYZ centerPointCir = interSectionPoint - centerPoint * (radio - dThick);

                        Line line1 = Line.CreateBound(farWall1, juWall1);
                        Line line2 = Line.CreateBound(farWall2, juWall2);
                        // Arc.Create(end0, end1, pointOnArc) passes through both tangent points
                        // and the midpoint, giving a fillet of radius dThick.
                        Curve curve = Arc.Create(juWall1, juWall2, centerPointCir);

                        WallType createWallType = wall1.WallType;
                        ElementId levelId = wall1.LevelId;

                        Transaction transaction = new Transaction(doc, "CreatWall");
                        TransactionStatus status = TransactionStatus.Error;
                        try
                        {
                            transaction.Start();

                            // Inserts must be read before the host walls are deleted, because
                            // deleting a wall removes its doors and windows.
                            getDoorAndWindowsInWall(wall1, doc);
                            getDoorAndWindowsInWall(wall2, doc);

                            // Reverses a new line when needed so it runs in the same direction as
                            // the wall it replaces.
                            GetCorrectLine(unitDir1, ref line1);
                            GetCorrectLine(unitDir2, ref line2);

                            doc.Delete(wall1.Id);
                            doc.Delete(wall2.Id);

                            // A curved wall recorded in GbvWall3, which GetRegionTwoWall sets for
                            // non-line walls, is removed along with the two originals.
                            if (TgWallCorGlobleVar.GbvWall3 != null)
                            {
                                doc.Delete(TgWallCorGlobleVar.GbvWall3.Id);
                            }

                            Wall wall1Ag = Wall.Create(doc, line1, levelId, false);
                            wall1Ag.WallType = createWallType;

                            Wall wall2Ag = Wall.Create(doc, line2, levelId, false);
                            wall2Ag.WallType = createWallType;

                            Wall wall3Ag = Wall.Create(doc, curve, levelId, false);
                            wall3Ag.WallType = createWallType;

                            // status stays Error if anything throws, which skips door and window
                            // re-placement below.
                            status = transaction.Commit();
                        }
                        catch (System.SystemException ex)
                        {
                            transaction.RollBack();
                        }
                        // Doors and windows are re-placed in a separate transaction, only once the
                        // new walls exist in the document.
                        if (status == TransactionStatus.Committed)
                        {
                            CreatDoorWindows(doc);
                            TgWallCorGlobleVar.GbvWallCornerDlg.Close();
                            return true;
                        }
                    }
                    else
                    {
                        // Reached when the unbounded lines do not intersect; the caller then shows
                        // the dialog again.
                        TaskDialog.Show("警告！", "两个墙是平行的，请重新选择！");
                        TgWallCorGlobleVar.GbvbCreat = false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Both vectors are start-minus-end, so a mismatch means the new line runs opposite to the
        /// original wall and its endpoints are swapped.
        /// </summary>
        private void GetCorrectLine(XYZ vector, ref Line lineNewWall)
        {
            XYZ vectorInter = (lineNewWall.GetEndPoint(0) - lineNewWall.GetEndPoint(1)).Normalize();
            if (!vector.IsAlmostEqualTo(vectorInter))
            {
                lineNewWall = Line.CreateBound(lineNewWall.GetEndPoint(1), lineNewWall.GetEndPoint(0));
            }
        }

        //创建直形墙阴角
        private bool CreatStraightWallCorner(Document doc)
        {
            // Same checks and flow as CreatArcWallCorner, but the corner is closed by a straight
            // segment instead of an arc.
            Wall wall1 = null;
            Wall wall2 = null;
            // Walls come from the references picked by PickUpTwoWall.
            GetWallInstance(ref wall1, ref wall2);

            if (wall1.Name != wall2.Name) //判断两个墙类型一样
            {
                TaskDialog.Show("警告！", "两个墙不是一个类型，请重新选择！");
                TgWallCorGlobleVar.GbvbCreat = false;
                return false;
            }

            if (wall1.UniqueId == wall2.UniqueId) //判断两个墙 不是同一个墙
            {
                TaskDialog.Show("警告！", "两个墙相同，请重新选择！");
                TgWallCorGlobleVar.GbvbCreat = false;
                return false;
            }

            if (wall1.IsValidObject && wall2.IsValidObject)
            {
                LocationCurve lc1 = wall1.Location as LocationCurve;
                LocationCurve lc2 = wall2.Location as LocationCurve;
                if (!(lc1.Curve is Line) || !(lc2.Curve is Line)) //判断两个墙都是直墙
                {
                    TaskDialog.Show("警告！", "请选择直墙！");
                    TgWallCorGlobleVar.GbvbCreat = false;
                    return false;
                }
                else
                {
                    XYZ unitDir1 = (lc1.Curve.GetEndPoint(0) - lc1.Curve.GetEndPoint(1)).Normalize(); //墙体线条方向
                    XYZ unitDir2 = (lc2.Curve.GetEndPoint(0) - lc2.Curve.GetEndPoint(1)).Normalize();

                    XYZ interSectionPoint = new XYZ();
                    if (TgUtility.GetIntersectionForUnboundCurve(lc1.Curve, lc2.Curve, ref interSectionPoint, false)) //相交点
                    {
                        XYZ wall1Tip1 = new XYZ();
                        XYZ wall1Tip2 = new XYZ();
                        XYZ wall2Tip1 = new XYZ();
                        XYZ wall2Tip2 = new XYZ();

                        wall1Tip1 = TgUtility.GetWallStartPoint(wall1); //墙体起点
                        wall1Tip2 = TgUtility.GetWallEndPoint(wall1);   //墙体终点

                        wall2Tip1 = TgUtility.GetWallStartPoint(wall2); //墙体起点
                        wall2Tip2 = TgUtility.GetWallEndPoint(wall2);    //墙体终点

                        XYZ farWall1 = new XYZ();
                        XYZ juWall1 = new XYZ();
                        XYZ farWall2 = new XYZ();
                        XYZ juWall2 = new XYZ();

                        if (interSectionPoint.DistanceTo(wall1Tip1) > interSectionPoint.DistanceTo(wall1Tip2))
                        {
                            farWall1 = wall1Tip1;
                        }
                        else farWall1 = wall1Tip2;

                        if (interSectionPoint.DistanceTo(wall2Tip1) > interSectionPoint.DistanceTo(wall2Tip2))
                        {
                            farWall2 = wall2Tip1;
                        }
                        else farWall2 = wall2Tip2;


                        XYZ farForIntersect1 = (interSectionPoint - farWall1).Normalize(); //墙体线条方向
                        XYZ farForIntersect2 = (interSectionPoint - farWall2).Normalize();

                        // Two independent cut distances: for example, 300 and 500 in the project's
                        // units cut wall1 300 and wall2 500 back from the intersection.
                        double dThick1 = TgUnit.CovertToAPI(Convert.ToDouble(TgWallCorGlobleVar.GbvsDistance1), doc); //距离1
                        double dThick2 = TgUnit.CovertToAPI(Convert.ToDouble(TgWallCorGlobleVar.GbvsDistance2), doc); //距离2
                        juWall1 = interSectionPoint - farForIntersect1 * dThick1;//剪切后的位置
                        juWall2 = interSectionPoint - farForIntersect2 * dThick2;



                        Line line1 = Line.CreateBound(farWall1, juWall1);
                        Line line2 = Line.CreateBound(farWall2, juWall2);
                        // The chamfer wall runs straight between the two cut points.
                        Line line3 = Line.CreateBound(juWall1, juWall2);


                        WallType createWallType = wall1.WallType;
                        ElementId levelId = wall1.LevelId;

                        Transaction transaction = new Transaction(doc, "CreatWall");
                        TransactionStatus status = TransactionStatus.Error;
                        try
                        {
                            transaction.Start();

                            // Recorded inside the transaction before deletion; if the transaction
                            // rolls back, the list is cleared again on the next Execute.
                            getDoorAndWindowsInWall(wall1, doc);
                            getDoorAndWindowsInWall(wall2, doc);

                            GetCorrectLine(unitDir1, ref line1);
                            GetCorrectLine(unitDir2, ref line2);

                            doc.Delete(wall1.Id);
                            doc.Delete(wall2.Id);

                            Wall wall1Ag = Wall.Create(doc, line1, levelId, false);
                            wall1Ag.WallType = createWallType;

                            Wall wall2Ag = Wall.Create(doc, line2, levelId, false);
                            wall2Ag.WallType = createWallType;

                            Wall wall3Ag = Wall.Create(doc, line3, levelId, false);
                            wall3Ag.WallType = createWallType;

                            status = transaction.Commit();
                        }
                        catch (System.SystemException ex)
                        {
                            transaction.RollBack();
                        }
                        // Only a committed transaction leads to door and window re-placement and
                        // to closing the dialog.
                        if (status == TransactionStatus.Committed)
                        {
                            CreatDoorWindows(doc);
                            TgWallCorGlobleVar.GbvWallCornerDlg.Close();
                            return true;
                        }
                    }
                    else
                    {
                        TaskDialog.Show("警告！", "两个墙是平行的，请重新选择！");
                        TgWallCorGlobleVar.GbvbCreat = false;
                    }
                }
            }
            return false;
        }


        //快捷键拾取两个图元
        private void PickUpTwoWall(UIDocument uiDoc)
        {

            // Cleared first so a cancelled pick cannot leave references from an earlier run in
            // place.
            TgWallCorGlobleVar.Gbvelement1 = null;
            TgWallCorGlobleVar.Gbvelement2 = null;
            try
            {
                Selection sel = uiDoc.Selection;
                ISelectionFilter selFilter = new TgSelectionFilter("墙");

                for (int i = 0; i < 2; i++)
                {
                    if (i == 0)
                    {
                        TgWallCorGlobleVar.Gbvelement1 = sel.PickObject(ObjectType.Element, selFilter, "请选择第一个墙：");
                    }
                    else
                    {
                        // Each pick is restricted by a TgSelectionFilter built with "墙".
                        TgWallCorGlobleVar.Gbvelement2 = sel.PickObject(ObjectType.Element, selFilter, "请选择第二个墙：");
                    }
                }
            }
            catch (Exception e)
            { }

            // Any exception, such as the user cancelling a pick, is swallowed above; success is
            // judged only by both references being set.
            if (TgWallCorGlobleVar.Gbvelement1 != null && TgWallCorGlobleVar.Gbvelement2 != null)
            {
                TgWallCorGlobleVar.GbvbCreat = true;
            }
            else TgWallCorGlobleVar.GbvbCreat = false;
        }

        //获取快捷键拾取两个图元
        private void RegionTwoWall(UIDocument uiDoc)
        {

            // Reset so that a cancel on either pick leaves GbvbCreat false below.
            TgWallCorGlobleVar.GbvWall1 = null;
            TgWallCorGlobleVar.GbvWall2 = null;
            try
            {
                Selection sel = uiDoc.Selection;
                ISelectionFilter selFilter = new TgSelectionFilter("墙");

                for (int i = 0; i < 2; i++)
                {
                    if (i == 0)
                    {
                        Reference elem = sel.PickObject(ObjectType.Element, selFilter, "请选择第一个墙：");
                        // Resolved to a Wall at once; elements that are not walls give null here.
                        TgWallCorGlobleVar.GbvWall1 = uiDoc.Document.GetElement(elem.ElementId) as Wall;
                    }
                    else
                    {
                        Reference elem = sel.PickObject(ObjectType.Element, selFilter, "请选择第二个墙：");
                        TgWallCorGlobleVar.GbvWall2 = uiDoc.Document.GetElement(elem.ElementId) as Wall;
                    }
                }
            }
            catch (Exception e)
            { }

            // Both walls must be present; if only the first pick succeeded, creation is still
            // refused.
            if (TgWallCorGlobleVar.GbvWall1 != null && TgWallCorGlobleVar.GbvWall2 != null)
            {
                TgWallCorGlobleVar.GbvbCreat = true;
            }
            else TgWallCorGlobleVar.GbvbCreat = false;
        }

        /// <summary>
        /// Splits picked elements into straight walls, which are returned in arWall, and a wall
        /// with a non-line location, which is stored in GbvWall3.
        /// </summary>
        private void GetRegionTwoWall(IList<Element> hasPickSome, ref List<Wall> arWall)
        {
            arWall.Clear();
            foreach (Element ele in hasPickSome)
            {
                if (ele is Wall)
                {
                    Wall wall = ele as Wall;
                    LocationCurve lc = wall.Location as LocationCurve;
                    bool bLine = lc.Curve is Line;
                    if (!bLine) //如果不是直墙
                    {
                        // With several curved walls, only the last one seen remains in GbvWall3.
                        TgWallCorGlobleVar.GbvWall3 = wall;
                    }
                    else
                        arWall.Add(wall);
                }
            }
        }

        /// <summary>
        /// Request name set through RequestCmd and read by Execute.
        /// </summary>
        private string m_sRequest = "";

        /// <summary>
        /// Door and window data shared between getDoorAndWindowsInWall, which fills it, and
        /// CreatDoorWindows, which re-places it; Execute clears it before each creation.
        /// </summary>
        List<TgDoorOrWindowData> arDoorAndWin = new List<TgDoorOrWindowData>();

        //获取原墙体上的门和窗数据
        private void getDoorAndWindowsInWall(Wall wallGet, Document doc)
        {

            // Collects every insert hosted by the wall, including openings, shadows and embedded
            // inserts; only doors and windows are kept below.
            IList<ElementId> insertIds = wallGet.FindInserts(true, true, true, true);

            foreach (var id in insertIds)
            {
                Element ele = doc.GetElement(id);
                // Only elements in the Doors or Windows categories that are FamilyInstances are
                // recorded.
                if (ele != null && (ele.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors
                                    || ele.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows))
                {
                    if (ele is FamilyInstance)
                    {
                        FamilyInstance instance = ele as FamilyInstance;
                        TgDoorOrWindowData getData = new TgDoorOrWindowData();
                        //获得插入点
                        LocationPoint locationPoint = instance.Location as LocationPoint;
                        getData.familySymbol = instance.Symbol;
                        getData.location = locationPoint.Point;
                        getData.dRotation = locationPoint.Rotation;
                        getData.bFacing = instance.FacingFlipped;
                        getData.bHand = instance.HandFlipped;

                        IndependentTag pIndependentTag = null;
                        // Tag text is saved so a matching tag can be recreated on the new
                        // instance.
                        getData.bHaveTag = TgWinDoor.WinDoorUtility.GetWinDoorTag(doc, instance, ref pIndependentTag);
                        if (getData.bHaveTag)
                        {
                            getData.sIndependentTag = pIndependentTag.TagText;
                        }
                        // Appended, so the data from both walls ends up in the same list.
                        arDoorAndWin.Add(getData);
                    }
                }
            }
        }

        //创建门和窗
        private void CreatDoorWindows(Document doc)
        {
            // Runs as its own transaction after the walls have been committed, so the new walls
            // can be found at the saved points.
            Transaction transaction = new Transaction(doc, "CreatWall");
            try
            {

                transaction.Start();
                foreach (TgDoorOrWindowData getData in arDoorAndWin)
                {
                    // Finds the new host by searching for walls at the insert's saved location;
                    // inserts with no wall at that point are skipped.
                    IList<Element> hostWalls = TgUtility.SelectElementsWithPoint(doc, getData.location, typeof(Wall));
                    if (hostWalls.Count != 0)
                    {
                        // The first wall found becomes the host.
                        FamilyInstance newInstance = doc.Create.NewFamilyInstance(getData.location, getData.familySymbol, hostWalls[0], Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                        // Flips are reapplied so the new instance faces the same way as the old
                        // one.
                        if (getData.bHand)
                        {
                            newInstance.flipHand();
                        }
                        if (getData.bFacing)
                        {
                            newInstance.flipFacing();
                        }
                        if (getData.bHaveTag)
                        {
                            TgUtility.AddWinDoorTag(doc, newInstance, getData.location, getData.sIndependentTag, false);
                        }
                    }
                }
                // Every insert is committed together in this one transaction.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                // A single failure rolls back all re-placed doors and windows, and the user is
                // told to add them by hand.
                transaction.RollBack();
                TaskDialog.Show("警告！", "原墙上的门窗未能放置到新墙上，请手动补充！" + ex.Message);
            }
        }
    }
}
