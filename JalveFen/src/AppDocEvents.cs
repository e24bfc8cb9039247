using Autodesk.Revit.ApplicationServices;

namespace JalveFen
{
    /// <summary>
    /// 应用程序文档事件: 本插件不监听任何文档事件
    /// </summary>
    class AppDocEvents
    {
        private ControlledApplication m_app;

        public AppDocEvents(ControlledApplication app)
        {
            m_app = app;
        }

        public void EnableEvents()
        {
        }

        public void DisableEvents()
        {
        }
    }
}
