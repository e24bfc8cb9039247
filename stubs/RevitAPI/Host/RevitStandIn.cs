// 替身 Revit 与宿主 (stubs/RevitHost) 或测试之间的接口, 不属于 Revit API: 拾取与对话框答案的队列, 记下的
// PostCommand 请求, 新建项目文档 (中文版样板的基本内容), 视图窗口矩形与缩放, 以及把模型点换成屏幕点后
// 经本机替身 (libtgwin32.so) 移动鼠标.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace Autodesk.Revit
{
    public static class RevitStandIn
    {
        [DllImport("tgwin32")] static extern void TgMoveMouse(int x, int y);
        [DllImport("tgwin32")] static extern void TgSetViewRect(int l, int t, int r, int b);

        class Pick { public XYZ Point; public int Id = -1; public XYZ[] Box; }
        static readonly Queue<Pick> s_picks = new Queue<Pick>();
        static readonly Queue<int> s_answers = new Queue<int>();

        public static UIApplication UIApplication { get; set; }
        public static List<string> Posted { get; } = new List<string>();
        public static List<ElementId> Selected { get; set; } = new List<ElementId>();

        // 视图窗口的屏幕矩形; 缩放角点 (左下, 右上) 每像素 50 毫米
        public static Rectangle ViewRect { get; set; } = new Rectangle(100, 100, 1300, 900);
        public static IList<XYZ> ZoomCorners { get; set; } = new[] { new XYZ(-20000 / 304.8, -15000 / 304.8, 0), new XYZ(40000 / 304.8, 25000 / 304.8, 0) };

        public static void QueuePoint(XYZ point) { lock (s_picks) { s_picks.Enqueue(new Pick { Point = point }); } }
        public static void QueueElement(ElementId id) { lock (s_picks) { s_picks.Enqueue(new Pick { Id = id.IntegerValue }); } }
        public static void QueueBox(XYZ corner1, XYZ corner2) { lock (s_picks) { s_picks.Enqueue(new Pick { Box = new[] { corner1, corner2 } }); } }
        public static void QueueAnswer(int answer) { lock (s_answers) { s_answers.Enqueue(answer); } }
        public static void ClearQueues() { lock (s_picks) { s_picks.Clear(); } lock (s_answers) { s_answers.Clear(); } lock (s_dlg) { s_dlg.Clear(); } }

        // 对话框输入 (宿主的 dlg 行或测试放入): 控件与值则设值, 只有控件则单击. 控件按名称, 文字, 或其前面标签的文字找
        static readonly Queue<string[]> s_dlg = new Queue<string[]>();
        static readonly List<System.Windows.Forms.Form> s_dlgDone = new List<System.Windows.Forms.Form>();
        public static void QueueDialog(string control, string value) { lock (s_dlg) { s_dlg.Enqueue(new[] { control, value }); } }

        // 把排着的输入依次交给最上面的可见对话框 (按标签找时取标签同一行右边的控件, 没有则取其后一个); 按钮关掉对话框后, 余下的等下一个对话框 (宿主的计时器, 测试, 每次拾取点、框或图元前调用)
        public static void FillDialogs()
        {
            while (true)
            {
                string[] d;
                lock (s_dlg) { if (s_dlg.Count == 0) { return; } d = s_dlg.Peek(); }
                System.Windows.Forms.Form f = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().LastOrDefault(x => x.Visible && x != ViewWindow && !s_dlgDone.Contains(x)
                    && x.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) == null);
                if (f == null) { return; }
                lock (s_dlg) { s_dlg.Dequeue(); }
                List<System.Windows.Forms.Control> all = new List<System.Windows.Forms.Control>();
                Action<System.Windows.Forms.Control> walk = null;
                walk = p => { foreach (System.Windows.Forms.Control c in p.Controls) { all.Add(c); walk(c); } };
                walk(f);
                int li = all.FindIndex(c => c is System.Windows.Forms.Label && c.Text == d[0]);
                System.Windows.Forms.Control ctl = all.FirstOrDefault(c => c.Name == d[0]) ?? all.FirstOrDefault(c => !(c is System.Windows.Forms.Label) && c.Text == d[0])
                    ?? (li < 0 ? null : all.Skip(li + 1).FirstOrDefault(c => !(c is System.Windows.Forms.Label) && c.Parent == all[li].Parent && c.Top < all[li].Bottom && c.Bottom > all[li].Top && c.Left > all[li].Left)
                        ?? (li + 1 < all.Count ? all[li + 1] : null));
                Console.WriteLine("对话框 " + f.Text + ": " + d[0] + (d[1] == null ? "" : " = " + d[1]) + (ctl == null ? " (没有这个控件)" : ""));
                if (ctl is System.Windows.Forms.CheckBox k) { k.Checked = d[1] == null ? !k.Checked : d[1] == "1"; }
                else if (ctl is System.Windows.Forms.RadioButton r) { r.Checked = true; }
                else if (ctl is System.Windows.Forms.ComboBox cb && cb.DropDownStyle == System.Windows.Forms.ComboBoxStyle.DropDownList) { cb.SelectedIndex = cb.Items.IndexOf(d[1]); }
                else if (ctl is System.Windows.Forms.Button b && d[1] == null) { b.PerformClick(); }
                else if (ctl != null && (d[1] == null || d[1].StartsWith("@")))
                {
                    // 单击控件, 或点控件内一点 (@x,y)
                    string[] xy = d[1] == null ? new[] { "0", "0" } : d[1].Substring(1).Split(',');
                    Raise(ctl, d[1] == null ? "OnClick" : "OnMouseClick", d[1] == null ? EventArgs.Empty
                        : new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, int.Parse(xy[0]), int.Parse(xy[1]), 0));
                }
                else if (ctl != null)
                {
                    // 如用户: 焦点进控件, 输入, 焦点移到下一个控件 (控件离开时的检查随之运行)
                    ctl.Focus();
                    ctl.Text = d[1];
                    f.SelectNextControl(ctl, true, true, true, true);
                }
                if (f.DialogResult != System.Windows.Forms.DialogResult.None || !f.Visible) { s_dlgDone.Add(f); return; }
            }
        }

        static void Raise(System.Windows.Forms.Control c, string method, EventArgs e) =>
            typeof(System.Windows.Forms.Control).GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });

        internal static int? NextAnswer() { lock (s_answers) { return s_answers.Count > 0 ? s_answers.Dequeue() : (int?)null; } }

        internal static void Post(string request)
        {
            Posted.Add(request);
            Console.WriteLine(request);
        }

        // Windows 路径 ('\') 换成本机的
        public static string LocalPath(string path) => Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;

        static string Mm(XYZ p) => string.Format("({0:0.#}, {1:0.#}, {2:0.#})", p.X * 304.8, p.Y * 304.8, p.Z * 304.8);

        // 取队列首项; 类型不符或队列空即如 Esc 取消 (不符的项留在队列)
        // Revit 的视图窗口 (宿主或测试给的窗体). 拾取即用户在视图里点击: 键盘焦点回到视图窗口 (如 Windows 上那样),
        // 不留在插件刚显示的浮动窗体里
        public static System.Windows.Forms.Form ViewWindow { get; set; }

        static Pick Next(string what, Func<Pick, bool> kind)
        {
            if (ViewWindow != null && !ViewWindow.IsDisposed) { ViewWindow.Focus(); }
            lock (s_picks)
            {
                if (s_picks.Count > 0 && kind(s_picks.Peek())) { return s_picks.Dequeue(); }
            }
            Console.WriteLine(what + " -> 取消");
            throw new Exceptions.OperationCanceledException();
        }

        internal static bool NextIsElement() { lock (s_picks) { return s_picks.Count > 0 && s_picks.Peek().Id >= 0; } }

        internal static XYZ NextPoint(UIDocument uidoc, string what)
        {
            FillDialogs();
            // The queued point comes back as given, keeping its own Z, where Revit's PickPoint
            // returns a point on the active work plane.
            XYZ p = Next(what, k => k.Point != null).Point;
            MoveMouse(uidoc, p);
            Console.WriteLine(what + " -> " + Mm(p));
            return p;
        }

        internal static XYZ[] NextBox(UIDocument uidoc, string what)
        {
            FillDialogs();
            XYZ[] b = Next(what, k => k.Box != null).Box;
            MoveMouse(uidoc, b[0]);
            MoveMouse(uidoc, b[1]);
            Console.WriteLine(what + " -> " + Mm(b[0]) + "-" + Mm(b[1]));
            return b;
        }

        // 不存在的图元如同点了空处: 跳过, 取下一个
        internal static Element NextElement(UIDocument uidoc, string what)
        {
            FillDialogs();
            while (true)
            {
                int id = Next(what, k => k.Id >= 0).Id;
                Element e = uidoc.Document.GetElement(new ElementId(id));
                Console.WriteLine(what + " -> " + id + (e == null ? " (无此图元, 忽略)" : " " + e.GetType().Name + " " + e.Name));
                if (e != null) { return e; }
            }
        }

        internal static Reference RefOf(Element e)
        {
            BoundingBoxXYZ b = e.get_BoundingBox(null);
            // GlobalPoint is the centre of the element's bounding box, or null when it has none,
            // where a Revit pick gives the point the user clicked on the element.
            return new Reference(e) { GlobalPoint = b == null ? null : (b.Min + b.Max) / 2 };
        }

        // 模型点 -> 屏幕点, 是 ValdeFen TgUtility.TransScreenPtToRevitPt 的逆
        public static System.Drawing.Point ToScreen(UIView view, XYZ p)
        {
            Rectangle r = view.GetWindowRectangle();
            IList<XYZ> c = view.GetZoomCorners();
            double rate = (c[1].Y - c[0].Y) / (r.Bottom - r.Top);
            return new System.Drawing.Point((int)Math.Round(r.Left + (p.X - c[0].X) / rate), (int)Math.Round(r.Bottom - (p.Y - c[0].Y) / rate));
        }

        static void MoveMouse(UIDocument uidoc, XYZ p)
        {
            UIView v = uidoc.ActiveUIView;
            if (v == null) { return; }
            System.Drawing.Point s = ToScreen(v, p);
            TgMoveMouse(s.X, s.Y);
        }

        /// <summary>
        /// 新建项目 (中文版建筑样板的基本内容): 标高 1/标高 2 (0, 3000 mm) 及其楼层平面, 活动视图为标高 1 (1:100);
        /// 基本墙/楼板/管道/风管/桥架/轴网/尺寸标注/文字类型, 箭头, 填充与线型图案, 材质. 发出 DocumentCreated.
        /// </summary>
        public static UIDocument NewProjectDocument(Application app)
        {
            // The project is built here in code with a fixed set of levels, views and types, not
            // read from a template file as Revit's NewProjectDocument does.
            Document doc = new Document(app, "项目1", false) { m_bFree = true };
            Func<BuiltInCategory, Category> cat = c => doc.Settings.Categories.get_Item(c);
            Func<Element, Element> add = doc.AddElement;
            double mm = 1 / 304.8;

            ElementType lt = (ElementType)add(new ElementType { m_name = "上标头", m_familyName = "标高", m_cat = cat(BuiltInCategory.OST_Levels) });
            ViewFamilyType fp = null;
            foreach (var v in new[] { Tuple.Create("楼层平面", ViewFamily.FloorPlan), Tuple.Create("天花板平面", ViewFamily.CeilingPlan), Tuple.Create("三维视图", ViewFamily.ThreeDimensional), Tuple.Create("绘图视图", ViewFamily.Drafting) })
            {
                ViewFamilyType t = (ViewFamilyType)add(new ViewFamilyType { m_name = v.Item1, m_familyName = v.Item1, ViewFamily = v.Item2 });
                fp = fp ?? t;
            }
            ViewPlan first = null;
            foreach (double elev in new[] { 0.0, 3000.0 })
            {
                Level lv = (Level)add(new Level { m_name = elev == 0 ? "标高 1" : "标高 2", m_elev = elev * mm, m_typeId = lt.Id, m_cat = cat(BuiltInCategory.OST_Levels) });
                lv.AddLive(BuiltInParameter.LEVEL_ELEV, () => lv.Elevation, x => lv.m_elev = (double)x);
                lv.AddLive(BuiltInParameter.DATUM_TEXT, () => lv.m_name, x => lv.m_name = (string)x);
                SketchPlane sp = (SketchPlane)add(new SketchPlane { m_name = lv.Name, m_elev = lv.m_elev });
                ViewPlan vp = (ViewPlan)add(new ViewPlan { m_name = lv.Name, m_viewType = ViewType.FloorPlan, m_genLevel = lv, m_sketchPlane = sp, m_typeId = fp.Id, m_cat = cat(BuiltInCategory.OST_Views) });
                vp.AddLive(BuiltInParameter.VIEW_NAME, () => vp.m_name, x => vp.m_name = (string)x);
                vp.AddLive(BuiltInParameter.VIEW_SCALE, () => vp.m_scale, x => vp.m_scale = (int)x);
                first = first ?? vp;
            }

            WallType wt = (WallType)add(new WallType { m_name = "常规 - 200mm", m_familyName = "基本墙", Kind = WallKind.Basic, m_cat = cat(BuiltInCategory.OST_Walls) });
            wt.AddParam(BuiltInParameter.WALL_ATTR_WIDTH_PARAM, 200 * mm, true);
            wt.AddParam("防火等级", StorageType.String, false, "");
            wt.m_cs = new CompoundStructure { m_layers = { new CompoundStructureLayer(200 * mm, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) }, StructuralMaterialIndex = 0 };
            FloorType ft = (FloorType)add(new FloorType { m_name = "常规 - 150mm", m_familyName = "楼板", m_cat = cat(BuiltInCategory.OST_Floors) });
            ft.AddParam(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM, 150 * mm, true);
            // 机电: 管道系统类型, 管道/矩形与圆形风管/槽式与梯级式桥架类型 (桥架的缺省管件是类型参数)
            add(new DB.Plumbing.PipingSystemType { m_name = "循环供水", SystemClassification = MEPSystemClassification.SupplyHydronic });
            add(new DB.Plumbing.PipingSystemType { m_name = "循环回水", SystemClassification = MEPSystemClassification.ReturnHydronic });
            add(new DB.Plumbing.PipeType { m_name = "标准", m_familyName = "管道类型", m_cat = cat(BuiltInCategory.OST_PipeCurves) });
            add(new DB.Mechanical.DuctType { m_name = "半径弯头/T 形三通", m_familyName = "矩形风管", m_cat = cat(BuiltInCategory.OST_DuctCurves) });
            add(new DB.Mechanical.DuctType { m_name = "T 形三通", m_familyName = "圆形风管", Shape = ConnectorProfileType.Round, m_cat = cat(BuiltInCategory.OST_DuctCurves) });
            foreach (var s in new[] { DB.Electrical.CableTrayShape.Channel, DB.Electrical.CableTrayShape.Ladder })
            {
                Element ct = add(new DB.Electrical.CableTrayType { m_name = s == DB.Electrical.CableTrayShape.Channel ? "槽式电缆桥架" : "梯级式电缆桥架", m_familyName = "带配件的电缆桥架", ShapeType = s, m_cat = cat(BuiltInCategory.OST_CableTray) });
                foreach (BuiltInParameter b in new[] { BuiltInParameter.RBS_CURVETYPE_DEFAULT_HORIZONTAL_BEND_PARAM, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TEE_PARAM, BuiltInParameter.RBS_CURVETYPE_DEFAULT_CROSS_PARAM }) { ct.AddParam(b, ElementId.InvalidElementId); }
            }

            Family head = (Family)add(new Family { m_name = "轴网标头 - 圆", m_cat = cat(BuiltInCategory.OST_GridHeads) });
            FamilySymbol headSym = (FamilySymbol)add(new FamilySymbol { m_name = "轴网标头 - 圆", m_family = head });
            GridType gt = (GridType)add(new GridType { m_name = "6.5mm 编号", m_familyName = "轴网", m_cat = cat(BuiltInCategory.OST_Grids) });
            gt.AddParam(BuiltInParameter.GRID_BUBBLE_SYMBOL, headSym.Id); gt.AddParam(BuiltInParameter.GRID_END_1_VISIBLE, 1);
            gt.AddParam(BuiltInParameter.GRID_END_2_VISIBLE, 0); gt.AddParam(BuiltInParameter.GRID_BUBBLE, 1);
            gt.AddParam(BuiltInParameter.GRID_BUBBLE_OFFSET, 0); gt.AddParam(BuiltInParameter.GRID_BUBBLE_OFFSET_2, 25 * mm);
            gt.AddParam(BuiltInParameter.END_COLOR, 0); gt.AddParam(BuiltInParameter.END_LINETYPE, ElementId.InvalidElementId);

            // 箭头: 加粗端点笔宽为 0 的是对角线记号
            ElementType arrow = (ElementType)add(new ElementType { m_name = "实心箭头 30 度", m_familyName = "箭头" });
            arrow.AddParam(BuiltInParameter.ARROW_TICK_THICKNESS, 3); arrow.AddParam(BuiltInParameter.ARROW_WIDTH_ANGLE, 3 * mm);
            ElementType diag = (ElementType)add(new ElementType { m_name = "对角线 3mm", m_familyName = "箭头" });
            diag.AddParam(BuiltInParameter.ARROW_TICK_THICKNESS, 0); diag.AddParam(BuiltInParameter.ARROW_WIDTH_ANGLE, 3 * mm);

            DimensionType dt = (DimensionType)add(new DimensionType { m_name = "对角线 - 3mm RomanD", m_familyName = "线性尺寸标注样式", m_cat = cat(BuiltInCategory.OST_Dimensions) });
            dt.AddParam(BuiltInParameter.LINE_COLOR, 0); dt.AddParam(BuiltInParameter.ARROW_TYPE, diag.Id);
            dt.AddParam(BuiltInParameter.TEXT_FONT, "RomanD"); dt.AddParam(BuiltInParameter.TEXT_SIZE, 3 * mm);
            dt.AddParam(BuiltInParameter.TEXT_BACKGROUND, 1); dt.AddParam(BuiltInParameter.TEXT_WIDTH_SCALE, 0.7);
            dt.AddParam(BuiltInParameter.LINEAR_DIM_USE_FORESHORTENING, 0); dt.AddParam(BuiltInParameter.LINEAR_DIM_SYMBOL_POSITION, 0);
            dt.AddParam(BuiltInParameter.LINEAR_DIM_LINE_COVER, ElementId.InvalidElementId); dt.AddParam(BuiltInParameter.LINEAR_DIM_LINE_EXTENSION, 0.0);
            dt.AddParam(BuiltInParameter.TEXT_OFFSET_DIM_LINE, 1 * mm);

            TextNoteType tt = (TextNoteType)add(new TextNoteType { m_name = "仿宋_3.5mm", m_familyName = "文字", m_cat = cat(BuiltInCategory.OST_TextNotes) });
            tt.AddParam(BuiltInParameter.TEXT_FONT, "仿宋"); tt.AddParam(BuiltInParameter.TEXT_SIZE, 3.5 * mm);
            tt.AddParam(BuiltInParameter.TEXT_WIDTH_SCALE, 0.7); tt.AddParam(BuiltInParameter.TEXT_BACKGROUND, 1);
            tt.AddParam(BuiltInParameter.TEXT_BOX_VISIBILITY, ElementId.InvalidElementId);
            tt.AddParam(BuiltInParameter.LINE_COLOR, 0); tt.AddParam(BuiltInParameter.LEADER_ARROWHEAD, arrow.Id);

            foreach (string n in new[] { "实体填充", "砖 80x240mm", "砌体-耐火砖", "砌体-普通砖剖面", "砌体-空心砖剖面", "砌体-加气砼", "松散-多孔材料", "混凝土-钢砼", "混凝土-素砼", "砌体-毛石", "砌块 225x450mm", "石材-剖面纹理" })
            {
                add(new FillPatternElement { m_name = n, m_pattern = new FillPattern { m_bSolid = n == "实体填充" } });
            }
            add(new FilledRegionType { m_name = "实体填充 - 黑色", m_familyName = "填充区域" });
            foreach (string n in new[] { "划线", "中心线", "虚线" }) { add(new LinePatternElement { m_name = n, m_pattern = new LinePattern(n) }); }
            add(new Material { m_name = "默认墙" });
            add(new Material { m_name = "混凝土" });
            StairsType st = (StairsType)add(new StairsType { m_name = "整体浇筑楼梯", m_familyName = "现场浇注楼梯", m_cat = cat(BuiltInCategory.OST_Stairs) });
            st.AddParam(BuiltInParameter.STAIRS_ATTR_MAX_RISER_HEIGHT, 180 * mm); st.AddParam(BuiltInParameter.STAIRS_ATTR_TREAD_DEPTH_PARAM, 280 * mm);
            st.AddParam(BuiltInParameter.STAIRS_ATTR_MINIMUM_RUN_WIDTH, 1000 * mm);
            foreach (string n in new[] { "900mm 圆管", "1100mm" }) { add(new RailingType { m_name = n, m_familyName = "栏杆扶手", m_cat = cat(BuiltInCategory.OST_Railings) }); }

            doc.m_bFree = false;
            app.m_docs.Add(doc);
            UIDocument uidoc = new UIDocument(doc);
            uidoc.ActiveView = first;
            app.m_activeUIDoc = uidoc;
            UIApplication = UIApplication ?? new UIApplication(app);
            Rectangle r = ViewRect;
            TgSetViewRect(r.Left, r.Top, r.Right, r.Bottom);
            app.RaiseDocumentCreated(doc);
            return uidoc;
        }

        // 事务模式 Automatic 的命令: 如 Revit 那样在命令外开一个事务 (命令成功时由调用者提交)
        public static Transaction StartAutomatic(IExternalCommand cmd, Document doc)
        {
            Autodesk.Revit.Attributes.TransactionAttribute a = (Autodesk.Revit.Attributes.TransactionAttribute)Attribute.GetCustomAttribute(cmd.GetType(), typeof(Autodesk.Revit.Attributes.TransactionAttribute));
            if (a == null || a.Mode != Autodesk.Revit.Attributes.TransactionMode.Automatic) { return null; }
            Transaction t = new Transaction(doc, cmd.GetType().Name);
            t.Start();
            return t;
        }

        // 命令结束时仍开着的事务: 回滚, 返回 true
        public static bool RollBackOpenTransaction(Document doc)
        {
            if (doc.m_trans == null) { return false; }
            doc.m_trans.RollBack();
            return true;
        }

        // 关闭文档: 发出 DocumentClosing
        public static void CloseDocument(Document doc)
        {
            doc.Application.RaiseDocumentClosing(doc);
            doc.Close(false);
        }
    }
}
