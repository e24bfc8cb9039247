/*
 * Keeps the practice-note dialog's settings in one ComposingData, shared through the static
 * GLOBAL_COMPOSING.m_DlgData so that values persist between openings of the dialog.
 */
using System.Collections.Generic;
using System.Drawing;

namespace TgSymbol
{
    /// <summary>
    /// 做法标注数据
    /// </summary>
    public class ComposingData
    {
        /// <summary>
        /// Must be set before a ComposingDlg is constructed, because its constructor reads the
        /// document from this field.
        /// </summary>
        public Autodesk.Revit.UI.UIDocument m_UiDoc = null;
        public Point m_DlgLocation = new Point(160, 40);
        public string m_strTextType = ValdeFen.Properties.Resources.TG_TEXT_Tg_Sample_3d0;
        /// <summary>
        /// 标注文字, 一行一条
        /// </summary>
        public List<string> m_ListMainText = new List<string> { "做法标注输入" };

        /// <summary>
        /// Chooses the text placement, and the dialog's radio buttons map to it.
        /// </summary>
        public enum IndexSymbolType
        {
            /// <summary>
            /// 文字在线端
            /// </summary>
            EOnPort,
            /// <summary>
            /// 文字在线上
            /// </summary>
            EOnLine
        }
        public IndexSymbolType m_enumTextAlign = IndexSymbolType.EOnLine;
    }

    public static class GLOBAL_COMPOSING
    {
        public static ComposingData m_DlgData = new ComposingData();
    }
}
