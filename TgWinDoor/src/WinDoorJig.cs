/*
 * Draws the placement guide into the jig's family document as detail curves in a new drafting
 * view. The guide is a closed rectangle of m_dWidth by m_dThick millimetres, centred on the
 * origin, converted to internal units and divided by the view scale iScale. On any exception the
 * transaction rolls back and CreateJig returns false.
 */
using System;
using Autodesk.Revit.DB;
using ValdeFen;

namespace TgWinDoor
{
    /// <summary>
    /// 门窗放置的引导: 临时族里画门窗宽 x 墙厚的矩形 (详图线, 按视图比例缩小), 放置点即插入点
    /// </summary>
    public class WinDoorJig : TgJig
    {
        public double m_dWidth = 1800;      // 门窗宽
        public double m_dThick = 240;       // 引导矩形的厚度 (常用墙厚)

        public override bool CreateJig()
        {
            // Example: a width of 1800 at scale 100 gives 900 mm converted to internal units, then
            // divided by 100.
            double dHalfW = TgUnit.CovertToAPI(m_dWidth / 2, GbvDoc) / iScale;
            double dHalfT = TgUnit.CovertToAPI(m_dThick / 2, GbvDoc) / iScale;
            XYZ[] pts = { new XYZ(-dHalfW, -dHalfT, 0), new XYZ(dHalfW, -dHalfT, 0), new XYZ(dHalfW, dHalfT, 0), new XYZ(-dHalfW, dHalfT, 0) };
            CurveArray curveArray = new CurveArray();
            for (int i = 0; i < pts.Length; i++)
            {
                // The modulo joins the last corner back to the first, closing the rectangle with
                // four lines.
                curveArray.Append(Line.CreateBound(pts[i], pts[(i + 1) % pts.Length]));
            }

            Transaction trans = new Transaction(m_familyDocument, "CreateWinDoor");
            FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
            failOpt.SetFailuresPreprocessor(new TgWarningSwallower());
            trans.SetFailureHandlingOptions(failOpt);
            try
            {
                trans.Start();
                //取绘图视图类型
                ViewFamilyType viewFamilyType = null;
                // Takes the first drafting view type found; if there is none, reading its Id
                // throws and the catch returns false.
                foreach (Element elem in new FilteredElementCollector(m_familyDocument).OfClass(typeof(ViewFamilyType)).ToElements())
                {
                    if ((elem as ViewFamilyType).ViewFamily == ViewFamily.Drafting)
                    {
                        viewFamilyType = elem as ViewFamilyType;
                        break;
                    }
                }
                ViewDrafting view = ViewDrafting.Create(m_familyDocument, viewFamilyType.Id);
                m_creationFamily.NewDetailCurveArray(view, curveArray);
                trans.Commit();
            }
            catch (Exception)
            {
                trans.RollBack();
                return false;
            }
            return true;
        }
    }
}
