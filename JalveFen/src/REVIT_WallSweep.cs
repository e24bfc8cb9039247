namespace JalveFen
{
    // 墙饰条: 按平面范围导出为二维块
    class REVIT_WallSweep : REVIT_FamilyInstance
    {
    }
}
