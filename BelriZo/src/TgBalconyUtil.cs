using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace BelriZo
{
    /// <summary>
    /// 阳台的几何与类型
    /// </summary>
    public static class TgBalconyUtil
    {
        //绘制用: 楼板轮廓, 左侧墙 A, 外墙 B, 右侧墙 C (墙中线)
        public struct BalconyDrawStruct
        {
            public CurveArray FloorCurveArray;
            public Curve WallA;
            public Curve WallB;
            public Curve WallC;
        }
        //预览用: 外轮廓 1-4, 内轮廓 1-4, 凹阳台/半边阳台的左右内角点
        public struct BalconyJigStruct
        {
            public XYZ ptWallOut1, ptWallOut2, ptWallOut3, ptWallOut4;
            public XYZ ptWallIn1, ptWallIn2, ptWallIn3, ptWallIn4;
            public XYZ ptLeftSide, ptRightSide;
        }

        //起点 p1, 终点 p2, 挑出方向 pDir, 标高 level 上
        public static void CalcDrawPoint(UIDocument uiDoc, XYZ p1, XYZ p2, XYZ pDir, double level, double excendLength, double fenceWidth, ref BalconyDrawStruct drawStruct)
        {
            p1 = new XYZ(p1.X, p1.Y, level);
            p2 = new XYZ(p2.X, p2.Y, level);
            XYZ u = (p2 - p1).Normalize();
            XYZ d = new XYZ(pDir.X, pDir.Y, 0).Normalize();
            XYZ ext = d * excendLength;
            drawStruct.FloorCurveArray = new CurveArray();
            drawStruct.FloorCurveArray.Append(Line.CreateBound(p1, p2));
            drawStruct.FloorCurveArray.Append(Line.CreateBound(p2, p2 + ext));
            drawStruct.FloorCurveArray.Append(Line.CreateBound(p2 + ext, p1 + ext));
            drawStruct.FloorCurveArray.Append(Line.CreateBound(p1 + ext, p1));
            XYZ outMid = d * (excendLength - fenceWidth / 2);
            drawStruct.WallB = Line.CreateBound(p1 + outMid, p2 + outMid);
            drawStruct.WallA = Line.CreateBound(p1 + u * fenceWidth / 2, p1 + u * fenceWidth / 2 + outMid);
            drawStruct.WallC = Line.CreateBound(p2 - u * fenceWidth / 2, p2 - u * fenceWidth / 2 + outMid);
        }

        public static void CalcJigPoint(XYZ p1, XYZ p2, XYZ pDir, double excendLength, double fenceWidth, ref BalconyJigStruct jigStruct)
        {
            XYZ u = (p2 - p1).Normalize();
            XYZ ext = pDir * excendLength;
            XYZ inExt = pDir * (excendLength - fenceWidth);
            jigStruct.ptWallOut1 = p1;
            jigStruct.ptWallOut2 = p1 + ext;
            jigStruct.ptWallOut3 = p2 + ext;
            jigStruct.ptWallOut4 = p2;
            jigStruct.ptWallIn1 = p1 + u * fenceWidth;
            jigStruct.ptWallIn2 = p1 + u * fenceWidth + inExt;
            jigStruct.ptWallIn3 = p2 - u * fenceWidth + inExt;
            jigStruct.ptWallIn4 = p2 - u * fenceWidth;
            jigStruct.ptLeftSide = p1 + inExt;
            jigStruct.ptRightSide = p2 + inExt;
        }

        public static string GetFloorTypeName(string strMaterial, double dThick)
        {
            return "阳台板-" + strMaterial + "-" + dThick + "mm";
        }

        public static string GetWallTypeName(string strMaterial, double dThick)
        {
            return "阳台栏板-" + strMaterial + "-" + dThick + "mm";
        }

        //已有同名类型则直接用, 否则复制一个楼板类型: 单层结构, 厚度 dThick (内部单位)
        public static void CreateBalconyFloorType(Document doc, string strTypeName, string strMaterial, double dThick, out FloorType floorType)
        {
            floorType = null;
            foreach (FloorType ft in new FilteredElementCollector(doc).OfClass(typeof(FloorType)))
            {
                if (ft.Name == strTypeName)
                {
                    floorType = ft;
                    return;
                }
                floorType = floorType ?? ft;
            }
            floorType = floorType.Duplicate(strTypeName) as FloorType;
            CompoundStructure cs = floorType.GetCompoundStructure();
            cs.SetLayers(new List<CompoundStructureLayer> { new CompoundStructureLayer(dThick, MaterialFunctionAssignment.Structure, GetMaterialId(doc, strMaterial)) });
            floorType.SetCompoundStructure(cs);
        }

        public static void CreateBalconyWallType(Document doc, string strTypeName, string strMaterial, double dThick, out WallType wallType)
        {
            wallType = null;
            foreach (WallType wt in new FilteredElementCollector(doc).OfClass(typeof(WallType)))
            {
                if (wt.Name == strTypeName)
                {
                    wallType = wt;
                    return;
                }
                if (wallType == null && wt.Kind == WallKind.Basic)
                {
                    wallType = wt;
                }
            }
            wallType = wallType.Duplicate(strTypeName) as WallType;
            CompoundStructure cs = wallType.GetCompoundStructure();
            cs.SetLayers(new List<CompoundStructureLayer> { new CompoundStructureLayer(dThick, MaterialFunctionAssignment.Structure, GetMaterialId(doc, strMaterial)) });
            wallType.SetCompoundStructure(cs);
        }

        //按名称找材质, 没有则新建
        private static ElementId GetMaterialId(Document doc, string strMaterial)
        {
            foreach (Material mat in new FilteredElementCollector(doc).OfClass(typeof(Material)))
            {
                if (mat.Name == strMaterial)
                {
                    return mat.Id;
                }
            }
            return Material.Create(doc, strMaterial);
        }
    }
}
