using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ValdeFen;

namespace SelmeZo
{
    /// <summary>
    /// 墙角柱几何：由各墙肢网格（WallModelCell）求出各肢外形和各肢起始面围成的核心区，
    /// 给出组成角柱的矩形块（中心点，沿肢方向的宽度与垂直方向的深度，毫米；转角，度）
    /// </summary>
    public class CornerWallColumnGeometry
    {
        public class Piece
        {
            public XYZ ptCenter;
            public double dWidth;
            public double dDepth;
            public double dAngle;
        }

        private ArrayList m_arWallCell;
        private Autodesk.Revit.DB.Document m_doc;

        public CornerWallColumnGeometry(ArrayList arWallCell, Autodesk.Revit.DB.Document doc)
        {
            m_arWallCell = arWallCell;
            m_doc = doc;
            foreach (WallModelCell cell in arWallCell)
            {
                foreach (WallModelCell other in arWallCell)
                {
                    //同一道墙的两肢平行，不参与求交
                    if (other != cell && Math.Abs(cell.BaseVector.DotProduct(other.BaseVector)) < 0.999)
                        cell.getInLineOnept(other);
                }
                cell.getShortestLine();
                cell.SetVariablesOfSetLength();
            }
        }

        public ArrayList WallCells
        {
            get
            {
                return m_arWallCell;
            }
        }

        //修改某一肢的长度（毫米）
        public void SetArmLength(WallModelCell cell, double dLength)
        {
            cell.GoalLength = dLength;
            cell.SetVariablesOfSetLength();
        }

        public List<Piece> GetPieces()
        {
            List<Piece> arPiece = new List<Piece>();
            WallModelCell first = m_arWallCell[0] as WallModelCell;
            XYZ u = first.BaseVector;
            XYZ v = XYZ.BasisZ.CrossProduct(u);
            XYZ o = first.PtCross;
            //核心区：各肢起始面端点在第一肢坐标系下的范围
            double sMin = double.MaxValue, sMax = double.MinValue, tMin = double.MaxValue, tMax = double.MinValue;
            foreach (WallModelCell cell in m_arWallCell)
            {
                for (int i = 0; i < 2; i++)
                {
                    XYZ pt = cell.GoalStartLine.GetEndPoint(i) - o;
                    sMin = Math.Min(sMin, pt.DotProduct(u));
                    sMax = Math.Max(sMax, pt.DotProduct(u));
                    tMin = Math.Min(tMin, pt.DotProduct(v));
                    tMax = Math.Max(tMax, pt.DotProduct(v));
                }
            }
            arPiece.Add(NewPiece(o + u * ((sMin + sMax) / 2) + v * ((tMin + tMax) / 2), sMax - sMin, tMax - tMin, u));
            foreach (WallModelCell cell in m_arWallCell)
            {
                XYZ ptCenter = (cell.GoalStartLine.GetEndPoint(0) + cell.GoalStartLine.GetEndPoint(1) + cell.GoalEndLine.GetEndPoint(0) + cell.GoalEndLine.GetEndPoint(1)) / 4;
                arPiece.Add(NewPiece(ptCenter, cell.GoalOneSideLine.Length, cell.GoalStartLine.Length, cell.BaseVector));
            }
            return arPiece;
        }

        private Piece NewPiece(XYZ ptCenter, double dWidth, double dDepth, XYZ vector)
        {
            Piece piece = new Piece();
            piece.ptCenter = ptCenter;
            piece.dWidth = TgUnit.CovertFromAPI(m_doc, dWidth);
            piece.dDepth = TgUnit.CovertFromAPI(m_doc, dDepth);
            piece.dAngle = Math.Atan2(vector.Y, vector.X) * 180 / Math.PI;
            return piece;
        }
    }
}
