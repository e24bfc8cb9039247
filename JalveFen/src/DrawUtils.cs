/*
 * Draws a full circle as a model curve on a horizontal sketch plane at the centre's height, inside
 * a transaction of its own.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalveFen
{
        /// <summary>
        /// 绘图辅助函数
        /// </summary>
        internal class DrawUtils
        {
            /// <summary>
            /// 绘制圆
            /// </summary>
            public static void DrawCircle(Document doc, XYZ ptCenter, double dRadius)
            {
                // 指定起始角和终止角
                Arc hostCircle = Arc.Create(ptCenter, dRadius, 0.0, 2.0 * Math.PI, XYZ.BasisX, XYZ.BasisY);

                // 绘制在和视图平面垂直的平面上,这里是在地平面上绘制圆
                XYZ origin = new XYZ(0.0, 0.0, ptCenter.Z);
                // The plane's normal is Z and it passes through height ptCenter.Z, so it contains
                // the arc built along the X and Y directions.
                Plane geomPlane = doc.Application.Create.NewPlane(XYZ.BasisZ, origin);

                // 创建一个事务，后面更改模型的操作都需要事务
                Transaction tran = new Transaction(doc, "Create Circle");
                tran.Start();

                SketchPlane sketch = SketchPlane.Create(doc, geomPlane);
                doc.Create.NewModelCurve(hostCircle, sketch);
                // Commit makes the sketch plane and the model curve permanent in the document.
                tran.Commit();
            }
        }
}
