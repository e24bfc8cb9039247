/*
 * Loads a fixed set of images from the project's generated Resources class into public static
 * fields, then registers each one in a shared dictionary under a numeric key. Callers can read an
 * image either directly by field or by its uint key through arResource. Both routes reach the same
 * object, because the static constructor adds the field values and does not read Resources again.
 * All of this runs once, on the first access to any member of TgColumn. Keys start at 1000 and
 * follow field declaration order without gaps.
 */
using System.Collections.Generic;
using System.Drawing;
using TgImageRepository.Properties;

namespace TgImageRepository
{
    /// <summary>
    /// Because the class has an explicit static constructor, the runtime runs every field
    /// initializer and then the constructor exactly once, on the first access to any member. If any
    /// Resources read or Add call throws during that run, every later use of TgColumn fails with
    /// TypeInitializationException.
    /// </summary>
    public static class TgColumn
    {
        /// <summary>
        /// Maps numeric keys to the image fields below and is filled only by the static
        /// constructor, with 62 entries keyed 1000 through 1061. The dictionary is public and
        /// mutable, so any caller can add, replace or remove entries for everyone. Reading a key
        /// outside that range with the indexer throws KeyNotFoundException, while TryGetValue
        /// returns false instead.
        /// </summary>
        public static Dictionary<uint, Image> arResource = new Dictionary<uint, Image>();

        /// <summary>
        /// Each image field is read from Resources once, during type initialization, and then
        /// cached. The dictionary holds the same reference as the field. If a caller later assigns
        /// a new image to a field, arResource keeps the old one, and the reverse also holds.
        /// Disposing the image through either route disposes it for every user of both.
        /// </summary>
        public static Image BiaoZhunZhuDuiHuaKuangShangXiaShuJuZhiHuanAnJian = Resources.标准柱对话框上下数据置换按键;

        public static Image BiaoZhunZhuDuiHuaKuangXiaBanBuFenDiTu = Resources.标准柱对话框下半部分底图;

        public static Image BiaoZhunZhuDuiHuaKuangShanChuZhuZiBuNengShiYong = Resources.标准柱对话框删除柱子不能使用;

        public static Image BiaoZhunZhuDuiHuaKuangShanChuZhuZiAnXia = Resources.标准柱对话框删除柱子按下;

        public static Image BiaoZhunZhuDuiHuaKuangShanChuZhuZiZhengChang = Resources.标准柱对话框删除柱子正常;

        public static Image BiaoZhunZhuDuiHuaKuangShanChuZhuZiJingGuo = Resources.标准柱对话框删除柱子经过;

        public static Image BiaoZhunZhuDuiHuaKuangBanJingAnJianAnXia = Resources.标准柱对话框半径按键按下;

        public static Image BiaoZhunZhuDuiHuaKuangBanJingAnJianZhengChang = Resources.标准柱对话框半径按键正常;

        public static Image BiaoZhunZhuDuiHuaKuangQuXiaoAnJianAnXia = Resources.标准柱对话框取消按键按下;

        public static Image BiaoZhunZhuDuiHuaKuangQuXiaoAnJianZhengChang = Resources.标准柱对话框取消按键正常;

        public static Image BiaoZhunZhuDuiHuaKuangQuXiaoAnJianJingGuo = Resources.标准柱对话框取消按键经过;

        public static Image BiaoZhunZhuDuiHuaKuangXiangYouAnJianAnXia = Resources.标准柱对话框向右按键按下;

        public static Image BiaoZhunZhuDuiHuaKuangXiangYouAnJianZhengChang = Resources.标准柱对话框向右按键正常;

        public static Image BiaoZhunZhuDuiHuaKuangXiangZuoAnJianAnXia = Resources.标准柱对话框向左按键按下;

        /// <summary>
        /// The keys run in the same order as these declarations. This field is the 15th, at
        /// zero-based index 14, so it is stored under 1000 + 14 = 1014. Inserting a new field in
        /// the middle without renumbering the Add calls would break that pattern for everything
        /// after it.
        /// </summary>
        public static Image BiaoZhunZhuDuiHuaKuangXiangZuoAnJianZhengChang = Resources.标准柱对话框向左按键正常;

