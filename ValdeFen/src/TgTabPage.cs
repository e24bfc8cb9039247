/*
 * A UserControl base whose subclasses inherit one protected TgPictureBox field.
 */
using System.Windows.Forms;

namespace ValdeFen
{
    /// <summary>
    /// 对话框中的一页：子类在其上放控件并自绘，picBox 为页面的预览图框
    /// </summary>
    public class TgTabPage : UserControl
    {
        protected TgPictureBox picBox;
    }
}
