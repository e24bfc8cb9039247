/*
 * Holds the settings of the axis grid dialog and turns them into preview curves. Spacing input is
 * text such as "4*3900 5000". TransmitAxisDataString2List checks it with IsAxisEditDataLegitimate
 * and stores it as (spacing, repeat count) pairs, and TransmitAxisDataList2String writes the pairs
 * back. UpdataRectCurversPerviewData and UpdataArcCurversPerviewData read those pairs from the
 * shared GLOBAL_AXIS.m_DlgData instance, not from an instance of their own. They rebuild its
 * RectAxisCurves or ArcAxisCurves from scratch around an insertion point. The other static helpers
 * sum pairs, step axis labels and intersect curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Point = System.Drawing.Point;
using System.Text.RegularExpressions;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace IxsaTix
{
    /// <summary>
    /// In each spacing list, a pair's Key is one spacing (for ArcListAngle, one angle step in
    /// degrees) and its Value is how many times that step repeats. Pairs are laid out in list
    /// order.
    /// </summary>
    public class AxisDlgData
    {
        // 记录轴网窗口位置
        public Point m_DlgLocation = new Point(50, 80);

        // 当前软件对象
        public UIApplication m_Application;

        // 矩形轴网参数
        // 上方直线轴网距离数据
        public List<KeyValuePair<double, int>> RectListTop;
        // 下方直线轴网距离数据
        public List<KeyValuePair<double, int>> RectListBottom;
        // 左侧直线轴网距离数据
        public List<KeyValuePair<double, int>> RectListLeft;
        // 右侧直线轴网距离数据
        public List<KeyValuePair<double, int>> RectListRight;
        // 直线轴网数据
        public CurveArray RectAxisCurves;
        // 直线轴网角度
        public double dRectAxisAngle;

        // 弧形轴网参数
        // 弧线轴网角度数据
        public List<KeyValuePair<double, int>> ArcListAngle;
        // 弧线轴网进深数据
        public List<KeyValuePair<double, int>> ArcListDeep;
        // 弧线轴网数据
        public CurveArray ArcAxisCurves;
        // 弧线起始角度
        public double dArcOrigAngle;
        // 弧线轴网半径
        public double dArcRadius;

        // 控制轴网生成
        public EAxisLabel m_AxisLabelType;
        /// <summary>
        /// Not set in the constructor, so it starts at the enum's 0 value, OnlyAsixNumber (alias
        /// OnlyLabel).
        /// </summary>
        public EAxisDimenType m_AxisDimensionType;
        public string strAxisStartNum;
        public string strStartAxisNumKJ;
        public string strStartAxisNumJS;

        // 轴网样式类型
        public enum EAxisStyle
        {
            eBoth = 0, // 首尾均显示
            eStart,    // 仅显示首段
            eEnd,      // 仅显示尾段
            eNone      // 首尾均隐藏
        }

        // 标注类型 只有轴号 只有尺寸 既有尺寸又有轴号
        public enum EAxisLabel
        {
            eSingleSide = 0, // 单侧标注
            eDoubleSide,     // 双侧标注
            eOpposeSide      // 相对标注
        }

        // 尺寸类型
        public enum EAxisDimenType
        {
            OnlyAsixNumber = 0, // 只有轴号
            OnlyDimension,      // 只有尺寸
            AsixDimension,      // 既有尺寸又有轴号
            /// <summary>
            /// Shares the value 0 with OnlyAsixNumber, so a comparison against either name matches
            /// the same value.
            /// </summary>
            OnlyLabel = OnlyAsixNumber // 只有轴号 (AxisMain 所用的名称)
        }

        /// <summary>
        /// Creates every list and curve array empty, so the parsers and preview builders can Clear
        /// and Append on them without null checks. m_Application is left null here.
        /// </summary>
        public AxisDlgData()
        {
            RectListTop = new List<KeyValuePair<double, int>>();
            RectListBottom = new List<KeyValuePair<double, int>>();
            RectListLeft = new List<KeyValuePair<double, int>>();
            RectListRight = new List<KeyValuePair<double, int>>();
            RectAxisCurves = new CurveArray();
            dRectAxisAngle = 90;

            ArcListAngle = new List<KeyValuePair<double, int>>();
            ArcListDeep = new List<KeyValuePair<double, int>>();
            ArcAxisCurves = new CurveArray();
            dArcOrigAngle = 0;
            // Start radius of the arc grid, in the same raw units as the list spacings; both pass
            // through CovertToAPI before they are used as geometry.
            dArcRadius = 3300;

            // Starting labels: an empty general start, "1" for strStartAxisNumJS and "A" for
            // strStartAxisNumKJ.
            strAxisStartNum = "";
            strStartAxisNumJS = "1";
            strStartAxisNumKJ = "A";

            m_AxisLabelType = EAxisLabel.eDoubleSide;
        }

        /// <summary>
        /// Total number of steps, i.e. the sum of the repeat counts; (3900,4),(5000,1) gives 5. The
        /// rectangular builder compares a running step index with this minus one to find the final
        /// step of a side.
        /// </summary>
        public static int CalcListNum(List<KeyValuePair<double, int>> list)
        {
            int sum = 0;
            foreach (KeyValuePair<double, int> item in list)
            {
                sum += item.Value;
            }
            return sum;
        }

        /// <summary>
        /// Total span of a list: each spacing times its count, added up. (3900,4),(5000,1) gives
        /// 4*3900 + 5000 = 20600, and an empty list gives 0.
        /// </summary>
        public static double CalcListSum(List<KeyValuePair<double, int>> list)
        {
            double sum = 0;
            foreach (KeyValuePair<double, int> item in list)
            {
                sum += item.Key * item.Value;
            }
            return sum;
        }

        /// <summary>
        /// Expands a list into cumulative positions measured from 0, one entry per step, replacing
        /// whatever DisList held. (3900,2),(5000,1) yields 3900, 7800, 12800; a pair with a count
        /// of 0 or less adds nothing.
        /// </summary>
        public static void CalcDistanceList(List<KeyValuePair<double, int>> Orglist, ref List<double> DisList)
        {
            DisList.Clear();
            double pos = 0;
            foreach (KeyValuePair<double, int> item in Orglist)
            {
                for (int i = 0; i < item.Value; i++)
                {
                    pos += item.Key;
                    DisList.Add(pos);
                }
            }
        }

        /// <summary>
        /// Applies the transform and then forces Z to 0, so the rotated points of the arc grid lie
        /// on the Z = 0 plane.
        /// </summary>
        public static XYZ RotatePointWithTrans(Transform trans, XYZ point)
        {
            XYZ tp = trans.OfPoint(point);
            return new XYZ(tp.X, tp.Y, 0);
        }

        /// <summary>
        /// A string of digits only is parsed and incremented ("9" gives "10"). Anything else,
        /// including an empty string, restarts at "1". int.Parse throws on a digit string beyond
        /// the int range.
        /// </summary>
        public static string CalcDigitalAxisNum(string strForward)
        {
            string strRear = "";
            if (Regex.IsMatch(strForward, @"^\d+$"))
            {
                int n;
                n = int.Parse(strForward) + 1;
                strRear = Convert.ToString(n);
            }
            else
            {
                strRear = "1";
            }
            return strRear;
        }

        /// <summary>
        /// Pure digits or pure letters are stepped whole by GlobleVar.GetNextID, with strRear
        /// seeded with the input. A mix of letters, digits and hyphens is split by SeparateID into
        /// a head and a tail; bChangeRear picks which part is stepped, and the other part is
        /// re-attached unchanged. If the split leaves either part empty, the input comes back
        /// unchanged. Any other input, including an empty string, restarts at "A".
        /// </summary>
        public static string CalcLetterAxisNum(string strForward, bool bChangeRear)
        {
            string strRear = strForward;
            if (Regex.IsMatch(strForward, @"^[0-9]+$"))
            {
                IxsaTixOperation.GlobleVar.GetNextID(strForward, ref strRear, bChangeRear);
                return strRear;
            }
            else if (Regex.IsMatch(strForward, @"^[a-zA-Z]+$"))
            {
                IxsaTixOperation.GlobleVar.GetNextID(strForward, ref strRear, bChangeRear);
                return strRear;
            }
            else if (Regex.IsMatch(strForward, @"^[a-zA-Z0-9\-]+$"))
            {
                string headLetter = null;
                string tailLetter = null;
                IxsaTixOperation.GlobleVar.SeparateID(strForward, ref headLetter, ref tailLetter, bChangeRear);
                if (String.IsNullOrEmpty(headLetter) || (String.IsNullOrEmpty(tailLetter)))
                    return strRear;
                if (bChangeRear)
                {
                    IxsaTixOperation.GlobleVar.GetNextID(tailLetter, ref strRear, bChangeRear);
                    strRear = headLetter + strRear;
                }
                else
                {
                    IxsaTixOperation.GlobleVar.GetNextID(headLetter, ref strRear, bChangeRear);
                    strRear = strRear + tailLetter;
                }
                return strRear;
            }
            else
            {
                strRear = "A";
                return strRear;
            }
        }

        /// <summary>
        /// Walks down from 'Z' until IsLegitimateLetter accepts a character. Z is excluded and Y is
        /// not, so the loop stops at 'Y' after one step back.
        /// </summary>
        static private char GetLastLegitimateLetter()
        {
            char patton = 'Z';

            while (!IsLegitimateLetter(patton))
            {
                --patton;
            }

            if (patton == '@')
            {
                patton = '*';
            }

            return patton;
        }

        /// <summary>
        /// Accepts a single ASCII letter in either case except I, O and Z; "i", "O" or a digit
        /// return false.
        /// </summary>
        static private bool IsLegitimateLetter(char ch)
        {
            if (Regex.IsMatch(char.ToString(ch), @"^[a-zA-Z]$") && Regex.IsMatch(char.ToString(ch), @"^[^iIoOzZ]$"))
            {
                return true;
            }
            return false;
        }

        // 计算两条曲线的交点
        public static XYZ IntersectionPoint(Curve curve1, Curve curve2)
        {
            // Returns null for a null curve, for curves Revit reports as Disjoint, or when no
            // results come back. Otherwise only the first result's point is returned, even if the
            // curves meet more than once.
            if (curve1 == null || curve2 == null)
                return null;
            IntersectionResultArray results = new IntersectionResultArray();

            SetComparisonResult result = curve1.Intersect(curve2, out results);

            XYZ pt = null;
            if (result != SetComparisonResult.Disjoint)
            {
                if (results != null && !results.IsEmpty)
                {
                    pt = results.get_Item(0).XYZPoint;
                }
            }

            return pt;
        }

        /// <summary>
        /// For each direction, the side with the larger summed span sets the overall size, and a
        /// tie picks bottom or right. Lines on each side advance from the insertion point by each
        /// converted spacing. The dominant side's last step is replaced by a full-length line at
        /// exactly the overall size. Returns how many lines were skipped because building them
        /// raised ArgumentException.
        /// </summary>
        public static int UpdataRectCurversPerviewData(XYZ ptInsert)
        {
            GLOBAL_AXIS.m_DlgData.RectAxisCurves.Clear();
            // The document comes from m_Application, so that must be set and have an active
            // document before this runs.
            Document doc = GLOBAL_AXIS.m_DlgData.m_Application.ActiveUIDocument.Document;

            // + 经过转换的距离值
            double baseDim = ValdeFen.TgUnit.CovertToAPI(1000, doc);
            double dimOffset = ValdeFen.TgUnit.CovertToAPI(5000, doc);
            double lineLonger = ValdeFen.TgUnit.CovertToAPI(1000, doc);

            // 统计可能发生的错误
            int iException = 0;

            // 当前轴线跨的类型
            AxisDlgState.EOpenType curHoriType = AxisDlgState.EOpenType.eSK;
            AxisDlgState.EOpenType curVertType = AxisDlgState.EOpenType.eZJ;

            double horizontalVal;
            double verticalVal;

            // 验证是否是开间还是进深
            double listTop = CalcListSum(GLOBAL_AXIS.m_DlgData.RectListTop);
            double listBottom = CalcListSum(GLOBAL_AXIS.m_DlgData.RectListBottom);
            double listLeft = CalcListSum(GLOBAL_AXIS.m_DlgData.RectListLeft);
            double listRight = CalcListSum(GLOBAL_AXIS.m_DlgData.RectListRight);

            // With top "3900 2*3000" and bottom empty, listTop = 9900 > 0, so top is the dominant
            // side (eSK) and the width is the conversion of 9900.
            if (listTop > listBottom)
            {
                curHoriType = AxisDlgState.EOpenType.eSK;
                horizontalVal = ValdeFen.TgUnit.CovertToAPI(listTop, doc);
            }
            else
            {
                curHoriType = AxisDlgState.EOpenType.eXK;
                horizontalVal = ValdeFen.TgUnit.CovertToAPI(listBottom, doc);
            }
            if (ValdeFen.TgUtility.doubleEquals(horizontalVal, 0))
            {
                horizontalVal = dimOffset;
            }

            if (listLeft > listRight)
            {
                curVertType = AxisDlgState.EOpenType.eZJ;
                verticalVal = ValdeFen.TgUnit.CovertToAPI(listLeft, doc);
            }
            else
            {
                curVertType = AxisDlgState.EOpenType.eYJ;
                verticalVal = ValdeFen.TgUnit.CovertToAPI(listRight, doc);
            }
            if (ValdeFen.TgUtility.doubleEquals(verticalVal, 0))
            {
                verticalVal = dimOffset;
            }

            // Vertical axes (lines at fixed X) are made only when the top or bottom list has
            // entries. The first runs through the insertion point, spanning the full height plus
            // lineLonger at both ends.
            if (0 != GLOBAL_AXIS.m_DlgData.RectListTop.Count() || 0 != GLOBAL_AXIS.m_DlgData.RectListBottom.Count())
            {
                // 生成首末两根轴线长度
                XYZ pointE = new XYZ();
                XYZ pointF = new XYZ();
                Line lineE;

                pointE = ptInsert;
                pointE += new XYZ(0, -lineLonger, 0);

                pointF = ptInsert;
                pointF += new XYZ(0, verticalVal + lineLonger, 0);

                lineE = Line.CreateBound(pointE, pointF);
                GLOBAL_AXIS.m_DlgData.RectAxisCurves.Append(lineE);

                // 上方参考线
                pointE = ptInsert;
                pointF = ptInsert;
                pointF += new XYZ(0, verticalVal + lineLonger, 0);

                // 修复轴网
                // 在上下都有轴网的情况下，改为开间，上下参考线会偏移，与文字重叠
                // 修改为与开间无关，保证在所有开间的情况下，都能正常生成
                double dOffset = 0;
                // When both top and bottom have entries, top lines start 1.5 * baseDim above the
                // insertion point and bottom lines stop that far below the top edge, so the two
                // sets do not overlap. With only one side, its lines span the full height.
                if (0 != GLOBAL_AXIS.m_DlgData.RectListTop.Count() && 0 != GLOBAL_AXIS.m_DlgData.RectListBottom.Count())
                {
                    dOffset = baseDim * 1.5;
                    pointE += new XYZ(0, dOffset, 0);
                }
                else
                {
                    dOffset = 0;
                    pointE += new XYZ(0, -lineLonger, 0);
                }

                int j = 0;
                // 生成水平方向的轴线
                foreach (KeyValuePair<double, int> item in GLOBAL_AXIS.m_DlgData.RectListTop)
                {
                    for (int i = 0; i < item.Value; i++)
                    {
                        // 处理开间与进深方向轴线冲突的情况
                        if ((CalcListNum(GLOBAL_AXIS.m_DlgData.RectListTop) - 1 == j) && (item.Value - 1 == i) && AxisDlgState.EOpenType.eSK == curHoriType)
                        {
                            pointE = ptInsert + new XYZ(horizontalVal, -lineLonger, 0);
                            pointF = ptInsert + new XYZ(horizontalVal, lineLonger + verticalVal, 0);
                            lineE = Line.CreateBound(pointE, pointF);
                            GLOBAL_AXIS.m_DlgData.RectAxisCurves.Append(lineE);
                            break;
                        }

                        // Both ends move right by the converted spacing, so positions accumulate,
                        // and a negative spacing steps left. The points move before the line is
                        // built, so a failed line is counted and skipped while the lines after it
                        // keep their positions.
                        try
                        {
                            XYZ Lined = new XYZ(ValdeFen.TgUnit.CovertToAPI(item.Key, doc), 0, 0);
                            pointE = pointE.Add(Lined);
                            pointF = pointF.Add(Lined);
                            lineE = Line.CreateBound(pointE, pointF);
                            GLOBAL_AXIS.m_DlgData.RectAxisCurves.Append(lineE);
                        }
                        catch (System.ArgumentException)
                        {
                            ++iException;
                        }
                        j++;
                    }
                }

                // 下方参考线
                pointE = ptInsert;
                pointE += new XYZ(0, -lineLonger, 0);

                pointF = ptInsert;
                if (0 != GLOBAL_AXIS.m_DlgData.RectListTop.Count() && 0 != GLOBAL_AXIS.m_DlgData.RectListBottom.Count())
                {
                    pointF += new XYZ(0, verticalVal - dOffset, 0);
                }
                else
                {
                    pointF += new XYZ(0, verticalVal + lineLonger, 0);
                }

                // 下方直线轴网
                j = 0;
                foreach (KeyValuePair<double, int> item in GLOBAL_AXIS.m_DlgData.RectListBottom)
                {
                    for (int i = 0; i < item.Value; i++)
                    {
                        // The same last-step replacement for the bottom list, taken only when
                        // bottom is dominant (eXK, which is also chosen on a tie).
                        if ((CalcListNum(GLOBAL_AXIS.m_DlgData.RectListBottom) - 1 == j) && (item.Value - 1 == i) && AxisDlgState.EOpenType.eXK == curHoriType)
                        {
                            pointE = ptInsert + new XYZ(horizontalVal, -lineLonger, 0);
                            pointF = ptInsert + new XYZ(horizontalVal, lineLonger + verticalVal, 0);
                            lineE = Line.CreateBound(pointE, pointF);
                            GLOBAL_AXIS.m_DlgData.RectAxisCurves.Append(lineE);
                            break;
                        }

                        try
                        {
                            XYZ Lined = new XYZ(ValdeFen.TgUnit.CovertToAPI(item.Key, doc), 0, 0);
                            pointE = pointE.Add(Lined);
                            pointF = pointF.Add(Lined);
                            lineE = Line.CreateBound(pointE, pointF);
                            GLOBAL_AXIS.m_DlgData.RectAxisCurves.Append(lineE);
                        }
                        catch (System.ArgumentException)
                        {
                            ++iException;
                            continue;
                        }
                        ++j;
                    }
                }
            }

            // Horizontal axes (lines at fixed Y) mirror the vertical ones. A base line runs
            // through the insertion point across the full width, then the left and right lists
            // step upward by their spacings.
            if (0 != GLOBAL_AXIS.m_DlgData.RectListLeft.Count() || 0 != GLOBAL_AXIS.m_DlgData.RectListRight.Count())
            {
                // 生成首末两根轴线长度
                XYZ pointFirst = new XYZ();
                XYZ pointLast = new XYZ();
                Line straightLine;

                pointFirst = ptInsert;
                pointFirst += new XYZ(-lineLonger, 0, 0);

                pointLast = ptInsert;
                pointLast += new XYZ(horizontalVal + lineLonger, 0, 0);

                straightLine = Line.CreateBound(pointFirst, pointLast);
                GLOBAL_AXIS.m_DlgData.RectAxisCurves.Append(straightLine);

                // 左侧参考线
                pointFirst = ptInsert;
                pointFirst += new XYZ(-lineLonger, 0, 0);

                pointLast = ptInsert;
                double offset = 0;
                // With both left and right lists present, left lines stop 1.5 * baseDim short of
                // the right edge and right lines start that far in from the left edge. Otherwise
                // each spans the full width plus lineLonger at both ends.
                if (0 != GLOBAL_AXIS.m_DlgData.RectListLeft.Count() && 0 != GLOBAL_AXIS.m_DlgData.RectListRight.Count())
                {
                    offset = baseDim * 1.5;
                    pointLast += new XYZ(horizontalVal - offset, 0, 0);
                }
                else
                {
                    offset = 0;
                    pointLast += new XYZ(horizontalVal + lineLonger, 0, 0);
                }

                int counter = 0;
                // 生成竖直方向的轴线
                foreach (KeyValuePair<double, int> item in GLOBAL_AXIS.m_DlgData.RectListLeft)
                {
                    for (int i = 0; i < item.Value; i++)
                    {
                        // 处理进深与开间方向轴线冲突的情况
                        if ((CalcListNum(GLOBAL_AXIS.m_DlgData.RectListLeft) - 1 == counter) && (item.Value - 1 == i) && AxisDlgState.EOpenType.eZJ == curVertType)
                        {
                            pointFirst = ptInsert + new XYZ(-lineLonger, verticalVal, 0);
                            pointLast = ptInsert + new XYZ(lineLonger + horizontalVal, verticalVal, 0);
                            straightLine = Line.CreateBound(pointFirst, pointLast);
                            GLOBAL_AXIS.m_DlgData.RectAxisCurves.Append(straightLine);
                            break;
                        }

                        try
                        {
                            XYZ Lined = new XYZ(0, ValdeFen.TgUnit.CovertToAPI(item.Key, doc), 0);
                            pointFirst = pointFirst.Add(Lined);
                            pointLast = pointLast.Add(Lined);
                            straightLine = Line.CreateBound(pointFirst, pointLast);
                            GLOBAL_AXIS.m_DlgData.RectAxisCurves.Append(straightLine);
                        }
                        catch (System.ArgumentException)
                        {
                            ++iException;
                            continue;
                        }
                        ++counter;
                    }
                }

                // 右侧参考线
                pointFirst = ptInsert;
                pointLast = ptInsert;
                pointLast += new XYZ(horizontalVal + lineLonger, 0, 0);
                if (0 != GLOBAL_AXIS.m_DlgData.RectListLeft.Count() && 0 != GLOBAL_AXIS.m_DlgData.RectListRight.Count())
                {
                    pointFirst += new XYZ(offset, 0, 0);
                }
                else
                {
                    pointFirst += new XYZ(-lineLonger, 0, 0);
                }

                // 生成竖直方向的轴线
                counter = 0;
                foreach (KeyValuePair<double, int> item in GLOBAL_AXIS.m_DlgData.RectListRight)
                {
                    for (int i = 0; i < item.Value; i++)
                    {
                        // 处理进深与开间方向轴线冲突的情况
                        if ((CalcListNum(GLOBAL_AXIS.m_DlgData.RectListRight) - 1 == counter) && (item.Value - 1 == i) && AxisDlgState.EOpenType.eYJ == curVertType)
                        {
                            pointFirst = ptInsert + new XYZ(-lineLonger, verticalVal, 0);
                            pointLast = ptInsert + new XYZ(lineLonger + horizontalVal, verticalVal, 0);
                            straightLine = Line.CreateBound(pointFirst, pointLast);
                            GLOBAL_AXIS.m_DlgData.RectAxisCurves.Append(straightLine);
                            break;
                        }

                        try
                        {
                            XYZ Lined = new XYZ(0, ValdeFen.TgUnit.CovertToAPI(item.Key, doc), 0);
                            pointFirst = pointFirst.Add(Lined);
                            pointLast = pointLast.Add(Lined);
                            straightLine = Line.CreateBound(pointFirst, pointLast);
                            GLOBAL_AXIS.m_DlgData.RectAxisCurves.Append(straightLine);
                        }
                        catch (System.ArgumentException)
                        {
                            ++iException;
                            continue;
                        }
                        ++counter;
                    }
                }
            }
            return iException;
        }

        /// <summary>
        /// Rebuilds ArcAxisCurves with the insertion point as center. Nothing is drawn unless
        /// ArcListAngle has entries. Radial lines come first, then concentric arcs, but only when
        /// ArcListDeep has entries. Returns how many radial lines raised ArgumentException; arcs
        /// are not counted.
        /// </summary>
        public static int UpdataArcCurversPerviewData(XYZ ptInsert)
        {
            GLOBAL_AXIS.m_DlgData.ArcAxisCurves.Clear();
            Document doc = GLOBAL_AXIS.m_DlgData.m_Application.ActiveUIDocument.Document;
            int iException = 0;

            // + 经过转换的距离值 因为都是弧形轴网所以不需要水平轴 垂直轴都有可能是极径 所以无妨
            double lineLonger = ValdeFen.TgUnit.CovertToAPI(1000, doc);
            double minLonger = ValdeFen.TgUnit.CovertToAPI(100, doc);
            double dArcVertMin = ValdeFen.TgUnit.CovertToAPI(100, doc);
            double dArcVertOff = ValdeFen.TgUnit.CovertToAPI(5000, doc);
            double arcVert;

            if (0 != GLOBAL_AXIS.m_DlgData.ArcListDeep.Count())
            {
                // Radial reach is the converted outer radius (start radius plus all depth steps)
                // plus lineLonger. With no depths it is the start radius plus a fixed 5000 offset
                // and lineLonger. Radius 3300 with depths "2*1500" gives the conversion of 6300
                // plus lineLonger.
                arcVert =ValdeFen.TgUnit.CovertToAPI(GLOBAL_AXIS.m_DlgData.dArcRadius + CalcListSum(GLOBAL_AXIS.m_DlgData.ArcListDeep), doc) + lineLonger;
            }
            else
            {
                arcVert = ValdeFen.TgUnit.CovertToAPI(GLOBAL_AXIS.m_DlgData.dArcRadius, doc) + dArcVertOff + lineLonger;
            }

            if (System.Linq.Enumerable.Count(GLOBAL_AXIS.m_DlgData.ArcListAngle) != 0)
            {
                XYZ pointBgn = new XYZ();
                XYZ pointEnd = new XYZ();
                double angle;
                Transform trans;

                // 生成弧线轴线
                // 水平方向
                angle = -GLOBAL_AXIS.m_DlgData.dArcOrigAngle;
                trans = Transform.CreateRotationAtPoint(new XYZ(0, 0, 1), angle * Math.PI / 180, ptInsert);
                if (!ValdeFen.TgUtility.doubleEquals(GLOBAL_AXIS.m_DlgData.dArcRadius, 0))
                {
                    pointBgn = ptInsert + new XYZ(ValdeFen.TgUnit.CovertToAPI(GLOBAL_AXIS.m_DlgData.dArcRadius, doc) - lineLonger, 0, 0);
                }
                else
                {
                    pointBgn = ptInsert + new XYZ(dArcVertMin, 0, 0);
                }
                pointEnd = ptInsert + new XYZ(arcVert + lineLonger, 0, 0);

                pointBgn = RotatePointWithTrans(trans, pointBgn);
                pointEnd = RotatePointWithTrans(trans, pointEnd);

                Line LineTemp = Line.CreateBound(pointBgn, pointEnd);
                GLOBAL_AXIS.m_DlgData.ArcAxisCurves.Append(LineTemp);

                foreach (KeyValuePair<double, int> item in GLOBAL_AXIS.m_DlgData.ArcListAngle)
                {
                    // Each step rotates the previous line's endpoints again, so angles accumulate.
                    // With dArcOrigAngle 0 and "3*30", lines sit at 0, 30, 60 and 90 degrees, or
                    // at 0, -30, -60 and -90 when m_bArcCurAxisClockwise is true. The endpoints
                    // rotate before the line is built, so a failed step still advances the angle.
                    angle = GLOBAL_AXIS.m_DlgState.m_bArcCurAxisClockwise ? -item.Key : item.Key;
                    trans = Transform.CreateRotationAtPoint(new XYZ(0, 0, 1), angle * Math.PI / 180, ptInsert);

                    for (int i = 0; i < item.Value; i++)
                    {
                        try
                        {
                            pointBgn = RotatePointWithTrans(trans, pointBgn);
                            pointEnd = RotatePointWithTrans(trans, pointEnd);
                            LineTemp = Line.CreateBound(pointBgn, pointEnd);
                            GLOBAL_AXIS.m_DlgData.ArcAxisCurves.Append(LineTemp);
                        }
                        catch (System.ArgumentException)
                        {
                            ++iException;
                        }
                    }
                }

                // 垂直方向
                if (System.Linq.Enumerable.Count(GLOBAL_AXIS.m_DlgData.ArcListDeep) != 0)
                {
                    double dSweepA = CalcListSum(GLOBAL_AXIS.m_DlgData.ArcListAngle);
                    // Clockwise, the lines went backwards from the first one, so the start moves
                    // back by the whole sweep. With "3*30" clockwise, dBeginA = -90 and dEndA = 0;
                    // counterclockwise they are 0 and 90.
                    double dBeginA = GLOBAL_AXIS.m_DlgState.m_bArcCurAxisClockwise ? -GLOBAL_AXIS.m_DlgData.dArcOrigAngle - dSweepA : -GLOBAL_AXIS.m_DlgData.dArcOrigAngle;
                    // The arcs span the summed step angles from the first radial line, in the
                    // direction the radial lines are laid out.
                    double dEndA = dBeginA + dSweepA;
                    double temp = GLOBAL_AXIS.m_DlgData.dArcRadius;
                    XYZ arcCenter = ptInsert;

                    Arc ArcTemp;
                    // An arc at the start radius is made only when that radius is nonzero; the
                    // depth arcs below are made regardless.
                    if (!ValdeFen.TgUtility.doubleEquals(GLOBAL_AXIS.m_DlgData.dArcRadius, 0))
                    {
                        ArcTemp = Arc.Create(arcCenter, ValdeFen.TgUnit.CovertToAPI(GLOBAL_AXIS.m_DlgData.dArcRadius, doc), dBeginA * Math.PI / 180, dEndA * Math.PI / 180, new XYZ(1, 0, 0), new XYZ(0, 1, 0));
                        if (dEndA - dBeginA >= 360)
                        {
                            ArcTemp.MakeBound(dBeginA * Math.PI / 180, dEndA * Math.PI / 180);
                        }
                        GLOBAL_AXIS.m_DlgData.ArcAxisCurves.Append(ArcTemp);
                    }

                    foreach (KeyValuePair<double, int> item in GLOBAL_AXIS.m_DlgData.ArcListDeep)
                    {
                        for (int i = 0; i < item.Value; i++)
                        {
                            // Depth steps accumulate on the raw start radius before conversion, so
                            // radius 3300 with "2*1500" gives arcs at 3300, 4800 and 6300.
                            temp += item.Key;
                            ArcTemp = Arc.Create(arcCenter, ValdeFen.TgUnit.CovertToAPI(temp, doc), dBeginA * Math.PI / 180, dEndA * Math.PI / 180, new XYZ(1, 0, 0), new XYZ(0, 1, 0));
                            if (dEndA - dBeginA >= 360)
                            {
                                ArcTemp.MakeBound(dBeginA * Math.PI / 180, dEndA * Math.PI / 180);
                            }
                            GLOBAL_AXIS.m_DlgData.ArcAxisCurves.Append(ArcTemp);
                        }
                    }
                }

            }
            return iException;
        }

        public static bool IsAxisEditDataLegitimate(string strOriginal)
        {
            // Accepts entries that are an optional sign and digits, optionally followed by "*" and
            // more digits, with whitespace around them; an empty or all-blank string also passes.
            // "3900 4*3000" and "-2*3000" pass, while "3.5", "2*", "2*-3000" or letters fail. The
            // atomic group stops the engine from backtracking into an entry once it has matched.
            if (Regex.IsMatch(strOriginal, @"^(?>\s*[+-]?\d+(?:\*\d+)?)*\s*$"))
            {
                return true;
            }
            return false;
        }


        public static bool TransmitAxisDataString2List(string strOriginal, List<KeyValuePair<double, int>> list)
        {
            /*
             *  三种情况                       List
             *   strOriginal
             *   ""                         Clear()
             *   3900 5000 2300             (3900, 1), (5000, 1), (2300, 1)
             *   4*3900 3*5000 4*2300       (3900, 4), (5000, 3), (2300, 4)
             */
            // 前后的所有空格 不论是开头是多个空格 还是结尾多个空格都清除掉
            strOriginal = strOriginal.Trim();
            // Blank input clears the list and still counts as valid, so it empties that side.
            if (strOriginal.Count() == 0)
            {
                list.Clear();
                return true;
            }

            string[] strSeparated = strOriginal.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Invalid input returns false before the list is touched, so the previous pairs stay
            // in place.
            if (!IsAxisEditDataLegitimate(strOriginal))
            {
                return false;
            }

            list.Clear();
            foreach (string item in strSeparated)
            {
                // A lone sign such as "-" matches this pattern; IsAxisEditDataLegitimate has already rejected it.
                if (Regex.IsMatch(item, @"^[+-]?\d*$"))
                {
                    // A plain number becomes one step with a count of 1.
                    list.Add(new KeyValuePair<double, int>(double.Parse(item), 1));
                }
                else if (Regex.IsMatch(item, @"^[+-]?\d+\*\d+$"))
                {
                    // In "n*k" the part before "*" is the repeat count and the part after is the
                    // spacing, so "4*3900" becomes (3900, 4). A signed count such as "-2*3000" is
                    // stored as -2, which the rectangular step loops run zero times.
                    string[] temp = item.Split('*');
                    list.Add(new KeyValuePair<double, int>(double.Parse(temp[1]), int.Parse(temp[0])));
                }
            }
            return true;
        }

        /// <summary>
        /// Writes pairs back in the form the parser reads. It prefixes "count*" only when the count
        /// is not 1 and puts a space after every entry, so (3900,4),(5000,1) gives "4*3900 5000 ".
        /// Trim removes the trailing space when the text is parsed again.
        /// </summary>
        public static string TransmitAxisDataList2String(List<KeyValuePair<double, int>> list)
        {
            string strTemp = "";
            foreach (KeyValuePair<double, int> item in list)
            {
                if (1 != item.Value)
                {
                    strTemp += item.Value.ToString();
                    strTemp += '*';
                }
                strTemp += item.Key.ToString();
                strTemp += ' ';
            }
            return strTemp;
        }
    }
}