        public static Image BiaoZhunZhuDuiHuaKuangYuanXingJieMianDiTu = Resources.标准柱对话框圆形界面底图;

        public static Image BiaoZhunZhuDuiHuaKuangDuoBianXingJieMianDiTu = Resources.标准柱对话框多边形界面底图;

        public static Image BiaoZhunZhuDuiHuaKuangKuanXiangShangAnJianAnXia = Resources.标准柱对话框宽向上按键按下;

        public static Image BiaoZhunZhuDuiHuaKuangKuanXiangShangAnJianZhengChang = Resources.标准柱对话框宽向上按键正常;

        public static Image BiaoZhunZhuDuiHuaKuangKuanXiangXiaAnJianAnXia = Resources.标准柱对话框宽向下按键按下;

        public static Image BiaoZhunZhuDuiHuaKuangKuanXiangXiaAnJianZhengChang = Resources.标准柱对话框宽向下按键正常;

        public static Image BiaoZhunZhuDuiHuaKuangZuoYouShuJuZhiHuanAnJian = Resources.标准柱对话框左右数据置换按键;

        public static Image BiaoZhunZhuDuiHuaKuangShiQuZhuZiBuNengShiYong = Resources.标准柱对话框拾取柱子不能使用;

        public static Image BiaoZhunZhuDuiHuaKuangShiQuZhuZiAnXia = Resources.标准柱对话框拾取柱子按下;

        public static Image BiaoZhunZhuDuiHuaKuangShiQuZhuZiZhengChang = Resources.标准柱对话框拾取柱子正常;

        public static Image BiaoZhunZhuDuiHuaKuangShiQuZhuZiJingGuo = Resources.标准柱对话框拾取柱子经过;

        public static Image BiaoZhunZhuDuiHuaKuangTiHuanZhuZiBuNengShiYong = Resources.标准柱对话框替换柱子不能使用;

        public static Image BiaoZhunZhuDuiHuaKuangTiHuanZhuZiAnXia = Resources.标准柱对话框替换柱子按下;

        public static Image BiaoZhunZhuDuiHuaKuangTiHuanZhuZiZhengChang = Resources.标准柱对话框替换柱子正常;

        public static Image BiaoZhunZhuDuiHuaKuangTiHuanZhuZiJingGuo = Resources.标准柱对话框替换柱子经过;

        public static Image BiaoZhunZhuDuiHuaKuangZhuZuKuJieMianDiTu = Resources.标准柱对话框柱族库界面底图;

        public static Image BiaoZhunZhuDuiHuaKuangZhuGaoAnJianAnXia = Resources.标准柱对话框柱高按键按下;

        public static Image BiaoZhunZhuDuiHuaKuangZhuGaoAnJianZhengChang = Resources.标准柱对话框柱高按键正常;

        public static Image BiaoZhunZhuDuiHuaKuangHengXiangAnJianAnXia = Resources.标准柱对话框横向按键按下;

        public static Image BiaoZhunZhuDuiHuaKuangHengXiangAnJianZhengChang = Resources.标准柱对话框横向按键正常;

        public static Image BiaoZhunZhuDuiHuaKuangYanXianBuSheBuNengShiYong = Resources.标准柱对话框沿线布设不能使用;

        public static Image BiaoZhunZhuDuiHuaKuangYanXianBuSheAnXia = Resources.标准柱对话框沿线布设按下;

        public static Image BiaoZhunZhuDuiHuaKuangYanXianBuSheZhengChang = Resources.标准柱对话框沿线布设正常;

        public static Image BiaoZhunZhuDuiHuaKuangYanXianBuSheJingGuo = Resources.标准柱对话框沿线布设经过;

        public static Image BiaoZhunZhuDuiHuaKuangZhiJingAnJianAnXia = Resources.标准柱对话框直径按键按下;

