namespace SelmeZo
{
    /// <summary>
    /// 构造柱对话框（TgCorGlobleVar 中的字段类型）
    /// </summary>
    public class TgNormConColumnDlg : System.Windows.Forms.Form
    {
    }
}
