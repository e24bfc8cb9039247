namespace BelriZo
{
    /// <summary>
    /// 阳台设置, 在命令之间保留
    /// </summary>
    public static class GLOBLE_BALCONY
    {
        public static TgBalconyData m_data = new TgBalconyData();
    }
}
