/*
 * Holds the index symbol dialog's settings in one shared instance, GLOBAL_INDEXSYMBOL.m_DlgData.
 * IndexSymbolDlg reads it when built and overwrites it in RecordDlgData, so the last values are
 * offered again next time.
 */
using System.Drawing;

namespace TgSymbol
{
    /// <summary>
    /// 索引符号数据 (长度为内部单位英尺, 由对话框按视图比例换算)
    /// </summary>
    public class IndexSymbolData
    {
        /// <summary>
        /// Must be set before IndexSymbolDlg is built, because its constructor and both length
        /// conversions reach the document and its active view through it.
        /// </summary>
        public Autodesk.Revit.UI.UIDocument m_UiDoc = null;
        public bool m_bExit;
        public Point m_DlgLocation = new Point(160, 40);

        public string m_strTextTop = "";
        public string m_strTextBottom = "";
        public string m_strIndexTop = "1";
        public string m_strIndexBottom = "-";
        public string m_strTextType = ValdeFen.Properties.Resources.TG_TEXT_Tg_Sample_3d0;
        public string m_strIndexType = ValdeFen.Properties.Resources.TG_TEXT_Tg_Sample_3d0;
        /// <summary>
        /// Saved and restored by casting to and from cmbAlign's SelectedIndex, so the enum order
        /// has to match the order of that combo's four items.
        /// </summary>
        public SymbolUtil.SymbolTextAlign m_TextAlign = SymbolUtil.SymbolTextAlign.EAutoAlign;

        public bool m_bFixAngle;
        public double m_dFixAngle = 45;
        /// <summary>
        /// 索引圆半径, 剖切线长度与偏移 (1:100 时纸面 5mm, 6mm, 1mm)
        /// </summary>
        public double m_dRadius = 500 / 304.8;
        public double m_dDissecLength = 600 / 304.8;
        public double m_dDissecOff = 100 / 304.8;

        public enum IndexKind
        {
            /// <summary>
            /// 剖视索引
            /// </summary>
            EDissect,
            /// <summary>
            /// 普通索引
            /// </summary>
            EIndex
        }
        public IndexKind m_IndexKind = IndexKind.EIndex;
    }

    public static class GLOBAL_INDEXSYMBOL
    {
        public static IndexSymbolData m_DlgData = new IndexSymbolData();
    }
}

// DrawIndexSymbol.cs 引用的命名空间, 无类型
namespace TgTools { }
