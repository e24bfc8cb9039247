namespace TgWinDoor
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class WinDoorRes
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal WinDoorRes()
        {
        }

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new System.Resources.ResourceManager("TgWinDoor.WinDoorRes", typeof(WinDoorRes).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string STR_AUTO_ID
        {
            get { return ResourceManager.GetString("STR_AUTO_ID", resourceCulture); }
        }

        internal static System.Drawing.Bitmap SpringUp
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("SpringUp", resourceCulture); }
        }

        internal static System.Drawing.Bitmap SpringUpMove
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("SpringUpMove", resourceCulture); }
        }

        internal static System.Drawing.Bitmap SpringDown
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("SpringDown", resourceCulture); }
        }

        internal static System.Drawing.Bitmap SpringDownMove
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("SpringDownMove", resourceCulture); }
        }
    }
}
