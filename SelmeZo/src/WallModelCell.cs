/*
 * Builds a strip of lines around one wall's centre line where it meets a crossing point, then
 * trims that strip against neighbouring cells. InitWallModelCell fixes the direction pointing away
 * from the crossing and lays two side lines half a wall width either side of it, joined by start
 * and end lines. getInLineOnept collects where this cell's side lines meet another cell's side
 * lines. getShortestLine then picks, for each side, the crossing nearest its far end and sets the
 * trimmed start points, and SetVariablesOfSetLength builds the shorter goal strip of length
 * GoalLength from them. The crossing lists keep growing across getInLineOnept calls until
 * ClearArrayPt, so one round must run in that order.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections;
using ValdeFen;

namespace SelmeZo
{
    /// <summary>
    /// 这个类用于构造一组网格
    /// </summary>
    public class WallModelCell
    {
        private int iWallId;
        /// <summary>
        /// Get WallCell Id
        /// </summary>
        public int WallId
        {
            get
            {
                return iWallId;
            }
        }

        //变量被好几个方法使用，故声明为类变量,表示参与构造网格的点
        private XYZ ptCross;
        /// <summary>
        /// 基准交点
        /// </summary>
        public XYZ PtCross
        {
            get
            {
                return ptCross;
            }
        }

        /// <summary>
        /// Start points of the two full-length side lines, half a wall width either side of
        /// PtCross; the non-default branch of SetVariablesOfSetLength grows the goal side lines
        /// from these.
        /// </summary>
        private XYZ ptOneStart;
        private XYZ ptOtherStart;
        /// <summary>
        /// 构成具体网格的基准线
        /// </summary>
        private Line baseLine;
        /// <summary>
        /// 墙体宽度
        /// </summary>
        private double dWallWidth;
        /// <summary>
        /// 墙体基准线方向
        /// </summary>
        private XYZ baseVector;
        /// <summary>
        /// Unit vector from PtCross along the wall, away from the crossing; every extension in this
        /// class adds a multiple of it.
        /// </summary>
        public XYZ BaseVector
        {
            get
            {
                return baseVector;
            }
        }

        /// <summary>
        /// 厚度直线
        /// </summary>
        private Line startLine;
        public Line StartLine
        {
            get
            {
                return startLine;
            }
            
        }
        /// <summary>
        /// 端面1直线
        /// </summary>
        private Line oneSideLine;
        public Line OneSideLine
        {
            get
            {
                return oneSideLine;
            }
            
        }
        /// <summary>
        /// 端面2直线
        /// </summary>
        private Line otherSideLine;
        public Line OtherSideLine
        {
            get
            {
                return otherSideLine;
            }

        }
        /// <summary>
        /// 终面直线
        /// </summary>
        private Line endLine;
        public Line EndLine
        {
            get
            {
                return endLine;
            }
        }
        /// <summary>
        /// 端面直线垂直方向
        /// </summary>
        private XYZ baseVerVector;
        /// <summary>
        /// 墙体所在文档
        /// </summary>
        private Document doc;
        /// <summary>
        /// 缩短后的长度，默认为1000mm
        /// </summary>
        private double goalLength;
        /// <summary>
        /// Read only inside SetVariablesOfSetLength through TgUnit.CovertToAPI, so a new value
        /// takes effect on the next call to that method.
        /// </summary>
        public double GoalLength
        {
            get
            {
                return goalLength;
            }
            set
            {
                goalLength = value;
            }
        }
        /// <summary>
        /// 参与构建目的网格的基准线
        /// </summary>
        private Line goalBaseLine;
        public Line GoalBaseLine
        {
            get
            {
                return goalBaseLine;
            }
        }
        /// <summary>
        /// 参与构建目的网格的厚度直线
        /// </summary>
        private Line goalStartLine;
        public Line GoalStartLine
        {
            get
            {
                return goalStartLine;
            }
        }
        /// <summary>
        /// 参与构建目的网格的端面1直线
        /// </summary>
        private Line goalOneSideLine;
        public Line GoalOneSideLine
        {
            get
            {                
                return goalOneSideLine;
            }
        }
        /// <summary>
        /// 参与构建目的网格的端面2直线
        /// </summary>
        private Line goalOtherSideLine;
        public Line GoalOtherSideLine
        {
            get
            {
                return goalOtherSideLine;
            }
        }
        /// <summary>
        /// 参与构建目的网格的终端面直线
        /// </summary>
        private Line goalEndLine;
        public Line GoalEndLine
        {
            get
            {
                return goalEndLine;
            }
        }
        /// <summary>
        /// 起始直线（没有宽度）
        /// </summary>
        private Line startDisLine;
        public Line StartDisLine
        {
            get
            {
                return startDisLine;
            }
        }
        /// <summary>
        /// 任意一面的中点，用来连接和基准墙体连接的线
        /// </summary>
        private XYZ goalPtMiddle;
        public XYZ GoalPtMiddle
        {
            get
            {
                return goalPtMiddle;
            }
        }
        /// <summary>
        /// 临时存放交点
        /// </summary>
        private ArrayList ptArOneCross;
        /// <summary>
        /// Crossings collected by getInLineOnept for side two, while side one's go into
        /// ptArOneCross; both lists are created in InitDefaultVariables and only emptied by
        /// ClearArrayPt.
        /// </summary>
        private ArrayList ptArOtherCross;
        /// <summary>
        /// 判断直线是否交叉
        /// </summary>
        private bool bOneCross;
        private bool bOtherCross;
        /// <summary>
        /// 判断直线的交点是否交叉
        /// </summary>
        private bool bOneModifyCross;
        public bool BOneModifyCross
        {
            get
            {
                return bOneModifyCross;
            }
            set
            {
                bOneModifyCross = value;
            }
        }
        private bool bOtherModifyCross;
        public bool BOtherModifyCross
        {
            get
            {
                return bOtherModifyCross;
            }
            set
            {
                bOtherModifyCross = value;
            }
        }

        //判断端面直线是否交叉（即用来构建交叉面的直线是否相交）
        public bool BOneCross
        {
            get
            {
                return bOneCross;
            }
            
        }
        public bool BOtherCross
        {
            get
            {
                return bOtherCross;
            }
            
        }
        /// <summary>
        /// 当交点是T型并且没有任何墙体的终点和其形成交点或者交叉情况时，单侧墙体网格需要主动补全的线段
        /// </summary>
        private Line oneExtraLine;
        public Line OneExtraLine
        {
            get
            {
                return oneExtraLine;
            }
        }
        private Line otherExtraLine;
        public Line OtherExtraLine
        {
            get
            {
                return otherExtraLine;
            }
        }
        /// <summary>
        /// 判断是否需要补充线段
        /// </summary>
        private bool bOneExtra;
        public bool BOneExtra
        {
            get
            {
                return bOneExtra;
            }
        }
        private bool bOtherExtra;
        public bool BOtherExtra
        {
            get
            {
                return bOtherExtra;
            }
        }
        /// <summary>
        /// 补充线段的端点，要求在外面，用来连接其他墙体的交点
        /// </summary>
        private XYZ ptOneCross;
        /// <summary>
        /// Trimmed start points of sides one and two, written by InitInsideLine; the default branch
        /// of SetVariablesOfSetLength starts the goal side lines here.
        /// </summary>
        private XYZ ptOtherCross;
        /// <summary>
        /// Far ends of the goal side lines, set only by the default branch of
        /// SetVariablesOfSetLength.
        /// </summary>
        private XYZ ptOneEnd;
        public XYZ PtOneEnd
        {
            get
            {
                return ptOneEnd;
            }
        }
        private XYZ ptOtherEnd;
        public XYZ PtOtherEnd
        {
            get
            {
                return ptOtherEnd;
            }
        }

        /// <summary>
        /// 构造函数，以墙体Cell的成员id标识
        /// </summary>
        public WallModelCell()
        {
            // Marks the cell as not yet initialised until InitWallModelCell assigns the caller's
            // id.
            iWallId = -1;
        }
        /// <summary>
        /// 初始化WallCell
        /// </summary>
        /// <param name="iId">其以成员ID标识</param>
        /// <param name="crossPoint">以该点为网格生成基准点</param>
        /// <param name="BaseLine">墙体基准线</param>
        /// <param name="wallWidth">墙体宽度</param>
        public void InitWallModelCell(int iId, XYZ crossPoint, Line BaseLine, double wallWidth, Document document)
        {
            iWallId = iId;
            ptCross = crossPoint;
            baseLine = BaseLine;
            dWallWidth = wallWidth;
            doc = document;
            // Every initialisation resets the goal length to 1000, discarding a GoalLength set
            // earlier.
            goalLength = 1000;
            // Runs last because it needs ptCross, baseLine, dWallWidth and doc already assigned.
            InitDefaultVariables();
        }

        public void ClearArrayPt()
        {
            // Without clearing, a later round would mix in crossings from earlier neighbours;
            // before InitWallModelCell the lists are null, so this call would throw.
            ptArOneCross.Clear();
            ptArOtherCross.Clear();
        }
        /// <summary>
        /// 构造参与set lenth的初始变量
        /// </summary>
        public void SetVariablesOfSetLength(bool bDefault = true)
        {
            
            
            // Default branch builds the goal strip from the trimmed points, so getShortestLine
            // must have run first to set startDisLine, ptOneCross and ptOtherCross.
            if(bDefault)
            {
                XYZ ptSplit = new XYZ();
                // ptSplit is where the trimming segment crosses the rebuilt centre line; the goal
                // length is measured from there rather than from PtCross.
                TgUtility.GetIntersectionForCurve(baseLine, startDisLine, ref ptSplit);
                XYZ vector = baseVector * TgUnit.CovertToAPI(goalLength, doc);
                XYZ ptTemp1 = ptSplit + vector;
                // Example: with a converted goal length L, the middle point lies L/2 from ptSplit
                // along BaseVector.
                goalPtMiddle = (ptSplit + ptTemp1) / 2;
                // The goal base line still starts at PtCross rather than ptSplit, so its length
                // differs from the goal side lines whenever the start was trimmed.
                goalBaseLine = Line.CreateBound(ptCross, ptTemp1);

                XYZ ptOneEndTemp = ptOneCross + vector;
                ptOneEnd = ptOneEndTemp;
                goalOneSideLine = Line.CreateBound(ptOneCross, ptOneEndTemp);
                XYZ ptOtherEndTemp = ptOtherCross + vector;
                ptOtherEnd = ptOtherEndTemp;
                goalOtherSideLine = Line.CreateBound(ptOtherCross, ptOtherEndTemp);
                // Start and end lines join the matching points of both sides, closing the goal
                // strip.
                goalStartLine = Line.CreateBound(ptOneCross, ptOtherCross);
                goalEndLine = Line.CreateBound(ptOneEndTemp, ptOtherEndTemp);
                return;
            }
            // Non-default branch ignores any trimming and grows the goal strip from PtCross and
            // the untrimmed start points; ptOneEnd and ptOtherEnd keep their previous values here.
            XYZ vector1 = baseVector * TgUnit.CovertToAPI(goalLength, doc);
            XYZ ptEnd = ptCross + vector1;
            goalPtMiddle = (ptCross + ptEnd) / 2;
            goalBaseLine = Line.CreateBound(ptCross, ptEnd);
           
            XYZ ptOneEnd1 = ptOneStart + vector1;
            goalOneSideLine = Line.CreateBound(ptOneStart, ptOneEnd1);
            XYZ ptOtherEnd1 = ptOtherStart + vector1;
            goalOtherSideLine = Line.CreateBound(ptOtherStart, ptOtherEnd1);
            // Reuses the default start line object instead of creating a new line.
            goalStartLine = startLine;
            goalEndLine = Line.CreateBound(ptOneEnd1, ptOtherEnd1);
        }

        /// <summary>
        /// 初始化成员变量，构建对应WallCell所需的默认网格
        /// </summary>
        private void InitDefaultVariables()
        {
            //判断以交点为基准的墙体基准线方向（有可能为交点为末端）
            if (ptCross.IsAlmostEqualTo(baseLine.GetEndPoint(0)))
            {
                // PtCross equal to the base line's start gives start-to-end; any other PtCross,
                // including one at neither end, gives end-to-start.
                baseVector = (baseLine.GetEndPoint(1) - baseLine.GetEndPoint(0)).Normalize();
            }
            else
            {
                baseVector = (baseLine.GetEndPoint(0) - baseLine.GetEndPoint(1)).Normalize();
            }
            //构造墙体基准线端面直线方向
            XYZ centxyz = baseVector;
            // Side one's direction is BaseVector turned by π/2, and side two's is that turned by a
            // further π, so the two sides face opposite ways.
            centxyz = TgUtility.RotateVector(Math.PI / 2, centxyz);
            baseVerVector = centxyz;
            //定义端面方向
            XYZ oneSideVector = centxyz;
            centxyz = TgUtility.RotateVector(Math.PI, centxyz);
            XYZ otherSideVector = centxyz;
            //默认基准线长度20m
            XYZ vectorTemp = baseVector * TgUnit.CovertToAPI(20000, doc);
            // Replaces the caller's base line with one that starts at PtCross and runs 20000,
            // converted by TgUnit.CovertToAPI, along BaseVector; SetVariablesOfSetLength later
            // intersects this rebuilt line.
            XYZ ptNewEnd = ptCross + vectorTemp;
            baseLine = Line.CreateBound(ptCross, ptNewEnd);
            //初始化端面1直线
            XYZ ptOneTemp = ptCross + oneSideVector * dWallWidth / 2;
            ptOneStart = ptOneTemp;
            XYZ ptOneEnd = ptOneTemp + vectorTemp;
            oneSideLine = Line.CreateBound(ptOneTemp, ptOneEnd); 
            //初始化端面2直线
            XYZ ptOtherTemp = ptCross + otherSideVector * dWallWidth / 2;
            ptOtherStart = ptOtherTemp;
            XYZ ptOtherEnd = ptOtherTemp + vectorTemp;
            otherSideLine = Line.CreateBound(ptOtherTemp, ptOtherEnd);
            //初始化厚度直线
            startLine = Line.CreateBound(ptOneTemp, ptOtherTemp);
            // The end line joins the far ends of both side lines, which sit at the same offset
            // along BaseVector from their start points.
            endLine = Line.CreateBound(ptOneEnd, ptOtherEnd);
            
            // Fresh lists and cleared flags, so re-initialising a cell discards the results of a
            // previous round.
            ptArOneCross = new ArrayList();
            ptArOtherCross = new ArrayList();
            bOneCross = false;
            bOtherCross = false;
            bOneExtra = false;
            bOtherExtra = false;
            ptOneCross = new XYZ();
            ptOtherCross = new XYZ();
        }
        /// <summary>
        /// 构建当前网格和上一个wallcell的交点，并保存在Cell内
        /// </summary>
        public void getInLineOnept(WallModelCell wallCell, bool bDefault = true)
        {
            // Default compares the full-length side lines; non-default compares goal side lines,
            // which needs SetVariablesOfSetLength to have run on both cells first.
            Line sideOneThisCell;
            Line sideOtherThisCell;
            Line sideOneLastCell;
            Line sideOtherLastCell;
            if(bDefault)
            {
                sideOneThisCell = oneSideLine;
                sideOtherThisCell = otherSideLine;
                sideOneLastCell = wallCell.OneSideLine;
                sideOtherLastCell = wallCell.OtherSideLine;
            }
            else
            {
                sideOneThisCell = goalOneSideLine;
                sideOtherThisCell = goalOtherSideLine;
                sideOneLastCell = wallCell.GoalOneSideLine;
                sideOtherLastCell = wallCell.GoalOtherSideLine;
            }            
            // ptTemp is reused for every test, and a point is stored only when
            // GetIntersectionForCurve reports success.
            XYZ ptTemp = new XYZ();
            // Each side of this cell is tested against both sides of the other cell, so each
            // neighbour adds at most two crossings to each list.
            if(TgUtility.GetIntersectionForCurve(sideOneThisCell, sideOneLastCell,ref ptTemp))
            {
                ptArOneCross.Add(ptTemp);
            }
            if (TgUtility.GetIntersectionForCurve(sideOneThisCell, sideOtherLastCell, ref ptTemp))
            {
                ptArOneCross.Add(ptTemp);
            }
            if (TgUtility.GetIntersectionForCurve(sideOtherThisCell, sideOneLastCell, ref ptTemp))
            {
                ptArOtherCross.Add(ptTemp);
            }
            if (TgUtility.GetIntersectionForCurve(sideOtherThisCell, sideOtherLastCell, ref ptTemp))
            {
                ptArOtherCross.Add(ptTemp);
            }
            
        }

        public void getShortestLine(bool bDefault = true)
        {
            // Flags are reset first so that a repeated call reflects only the current crossing
            // lists.
            bOneCross = false;
            bOtherCross = false;
            bOneExtra = false;
            bOtherExtra = false;
            if(ptArOneCross.Count > 0)
            {
                bOneCross = true;
            }
            if(ptArOtherCross.Count > 0)
            {
                bOtherCross = true;
            }
            Line one;
            Line other;
            if(bDefault)
            {
                one = oneSideLine;
                other = otherSideLine;
            }
            else
            {
                one = goalOneSideLine;
                other = goalOtherSideLine;
            }
            // Far ends are the reference: the crossing nearest a far end is the one farthest from
            // PtCross along that side.
            XYZ ptOneTemp = one.GetEndPoint(1);
            XYZ ptOtherTemp = other.GetEndPoint(1);                       
            //对oneSideLine上的端点处理
            double minDistance = 0;
            bool bFirst = true;
            XYZ ptOneResult = new XYZ();            
            // Keeps the first point, then replaces it only on a strictly smaller distance, so ties
            // keep the earlier crossing; example: distances 5, 3, 3 pick the second point.
            foreach (XYZ pt in ptArOneCross)
            {
                if (bFirst)
                {
                    minDistance = pt.DistanceTo(ptOneTemp);
                    ptOneResult = pt;
                    bFirst = false;
                    continue;
                }
                if (pt.DistanceTo(ptOneTemp) < minDistance)
                {
                    minDistance = pt.DistanceTo(ptOneTemp);
                    ptOneResult = pt;                    
                    continue;
                }
            }
            //对otherSideLine上的端点处理
            bFirst = true;
            double minDistance2 = 0;
            XYZ ptOtherResult = new XYZ();
            foreach (XYZ pt in ptArOtherCross)
            {
                if (bFirst)
                {
                    minDistance2 = pt.DistanceTo(ptOtherTemp);
                    ptOtherResult = pt;
                    bFirst = false;
                    continue;
                }
                if (pt.DistanceTo(ptOtherTemp) < minDistance2)
                {
                    minDistance2 = pt.DistanceTo(ptOtherTemp);
                    ptOtherResult = pt;
                    continue;
                }
            }

            //做初始化
            if (!bOneCross && !bOtherCross)
            {
                // Neither side has crossings, so the cell starts at the start points of its side
                // lines.
                InitInsideLine(one.GetEndPoint(0), other, false);
                return;
            }
            // Only side two has crossings, so its best point is projected onto side one, and bOne
            // true stores it as ptOtherCross.
            if (!bOneCross)
            {
                InitInsideLine(ptOtherResult, one, true);
                return;
            }
            if (!bOtherCross)
            {
                // Side two has no crossings, so side one's best crossing is projected onto side
                // two.
                InitInsideLine(ptOneResult, other, false);
                return;
            }

            //如果两边都有交点，则比较距离，取最小值，如果出现此交点，则结论为单端T形墙体，需要补充直线到对应交点
            //这里默认短位端面1
            if (minDistance <= minDistance2)
            {
                // On a tie or when side one's crossing is closer to its far end, side one defines
                // the start and side two gets the projection; example: minDistance 3 and
                // minDistance2 4 choose side one.
                InitInsideLine(ptOneResult, other, false);
                // When the projection differs from side two's own best crossing, the gap between
                // them along side two is kept as an extra segment; the check also avoids a
                // zero-length line, which Line.CreateBound rejects.
                if(!ptOtherCross.IsAlmostEqualTo(ptOtherResult))
                {
                    bOtherExtra = true;
                    otherExtraLine = Line.CreateBound(ptOtherCross, ptOtherResult);
                }
                
            }
            else
            {
                // Uses the default bOne of true, so ptOtherResult becomes ptOtherCross and its
                // projection onto side one becomes ptOneCross.
                InitInsideLine(ptOtherResult, one);
                if(!ptOneCross.IsAlmostEqualTo(ptOneResult))
                {
                    bOneExtra = true;
                    oneExtraLine = Line.CreateBound(ptOneCross, ptOneResult);
                }
                
            }
        }
        /// <summary>
        /// 如果在相交线段之外存在交点则初始化最终边线集
        /// </summary>
        private void InitInsideLine(XYZ ptInput, Line sideLine,bool bOne = true)
        {
            XYZ ptThird = new XYZ();
            // An unbound line through ptInput running across the wall; where it meets sideLine
            // gives the matching point on the opposite side.
            Line LineTemp = Line.CreateUnbound(ptInput, baseVerVector);
            TgUtility.GetIntersectionForUnboundCurve(LineTemp, sideLine, ref ptThird,false);
            // startDisLine spans the wall at the trimmed start, and the default branch of
            // SetVariablesOfSetLength intersects it with the base line.
            startDisLine = Line.CreateBound(ptInput, ptThird);
            // bOne true means ptInput lies on side two and the projected point belongs to side
            // one; false swaps the two.
            if (bOne)
            {
                ptOtherCross = ptInput;
                ptOneCross = ptThird;
            }
            else
            {
                ptOneCross = ptInput;
                ptOtherCross = ptThird;
            }
        }
    }
}
