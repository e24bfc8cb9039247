/*
 * A picture box that invalidates itself on the wall tab page's PICBOX_PAINT message, then still
 * passes every message to the base handler.
 */
using System.Windows.Forms;
using ValdeFen;

namespace SelmeZo
{
    /// <summary>
    /// 墙对话框的预览图框：收到 PICBOX_PAINT 消息时重画
    /// </summary>
    public class TgWallPicBox : TgPictureBox
    {
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == TgWallTabPage.PICBOX_PAINT)
            {
                Invalidate();
            }
            base.WndProc(ref m);
        }
    }
}
