// 替身: Revit 的功能区 (Autodesk.Revit.UI 的 RibbonPanel/PushButton, 以及 AdWindows 的
// Autodesk.Windows.ComponentManager.Ribbon.Tabs). 图片属性的类型 ImageSource 来自 stubs/PresentationCore; 字段存为 object,
// 运行时不设图片就不加载 WPF.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Autodesk.Revit.UI;

namespace Autodesk.Windows
{
    public class RibbonTab
    {
        internal readonly List<RibbonPanel> m_panels = new List<RibbonPanel>();
        public string Title { get; set; }
        public string Id { get; set; }
    }

    public class RibbonTabCollection : Collection<RibbonTab> { }

    public class RibbonControl
    {
        public RibbonTabCollection Tabs { get; } = new RibbonTabCollection();
    }

    // 中文版 Revit 自带的页签
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = Init();

        static RibbonControl Init()
        {
            RibbonControl r = new RibbonControl();
            foreach (string t in new[] { "建筑", "结构", "钢", "系统", "插入", "注释", "分析", "体量和场地", "协作", "视图", "管理", "附加模块", "修改" })
            {
                r.Tabs.Add(new RibbonTab { Title = t, Id = t });
            }
            return r;
        }
    }
}

namespace Autodesk.Revit.UI
{
    public abstract class RibbonItemData
    {
        internal object m_toolTipImage;
        public string Name { get; set; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public ImageSource ToolTipImage { get => (ImageSource)m_toolTipImage; set => m_toolTipImage = value; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        internal object m_image, m_largeImage;
        public ImageSource Image { get => (ImageSource)m_image; set => m_image = value; }
        public ImageSource LargeImage { get => (ImageSource)m_largeImage; set => m_largeImage = value; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name; Text = text; AssemblyName = assemblyName; ClassName = className;
        }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }

    public abstract class RibbonItem
    {
        internal object m_toolTipImage;
        public string Name { get; internal set; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        public ImageSource ToolTipImage { get => (ImageSource)m_toolTipImage; set => m_toolTipImage = value; }
        public bool Enabled { get; set; } = true;
    }

    public abstract class RibbonButton : RibbonItem
    {
        internal object m_image, m_largeImage;
        public ImageSource Image { get => (ImageSource)m_image; set => m_image = value; }
        public ImageSource LargeImage { get => (ImageSource)m_largeImage; set => m_largeImage = value; }
    }

    public class PushButton : RibbonButton
    {
        public string AssemblyName { get; internal set; }
        public string ClassName { get; internal set; }
    }

    public partial class RibbonPanel
    {
        internal readonly List<RibbonItem> m_items = new List<RibbonItem>();
        public string Name { get; internal set; }
        public string Title { get; set; }
        public IList<RibbonItem> GetItems() => m_items.ToArray();

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            // Only PushButtonData is handled here: any other item data, such as a pulldown or
            // split button, fails this cast with InvalidCastException, whereas Revit's AddItem
            // accepts those types too.
            PushButtonData d = (PushButtonData)itemData;
            PushButton b = new PushButton
            {
                Name = d.Name, ItemText = d.Text, ToolTip = d.ToolTip, AssemblyName = d.AssemblyName, ClassName = d.ClassName,
                m_toolTipImage = d.m_toolTipImage, m_image = d.m_image, m_largeImage = d.m_largeImage
            };
            m_items.Add(b);
            return b;
        }

        /// <summary>
        /// Unlike Revit, which shows stacked items one above another in one column of the panel,
        /// this stub just appends them to the panel as separate items in order.
        /// </summary>
        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2) => new[] { AddItem(item1), AddItem(item2) };
        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2, RibbonItemData item3) => new[] { AddItem(item1), AddItem(item2), AddItem(item3) };
    }
}
