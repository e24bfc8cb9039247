/*
 * Holds the settings of a multi-label annotation dialog: the Revit UI document, an exit flag,
 * dialog position, top and bottom text, a fixed angle, text and arrow types, arrow size, alignment
 * and leader style, several paired with string lists. One static instance keeps these values
 * shared for the whole process.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Drawing;

namespace TgSymbol
{
    public class MultiLabelData
    {
        public Autodesk.Revit.UI.UIDocument m_UiDoc=null;
        public bool m_bExit;
        /// <summary>
        /// Default dialog location is x 160, y 40.
        /// </summary>
        public System.Drawing.Point m_DlgLocation = new System.Drawing.Point(160, 40);

        public string m_strTextTop = "";
        public List<string> m_listTextTop = new List<string>();
        public string m_strTextBottom = "";
        public List<string> m_listTextBottom = new List<string>();

        public bool m_bFixAngle;
        public double m_dFixAngle;
        public List<string> m_listFixAngle = new List<string>();
        public string m_strTextType = ValdeFen.Properties.Resources.TG_TEXT_Tg_Sample_3d0;
        public string m_strArrowType = "箭头 30 度";
        public string m_strArrowSize = "";
        public List<string> m_listArrowSize = new List<string>();
        public SymbolUtil.SymbolTextAlign m_TextAlign = SymbolUtil.SymbolTextAlign.EEndAlign;

        public enum MultiLeaderType
        {
            /// <summary>
            /// EEmit is 0, so an unset m_LeaderType means EEmit; EParallel and EOneline follow as 1
            /// and 2.
            /// </summary>
            EEmit = 0,
            EParallel,
            EOneline
        }
        public MultiLeaderType m_LeaderType;
    }
    public static class GLOBAL_MULTILEADER
    {
        /// <summary>
        /// Created once when the class is first used, so every caller reads and changes the same
        /// object.
        /// </summary>
        public static MultiLabelData m_DlgData=new MultiLabelData();
    }
}
