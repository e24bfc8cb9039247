using System.Windows.Forms;

namespace SelmeZo
{
    /// <summary>
    /// 墙体端点连接窗体：只作 TgWallConGlobleVar.GbvDlg 的类型，没有代码使用它
    /// </summary>
    public class TgWallConnection : Form
    {
    }
}
