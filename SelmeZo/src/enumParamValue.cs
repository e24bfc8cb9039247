namespace SelmeZo
{
    /// <summary>
    /// 标准柱界面编号，与 GlobleVar.GbvCurInterface 的 1、2、3 对应（4 为柱族库界面）
    /// </summary>
    public enum enumParamValue
    {
        TgRectColumn = 1,       //矩形柱
        TgCircleColumn = 2,     //圆柱
        TgMultiColumn = 3       //正多边形柱
    }
}
