namespace JalveFen
{
    /// <summary>
    /// 异形柱创建工具: 导入时每次新建一个
    /// </summary>
    class SpecialColumnCreateUtils
    {
    }
}
