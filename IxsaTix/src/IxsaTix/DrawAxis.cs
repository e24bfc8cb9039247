using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace IxsaTix
{
    /// <summary>
    /// 绘制轴网命令 (App.AddMenu 与 Tch.xml 的按钮): 对话框, 预览放置, 生成与标注轴网都在 AxisMain.main.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class DrawAxis : IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            // 预览放置的插入点由 Jig 的 Tg_DocumentChanged 取得
            EventHandler<DocumentChangedEventArgs> handler = new EventHandler<DocumentChangedEventArgs>(GLOBAL_AXIS.g_axisJig.Tg_DocumentChanged);
            // Subscribed only for the duration of main. The finally block removes it even when
            // main throws, so no handler outlives the command.
            cmdData.Application.Application.DocumentChanged += handler;
            try
            {
                return AxisMain.main(cmdData);
            }
            finally
            {
                cmdData.Application.Application.DocumentChanged -= handler;
                // 删除预览构件, 卸载临时族并删除其文件
                if (GLOBAL_AXIS.g_axisJig.GbvUIapp != null)
                {
                    GLOBAL_AXIS.g_axisJig.DeleteJigElement();
                    GLOBAL_AXIS.g_axisJig.UnloadJigFamilyAndDeleteFile();
                }
            }
        }
    }
}
