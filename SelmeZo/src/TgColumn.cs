/*
 * Holds the level-sorting comparers, the shared static state in GlobleVar, a wall-column join
 * helper and the command that opens the modeless column dialog. Execute creates the window
 * wrapper, request handler and ExternalEvent only while the static flag bIntiGbv is false. On
 * every run it refreshes the application and document fields, checks the active view, and then
 * creates, shows or closes the single dialog kept in GlobleVar.GbvColDlg. LinkWallAndColumn
 * changes the model, so it must be called inside an open transaction.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ValdeFen;

namespace SelmeZo
{
    //将绝对标高序列按由低到高排序
    public class TgLevelAscendComparer: IComparer<KeyValuePair<string, double>>
    {
        /// <summary>
        /// Orders by Value, lowest first, and treats values within 0.00001 as equal. The
        /// greater-than test runs before the tolerance test, so x=3.000005, y=3 returns 1, while
        /// x=3, y=3.000005 returns 0.
        /// </summary>
        public int Compare(KeyValuePair<string, double> x, KeyValuePair<string, double> y)
        {
            if (x.Value > y.Value)
                return 1;
            else if (Math.Abs(Convert.ToDouble(x.Value) - Convert.ToDouble(y.Value)) < 0.00001)  
                return 0;
            else
                return -1;
        }
    }

    /// <summary>
    /// Mirrors the ascending comparer with the signs swapped, so the highest value comes first; the
    /// same tolerance and check order apply.
    /// </summary>
    public class TgLevelDescendComparer : IComparer<KeyValuePair<string, double>>
    {
        public int Compare(KeyValuePair<string, double> x, KeyValuePair<string, double> y)
        {
            if (x.Value > y.Value)
                return -1;
            else if (Math.Abs(Convert.ToDouble(x.Value) - Convert.ToDouble(y.Value)) < 0.00001)    
                return 0;
            else
                return 1;
        }
    }
    /// <summary>
    /// Static fields shared by the command, its dialog and the handler; they live as long as the
    /// loaded type and are not reset between command runs.
    /// </summary>
    public static class GlobleVar
    {
        public static IntPtr GbvRevitHandle;                            //Revit的句柄
        public static TgRevitWindowHandle GbvRevitWindow = null;        //非模态窗口设置Revit为父窗口，影响窗口总在最上面的属性
        public static UIDocument GbvUIDoc;                              //Revit界面文档对象
        public static Document GbvDoc;                                  //Revit文档对象      
        public static TgColumnRequestHandler GbvHandler;                //用来构造外部事件对象
        public static ExternalEvent GbvExEvent;                         //示例外部事件对象
        public static TgColumnDlg GbvColDlg = null;                         //柱子参设置数对话框
        public static UIApplication GbvUIapp = null;                       //Revit界面应用程序对象
       
        public static Level GbvCurLevel;                                //当前视图所在楼层
        public static double GbvCurLevelHeight;                         //当前视图所在楼层的高度

        /// <summary>
        /// Both level lists start as null, so readers must check for null before use. Each key
        /// pairs a string with a double, and each value adds the Level object to another
        /// string-double pair.
        /// </summary>
        public static SortedList<KeyValuePair<string, double>, KeyValuePair<Level, KeyValuePair<string, double>>> GbvArLevelsUp = null;             //楼层序列（不包含本层,从层高大于本层到最大层高排序）包含楼层对象，相对标高与绝对标高（string类型精确到mm）
        public static SortedList<KeyValuePair<string, double>, KeyValuePair<Level, KeyValuePair<string, double>>> GbvArLevelsDown = null;           //楼层序列（不包含本层，从本层层高到最小层高排序）包含楼层对象，相对标高与绝对标高（string类型精确到mm）
        
        /// <summary>
        /// Built once, when GlobleVar is first used, and then shared by every placement.
        /// </summary>
        public static TgColumnJig GbvJig = new TgColumnJig();           //放置对象的引导结构,用来响应鼠标移动和点击事件

        public static ValdeFen.TgTreeView GbvColTreeCol;          //柱子各管理界面树形表控件

        public static bool GbvTabConChange = true;      //标志线面体图片与三个界面图片输入焦点变化时，图片装载的调用状态。
        public static bool GbvRadioChange = true;       //标志设置Revit句柄过程中，不应响应控件在值更改时的线面体itemselectedChanged事件响应

        static public string GbvRectWidthLeft;               //矩形参数左宽
        static public string GbvRectWidthRight;              //矩形参数右宽
        static public string GbvRectDepthUp;                  //矩形参数上深
        static public string GbvRectDepthDown;               //矩形参数下深
        static public string GbvRectDepth;                   //已存商业矩形柱深度
        static public string GbvRectWidth;                   //已存商业矩形柱宽度
        static public bool GbvRectRadio;                     //商业矩形柱构件已存值

        static public string GbvCircleWidthLeft;             //圆形参数左宽
        static public string GbvCircleWidthRight;            //圆形参数右宽
        static public string GbvCircleDepthUp;               //圆形参数上深
        static public string GbvCircleDepthDown;             //圆形参数下深
        static public string GbvCircleWidth;                 //已存商业圆柱宽度
        static public string GbvCircleDepth;                 //已存商业圆柱高度
        static public bool GbvCircleRadio;                    //商业圆柱构件已存值

        static public string GbvMultiWidthLeft;              //多边形宽度
        static public string GbvMultiWidthRight;             //多边形宽度
        static public string GbvMultiDepthUp;                //多边形深度
        static public string GbvMultiDepthDown;              //多边形深度
        static public string GbvMultiSides;                  //多边形边数
        static public string GbvMultiRadius;                 //多边形半径
        static public bool GbvMultiRadio;                    //多边形构件已存值

        static public string GbvSpeWidthLeft;           //特型柱宽度
        static public string GbvSpeWidthRight;          //特型柱宽度
        static public string GbvSpeDepthUp;             //特型柱深度
        static public string GbvSpeDepthDown;           //特型柱深度
        static public string GbvColAngle;               //柱子角度
        public static int GbvCurInterface;              //保存当前处于哪个界面的值，0为矩形界面，1为圆形界面，2为多变形界面，3为特型界面
        public static bool GbvFirstInit = true;         //软件第一次启动初始化一些全局值为false
        public static bool GbvSetSplLabelText = false;
        
        public static int GbvArchitectureMatIndex;      //构件建筑材料下拉框当前所选材料的索引            
        public static int GbvConstructionMatIndex;      //构件结构材料下拉框当前所选材料的索引

        /// <summary>
        /// 将柱子与相交的墙进行几何连接
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="column"></param>
        public static void LinkWallAndColumn(Document doc, Element column)
        {
            // A wall that is not yet joined is joined first, because the cut-order check and the
            // switch only apply to joined elements. The switch then runs only when the column is
            // not the cutting element, so after the loop every intersecting wall is cut by the
            // column.
            List<Element> arWallsIntersect = GetWallsIntersectElement(doc, column);      //获得与柱子（当前层范围）相交的墙

            foreach (Element wall in arWallsIntersect)
            {
                if (!JoinGeometryUtils.AreElementsJoined(doc, column, wall))      //如果柱子与墙之间没有被连接      
                {
                    JoinGeometryUtils.JoinGeometry(doc, column, wall);            //柱子与墙进行连接
                }
                if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, column, wall))
                {
                   JoinGeometryUtils.SwitchJoinOrder(doc, column, wall);           //如果柱子与墙之间连接顺序是墙剪切柱子，则调换顺序
                }    
            }
        }

        /// <summary>
        /// 获得与当前族实例相交的墙类
        /// </summary>
        /// <param name="doc">当前项目文档</param>
        /// <param name="column">当前放置在项目中的族实例对象</param>
        /// <returns></returns>
        private static List<Element> GetWallsIntersectElement(Document doc, Element column)
        {
            //构造柱子对象的相交过滤器
            ElementFilter intersectsFilter = new ElementIntersectsElementFilter(column);

            //获得当前柱子对象相交的所有墙类
            FilteredElementCollector walls = new FilteredElementCollector(column.Document).OfClass(typeof(Wall)).WherePasses(intersectsFilter);

            // Copies the filtered walls into a plain list; the collector takes its walls from
            // column.Document, not from the doc parameter.
            List<Element> arWallsIntersect = new List<Element>();      //当前范围与柱子相交的墙类列表
            foreach (Element ObjWall in walls)      //迭代找出的列表，查看与柱子相交的墙(目前情况应该是只有1~2个墙)
            {
                arWallsIntersect.Add(ObjWall);
            }
            return arWallsIntersect;
        }
    }
        
       #region "执行命令"
        [TransactionAttribute(TransactionMode.Manual)]
        [RegenerationAttribute(RegenerationOption.Manual)]
        public class OpenColumnSettingDlg : IExternalCommand
        {
            /// <summary>
            /// Static, so it stays true for later Execute calls once the first call has run
            /// InitGlobalVar.
            /// </summary>
            static public bool bIntiGbv = false; //一次性初始化全局变量

            /// <summary>
            /// 初始化一些重要的一次性的全局变量
            /// </summary>
            public void InitGlobalVar()
            {

                // The handle of the current process's main window, which is used both as the
                // dialog owner and as the target of the Escape key message.
                GlobleVar.GbvRevitHandle = Process.GetCurrentProcess().MainWindowHandle;       //Revit句柄

                GlobleVar.GbvRevitWindow = new TgRevitWindowHandle(GlobleVar.GbvRevitHandle);           //添加非模态窗口主窗口设置为Revit窗口

                //创建TgColumnHandler类实例化对象
                GlobleVar.GbvHandler = new TgColumnRequestHandler();

                //构造外部调用事件句柄
                GlobleVar.GbvExEvent = ExternalEvent.Create(GlobleVar.GbvHandler);

                // Leaves no dialog at first, so the first Execute takes the path that creates one.
                GlobleVar.GbvColDlg = null;
            }

            public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
            {
                //一次性初始化全局变量
                if (!bIntiGbv)
                {
                    InitGlobalVar();
                    bIntiGbv = true;
                }

                // These are refreshed on every run, not in InitGlobalVar, because the active
                // document can differ from one call to the next.
                GlobleVar.GbvUIapp  = cmdData.Application;                             //Revit应用程序
                GlobleVar.GbvUIDoc = cmdData.Application.ActiveUIDocument;             //Revit界面文档

                GlobleVar.GbvDoc = cmdData.Application.ActiveUIDocument.Document;      //Revit项目文档

                // When the view check fails, a modal view dialog is shown; only an OK result lets
                // the command continue, and any other result shows a warning and returns Failed.
                if (!TgUtility.JudgeCurrentView(GlobleVar.GbvDoc))
                {
                    TgViewDlg dlgView = new TgViewDlg(GlobleVar.GbvUIDoc, GlobleVar.GbvDoc);
                    dlgView.ShowDialog(GlobleVar.GbvRevitWindow);
                    DialogResult result = dlgView.DialogResult;
                    if (result != DialogResult.OK)
                    {
                        TaskDialog.Show("警告！", "当前视图不能执行该操作!");
                        return Result.Failed;
                    }
                }

                bool bNeedShowDlg = false;
                SendEscToRevit();
                // Three cases: with no dialog or a disposed one, a new dialog is built; with a
                // visible dialog, it is closed; with a hidden one, it is shown again. Running the
                // command while the dialog is open therefore closes it.
                if (GlobleVar.GbvColDlg == null || (GlobleVar.GbvColDlg != null && GlobleVar.GbvColDlg.IsDisposed))// 需要显示对话框，每次用户用command打开对话框时都要初始化全部数值
                {
                    GlobleVar.GbvColDlg = new TgColumnDlg();
                    // Sets a fixed client area of 169 by 416 pixels on each new dialog.
                    GlobleVar.GbvColDlg.ClientSize = new Size(169, 416);

                    bNeedShowDlg = true;
                }
                else if (GlobleVar.GbvColDlg != null && !GlobleVar.GbvColDlg.IsDisposed)//对话框已存在：可见时关闭，隐藏时重新显示
                {
                    if (GlobleVar.GbvColDlg.Visible)
                        GlobleVar.GbvColDlg.Close();
                    else
                        bNeedShowDlg = true;
                }

                TgColumnDlg dlg = GlobleVar.GbvColDlg;

                if (bNeedShowDlg)
                {
                    // The Rect is filled from the Revit handle so the dialog can be placed
                    // relative to the Revit window.
                    Rect rectRvtWindow = new Rect();                                //Revit窗口矩形结构
                    TgUtility.GetWindowRect(GlobleVar.GbvRevitHandle, ref rectRvtWindow);       //Revit窗口大小结构
                    dlg.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                    // Screen position offset from Revit's top-left corner; a Revit window at (0,
                    // 0) places the dialog at (300, 100).
                    dlg.Location = new System.Drawing.Point(rectRvtWindow.left + 300, rectRvtWindow.top + 100);
                    // Passing the Revit wrapper as owner keeps the dialog above Revit, and Show
                    // returns at once, so Execute ends while the dialog stays open.
                    dlg.Show(GlobleVar.GbvRevitWindow);//非模态对话框    
                }

                // Also returned when this run only closed the dialog.
                return Result.Succeeded; //成功结束外部命令
            }    
                    
            //执行Command时发送Esc给Revit主窗体
            private void SendEscToRevit()
            {
                // Keys values match Win32 virtual-key codes, and 0x0100 is WM_KEYDOWN, so this
                // sends an Escape key-down to the Revit main window with an lParam of zero.
                int ESC = (int)Keys.Escape;
                int WM_KEYDOWN = 0x0100;
                TgUtility.SendMessage(GlobleVar.GbvRevitHandle, (uint)WM_KEYDOWN, (uint)ESC, (uint)0);
            }
        }
        #endregion
}
