using System.Windows.Forms;

namespace ValdeFen
{
    /// <summary>
    /// 软件统一风格的标签
    /// </summary>
    public class TgLabel : Label
    {
    }
}
