/*
 * Maps source data to REVIT_Entity wrappers through two independent dispatchers. The first takes a
 * class-name string from imported XML and builds the matching wrapper from the application, level
 * and node. It reads extra XML only for spaces and for equipment. The second classifies an
 * existing Revit element by runtime type and built-in category, and returns a wrapper built
 * without arguments. Both return null when nothing matches, and in both the first matching test
 * wins, so reordering tests changes results.
 */
using System;
using System.Xml;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;

using JalveFen;
namespace JalveFen
{
    /// <summary>
    /// 实体工厂类。
    /// </summary>
    internal sealed class EntityFactory
    {
        /// <summary>
        /// 创建实体
        /// </summary>
        /// <param name="classname">实例名称</param>
        /// <param name="level">实体所在楼层</param>
        /// <param name="node">XML结构数据</param>
        /// <returns>实体</returns>
        public static REVIT_Entity CreateEntity( UIApplication app, string classname, Level level, XmlNode node )
        {
            // 创建墙体
            if( classname == "TCH_WALL" )
            {
                // Class names are compared exactly and case-sensitively, and every wrapper
                // constructor here receives the same app, level and node unchanged.
                return new REVIT_Wall( app, level, node );
            }
            // 创建构件
            if( classname == "TCH_COLUMN" )
            {
                return new REVIT_Column( app, level, node );
            }
            // 门
            if( classname == "TCH_OPENING" )
            {
                return new REVIT_Opening( app, level, node );
            }
            // 轴网
            if( classname == "TCH_AXIS_CURVE" )
            {
                return new REVIT_Grid( app, level, node );
            }
            // 标注
            if( classname == "TCH_DIMENSION2" )
            {
                return new REVIT_Dimension( app, level, node );
            }
            // 幕墙
            if( classname == "TCH_CURTAIN_WALL" )
            {
                return new REVIT_CurtainWall( app, level, node );
            }
            // 如果是实体对象
            if( classname == "TCH_SPACE" )
            {
                // The area feature picks the wrapper: the building-area value yields a floor and
                // any other value a room. If the lookup returns null, no later test matches this
                // class name, and the method ends at the final null.
                string areaFeature = Utility.GetValueFromXml( node, "Area/Area_feature" );
                if (areaFeature != null)
                {
                    if (areaFeature == "建筑面积")
                    {
                        return new REVIT_Floor(app, level, node);
                    }
                    else
                    {
                        return new REVIT_Room(app, level, node);
                    }
                }
            }
            // 直线楼梯
            if( classname == "TCH_LINESTAIR" )
            {
                // Straight stairs and arc stairs share one wrapper type.
                return new REVIT_Stairs( app, level, node );
            }
            // 圆弧楼梯
            if( classname == "TCH_ARCSTAIR" )
            {
                return new REVIT_Stairs( app, level, node );
            }
            // 楼板
            if( classname == "TCH_SLAB" )
            {
                return new REVIT_Floor( app, level, node );
            }
            // 管道
            if( classname == "TCH_PIPE" )
            {
                return new REVIT_Pipe( app, level, node );
            }
            // 线管件
            if( classname == "TCH_PIPEFITTING" )
            {
                return new REVIT_PipeFitting( app, level, node );
            }
            // Equipment needs its name attribute to choose between two wrapper types.
            if( classname == "TCH_EQUIPMENTTWT" )
            {
                // The name attribute is found by a linear scan; without it the method returns null
                // at once.
                XmlAttributeCollection attributes = node.Attributes;
                string name = null;
                foreach (XmlAttribute attr in attributes)
                {
                    if (attr.Name == "name")
                    {
                        name = attr.InnerText;
                        break;
                    }
                }
                if (name == null)
                {
                    return null;
                }

                // Only the sprinkler-head and fire-hydrant names are recognised. Any other name
                // falls through the remaining class-name tests to the final null.
                if (name == "喷头")
                {
                    return new REVIT_Sprinkler(app, level, node);
                }
                else if (name == "消火栓")
                {
                    return new REVIT_FireHydrant(app, level, node);
                }
            }
            // 阀门
            if( classname == "TCH_PIPEVALVE" )
            {
                return new REVIT_PipeValve( app, level, node );
            }
            // 风管
            if( classname == "TCH_DBHVACDUCT" )
            {
                return new REVIT_Duct( app, level, node );
            }
            // 风管件
            if( classname == "TCH_DBHFITTING" )
            {
                return new REVIT_DuctFitting( app, level, node );
            }
            // 风管阀检
            if( classname == "TCH_DBHEQUIPMENT" )
            {
                return new REVIT_DuctValve( app, level, node );
            }
            // 桥架
            if( classname == "TCH_CABLETRY" )
            {
                return new REVIT_CableTray( app, level, node );
            }
            // 桥架管件
            if( classname == "TCH_EFITTING" )
            {
                return new REVIT_CableTrayFitting( app, level, node );
            }
            // 照明
            if( classname == "TCH_BLOCK_LIGHT" )
            {
                return new REVIT_Light( app, level, node );
            }
            // 开关
            if( classname == "TCH_BLOCK_SWITCH" )
            {
                return new REVIT_Switch( app, level, node );
            }
            // 插座
            if( classname == "TCH_BLOCK_SOCKET" )
            {
                return new REVIT_Socket( app, level, node );
            }
            // 集水井
            if( classname == "TCH_WELL" )
            {
                return new REVIT_Well( app, level, node );
            }
            if( classname == "TCH_RADIATOR" )
            {
                return new REVIT_Radiator( app, level, node );
            }
            if( classname == "TCH_CORNER_WINDOW" )
            {
                return new REVIT_CornerWindow( app, level, node );
            }

            // Reached for unknown class names and for the unmatched space and equipment cases
            // above.
            return null;
        }

