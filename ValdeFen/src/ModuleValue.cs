/*
 * Declares a nested TgUtility enum of Windows keyboard and mouse message codes, and a Rect struct
 * holding four integer edge coordinates.
 */
using System.Windows.Forms;
using revithook;

namespace ValdeFen
{
	public static partial class TgUtility {
	public enum Message
	{
        WM_KEYDOWN = 0x100,
        WM_KEYUP = 0x101,
        WM_CHAR = 0x102,
        WM_MOUSEMOVE = 0x200,
        WM_LBUTTONDOWN = 0x201,
        WM_LBUTTONUP = 0x202
    }
	}


}

namespace ValdeFen
{
	public struct Rect
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}
}
