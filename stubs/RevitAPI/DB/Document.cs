// 替身: Revit API 的文档与事务 (Autodesk.Revit.DB.Document, Transaction, 失败处理, ElementTransformUtils,
// Autodesk.Revit.Creation). 文档在内存里按 ElementId 存图元; 事务记下每个改动, RollBack 逆序撤销,
// Commit 时交给失败预处理器并发出 DocumentChanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        internal readonly SortedDictionary<int, Element> m_elems = new SortedDictionary<int, Element>();
        internal int m_nextId = 1;
        internal Transaction m_trans;
        internal bool m_bFree;              // 建文档/读族文件时, 改动不要求事务
        internal readonly List<Action> m_undo = new List<Action>();
        internal readonly HashSet<int> m_added = new HashSet<int>(), m_modified = new HashSet<int>(), m_deleted = new HashSet<int>();
        internal readonly List<FailureDefinitionId> m_warnings = new List<FailureDefinitionId>();
        internal View m_activeView;
        internal Units m_units = new Units();
        internal Family m_ownerFamily;
        internal FamilyFile m_famFile;
        internal bool m_bClosed;
        internal StairsEditScope m_stairsScope;   // 楼梯编辑中: 提交的事务记入其撤销表

        internal Document(ApplicationServices.Application app, string title, bool isFamily)
        {
            Application = app;
            Title = title;
            IsFamilyDocument = isFamily;
            Settings = new Settings { Categories = new Categories { m_doc = this } };
            Create = new Creation.Document { m_doc = this };
            FamilyCreate = new Creation.FamilyItemFactory { m_doc = this };
            m_units.SetFormatOptions(UnitType.UT_Length, new FormatOptions(DisplayUnitType.DUT_MILLIMETERS));
            m_bFree = true;
            foreach (KeyValuePair<BuiltInCategory, string> c in Category.s_names)
            {
                Category cat = new Category { m_doc = this, Id = new ElementId(c.Key), Name = c.Value };
                Settings.Categories.m_list.Add(cat);
                if (Category.s_subs.TryGetValue(c.Key, out string[] subs)) { foreach (string s in subs) { AddSubcategory(cat, s); } }
            }
            m_bFree = false;
        }

        public ApplicationServices.Application Application { get; }
        public string Title { get; }
        public string PathName { get; internal set; } = "";
        public bool IsFamilyDocument { get; }
        public Settings Settings { get; }
        public Creation.Document Create { get; }
        public Creation.FamilyItemFactory FamilyCreate { get; }
        public View ActiveView => m_activeView;
        public Units GetUnits() => m_units;
        public PlanTopology get_PlanTopology(Level level) => new PlanTopology(this, level);
        /// <summary>
        /// Empty in this stub, unlike Revit, which regenerates the model here.
        /// </summary>
        public void Regenerate() { }

        public Element GetElement(ElementId id) => !(id is null) && m_elems.TryGetValue(id.IntegerValue, out Element e) ? e : null;
        public Element GetElement(Reference reference) => GetElement(reference.ElementId);

        internal void Changed(Element e, Action undo)
        {
            if (m_trans == null && !m_bFree) { throw new Exceptions.ModificationOutsideTransactionException(); }
            if (m_trans == null) { return; }
            m_undo.Add(undo);
            if (e != null && e.m_id > 0 && !m_added.Contains(e.m_id)) { m_modified.Add(e.m_id); }
        }

        internal Element AddElement(Element e)
        {
            e.m_doc = this;
            if (e.m_id < 0) { e.m_id = m_nextId++; }
            Changed(null, () => m_elems.Remove(e.m_id));
            m_elems[e.m_id] = e;
            if (m_trans != null) { m_added.Add(e.m_id); }
            if (e.m_loc != null) { e.m_loc.m_elem = e; }
            if (e is ElementType t) { t.LinkParams(); }
            return e;
        }

        internal Category AddSubcategory(Category parent, string name)
        {
            Category c = new Category { m_doc = this, Id = new ElementId(m_nextId++), Name = name, Parent = parent };
            parent.m_subs.m_list.Add(c);
            AddElement(new GraphicsStyle { m_name = name, GraphicsStyleCategory = c, GraphicsStyleType = GraphicsStyleType.Projection });
            return c;
        }

        // 一并删除依附者: 族的类型, 类型的实例, 宿主上的实例, 视图里的图元, 标记
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            if (!m_elems.ContainsKey(elementId.IntegerValue)) { throw new Exceptions.ArgumentException("The element does not exist in the document."); }
            List<ElementId> gone = new List<ElementId>();
            Remove(m_elems[elementId.IntegerValue], gone);
            return gone;
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            List<ElementId> gone = new List<ElementId>();
            foreach (ElementId id in elementIds.ToList()) { if (m_elems.TryGetValue(id.IntegerValue, out Element e)) { Remove(e, gone); } }
            return gone;
        }

        void Remove(Element e, List<ElementId> gone)
        {
            if (!m_elems.ContainsKey(e.m_id)) { return; }
            Changed(null, () => m_elems[e.m_id] = e);
            m_elems.Remove(e.m_id);
            gone.Add(e.Id);
            if (m_trans != null && !m_added.Remove(e.m_id)) { m_modified.Remove(e.m_id); m_deleted.Add(e.m_id); }
            foreach (Element d in m_elems.Values.Where(x => (x is FamilySymbol s && s.m_family == e) || x.m_typeId.IntegerValue == e.m_id
                || (x is FamilyInstance fi && fi.m_host == e) || x.m_ownerViewId.IntegerValue == e.m_id
                || (x is IndependentTag tag && tag.m_tagged.IntegerValue == e.m_id)).ToList())
            {
                Remove(d, gone);
            }
        }

        // 族文件已载入 (同名族) 时返回 false, family 为 null
        public bool LoadFamily(string filename, out Family family)
        {
            family = null;
            FamilyFile f = FamilyFile.Read(filename);
            if (f == null || m_elems.Values.OfType<Family>().Any(x => x.Name == f.Name)) { return false; }
            family = f.LoadInto(this, null);
            return true;
        }

        public bool LoadFamily(string filename) => LoadFamily(filename, out Family f);

        // 族文档载入项目 (自带事务): 族名为族文档标题, 类型按样板; 同名族已载入时抛异常
        public Family LoadFamily(Document targetDocument)
        {
            if (!IsFamilyDocument || targetDocument.m_trans != null) { throw new Exceptions.InvalidOperationException("The family cannot be loaded."); }
            if (targetDocument.m_elems.Values.OfType<Family>().Any(x => x.Name == Title)) { throw new Exceptions.ArgumentException("The family is already loaded."); }
            FamilyFile f = new FamilyFile { Name = Title, Category = m_ownerFamily?.m_cat?.Name, Lines = m_famFile?.Lines ?? new List<string>(), TypeNames = m_famFile?.TypeNames ?? new List<string>() };
            Transaction t = new Transaction(targetDocument, "载入族");
            t.Start();
            Family fam = f.LoadInto(targetDocument, null);
            t.Commit();
            return fam;
        }

        // 只载入名为 name 的类型; 族已载入时把类型加进去; 类型已有或文件里没有时返回 false
        public bool LoadFamilySymbol(string filename, string name, out FamilySymbol symbol)
        {
            symbol = null;
            FamilyFile f = FamilyFile.Read(filename);
            if (f == null || !f.TypeNames.Contains(name)) { return false; }
            Family fam = m_elems.Values.OfType<Family>().FirstOrDefault(x => x.Name == f.Name);
            if (fam != null && fam.GetFamilySymbolIds().Any(id => GetElement(id).Name == name)) { return false; }
            fam = f.LoadInto(this, name, fam);
            symbol = fam.GetFamilySymbolIds().Select(id => GetElement(id)).OfType<FamilySymbol>().First(s => s.Name == name);
            return true;
        }

        // 族文档按替身族文件格式写出; 项目文档只记路径
        public void SaveAs(string filepath)
        {
            if (m_trans != null) { throw new Exceptions.InvalidOperationException("SaveAs is not allowed while a transaction is open."); }
            if (IsFamilyDocument) { FamilyFile.Write(this, filepath); }
            PathName = filepath;
        }

        public bool Close() => Close(true);
        /// <summary>
        /// saveModified is ignored in this stub and nothing is written. Revit saves a modified
        /// document before closing when it is true.
        /// </summary>
        public bool Close(bool saveModified)
        {
            if (m_trans != null) { throw new Exceptions.InvalidOperationException("The document has an open transaction."); }
            m_bClosed = true;
            Application.m_docs.Remove(this);
            return true;
        }

        internal void Commit(Transaction t)
        {
            List<FailureDefinitionId> warnings = m_warnings.ToList();
            if (warnings.Count > 0 && t.m_failOpt.m_pre != null)
            {
                FailuresAccessor fa = new FailuresAccessor { m_list = warnings.Select(w => new FailureMessageAccessor { m_id = w }).ToList() };
                // The preprocessor's return value is ignored in this stub, so the transaction
                // always commits. In Revit, ProceedWithRollBack rolls the transaction back
                // instead.
                t.m_failOpt.m_pre.PreprocessFailures(fa);
                warnings = fa.m_list.Select(m => m.m_id).ToList();
            }
            foreach (FailureDefinitionId w in warnings) { Console.WriteLine("警告: " + w.m_name); }
            Events.DocumentChangedEventArgs args = new Events.DocumentChangedEventArgs(this, m_added);
            bool changed = m_added.Count + m_modified.Count + m_deleted.Count > 0;
            m_stairsScope?.m_undo.AddRange(m_undo);
            EndTransaction();
            if (changed) { Application.RaiseDocumentChanged(args); }
        }

        internal void RollBack()
        {
            for (int i = m_undo.Count - 1; i >= 0; i--) { m_undo[i](); }
            EndTransaction();
        }

        void EndTransaction()
        {
            m_trans = null;
            m_undo.Clear(); m_added.Clear(); m_modified.Clear(); m_deleted.Clear(); m_warnings.Clear();
        }

        // 创建图元时发出的警告 (如略微偏离轴线的草图线), 提交时经失败预处理器
        internal void PostWarning(FailureDefinitionId id) { m_warnings.Add(id); }

        internal T First<T>(Func<T, bool> pred = null) where T : Element => m_elems.Values.OfType<T>().FirstOrDefault(pred ?? (x => true));
    }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }

    public class Transaction : IDisposable
    {
        internal Document m_doc;
        internal TransactionStatus m_status = TransactionStatus.Uninitialized;
        internal FailureHandlingOptions m_failOpt = new FailureHandlingOptions();

        public Transaction(Document document) : this(document, "") { }
        public Transaction(Document document, string name) { m_doc = document; Name = name; }
        public string Name { get; set; }
        public TransactionStatus GetStatus() => m_status;
        public bool HasStarted() => m_status != TransactionStatus.Uninitialized;
        public bool HasEnded() => m_status == TransactionStatus.Committed || m_status == TransactionStatus.RolledBack;
        public FailureHandlingOptions GetFailureHandlingOptions() => m_failOpt;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) { m_failOpt = options; }

        public TransactionStatus Start(string name) { Name = name; return Start(); }

        public TransactionStatus Start()
        {
            // 提交或回滚后可再开始
            if (m_status == TransactionStatus.Started) { throw new Exceptions.InvalidOperationException("The transaction has already been started."); }
            if (m_doc.m_trans != null) { throw new Exceptions.InvalidOperationException("Starting a new transaction is not permitted. It could be because another transaction already started and has not been completed yet."); }
            if (m_doc.m_bClosed) { throw new Exceptions.InvalidOperationException("The document is closed."); }
            m_doc.m_trans = this;
            return m_status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            if (m_status != TransactionStatus.Started) { throw new Exceptions.InvalidOperationException("The transaction has not been started."); }
            m_status = TransactionStatus.Committed;
            m_doc.Commit(this);
            return m_status;
        }

        public TransactionStatus RollBack()
        {
            if (m_status != TransactionStatus.Started) { throw new Exceptions.InvalidOperationException("The transaction has not been started."); }
            m_doc.RollBack();
            return m_status = TransactionStatus.RolledBack;
        }

        public void Dispose() { if (m_status == TransactionStatus.Started) { RollBack(); } }
    }

    // 已开事务里的一段: RollBack 只撤销这一段的改动
    public class SubTransaction : IDisposable
    {
        readonly Document m_doc;
        int m_mark = -1;
        public SubTransaction(Document document) { m_doc = document; }

        public TransactionStatus Start()
        {
            if (m_doc.m_trans == null || m_mark >= 0) { throw new Exceptions.InvalidOperationException("A sub-transaction can only be started inside an open transaction."); }
            m_mark = m_doc.m_undo.Count;
            return TransactionStatus.Started;
        }

        public TransactionStatus Commit() { m_mark = -1; return TransactionStatus.Committed; }

        public TransactionStatus RollBack()
        {
            if (m_mark < 0) { throw new Exceptions.InvalidOperationException("The sub-transaction has not been started."); }
            for (int i = m_doc.m_undo.Count - 1; i >= m_mark; i--) { m_doc.m_undo[i](); m_doc.m_undo.RemoveAt(i); }
            m_mark = -1;
            return TransactionStatus.RolledBack;
        }

        public void Dispose() { if (m_mark >= 0) { RollBack(); } }
    }

    public enum FailureProcessingResult { Continue, ProceedWithCommit, ProceedWithRollBack, WaitForUserInput }

    public partial class FailureDefinitionId
    {
        internal string m_name;
        internal FailureDefinitionId(string name) { m_name = name; }
        public override bool Equals(object obj) => obj is FailureDefinitionId f && f.m_name == m_name;
        public override int GetHashCode() => m_name.GetHashCode();
        public static bool operator ==(FailureDefinitionId a, FailureDefinitionId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(FailureDefinitionId a, FailureDefinitionId b) => !(a == b);
    }

    public static class BuiltInFailures
    {
        public static class InaccurateFailures
        {
            public static FailureDefinitionId InaccurateSketchLine { get; } = new FailureDefinitionId("线略微偏离轴, 可能会导致不准确.");
            public static FailureDefinitionId InaccurateWall { get; } = new FailureDefinitionId("墙略微偏离轴, 可能会导致不准确.");
        }
    }

    public partial class FailureMessageAccessor
    {
        internal FailureDefinitionId m_id;
        public FailureDefinitionId GetFailureDefinitionId() => m_id;
        public string GetDescriptionText() => m_id.m_name;
    }

    public partial class FailuresAccessor
    {
        internal List<FailureMessageAccessor> m_list;
        public IList<FailureMessageAccessor> GetFailureMessages() => m_list.ToList();
        public void DeleteWarning(FailureMessageAccessor failure) => m_list.Remove(failure);
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor m_pre;
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { m_pre = preprocessor; return this; }
    }

    public static partial class ElementTransformUtils
    {
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle) =>
            Loc(document, elementToRotate).Rotate(axis, angle);

        public static void RotateElements(Document document, ICollection<ElementId> elementsToRotate, Line axis, double angle)
        {
            foreach (ElementId id in elementsToRotate) { RotateElement(document, id, axis, angle); }
        }

        static Location Loc(Document doc, ElementId id)
        {
            Location l = doc.GetElement(id)?.Location;
            if (l == null) { throw new Exceptions.ArgumentException("The element cannot be moved or rotated."); }
            return l;
        }
    }

    public class ElementSet : IEnumerable
    {
        internal readonly List<Element> m_list = new List<Element>();
        public int Size => m_list.Count;
        public bool IsEmpty => m_list.Count == 0;
        public bool Insert(Element element) { if (m_list.Contains(element)) { return false; } m_list.Add(element); return true; }
        public bool Contains(Element element) => m_list.Contains(element);
        public void Clear() => m_list.Clear();
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
        public ElementSetIterator ForwardIterator() => new ElementSetIterator { m_list = m_list.ToList() };
    }

    public class ElementSetIterator : IEnumerator
    {
        internal List<Element> m_list;
        int m_i = -1;
        public object Current => m_list[m_i];
        public bool MoveNext() => ++m_i < m_list.Count;
        public void Reset() { m_i = -1; }
    }

    public class ElementArray : IEnumerable
    {
        internal readonly List<Element> m_list = new List<Element>();
        public int Size => m_list.Count;
        public bool IsEmpty => m_list.Count == 0;
        [System.Runtime.CompilerServices.IndexerName("ItemAt")]
        public Element this[int index] => m_list[index];
        public void Append(Element element) => m_list.Add(element);
        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        internal DB.Document m_doc;

        // 标记放在视图里, 类别随被标记图元 (门标记/窗标记...)
        public IndependentTag NewTag(View view, Element element, bool addLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ headPosition)
        {
            string cat = element.Category?.Name + "标记";
            IndependentTag tag = new IndependentTag
            {
                m_tagged = element.Id, m_head = headPosition, m_ownerViewId = view.Id, m_leader = addLeader, TagOrientation = tagOrientation,
                m_cat = m_doc.Settings.Categories.get_Item(cat), m_loc = new LocationPoint { m_pt = headPosition }
            };
            return (IndependentTag)m_doc.AddElement(tag);
        }
    }

    public partial class FamilyItemFactory
    {
        internal DB.Document m_doc;

        public DetailCurveArray NewDetailCurveArray(View view, CurveArray curves)
        {
            DetailCurveArray a = new DetailCurveArray();
            foreach (Curve c in curves) { a.m_list.Add(m_doc.Create.NewDetailCurve(view, c)); }
            return a;
        }
    }
}
