namespace IxsaTix
{
    /// <summary>
    /// Holds the dialog's current tab, the active bay type per layout, and the direction options.
    /// </summary>
    public class AxisDlgState
    {
        public ETabState m_SubTabState;

        // 轴跨类型
        public enum EOpenType
        {
            /// <summary>
            /// The rectangular code uses eSK/eXK for the top and bottom sides and eZJ/eYJ for the
            /// left and right sides.
            /// </summary>
            eZJ = 0, //左进
            eYJ = 1, //右进
            eSK = 2, //首开
            eXK = 3, //尾开
            eJJ = 4, //轴内 极径 角度
            eJS = 5, //轴尾 终止轴
            eSSZ = 6, //顺时针
            eNSZ = 7  //逆时针
        }

        public bool m_bExit;
        //当前活跃的矩形直线轴线跨的类型
        public EOpenType m_RectCurGapType;
        //当前活跃的弧形轴线跨的类型
        public EOpenType m_ArcCurGapType;

        // 顺逆时针方向
        public bool m_bArcCurAxisClockwise;
        // 前跨后跨哪个连动
        public bool m_bChangeRear; // 默认是后跨连动，true是后跨，false是前跨

        public AxisDlgState()
        {
            // The dialog opens on the rectangular tab with the bottom side active and the rear
            // part of mixed labels advancing.
            m_RectCurGapType = EOpenType.eXK;
            m_ArcCurGapType = EOpenType.eJJ;
            m_SubTabState = ETabState.eDrawRect;

            m_bArcCurAxisClockwise = false;
            m_bChangeRear = true;
            m_bExit = true;
        }

        public enum ETabState
        {
            eDrawRect = 0, // 绘制直线轴网
            eDrawArc, // 绘制弧线轴网
            eLabelSingle, // 选择直线轴网 根据直线轴网标注一根轴线
            eLabelMulti, // 根据绘制的直线轴网标注所有轴线
        } // 轴线标注类型;

    }
}
