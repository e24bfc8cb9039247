using System.Windows.Forms;

namespace ValdeFen
{
    /// <summary>
    /// 软件统一风格的图片框，预览图在其 Paint 中绘制
    /// </summary>
    public class TgPictureBox : PictureBox
    {
    }
}
