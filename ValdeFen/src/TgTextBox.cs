using System.Windows.Forms;

namespace ValdeFen
{
    /// <summary>
    /// 软件统一风格的文本框，TgTextBoxNum 的基类
    /// </summary>
    public class TgTextBox : TextBox
    {
    }
}
