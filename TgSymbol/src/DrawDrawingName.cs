/*
 * Places drawing-title annotations in the active Revit view. It first ensures the text types exist
 * and that a suitable view is active. It then keeps asking the user for points until they cancel.
 * At each point it lays out a title text, an optional scale text and one or two underlines in
 * view-local coordinates. It maps them onto the picked point and commits them in their own
 * transaction. The settings come from the shared GLOBAL_DRAWINGNAME state, which a modeless dialog
 * stays open alongside.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Diagnostics;
using System.Windows.Forms;
using System;
using ValdeFen;

namespace TgSymbol
{
    /// <summary>
    /// Manual transaction mode is required because Execute opens and commits its own transactions,
    /// one per placed title.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class DrawDrawingName : IExternalCommand
    {
        /// <summary>
        /// Returns Failed only when the view check is refused. Cancelling the point pick or failing
        /// to prepare a text type ends the loop and still returns Succeeded.
        /// </summary>
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            // The active UI document is stored globally so the modeless dialog and helper code
            // share the same document.
            GLOBAL_DRAWINGNAME.m_UiDoc = cmdData.Application.ActiveUIDocument;
            DrawingNameData tDlgData = GLOBAL_DRAWINGNAME.m_DlgData;

            //创建天正文字类型
            Transaction createTransac = new Transaction(GLOBAL_DRAWINGNAME.m_UiDoc.Document);
            createTransac.Start("创建天正文字样式");
            try
            {
                TgUtility.CreateTgTextType(GLOBAL_DRAWINGNAME.m_UiDoc.Document);
                // A failure here is reported and rolled back, but the command carries on to the
                // view check rather than stopping.
                createTransac.Commit();
            }
            catch (Exception)
            {
                TaskDialog.Show("创建文字样式出错", "创建天正文字样式时出错。");
                createTransac.RollBack();
            }

            //检测是否为图纸视图，如果当前视图不是图纸视图弹出视图选择对话框
            if (!TgUtility.JudgeCurrentView(GLOBAL_DRAWINGNAME.m_UiDoc.Document))
            {
                // Only shown when the view check fails; anything other than OK aborts the whole
                // command.
                TgViewDlg selViewDlg = new TgViewDlg(GLOBAL_DRAWINGNAME.m_UiDoc, GLOBAL_DRAWINGNAME.m_UiDoc.Document);
                selViewDlg.ShowDialog(
                    new TgRevitWindowHandle(Process.GetCurrentProcess().MainWindowHandle));
                DialogResult dlgResult = selViewDlg.DialogResult;
                if (dlgResult != DialogResult.OK)
                {
                    TaskDialog.Show("警告！", "当前视图不能执行该操作!");
                    return Result.Failed;
                }
            }

            //非模态窗体
            DrawingNameDlg nameDlg = new DrawingNameDlg(cmdData.Application);
            // Keeps a reference to the dialog in the shared data, and the dialog reopens at its
            // saved location.
            tDlgData.m_DrawingNameFrom = nameDlg;//保存对话框窗体的引用
            nameDlg.Location = GLOBAL_DRAWINGNAME.m_DlgData.m_DlgLocation;
            nameDlg.Show(new TgRevitWindowHandle(Process.GetCurrentProcess().MainWindowHandle));
            
            Autodesk.Revit.UI.Selection.Selection selection = GLOBAL_DRAWINGNAME.m_UiDoc.Selection;

            XYZ selPoint = null;
            
            // Each pass places one title; the loop ends only by a break, chiefly when the user
            // presses Esc during PickPoint.
            while (true)
            {
                #region 获取插入点
                try
                {
                    //获取插入点
                    selPoint = selection.PickPoint("请选择插入点:");
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    break;
                }
                #endregion

                //画图纸
                createTransac.Start("新增图名标注");
                Autodesk.Revit.DB.View curView = GLOBAL_DRAWINGNAME.m_UiDoc.Document.ActiveView;

                TextNoteType nameTextType = null;
                TextNoteType scaleTextType = null;

                // Both text types must resolve before anything is created; otherwise the open
                // transaction is rolled back and placement stops.
                if (!DRAWINGNAME_UTIL.PrepareTextNoteType(GLOBAL_DRAWINGNAME.m_UiDoc.Document, tDlgData.m_strNameType, ref nameTextType))
                {
                    createTransac.RollBack();
                    break;
                }
                if (!DRAWINGNAME_UTIL.PrepareTextNoteType(GLOBAL_DRAWINGNAME.m_UiDoc.Document, tDlgData.m_strScaleType, ref scaleTextType))
                {
                    createTransac.RollBack();
                    break;
                }

                // TEXT_SIZE is multiplied by the view scale to get the size in model units. For
                // example, a size of 0.01 at scale 100 gives 1.0. With a width factor of 0.7,
                // heightNameScale becomes 0.7.
                double textNameSize = nameTextType.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble() * curView.Scale;
                double textNameWidthScale = nameTextType.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).AsDouble();
                double heightNameScale = textNameSize * textNameWidthScale; 
                // Byte count rather than character count, so in the GBK code page each Chinese
                // character counts twice and the wider glyphs get more room.
                int nameTextLen = System.Text.Encoding.GetEncoding(936).GetBytes(tDlgData.m_strName).Length; 
                // Tracing the numbers above for a name of two Chinese and two Latin characters
                // gives 6 bytes, so the length is 6 × 0.7 / 1.7 ≈ 2.47.
                double nameTextLength = nameTextLen*heightNameScale / 1.7; //图名的长度，其中1.7为Romans文字倾斜度的校正系数

                double textScaleSize = scaleTextType.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble() * curView.Scale;
                double textScaleWidthScale = scaleTextType.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).AsDouble();
                double heightScaleScale = textScaleSize * textScaleWidthScale; 
                int scaleTextLen =  System.Text.Encoding.GetEncoding(936).GetBytes(tDlgData.m_strScale).Length;
                double scaleTextLength = scaleTextLen * heightScaleScale / 1.7; //比例的长度，其中1.7为Romans文字倾斜度的校正系数


                XYZ namePosPoint = null;
                XYZ scalePosPoint = null;

                //确定文字插入点
                double dist = 1.2;

                // The smaller text is raised by half the size difference so both texts line up.
                // For name size 1.0 and scale size 1.5 at view scale 100, the name sits at Y = 1.2
                // + 0.25 and the scale text at Y = 1.2. The scale text always starts one
                // heightNameScale past the end of the name.
                if (textNameSize < textScaleSize)
                {
                    namePosPoint = new XYZ(XYZ.Zero.X, XYZ.Zero.Y + dist * curView.Scale/100 + Math.Abs(textNameSize - textScaleSize) / 2, XYZ.Zero.Z);
                    scalePosPoint = new XYZ(XYZ.Zero.X + nameTextLength + heightNameScale, XYZ.Zero.Y + dist * curView.Scale/100, XYZ.Zero.Z);
                }
                else
                {
                    namePosPoint = new XYZ(XYZ.Zero.X, XYZ.Zero.Y + dist * curView.Scale/100, XYZ.Zero.Z);
                    scalePosPoint = new XYZ(XYZ.Zero.X + nameTextLength + heightNameScale, XYZ.Zero.Y + dist * curView.Scale/100 + Math.Abs(textScaleSize - textNameSize) / 2, XYZ.Zero.Z);
                }
               
                if (null == scalePosPoint)
                {
                    break;
                }

                //下划线起点和终点
                double tdrawinglen = nameTextLength + heightNameScale;
                // The underline spans the scale text as well only when a scale is shown and the GB
                // style is off.
                if (!tDlgData.m_bNoScale && !tDlgData.m_bIsGB)
                {
                    tdrawinglen = nameTextLength + scaleTextLength + heightNameScale;
                }

                // The two underline offsets scale with the view, so at scale 100 they sit 0.2 and
                // 0.4 units below the origin.
                XYZ underlineStart = new XYZ(XYZ.Zero.X, (XYZ.Zero.Y - 0.2 * curView.Scale/100), XYZ.Zero.Z);
                XYZ underlineEnd = new XYZ(XYZ.Zero.X + tdrawinglen, (XYZ.Zero.Y - 0.2 * curView.Scale/100), XYZ.Zero.Z);

                XYZ underlineMinStart = new XYZ(XYZ.Zero.X, (XYZ.Zero.Y - 0.4 * curView.Scale/100), XYZ.Zero.Z);
                XYZ underlineMinEnd = new XYZ(XYZ.Zero.X + tdrawinglen, (XYZ.Zero.Y - 0.4 * curView.Scale/100), XYZ.Zero.Z);

                // The transform maps the local layout onto the view plane. Local X follows the
                // view's right direction, local Y its up direction, and the origin is the picked
                // point.
                Transform translation = Transform.Identity;
                translation.Origin = selPoint;
                translation.BasisX = curView.RightDirection;
                translation.BasisY = curView.UpDirection;
                translation.BasisZ = -curView.ViewDirection;

                namePosPoint = DRAWINGNAME_UTIL.TransformPoint(namePosPoint, translation);
                scalePosPoint = DRAWINGNAME_UTIL.TransformPoint(scalePosPoint, translation);

                underlineStart = DRAWINGNAME_UTIL.TransformPoint(underlineStart, translation);
                underlineEnd = DRAWINGNAME_UTIL.TransformPoint(underlineEnd, translation);
                underlineMinStart = DRAWINGNAME_UTIL.TransformPoint(underlineMinStart, translation);
                underlineMinEnd = DRAWINGNAME_UTIL.TransformPoint(underlineMinEnd, translation);

                double widthScale = 1; //字宽
                XYZ horizontalVector = new XYZ(1.0, 0, 0);//字体方向
                XYZ verticalvector = new XYZ(0.0, 1.0, 0);//字体方向
                TextNote curNameText = null;
                TextNote curScaleText = null;

                // The note is created with twice the estimated length as its width and then
                // narrowed to the estimate before the prepared type is applied.
                curNameText = GLOBAL_DRAWINGNAME.m_UiDoc.Document.Create.NewTextNote(curView, namePosPoint, horizontalVector, verticalvector, nameTextLength * 2, TextAlignFlags.TEF_ALIGN_TOP, tDlgData.m_strName);
                curNameText.Width = nameTextLength * widthScale;
                curNameText.TextNoteType = nameTextType;
                //创建图纸比例
                if (!tDlgData.m_bNoScale)
                {
                    curScaleText = GLOBAL_DRAWINGNAME.m_UiDoc.Document.Create.NewTextNote(curView, scalePosPoint, horizontalVector, verticalvector, scaleTextLength * 2, TextAlignFlags.TEF_ALIGN_TOP, tDlgData.m_strScale);
                    curScaleText.Width = scaleTextLength * widthScale;
                    curScaleText.TextNoteType = scaleTextType;
                }

                // GB style draws a single underline with the true flag; the other style adds a
                // second, lower line drawn with the false flag.
                if (tDlgData.m_bIsGB)
                {
                    DRAWINGNAME_UTIL.DrawLine(GLOBAL_DRAWINGNAME.m_UiDoc.Document, underlineStart, underlineEnd, true);
                }
                else
                {
                    DRAWINGNAME_UTIL.DrawLine(GLOBAL_DRAWINGNAME.m_UiDoc.Document, underlineStart, underlineEnd, true);
                    DRAWINGNAME_UTIL.DrawLine(GLOBAL_DRAWINGNAME.m_UiDoc.Document, underlineMinStart, underlineMinEnd, false);
                }
                        

                // Each title is committed separately, so titles already placed survive a later
                // cancel or failure.
                createTransac.Commit();
            }

            // The modeless dialog is closed on every exit from the loop.
            nameDlg.Close();

            return Result.Succeeded;
        }
    }
}
