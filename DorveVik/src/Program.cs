using System;
using System.Windows.Forms;

namespace DorveVik
{
    static class Program
    {
        /// <summary>
        /// 启动平台选择程序入口
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before any window is created, so it comes before TgStartDlg is constructed.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new TgStartDlg());
        }
    }
}
