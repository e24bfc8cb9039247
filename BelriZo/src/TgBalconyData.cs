using System.Drawing;

namespace BelriZo
{
    /// <summary>
    /// 阳台对话框数据 (显示单位, 毫米)
    /// </summary>
    public class TgBalconyData
    {
        //阳台类型: 三面阳台, 半边阳台, 凹阳台
        public enum BalKind
        {
            ETreeSideBal,
            EHalfSideBal,
            EDentedBal
        }
        //材质列表, [0] 为阳台板材质
        public static string[] arrMaterial = { "混凝土", "砌体-普通砖", "砌体-空心砖", "砌体-加气砼" };

        public Point m_DlgLocation = new Point(300, 200);
        public double m_dLevel = -50;           //板面相对本层标高
        public double m_dExcendLength = 1500;   //挑出长度
        public double m_dFenceWidth = 100;      //栏板宽度
        public double m_dFenceHeight = 1100;    //栏板高度
        public double m_dBalBeamHeigh = 400;    //梁高
        public double m_dBalPlankThick = 100;   //板厚
        public bool m_bBalHasBeam = false;
        public string m_strMaterial = arrMaterial[1];
        public BalKind m_EBalKind = BalKind.ETreeSideBal;
    }
}
