namespace SelmeZo
{
    /// <summary>
    /// 构造柱几何（TgCorGlobleVar 中的字段类型）
    /// </summary>
    public class NormalColumnGeometry
    {
    }
}
