/*
 * Draws 2D column-section outlines as detail curves in a new drafting view of the family document
 * held by the TgJig base. The outline can be a rectangle, a circle or a regular polygon. A caller
 * first stores size, offsets, shape and rotation with CreatColumnJigFile. CreateJig then converts
 * these with TgUnit.CovertToAPI, divides them by the base's iScale, computes the outline points
 * and hands them to one of two helpers. Each helper opens its own transaction, creates a drafting
 * view at iScale and adds the curves, returning false when an exception is caught. The
 * document-changed handler refreshes the global application and document references that the unit
 * conversion reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Creation;
using Autodesk.Revit.Attributes;
using ValdeFen;

namespace SelmeZo
{
    /// <summary>
    /// Uses m_familyDocument, m_creationFamily and iScale from the TgJig base in both drawing
    /// helpers.
    /// </summary>
    public class TgColumnJig : TgJig
    {
        /// <summary>
        /// Rectangle width; for type 3 this value is instead rounded to the polygon's side count.
        /// </summary>
        private double dCurWidth;
        /// <summary>
        /// Rectangle depth, circle diameter, or for type 3 the distance from the centre to each
        /// vertex.
        /// </summary>
        private double dCurDepth;
        /// <summary>
        /// Before rotation, the outline's left edge (or its bounding box's left edge) is placed at
        /// minus this value.
        /// </summary>
        private double dCurLeft;
        /// <summary>
        /// Before rotation, the outline's top edge (or its bounding box's top edge) is placed at
        /// plus this value.
        /// </summary>
        private double dCurUp;
        private int iCurType = 1;
        /// <summary>
        /// Rotation in degrees about the outline's centre; case 1 of CreateJig overwrites this
        /// field with its value in radians.
        /// </summary>
        private double dCurAngle;

        public TgColumnJig()
            : base()
        {
        }
        /// <summary>
        /// 创建模型线Jig文件
        /// </summary>
        /// <param name="dWidth">宽度</param>
        /// <param name="dDepth">深度</param>
        /// <param name="iType">类型 1矩形 2圆形 3多边形</param>
        public void CreatColumnJigFile(double dWidth, double dDepth, double dLeft, double dUp, int iType, double dAngle = 0)
        {
            // Only stores the values; nothing is drawn until CreateJig reads them.
            dCurWidth = dWidth;
            dCurDepth = dDepth;
            dCurLeft = dLeft;
            dCurUp = dUp;
            iCurType = iType;
            dCurAngle = dAngle;
        }
        public override bool CreateJig()
        {
            // Every converted length is divided by iScale, the same value later set as the
            // drafting view's scale.
            double dRatio = iScale;

            // A type other than 1, 2 or 3 draws nothing, and CreateJig still returns true.
            switch (iCurType)
            {
                case 1:
                    double dCovertW = TgUnit.CovertToAPI(dCurWidth, GlobleVar.GbvDoc) / dRatio;
                    double dCovertDepth = TgUnit.CovertToAPI(dCurDepth, GlobleVar.GbvDoc) / dRatio;
                    // A centre x of W/2 - left puts the left edge at -left, and a centre y of up -
                    // D/2 puts the top edge at up. For example, W=400, D=600, left=0 and up=0 give
                    // a box spanning x 0..400 and y -600..0.
                    double dCovertLeft = TgUnit.CovertToAPI((dCurWidth / 2.0 - dCurLeft), GlobleVar.GbvDoc) / dRatio;
                    double dCovertUp = TgUnit.CovertToAPI(dCurUp - dCurDepth / 2.0, GlobleVar.GbvDoc) / dRatio;

                    // Each rectangle corner lies half a diagonal away from the centre.
                    double dLineLength = Math.Sqrt(Math.Pow(dCovertW, 2) + Math.Pow(dCovertDepth, 2)) / 2;
                    dCurAngle = (dCurAngle % 360) * Math.PI / 180;
                    // Example in converted units: W=4 and D=2 give a half diagonal of about 2.236
                    // and atan2 of about 63.43°. With no rotation, the four angles below are
                    // 153.43°, -26.57°, 206.57° and 26.57°, which give offsets (-2,1), (2,-1),
                    // (-2,-1) and (2,1), that is ±W/2 along x and ±D/2 along y.
                    double dABoringAngle = Math.Atan2(dCovertW, dCovertDepth);
                    double dAngle = 0;

                    dAngle = dABoringAngle + dCurAngle + Math.PI / 2.0;
                    double x = 0;
                    double y = 0;
                    x = Math.Cos(dAngle) * dLineLength;
                    y = Math.Sin(dAngle) * dLineLength;
                    // The offset is added after the polar step, so the rotation turns the outline
                    // about its own centre.
                    x = x + dCovertLeft;
                    y = y + dCovertUp;
                    XYZ ptUpRight = new XYZ(x, y, 0);

                    dAngle = -Math.PI / 2.0 + dABoringAngle + dCurAngle;
                    x = Math.Cos(dAngle) * dLineLength;
                    y = Math.Sin(dAngle) * dLineLength;
                    x = x + dCovertLeft;
                    y = y + dCovertUp;
                    XYZ ptUpLeft = new XYZ(x, y, 0);

                    dAngle = 3 * Math.PI / 2.0 - dABoringAngle + dCurAngle;
                    x = Math.Cos(dAngle) * dLineLength;
                    y = Math.Sin(dAngle) * dLineLength;
                    x = x + dCovertLeft;
                    y = y + dCovertUp;
                    XYZ ptDownLeft = new XYZ(x, y, 0);

                    dAngle = Math.PI / 2.0 - dABoringAngle + dCurAngle;
                    x = Math.Cos(dAngle) * dLineLength;
                    y = Math.Sin(dAngle) * dLineLength;
                    x = x + dCovertLeft;
                    y = y + dCovertUp;
                    XYZ ptDownRight = new XYZ(x, y, 0);

                    // The list order (-W/2,+D/2), (-,-), (+,-), (+,+) traces the perimeter
                    // counter-clockwise without crossing itself, because the helper joins
                    // neighbouring points and then closes last to first.
                    List<XYZ> lstXyz = new List<XYZ>();
                    lstXyz.Add(ptUpRight);
                    lstXyz.Add(ptDownLeft);
                    lstXyz.Add(ptUpLeft);
                    lstXyz.Add(ptDownRight);
               
                    if (!CreateRectangleColumn(lstXyz))
                        return false;

                    break;
                case 2:
                    // Only the depth is used, as the diameter; the width is ignored for circles.
                    double dCircleDiameter = TgUnit.CovertToAPI(dCurDepth, GlobleVar.GbvDoc) / dRatio;
                    double dCircleLeft = TgUnit.CovertToAPI(-dCurLeft, GlobleVar.GbvDoc) / dRatio;
                    double dCircleUp = TgUnit.CovertToAPI(dCurUp, GlobleVar.GbvDoc) / dRatio;

                    // With side d, GetJigPointCenter returns (left + d/2, up - d/2), so the circle
                    // touches x = left and y = up, matching the rectangle's placement rule.
                    if (!CreateCircleColumn(GetJigPointCenter(dCircleLeft, dCircleUp, dCircleDiameter), dCircleDiameter))
                        return false;
                    break;
                case 3:
                    double dPolygonDiameter = TgUnit.CovertToAPI(dCurDepth, GlobleVar.GbvDoc) / dRatio;
                    double dPolygonLeft = TgUnit.CovertToAPI(-dCurLeft, GlobleVar.GbvDoc) / dRatio;
                    double dPolygonUp = TgUnit.CovertToAPI(dCurUp, GlobleVar.GbvDoc) / dRatio;
                    XYZ ptPolyCenter = new XYZ(0, 0, 0);
                    // Passing twice the vertex radius places the centre so that the circumscribed
                    // circle's bounding box has its top-left corner at (left, up).
                    ptPolyCenter = GetJigPointCenter(dPolygonLeft, dPolygonUp, dPolygonDiameter * 2);

                    // Convert.ToInt32 rounds to the nearest integer, sending halves to the even
                    // neighbour.
                    int iPolygonSide = Convert.ToInt32(dCurWidth);
                    double dPolygonBoringAngle = 360.0 / Convert.ToDouble(iPolygonSide);
                    // The first edge's midpoint lies in the direction start + step/2 = 270°, so
                    // before rotation the first edge is horizontal at the bottom. For n=4 the step
                    // is 90° and the vertices are at 225°, 315°, 45° and 135°, an axis-aligned
                    // square; for n=6 they are at 240°, 300°, 0°, 60°, 120° and 180°.
                    double dPolygonAngle = (180.0 - dPolygonBoringAngle) / 2.0 + 180 + dCurAngle;
                    double dPolygonLineAngle = (dPolygonAngle % 360) * Math.PI / 180;
                    double dPolygonX = Math.Cos(dPolygonLineAngle) * dPolygonDiameter;
                    double dPolygonY = Math.Sin(dPolygonLineAngle) * dPolygonDiameter;
                    double dPolygonLineX = ptPolyCenter.X + dPolygonX;
                    double dPolygonLineY = ptPolyCenter.Y + dPolygonY;
                    XYZ ptPolygonLine = new XYZ(dPolygonLineX, dPolygonLineY, 0);

                    List<XYZ> lstPolyXyz = new List<XYZ>();
                    lstPolyXyz.Add(ptPolygonLine);

                    // This adds the remaining n-1 vertices so the list holds n points; the helper
                    // adds the closing edge.
                    for (int i = 0; i < iPolygonSide - 1; i++)
                    {
                        dPolygonAngle += dPolygonBoringAngle;
                        dPolygonLineAngle = (dPolygonAngle % 360) * Math.PI / 180;
                        dPolygonX = Math.Cos(dPolygonLineAngle) * dPolygonDiameter;
                        dPolygonY = Math.Sin(dPolygonLineAngle) * dPolygonDiameter;
                        dPolygonLineX = ptPolyCenter.X + dPolygonX;
                        dPolygonLineY = ptPolyCenter.Y + dPolygonY;
                        ptPolygonLine = new XYZ(dPolygonLineX, dPolygonLineY, 0);
                        lstPolyXyz.Add(ptPolygonLine);
                    }

                    if (!CreateRectangleColumn(lstPolyXyz))
                        return false;

                    break;
            }

            return true;
        }


        /// <summary>
        /// Used for both rectangles and polygons: it joins the points in list order into a closed
        /// loop of lines, then adds them as detail curves in a new drafting view. Each successful
        /// call leaves one more drafting view in the family document.
        /// </summary>
        private bool CreateRectangleColumn(List<XYZ> lstXYZ)
        {
            //CreateColumn 永久事务
            Transaction trans = new Transaction(m_familyDocument, "CreateColumn");
            // This outer handler covers exceptions of type SystemException thrown outside the
            // inner try, such as while building lines or setting failure options. These return
            // false before any transaction has started.
            try
            {
                CurveArray arrCurve = new CurveArray();
                for (int i = 0; i < lstXYZ.Count; i++)
                {
                    // The last point joins back to the first, which closes the outline.
                    if (i == lstXYZ.Count - 1)
                    {
                        arrCurve.Append(Line.CreateBound(lstXYZ[i], lstXYZ[0]));
                    }
                    else
                    {
                        arrCurve.Append(Line.CreateBound(lstXYZ[i], lstXYZ[i + 1]));
                    }
                    
                }
                //CreateColumn
                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                // TgWarningSwallower becomes this transaction's failures preprocessor, so failures
                // reported at commit are passed to it.
                failOpt.SetFailuresPreprocessor(new TgWarningSwallower());
                trans.SetFailureHandlingOptions(failOpt);

                try
                {
                    trans.Start();

                    #region 获取DrafingView类型
                    ViewFamilyType VFType = null;

                    FilteredElementCollector collFamily = new FilteredElementCollector(m_familyDocument);
                    IList<Element> elemsFamily = collFamily.OfClass(typeof(ViewFamilyType)).ToElements();
                    foreach (Element elem in elemsFamily)
                    {
                        ViewFamilyType VFTType = elem as ViewFamilyType;

                        // The first drafting view type found is used. If there is none, VFType
                        // stays null, the Id access throws, and the catch rolls back and returns
                        // false.
                        if (VFTType.ViewFamily == ViewFamily.Drafting)
                        {
                            VFType = VFTType; break;
                        }
                    }
                    #endregion

                    ViewDrafting draftview = ViewDrafting.Create(m_familyDocument, VFType.Id);
                    // The view scale matches the iScale divisor applied to every length in
                    // CreateJig.
                    draftview.Scale = iScale;

                    m_creationFamily.NewDetailCurveArray(draftview, arrCurve);

                    trans.Commit();
                }
                catch (Exception)
                {
                    // Rolling back also removes the drafting view if it was created, so a failure
                    // leaves no partial view behind.
                    trans.RollBack();
                    return false;
                }
            }
            catch (SystemException) { return false; }

            return true;
        }
        /// <summary>
        /// Works the same way as CreateRectangleColumn, but the curve array holds a single
        /// full-circle arc.
        /// </summary>
        private bool CreateCircleColumn(XYZ ptCenter, double dDiameter)
        {
            //CreateColumn 永久事务
            Transaction trans = new Transaction(m_familyDocument, "CreateColumn");
            try
            {
                /*CreateColumn*/
                CurveArray arrCurve = new CurveArray();
                XYZ ptXAxisEnd = new XYZ(1, 0, 0);
                XYZ ptYAxisEnd = new XYZ(0, 1, 0);
                // Radius is half the diameter, swept from 0 to 2π in the XY plane.
                Arc ArcG = Arc.Create(ptCenter, dDiameter / 2, 0, 2 * Math.PI, ptXAxisEnd, ptYAxisEnd);
                arrCurve.Append(ArcG);

                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                failOpt.SetFailuresPreprocessor(new TgWarningSwallower());
                trans.SetFailureHandlingOptions(failOpt);

                try
                {
                    trans.Start();

                    #region 获取DrafingView类型
                    ViewFamilyType VFType = null;

                    FilteredElementCollector collFamily = new FilteredElementCollector(m_familyDocument);
                    IList<Element> elemsFamily = collFamily.OfClass(typeof(ViewFamilyType)).ToElements();
                    foreach (Element elem in elemsFamily)
                    {
                        ViewFamilyType VFTType = elem as ViewFamilyType;

                        // This uses the same first-drafting-type lookup and the same behaviour
                        // when none is found as CreateRectangleColumn.
                        if (VFTType.ViewFamily == ViewFamily.Drafting)
                        {
                            VFType = VFTType; break;
                        }
                    }
                    #endregion

                    ViewDrafting draftview = ViewDrafting.Create(m_familyDocument, VFType.Id);
                    draftview.Scale = iScale;

                    m_creationFamily.NewDetailCurveArray(draftview, arrCurve);

                    trans.Commit();
                }
                catch (Exception)
                {
                    trans.RollBack();
                    return false;
                }
            }
            catch (SystemException) { return false; }

            return true;
        }
        /// <summary>
        /// Returns the centre of a square with side dDiameter whose upper-left corner is (dx, dy),
        /// that is (dx + d/2, dy - d/2). For example, (0, 0, 10) gives (5, -5).
        /// </summary>
        private XYZ GetJigPointCenter(double dx, double dy, double dDiameter)
        {
            XYZ ptUpLeft = new XYZ(dx, dy, 0);
            dx = dx + dDiameter;
            XYZ ptUpRight = new XYZ(dx, dy, 0);
            dx = dx - dDiameter;
            dy = dy - dDiameter;
            XYZ ptDownLeft = new XYZ(dx, dy, 0);
            dx = dx + dDiameter;
            XYZ ptDownRight = new XYZ(dx, dy, 0);
            XYZ ptCenter = new XYZ((ptUpLeft.X + ptUpRight.X) / 2, (ptUpLeft.Y + ptDownLeft.Y) / 2, 0);
            return ptCenter;
        }
        /// <summary>
        /// 更新全局变量
        /// </summary>
        public override void Tg_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            base.Tg_DocumentChanged(sender, e);
            Autodesk.Revit.ApplicationServices.Application application = sender as Autodesk.Revit.ApplicationServices.Application;
            // When the sender is not an Application, the globals are left unchanged.
            if (null != application)
            {
                UIApplication uiApp = new UIApplication(application);
                GlobleVar.GbvUIapp = uiApp;
                GlobleVar.GbvUIDoc = uiApp.ActiveUIDocument;
                // CreateJig's unit conversions read GbvDoc, so they follow the active document
                // after each change.
                GlobleVar.GbvDoc = uiApp.ActiveUIDocument.Document;
            }
        }
    }
}
