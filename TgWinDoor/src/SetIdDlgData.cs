/*
 * Holds dialog state: a location, a current ID and a list of IDs, both starting from
 * WinDoorRes.STR_AUTO_ID.
 */
using System.Collections.Generic;
using System.Drawing;

namespace TgWinDoor
{
	public class SetIdDlgData
	{
		public bool m_bResetPostion;
		public Point m_DlgLocation = new Point(160, 40);
		public string m_strID = WinDoorRes.STR_AUTO_ID;
		public List<string> m_listID = new List<string>();

		public SetIdDlgData()
		{
			m_listID.Add(WinDoorRes.STR_AUTO_ID);
		}
	}
}
