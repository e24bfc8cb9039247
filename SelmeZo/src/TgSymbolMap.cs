/*
 * Wraps one column family type so the column library tree can group types by family; the type is
 * fixed at construction and read through ElementType.
 */
using Autodesk.Revit.DB;

namespace SelmeZo
{
    /// <summary>
    /// 柱族类型映射：保存一个柱类型，供柱族库树形表按族归类
    /// </summary>
    public class TgSymbolMap
    {
        private FamilySymbol m_elementType;

        public TgSymbolMap(FamilySymbol symbol)
        {
            m_elementType = symbol;
        }

        public FamilySymbol ElementType
        {
            get
            {
                return m_elementType;
            }
        }
    }
}
