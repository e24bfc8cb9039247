using System.Windows.Forms;

namespace ValdeFen
{
    /// <summary>
    /// 软件统一风格的列表框
    /// </summary>
    public class TgListBox : ListBox
    {
    }
}
