/*
 * Draws temporary rubber-band polylines straight onto a window's device context in inverting
 * raster modes, so drawing the same segment a second time removes it. Model points are kept as a
 * list of polylines, projected through TgUtility and converted from screen to client coordinates
 * of the window. SetActivePoint and AddPtToList each redraw the old line to the active point
 * before drawing the new one. ClearList strokes everything once more and empties the lists, and
 * Draw paints the whole set again. The device context taken in the constructor is held until
 * Dispose or finalization releases it.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;


namespace ValdeFen
{
    public class Win32XORPenDrawer : IDisposable   
    {
        /// <summary>
        /// Standard GDI ROP2 codes. With the DC's default black pen, both invert the pixels under
        /// the line, which is what lets a second identical stroke undo the first.
        /// </summary>
        public static int R2_NOT = 6;
        public static int R2_NOTXORPEN = 10;
        static uint SRCINVERT = 0x00660046;

        /// <summary>
        /// The same DC handle as ptrDC, kept as an int and rewrapped for each GDI call.
        /// </summary>
        int hDc;
        IntPtr ptrDC;

        IntPtr hWnd;
        Autodesk.Revit.UI.UIView m_UIView;

        #region EXTERN
        [DllImport("user32.dll")]
        static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport("user32.dll")]
        static extern IntPtr ReleaseDC(IntPtr hwnd, IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hDC, int Width, int Heigth);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(IntPtr hDCDest, int XOriginDest, int YOriginDest, int WidthDest, 
                        int HeightDest, IntPtr hDCSrc, int XOriginScr, int YOriginSrc, uint Rop);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        static extern bool MoveToEx(IntPtr hDC, IntPtr x, IntPtr y, ref System.Drawing.Point lpPoint);

        [DllImport("gdi32.dll")]
        static extern IntPtr LineTo(IntPtr  hdc, IntPtr  x, IntPtr  y);

        [DllImport("gdi32.dll")]
        static extern IntPtr SetROP2(IntPtr  hdc, IntPtr  fnDrawMode);

        [System.Runtime.InteropServices.DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool ScreenToClient(IntPtr hWnd, ref System.Drawing.Point pt); 
        #endregion

        public System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> RawXYZList = new System.Collections.Generic.List<Autodesk.Revit.DB.XYZ>();

        public System.Collections.Generic.List<double> RawDoubleList = new System.Collections.Generic.List<double>();

        /// <summary>
        /// Polylines of model points; each inner list holds at least one point, because AddList
        /// adds one at once and AddPtToList adds one right after creating a list.
        /// </summary>
        System.Collections.Generic.List<System.Collections.Generic.List<XYZ>> m_listList = new System.Collections.Generic.List<System.Collections.Generic.List<XYZ>>();
        /// <summary>
        /// Current rubber-band end in screen coordinates, since every draw of it passes through
        /// ScreenToClient.
        /// </summary>
        System.Drawing.Point m_ptActive = new System.Drawing.Point();
        public Win32XORPenDrawer(IntPtr hWnd, UIView UIView)
        {
            this.hWnd = hWnd;
            // The DC stays held for the object's whole life and is released once in Dispose.
            this.ptrDC = GetDC(hWnd);
            this.hDc = ptrDC.ToInt32();
            m_UIView = UIView;
        }

        ~Win32XORPenDrawer()
	    {
            Dispose(false);
	    }

        private bool disposed = false;
        /// <summary>
        /// The disposed flag makes a repeat call, or the finalizer after an explicit Dispose, skip
        /// a second ReleaseDC.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Release unmanaged resources
            if (!this.disposed)
            {
                ReleaseDC(hWnd, new IntPtr(hDc));
            }
            disposed = true;
        }

        bool bPauseDraw = false;
        /// <summary>
        /// While true, segments to the active point are neither drawn nor removed, but the active
        /// point is still updated.
        /// </summary>
        public bool Pause
        {
            get { return bPauseDraw; }
            set { bPauseDraw = value; }
        }
        /// <summary>
        /// With bPt2Cliect the points are converted to client coordinates of hWnd; pt1 and pt2 are
        /// copies, so the caller's values stay in screen coordinates. The previous pen position
        /// returned by MoveToEx is discarded into ptTemp.
        /// </summary>
        public void DrawLine(System.Drawing.Point pt1, System.Drawing.Point pt2, bool bPt2Cliect = false)
        {
            System.Drawing.Point ptTemp = new System.Drawing.Point();
            if (bPt2Cliect)
            {
                Win32XORPenDrawer.ScreenToClient(hWnd, ref pt1);
                Win32XORPenDrawer.ScreenToClient(hWnd, ref pt2);
            }
            Win32XORPenDrawer.MoveToEx(new IntPtr(hDc), new IntPtr(pt1.X), new IntPtr(pt1.Y), ref ptTemp);
            Win32XORPenDrawer.LineTo(new IntPtr(hDc), new IntPtr(pt2.X), new IntPtr(pt2.Y));
        }

        public void MoveTo(System.Drawing.Point point, bool bPt2Cliect = false)
        {
            System.Drawing.Point ptTemp = new System.Drawing.Point();
            if (bPt2Cliect)
            {
                Win32XORPenDrawer.ScreenToClient(hWnd, ref point);
            }
            Win32XORPenDrawer.MoveToEx(new IntPtr(hDc), new IntPtr(point.X), new IntPtr(point.Y), ref ptTemp);
        }

        public void LineTo(System.Drawing.Point point, bool bPt2Cliect = false)
        {
            if (bPt2Cliect)
            {
                Win32XORPenDrawer.ScreenToClient(hWnd, ref point);
            }
            Win32XORPenDrawer.LineTo(new IntPtr(hDc), new IntPtr(point.X), new IntPtr(point.Y));
        }

        public void Dispose()
        {
            Dispose(true);
            
        }

        /// <summary>
        /// A null point is ignored; otherwise the model point is projected and handled as a screen
        /// point.
        /// </summary>
        public void SetActivePoint(XYZ ptNewActive)
        {
            if (null != ptNewActive)
            {
                SetActivePoint(TgUtility.TransRevitPtToScreenPt(m_UIView, ptNewActive));
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// With no polylines the point is only stored. Otherwise, the line from the last stored
        /// point to the old active point is stroked again to remove it, and then a line to the new
        /// active point is drawn.
        /// </summary>
        public void SetActivePoint(System.Drawing.Point ptNewActive)
        {
            if (m_listList.Count == 0)
            {
                m_ptActive = ptNewActive;
                return;
            }
            System.Collections.Generic.List<XYZ> ptList = m_listList[m_listList.Count - 1];
            System.Drawing.Point ptLastpack = TgUtility.TransRevitPtToScreenPt(m_UIView, ptList[ptList.Count - 1]);

            if (!bPauseDraw)
            {
                SetROP2(ptrDC, new IntPtr(R2_NOTXORPEN));
                DrawLine(ptLastpack, m_ptActive, true);
            }

            m_ptActive = ptNewActive;

            if (!bPauseDraw)
            {
                SetROP2(ptrDC, new IntPtr(R2_NOT));
                DrawLine(ptLastpack, m_ptActive, true);
            }

        }

        /// <summary>
        /// Strokes every polyline and the rubber-band once more in an inverting mode, which removes
        /// what an identical earlier pass left, and then forgets all points; m_ptActive is kept.
        /// The final LineTo continues from the last point of the last polyline.
        /// </summary>
        public void ClearList()
        {
            SetROP2(ptrDC, new IntPtr(R2_NOTXORPEN));
            for (int i = 0; i < m_listList.Count; i++)
            {
                System.Collections.Generic.List<XYZ> ptList = m_listList[i];
                MoveTo(TgUtility.TransRevitPtToScreenPt(m_UIView, ptList[0]), true);
                for (int j = 1; j < ptList.Count; j++)
                {
                    LineTo(TgUtility.TransRevitPtToScreenPt(m_UIView, ptList[j]), true);
                }
            }
            if (!bPauseDraw)
            {
                LineTo(m_ptActive, true);
            }
            m_listList.Clear();
        }

        /// <summary>
        /// Starts a new polyline holding one point and draws nothing; the next SetActivePoint draws
        /// the rubber-band from it.
        /// </summary>
        public void AddList(XYZ ptNew, bool bDrawToActive = false)
        {
            System.Collections.Generic.List<XYZ> ptList = new System.Collections.Generic.List<XYZ>();
            ptList.Add(ptNew);
            m_listList.Add(ptList);
        }

        /// <summary>
        /// Null is ignored. Removes the line from the current last point to the active point,
        /// appends the new point, then draws from the new point to the active point; the segment
        /// between the two stored points is not stroked here.
        /// </summary>
        public void AddPtToList(XYZ xyzNew, bool bDraw = true)
        {
            if (null ==  xyzNew)
            {
                return;
            }
            if(m_listList.Count == 0)
            {
                System.Collections.Generic.List<XYZ> ptList = new System.Collections.Generic.List<XYZ>();
                m_listList.Add(ptList);
            }
            System.Collections.Generic.List<XYZ> ptListLast = m_listList[m_listList.Count-1];

            System.Drawing.Point ptLastpack;
            if (ptListLast.Count > 0)
            {
                ptLastpack = TgUtility.TransRevitPtToScreenPt(m_UIView, ptListLast[ptListLast.Count - 1]);
                SetROP2(ptrDC, new IntPtr(R2_NOTXORPEN));
                if (!bPauseDraw)
                {
                    DrawLine(ptLastpack, m_ptActive, true);
                }
            }
            ptListLast.Add(xyzNew);

            System.Drawing.Point ptNewpack = TgUtility.TransRevitPtToScreenPt(m_UIView, xyzNew);
            SetROP2(ptrDC, new IntPtr(R2_NOT));
            if(!bPauseDraw)
            {
                DrawLine(ptNewpack, m_ptActive, true);
            }
        }

        /// <summary>
        /// Paints all polylines and the rubber-band in R2_NOT mode, the same strokes that ClearList
        /// repeats to remove them.
        /// </summary>
        public void Draw(System.Drawing.Graphics graph)
        {
            SetROP2(ptrDC, new IntPtr(R2_NOT));
            for (int i = 0; i < m_listList.Count; i++)
            {
                System.Collections.Generic.List<XYZ> ptList = m_listList[i];
                MoveTo(TgUtility.TransRevitPtToScreenPt(m_UIView, ptList[0]), true);
                for (int j = 1; j < ptList.Count; j++)
                {
                    LineTo(TgUtility.TransRevitPtToScreenPt(m_UIView, ptList[j]), true);
                }
            }
            if (m_listList.Count > 0 && !bPauseDraw)
            {
                LineTo(m_ptActive, true);
            }
        }
    }
}
