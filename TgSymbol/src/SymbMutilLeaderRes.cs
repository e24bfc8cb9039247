namespace TgSymbol.MultiLeader
{
    /// <summary>
    /// 引出标注的缺省值
    /// </summary>
    public static class SymbMutilLeaderRes
    {
        /// <summary>
        /// 缺省箭头大小 (mm)
        /// </summary>
        public const string DEFAULT_ARROW_SIZE = "3";
    }
}