        public static Image BiaoZhunZhuDuiHuaKuangZhiJingAnJianZhengChang = Resources.标准柱对话框直径按键正常;

        /// <summary>
        /// This is the field at zero-based position 41, so arResource[1041] returns this exact
        /// object.
        /// </summary>
        public static Image BiaoZhunZhuDuiHuaKuangJuXingJieMianDiTu = Resources.标准柱对话框矩形界面底图;

        public static Image BiaoZhunZhuDuiHuaKuangQueDingAnJianAnXia = Resources.标准柱对话框确定按键按下;

        public static Image BiaoZhunZhuDuiHuaKuangQueDingAnJianZhengChang = Resources.标准柱对话框确定按键正常;

        public static Image BiaoZhunZhuDuiHuaKuangQueDingAnJianJingGuo = Resources.标准柱对话框确定按键经过;

        public static Image BiaoZhunZhuDuiHuaKuangZhaiXiangShangAnJianAnXia = Resources.标准柱对话框窄向上按键按下;

        public static Image BiaoZhunZhuDuiHuaKuangZhaiXiangShangAnJianZhengChang = Resources.标准柱对话框窄向上按键正常;

        public static Image BiaoZhunZhuDuiHuaKuangZhaiXiangXiaAnJianAnXia = Resources.标准柱对话框窄向下按键按下;

        public static Image BiaoZhunZhuDuiHuaKuangZhaiXiangXiaAnJianZhengChang = Resources.标准柱对话框窄向下按键正常;

        public static Image BiaoZhunZhuDuiHuaKuangZongXiangAnJianAnXia = Resources.标准柱对话框纵向按键按下;

        public static Image BiaoZhunZhuDuiHuaKuangZongXiangAnJianZhengChang = Resources.标准柱对话框纵向按键正常;

        public static Image BiaoZhunZhuDuiHuaKuangZiYouBuSheBuNengShiYong = Resources.标准柱对话框自由布设不能使用;

        public static Image BiaoZhunZhuDuiHuaKuangZiYouBuSheAnXia = Resources.标准柱对话框自由布设按下;

        public static Image BiaoZhunZhuDuiHuaKuangZiYouBuSheZhengChang = Resources.标准柱对话框自由布设正常;

        public static Image BiaoZhunZhuDuiHuaKuangZiYouBuSheJingGuo = Resources.标准柱对话框自由布设经过;

        public static Image BiaoZhunZhuDuiHuaKuangZhouWangKuangXuanBuNengShiYong = Resources.标准柱对话框轴网框选不能使用;

        public static Image BiaoZhunZhuDuiHuaKuangZhouWangKuangXuanAnXia = Resources.标准柱对话框轴网框选按下;

        public static Image BiaoZhunZhuDuiHuaKuangZhouWangKuangXuanZhengChang = Resources.标准柱对话框轴网框选正常;

        public static Image BiaoZhunZhuDuiHuaKuangZhouWangKuangXuanJingGuo = Resources.标准柱对话框轴网框选经过;

        public static Image BiaoZhunZhuDuiHuaKuangBianShuAnJianAnXia = Resources.标准柱对话框边数按键按下;

        public static Image BiaoZhunZhuDuiHuaKuangBianShuAnJianZhengChang = Resources.标准柱对话框边数按键正常;

        /// <summary>
        /// This is the only field that does not share the long common prefix of the others. It is
        /// declared last and receives the last key, 1061.
        /// </summary>
        public static Image JiaoZhuDuiHuaKuangDiTu = Resources.角柱对话框底图;