        // 创建实体
        public static REVIT_Entity CreateEntity(Element ent)
        {
            // Stays null unless a branch below assigns it; the element itself is never passed to
            // the wrapper.
            REVIT_Entity Entity = null;

            // 创建墙体
            if (ent is Wall)
            {
                Wall wall = ent as Wall;

                // Only the basic and curtain wall kinds produce a wrapper; any other kind, such as
                // stacked walls, leaves the result null.
                WallKind kind = wall.WallType.Kind;

                // 一般墙
                if (kind.Equals(WallKind.Basic))
                {
                    Entity = new REVIT_Wall();
                }
                // 幕墙
                else if (kind.Equals(WallKind.Curtain))
                {
                    Entity = new REVIT_CurtainWall();
                }
            }
            else if( ent is FamilyInstance )
            {
                FamilyInstance famInst = ent as FamilyInstance;
                // Built-in category ids equal their BuiltInCategory enum values, so the cast
                // allows direct comparison, and ids of other categories match none of the tested
                // values.
                BuiltInCategory builtInCategory = (BuiltInCategory)famInst.Category.Id.IntegerValue;

                // 门窗
                if (builtInCategory == BuiltInCategory.OST_Windows || builtInCategory == BuiltInCategory.OST_Doors)
                {
                    // Doors and windows share one wrapper.
                    Entity = new REVIT_Opening();
                }
                else if (builtInCategory == BuiltInCategory.OST_Columns || builtInCategory == BuiltInCategory.OST_StructuralColumns)
                {
                    // Architectural and structural columns share one wrapper.
                    Entity = new REVIT_Column();
                }
                else if (builtInCategory == BuiltInCategory.OST_StructuralFraming)
                {
                    Entity = new REVIT_Beam();
                }
                else if (REVIT_Radiator.IsRadiator(famInst))
                {
                    // The radiator, well, block and generic-instance predicates run before the
                    // sprinkler, cable-tray-fitting and mass category tests. An instance accepted
                    // by one of them never reaches those later branches.
                    Entity = new REVIT_Radiator();
                }
                else if (REVIT_Well.IsWell(famInst))
                {
                    Entity = new REVIT_Well();
                }
                else if (REVIT_BLOCK.BelongToClass(builtInCategory))
                {
                    Entity = new REVIT_BLOCK();
                }
                else if (REVIT_FamilyInstance.FamilyInstaceInClass(famInst))
                {
                    Entity = new REVIT_FamilyInstance();
                }
                else if (builtInCategory == BuiltInCategory.OST_Sprinklers)
                {
                    Entity = new REVIT_Sprinkler();
                }
                else if (builtInCategory == BuiltInCategory.OST_CableTrayFitting)
                {
                    Entity = new REVIT_CableTrayFitting();
                }
                else if (builtInCategory == BuiltInCategory.OST_Mass)
                {
                    Entity = new REVIT_Mass();
                }
                else if (REVIT_Light.IsLight(famInst))
                {
                    // The light, socket, switch, duct-fitting and duct-valve predicates are tried
                    // only after every earlier family-instance check has failed.
                    Entity = new REVIT_Light();
                }
                else if (REVIT_Socket.IsSocket(famInst))
                {
                    Entity = new REVIT_Socket();
                }
                else if (REVIT_Switch.IsSwitch(famInst))
                {
                    Entity = new REVIT_Switch();
                }
                else if (REVIT_DuctFitting.IsDuctFitting(famInst))
                {
                    Entity = new REVIT_DuctFitting();
                }
                else if (REVIT_DuctValve.IsDuctValve(famInst))
                {
                    Entity = new REVIT_DuctValve();
                }
            }
            // 屋顶
            else if( ent is FootPrintRoof )
            {
                // Only footprint roofs match here; other roof classes reach the category fallback,
                // which tests only ramps and stairs, and so get null.
                Entity = new REVIT_FootPrintRoof();
            }
            // 楼板
            else if( ent is Floor )
            {
                Entity = new REVIT_Floor();
            }
            // 房间
            else if( ent is Room )
            {
                Entity = new REVIT_Room();
            }
            // 墙饰条
            else if( ent is WallSweep )
            {
                Entity = new REVIT_WallSweep();
            }
            // 栏杆扶手
            else if( ent is Railing )
            {
                Entity = new REVIT_Railing();
            }
            // 标注
            else if( ent is Dimension )
            {
                Entity = new REVIT_Dimension();
            }
            // 轴网
            else if( ent is Grid )
            {
                Entity = new REVIT_Grid();
            }
            // 楼梯
            else if( ent is Stairs )
            {
                // Matches by class only. Elements in the stairs category that are not of this
                // class reach the category fallback and get the block wrapper instead.
                Entity = new REVIT_Stairs();
            }
            // 立管
            else if( ent is Pipe )
            {
                Entity = new REVIT_Pipe();
            }
            // 桥架
            else if( ent is CableTray )
            {
                Entity = new REVIT_CableTray();
            }
            // 幕墙
            else if( ent is CurtainSystem )
            {
                Entity = new REVIT_CurtainSystem();
            }
            // 风管
            else if( ent is Duct )
            {
                Entity = new REVIT_Duct();
            }
            // 类别类型
            else if( ent.Category != null )
            {
                // Reached only by elements that match none of the class tests above; an element
                // without a category returns null.
                BuiltInCategory builtInCategory = (BuiltInCategory)ent.Category.Id.IntegerValue;

                // 坡道
                if( builtInCategory == BuiltInCategory.OST_Ramps )
                {
                    Entity = new REVIT_Ramp();
                }
                // 楼梯
                else if( builtInCategory == BuiltInCategory.OST_Stairs )
                {
                    Entity = new REVIT_BLOCK();
                }
            }

            return Entity;
        }
    }
}
