namespace BelriZo
{
    //窗口消息
    public enum WindowMessages
    {
        WM_KEYDOWN = 0x100
    }
}
