namespace SelmeZo
{
    /// <summary>
    /// 墙角柱参数（TgCorGlobleVar 中的字段类型）
    /// </summary>
    public class CornerWallColumnParam
    {
    }
}
