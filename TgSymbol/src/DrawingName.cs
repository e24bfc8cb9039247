/*
 * Holds the settings of a drawing-name annotation in a DrawingNameData object that a static class
 * keeps for the whole process, plus static helpers that take all their input as parameters. The
 * helpers find a text note type by partial name, draw a model line on a new horizontal sketch
 * plane and give it a thin or wide line style, and map a point from an element's own coordinates
 * to project coordinates through a Transform.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using ValdeFen;
using System.Windows.Forms;
using System.Drawing;

namespace TgSymbol
{
    /// <summary>
    /// 图名数据
    /// </summary>
    public class DrawingNameData
    {
        /// <summary>
        /// 窗体对象
        /// </summary>
        public DrawingNameDlg m_DrawingNameFrom;  
        /// <summary>
        /// 无图名比例框
        /// </summary>
        public bool m_bNoScale = false;
        /// <summary>
        /// 对话框位置
        /// </summary>
        public System.Drawing.Point m_DlgLocation = new System.Drawing.Point(160, 40);
        /// <summary>
        /// 图名文字
        /// </summary>
        public string m_strName = "天正图名标注输入";
        /// <summary>
        ///  图名条目集
        /// </summary>
        public List<string> m_listTextName = new List<string>(); 
        /// <summary>
        /// 符合天正的图名类型
        /// </summary>
        public string m_strNameType = "";
        /// <summary>
        /// 比例
        /// </summary>
        public string m_strScale = "1:100";
        /// <summary>
        /// 比例条目集
        /// </summary>
        public List<string> m_listTextScale = new List<string>();        
        /// <summary>
        /// 符合天正的比例类型
        /// </summary>
        public string m_strScaleType = "";
        /// <summary>
        /// 是否拉齐
        /// </summary>
        public bool m_bOnlyTangent = true;
        /// <summary>
        /// 国标标准绘图
        /// </summary>
        public bool m_bIsGB = true;
    }


    /// <summary>
    /// 全局数据
    /// </summary>
    public static class GLOBAL_DRAWINGNAME
    {
        /// <summary>
        /// 图名界面数据
        /// </summary>
        public static Autodesk.Revit.UI.UIDocument m_UiDoc;
        /// <summary>
        /// Created once with the static class, so the dialog settings stored here stay in place
        /// between command runs while the assembly is loaded.
        /// </summary>
        public static DrawingNameData m_DlgData = new DrawingNameData();
    }

    /// <summary>
    /// 图名用公共函数
    /// </summary>
    public static class DRAWINGNAME_UTIL
    {
        /// <summary>
        /// 获得文字类型，如果没有这一标注预定样式，则用默认
        /// </summary>
        /// <param name="doc">当前文档</param>
        /// <param name="strTypeName"></param>
        /// <param name="textNoteType"></param>
        /// <returns></returns>
        public static bool PrepareTextNoteType(Document doc,
            string strTypeName, ref TextNoteType textNoteType)
        {
            // Returns true only when some TextNoteType name contains strTypeName. On no match the
            // ref argument is left holding the last type iterated, and it returns false.
            bool bFind = false;
            try
            {
                // Any SystemException while enumerating makes the method return false.
                FilteredElementIterator fei = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).GetElementIterator();
                while (fei.MoveNext())
                {
                    textNoteType = fei.Current as TextNoteType;
                    if (textNoteType != null && textNoteType.Name.IndexOf(strTypeName) != -1)
                    {
                        bFind = true;
                        break;
                    }
                }
            }
            catch (SystemException)
            {
                return false;
            }

            return bFind;
        }


        /// <summary>
        /// 绘制一段线条并设置成相应线条即为宽线和细线
        /// </summary>
        /// <param name="doc">绘制线条的文档</param>
        /// <param name="ptStart">起点</param>
        /// <param name="ptEnd">终点</param>
        /// <param name="bIsWidthLine">是否是粗线</param>
        /// <returns></returns>
        public static ModelCurve DrawLine(Document doc,XYZ ptStart,XYZ ptEnd,bool bIsWidthLine)
        {
            //绘制模型线
            Line line = Line.CreateBound(ptStart, ptEnd);
            // The sketch plane is horizontal (normal along Z) and passes through the start point.
            Plane plane = doc.Application.Create.NewPlane(XYZ.BasisZ, ptStart);
            // Each call creates a new SketchPlane element, so the method must run inside an open
            // transaction.
            SketchPlane sketchPlane = SketchPlane.Create(doc, plane);
            ModelCurve modelcurve = doc.Create.NewModelCurve(line, sketchPlane);

            //设置模型线样式
            GraphicsStyle gctype = null;
            // The style is chosen by substring: the first GraphicsStyle whose name contains the
            // thin or wide name wins.
            string strGraphicsName = "细线";
            if (bIsWidthLine)
            {
                strGraphicsName = "宽线";
            }
            //查找相应对象
            bool bFind = false;
            // If enumeration throws or nothing matches, the curve keeps its default line style and
            // is still returned.
            try
            {
                FilteredElementIterator fei = new FilteredElementCollector(doc).OfClass(typeof(GraphicsStyle)).GetElementIterator();
                while (fei.MoveNext())
                {
                    gctype = fei.Current as GraphicsStyle;
                    if (gctype != null && gctype.Name.IndexOf(strGraphicsName) != -1)
                    {
                        bFind = true;
                        break;
                    }
                }
            }
            catch (SystemException)
            {
                bFind = false;
            }

            if (bFind)
            {
                modelcurve.LineStyle = gctype;
            }

            return modelcurve;
        }

        /// <summary>
        /// 转换点的坐标系统
        /// </summary>
        /// <param name="point"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static XYZ TransformPoint(XYZ point, Transform transform)
        {

            //图元从自身坐标到项目坐标的转换矩阵,就是将自身坐标转换为项目坐标
            double x1 = point.X;      //以族内构件中心为原点的坐标
            // Computes origin + x * BasisX + y * BasisY + z * BasisZ. For BasisX (0,1,0), BasisY
            // (-1,0,0), BasisZ (0,0,1), origin (10,0,0) and point (2,3,0), the result is (7,2,0).
            double y1 = point.Y;
            double z1 = point.Z;

            XYZ basisX = transform.get_Basis(0);   //图元x轴在项目中坐标方向
            XYZ basisY = transform.get_Basis(1);   //图元y轴在项目中坐标方向
            XYZ basisZ = transform.get_Basis(2);   //图元z轴在项目中坐标方向
            XYZ origin = transform.Origin;         //图元在项目中的位置

            //以项目中心的坐标
            double x2 = x1 * basisX.X + y1 * basisY.X + z1 * basisZ.X + origin.X;
            double y2 = x1 * basisX.Y + y1 * basisY.Y + z1 * basisZ.Y + origin.Y;
            double z2 = x1 * basisX.Z + y1 * basisY.Z + z1 * basisZ.Z + origin.Z;

            //返回转换后的值
            return new XYZ(x2, y2, z2);

        }
    }
}
