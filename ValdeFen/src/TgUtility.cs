/*
 * Static helpers for a Revit add-in: geometry tests and transforms on lines, arcs and points,
 * pixel-to-model mapping for a view window, lookups and creation of grid, dimension, text, line
 * pattern and material types, parameter get/set overloads, and posting Esc keystrokes or Revit
 * commands. Type creation follows one pattern: scan the document for existing types by name, then
 * duplicate a type from that scan as a template and rewrite its parameters. Methods that change
 * the document without opening a transaction, such as the rotate, create and set helpers, rely on
 * one the caller has open; ModifyColor and PostRevitCommand open their own. The shared static
 * state is a timer plus a window handle for a delayed Esc, and the IsFirstReadIni flag that gates
 * ModifyColor, which reads colours through ReadIniFile, GetColor and CovertInt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;
using System.Drawing;
using System.Collections;
using System.Text.RegularExpressions;

namespace ValdeFen
{
    public static partial class TgUtility
    {

        /// <summary>
        /// Tolerance shared by doubleEquals and IsPtInLine; being a float, 1E-6f widens to a double
        /// a hair below 1e-6, which only matters for differences right at the boundary.
        /// </summary>
        public const float DOUBLE_PRECISION = 1E-6f;                                                                                  //  双浮点型精度

        /// <summary>
        /// Win32 ini reader used by ReadIniFile: it copies the value of key in section into retVal,
        /// at most size characters, and falls back to def when the key is absent; every call here
        /// passes "" as def.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(String section, String key, String def, StringBuilder retVal,
           int size, String filePath);

        //post message to other thread
        [DllImport("USER32.DLL")]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);
        //发送消息  返回整数
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, uint Msg, uint wParam, uint lParam);
        /// <summary>
        /// Second binding to the same user32 entry point, so that a string can be passed as lParam
        /// instead of a number.
        /// </summary>
        [DllImport("USER32.DLL", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, uint uMsg, int wParam, string lParam);
        /// <summary>
        /// The SetForegroundWindow function puts the thread that created the specified window into the foreground and activates the window. 
        /// Keyboard input is directed to the window, and various visual cues are changed for the user. The system assigns a slightly higher 
        /// priority to the thread that created the foreground window than it does to other threads. 
        /// </summary>
        /// <param name="hWnd">[in] Handle to the window that should be activated and brought to the foreground. </param>
        /// <returns>If the window was brought to the foreground, the return value is true.
        /// If the window was not brought to the foreground, the return value is false.</returns>
        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// The GetWindowRect function retrieves the dimensions of the bounding rectangle of the specified window. 
        /// The dimensions are given in screen coordinates that are relative to the upper-left corner of the screen.
        /// </summary>
        /// <param name="hWnd">[in] Handle to the window. </param>
        /// <param name="rect">[out] Pointer to a Rect structure that receives the screen coordinates of the upper-left 
        /// and lower-right corners of the window.</param>
        /// <returns>If the function succeeds, the return value is nonzero. If the function fails, the return value is zero.</returns>
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern bool GetWindowRect(IntPtr hWnd, ref Rect rect);

        /* 输入信息
         * element元素，RohWinDoor为入口点，dAngle角度
         * 将元素旋转dAngle度*/
        public static void RotateElement(Document document, Element element, XYZ point, double dAngle)
        {
            // The rotation axis is a vertical line through the point's X and Y, with Z fixed at 0
            // and 1, so the point's own Z is ignored and only the axis position and direction
            // matter.
            XYZ rohWinDoor1 = new XYZ(point.X, point.Y, 0);
            XYZ rohWinDoor2 = new XYZ(point.X, point.Y, 1);
            Line axisWinDoor = Autodesk.Revit.DB.Line.CreateBound(rohWinDoor1, rohWinDoor2);
            // Degrees are reduced modulo 360 and converted to radians. C# % keeps the sign, so 450
            // becomes 90 and then π/2, while -90 stays -90 and becomes -π/2.
            double dAngle1 = dAngle % 360;
            dAngle1 = dAngle1 * Math.PI / 180;
            // This changes the document, so the caller must already have a transaction open.
            ElementTransformUtils.RotateElement(document,element.Id, axisWinDoor, dAngle1);
        }

        /* 输入信息
         * document文件，element元素集合，RohWinDoor入口点，dAngle角度
         * 将元素集合绕RohWinDoor起始点旋转dAngle度 */
        public static void RotateElements(Document document, ICollection<ElementId> elements, XYZ point, double dAngle)
        {
            // Same axis and angle handling as RotateElement, applied to all ids in one call so
            // they turn as a group about a single axis.
            XYZ rohWinDoor1 = new XYZ(point.X, point.Y, 0);
            XYZ rohWinDoor2 = new XYZ(point.X, point.Y, 1);
            Line axisWinDoor = Autodesk.Revit.DB.Line.CreateBound(rohWinDoor1, rohWinDoor2);
            double dAngle1 = dAngle % 360;
            dAngle1 = dAngle1 * Math.PI / 180;
            ElementTransformUtils.RotateElements(document,elements, axisWinDoor, dAngle1);
        }

        /* 输入信息
         * graphics图形学，Img图形，Rectx填充x坐标，Recty填充y坐标，RectWidth填充宽，RectHeight填充高
         * Imgx图像x坐标，Imgy图像y坐标，ImgWidth图像宽，ImgHeight图像高
         * 画图片到相应图形学上去*/
        public static void FillRegionImage(ref Graphics g, Image Img, int Rectx, int Recty, int RectWidth, int RectHeight, int Imgx, int Imgy, int ImgWidth, int ImgHeight)
        {
            // DrawImage scales the source rectangle (Imgx, Imgy, ImgWidth, ImgHeight), measured in
            // pixels as set by u, into rect; a 100x50 source drawn into a 200x100 rect is doubled
            // in both directions.
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(Rectx, Recty, RectWidth, RectHeight);//矩形元素
            GraphicsUnit u = GraphicsUnit.Pixel;//图片大小的像素绘制         
            g.DrawImage(Img, rect, Imgx, Imgy, ImgWidth, ImgHeight, u);//画图

        }

        /* 输入信息
         * graphics图形学，color颜色，WinDoorWidth/WinDoorHeight填充框宽高
         * 画单色的图*/
        public static void FillRegionColor(ref Graphics g, System.Drawing.Color color, int x , int y ,  int Width , int Height)
        {
            // The brush and region are GDI+ objects and are disposed right after the fill; the
            // Graphics belongs to the caller and stays open.
            Region r = new Region(new System.Drawing.Rectangle(x, y, Width, Height));
            SolidBrush b = new SolidBrush(color);
            g.FillRegion(b, r);
            b.Dispose();
            r.Dispose();
        }

        /* 输入信息
         * line直线，dElev标高
         * 将直线设置到指定的标高上去*/
        public static Line SetLineLocationIntoCurLevel(Line line, double dElev) //标高
        {
            Line lne = null;
            // A null input gives null instead of an exception; bound and unbound lines are then
            // handled apart because an unbound line has no end points.
            if (line == null)
            {
                return null;
            }
            if (line.IsBound)
            {
                // Only Z is replaced: (1,2,5)-(4,6,5) with dElev 0 becomes (1,2,0)-(4,6,0). A
                // vertical line flattens to two equal points, which Line.CreateBound rejects with
                // an exception.
                XYZ point1 = new XYZ(line.GetEndPoint(0).X, line.GetEndPoint(0).Y, dElev);
                XYZ point2 = new XYZ(line.GetEndPoint(1).X, line.GetEndPoint(1).Y, dElev);
                lne = Line.CreateBound(point1, point2);
            }
            else
            {
                // The origin moves to the elevation but Direction is kept as it is, so an unbound
                // line whose direction has a Z component stays sloped after the move.
                XYZ point1 = new XYZ(line.Origin.X, line.Origin.Y, dElev);
                lne = Line.CreateUnbound(point1, line.Direction);
            }
            return lne;
        }

        /* 输入信息
         * Curve1与Curve2是曲线
         * point返回交点
         * 输出信息
         * true表示来有交点，false表示两条曲线平行没有交点，返回交点图元为拉伸后衣元素的空间线*/
        public static bool GetIntersectionForCurve(Curve Curve1, Curve Curve2, ref XYZ point) //point 返回交点
        {
            IntersectionResultArray results;
            // Intersect reports how the curves relate and fills results with the contact points;
            // any result other than Disjoint, overlap included, counts as an intersection here.
            SetComparisonResult re = Curve1.Intersect(Curve2, out results);
            if (re != SetComparisonResult.Disjoint)
            {
                // Only the first reported point is returned; when a line crosses an arc twice the
                // second point is dropped, and which one comes first is Revit's order.
                point = results[0].XYZPoint;
                return true;
            }
            return false;//平行
        }

        /* 输入信息
         * Curve1与Curve2是曲线，若Curve1为无界曲线bLine1Bound赋值为true
         * point返回交点
         * 输出信息
         * true表示来有交点，false表示两条曲线平行没有交点，返回交点图元为拉伸后衣元素的空间线*/
        public static bool GetIntersectionForUnboundCurve(Curve Curve1, Curve Curve2, ref XYZ point, bool bLine1Bound=false) //point 返回交点
        {
            // A bound Curve1 is replaced by the unbound line through its two end points unless
            // bLine1Bound is true, in which case Curve1 is used as given. For an arc this means
            // the line through its ends, not the arc.
            if (Curve1.IsBound && !bLine1Bound)
            {
                Line lne = Line.CreateBound(Curve1.GetEndPoint(0), Curve1.GetEndPoint(1));
                lne.MakeUnbound();
                Curve1 = lne;
            }

            // A bound Curve2 is always extended the same way, so segments that would meet only
            // beyond their ends, such as (0,0)-(1,0) and (5,1)-(5,2), now meet at (5,0).
            if (Curve2.IsBound)
            {
                Line lne = Line.CreateBound(Curve2.GetEndPoint(0), Curve2.GetEndPoint(1));
                lne.MakeUnbound();
                Curve2 = lne;
            }

            // point is written only when the extended curves are not disjoint; parallel lines
            // leave point unchanged and give false.
            return GetIntersectionForCurve(Curve1, Curve2, ref point);
        }

        /* 输入信息
         * dNum数值，iRetain保留位数
         * 输出信息
         * 数值按以iRetain保留位数为结尾的字符串*/
        public static string GetStrByNumRetainHalf(double dNum, int iRetain = 1)
        {
            // Builds a fixed-point format string such as "f1" from iRetain; it is used only when
            // the number sits on a half.
            string sTemp = "f" + Convert.ToString(iRetain);
            string sCount = "";
            // Convert.ToInt32 rounds halves to even, so the gap to it is 0.5 only for values
            // ending in .5. Traces: 2.5 rounds to 2, gap 0.5, result "2.5"; 3.5 rounds to 4, gap
            // 0.5, result "3.5"; 2.3 gives "2"; 2.7 gives "3". Values outside the int range throw
            // OverflowException.
            if (Math.Abs(Math.Abs(dNum - System.Convert.ToInt32(dNum)) - 0.5) < 0.0001)
            {
                sCount = dNum.ToString(sTemp);
            }
            else
            {
                sCount = System.Convert.ToString(System.Convert.ToInt32(dNum));
            }
            return sCount;
        }

        /* 获得文件的实填充图案 */
        public static void SetFillPattern(Document document, ref Material material)
        {
            //遍历模型图案
            FilteredElementCollector collector = new FilteredElementCollector(document);
            // The first solid fill pattern the collector returns is assigned, used for both cut
            // and surface.
            ICollection<ElementId> ids = collector.OfClass(typeof(FillPatternElement)).ToElementIds();
            // If the document has no solid fill pattern the loop ends without touching material,
            // so its existing pattern ids are kept.
            foreach (ElementId id in ids)
            {
                string strId = id.ToString();
                Element pFElem = document.GetElement(id);
                FillPatternElement fillElem = pFElem as FillPatternElement;
                if (fillElem == null || !fillElem.GetFillPattern().IsSolidFill)
                {
                    continue;
                }
                material.CutPatternId = id;
                material.SurfacePatternId = id;
                break;
            }
        }

        /// <summary>
        /// Appends one preview bitmap per filled region type, sized iWidth x iHeight, to arImg
        /// without clearing it first, so two calls double the list; disposing the bitmaps is left
        /// to the caller.
        /// </summary>
        public static void GetFillPatternImage(Document document, ref ArrayList arImg, int iWidth, int iHeight)
        {
            //遍历模型图案
            FilteredElementCollector collector = new FilteredElementCollector(document);
            ICollection<Element> ids = collector.OfClass(typeof(FilledRegionType)).ToElements();
            Size size = new Size(iWidth, iHeight);

            foreach (FilledRegionType pFElem in ids)
            {
                string strName = pFElem.Name;
                // An ArgumentException from GetPreviewImage skips only that type, while other
                // exceptions still propagate; null previews are also left out, so arImg can gain
                // fewer images than there are types.
                try//捕捉ToImage的异常
                {
                    System.Drawing.Bitmap bt = pFElem.GetPreviewImage(size);
                    if (bt != null)
                    {
                        arImg.Add(bt);
                    }
                }
                catch (Autodesk.Revit.Exceptions.ArgumentException)
                { }
            }
        }

        //获得字符串显示长度（返回显示像素长度）
        public static int GetTextShowLength(string value, float fontsize, Control control, bool bUseFloat = true)
        {
            // With bUseFloat a new font at fontsize points is built; otherwise the control's own
            // font is used and fontsize has no effect.
            System.Drawing.Font font = null;
            if (bUseFloat)
                font = new System.Drawing.Font("宋体", fontsize, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            else
                font = control.Font;
            // MeasureString gives a float width in pixels on the control's Graphics, and the cast
            // truncates it, so 57.9 becomes 57.
            int length = (int)control.CreateGraphics().MeasureString(value, font).Width;
            return length;
        }

        /* 获得程序集所在目录的上一级目录 */
        public static string GetTgRevitPath()
        {
            // The assembly's file path gives its folder, and cutting at the last separator drops
            // one more level: an assembly at A\B\C\tool.dll gives A\B\C and then A\B. A folder
            // path without a separator would make LastIndexOf return -1 and Substring throw.
            string path = Assembly.GetExecutingAssembly().Location;
            path = Path.GetDirectoryName(path);
            int last = path.LastIndexOf(Path.DirectorySeparatorChar);
            path = path.Substring(0, last);
            return path;
        }

        public static string GetTgFamilyPath()
        {
            // Returns the "family" subfolder beside the assembly, so A\B\C\tool.dll gives
            // A\B\C\family; the folder is not checked for existence. CreateTgGridFamily and
            // ReadIniFile build their paths from this result.
            string path = Assembly.GetExecutingAssembly().Location;
            path = Path.GetDirectoryName(path);
            path += "\\family";
            return path;
        }

        public static string GetRevitVersion()
        {
            string retStr = "";
            return retStr;
        }

        //获取墙起始点
        public static XYZ GetWallStartPoint(Wall wall)
        {
            // The default XYZ() is the origin, which is returned when the wall's Location is not a
            // LocationCurve; a caller cannot tell that case from a wall that really starts at the
            // origin.
            XYZ point = new XYZ();

            //获得外墙中心线的坐标
            Location location = wall.Location;
            LocationCurve curve = location as LocationCurve;
            if (curve != null)
            {
                // End 0 of the location line is taken as the wall's start; GetWallEndPoint reads
                // end 1 in the same way.
                point = curve.Curve.GetEndPoint(0);
            }

            return point;
        }

        //获取墙终端点
        public static XYZ GetWallEndPoint(Wall wall)
        {
            // Same fallback to the origin as GetWallStartPoint when the wall has no location
            // curve.
            XYZ point = new XYZ();

            //获得外墙中心线的坐标
            Location location = wall.Location;
            LocationCurve curve = location as LocationCurve;
            if (curve != null)
            {
                point = curve.Curve.GetEndPoint(1);
            }

            return point;
        }


        //判断当前视图是否为楼层平面或天花板平面
        public static bool JudgeCurrentView(Document doc)
        {
            // A missing document, active view or sketch plane is rejected first, so the ViewType
            // checks below never read a null view.
            if (doc == null
                || doc.ActiveView == null
               || doc.ActiveView.SketchPlane == null)
            {
                return false;
            }
            // Only floor and ceiling plans pass; other view types, area plans included, return
            // false.
            if (doc.ActiveView.ViewType == ViewType.FloorPlan
                || doc.ActiveView.ViewType == ViewType.CeilingPlan)
            {
                return true;
            }
            return false;
        }

        /* 程序运行一小断时间后向revit发送Esc键值
         * 应用：label族载入时的遗留信息*/
        public static void PostEscToRevit()
        {
            // The variables name 256 as the key-down message and 27 as Esc; the message goes to
            // the main window of the current process at once, with no delay.
            int WM_KeyDown = 256;
            int nChar = 27;
            IntPtr myHWND =  Process.GetCurrentProcess().MainWindowHandle;
            // PostMessage queues the message and returns without waiting for the window to handle
            // it.
            PostMessage(myHWND, (uint)WM_KeyDown, (uint)nChar, 0);


        }

        /// <summary>
        /// Only one timer is held; a second PostEscToRevitExternal call disposes the earlier timer
        /// before replacing the reference.
        /// </summary>
        private static System.Threading.Timer GbvstateTimer = null;
        //模拟Esc键，并关闭主线
        public static void PostEscToRevitExternal(IntPtr RevitHandle, int iTime = 500)
        {
            // The handle is stored in the static field that the timer callback reads later, so the
            // handle from the most recent call is the one used.
            TgUtility.GbvRevitHandle = RevitHandle;
            System.Threading.Timer oldTimer = GbvstateTimer;
            if (oldTimer != null)
            {
                oldTimer.Dispose();
            }
            // The first tick comes after iTime milliseconds on a thread-pool thread; the callback
            // stops and disposes the timer on that first run, so the 2000 ms period does not come
            // into play. With the default, Esc is posted about half a second after the call.
            GbvstateTimer = new System.Threading.Timer(new System.Threading.TimerCallback(PostEscToRevit), null, iTime, 2000);
        }

        /// <summary>
        /// Window handle read by the timer callback; it starts as IntPtr.Zero and holds whatever
        /// PostEscToRevitExternal stored last.
        /// </summary>
        private static IntPtr GbvRevitHandle = new IntPtr();

        public static XYZ RotateVector(double dAngle, XYZ vector)
        {
            // Rotation about the Z axis through the origin by dAngle in radians, unlike
            // RotateElement, which takes degrees. OfVector ignores translation, which makes no
            // difference with the centre at the origin: (1,0,0) turned by π/2 gives (0,1,0).
            Transform t = Transform.CreateRotationAtPoint(new XYZ(0, 0, 1), dAngle, new XYZ(0, 0, 0));
            XYZ newP1 = t.OfVector(vector);
            return newP1;
        }

        public static XYZ RotatePoint(double dAngle, XYZ point)
        {
            // Same rotation as RotateVector, applied to a position; with the centre at the origin
            // both give the same numbers.
            Transform t = Transform.CreateRotationAtPoint(new XYZ(0, 0, 1), dAngle, new XYZ(0, 0, 0));
            XYZ newP1 = t.OfPoint(point);
            return newP1;
        }

        /// <summary>
        /// Callback with the TimerCallback signature; the state object is not used.
        /// </summary>
        private static void PostEscToRevit(Object stateInfo)
        {
            PostEscToRevitDetail();
        }

        private static void PostEscToRevitDetail()
        {
            int WM_KeyDown = 256;
            int nChar = 27;
            // Posts key-down Esc to the stored handle, then stops and disposes the timer.
            // Change(-1,-1) blocks further ticks before Dispose, and clearing the field lets the
            // next PostEscToRevitExternal start a new timer without disposing this one a second
            // time.
            PostMessage(TgUtility.GbvRevitHandle, (uint)WM_KeyDown, (uint)nChar, 0);
            GbvstateTimer.Change(-1, -1);
            GbvstateTimer.Dispose();
            GbvstateTimer = null;
        }

        /// <summary>
        /// 将Revit坐标转换为屏幕坐标
        /// </summary>
        /// <param name="view">当前视图</param>
        /// <param name="ptRevit">Revit坐标点</param>
        /// <returns>屏幕坐标</returns>
        public static System.Drawing.Point TransRevitPtToScreenPt(UIView view, XYZ ptRevit)
        {
            // The window rectangle is in screen pixels and the zoom corners are the model
            // coordinates of the view's lower-left and upper-right corners, so together they give
            // the scale between the two.
            Autodesk.Revit.UI.Rectangle rect = view.GetWindowRectangle();
            IList<XYZ> corners = view.GetZoomCorners();

            int X = 0;
            int Y = 0;

            // A view with no model height would divide by zero, so (0,0) is returned instead.
            if (Math.Abs(corners[0].Y - corners[1].Y) == 0)
            { return new System.Drawing.Point(0, 0); }

            // One scale, taken from the heights, serves both axes. Example: pixels 100 to 500
            // against model Y 0 to 20 gives 20 px per unit; with rect.Left 50 and corners[0].X 0,
            // point (5,10) maps to X 50+5*20 = 150 and Y 100+(20-10)*20 = 300. Screen Y grows
            // downward, so Y is measured down from the top corner.
            double Rate = (rect.Bottom - rect.Top) / (corners[1].Y - corners[0].Y);
            X = rect.Left + (int)((ptRevit.X - corners[0].X) * Rate);
            Y = rect.Top + (int)((corners[1].Y - ptRevit.Y) * Rate);

            return new System.Drawing.Point(X, Y);
        }

        /// <summary>
        /// 判断当前视图对应的视图窗口是否为活动窗口
        /// </summary>
        /// <param name="UiDoc">当前文档</param>
        /// <param name="uiView">当前视图</param>
        /// <returns>是否活动</returns>
        public static bool GetCurActiveUIView(UIDocument UiDoc, ref UIView uiView)
        {
            // uiView starts as the first open view, so it is set even when nothing matches, and an
            // empty list makes uiViews[0] throw. Every open view whose ViewId equals the active
            // view's id is checked, and the last match wins.
            bool bActive = false;
            IList<UIView> uiViews = UiDoc.GetOpenUIViews();
            uiView = uiViews[0];
            for (int i = 0; i < uiViews.Count; i++)
            {
                if (UiDoc.ActiveView.Id == uiViews[i].ViewId)
                {
                    uiView = uiViews[i];
                    bActive = true;
                }
            }
            return bActive;
        }

        /// <summary>
        /// 判断当前视图对应的视图窗口是否为活动窗口
        /// </summary>
        /// <param name="UiDoc">当前文档</param>
        /// <param name="hWnd">当前视图窗口句柄</param>
        /// <returns>是否活动</returns>
        public static bool GetCurActiveWnd(UIDocument UiDoc, ref IntPtr hWnd)
        {
            UIView uiView = null;
            // The handle is looked up only when the active view has an open UI view; otherwise
            // hWnd keeps the value passed in. The lookup is revithook.RevitHook.GetWorkView, given
            // the active view's name.
            bool bActive = GetCurActiveUIView(UiDoc, ref uiView);
            if (bActive)
            {
                hWnd = revithook.RevitHook.GetWorkView(UiDoc.ActiveView.Name);
            }
            return bActive;
        }

        /// <summary>
        /// 将屏幕坐标转换为Revit坐标
        /// </summary>
        /// <param name="view">当前视图</param>
        /// <param name="ptScreen">Revit坐标点</param>
        /// <returns>Revit坐标</returns>
        public static XYZ TransScreenPtToRevitPt(UIView view, System.Drawing.Point ptScreen)
        {
            // Inverse of TransRevitPtToScreenPt; a window with zero height would divide by zero,
            // so the origin is returned instead.
            Autodesk.Revit.UI.Rectangle rect = view.GetWindowRectangle();
            IList<XYZ> corners = view.GetZoomCorners();

            double X = 0;
            double Y = 0;

            if ((rect.Bottom - rect.Top) == 0)
            { return new XYZ(0, 0, 0); }
            // Model units per pixel. Continuing the example in TransRevitPtToScreenPt, the rate is
            // 20/400 = 0.05, and screen (150,300) gives X 0+(150-50)*0.05 = 5 and Y
            // 0+(500-300)*0.05 = 10, back to (5,10). Y counts up from the window bottom, and Z is
            // always 0.
            double Rate = (corners[1].Y - corners[0].Y) / (rect.Bottom - rect.Top);
            X = corners[0].X + (ptScreen.X - rect.Left) * Rate;
            Y = corners[0].Y + (rect.Bottom - ptScreen.Y) * Rate;

            return new XYZ(X, Y, 0);
        }

        //选择指定标高的构件
        public static IList<Element> SelectCurLevelElement(IList<Element> eleList, Document doc)
        {
            // Keeps elements whose LevelId equals the active view's level; GenLevel is null for
            // views not tied to a level, which makes this throw, and elements with no level are
            // dropped.
            IList<Element> retList = new List<Element>();
            foreach (Element ele in eleList)
            {
                if (ele.LevelId == doc.ActiveView.GenLevel.Id)
                {
                    retList.Add(ele);
                }
            }
            return retList;
        }
        //选择指定标高的构件
        public static IList<Reference> SelectCurLevelElement(IList<Reference> refList, Document doc)
        {
            IList<Reference> retList = new List<Reference>();
            Element ele = null;
            foreach (Reference re in refList)
            {
                // Each reference is resolved to its element only to read the level; the reference
                // itself is what is kept, so picked faces or edges stay as they were.
                ele = doc.GetElement(re.ElementId);
                if (ele.LevelId == doc.ActiveView.GenLevel.Id)
                {
                    retList.Add(re);
                }
            }
            return retList;
        }

        public static bool doubleEquals(double a, double b)
        {
            // The tolerance is inclusive: 1.0 and 1.0000005 compare equal, while 1.0 and 1.00001
            // do not.
            if (Math.Abs(a - b) <= TgUtility.DOUBLE_PRECISION)
            {
                return true;
            }
            return false;
        }



        //选择鼠标点下的构件     
        public static IList<Element> SelectElementsWithPoint(Document doc, XYZ ptPointer, Type tType)
        {
            // The filter keeps elements whose bounding box contains the point, Z included, so the
            // point must lie at a height inside the element's box; the class filter and then
            // SelectCurLevelElement narrow the result.
            BoundingBoxContainsPointFilter filter = new BoundingBoxContainsPointFilter(ptPointer);
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            IList<Element> retList = collector.WherePasses(filter).OfClass(tType)
                .ToElements();
            retList = SelectCurLevelElement(retList, doc);
            return retList;
        }

        /* 框选获得区域 */
        public static bool PickBoxSelection(Document doc, Selection choices, Type type, ref IList<Element> hasPickSome)
        {
            try
            {
                // PickBox waits for the user; cancelling throws, and the catch turns that into
                // false with hasPickSome left unchanged.
                PickedBox pickScene = choices.PickBox(PickBoxStyle.Enclosing, "请框选来一个区域：");
                List<Curve> curveList = new List<Curve>();
                // The four lines trace the picked rectangle counter-clockwise at Min.Z and close
                // into a loop. A box with zero width or height makes CreateBound or
                // CurveLoop.Create throw, and the method returns false.
                curveList.Add(Line.CreateBound(new XYZ(pickScene.Min.X, pickScene.Min.Y, pickScene.Min.Z), new XYZ(pickScene.Max.X, pickScene.Min.Y, pickScene.Min.Z)));
                curveList.Add(Line.CreateBound(new XYZ(pickScene.Max.X, pickScene.Min.Y, pickScene.Min.Z), new XYZ(pickScene.Max.X, pickScene.Max.Y, pickScene.Min.Z)));
                curveList.Add(Line.CreateBound(new XYZ(pickScene.Max.X, pickScene.Max.Y, pickScene.Min.Z), new XYZ(pickScene.Min.X, pickScene.Max.Y, pickScene.Min.Z)));
                curveList.Add(Line.CreateBound(new XYZ(pickScene.Min.X, pickScene.Max.Y, pickScene.Min.Z), new XYZ(pickScene.Min.X, pickScene.Min.Y, pickScene.Min.Z)));
                CurveLoop loop = null;
                loop = CurveLoop.Create(curveList);
                List<CurveLoop> loopList = new List<CurveLoop>();
                loopList.Add(loop);
                // Extruding the rectangle 100 internal units (feet) up Z makes a prism, and
                // elements intersecting it are returned; anything wholly below Min.Z or above
                // Min.Z+100 is missed. A box from (0,0) to (10,5) gives a 10 x 5 x 100 prism.
                Solid ssolid = GeometryCreationUtilities.CreateExtrusionGeometry(loopList, XYZ.BasisZ, 100);
                ElementIntersectsSolidFilter filter = new ElementIntersectsSolidFilter(ssolid);
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                hasPickSome = collector.OfClass(type).WherePasses(filter).ToElements();

            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /* 创建线性样式 */
        public static LinePatternElement CreateLinePatternElement(Document doc, string patternName)
        {
            // Lengths are in Revit internal units; the pattern repeats a long dash, a space, a
            // short dash and a space.
            List<LinePatternSegment> segList = new List<LinePatternSegment>();
            segList.Add(new LinePatternSegment(LinePatternSegmentType.Dash, 0.0416667));
            segList.Add(new LinePatternSegment(LinePatternSegmentType.Space, 0.0104331));             //3mm
            segList.Add(new LinePatternSegment(LinePatternSegmentType.Dash, 0.0104331));
            segList.Add(new LinePatternSegment(LinePatternSegmentType.Space, 0.0104331));             //3mm

            LinePattern pattern = new LinePattern(patternName);
            pattern.SetSegments(segList);

            // Adding the element needs an open transaction. CreateTgGridFamily calls this only
            // after finding no pattern whose name contains "轴网线".
            LinePatternElement ele = LinePatternElement.Create(doc, pattern);
            return ele;
        }

        /*创建轴网族类型*/
        public static bool CreateTgGridFamily(Document doc)
        {
            // gridType is reused: after the scan it holds the last grid type the iterator
            // produced, and that type is the template the first missing type is duplicated from.
            GridType gridType = null;
            List<string> listString = new List<string>();
            listString.Add(Properties.Resources.TG_LINER_LINE_HIDE);    //不显示直线轴号
            listString.Add(Properties.Resources.TG_LINER_LINE_SHOW_4d5_1d0);    //直线轴号字高4.5字宽1
            listString.Add(Properties.Resources.TG_LINER_LINE_SHOW_4d5_0d7);    //直线轴号字高4.5字宽0.7
            listString.Add(Properties.Resources.TG_LINER_LINE_SHOW_4d5_0d5);    //直线轴号字高4.5字宽0.5
            listString.Add(Properties.Resources.TG_LINER_LINE_SHOW_3d0_1d0);    //直线轴号字高3字宽1
            listString.Add(Properties.Resources.TG_LINER_LINE_SHOW_3d0_0d7);    //直线轴号字高3字宽0.7
            listString.Add(Properties.Resources.TG_LINER_LINE_SHOW_3d0_0d5);    //直线轴号字高3字宽0.5
            listString.Add(Properties.Resources.TG_LINER_ARC_HIDE);             //不显示弧线轴号
            listString.Add(Properties.Resources.TG_LINER_ARC_SHOW_4d5_1d0);     //弧线轴号字高4.5字宽1
            listString.Add(Properties.Resources.TG_LINER_ARC_SHOW_3d0_1d0);     //弧线轴号字高3字宽1

            // listExist[i] becomes true when some grid type name contains listString[i]; the two
            // lists keep the same indexes.
            List<bool> listExist = new List<bool>();
            for (int i = 0; i < listString.Count; i++)
            {
                listExist.Add(false);
            }

            FilteredElementIterator iteratorType;
            try
            {
                iteratorType = new FilteredElementCollector(doc).OfClass(typeof(GridType)).GetElementIterator();
                while (iteratorType.MoveNext())
                {
                    gridType = iteratorType.Current as GridType;
                    if (gridType != null)
                    {
                        // Each grid type marks at most one entry, the first string in list order
                        // that its name contains; IndexOf(str) returns the first equal string, so
                        // two resources with the same value share one flag.
                        foreach (string str in listString)
                        {
                            if (gridType.Name.IndexOf(str) != -1)
                            {
                                listExist[listString.IndexOf(str)] = true;
                                break;
                            }
                        }
                    }
                }

            }
            catch (SystemException)
            {
                // Any SystemException during the scan shows a dialog and returns false before
                // anything is changed.
                TaskDialog.Show("错误", "创建轴线样式发生错误");
                return false;
            }

            //如果不存在线性样式则新建
            LinePatternElement pattern = null;
            try
            {
                // The first line pattern whose name contains "轴网线" is reused, and one is created
                // only when none exists; it becomes the end line type of every grid type made
                // below.
                FilteredElementIterator it = new FilteredElementCollector(doc).OfClass(typeof(LinePatternElement)).GetElementIterator();
                
                while (it.MoveNext())
                {
                    LinePatternElement tempPattern = it.Current as LinePatternElement;
                    if (tempPattern != null)
                    {
                        if (tempPattern.Name.IndexOf("轴网线") != -1)
                        {
                            pattern = tempPattern;
                            break;
                        }
                    }
                }
                if (pattern == null)
                {
                    pattern = CreateLinePatternElement(doc, "轴网线");
                }
            }
            catch (SystemException)
            {
                TaskDialog.Show("错误", "创建轴线样式发生错误");
                return false;
            }

            // Head families are loaded from the 符号 folder under GetTgFamilyPath.
            string dimString = TgUtility.GetTgFamilyPath();
            dimString += "\\符号\\";
            // Each missing type is duplicated from gridType and then replaces it, so later copies
            // start from the previous copy; any setting not written below carries over along that
            // chain.
            for (int i = 0; i < listString.Count(); i++)
            {
                if (listExist[i] == false)
                {
                    //按模板新建线性图元类型
                    gridType = (gridType.Duplicate(listString[i])) as GridType;
                    // The settings branch on whether the resource string contains "弧线"; END_COLOR
                    // takes an integer colour value and END_LINETYPE the pattern id found or
                    // created above.
                    if (listString[i].IndexOf("弧线") != -1)
                    {
                        gridType.get_Parameter(BuiltInParameter.GRID_END_1_VISIBLE).Set(1);
                        gridType.get_Parameter(BuiltInParameter.GRID_END_2_VISIBLE).Set(1);
                        gridType.get_Parameter(BuiltInParameter.GRID_BUBBLE).Set(0);
                        gridType.get_Parameter(BuiltInParameter.END_COLOR).Set(0x0000ff);
                        gridType.get_Parameter(BuiltInParameter.END_COLOR).Set(0x0000ff);
                        gridType.get_Parameter(BuiltInParameter.END_LINETYPE).Set(pattern.Id);
                    }
                    else
                    {
                        gridType.get_Parameter(BuiltInParameter.GRID_END_1_VISIBLE).Set(1);
                        gridType.get_Parameter(BuiltInParameter.GRID_END_2_VISIBLE).Set(1);
                        gridType.get_Parameter(BuiltInParameter.GRID_BUBBLE).Set(2);
                        gridType.get_Parameter(BuiltInParameter.GRID_BUBBLE_OFFSET).Set(255);
                        gridType.get_Parameter(BuiltInParameter.GRID_BUBBLE_OFFSET_2).Set(0.1312335958005250);
                        gridType.get_Parameter(BuiltInParameter.END_LINETYPE).Set(pattern.Id);
                        gridType.get_Parameter(BuiltInParameter.END_COLOR).Set(32768);
                    }


                    bool bResult = false;
                    FamilySymbol tempObj = null;
                    // The head family is chosen by substrings of the resource string; a string
                    // matching none of the tests loads nothing, bResult stays false and the bubble
                    // symbol is whatever the template carried.
                    if (listString[i].IndexOf("隐藏轴号") != -1)
                    {
                        bResult = doc.LoadFamilySymbol((dimString + "TG标头4.5mm.rfa"), "TG字宽 1", out tempObj);
                        // For the hidden-head types both grid ends are switched off afterwards,
                        // overriding the 1 written above, and END_COLOR is written again for the
                        // two hide resources.
                        gridType.get_Parameter(BuiltInParameter.GRID_END_1_VISIBLE).Set(0);
                        gridType.get_Parameter(BuiltInParameter.GRID_END_2_VISIBLE).Set(0);
                        if (listString[i] == ValdeFen.Properties.Resources.TG_LINER_ARC_HIDE)
                        {
                            gridType.get_Parameter(BuiltInParameter.END_COLOR).Set(0x0000ff);
                        }
                        else if (listString[i] == ValdeFen.Properties.Resources.TG_LINER_LINE_HIDE)
                        {
                            gridType.get_Parameter(BuiltInParameter.END_COLOR).Set(0x00ffffff);
                        }
                    }
                    else if (listString[i].IndexOf("_4.5_1.0") != -1)
                    {
                        bResult = doc.LoadFamilySymbol((dimString + "TG标头4.5mm.rfa"), "TG字宽 1.0", out tempObj);
                    }
                    else if (listString[i].IndexOf("_4.5_0.7") != -1)
                    {
                        bResult = doc.LoadFamilySymbol((dimString + "TG标头4.5mm.rfa"), "TG字宽 0.7", out tempObj);
                    }
                    else if (listString[i].IndexOf("_4.5_0.5") != -1)
                    {
                        bResult = doc.LoadFamilySymbol((dimString + "TG标头4.5mm.rfa"), "TG字宽 0.5", out tempObj);
                    }
                    else if (listString[i].IndexOf("_3_1.0") != -1)
                    {
                        bResult = doc.LoadFamilySymbol((dimString + "TG标头3mm.rfa"), "TG字宽 1.0", out tempObj);
                    }
                    else if (listString[i].IndexOf("_3_0.7") != -1)
                    {
                        bResult = doc.LoadFamilySymbol((dimString + "TG标头3mm.rfa"), "TG字宽 0.7", out tempObj);
                    }
                    else if (listString[i].IndexOf("_3_0.5") != -1)
                    {
                        bResult = doc.LoadFamilySymbol((dimString + "TG标头3mm.rfa"), "TG字宽 0.5", out tempObj);
                    }
                    if (bResult)
                    {
                        // GRID_BUBBLE_SYMBOL is written only after a load that returned true,
                        // using the symbol that call returned.
                        gridType.get_Parameter(BuiltInParameter.GRID_BUBBLE_SYMBOL).Set(tempObj.Id);
                    }
                }

            }

            // True once both scans succeed; exceptions while duplicating or setting parameters are
            // not caught here and reach the caller.
            return true;
        }

        /*创建尺寸族类型*/
        public static bool CreateTgGridDimFamily(Document doc)
        {
            // bExist first tracks whether the named dimension type exists, and is then reused
            // below to mean that a usable arrow type is available.
            bool bExist = false;
            string gridName = ValdeFen.Properties.Resources.TG_LINER_GRID_DIM_3MM;

            DimensionType dimType = null;
            //找尺寸标注是否存在
            FilteredElementIterator gridIter;
            try
            {
                // dimType holds the latest type from the "线性尺寸标注样式" family; when none is named
                // gridName it ends as the last one seen and serves as the template.
                gridIter = new FilteredElementCollector(doc).OfClass(typeof(DimensionType)).GetElementIterator();
                while (gridIter.MoveNext())
                {
                    DimensionType tempDimType = gridIter.Current as DimensionType;
                    if ((tempDimType != null) && (tempDimType.FamilyName == "线性尺寸标注样式"))
                    {
                        dimType = tempDimType;
                        if (tempDimType.Name == gridName)
                        {
                            bExist = true;
                            break;
                        }
                    }
                }
            }
            catch (SystemException)
            {
                return false;
            }

            //如果不存在则新建
            if (bExist == false)
            {
                bExist = false;
                //查找斜45度的倾斜类型
                string arrowName = "对角线 1mm";
                ElementType arrowType = null;
                FilteredElementIterator it = new FilteredElementCollector(doc).OfClass(typeof(ElementType)).GetElementIterator();
                while (it.MoveNext())
                {
                    ElementType tempArrow = it.Current as ElementType;
                    if ((tempArrow != null) && (tempArrow.FamilyName == "箭头"))
                    {
                        // ARROW_TICK_THICKNESS is read before the name check; an arrow whose
                        // integer value is 0 becomes the fallback template, and the last such
                        // arrow wins.
                        Parameter tempPara = tempArrow.get_Parameter(BuiltInParameter.ARROW_TICK_THICKNESS);
                        if (tempArrow.Name == arrowName)
                        {
                            arrowType = tempArrow;
                            bExist = true;
                            break;
                        }
                        else if (tempPara != null)
                        {
                            if (tempPara.AsInteger() == 0)
                            {
                                arrowType = tempArrow;
                            }
                        }

                    }
                }
                // Without a named arrow, the fallback is duplicated under arrowName; if Duplicate
                // or the Set throws, the exception is swallowed and bExist stays false, so no
                // dimension type is made.
                if ((bExist == false) && (arrowType != null))
                {
                    try
                    {
                        arrowType = arrowType.Duplicate(arrowName);
                        // 1.0/304.8 is 1 mm in feet, the internal length unit; the dimension
                        // settings below use the same conversion, so 3 mm text is 3/304.8 ≈
                        // 0.00984 ft and the 2.4 mm text offset ≈ 0.00787 ft.
                        arrowType.get_Parameter(BuiltInParameter.ARROW_WIDTH_ANGLE).Set(1.0 / 304.8);
                        bExist = true;
                    }
                    catch (Exception)
                    {
                    }
                }

                // The copy is made only when an arrow is available and a template was found; it
                // then becomes dimType, so every parameter below is written on the copy and not on
                // the template.
                if ((bExist == true) && (dimType != null))
                {
                    //按模板创建标注类型
                    dimType = (dimType.Duplicate(gridName)) as DimensionType;
                    dimType.get_Parameter(BuiltInParameter.LINE_COLOR).Set(32768);
                    dimType.get_Parameter(BuiltInParameter.ARROW_TYPE).Set(arrowType.Id);
                    dimType.get_Parameter(BuiltInParameter.TEXT_FONT).Set("Simplex");
                    dimType.get_Parameter(BuiltInParameter.TEXT_SIZE).Set(1.0 / 304.8 * 3);
                    dimType.get_Parameter(BuiltInParameter.TEXT_BACKGROUND).Set(0);
                    dimType.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).Set(0.7);
                    dimType.get_Parameter(BuiltInParameter.LINEAR_DIM_USE_FORESHORTENING).Set(0);
                    dimType.get_Parameter(BuiltInParameter.LINEAR_DIM_SYMBOL_POSITION).Set(1);
                    // ElementId(-1) is the invalid id, so the line-cover setting points at no
                    // element.
                    dimType.get_Parameter(BuiltInParameter.LINEAR_DIM_LINE_COVER).Set(new ElementId(-1));
                    // The extension is set in its own try so that a failure there does not skip
                    // the text offset set after it.
                    try
                    {
                        dimType.get_Parameter(BuiltInParameter.LINEAR_DIM_LINE_EXTENSION).Set(2.0 / 304.8);
                    }
                    catch (Exception)
                    { }
                    dimType.get_Parameter(BuiltInParameter.TEXT_OFFSET_DIM_LINE).Set(2.4 / 304.8);

                }

            }
            // True when the named type already existed or an arrow type was found or created;
            // false when the scan threw or no arrow type could be had.
            return bExist;
        }

        /*创建标注族类型*/
        public static bool CreateTgDimFamily(Document doc)
        {
            // Same steps as CreateTgGridDimFamily, for the type named by TG_LINER_DIM_3MM; the one
            // differing setting is the dimension line extension, 12 mm here against 2 mm there.
            bool bExist = false;
            string dimName = ValdeFen.Properties.Resources.TG_LINER_DIM_3MM;

            DimensionType dimType = null;
            //找尺寸标注是否存在
            FilteredElementIterator gridIter;
            try
            {
                gridIter = new FilteredElementCollector(doc).OfClass(typeof(DimensionType)).GetElementIterator();
                while (gridIter.MoveNext())
                {
                    DimensionType tempDimType = gridIter.Current as DimensionType;
                    if ((tempDimType != null) && (tempDimType.FamilyName == "线性尺寸标注样式"))
                    {
                        dimType = tempDimType;
                        if (tempDimType.Name == dimName)
                        {
                            bExist = true;
                            break;
                        }
                    }
                }
            }
            catch (SystemException)
            {
                return false;
            }

            //如果不存在则新建
            if (bExist == false)
            {
                bExist = false;
                //查找斜45度的倾斜类型
                string arrowName = "对角线 1mm";
                ElementType arrowType = null;
                FilteredElementIterator it = new FilteredElementCollector(doc).OfClass(typeof(ElementType)).GetElementIterator();
                while (it.MoveNext())
                {
                    ElementType tempArrow = it.Current as ElementType;
                    if ((tempArrow != null) && (tempArrow.FamilyName == "箭头"))
                    {
                        Parameter tempPara = tempArrow.get_Parameter(BuiltInParameter.ARROW_TICK_THICKNESS);
                        if (tempArrow.Name == arrowName)
                        {
                            arrowType = tempArrow;
                            bExist = true;
                            break;
                        }
                        else if (tempPara != null)
                        {
                            if (tempPara.AsInteger() == 0)
                            {
                                arrowType = tempArrow;
                            }
                        }

                    }
                }
                if ((bExist == false) && (arrowType != null))
                {
                    try
                    {
                        arrowType = arrowType.Duplicate(arrowName);
                        arrowType.get_Parameter(BuiltInParameter.ARROW_WIDTH_ANGLE).Set(1.0 / 304.8);
                        bExist = true;
                    }
                    catch (Exception)
                    {
                    }
                }

                if ((bExist == true) && (dimType != null))
                {
                    dimType = (dimType.Duplicate(dimName)) as DimensionType;
                    dimType.get_Parameter(BuiltInParameter.LINE_COLOR).Set(32768);
                    dimType.get_Parameter(BuiltInParameter.ARROW_TYPE).Set(arrowType.Id);
                    dimType.get_Parameter(BuiltInParameter.TEXT_FONT).Set("Simplex");
                    dimType.get_Parameter(BuiltInParameter.TEXT_SIZE).Set(1.0 / 304.8 * 3);
                    dimType.get_Parameter(BuiltInParameter.TEXT_BACKGROUND).Set(0);
                    dimType.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).Set(0.7);
                    dimType.get_Parameter(BuiltInParameter.LINEAR_DIM_USE_FORESHORTENING).Set(0);
                    dimType.get_Parameter(BuiltInParameter.LINEAR_DIM_SYMBOL_POSITION).Set(1);
                    dimType.get_Parameter(BuiltInParameter.LINEAR_DIM_LINE_COVER).Set(new ElementId(-1));
                    try
                    {
                        dimType.get_Parameter(BuiltInParameter.LINEAR_DIM_LINE_EXTENSION).Set(12.0 / 304.8);
                    }
                    catch (Exception)
                    { }
                    dimType.get_Parameter(BuiltInParameter.TEXT_OFFSET_DIM_LINE).Set(2.4 / 304.8);

                }

            }
            return bExist;
        }

        //得到存在的标注类型
        public static bool PrepareTangentGridType(Document doc, string typeName, ref GridType gridType)
        {
            // Looks for a grid type whose name contains typeName and stops at the first.
            bool bExist = false;    //标注类型是否存在
            try
            {
                var gridIter = new FilteredElementCollector(doc).OfClass(typeof(GridType)).GetElementIterator();
                while (gridIter.MoveNext())
                {
                    // gridType is overwritten at every step, so on false it holds the last type
                    // visited, or null if that cast failed, not a match; callers must check the
                    // return value.
                    gridType = gridIter.Current as GridType;
                    if ((gridType != null) && (gridType.Name.IndexOf(typeName) != -1))
                    {
                        bExist = true;
                        break;
                    }
                }
            }
            catch (SystemException)
            {
                return false;
            }
            return bExist;
        }

        //得到存在的标注类型
        public static bool PrepareTgDimensionType(Document doc, string typeName, ref DimensionType dimType)
        {
            // Same search over dimension types, with the same rule that dimType holds the last
            // type visited when nothing matches.
            bool bExist = false;    //标注类型是否存在
            FilteredElementIterator gridIter;   //标注类型迭代器
            try
            {
                gridIter = new FilteredElementCollector(doc).OfClass(typeof(DimensionType)).GetElementIterator();
                while (gridIter.MoveNext())
                {
                    dimType = gridIter.Current as DimensionType;
                    if ((dimType != null) && (dimType.Name.IndexOf(typeName) != -1))
                    {
                        bExist = true;
                        break;
                    }
                }
            }
            catch (SystemException)
            {
                return false;
            }
            return bExist;
        }

        public static bool IsMainAxis(string strAxisName)
        {
            // The class [\w|\W] accepts any character, so the pattern matches any name with a
            // slash that has at least one character on each side: "1/A" is not a main axis, while
            // "A", "/A" and "A/" are.
            if (Regex.IsMatch(strAxisName, @"^[\w|\W]+/[\w|\W]+$"))//附轴判断
            {
                return false;
            }
            return true;
        }

        //判定线是否包含另一条线，两条线平行
        public static bool IsCuverInnerRegn(Curve curveMain, Curve curveNew)
        {
            // Two cyclic curves count as contained without any further test; a cyclic curve paired
            // with a non-cyclic one ends at false.
            if (curveMain.IsCyclic && curveNew.IsCyclic)//圆环
            {

                return true;
            }
            else if (!curveMain.IsCyclic && !curveNew.IsCyclic) //线线
            {
                Line lneMain = curveMain as Line;
                Line lneNew = curveNew as Line;
                // Unbound lines have no end points to test, so they give false.
                if (!lneMain.IsBound || !lneNew.IsBound)
                {
                    return false;
                }
                // The main segment is extended to an unbound line so that the new line's ends and
                // midpoint can be projected onto it; each projection is then tested against the
                // main segment with IsPtInLine.
                Line curveMainUnbound = Line.CreateUnbound(lneMain.GetEndPoint(0), lneMain.Direction);
                XYZ ptMiddle = (lneNew.GetEndPoint(0) + lneNew.GetEndPoint(1)) / 2;
                // Partial overlap is enough: main (0,0)-(10,0) with new (8,1)-(15,1) gives true
                // because (8,1) projects to (8,0), while new (12,1)-(15,1) projects to 12, 15 and
                // 13.5 and gives false.
                if (TgUtility.IsPtInLine(lneMain, curveMainUnbound.Project(lneNew.GetEndPoint(0)).XYZPoint) || TgUtility.IsPtInLine(lneMain, curveMainUnbound.Project(lneNew.GetEndPoint(1)).XYZPoint))
                {
                    return true;

                }
                // The midpoint catches a new line longer than the main one at both ends: main
                // (4,0)-(6,0) with new (0,1)-(10,1) projects both ends outside but the midpoint to
                // (5,0), so the result is true.
                if (TgUtility.IsPtInLine(lneMain, curveMainUnbound.Project(ptMiddle).XYZPoint))
                {
                    return true;
                }
            }

            return false;
        }

        /* 判断线段是否平行 */
        public static bool IsCuverParallel(Curve curve1, Curve curve2)
        {
            // For cyclic curves, parallel means concentric; the centres are compared with Revit's
            // IsAlmostEqualTo tolerance.
            if (curve1.IsCyclic && curve2.IsCyclic)
            {
                XYZ ptCenter1 = (curve1 as Arc).Center;
                XYZ ptCenter2 = (curve2 as Arc).Center;
                if (ptCenter1.IsAlmostEqualTo(ptCenter2))
                {
                    return true;
                }
                return false;
            }

            if (!curve1.IsCyclic && !curve2.IsCyclic)
            {
                // Example: (1,0,0) and (-1,0,0) give a dot product of -1, the second is turned to
                // (1,0,0), the components match, and the result is true. A cyclic and a non-cyclic
                // curve together fall through to false.
                XYZ direction1 = (curve1 as Line).Direction.Normalize();
                XYZ direction2 = (curve2 as Line).Direction.Normalize();
                // 反向的线同样平行
                if (direction1.DotProduct(direction2) < 0)
                {
                    direction2 = direction2.Negate();
                }

                // Directions must match component by component within 1E-6, after the second one
                // is turned to point the same way as the first.
                if (TgUtility.doubleEquals(direction1.X, direction2.X)
                    && TgUtility.doubleEquals(direction1.Y, direction2.Y)
                    && TgUtility.doubleEquals(direction1.Z, direction2.Z))
                {
                    return true;
                }
            }
            return false;
        }

        //判断两线是否方向相同
        public static bool IsCuverSameDirection(Curve curve1, Curve curve2)
        {
            // Unlike IsCuverParallel nothing is turned round here: arcs must share both X and Y
            // directions, and the lines (1,0,0) and (-1,0,0) give false.
            if (curve1.IsCyclic && curve2.IsCyclic)
            {
                XYZ xDirection1 = (curve1 as Arc).XDirection;
                XYZ xDirection2 = (curve2 as Arc).XDirection;

                XYZ yDirection1 = (curve1 as Arc).YDirection;
                XYZ yDirection2 = (curve2 as Arc).YDirection;

                if (xDirection1.IsAlmostEqualTo(xDirection2) && yDirection1.IsAlmostEqualTo(yDirection2))
                {
                    return true;
                }
                return false;
            }

            if (!curve1.IsCyclic && !curve2.IsCyclic)
            {
                XYZ direction1 = (curve1 as Line).Direction;
                XYZ direction2 = (curve2 as Line).Direction;

                if (direction1.IsAlmostEqualTo(direction2))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsPtInLine(Line line, XYZ ptTest)
        {
            // The unbound line runs through end 0, pointing from end 1 to end 0; the sense of the
            // direction does not change which points lie on it.
            Line lneUnbound = Line.CreateUnbound(line.GetEndPoint(0), (line.GetEndPoint(0) - line.GetEndPoint(1)).Normalize());

            double dDistance = lneUnbound.Distance(ptTest);
            // Points farther than DOUBLE_PRECISION from the infinite line fail first; the
            // direction test below then rejects points on the line but outside the segment.
            if (dDistance > TgUtility.DOUBLE_PRECISION)
            {
                return false;
            }
            XYZ direction1 = (ptTest - line.GetEndPoint(0));
            XYZ direction2 = (ptTest - line.GetEndPoint(1));
            direction1 = direction1.Normalize();
            direction2 = direction2.Normalize();
            // Between the ends the two vectors point opposite ways, and beyond either end they
            // point the same way. For (0,0)-(10,0): (5,0) gives (1,0) and (-1,0), so true; (12,0)
            // gives (1,0) twice, so false.
            if (direction1.IsAlmostEqualTo(direction2))
            {
                return false;
            }
            return true;
        }

        //添加门窗号
        public static bool AddWinDoorTag(Document doc, FamilyInstance insWinDoor, XYZ ptWinDoorLoc, string strTag, bool bSetTypeId = false)
        {
            Element eleHost = insWinDoor.Host;
            // Instances whose type name is empty get no tag, and the method still returns true, as
            // it does on every path, including when tagging throws.
            if (!WinDoorHadID(insWinDoor))
            {
                return true;
            }
            try
            {
                // The tag point is first pushed to the outer side of the host wall; the tag is
                // placed in the active view by category, horizontal, and then the mark is written
                // through SetWinDoorID.
                ptWinDoorLoc = CalcWinDoorTagLocation(doc, insWinDoor, ptWinDoorLoc);
                doc.Create.NewTag(doc.ActiveView, insWinDoor, false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, ptWinDoorLoc);
                SetWinDoorID(doc, insWinDoor, strTag, bSetTypeId);
            }
            catch (Exception)
            {
            }
            return true;
        }

        //设置窗编号
        public static bool SetWinDoorID(Document doc, FamilyInstance insWinDoor, string strTag, bool bSetTypeId = false)
        {
            try
            {
                ParameterSet temPara = insWinDoor.Parameters;
                // ALL_MODEL_MARK is the instance's Mark; a missing parameter throws, the exception
                // is swallowed, and the type-name step is skipped as well. The method returns true
                // on every path.
                Parameter para = insWinDoor.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                para.Set(strTag);
                if (bSetTypeId) //是否设置类型名称
                {
                    para = insWinDoor.Symbol.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                    // The type name is written only when it is empty, so an existing name is never
                    // overwritten; AddWinDoorTag reaches this only for types that already have a
                    // name.
                    if (para.AsString() == "")
                    {
                        para.Set(strTag);
                    }
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        //窗是否已编号
        public static bool WinDoorHadID(FamilyInstance insWinDoor)
        {
            string strNum = "";
            // The check reads the type's name parameter; a missing parameter and a null or empty
            // string all count as not numbered.
            Parameter para = insWinDoor.Symbol.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
            if (para != null)
            {
                strNum = para.AsString();
            }
            if ((strNum == null) || (strNum.Length == 0))
            {
                return false;
            }
            return true;
        }

        /* 窗标记坐标
         * 窗标记处于窗子的外侧 */
        public static XYZ CalcWinDoorTagLocation(Document doc, FamilyInstance insWinDoor, XYZ ptWinDoorLoc)
        {
            Element eleHost = insWinDoor.Host;
            try
            {
                // The host must be a wall: any other host, or none, makes the cast give null, and
                // the exception path returns ptWinDoorLoc unchanged. The orientation is reversed
                // when the wall is Flipped.
                XYZ ptOrientation = (eleHost as Wall).Orientation.Normalize();
                if ((eleHost as Wall).Flipped)
                {
                    ptOrientation = -ptOrientation;
                }
                double dTempWidth = (eleHost as Wall).Width / 2;
                // The shift is half the wall width plus what TgUnit.CovertToAPI gives for 250 in
                // this document, applied against the orientation unless the instance's facing is
                // flipped. With a 0.6 ft wall and a converted offset of 0.8 ft, the point moves
                // 1.1 ft.
                double dTempOffset = TgUnit.CovertToAPI(250, doc);
                if (insWinDoor.FacingFlipped == false)
                {
                    ptOrientation = -ptOrientation * (dTempWidth + dTempOffset);
                }
                else
                {
                    ptOrientation = ptOrientation * (dTempWidth + dTempOffset);
                }
                ptWinDoorLoc = ptWinDoorLoc + ptOrientation;
            }
            catch (Exception)
            {
                return ptWinDoorLoc;
            }
            return ptWinDoorLoc;
        }

        //创建文字 3m TgSimplex,3.5m TgSimplex
        public static bool CreateTgTextType(Document doc)
        {
            TextNoteType txtType = null;
            // Two resource names are checked as for the grid types: listExist marks the ones that
            // some text type's name already contains.
            List<string> listString = new List<string>();
            listString.Add(ValdeFen.Properties.Resources.TG_TEXT_Tg_Sample_3d0);	//3.0mm
            listString.Add(ValdeFen.Properties.Resources.TG_TEXT_Tg_Sample_5d0);     //5.0mm

            List<bool> listExist = new List<bool>();
            for (int i = 0; i < listString.Count; i++)
            {
                listExist.Add(false);
            }

            FilteredElementIterator iteratorType;
            try
            {
                iteratorType = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).GetElementIterator();
                while (iteratorType.MoveNext())
                {
                    // After the scan txtType holds the last text type visited; it is the template
                    // for the first copy, and each copy replaces it for the next.
                    txtType = iteratorType.Current as TextNoteType;
                    if (txtType != null)
                    {
                        foreach (string str in listString)
                        {
                            if (txtType.Name.IndexOf(str) != -1)
                            {
                                listExist[listString.IndexOf(str)] = true;
                                break;
                            }
                        }
                    }
                }

            }
            catch (SystemException)
            {
                TaskDialog.Show("错误", "创建文字样式发生错误");
                return false;
            }

            for (int i = 0; i < listString.Count(); i++)
            {
                if (listExist[i] == false)
                {
                    // Only an ArgumentException is swallowed here, and it abandons just this type;
                    // the next missing name is still tried.
                    try
                    {
                        // The size comes from the resource string itself: the text after the last
                        // space, with trailing 'm' characters removed. A name ending " 3.0mm"
                        // gives "3.0", which Double.Parse turns into 3.0 before TgUnit.CovertToAPI
                        // converts it. A name with no space is read from index 0.
                        int iStart = listString[i].LastIndexOf(" ") + 1;
                        String strTemp = listString[i].TrimEnd(new char[] { 'm' });
                        strTemp = strTemp.Substring(iStart, strTemp.Length - iStart);
                        // strTemp is never null at this point; an empty string, as for a name
                        // ending in a space, skips creating the type.
                        if ((strTemp != null) && (strTemp != ""))
                        {
                            //按模板新建文字类型
                            txtType = (txtType.Duplicate(listString[i])) as TextNoteType;
                            txtType.get_Parameter(BuiltInParameter.TEXT_SIZE).Set(TgUnit.CovertToAPI(Double.Parse(strTemp), doc));
                            txtType.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).Set(1);
                            txtType.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).Set(0.7);
                            txtType.get_Parameter(BuiltInParameter.TEXT_BACKGROUND).Set(0);
                            txtType.get_Parameter(BuiltInParameter.TEXT_FONT).Set("TG_Simplex");
                            txtType.get_Parameter(BuiltInParameter.TEXT_BOX_VISIBILITY).Set(new ElementId(-1));

                        }
                    }
                    catch (Autodesk.Revit.Exceptions.ArgumentException)
                    { }
                }

            }

            // True once the scan succeeds, whether or not any copy was made.
            return true;
        }

        //遍历所有材质
        public static void TraversalGetAllMaterialNames(Document document, ref ArrayList arNames)
        {
            // Appends the name of every material to arNames without clearing it first, so repeated
            // calls add the names again.
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.Material));
            FilteredElementIterator it = collector.GetElementIterator();
            it.Reset();
            while (it.MoveNext())
            {
                Material mat = it.Current as Material;
                arNames.Add(mat.Name);
            }
        }

        //根据名称获得材质
        public static Material FindMaterialByName(Document document, string sName)
        {
            // The first material whose name equals sName exactly, case included; null when none
            // matches.
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Autodesk.Revit.DB.Material));
            FilteredElementIterator it = collector.GetElementIterator();
            it.Reset();
            Material mat = null;
            while (it.MoveNext())
            {
                mat = it.Current as Material;

                if (sName == mat.Name)
                {
                    return mat;
                }
            }
            return null;
        }

        //获得材质id
        public static ElementId GetMaterialId(Document doc, string sMaterial)
        {
            string sMatName = "";
            // Four input names are mapped to other material names before the search, and any other
            // name is looked up as given; CreatNewMaterial uses the same mapping. Null is returned
            // when no material has the resulting name.
            if (sMaterial == "石膏板")
            {
                sMatName = "填充墙";
            }
            else if (sMaterial == "砖")
            {
                sMatName = "砌体-普通砖";
            }
            else if (sMaterial == "空心砖")
            {
                sMatName = "砌体-空心砖";
            }
            else if (sMaterial == "耐火砖")
            {
                sMatName = "砌体-耐火砖";
            }
            else
            {
                sMatName = sMaterial;
            }
            Material mat = FindMaterialByName(doc, sMatName);
            if (mat != null)
            {
                return mat.Id;
            }

            return null;
        }

        public static ElementId CreatNewMaterial(Document doc, string sMaterial)
        {
            // matId stays null if Material.Create throws, as it does for a name already in use;
            // later failures are swallowed as well, and the id of the partly set material is still
            // returned.
            ElementId matId = null;
            try
            {
                string sMatName = "";
                if (sMaterial == "石膏板")
                {
                    sMatName = "填充墙";
                }
                else if (sMaterial == "砖")
                {
                    sMatName = "砌体-普通砖";
                }
                else if (sMaterial == "空心砖")
                {
                    sMatName = "砌体-空心砖";
                }
                else if (sMaterial == "耐火砖")
                {
                    sMatName = "砌体-耐火砖";
                }
                else
                {
                    sMatName = sMaterial;
                }
                matId = Autodesk.Revit.DB.Material.Create(doc, sMatName);

                Material mat = doc.GetElement(matId) as Material;

                // sFill ends as the surface pattern and sFill2 as the cut pattern; both stay null
                // when nothing matches.
                FillPatternElement sFill = null;
                FillPatternElement sFill2 = null;
                // iSFill and iSFill2 stay 0 here: setFillPatternElement takes them by value and
                // works the state out again from sFill and sFill2, so a full match is kept.
                int iSFill = 0;
                int iSFill2 = 0;
                byte bR = 0;
                byte bG = 0;
                byte bB = 0;
                // One iterator serves whichever branch runs; each branch passes its substrings to
                // setFillPatternElement and, where it tests with IsFullMatch, stops once both
                // picks hold both of their substrings.
                FilteredElementIterator ini = new FilteredElementCollector(doc).OfClass(typeof(FillPatternElement)).GetElementIterator();
                //砖 80x240mm
                if (sMatName == "砌体-耐火砖")
                {
                    while (ini.MoveNext())
                    {
                        FillPatternElement fElement = ini.Current as FillPatternElement;
                        setFillPatternElement(fElement, iSFill, iSFill2, "砖 80x240mm", "砌体", "耐火砖", "砌体", ref sFill, ref sFill2);
                        if (IsFullMatch(sFill, "砖 80x240mm", "砌体") && IsFullMatch(sFill2, "耐火砖", "砌体"))
                        {
                            break;
                        }
                    }
                    // Each branch sets one colour along with its patterns; a name matching no
                    // branch keeps colour 0,0,0 and gets no patterns.
                    bR = 170;
                    bG = 100;
                    bB = 105;
                }
                else if (sMatName == "砌体-普通砖") //普通砖
                {
                    while (ini.MoveNext())
                    {
                        FillPatternElement fElement = ini.Current as FillPatternElement;
                        setFillPatternElement(fElement, iSFill, iSFill2, "砖 80x240mm", "砌体", "普通砖剖面", "砌体", ref sFill, ref sFill2);
                        if (IsFullMatch(sFill, "砖 80x240mm", "砌体") && IsFullMatch(sFill2, "普通砖剖面", "砌体"))
                        {
                            break;
                        }
                    }
                    bR = 170;
                    bG = 100;
                    bB = 105;
                }
                else if (sMatName == "砌体-空心砖") //空心砖
                {
                    while (ini.MoveNext())
                    {
                        FillPatternElement fElement = ini.Current as FillPatternElement;
                        setFillPatternElement(fElement, iSFill, iSFill2, "砖 80x240mm", "砌体", "空心砖剖面", "砌体", ref sFill, ref sFill2);
                        if (IsFullMatch(sFill, "砖 80x240mm", "砌体") && IsFullMatch(sFill2, "空心砖剖面", "砌体"))
                        {
                            break;
                        }
                    }
                    bR = 170;
                    bG = 100;
                    bB = 105;
                }
                else if (sMatName == "加气块")//加气块
                {
                    while (ini.MoveNext())
                    {
                        FillPatternElement fElement = ini.Current as FillPatternElement;
                        // Passing 1 as the surface state skips the surface search, so for these
                        // materials sFill stays null and the surface pattern is cleared below.
                        setFillPatternElement(fElement, 1, iSFill2, "", "", "加气砼", "砌体", ref sFill, ref sFill2);
                        if (iSFill2 == 1)
                        {
                            break;
                        }
                    }
                    bR = 192;
                    bG = 192;
                    bB = 192;
                }
                else if (sMatName == "填充墙")//填充墙
                {
                    while (ini.MoveNext())
                    {
                        FillPatternElement fElement = ini.Current as FillPatternElement;
                        setFillPatternElement(fElement, 1, iSFill2, "", "", "多孔材料", "松散", ref sFill, ref sFill2);
                        if (iSFill2 == 1)
                        {
                            break;
                        }
                    }
                    bR = 249;
                    bG = 249;
                    bB = 249;
                }
                else if (sMatName == "钢筋砼")//钢筋砼
                {
                    while (ini.MoveNext())
                    {
                        FillPatternElement fElement = ini.Current as FillPatternElement;
                        setFillPatternElement(fElement, 1, iSFill2, "", "", "钢砼", "混凝土", ref sFill, ref sFill2);
                        if (iSFill2 == 1)
                        {
                            break;
                        }
                    }
                    bR = 192;
                    bG = 192;
                    bB = 192;
                }
                else if (sMatName == "毛石")//毛石
                {
                    while (ini.MoveNext())
                    {
                        FillPatternElement fElement = ini.Current as FillPatternElement;
                        setFillPatternElement(fElement, iSFill, iSFill2, "毛石", "砌体", "毛石", "砌体", ref sFill, ref sFill2);
                        if (IsFullMatch(sFill, "毛石", "砌体") && IsFullMatch(sFill2, "毛石", "砌体"))
                        {
                            break;
                        }
                    }
                    bR = 104;
                    bG = 104;
                    bB = 103;
                }
                else if (sMatName == "混凝土")//混凝土
                {
                    while (ini.MoveNext())
                    {
                        FillPatternElement fElement = ini.Current as FillPatternElement;
                        setFillPatternElement(fElement, 1, iSFill2, "", "", "素砼", "混凝土", ref sFill, ref sFill2);
                        if (iSFill2 == 1)
                        {
                            break;
                        }
                    }
                    bR = 192;
                    bG = 192;
                    bB = 192;
                }
                else if (sMatName == "石材")//石材
                {
                    while (ini.MoveNext())
                    {
                        FillPatternElement fElement = ini.Current as FillPatternElement;
                        setFillPatternElement(fElement, iSFill, iSFill2, "砌块 225x450mm", "砌体", "剖面纹理", "石材", ref sFill, ref sFill2);
                        if (IsFullMatch(sFill, "砌块 225x450mm", "砌体") && IsFullMatch(sFill2, "剖面纹理", "石材"))
                        {
                            break;
                        }
                    }
                    bR = 104;
                    bG = 104;
                    bB = 103;
                }
                else if (sMatName == "石膏板")//石膏板
                {
                    while (ini.MoveNext())
                    {
                        FillPatternElement fElement = ini.Current as FillPatternElement;
                        setFillPatternElement(fElement, 1, iSFill2, "", "", "多孔材料", "松散", ref sFill, ref sFill2);
                        if (iSFill2 == 1)
                        {
                            break;
                        }
                    }
                    bR = 249;
                    bG = 249;
                    bB = 249;
                }
                // A null pick becomes ElementId(-1), the invalid id, so that side of the material
                // gets no pattern.
                if (sFill != null)
                {
                    mat.SurfacePatternId = sFill.Id;
                }
                else
                {
                    mat.SurfacePatternId = new ElementId(-1);
                }
                if (sFill2 != null)
                {
                    mat.CutPatternId = sFill2.Id;
                }
                else
                {
                    mat.CutPatternId = new ElementId(-1);
                }
                // The material is changed in place; like Material.Create this needs a transaction
                // opened by the caller.
                mat.Color = new Autodesk.Revit.DB.Color(bR, bG, bB);
            }
            catch (Exception)
            {
            }
            return matId;
        }

        #region get set参数函数的重载
        //几个set参数的重载
        public static bool SetPara(Element elem, string sParName, double value)
        {
            // Every parameter is scanned without a break, so when several share sParName the last
            // one wins; GetPara by name keeps the first instead.
            ParameterSet pSet = elem.Parameters;
            Parameter para = null;
            foreach (Parameter pa in pSet)
            {
                if (pa.Definition.Name == sParName)
                {
                    para = pa;
                }
            }
            if (para == null)
            {
                return false;
            }
            else
            {
                // Read-only and missing parameters both give false; otherwise the double is
                // written as given, so lengths must already be in internal units.
                if (!para.IsReadOnly)
                {
                    para.Set(value);
                    return true;
                }
                return false;
            }
        }
        public static bool SetPara(Element elem, string sParName, string value)
        {
            ParameterSet pSet = elem.Parameters;
            Parameter para = null;
            foreach (Parameter pa in pSet)
            {
                if (pa.Definition.Name == sParName)
                {
                    para = pa;
                }
            }
            if (para == null)
            {
                return false;
            }
            else
            {
                if (!para.IsReadOnly)
                {
                    para.Set(value);
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Stops at the first parameter with that name; value is left untouched when none is found.
        /// AsDouble returns internal units, for example feet for lengths.
        /// </summary>
        public static bool GetPara(Element elem, string sParName, ref double value)
        {
            ParameterSet pSet = elem.Parameters;
            Parameter para = null;
            foreach (Parameter pa in pSet)
            {
                if (pa.Definition.Name == sParName)
                {
                    para = pa;
                    break;
                }
            }
            if (para == null)
            {
                return false;
            }

            value = para.AsDouble();
            return true;

        }
        /// <summary>
        /// The built-in lookup goes straight to the parameter; true means only that the parameter
        /// exists, not that it holds a meaningful value.
        /// </summary>
        public static bool GetPara(Element elem, BuiltInParameter parameterId, ref double value)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return false;
            }

            value = para.AsDouble();
            return true;
        }
        public static bool SetPara(Element elem, string sParName, int value)
        {
            ParameterSet pSet = elem.Parameters;
            Parameter para = null;
            foreach (Parameter pa in pSet)
            {
                if (pa.Definition.Name == sParName)
                {
                    para = pa;
                }
            }
            if (para == null)
            {
                return false;
            }
            else
            {
                if (!para.IsReadOnly)
                {
                    para.Set(value);
                    return true;
                }
                return false;
            }

        }
        /// <summary>
        /// Same first-match rule as the double version, read with AsInteger.
        /// </summary>
        public static bool GetPara(Element elem, string sParName, ref int value)
        {
            ParameterSet pSet = elem.Parameters;
            Parameter para = null;
            foreach (Parameter pa in pSet)
            {
                if (pa.Definition.Name == sParName)
                {
                    para = pa;
                    break;
                }
            }
            if (para == null)
            {
                return false;
            }

            value = para.AsInteger();
            return true;
        }

        public static bool GetPara(Element elem, BuiltInParameter parameterId, ref int value)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return false;
            }

            value = para.AsInteger();
            return true;
        }

        public static bool GetPara(Element elem, BuiltInParameter parameterId, ref string value)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return false;
            }

            value = para.AsString();
            return true;
        }

        public static bool GetPara(Element elem, BuiltInParameter parameterId, ref ElementId value)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return false;
            }

            value = para.AsElementId();
            return true;
        }

        /// <summary>
        /// The built-in setters share one rule: false when the element lacks the parameter or it is
        /// read-only, true once Set has been called; what Set itself returns is not checked.
        /// </summary>
        public static bool SetPara(Element elem, BuiltInParameter parameterId, double value)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return false;
            }
            if (!para.IsReadOnly)
            {
                para.Set(value);
                return true;
            }
            return false;
        }

        public static bool SetPara(Element elem, BuiltInParameter parameterId, int value)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return false;
            }
            if (!para.IsReadOnly)
            {
                para.Set(value);
                return true;
            }
            return false;
        }

        public static bool SetPara(Element elem, BuiltInParameter parameterId, string value)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return false;
            }
            if (!para.IsReadOnly)
            {
                para.Set(value);
                return true;
            }
            return false;
        }

        public static bool SetPara(Element elem, BuiltInParameter parameterId, ElementId value)
        {
            Parameter para = elem.get_Parameter(parameterId);
            if (para == null)
            {
                return false;
            }
            if (!para.IsReadOnly)
            {
                para.Set(value);
                return true;
            }
            return false;
        }

        #endregion

        #region 其他函数

        /// <summary>
        /// Turns a direction about axis vtNor through the origin by dAngle radians and normalizes
        /// the result: (1,0,0) about (0,0,1) by π/2 gives (0,1,0).
        /// </summary>
        public static XYZ RotateBy(XYZ vtDir, XYZ vtNor, double dAngle)
        {
            XYZ pointOnWall = XYZ.Zero + vtDir;
            Transform t = Transform.CreateRotationAtPoint(vtNor, dAngle, XYZ.Zero);
            pointOnWall = TransformPoint(pointOnWall, t);
            XYZ dir = pointOnWall;
            dir = dir.Normalize();
            return dir;

        }

        /// <summary>
        /// Applies the transform by hand as origin + x·b0 + y·b1 + z·b2, the same result as
        /// Transform.OfPoint; for a rotation about the origin the origin term is zero.
        /// </summary>
        public static XYZ TransformPoint(XYZ point, Transform transform)
        {
            double x = point.X;
            double y = point.Y;
            double z = point.Z;

            XYZ b0 = transform.get_Basis(0);
            XYZ b1 = transform.get_Basis(1);
            XYZ b2 = transform.get_Basis(2);
            XYZ origin = transform.Origin;

            double xTemp = (x * b0.X) + (y * b1.X)
                                + (z * b2.X) + origin.X;
            double yTemp = (x * b0.Y) + (y * b1.Y)
                                + (z * b2.Y) + origin.Y;
            double zTemp = (x * b0.Z) + (y * b1.Z)
                                + (z * b2.Z) + origin.Z;

            return new XYZ(xTemp, yTemp, zTemp);
        }

        public static List<Solid> GetGeoSolid(GeometryElement geoElem)
        {
            // Collects solids with at least one face from the top level and from one level inside
            // instances; instances nested deeper are not searched, and empty solids are dropped.
            List<Solid> lstSolid = new List<Solid>();
            foreach (GeometryObject geoObj in geoElem)
            {
                if (geoObj is Solid)
                {
                    Solid temSolid = geoObj as Solid;
                    if (temSolid.Faces.Size != 0)
                    {
                        lstSolid.Add(temSolid);
                    }

                }
                else if (geoObj is GeometryInstance)
                {
                    GeometryInstance geoInstance = geoObj as GeometryInstance;
                    // GetInstanceGeometry returns geometry already placed by the instance
                    // transform, so the collected solids are in model coordinates.
                    GeometryElement geoInstEle = geoInstance.GetInstanceGeometry();
                    foreach (GeometryObject instObj in geoInstEle)
                    {
                        if (instObj is Solid)
                        {
                            Solid temSolid = instObj as Solid;
                            if (temSolid.Faces.Size != 0)
                            {
                                lstSolid.Add(temSolid);
                            }
                        }
                    }
                }
            }
            return lstSolid;
        }

        public static void GetGeoSolid(Element ent, ref List<Solid> lstSolid)
        {
            // ComputeReferences is on so that faces of these solids can serve as references.
            // Unlike the overload above, a solid is kept if it has faces or edges, and results are
            // appended to the caller's list instead of a new one.
            Options op = new Options();
            op.ComputeReferences = true;
            GeometryElement ele = ent.get_Geometry(op);

            foreach (var geoObj in ele)
            {
                if (geoObj is Solid)
                {
                    Solid solid = geoObj as Solid;
                    if (solid.Faces.Size != 0 || solid.Edges.Size != 0)
                    {
                        lstSolid.Add(solid);
                    }

                }
                else if (geoObj is GeometryInstance)
                {
                    GeometryInstance geoInstance = geoObj as GeometryInstance;
                    GeometryElement geoInstEle = geoInstance.GetInstanceGeometry();
                    foreach (GeometryObject instObj in geoInstEle)
                    {
                        if (instObj is Solid)
                        {
                            Solid solid = instObj as Solid;
                            if (solid.Faces.Size != 0 || solid.Edges.Size != 0)
                            {
                                lstSolid.Add(solid);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Example with sSub1 "毛石" and sSub2 "砌体": a name holding only "毛石" becomes the surface
        /// with state 2, a later name holding both replaces it with state 1, and after that nothing
        /// changes it. The cut side follows the same steps with sSub3 and sSub4, and both sides may
        /// pick the same element.
        /// </summary>
        public static void setFillPatternElement(FillPatternElement pElement, int iSurface, int iSection, string sSub1, string sSub2, string sSub3, string sSub4, ref FillPatternElement psurface, ref FillPatternElement psection)
        {
            // State 0 takes the first name containing the first substring. State 2 waits for a
            // name holding both substrings; state 1 skips the search. The state is passed by
            // value, so a state of 0 is worked out again from the pattern already chosen.
            if (iSurface == 0 && psurface != null)
            {
                iSurface = JudgeIncludeString(psurface.Name, sSub1, sSub2);
            }
            if (iSection == 0 && psection != null)
            {
                iSection = JudgeIncludeString(psection.Name, sSub3, sSub4);
            }
            switch (iSurface)
            {
                case 0:
                    // With state 0 the first name containing sSub1 is taken at once, whether or
                    // not it also contains sSub2.
                    iSurface = JudgeIncludeString(pElement.Name, sSub1, sSub2);
                    if (iSurface != 0)
                    {
                        psurface = pElement;
                    }
                    break;
                case 2:
                    int temp = JudgeIncludeString(pElement.Name, sSub1, sSub2);
                    if (temp == 1)
                    {
                        iSurface = 1;
                        psurface = pElement;
                    }
                    break;
            }
            switch (iSection)
            {
                case 0:
                    iSection = JudgeIncludeString(pElement.Name, sSub3, sSub4);
                    if (iSection != 0)
                    {
                        psection = pElement;
                    }
                    break;
                case 2:
                    int temp = JudgeIncludeString(pElement.Name, sSub3, sSub4);
                    if (temp == 1)
                    {
                        iSection = 1;
                        psection = pElement;
                    }
                    break;
            }
        }
        //判断填充图案是否同时包含两个子字符串
        private static bool IsFullMatch(FillPatternElement p, string sSub1, string sSub2)
        {
            // A null pick counts as no match, so the search loops keep going until both sides have
            // a full match.
            return p != null && JudgeIncludeString(p.Name, sSub1, sSub2) == 1;
        }

        private static int JudgeIncludeString(String sAll, string sSub1, string sSub2)
        {
            // Returns 1 when sAll holds both substrings, 2 when it holds only the first, and 0
            // otherwise; the second substring alone gives 0.
            if (sAll.Contains(sSub1))
            {
                if (sAll.Contains(sSub2))
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            else
            {
                return 0;
            }
        }

        public static bool PostRevitCommand(Document doc, Autodesk.Revit.UI.PostableCommand cmdId, UIApplication application)
        {
            RevitCommandId cmdIdPost = null;
            // The command id is looked up inside a transaction named "PostCmdMessage" that this
            // method starts itself, so it must not be called while another transaction is open on
            // doc; a failure rolls it back and returns false.
            Transaction tran = new Transaction(doc, "PostCmdMessage");
            try
            {
                tran.Start();
                cmdIdPost = RevitCommandId.LookupPostableCommandId(cmdId);
                tran.Commit();
            }
            catch (SystemException)
            {
                tran.RollBack();
                return false;
            }
            if (cmdIdPost != null)
            {
                // PostCommand only queues the command; Revit runs it after the current API call
                // returns, so nothing happens before this method and its caller have finished.
                application.PostCommand(cmdIdPost);
                return true;
            }
            return false;
        }

        public static Key GetEnumKey(char getChar)
        {
            // Only the uppercase letters 'A' to 'Z' map to a VK_ value; lowercase letters, digits
            // and anything else fall through to Key.move.
            switch (getChar)
            {
                case 'A':
                    {
                        return Key.VK_A;
                    }
                case 'B':
                    {
                        return Key.VK_B;
                    }
                case 'C':
                    {
                        return Key.VK_C;
                    }
                case 'D':
                    {
                        return Key.VK_D;
                    }
                case 'E':
                    {
                        return Key.VK_E;
                    }
                case 'F':
                    {
                        return Key.VK_F;
                    }
                case 'G':
                    {
                        return Key.VK_G;
                    }
                case 'H':
                    {
                        return Key.VK_H;
                    }
                case 'I':
                    {
                        return Key.VK_I;
                    }
                case 'J':
                    {
                        return Key.VK_J;
                    }
                case 'K':
                    {
                        return Key.VK_K;
                    }
                case 'L':
                    {
                        return Key.VK_L;
                    }
                case 'M':
                    {
                        return Key.VK_M;
                    }
                case 'N':
                    {
                        return Key.VK_N;
                    }
                case 'O':
                    {
                        return Key.VK_O;
                    }
                case 'P':
                    {
                        return Key.VK_P;
                    }
                case 'Q':
                    {
                        return Key.VK_Q;
                    }
                case 'R':
                    {
                        return Key.VK_R;
                    }
                case 'S':
                    {
                        return Key.VK_S;
                    }
                case 'T':
                    {
                        return Key.VK_T;
                    }
                case 'U':
                    {
                        return Key.VK_U;
                    }
                case 'V':
                    {
                        return Key.VK_V;
                    }
                case 'W':
                    {
                        return Key.VK_W;
                    }
                case 'X':
                    {
                        return Key.VK_X;
                    }
                case 'Y':
                    {
                        return Key.VK_Y;
                    }
                case 'Z':
                    {
                        return Key.VK_Z;
                    }
            }
            return Key.move;
        }

        /* 修改线性颜色*/
        public static bool IsFirstReadIni = false; //是否第一次读取ini文件，只在第一次读取，以后修改过不再读取
        /// <summary>
        /// Works only while IsFirstReadIni is true; the flag is cleared at the end, but the early
        /// returns for no colours leave it set, so the next call reads the file again.
        /// </summary>
        public static void ModifyColor(Document doc)
        {
            if (!TgUtility.IsFirstReadIni)
            {
                return;
            }
            Dictionary<string, Autodesk.Revit.DB.Color> dicNameColors = new Dictionary<string, Autodesk.Revit.DB.Color>();
            // ReadIniFile fills the dictionary, keyed by category name, from the ini file; a
            // missing file leaves it empty.
            TgUtility.ReadIniFile(ref dicNameColors);
            if (dicNameColors.Count < 1)
            {
                return;
            }
            FilteredElementCollector collGraphic = new FilteredElementCollector(doc);
            collGraphic.OfClass(typeof(GraphicsStyle));
            List<Category> lstCate = new List<Category>();
            // Working copy of the keys: each key is removed once it matches, so it is tied to at
            // most one category.
            List<string> lstIniKeys = new List<string>(dicNameColors.Keys);
            //查找存在的
            foreach (Element ele in collGraphic)
            {
                GraphicsStyle graStyle = ele as GraphicsStyle;
                // Only styles whose category has a parent are inspected. A key equal to the
                // category's name adds that category; a key equal to the parent's name adds the
                // parent, so the colour goes to the whole parent category.
                Category catTemp = graStyle.GraphicsStyleCategory;
                if (catTemp != null)
                {
                    if (catTemp.Parent != null)
                    {
                        string catName = catTemp.Name;
                        foreach (string strIniKey in lstIniKeys)
                        {
                            if (strIniKey == catName)
                            {
                                lstCate.Add(catTemp);
                                lstIniKeys.Remove(strIniKey);
                                break;
                            }
                            else if (strIniKey == catTemp.Parent.Name)
                            {
                                lstCate.Add(catTemp.Parent);
                                lstIniKeys.Remove(strIniKey);
                                break;
                            }
                        }
                    }
                }
            }
            // One Transaction object is reused, started and committed around each block; because
            // ModifyColor opens its own, it must run with no other transaction open on doc.
            Transaction tr = new Transaction(doc, "修改线性颜色");
            foreach (Category item in lstCate)
            {
                // Every collected category was added only on a name match, so its name is a
                // dictionary key and this lookup finds the colour.
                Autodesk.Revit.DB.Color colorDst = dicNameColors[item.Name];
                if (item.Name == "门" || item.Name == "窗")
                {
                    tr.Start();
                    try
                    {
                        Category catDefine = null;
                        // Three named subcategories take the colour directly; "平/剖面打开方向-实线" is
                        // created when missing. Any exception in this block is swallowed, and the
                        // transaction is still committed.
                        foreach (Category subCate in item.SubCategories)
                        {
                            if (subCate.Name == "平/剖面打开方向-实线")
                            {
                                catDefine = subCate;
                            }
                            if (subCate.Name == "平面打开方向" || subCate.Name == "框架/竖梃" || subCate.Name == "嵌板")
                            {
                                subCate.LineColor = colorDst;
                            }
                        }
                        if (catDefine == null)
                        {
                            catDefine = doc.Settings.Categories.NewSubcategory(item, "平/剖面打开方向-实线");
                        }
                        catDefine.LineColor = colorDst;
                    }
                    catch
                    { }
                    tr.Commit();
                }
                else if (item.Name == "栏杆" || item.Name == "扶手")
                {
                    // For these two the category itself is coloured; "扶手" also colours the first
                    // "顶部扶栏" found among its parent's subcategories.
                    tr.Start();
                    item.LineColor = colorDst;
                    if (item.Name == "扶手" && item.Parent != null)
                    {
                        foreach (Category subCate in item.Parent.SubCategories)
                        {
                            if (subCate.Name == "顶部扶栏")
                            {
                                subCate.LineColor = colorDst;
                                break;
                            }
                        }
                    }
                    tr.Commit();
                }
                else
                {
                    // Any other category, "楼梯" included, has each subcategory coloured in its own
                    // short transaction; the category's own line colour is left as it is.
                    foreach (Category subCate in item.SubCategories)
                    {
                        tr.Start();
                        subCate.LineColor = colorDst;
                        tr.Commit();
                    }
                }

            }
            TgUtility.IsFirstReadIni = false;
        }

        /* 读取ini文件*/
        private static void ReadIniFile(ref Dictionary<string, Autodesk.Revit.DB.Color> list)
        {
            // Walking up from the family folder: cutting at the last backslash gives the assembly
            // folder, and cutting again gives its parent, where OpeningLabel.ini is expected; that
            // is the same folder GetTgRevitPath returns.
            string PathName = TgUtility.GetTgFamilyPath();//Family 
            int last = PathName.LastIndexOf("\\");
            PathName = PathName.Substring(0, last);
            last = PathName.LastIndexOf(Path.DirectorySeparatorChar);
            string FilePath1 = PathName.Substring(0, last);//Add-In
            string FilePath = FilePath1 + "\\OpeningLabel.ini";
            if (!File.Exists(FilePath))
            {
                return;
            }

            // One 500-character buffer is reused for all five reads; each call overwrites it, and
            // the "" default empties it when a key is absent, so the check below skips that key.
            StringBuilder L = new StringBuilder(500);
            //门
            GetPrivateProfileString("Color", "门", "", L, 500, FilePath);
            if (L.ToString() != "")
            {
                Autodesk.Revit.DB.Color color = GetColor(L.ToString());
                if (color != null)
                {
                    // Add throws on a duplicate key, so list must not already hold these names;
                    // ModifyColor passes a new dictionary.
                    list.Add("门", color);
                }
            }
            //窗 
            GetPrivateProfileString("Color", "窗", "", L, 500, FilePath);
            if (L.ToString() != "")
            {
                Autodesk.Revit.DB.Color color = GetColor(L.ToString());
                if (color != null)
                {
                    list.Add("窗", color);
                }
            }
            //楼梯
            GetPrivateProfileString("Color", "楼梯", "", L, 500, FilePath);
            if (L.ToString() != "")
            {
                Autodesk.Revit.DB.Color color = GetColor(L.ToString());
                if (color != null)
                {
                    list.Add("楼梯", color);
                }
            }
            //扶手
            GetPrivateProfileString("Color", "扶手", "", L, 500, FilePath);
            if (L.ToString() != "")
            {
                Autodesk.Revit.DB.Color color = GetColor(L.ToString());
                if (color != null)
                {
                    list.Add("扶手", color);
                }
            }
            //栏杆
            GetPrivateProfileString("Color", "栏杆", "", L, 500, FilePath);
            if (L.ToString() != "")
            {
                Autodesk.Revit.DB.Color color = GetColor(L.ToString());
                if (color != null)
                {
                    list.Add("栏杆", color);
                }
            }
        }

        //从ini中读取颜色rgb
        private static Autodesk.Revit.DB.Color GetColor(string sTemp)
        {
            if (sTemp == "")
            {
                return null;
            }
            // Parses "(r,g,b)", ignoring text before "(" and after ")": "(255,128,0)" gives "255",
            // "128" and "0", while "( 255,128,0)" fails because the space is not a digit. A
            // missing separator returns null.
            int iLeft = sTemp.IndexOf("(");
            int iIndex = sTemp.IndexOf(",");
            if (iLeft == -1 || iIndex == -1)
            {
                return null;
            }
            string sR = sTemp.Substring(iLeft + 1, iIndex - iLeft - 1);
            sTemp = sTemp.Substring(iIndex + 1, sTemp.Length - iIndex - 1);
            iIndex = sTemp.IndexOf(",");
            if (iIndex == -1)
            {
                return null;
            }
            string sG = sTemp.Substring(0, iIndex);
            sTemp = sTemp.Substring(iIndex + 1, sTemp.Length - iIndex - 1);
            iIndex = sTemp.IndexOf(")");
            if (iIndex == -1)
            {
                return null;
            }
            string sB = sTemp.Substring(0, iIndex);
            int iR = CovertInt(sR);
            int iG = CovertInt(sG);
            int iB = CovertInt(sB);
            if (iR == -1 || iG == -1 || iB == -1)
            {
                return null;
            }
            // Values above 255 pass CovertInt, and the byte cast in C#'s default unchecked context
            // keeps the low eight bits, so 300 becomes 44.
            return new Autodesk.Revit.DB.Color((byte)iR, (byte)iG, (byte)iB);

        }

        //字符串合法性检查
        private static int CovertInt(string str)
        {
            // -1 cannot come from an accepted digit string, so GetColor uses it to reject a
            // component. A digit string too long for int, such as eleven nines, makes
            // Convert.ToInt32 throw OverflowException.
            int iRes = -1;
            if (str.Length == 0)
                return iRes;
            for (int i = 0; i < str.Length; i++)
            {
                // Only digits are allowed, so a sign, a space or an empty string gives -1.
                if (str[i] < '0' || str[i] > '9')
                {
                    return iRes;
                }
            }
            iRes = Convert.ToInt32(str);
            return iRes;
        }

        #endregion 
    }


}
