/*
 * Attaches a preview jig to the native window of the active Revit view. The constructor finds the
 * active UIView and its window, then wires a message listener: mouse events go to the UpData
 * callback and paint events redraw the XOR drawer. Callers fill the drawer through Drawer and
 * convert points between screen and model coordinates through the UIView. They call FinishJig to
 * empty the drawer's list.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace ValdeFen
{
    public class TgCurveJig
    {
        private UIView m_UIView;
        private Win32MsgListener m_paintMsger;
        /// <summary>
        /// This value is stored only so callers can track their own step; nothing in this class
        /// reads or changes it.
        /// </summary>
        private int m_JigStage;

        private Win32XORPenDrawer m_JigDrawer;

        private IntPtr m_ActiveWnd = IntPtr.Zero;

        public delegate void _delegate_UpData(TgCurveJig Jig, MouseEventArgs MouseInfo);
        public _delegate_UpData UpData;
        public int JigStage { get => m_JigStage; set => m_JigStage = value; }
        public Win32XORPenDrawer Drawer { get => m_JigDrawer; }
        public void FinishJig()
        {
            m_JigDrawer.ClearList();
        }
        public TgCurveJig(UIDocument UIDoc)
        {
            //得到活动UIView和窗口名称
            if (! TgUtility.GetCurActiveUIView(UIDoc, ref m_UIView))
            {
                TaskDialog.Show("错误", "未找到活动UIView");
            }

            // The window handle is looked up by the active view's name; IntPtr.Zero means no
            // window matched.
            m_ActiveWnd = revithook.RevitHook.GetWorkView(UIDoc.ActiveView.Name);

            if (m_ActiveWnd == IntPtr.Zero)
            {
                TaskDialog.Show("错误", "未找到活动窗口");
            }
            //构造绘图器和消息监听器
            m_JigDrawer = new Win32XORPenDrawer(m_ActiveWnd, m_UIView);
            m_paintMsger = new Win32MsgListener(m_ActiveWnd);
            m_paintMsger.mousePt2Screen = true;
             
            m_paintMsger.OnMouseActivity += new MouseEventHandler(m_paintMsger_OnMouseActivity);
            m_paintMsger.OnPaintEvent += new PaintEventHandler(m_paintMsger_PaintDelegate);
            
        }

        /// <summary>
        /// Delegate removal matches by target and method, so these fresh delegate instances detach
        /// the handlers added in the constructor.
        /// </summary>
        ~TgCurveJig()
        {
            m_paintMsger.OnMouseActivity -= new MouseEventHandler(m_paintMsger_OnMouseActivity);
            m_paintMsger.OnPaintEvent -= new PaintEventHandler(m_paintMsger_PaintDelegate);
        }

        //catch mouse event
        private void m_paintMsger_OnMouseActivity(object sender, MouseEventArgs e)
        {
            if (UpData != null)
                UpData(this, e);
            return;
        }

        // catch paint event
        private void m_paintMsger_PaintDelegate(object sender, PaintEventArgs e)
        {
            m_JigDrawer.Draw(e.Graphics);
        }
    
        //interface
        public XYZ ScreenPtToRevitPt(System.Drawing.Point point)
        {
            return TgUtility.TransScreenPtToRevitPt(m_UIView, point);
        }
        public System.Drawing.Point RevitPtToScreenPt(XYZ point)
        {
            return TgUtility.TransRevitPtToScreenPt(m_UIView, point);
        }
    }
}
