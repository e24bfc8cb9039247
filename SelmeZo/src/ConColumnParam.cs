namespace SelmeZo
{
    /// <summary>
    /// 构件柱参数（TgCorGlobleVar 中的字段类型）
    /// </summary>
    public class ConColumnParam
    {
    }
}
