/*
 * Holds per-operation Revit document handles and the helpers used to name and renumber grid axes.
 * An axis ID such as "A12" is split into a prefix and a suffix, and the suffix is stepped forward
 * or back by GetNextID and GetPrecedID, which skip I, O and Z through IsLegitimateLetter.
 * ReSetAxisName gathers parallel grids, orders them by distance from a changed curve and builds a
 * new name sequence. It then renames those grids and swaps their types through GetSubAxisGridType.
 * A rename that throws goes to SolveAxisNameRepeat, which suffixes the clashing name and retries
 * recursively. All state is public static fields shared by every caller.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

using ValdeFen;
#endregion

namespace IxsaTixOperation
{
    /// <summary>
    /// 用于将数据在不同的模块之间传递
    /// </summary>
    public static class GlobleVar
    {
        //for addition
        public static UIDocument GbvUIDoc_Add = null;
        /// <summary>
        /// Each operation keeps its own UIDocument/Document pair. All of them start null and
        /// nothing in this class assigns them, so readers see null until some caller sets them.
        /// </summary>
        public static Document GbvDoc_Add = null;
        //for Deletion
        public static UIDocument GbvUIDoc_Delete = null;
        public static Document GbvDoc_Delete = null;
        //for Reordering
        public static UIDocument GbvUIDoc_Reorder = null;
        public static Document GbvDoc_Reorder = null;
        //for Exchanging
        public static UIDocument GbvUIDoc_Exchange = null;
        public static Document GbvDoc_Exchange = null;

        //获取Grid的ID
        public static string GetGridName(Grid grid)
        {
            // GetMultiSegementGridId returns InvalidElementId for a plain grid. For a segment of a
            // multi-segment grid, the parent's name is returned instead of the segment's.
            ElementId id = MultiSegmentGrid.GetMultiSegementGridId(grid);
            if (id != ElementId.InvalidElementId)
            {
                MultiSegmentGrid sgment_grid = grid.Document.GetElement(id) as MultiSegmentGrid;
                return sgment_grid.Name;
            }
            return grid.Name;
        }
        //获取Grid的ID
        public static string GetGridName(MultiSegmentGrid grid)
        {
            return grid.Name;
        }
        //设置Grid的ID
        public static void SetGridName(Grid grid, string strName)
        {
            // For a segment of a multi-segment grid, the parent is renamed and the segment's own
            // Name is left untouched.
            ElementId id = MultiSegmentGrid.GetMultiSegementGridId(grid);
            if (id != ElementId.InvalidElementId)
            {
                MultiSegmentGrid sgment_grid = grid.Document.GetElement(id) as MultiSegmentGrid;
                sgment_grid.Name = strName;
                return;
            }
            grid.Name = strName;
        }
        //设置Grid的ID
        public static void SetGridName(MultiSegmentGrid grid, string strName)
        {
            grid.Name = strName;
        }

        //分离Grid的ID,前缀/后缀,返回true分离成功，false失败
        public static bool SeparateID(string strID, ref string strPrelude, ref string strSuffix)
        {
            //遍历ID，求后缀,strSuffix为空字符则无后缀
            strSuffix = GetSuffix(strID);
            // An empty suffix means the last character is neither a digit nor a letter, for
            // example "1-". In that case false is returned and strPrelude keeps its incoming
            // value. Example: "A12" gives suffix "12" and prelude "A".
            if (strSuffix == "") return false;
            else
            {
                strPrelude = strID.Substring(0, (strID.Length - strSuffix.Length));//求前缀
                return true;
            }
        }
        //分离Grid的前缀/后缀,返回true分离成功，false失败 1.1,11.A,1A1,,A1，A，123，--123--
        public static bool SeparateID(string strID, ref string strPrefix, ref string strStuffix, bool IsStuffix)
        {
            int i;
            // Only letters, digits and '-' are accepted. Results are built by prepending to the
            // incoming strStuffix, or appending to the incoming strPrefix, so callers pass both in
            // empty.
            if (!Regex.IsMatch(strID, "^[0-9a-zA-Z\\-]+$")) return false;
            i = strID.Length;
            if (IsStuffix)
            {
                i = strID.Length;
                bool bNum = false;
                // Suffix mode first takes trailing digits: "1A1" gives prefix "1A" and suffix "1".
                // Trailing letters are taken only when there are no trailing digits. For "--123--"
                // neither loop runs, so the suffix is empty, the prefix is the whole string and
                // the result is still true.
                while (i > 0 && Regex.IsMatch(strID[i - 1].ToString(), "^[0-9]+$"))
                {
                    strStuffix = strID[i - 1] + strStuffix;
                    i--;
                    bNum = true;
                }
                if (bNum)
                {
                    strPrefix = strID.Substring(0, i);
                    return true;
                }
                else
                {
                    while (i > 0 && Regex.IsMatch(strID[i - 1].ToString(), "^[a-zA-Z]+$"))
                    {
                        strStuffix = strID[i - 1] + strStuffix;
                        i--;
                    }
                    strPrefix = strID.Substring(0, i);
                    return true;
                }
            }
            else
            {
                int iIndex = 0;
                bool bNum = false;
                // Prefix mode mirrors suffix mode from the left. "1A1" gives prefix "1" and suffix
                // "A1", and "AB12" gives prefix "AB" and suffix "12". i still holds the full
                // length, so the Substring takes everything after the prefix.
                while (iIndex < strID.Length && Regex.IsMatch(strID[iIndex].ToString(), "^[0-9]+$"))
                {
                    strPrefix = strPrefix + strID[iIndex];
                    iIndex++;
                    bNum = true;
                }
                if (bNum)
                {
                    strStuffix = strID.Substring(iIndex, i - iIndex);
                    return true;
                }
                else
                {
                    while (iIndex < strID.Length && Regex.IsMatch(strID[iIndex].ToString(), "^[a-zA-Z]+$"))
                    {
                        strPrefix = strPrefix + strID[iIndex];
                        iIndex++;
                    }
                    strStuffix = strID.Substring(iIndex, i - iIndex);
                    return true;
                }
            }
        }
        //根据字符串获取后缀
        public static string GetSuffix(string strID)
        {
            string strSuffix = ""; ;
            // The last character chooses the run to collect. "B12" yields "12", "12AB" yields
            // "AB", and "123" yields the whole string, because the loop stops once i passes the
            // length. Any other last character returns "".
            if (Regex.IsMatch(strID.Substring(strID.Length - 1), "^[0-9]$"))
            {
                int i = 1;
                for (; ; )
                {
                    // Insert at 0 prepends each character as the scan walks left, so the suffix
                    // keeps its original order.
                    strSuffix = strSuffix.Insert(0, strID.Substring(strID.Length - i, 1));
                    i++;
                    if (i > strID.Length) break;
                    if (!Regex.IsMatch(strID.Substring(strID.Length - i, 1), "^[0-9]$")) break;
                }
            }
            else if (Regex.IsMatch(strID.Substring(strID.Length - 1), "^[a-zA-Z]$"))
            {
                // Zero-padded forms such as "0A" or "00a" are returned whole. This keeps the ID
                // that GetPrecedID builds from "A" as one unit.
                if (Regex.IsMatch(strID, "^0+[aA]$")) strSuffix = strID;
                else
                {
                    int i = 1;
                    for (; ; )
                    {
                        strSuffix = strSuffix.Insert(0, strID.Substring(strID.Length - i, 1));
                        i++;
                        if (i > strID.Length) break;
                        if (!Regex.IsMatch(strID.Substring(strID.Length - i, 1), "^[a-zA-Z]$")) break;
                    }
                }
            }
            else return "";
            return strSuffix;
        }
        //获取子轴网样式，并置bToMain为true将主轴网样式名转换为子轴网样式名，bFalse为相反
        public static GridType GetSubAxisGridType(Document doc, string strTypeName, bool bToMain)
        {
            // Builds the target type name from the line kind, the label visibility and the size
            // marker. Example: "Tg直线显示轴号_3_1.0" with bToMain true becomes "Tg直线显示轴号_4.5_1.0". If
            // the name has neither 直线 nor 弧线, the null start concatenates as empty. If no size
            // marker matches, the original name is searched for unchanged.
            string strNewrName = null;
            //初步转换轴网名，判断属于“直线”或“弧线”轴
            if (strTypeName.IndexOf("直线") != -1) strNewrName = "Tg直线";
            else if (strTypeName.IndexOf("弧线") != -1) strNewrName = "Tg弧线";

            //bTomain为true则判断主轴样式名后续是否有数字，true则在后面加_4.5_1.0;false则_3_1.0
            if (bToMain)
            {
                if (strTypeName.IndexOf("隐藏轴号") != -1) strNewrName += "隐藏轴号";
                else strNewrName += "显示轴号";
                if (strTypeName.IndexOf("_3_1.0") != -1) strNewrName += "_4.5_1.0";
                else if (strTypeName.IndexOf("_3_0.7") != -1) strNewrName += "_4.5_0.7";
                else if (strTypeName.IndexOf("_3_0.5") != -1) strNewrName += "_4.5_0.5";
                else strNewrName = strTypeName;
            }
            else
            {
                if (strTypeName.IndexOf("隐藏轴号") != -1) strNewrName += "隐藏轴号";
                else strNewrName += "显示轴号";
                if (strTypeName.IndexOf("_4.5_1.0") != -1) strNewrName += "_3_1.0";
                else if (strTypeName.IndexOf("_4.5_0.7") != -1) strNewrName += "_3_0.7";
                else if (strTypeName.IndexOf("_4.5_0.5") != -1) strNewrName += "_3_0.5";
                else strNewrName = strTypeName;
            }

            // bFound is needed because filteredGridType still holds the last element iterated even
            // when no name matched. Without the flag, a wrong type would be returned instead of
            // null.
            bool bFound = false;
            GridType filteredGridType = null;
            //至此所有情况考虑完毕，在族中搜索转换的名称
            try
            {
                // Scans every GridType in the document and keeps the first whose Name matches
                // exactly.
                FilteredElementIterator gridTypeElementIterator = new FilteredElementCollector(doc)
                    .OfClass(typeof(GridType)).GetElementIterator();
                while (gridTypeElementIterator.MoveNext())
                {
                    // Find the first grid type element in the document.
                    filteredGridType = gridTypeElementIterator.Current as GridType;
                    if ((filteredGridType != null) && (filteredGridType.Name == strNewrName))
                    {
                        bFound = true;
                        break;
                    }
                }
            }
            catch (System.SystemException)
            {
                // Any SystemException raised during the scan is reported in a dialog, and null is
                // returned as if nothing were found.
                TaskDialog.Show("错误", "查找轴线样式时发生错误");
                return null;
            }

            if (!bFound) return null;
            return filteredGridType;
        }
        //传入一个字符串，根据抽象运算生成前一个字符串
        public static bool GetPrecedID(string strID, ref string strNewID)
        {

            // 1.获取传来名字字符串的语言种类（全数字，大小写回文，混合）
            if (Regex.IsMatch(strID, "^[0-9]+$"))
            {
                // IDs "1", "01", "001" and so on step back by gaining a leading zero: "1" becomes
                // "01". Other digit strings go through int, so "10" becomes "9" and "010" also
                // becomes "9". "0" becomes "-1", and values beyond the int range make int.Parse
                // throw.
                if (Regex.IsMatch(strID, "^0*1$")) strNewID = "0" + strID;
                else
                {
                    int iD = int.Parse(strID);
                    iD--;
                    strNewID = Convert.ToString(iD);
                }
            }
            else if (Regex.IsMatch(strID, "^[a-zA-Z]+$"))
            {
                // A single a/A, optionally zero-padded, gains a zero: "A" becomes "0A". An
                // all-uppercase run shortens to Z's one shorter: "AAA" becomes "ZZ".
                if (Regex.IsMatch(strID, "^0*[aA]$")) strNewID = "0" + strID;//0与A比
                else if (Regex.IsMatch(strID, "^A+$"))//这个太丑陋想不出优雅的办法
                {
                    string temp = "";
                    for (int i = 0; i < (strID.Length - 1); i++)
                    {
                        temp += "Z";
                    }
                    strNewID = temp;
                }
                else
                {
                    bool bLower = true;
                    int i = strID.Length - 1;
                    char[] cs = strID.ToCharArray();
                    while (bLower)
                    {
                        if (cs[i] == 'a' || cs[i] == 'A')
                        {
                            bLower = true;
                            cs[i] = 'Z'; i--; continue;
                        }
                        bLower = false;
                        do cs[i]--;
                        while (!IsLegitimateLetter(cs[i]));
                    }
                    strNewID = CharArrToString(cs);
                }
            }
            else return false;
            return true;
        }
        //传入一个字符串，根据抽象运算生成下一个字符串,isPostfixChanged是针对一般情况ZZ,Z1而言的，在轴网点线的时候改变的是前缀故设置为false
        public static bool GetNextID(string strID, ref string strNewID, bool isPostfixChanged = true)
        {
            // 1.获取传来名字字符串的语言种类（全数字，大小写回文，混合）
            if (Regex.IsMatch(strID, "^[0-9]+$"))
            {
                // This inverts GetPrecedID. Zero-padded ones lose one zero, so "01" becomes "1"
                // and "001" becomes "01". Other digits go through int, so "9" becomes "10" and
                // "009" also becomes "10".
                if (Regex.IsMatch(strID, "^0+1$")) strNewID = strID.Substring(1, strID.Length - 1);
                else
                {
                    int iD = int.Parse(strID);
                    iD++;
                    strNewID = Convert.ToString(iD);
                }
            }
            else if (Regex.IsMatch(strID, "^0+[aA]$"))
            {
                // "0A" becomes "A" and "00a" becomes "0a", undoing the padding GetPrecedID adds.
                strNewID = strID.Substring(1, strID.Length - 1);//0a+1=a
            }
            else if (Regex.IsMatch(strID, "^[a-zA-Z]+$"))
            {
                // An all-uppercase Z run grows by one letter of A's: "ZZ" becomes "AAA".
                if (Regex.IsMatch(strID, "^Z+$"))//可以将所有的Z转为
                {
                    string temp = "";
                    for (int i = 0; i < (strID.Length + 1); i++)
                    {
                        temp += "A";
                    }
                    strNewID = temp;
                }
                else
                {
                    // Increment with carry. isPostfixChanged true starts at the last letter and
                    // carries leftward. False starts at the first letter and carries rightward, so
                    // "YB" becomes "AC".
                    bool bUpper = true;
                    int i = strID.Length - 1;
                    if (!isPostfixChanged) i = 0;
                    char[] cs = strID.ToCharArray();
                    while (bUpper)
                    {
                        if (i < 0 || i > strID.Length - 1) break;
                        if (cs[i] == 'z' || cs[i] == 'Z')
                        {
                            bUpper = true;
                            cs[i] = 'A';
                            if (isPostfixChanged) i--;
                            else i++;
                            continue;
                        }
                        bUpper = false;
                        do cs[i]++;
                        while (!IsLegitimateLetter(cs[i]) && cs[i] != 'Z' && cs[i] != 'z');
                        if (cs[i] == 'Z' || cs[i] == 'z') bUpper = true;
                    }
                    strNewID = CharArrToString(cs);
                    if (bUpper) strNewID = strNewID + "A";
                }
            }
            else return false;

            return true;
        }
        //计算与传入的轴同名的轴网数量
        public static int CountAttachAxisNum(UIDocument UIDoc, string strName)
        {
            // Counts grids whose whole name equals strName, or ends with "/" followed by strName.
            // For "1", names "1", "1/1" and "2/1" count, but "1/2" and "11" do not. strName is
            // placed into the pattern without escaping.
            int CountNumber = 0;
            Grid grid = null;

            //构建正则
            string patternMinor = string.Format(@"^[\w|\W]*/{0}$", strName);
            string patternMain = string.Format(@"^{0}$", strName);
            // Every Grid element in the document is examined, not only those visible in a view.
            FilteredElementIterator gridTypeElementIterator = new FilteredElementCollector(UIDoc.Document)
                                    .OfClass(typeof(Grid)).GetElementIterator();
            while (gridTypeElementIterator.MoveNext())
            {
                grid = gridTypeElementIterator.Current as Grid;
                if (grid != null)
                {
                    if (Regex.IsMatch(grid.Name, patternMinor) || Regex.IsMatch(grid.Name, patternMain)) CountNumber++;
                }
            }
            return CountNumber;
        }
        //计算附着的轴号，如果输入名字是1，则计算1，1/1，1/2,......附着轴网的数量
        public static int CountAttachAxisNumInList(List<String> listAxisID, string strName)
        {
            // Applies the same two patterns as CountAttachAxisNum to a list of IDs instead of
            // document grids.
            int CountNumber = 0;

            //构建正则
            string patternMinor = string.Format(@"^[\w|\W]*/{0}$", strName);
            string patternMain = string.Format(@"^{0}$", strName);
            for (int i = 0; i < listAxisID.Count; i++)
            {
                if (Regex.IsMatch(listAxisID[i], patternMinor) || Regex.IsMatch(listAxisID[i], patternMain)) CountNumber++;
            }

            return CountNumber;
        }
        //计算列表中的附着的轴号，如果输入名字是1，则计算1，1/1，1/2，2，2/1，2/2，......附着轴网的数量
        public static int CountAttachAxisID(List<string> list, string strName)
        {
            // The matching is identical to CountAttachAxisNumInList.
            int CountNumber = 0;

            //构建正则
            string patternMinor = string.Format(@"^[\w|\W]*/{0}$", strName);
            string patternMain = string.Format(@"^{0}$", strName);
            for (int i = 0; i < list.Count; i++)
            {
                if (Regex.IsMatch(list[i], patternMinor) || Regex.IsMatch(list[i], patternMain)) CountNumber++;
            }
            return CountNumber;
        }
        //判断传入的子轴号是否是与主轴同名样式，若是等宽匹配则返回true
        public static bool IsSameNameStyle(string strMainPre, string strMainSuf, string strMinor)
        {
            // An attached ID is first reduced to the text after its last '/', so "2/A3" becomes
            // "A3". It is then split with the three-argument SeparateID. The result is true only
            // when the prefix equals strMainPre and both suffixes are all digits or both all
            // letters. With main "A"/"1", "A3" gives true and "AB" (prefix "") gives false.
            int index;
            //如果传递进来的轴号不是主轴网，则preID为离其最近主轴号
            if (!TgUtility.IsMainAxis(strMinor))
            {
                index = strMinor.LastIndexOf('/');
                strMinor = strMinor.Substring((index + 1), (strMinor.Length - index - 1));
            }

            string strPre = "";
            string strSuf = "";
            if (!SeparateID(strMinor, ref strPre, ref strSuf)) return false;

            //前缀数字 1,100-1,1/1； 后缀数字 0,1,2,3,500;不能匹配类似0100这种数字
            if (strMainPre == strPre)
            {
                if (Regex.IsMatch(strMainSuf, "^[0-9]+$") && Regex.IsMatch(strSuf, "^[0-9]+$")) return true;
                if (Regex.IsMatch(strMainSuf, "^[a-zA-Z]+$") && Regex.IsMatch(strSuf, "^[a-zA-Z]+$")) return true;
            }
            return false;
        }
        //检查轴号是否相同，重设置轴号，根据轴线位置选择最后一个与刚添加的轴平行且不同时存在的轴号，更名为相应值
        public static bool ReSetAxisName(UIDocument UIDoc, Curve cuvChanged, string strRefAxisName, bool bDelAxis)
        {
            // ---1. 筛选元素
            Outline filterRange = new Outline(new XYZ(0, 0, 0), new XYZ(0, 0, 0));//过滤器的范围
            // With inverted true, the filter passes grids whose bounding box is not inside the
            // zero-size outline at the origin.
            BoundingBoxIsInsideFilter filter = new BoundingBoxIsInsideFilter(filterRange, true);
            FilteredElementCollector collector = new FilteredElementCollector(UIDoc.Document);
            IList<Element> outList = collector
                .WherePasses(filter)
                .OfClass(typeof(Grid))
                .ToElements();
            if (outList.Count == 0) return false;

            string strNewNamePre = strRefAxisName;
            //如果不是主轴，则去掉“/”previded前缀
            int index;
            string strPrefix = "";
            string strSuffix = "";
            if (!TgUtility.IsMainAxis(strRefAxisName))
            {
                index = strRefAxisName.LastIndexOf('/');
                strNewNamePre = strRefAxisName.Substring((index + 1), (strRefAxisName.Length - index - 1));
            }

            if (!SeparateID(strNewNamePre, ref strPrefix, ref strSuffix)) return false;
            // ---2. 初始化变量
            Curve cuvExist = null;
            Curve cuvMod = cuvChanged.Clone();
            // The start point of the changed curve is the origin for every distance measured
            // below.
            XYZ pntHeadChanged = cuvMod.GetEndPoint(0);
            cuvMod.MakeUnbound();
            // The SortedList orders candidate grids by signed distance, nearest first. Grids at an
            // already-present distance are skipped, so the first one seen keeps the key.
            SortedList<double, Grid> outArray = new SortedList<double, Grid>();
            // 3. 循环处理
            foreach (Element ele in outList)
            {
                cuvExist = (ele as Grid).Curve.Clone();
                // A candidate must be parallel to the changed curve and share the reference's name
                // style or carry the placeholder name. It must also pass
                // TgUtility.IsCuverInnerRegn.
                if (!TgUtility.IsCuverParallel(cuvChanged, cuvExist)) continue;//平行条件
                else
                {
                    if (IsSameNameStyle(strPrefix, strSuffix, (ele as Grid).Name) || ((ele as Grid).Name.IndexOf("Tg_Unsorted_NewGrid_") != -1))//同名1-1,2,3,4-1,4-2
                    {
                        if (TgUtility.IsCuverInnerRegn(cuvChanged, cuvExist))//包含条件
                        {
                            cuvExist.MakeUnbound();
                            // Projecting the head point onto the unbounded existing curve gives
                            // the perpendicular distance Dis and the direction from head to foot.
                            IntersectionResult rResult = cuvExist.Project(pntHeadChanged);
                            double Dis = rResult.Distance;
                            XYZ normal = (rResult.XYZPoint - pntHeadChanged).Normalize();
                            double dAngle = (XYZ.BasisX).AngleTo(normal);
                            // 验证投影点是否在篮框范围内
                            if ((dAngle < Math.PI / 4) || (dAngle > Math.PI * 1.75) || ((dAngle > Math.PI / 2 * 1.5) && (dAngle < Math.PI / 2 * 2.5))) normal = XYZ.BasisX;
                            else normal = XYZ.BasisY;
                            double dAngleXYZ = Math.Abs((rResult.XYZPoint - pntHeadChanged).AngleTo(normal) * 180 / Math.PI);
                            //同方向，不能重合
                            if (dAngleXYZ <= 90 && Dis != 0) { if (!outArray.ContainsKey(Dis)) outArray.Add(Dis, ele as Grid); }
                            //反方向,添加刚建立未更名的轴线,或者重设值时的本身(取负值)：1,500,5000
                            else if (((ele as Grid).Name.IndexOf("Tg_Unsorted_NewGrid_") != -1) || (((ele as Grid).Name == strRefAxisName) && (!bDelAxis)))
                            {
                                // Grids on the negative side join only if they are unsorted
                                // placeholders, or the reference grid itself when not deleting.
                                // Their key is negated so they sort ahead of the positive side.
                                if (dAngleXYZ > 90) Dis = -Dis;
                                if (!outArray.ContainsKey(Dis)) outArray.Add(Dis, ele as Grid);
                            }
                        }
                    }
                }
            }
            // With no candidates there is nothing to renumber, so true is returned without
            // changes.
            if (outArray.Count == 0) return true;//其后无轴线，无需重排
            // 4. 对容器内的轴网排序，修改轴网ID值
            List<string> newIDSeq = new List<string>();
            int sum = 0;
            // newIDSeq is index-aligned with outArray.Values. Entry i is the name the grid at
            // sorted position i will receive, and entry 0 is the reference name.
            newIDSeq.Add(strRefAxisName);
            string strWaitingForConvert = "";
            string strAfterConvert = "";
            string strTemp = "";

            for (int i = 1; i < outArray.Count; i++)
            {
                strTemp = newIDSeq[i - 1];
                //非主轴情况下，取/之后的ID
                if (!TgUtility.IsMainAxis(outArray.Values[i].Name))
                {
                    strTemp = "1/" + strTemp;
                }
                else
                {
                    index = strTemp.LastIndexOf('/');
                    strTemp = strTemp.Substring((index + 1), (strTemp.Length - index - 1));
                }

                if (TgUtility.IsMainAxis(strTemp))
                {
                    // Main case: the previous suffix is stepped by GetNextID and the reference
                    // prefix is put back. Example: "A3" becomes "A4".
                    if (!SeparateID(strTemp, ref strWaitingForConvert, ref strAfterConvert)) return false;
                    else if (!GetNextID(strAfterConvert, ref strWaitingForConvert)) return false;//后缀抽象+1
                    else newIDSeq.Add(strPrefix + strWaitingForConvert);//添加填充字符串
                    continue;
                }
                else
                {
                    index = strTemp.LastIndexOf('/');
                    strWaitingForConvert = strTemp.Substring((index + 1), (strTemp.Length - index - 1));
                    // Attached case: the count of names in the sequence so far matching the base
                    // ID becomes the new leading number. Starting from ["A3"], the next is "1/A3",
                    // then "2/A3".
                    if (!SeparateID(strWaitingForConvert, ref strWaitingForConvert, ref strAfterConvert)) return false;//strWaitingForConvert前一个附着序号
                    sum = CountAttachAxisNumInList(newIDSeq, strPrefix + strAfterConvert);
                    strTemp = Convert.ToString(sum);
                    strTemp = string.Format("{0}/{1}{2}", strTemp, strPrefix, strAfterConvert);
                    newIDSeq.Add(strTemp);
                    continue;
                }
            }
            //5.用来修改一次性的多条轴网 重名处理
            List<Grid> listGrid = new List<Grid>();
            List<string> listName = new List<string>();

            //轴网添加与删除分离，添加则与已有相同或者前置序列非主轴则会出现矛盾，而删除轴网却会如此
            int Index = 0;
            // Only one grid is renamed first: the farthest when adding, the nearest when deleting.
            // If Revit rejects that name with ArgumentException, the clash is handed to
            // SolveAxisNameRepeat with its confirmation dialog.
            if (!bDelAxis) Index = outArray.Count - 1;
            try
            {
                outArray.Values[Index].Name = newIDSeq[Index];
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException)
            {
                listGrid.Add(outArray.Values[Index]);
                listName.Add(newIDSeq[Index]);
            }

            if (listGrid.Count > 0) SolveAxisNameRepeat(UIDoc, listGrid, listName, 1, true);

            // 6. 根据名字对轴线样式进行转化
            if (bDelAxis)
            {
                // Deletion renames from nearest to farthest. Each grid is given the type matching
                // its new name, the _4.5 variant for main IDs and the _3 variant for attached
                // ones.
                for (int i = 0; i < outArray.Count; i++)
                {
                    outArray.Values[i].Name = newIDSeq[i];
                    if (TgUtility.IsMainAxis(newIDSeq[i]))
                        outArray.Values[i].GridType = GetSubAxisGridType(UIDoc.Document, outArray.Values[i].GridType.Name, true);
                    else
                        outArray.Values[i].GridType = GetSubAxisGridType(UIDoc.Document, outArray.Values[i].GridType.Name, false);
                }
            }
            else
            {
                // Addition renames from farthest to nearest, the reverse of deletion. This order
                // matches the first rename above, which also targets the farthest grid.
                for (int i = (outArray.Count - 1); i >= 0; i--)
                {
                    outArray.Values[i].Name = newIDSeq[i];
                    if (TgUtility.IsMainAxis(newIDSeq[i]))
                        outArray.Values[i].GridType = GetSubAxisGridType(UIDoc.Document, outArray.Values[i].GridType.Name, true);
                    else
                        outArray.Values[i].GridType = GetSubAxisGridType(UIDoc.Document, outArray.Values[i].GridType.Name, false);
                }
            }
            return true;
        }
        /// <summary>
        /// listGrid:the list of grids which repeat other already existing girds;listName:The name of this list;
        /// </summary>
        public static bool SolveAxisNameRepeat(UIDocument UIDoc, List<Grid> listGrid, List<string> listName, int iSuffix = 1, bool bShowAskDlg = true)
        {
            // The dialog lists every clashing name. Anything other than the Continue link returns
            // false before any grid is touched.
            if (bShowAskDlg)
            {
                TaskDialog mainDialog3 = new TaskDialog("轴网名称重复");
                mainDialog3.MainInstruction = "即将添加的轴网名称与已存在的轴网名称重复";
                mainDialog3.MainContent = "下面这的" + Convert.ToString(listName.Count) + "条轴网名称已经存在\n";
                foreach (string str in listName)
                {
                    mainDialog3.MainContent += str + ";   ";
                }
                mainDialog3.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "继续", "继续插入并且为重复的轴线添加数字后缀");
                mainDialog3.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "取消", "取消本次轴网插入操作");

                mainDialog3.DefaultButton = TaskDialogResult.CommandLink1;
                mainDialog3.CommonButtons = TaskDialogCommonButtons.None;

                TaskDialogResult tResult3 = mainDialog3.Show();
                if (TaskDialogResult.CommandLink1 != tResult3) return false;
            }

            // -1. 收集轴网
            FilteredElementCollector collector = new FilteredElementCollector(UIDoc.Document);
            // Returns false when the document holds no grids.
            IList<Element> outList = collector.OfClass(typeof(Grid)).ToElements();
            if (outList.Count == 0) return false;
            // -2. 订正重复命名
            List<Grid> listInvolved = new List<Grid>();
            List<string> listNameInvolved = new List<string>();
            //解决重名
            for (int i = 0; i < listGrid.Count; i++)
            {
                // For each clashing pair, the existing grid holding the name becomes name_iSuffix
                // and the new grid takes the plain name. For example, the existing "A3" becomes
                // "A3_1" and the new grid becomes "A3". Parent multi-segment grids of both are
                // renamed the same way.
                Grid gridRepeat = listGrid.ElementAt(i);
                try
                {
                    foreach (Element element in outList)
                    {
                        Grid gridExisting = element as Grid;
                        if (gridExisting.Name == listName.ElementAt(i))
                        {
                            //将原来的改名为名字加后缀
                            gridExisting.Name = listName.ElementAt(i) + "_" + Convert.ToString(iSuffix);
                            //将新改的改为原来的
                            gridRepeat.Name = listName.ElementAt(i);
                            //若发生ID值置换的Grid的ID与Multi轴网相同则需修改Multi的名称
                            ElementId id = MultiSegmentGrid.GetMultiSegementGridId(gridExisting);
                            if (id != ElementId.InvalidElementId)
                            {
                                MultiSegmentGrid mtGrid = UIDoc.Document.GetElement(id) as MultiSegmentGrid;
                                mtGrid.Name = listName.ElementAt(i) + "_" + Convert.ToString(iSuffix);
                            }
                            id = MultiSegmentGrid.GetMultiSegementGridId(gridRepeat);
                            if (id != ElementId.InvalidElementId)
                            {
                                MultiSegmentGrid mtGrid = UIDoc.Document.GetElement(id) as MultiSegmentGrid;
                                mtGrid.Name = listName.ElementAt(i);
                            }
                        }
                    }
                }
                catch (Autodesk.Revit.Exceptions.ArgumentException)//提前新选定的轴网名称另存起来，最后统一处理
                {
                    // If a rename throws ArgumentException, for example because "A3_1" is already
                    // taken, the pair is kept. It is retried after the loop.
                    listInvolved.Add(gridRepeat);
                    listNameInvolved.Add(listName.ElementAt(i));
                }
            }

            // The retry recurses without the dialog and with the next suffix, such as "A3_2". It
            // goes deeper while renames keep throwing, and true is returned either way.
            if (listInvolved.Count != 0) SolveAxisNameRepeat(UIDoc, listInvolved, listNameInvolved, iSuffix + 1, false);

            return true;
        }

        //将char数组转为string
        public static string CharArrToString(char[] charArr)
        {
            // Appends each character in order, so an empty array gives "".
            string str = "";
            for (int i = 0; i < charArr.Length; i++)
            {
                str += charArr[i];
            }
            return str;
        }
        //获取第一个合法字母，跳过I、O
        public static char GetFirstLegitimateLetter()
        {
            // 'A' already passes IsLegitimateLetter, so the scan stops at once. '*' would mark a
            // scan that ran past 'Z' to '['.
            char ch = 'A';
            for (; (!IsLegitimateLetter(ch)); ch++) ;
            if ('[' == ch) ch = '*';
            return ch;
        }
        //获取最后一个合法字母，跳过I、O、Z
        public static char GetLastLegitimateLetter()
        {
            // 'Z' is rejected, so the scan stops at 'Y'. '*' would mark a scan that ran below 'A'
            // to '@'.
            char ch = 'Z';
            for (; (!IsLegitimateLetter(ch)); ch--) ;
            if ('@' == ch) ch = '*';
            return ch;
        }
        //判断字符是否合法，只检查英文字母
        public static bool IsLegitimateLetter(char ch)
        {
            // Accepts ASCII letters of either case except I, O and Z. The increment and decrement
            // loops above rely on this to skip those letters.
            if (Regex.IsMatch(ch.ToString(), "^[a-zA-Z]$") && Regex.IsMatch(ch.ToString(), "^[^iIoOzZ]$")) return true;
            return false;
        }

        //定义全局变量用于Revit窗体显示(目前应用于错误报告界面)
        public static IntPtr GbvRevitHandle = Process.GetCurrentProcess().MainWindowHandle;
        public static TgRevitWindowHandle GbvRevitWindow = new TgRevitWindowHandle(GbvRevitHandle);
    }
}
