/*
 * Runs the column commands that a dialog queues in RequestCmd from inside Revit's external-event
 * callback, and builds corner columns out of rectangular pieces. Execute first publishes the
 * current application, UI document and document to GlobleVar, which the command methods read, then
 * dispatches on RequestCmd. CornerColumn reuses the rectangular-column path. It overwrites the
 * rectangle interface globals with each piece's size, inserts one column per piece in its own
 * transaction, and then restores the saved globals.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace SelmeZo
{
    public partial class TgColumnRequestHandler
    {
        /// <summary>
        /// 外部事件入口：按对话框按键设置的请求命令执行插入、替换、拾取、删除操作，完成后刷新柱族库树
        /// </summary>
        public void Execute(UIApplication uiApp)
        {
            // The globals are refreshed on every call so the command methods act on whichever
            // document is active when the event fires.
            GlobleVar.GbvUIapp = uiApp;
            GlobleVar.GbvUIDoc = uiApp.ActiveUIDocument;
            GlobleVar.GbvDoc = uiApp.ActiveUIDocument.Document;
            switch (RequestCmd)
            {
                case "PointColumn": PointColumn(uiApp); break;
                case "LineColumn": LineColumn(); break;
                case "RegionColumn": RegionColumn(); break;
                case "ReplaceColumn": ReplaceColumn(); break;
                case "PickUpColumn": PickUpColumn(); break;
                case "DeleteColumn": DeleteColumn(); break;
                // An unknown or empty command leaves RequestCmd as it is and skips the tree
                // refresh.
                default: return;
            }
            // Clearing the command after a handled request means a later Raise with no new command
            // falls to the default branch.
            RequestCmd = "";
            InitTreeControl();
        }

        /// <summary>
        /// 角柱：按墙角柱几何的各块（核心与各肢，均为矩形）插入矩形柱，柱高与材质取标准柱对话框的设置
        /// </summary>
        public bool CornerColumn(CornerWallColumnGeometry geometry)
        {
            //借用矩形界面的数据，完成后恢复
            int iInterface = GlobleVar.GbvCurInterface;
            // Saved as strings so the exact text of the rectangle interface is put back at the
            // end.
            string[] arRect = { GlobleVar.GbvRectWidth, GlobleVar.GbvRectDepth, GlobleVar.GbvRectWidthLeft, GlobleVar.GbvRectDepthUp };
            bool bIfSucess = true;
            // Interface 1 is the rectangular column, so GetInterfaceData reads the four rectangle
            // values set below.
            GlobleVar.GbvCurInterface = 1;
            foreach (CornerWallColumnGeometry.Piece piece in geometry.GetPieces())
            {
                GlobleVar.GbvRectWidth = Math.Round(piece.dWidth).ToString();
                GlobleVar.GbvRectDepth = Math.Round(piece.dDepth).ToString();
                // Offsets are half the rounded size, so the piece is centred: width 240.4 rounds
                // to 240 and gives a left offset of 120, while an odd 245 gives 122.5. Math.Round
                // rounds halves to even, so 240.5 also gives 240.
                GlobleVar.GbvRectWidthLeft = (Math.Round(piece.dWidth) / 2).ToString();
                GlobleVar.GbvRectDepthUp = (Math.Round(piece.dDepth) / 2).ToString();
                GetInterfaceData();
                FamilySymbol familytype = null;
                if (ConfirmInsertColumnInstance(ref familytype) != 1)
                {
                    bIfSucess = false;
                    break;
                }
                // The angle is set before AddInstance places the piece at ptCenter.
                m_dAngle = piece.dAngle;
                // Each piece commits separately, so pieces inserted before a failure stay in the
                // document.
                Transaction trans = new Transaction(GlobleVar.GbvDoc, "CreatColumn");
                trans.Start();
                if (AddInstance(familytype, piece.ptCenter))
                    trans.Commit();
                else
                {
                    trans.RollBack();
                    bIfSucess = false;
                    break;
                }
            }
            // Reached whether the loop finishes or breaks, so the borrowed rectangle settings are
            // restored after a failure too.
            GlobleVar.GbvCurInterface = iInterface;
            GlobleVar.GbvRectWidth = arRect[0];
            GlobleVar.GbvRectDepth = arRect[1];
            GlobleVar.GbvRectWidthLeft = arRect[2];
            GlobleVar.GbvRectDepthUp = arRect[3];
            return bIfSucess;
        }
    }
}
