namespace ValdeFen.Properties
{
    /// <summary>
    /// 轴网/标注/文字样式名与按键图片 (Resources.resx)
    /// </summary>
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal Resources() { }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ValdeFen.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        public static string TG_LINER_LINE_HIDE
        {
            get { return ResourceManager.GetString("TG_LINER_LINE_HIDE"); }
        }

        public static string TG_LINER_LINE_SHOW_4d5_1d0
        {
            get { return ResourceManager.GetString("TG_LINER_LINE_SHOW_4d5_1d0"); }
        }

        public static string TG_LINER_LINE_SHOW_4d5_0d7
        {
            get { return ResourceManager.GetString("TG_LINER_LINE_SHOW_4d5_0d7"); }
        }

        public static string TG_LINER_LINE_SHOW_4d5_0d5
        {
            get { return ResourceManager.GetString("TG_LINER_LINE_SHOW_4d5_0d5"); }
        }

        public static string TG_LINER_LINE_SHOW_3d0_1d0
        {
            get { return ResourceManager.GetString("TG_LINER_LINE_SHOW_3d0_1d0"); }
        }

        public static string TG_LINER_LINE_SHOW_3d0_0d7
        {
            get { return ResourceManager.GetString("TG_LINER_LINE_SHOW_3d0_0d7"); }
        }

        public static string TG_LINER_LINE_SHOW_3d0_0d5
        {
            get { return ResourceManager.GetString("TG_LINER_LINE_SHOW_3d0_0d5"); }
        }

        public static string TG_LINER_ARC_HIDE
        {
            get { return ResourceManager.GetString("TG_LINER_ARC_HIDE"); }
        }

        public static string TG_LINER_ARC_SHOW_4d5_1d0
        {
            get { return ResourceManager.GetString("TG_LINER_ARC_SHOW_4d5_1d0"); }
        }

        public static string TG_LINER_ARC_SHOW_3d0_1d0
        {
            get { return ResourceManager.GetString("TG_LINER_ARC_SHOW_3d0_1d0"); }
        }

        public static string TG_LINER_GRID_DIM_3MM
        {
            get { return ResourceManager.GetString("TG_LINER_GRID_DIM_3MM"); }
        }

        public static string TG_LINER_DIM_3MM
        {
            get { return ResourceManager.GetString("TG_LINER_DIM_3MM"); }
        }

        public static string TG_TEXT_Tg_Sample_3d0
        {
            get { return ResourceManager.GetString("TG_TEXT_Tg_Sample_3d0"); }
        }

        public static string TG_TEXT_Tg_Sample_5d0
        {
            get { return ResourceManager.GetString("TG_TEXT_Tg_Sample_5d0"); }
        }

        public static string TG_ARROW_NONE
        {
            get { return ResourceManager.GetString("TG_ARROW_NONE"); }
        }

        public static string TG_ARROW_PRELUDE
        {
            get { return ResourceManager.GetString("TG_ARROW_PRELUDE"); }
        }

        public static string TG_LEADER_PRELUDE
        {
            get { return ResourceManager.GetString("TG_LEADER_PRELUDE"); }
        }

        public static global::System.Drawing.Bitmap 确定按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("确定按键正常"); }
        }

        public static global::System.Drawing.Bitmap 确定按键经过
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("确定按键经过"); }
        }

        public static global::System.Drawing.Bitmap 确定按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("确定按键按下"); }
        }

        public static global::System.Drawing.Bitmap 取消按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("取消按键正常"); }
        }

        public static global::System.Drawing.Bitmap 取消按键经过
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("取消按键经过"); }
        }

        public static global::System.Drawing.Bitmap 取消按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("取消按键按下"); }
        }
    }
}
