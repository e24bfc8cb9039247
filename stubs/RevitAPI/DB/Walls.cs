// 替身: Revit API 的墙 (Autodesk.Revit.DB: Wall.Create, 插入件, 墙类型的复合结构 CompoundStructure; 以墙为宿主的
// 族实例 Creation.Document.NewFamilyInstance, Structure.StructuralType).
// 复合结构的层由外到内; 墙类型给出副本, SetCompoundStructure 写回并把类型宽度设为各层之和.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum MaterialFunctionAssignment { None, Structure, Substrate, Insulation, Finish1, Finish2, Membrane, StructuralDeck }

    public class CompoundStructureLayer
    {
        public CompoundStructureLayer() { }
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId) { Width = width; Function = function; MaterialId = materialId; }
        public MaterialFunctionAssignment Function { get; set; }
        public double Width { get; set; }
        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;
        internal CompoundStructureLayer Copy() => (CompoundStructureLayer)MemberwiseClone();
    }

    public partial class CompoundStructure
    {
        internal List<CompoundStructureLayer> m_layers = new List<CompoundStructureLayer>();
        public int LayerCount => m_layers.Count;
        public int StructuralMaterialIndex { get; set; } = -1;
        public double GetWidth() => m_layers.Sum(l => l.Width);
        public IList<CompoundStructureLayer> GetLayers() => m_layers.Select(l => l.Copy()).ToList();

        // 层宽不得为负
        public void SetLayers(IList<CompoundStructureLayer> layers)
        {
            if (layers.Any(l => l.Width < 0)) { throw new Exceptions.ArgumentException("A layer width is negative."); }
            m_layers = layers.Select(l => l.Copy()).ToList();
        }

        internal CompoundStructure Copy() => new CompoundStructure { m_layers = m_layers.Select(l => l.Copy()).ToList(), StructuralMaterialIndex = StructuralMaterialIndex };
    }

    public partial class WallType
    {
        /// <summary>
        /// A null m_cs makes GetCompoundStructure return one structure layer as wide as the type,
        /// while Revit returns null for a wall type that has no compound structure, such as a
        /// curtain or stacked wall.
        /// </summary>
        internal CompoundStructure m_cs;

        // 没有复合结构的类型视为一个宽度为类型宽度的结构层
        public CompoundStructure GetCompoundStructure() =>
            m_cs?.Copy() ?? new CompoundStructure { m_layers = { new CompoundStructureLayer(Width, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) }, StructuralMaterialIndex = 0 };

        public void SetCompoundStructure(CompoundStructure structure)
        {
            CompoundStructure old = m_cs;
            Parameter w = get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM);
            object oldWidth = w?.Value;
            m_doc.Changed(this, () => { m_cs = old; w?.Raw(oldWidth); });
            m_cs = structure.Copy();
            w?.Raw(m_cs.GetWidth());
        }

        internal override Element CloneElement()
        {
            WallType t = (WallType)base.CloneElement();
            t.m_cs = m_cs?.Copy();
            return t;
        }
    }

    public partial class Wall
    {
        // 默认墙类型 (文档里第一个基本墙), 不连接高度 3000 mm
        public static Wall Create(Document document, Curve curve, ElementId levelId, bool structural)
        {
            // Takes the first basic wall type found in the document, where Revit uses the
            // document's default wall type.
            WallType t = document.First<WallType>(x => x.Kind == WallKind.Basic);
            return Create(document, curve, t?.Id ?? ElementId.InvalidElementId, levelId, 3000 / 304.8, 0, false, structural);
        }

        // 类型须为墙类型, 标高须为标高, 定位线须有界且不短于 1 mm
        public static Wall Create(Document document, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset, bool flip, bool structural)
        {
            if (!(document.GetElement(wallTypeId) is WallType) || !(document.GetElement(levelId) is Level) || !curve.IsBound || curve.Length < 1 / 304.8)
            {
                throw new Exceptions.ArgumentException("The wall cannot be created.");
            }
            Wall w = new Wall
            {
                m_typeId = wallTypeId, m_levelId = levelId, m_flipped = flip,
                m_cat = document.Settings.Categories.get_Item(BuiltInCategory.OST_Walls), m_loc = new LocationCurve { m_curve = curve.Clone() }
            };
            w.AddParam(BuiltInParameter.WALL_BASE_CONSTRAINT, levelId);
            w.AddParam(BuiltInParameter.WALL_USER_HEIGHT_PARAM, height);
            w.AddParam(BuiltInParameter.WALL_BASE_OFFSET, offset);
            return (Wall)document.AddElement(w);
        }

        internal bool[] m_noJoin = new bool[2];

        // 以本墙为宿主的族实例 (门, 窗...)
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts) =>
            m_doc.m_elems.Values.OfType<FamilyInstance>().Where(f => f.m_host == this).Select(f => f.Id).ToList();
    }
}

namespace Autodesk.Revit.DB
{
    // 墙端 (0 起点, 1 终点) 是否允许与其他墙连接
    public static class WallUtils
    {
        /// <summary>
        /// Only sets the flag, while Revit also breaks a join the wall already has at that end.
        /// </summary>
        public static void DisallowWallJoinAtEnd(Wall wall, int end) { wall.m_doc.Changed(wall, () => wall.m_noJoin[end] = false); wall.m_noJoin[end] = true; }
        public static bool IsWallJoinAllowedAtEnd(Wall wall, int end) => !wall.m_noJoin[end];
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum YJustification { Left, Origin, Center, Right }
    public enum StructuralType { NonStructural, Beam, Brace, Column, Footing, UnknownFraming }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;

    public partial class Document
    {
        // 宿主上的实例: 标高随宿主, 直墙上转向墙的方向; 带实例参数, "标记" 与底高度 (点高出标高的部分)
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, StructuralType structuralType)
        {
            if (!symbol.IsActive) { throw new Exceptions.InvalidOperationException("The symbol is not active."); }
            Curve c = (host.Location as LocationCurve)?.Curve;
            // A host whose location curve is not a line gives rotation 0, where Revit turns the
            // instance to follow a curved wall.
            double rot = c is Line l ? Math.Atan2(l.Direction.Y, l.Direction.X) : 0;
            FamilyInstance fi = new FamilyInstance { m_typeId = symbol.Id, m_host = host, m_levelId = host.LevelId, m_loc = new LocationPoint { m_pt = location, m_rot = rot } };
            fi.m_params.AddRange(symbol.m_instParams.Select(p => p.CloneFor(fi)));
            fi.AddParam(BuiltInParameter.ALL_MODEL_MARK, "");
            fi.AddParam(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM, location.Z - ((m_doc.GetElement(host.LevelId) as Level)?.Elevation ?? 0));
            return (FamilyInstance)m_doc.AddElement(fi);
        }
    }
}
