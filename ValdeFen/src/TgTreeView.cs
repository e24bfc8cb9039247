using System.Windows.Forms;

namespace ValdeFen
{
    /// <summary>
    /// 软件统一风格的树形列表
    /// </summary>
    public class TgTreeView : TreeView
    {
    }
}
