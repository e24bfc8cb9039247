/*
 * Publishes the wall dialog's button images and background images as public static Image fields,
 * each copied from the matching Resources property when TgWall is first used. Callers share these
 * instances instead of going through the resource getters each time. None of the fields is
 * readonly, so assigning one replaces that image for every later caller.
 */
using System.Drawing;
using TgImageRepository.Properties;

namespace TgImageRepository
{
    /// <summary>
    /// 墙对话框的按键与底图。字段名为资源名的拼音 (QiangDuiHuaKuang = 墙对话框)。
    /// </summary>
    public static class TgWall
    {
        /// <summary>
        /// Each field takes the Resources property whose name it spells in pinyin. The width,
        /// narrow and wall-width buttons come in normal and pressed pairs, and the narrow ones add
        /// a disabled image.
        /// </summary>
        public static Image QiangDuiHuaKuangHongSeAnJianBuNengShiYong = Resources.墙对话框红色按键不能使用;

        public static Image QiangDuiHuaKuangHongSeXiangXiaAnJianBuNengShiYong = Resources.墙对话框红色向下按键不能使用;

        public static Image QiangDuiHuaKuangHongSeXiangXiaAnJianKeYiShiYong = Resources.墙对话框红色向下按键可以使用;

        public static Image QiangDuiHuaKuangKuanXiangShangAnJianAnXia = Resources.墙对话框宽向上按键按下;

        public static Image QiangDuiHuaKuangKuanXiangShangAnJianZhengChang = Resources.墙对话框宽向上按键正常;

        public static Image QiangDuiHuaKuangKuanXiangXiaAnJianAnXia = Resources.墙对话框宽向下按键按下;

        public static Image QiangDuiHuaKuangKuanXiangXiaAnJianZhengChang = Resources.墙对话框宽向下按键正常;

        public static Image QiangDuiHuaKuangLvSeAnJianKeYiShiYong = Resources.墙对话框绿色按键可以使用;

        public static Image QiangDuiHuaKuangLvSeXiangShangAnJianBuNengShiYong = Resources.墙对话框绿色向上按键不能使用;

        public static Image QiangDuiHuaKuangLvSeXiangShangAnJianKeYiShiYong = Resources.墙对话框绿色向上按键可以使用;

        public static Image QiangDuiHuaKuangQiangKuanAnJianAnXia = Resources.墙对话框墙宽按键按下;

        public static Image QiangDuiHuaKuangQiangKuanAnJianZhengChang = Resources.墙对话框墙宽按键正常;

        /// <summary>
        /// The lower-half background of the wall page, not a button image.
        /// </summary>
        public static Image QiangDuiHuaKuangQiangTiYeMianXiaBanBuFenDiTu = Resources.墙对话框墙体页面下半部分底图;

        public static Image QiangDuiHuaKuangZhaiXiangShangAnJianAnXia = Resources.墙对话框窄向上按键按下;

        public static Image QiangDuiHuaKuangZhaiXiangShangAnJianBuNengShiYong = Resources.墙对话框窄向上按键不能使用;

        public static Image QiangDuiHuaKuangZhaiXiangShangAnJianZhengChang = Resources.墙对话框窄向上按键正常;

        public static Image QiangDuiHuaKuangZhaiXiangXiaAnJianAnXia = Resources.墙对话框窄向下按键按下;

        public static Image QiangDuiHuaKuangZhaiXiangXiaAnJianBuNengShiYong = Resources.墙对话框窄向下按键不能使用;

        public static Image QiangDuiHuaKuangZhaiXiangXiaAnJianZhengChang = Resources.墙对话框窄向下按键正常;

        /// <summary>
        /// The green up and red down middle backgrounds pair with the green up and red down button
        /// images above.
        /// </summary>
        public static Image QiangDuiHuaKuangZhongJianXiangShangLvSeDiTu = Resources.墙对话框中间向上绿色底图;

        public static Image QiangDuiHuaKuangZhongJianXiangXiaHongSeDiTu = Resources.墙对话框中间向下红色底图;
    }
}