        /// <summary>
        /// Runs after all the field initializers above, so every field already holds its loaded
        /// image, or null if Resources returned null, before any Add call runs. Add does not check
        /// its values, so a null image would still be stored under its key.
        /// </summary>
        static TgColumn()
        {
            // Dictionary.Add throws ArgumentException on a duplicate key. Because this runs inside
            // the type initializer, reusing a key here would make the whole class unusable. Every
            // new entry needs a key that is not yet in use, such as 1062.
            arResource.Add(1000, BiaoZhunZhuDuiHuaKuangShangXiaShuJuZhiHuanAnJian);
            arResource.Add(1001, BiaoZhunZhuDuiHuaKuangXiaBanBuFenDiTu);
            // Fields that share a stem sit on consecutive keys. For example, the four ShanChuZhuZi
            // variants occupy 1002 through 1005, so a caller can reach every state of one control
            // by offsetting from its first key.
            arResource.Add(1002, BiaoZhunZhuDuiHuaKuangShanChuZhuZiBuNengShiYong);
            arResource.Add(1003, BiaoZhunZhuDuiHuaKuangShanChuZhuZiAnXia);
            arResource.Add(1004, BiaoZhunZhuDuiHuaKuangShanChuZhuZiZhengChang);
            arResource.Add(1005, BiaoZhunZhuDuiHuaKuangShanChuZhuZiJingGuo);
            arResource.Add(1006, BiaoZhunZhuDuiHuaKuangBanJingAnJianAnXia);
            arResource.Add(1007, BiaoZhunZhuDuiHuaKuangBanJingAnJianZhengChang);
            arResource.Add(1008, BiaoZhunZhuDuiHuaKuangQuXiaoAnJianAnXia);
            arResource.Add(1009, BiaoZhunZhuDuiHuaKuangQuXiaoAnJianZhengChang);
            arResource.Add(1010, BiaoZhunZhuDuiHuaKuangQuXiaoAnJianJingGuo);
            arResource.Add(1011, BiaoZhunZhuDuiHuaKuangXiangYouAnJianAnXia);
            arResource.Add(1012, BiaoZhunZhuDuiHuaKuangXiangYouAnJianZhengChang);
            arResource.Add(1013, BiaoZhunZhuDuiHuaKuangXiangZuoAnJianAnXia);
            arResource.Add(1014, BiaoZhunZhuDuiHuaKuangXiangZuoAnJianZhengChang);
            arResource.Add(1015, BiaoZhunZhuDuiHuaKuangYuanXingJieMianDiTu);
            arResource.Add(1016, BiaoZhunZhuDuiHuaKuangDuoBianXingJieMianDiTu);
            arResource.Add(1017, BiaoZhunZhuDuiHuaKuangKuanXiangShangAnJianAnXia);
            arResource.Add(1018, BiaoZhunZhuDuiHuaKuangKuanXiangShangAnJianZhengChang);
            arResource.Add(1019, BiaoZhunZhuDuiHuaKuangKuanXiangXiaAnJianAnXia);
            arResource.Add(1020, BiaoZhunZhuDuiHuaKuangKuanXiangXiaAnJianZhengChang);
            // The keys keep increasing by one in declaration order. This field is at index 21 and
            // gets 1021, right after the pair of KuanXiangXia fields at 1019 and 1020.
            arResource.Add(1021, BiaoZhunZhuDuiHuaKuangZuoYouShuJuZhiHuanAnJian);
            arResource.Add(1022, BiaoZhunZhuDuiHuaKuangShiQuZhuZiBuNengShiYong);
            arResource.Add(1023, BiaoZhunZhuDuiHuaKuangShiQuZhuZiAnXia);
            arResource.Add(1024, BiaoZhunZhuDuiHuaKuangShiQuZhuZiZhengChang);
            arResource.Add(1025, BiaoZhunZhuDuiHuaKuangShiQuZhuZiJingGuo);
            arResource.Add(1026, BiaoZhunZhuDuiHuaKuangTiHuanZhuZiBuNengShiYong);
            arResource.Add(1027, BiaoZhunZhuDuiHuaKuangTiHuanZhuZiAnXia);
            arResource.Add(1028, BiaoZhunZhuDuiHuaKuangTiHuanZhuZiZhengChang);
            arResource.Add(1029, BiaoZhunZhuDuiHuaKuangTiHuanZhuZiJingGuo);
            arResource.Add(1030, BiaoZhunZhuDuiHuaKuangZhuZuKuJieMianDiTu);
            arResource.Add(1031, BiaoZhunZhuDuiHuaKuangZhuGaoAnJianAnXia);
            arResource.Add(1032, BiaoZhunZhuDuiHuaKuangZhuGaoAnJianZhengChang);
            arResource.Add(1033, BiaoZhunZhuDuiHuaKuangHengXiangAnJianAnXia);
            arResource.Add(1034, BiaoZhunZhuDuiHuaKuangHengXiangAnJianZhengChang);
            arResource.Add(1035, BiaoZhunZhuDuiHuaKuangYanXianBuSheBuNengShiYong);
            arResource.Add(1036, BiaoZhunZhuDuiHuaKuangYanXianBuSheAnXia);
            arResource.Add(1037, BiaoZhunZhuDuiHuaKuangYanXianBuSheZhengChang);
            arResource.Add(1038, BiaoZhunZhuDuiHuaKuangYanXianBuSheJingGuo);
            arResource.Add(1039, BiaoZhunZhuDuiHuaKuangZhiJingAnJianAnXia);
            arResource.Add(1040, BiaoZhunZhuDuiHuaKuangZhiJingAnJianZhengChang);
            // The JuXingJieMianDiTu image sits at 1041, between the ZhiJing pair at 1039–1040 and
            // the QueDing group at 1042–1044. Any lookup table kept elsewhere that refers to these
            // numbers depends on this exact sequence.
            arResource.Add(1041, BiaoZhunZhuDuiHuaKuangJuXingJieMianDiTu);
            arResource.Add(1042, BiaoZhunZhuDuiHuaKuangQueDingAnJianAnXia);
            arResource.Add(1043, BiaoZhunZhuDuiHuaKuangQueDingAnJianZhengChang);
            arResource.Add(1044, BiaoZhunZhuDuiHuaKuangQueDingAnJianJingGuo);
            arResource.Add(1045, BiaoZhunZhuDuiHuaKuangZhaiXiangShangAnJianAnXia);
            arResource.Add(1046, BiaoZhunZhuDuiHuaKuangZhaiXiangShangAnJianZhengChang);
            arResource.Add(1047, BiaoZhunZhuDuiHuaKuangZhaiXiangXiaAnJianAnXia);
            arResource.Add(1048, BiaoZhunZhuDuiHuaKuangZhaiXiangXiaAnJianZhengChang);
            arResource.Add(1049, BiaoZhunZhuDuiHuaKuangZongXiangAnJianAnXia);
            arResource.Add(1050, BiaoZhunZhuDuiHuaKuangZongXiangAnJianZhengChang);
            arResource.Add(1051, BiaoZhunZhuDuiHuaKuangZiYouBuSheBuNengShiYong);
            arResource.Add(1052, BiaoZhunZhuDuiHuaKuangZiYouBuSheAnXia);
            arResource.Add(1053, BiaoZhunZhuDuiHuaKuangZiYouBuSheZhengChang);
            arResource.Add(1054, BiaoZhunZhuDuiHuaKuangZiYouBuSheJingGuo);
            arResource.Add(1055, BiaoZhunZhuDuiHuaKuangZhouWangKuangXuanBuNengShiYong);
            arResource.Add(1056, BiaoZhunZhuDuiHuaKuangZhouWangKuangXuanAnXia);
            arResource.Add(1057, BiaoZhunZhuDuiHuaKuangZhouWangKuangXuanZhengChang);
            arResource.Add(1058, BiaoZhunZhuDuiHuaKuangZhouWangKuangXuanJingGuo);
            arResource.Add(1059, BiaoZhunZhuDuiHuaKuangBianShuAnJianAnXia);
            arResource.Add(1060, BiaoZhunZhuDuiHuaKuangBianShuAnJianZhengChang);
            // This is the final registration. After it, arResource holds 62 entries, one for each
            // image field, and the constructor does nothing more. Any image added to this class
            // only becomes reachable by key if a matching Add line is appended here.
            arResource.Add(1061, JiaoZhuDuiHuaKuangDiTu);
        }
    }
}
