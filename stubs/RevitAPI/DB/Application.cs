// 替身: Revit API 的应用对象与事件 (Autodesk.Revit.ApplicationServices.Application, ControlledApplication,
// Autodesk.Revit.DB.Events). DocumentChanged 在每次提交有改动的事务后发出, sender 为 Application.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Events
{
    public class RevitAPIEventArgs : EventArgs { }

    public class DocumentChangedEventArgs : RevitAPIEventArgs
    {
        readonly Document m_doc;
        readonly List<ElementId> m_added;
        internal DocumentChangedEventArgs(Document doc, IEnumerable<int> added)
        {
            m_doc = doc;
            m_added = added.Select(i => new ElementId(i)).ToList();
        }
        public Document GetDocument() => m_doc;
        public ICollection<ElementId> GetAddedElementIds() => m_added.ToList();
    }

    public class DocumentCreatedEventArgs : RevitAPIEventArgs
    {
        internal DocumentCreatedEventArgs(Document doc) { Document = doc; }
        public Document Document { get; }
    }

    public class DocumentOpenedEventArgs : RevitAPIEventArgs
    {
        internal DocumentOpenedEventArgs(Document doc) { Document = doc; }
        public Document Document { get; }
    }

    public class DocumentClosingEventArgs : RevitAPIEventArgs
    {
        internal DocumentClosingEventArgs(Document doc) { Document = doc; }
        public Document Document { get; }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    using Autodesk.Revit.DB.Events;

    public partial class Application
    {
        internal readonly List<Document> m_docs = new List<Document>();
        internal UI.UIDocument m_activeUIDoc;
        internal int m_iFamilyDocs;   // 新建族文档的个数: 标题为 族1, 族2 ...

        /// <summary>
        /// Always gives "2019" in this stub, whereas Revit reports the version number of the
        /// application that is running.
        /// </summary>
        public string VersionNumber => "2019";
        public Creation.Application Create { get; } = new Creation.Application();

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        internal void RaiseDocumentChanged(DocumentChangedEventArgs e) => DocumentChanged?.Invoke(this, e);
        internal void RaiseDocumentCreated(Document d) => DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs(d));
        internal void RaiseDocumentClosing(Document d) => DocumentClosing?.Invoke(this, new DocumentClosingEventArgs(d));

        // 样板为替身族文件 (见 FamilyFile.cs); 找不到样板时返回 null; 文档标题如 Revit 为 族1, 族2 ...
        public Document NewFamilyDocument(string templateFileName)
        {
            FamilyFile f = FamilyFile.Read(templateFileName);
            if (f == null) { return null; }
            Document doc = new Document(this, "族" + ++m_iFamilyDocs, true) { m_famFile = f };
            doc.m_bFree = true;
            doc.m_ownerFamily = (Family)doc.AddElement(new Family { m_name = doc.Title, m_cat = doc.Settings.Categories.get_Item(f.Category ?? "") });
            doc.AddElement(new ViewFamilyType { m_name = "绘图视图", m_familyName = "绘图视图", ViewFamily = ViewFamily.Drafting });
            ViewFamilyType vt = (ViewFamilyType)doc.AddElement(new ViewFamilyType { m_name = "楼层平面", m_familyName = "楼层平面", ViewFamily = ViewFamily.FloorPlan });
            Level lv = (Level)doc.AddElement(new Level { m_name = "参照标高", m_cat = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Levels) });
            doc.m_activeView = (View)doc.AddElement(new ViewPlan { m_name = "参照标高", m_viewType = ViewType.FloorPlan, m_genLevel = lv, m_typeId = vt.Id });
            // 样板里另列的视图 (view=<ViewType>)
            foreach (string l in f.Lines.Where(x => x.StartsWith("view=")))
            {
                doc.AddElement(new View { m_name = l.Substring(5), m_viewType = (ViewType)Enum.Parse(typeof(ViewType), l.Substring(5)) });
            }
            doc.m_bFree = false;
            m_docs.Add(doc);
            return doc;
        }
    }

    public class ControlledApplication
    {
        internal readonly Application m_app;
        internal ControlledApplication(Application app) { m_app = app; }
        public string VersionNumber => m_app.VersionNumber;
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged { add => m_app.DocumentChanged += value; remove => m_app.DocumentChanged -= value; }
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated { add => m_app.DocumentCreated += value; remove => m_app.DocumentCreated -= value; }
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened { add => m_app.DocumentOpened += value; remove => m_app.DocumentOpened -= value; }
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing { add => m_app.DocumentClosing += value; remove => m_app.DocumentClosing -= value; }
    }
}
