namespace JalveFen
{
    // 坡道: 按平面范围导出为二维块
    class REVIT_Ramp : REVIT_FamilyInstance
    {
    }
}
