namespace TgImageRepository.Properties
{
    /// <summary>
    /// 柱、墙对话框的按键与底图 (Resources.resx)
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal Resources() { }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("TgImageRepository.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框上下数据置换按键
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框上下数据置换按键"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框下半部分底图
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框下半部分底图"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框删除柱子不能使用
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框删除柱子不能使用"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框删除柱子按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框删除柱子按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框删除柱子正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框删除柱子正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框删除柱子经过
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框删除柱子经过"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框半径按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框半径按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框半径按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框半径按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框取消按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框取消按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框取消按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框取消按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框取消按键经过
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框取消按键经过"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框向右按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框向右按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框向右按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框向右按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框向左按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框向左按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框向左按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框向左按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框圆形界面底图
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框圆形界面底图"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框多边形界面底图
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框多边形界面底图"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框宽向上按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框宽向上按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框宽向上按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框宽向上按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框宽向下按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框宽向下按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框宽向下按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框宽向下按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框左右数据置换按键
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框左右数据置换按键"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框拾取柱子不能使用
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框拾取柱子不能使用"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框拾取柱子按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框拾取柱子按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框拾取柱子正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框拾取柱子正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框拾取柱子经过
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框拾取柱子经过"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框替换柱子不能使用
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框替换柱子不能使用"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框替换柱子按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框替换柱子按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框替换柱子正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框替换柱子正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框替换柱子经过
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框替换柱子经过"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框柱族库界面底图
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框柱族库界面底图"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框柱高按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框柱高按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框柱高按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框柱高按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框横向按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框横向按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框横向按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框横向按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框沿线布设不能使用
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框沿线布设不能使用"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框沿线布设按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框沿线布设按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框沿线布设正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框沿线布设正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框沿线布设经过
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框沿线布设经过"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框直径按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框直径按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框直径按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框直径按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框矩形界面底图
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框矩形界面底图"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框确定按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框确定按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框确定按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框确定按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框确定按键经过
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框确定按键经过"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框窄向上按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框窄向上按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框窄向上按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框窄向上按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框窄向下按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框窄向下按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框窄向下按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框窄向下按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框纵向按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框纵向按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框纵向按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框纵向按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框自由布设不能使用
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框自由布设不能使用"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框自由布设按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框自由布设按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框自由布设正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框自由布设正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框自由布设经过
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框自由布设经过"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框轴网框选不能使用
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框轴网框选不能使用"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框轴网框选按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框轴网框选按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框轴网框选正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框轴网框选正常"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框轴网框选经过
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框轴网框选经过"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框边数按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框边数按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 标准柱对话框边数按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("标准柱对话框边数按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 角柱对话框底图
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("角柱对话框底图"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框红色按键不能使用
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框红色按键不能使用"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框红色向下按键不能使用
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框红色向下按键不能使用"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框红色向下按键可以使用
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框红色向下按键可以使用"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框宽向上按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框宽向上按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框宽向上按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框宽向上按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框宽向下按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框宽向下按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框宽向下按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框宽向下按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框绿色按键可以使用
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框绿色按键可以使用"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框绿色向上按键不能使用
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框绿色向上按键不能使用"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框绿色向上按键可以使用
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框绿色向上按键可以使用"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框墙宽按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框墙宽按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框墙宽按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框墙宽按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框墙体页面下半部分底图
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框墙体页面下半部分底图"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框窄向上按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框窄向上按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框窄向上按键不能使用
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框窄向上按键不能使用"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框窄向上按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框窄向上按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框窄向下按键按下
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框窄向下按键按下"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框窄向下按键不能使用
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框窄向下按键不能使用"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框窄向下按键正常
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框窄向下按键正常"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框中间向上绿色底图
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框中间向上绿色底图"); }
        }

        internal static global::System.Drawing.Bitmap 墙对话框中间向下红色底图
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("墙对话框中间向下红色底图"); }
        }
    }
}
