/*
 * Keeps static objects that are created when each class is first used. Every caller then reads and
 * changes the same instances instead of passing them around.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

using ValdeFen;

namespace TgWinDoor
{
    public static class GLOBAL_WINDOOR
    {
        public static WinDoorData m_DlgData = new WinDoorData();
        public static WinDoorTableData m_TableData = new WinDoorTableData();
        public static WinDoorJig m_Jig = new WinDoorJig();
    }

    public static class GLOBAL_SETID
    {
        public static SetIdDlgData m_DlgData = new SetIdDlgData();
    }
}
