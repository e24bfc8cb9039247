namespace IxsaTix
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class AxisRes
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal AxisRes()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("IxsaTix.AxisRes", typeof(AxisRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap 双侧标注
        {
            get
            {
                object obj = ResourceManager.GetObject("双侧标注", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap 多轴
        {
            get
            {
                object obj = ResourceManager.GetObject("多轴", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap 弧线轴网
        {
            get
            {
                object obj = ResourceManager.GetObject("弧线轴网", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap 弧线轴网_按下
        {
            get
            {
                object obj = ResourceManager.GetObject("弧线轴网_按下", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap 弧线轴网_正常
        {
            get
            {
                object obj = ResourceManager.GetObject("弧线轴网_正常", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap 直线轴网
        {
            get
            {
                object obj = ResourceManager.GetObject("直线轴网", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap 直线轴网_按下
        {
            get
            {
                object obj = ResourceManager.GetObject("直线轴网_按下", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap 直线轴网_正常
        {
            get
            {
                object obj = ResourceManager.GetObject("直线轴网_正常", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap 绘制_回复上次_一般
        {
            get
            {
                object obj = ResourceManager.GetObject("绘制_回复上次_一般", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap 绘制_回复上次_单击
        {
            get
            {
                object obj = ResourceManager.GetObject("绘制_回复上次_单击", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap 绘制_回复上次_经过
        {
            get
            {
                object obj = ResourceManager.GetObject("绘制_回复上次_经过", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }
    }
}
