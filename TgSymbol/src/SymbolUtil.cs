/*
 * Static helpers shared by the symbol commands: a rough width estimate for text, an offset text
 * anchor above or below a segment, and Prepare* methods that find Revit element types by name. For
 * leader text types, arrowheads and line styles, these methods create the type when it is absent.
 * PrepareLeaderType builds a target type name from the arrow name and size. When that text type is
 * missing, it calls PrepareArrowType and duplicates a text type with the resulting arrowhead.
 * PrepareGraphicsStyle adds a subcategory under Lines and then looks up its style by name. The
 * creating methods change the document, so they need an open transaction.
 */
using System;
using System.Text;
using Autodesk.Revit.DB;
using ValdeFen;
using Autodesk.Revit.UI;
using Autodesk.Revit.Exceptions;

namespace TgSymbol
{
    /// <summary>
    /// 记录Symbol的一些公共信息
    /// </summary>
    public static class SymbolUtil
    {

        /// <summary>
        /// 文字对齐方式
        /// </summary>
        public enum SymbolTextAlign : int
        {
            /// <summary>
            /// CalcTextLocation handles EAutoAlign exactly like EBeginAlign.
            /// </summary>
            EBeginAlign = 0,
            ECenterAlign = 1,
            EEndAlign = 2,
            EAutoAlign = 3,
        }

        /// <summary>
        /// 计算字符串相关信息
        /// </summary>
        /// <param name="strString"></param>
        /// <param name="dPreTextWidth"></param>
        /// <param name="dWidthScale"></param>
        /// <returns></returns>
        public static double GetStringWidth(string strString,double dPreTextWidth,double dWidthScale)
        {
            // This amount is added once per character, on top of the per-character width terms.
            double drawingCoeff = 1 / 304.8;
            // Byte count in the GBK code page: each CJK character adds one extra byte, so the
            // difference from Length counts wide characters.
            int strWordCount = Encoding.GetEncoding(936).GetByteCount(strString); //字符串的字节数
            int strWordActCount = strString.Length; //实际字符长度
            // For "AB中文" the byte count is 6 and Length is 4, giving 2 wide and 2 narrow
            // characters.
            int strWordActCountCh = strWordCount - strWordActCount; //中文数
            int strWordActCountEnNum  = strWordActCount - strWordActCountCh; //英文数

            //下面是粗略的计算：
            double strWidth = 2.0 * (dWidthScale * strWordActCountCh * dPreTextWidth +
                dWidthScale * strWordActCountEnNum * dPreTextWidth/2.0 +
                strWordActCount * drawingCoeff);

            // Width = 2 × (scale × wide × w + scale × narrow × w / 2 + length / 304.8). With scale
            // 0.7, w 0.01 and "AB中文", this is 2 × (0.014 + 0.007 + 0.01312), about 0.0682.
            return strWidth;
        }
        /// <summary>
        /// 计算基线点位
        /// </summary>
        /// <param name="dDocScale">根视图比例</param>
        /// <param name="ptStart">起点</param>
        /// <param name="ptEnd">终点</param>
        /// <param name="textAlign">三点对齐方式</param>
        /// <param name="dTextSize">文字宽度参数</param>
        /// <param name="dTextBoxWidth">文本框宽度</param>
        /// <param name="bIsTop">是否顶部对齐</param>
        /// <returns></returns>
        public static XYZ CalcTextLocation(double dDocScale, XYZ ptStart, XYZ ptEnd,
            SymbolTextAlign textAlign, double dTextSize, double dTextBoxWidth, bool bIsTop)
        {
            // The anchor is the start point, the midpoint or the end point. Top text moves up by
            // size / 2 × scale, and bottom text moves down by size / 150 × scale; size 3 at scale
            // 100 gives +150 and -2 in Y.
            XYZ ptLoc = null;
            XYZ yPos = new XYZ(0.0, 1.0, 0.0).Normalize();
            XYZ yNeg = new XYZ(0.0, -1.0, 0.0).Normalize();
            double dEncodePara1 = 2.0; //编码算法的参数一
            double dEncodePara2 = 150.0; //编码算法的参数二
            switch (textAlign)
            {
                // EAutoAlign falls through to the start-point case.
                case SymbolTextAlign.EAutoAlign:
                case SymbolTextAlign.EBeginAlign:
                    if (bIsTop)
                    {
                        ptLoc = ptStart + yPos * dTextSize / dEncodePara1 * dDocScale;
                    }
                    else
                    {
                        ptLoc = ptStart + yNeg * dTextSize / dEncodePara2 * dDocScale;
                    }
                    break;
                case SymbolTextAlign.ECenterAlign:
                    // Only the centre case uses both points; the begin and end cases read a single
                    // point.
                    XYZ ptCenter = (ptStart + ptEnd) / 2.0;
                    if (bIsTop)
                    {
                        ptLoc = ptCenter + yPos * dTextSize / dEncodePara1 * dDocScale;
                    }
                    else
                    {
                        ptLoc = ptCenter + yNeg * dTextSize / dEncodePara2 * dDocScale;
                    }
                    break;
                case SymbolTextAlign.EEndAlign:
                    if (bIsTop)
                    {
                        ptLoc = ptEnd + yPos * dTextSize / dEncodePara1 * dDocScale;
                    }
                    else
                    {
                        ptLoc = ptEnd + yNeg * dTextSize / dEncodePara2 * dDocScale;
                    }
                    break;
            }
            // Returns null for an alignment value outside the four enum members.
            return ptLoc;
        }


        /// <summary>
        /// 获得文字类型，如果没有这一标注预定样式，则用默认
        /// </summary>
        /// <param name="doc">当前文档</param>
        /// <param name="strTypeName"></param>
        /// <param name="textNodeType"></param>
        /// <returns></returns>
        public static bool PrepareTextType(Document doc,
            string strTypeName, ref TextNoteType textNodeType)
        {
            // Matches the first TextNoteType whose name contains strTypeName. On no match it
            // returns false, and the ref argument is left at the last type iterated.
            bool bFind = false;
            try
            {
                FilteredElementIterator fei = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).GetElementIterator();
                while (fei.MoveNext())
                {
                    textNodeType = fei.Current as TextNoteType;
                    if (textNodeType != null && textNodeType.Name.IndexOf(strTypeName) != -1)
                    {
                        bFind = true;
                        break;
                    }
                }
            }catch(SystemException)
            {
                return false;
            }

            return bFind;
        }

        /// <summary>
        /// 获取引出标注的标注样式
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="strArrowName"></param>
        /// <param name="strArrowSize"></param>
        /// <param name="textNodeType"></param>
        /// <returns></returns>
        public static bool PrepareLeaderType(Document doc,string strArrowName
            ,string strArrowSize,ref TextNoteType textNodeType)
        {
            // Returns false only when enumeration throws or PrepareArrowType fails; otherwise it
            // returns true even when creation below raised an ignored exception.
            bool bFind = false; //查找标记

            #region 计算相应的名字
            //计算相应的字符串
            string strStyleName = strArrowName;


            //计算最后一部分

            string strEndName = "";
            // For the no-arrow case, the name is TG_LEADER_PRELUDE + arrow name. Otherwise a
            // leading TG_ARROW_PRELUDE is stripped and the text up to the first space is kept.
            // Arrow name TG_ARROW_PRELUDE + "A B" with size "2.5" gives TG_LEADER_PRELUDE + "A
            // 2.5mm".
            if (strStyleName == ValdeFen.Properties.Resources.TG_ARROW_NONE)
            {
                strEndName = ValdeFen.Properties.Resources.TG_LEADER_PRELUDE + strStyleName;
            }
            else
            {
                if (strStyleName.IndexOf(ValdeFen.Properties.Resources.TG_ARROW_PRELUDE) == 0)
                {
                    strStyleName = strStyleName.Substring(ValdeFen.Properties.Resources.TG_ARROW_PRELUDE.Length);
                    strStyleName = strStyleName.Substring(0,strStyleName.IndexOf(" "));
                }
                strEndName = ValdeFen.Properties.Resources.TG_LEADER_PRELUDE + strStyleName + " " + strArrowSize + "mm";
            }
            #endregion

            #region 查找模板是否有了
            try
            {
                // Unlike PrepareTextType, this lookup needs an exact name match.
                FilteredElementIterator fei = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).GetElementIterator();
                while (fei.MoveNext())
                {
                    textNodeType = fei.Current as TextNoteType;
                    if (textNodeType != null && strEndName == textNodeType.Name)
                    {
                        bFind = true;
                        break;
                    }
                }
            }
            catch (SystemException)
            {
                return false;
            }
            #endregion

            #region 如果没有则创建
            // When no type matched, textNodeType still holds the last TextNoteType iterated, and
            // that type is the one duplicated below.
            if (!bFind)
            {
                ElementType arrowType = null;

                //建立新的文字类型
                if (!PrepareArrowType(doc, strStyleName, strArrowSize, ref arrowType))
                {
                    return false;
                }

                // A null arrow type, as for the no-arrow case, leaves the id null, and the
                // arrowhead is then cleared below.
                ElementId arrowTypeId = null;
                if (arrowType != null)
                {
                    arrowTypeId = arrowType.Id;
                }
                
                //尝试复制新的文字样式
                try
                {
                    // The copy gets the target name, a text size of 0.0001, background 0, line
                    // color 32768 and the chosen arrowhead. ElementId(-1) is the invalid id and
                    // sets no arrowhead. An ArgumentException from any of these steps is
                    // swallowed.
                    textNodeType = textNodeType.Duplicate(strEndName) as TextNoteType;
                    textNodeType.get_Parameter(BuiltInParameter.TEXT_SIZE).Set(0.0001);
                    textNodeType.get_Parameter(BuiltInParameter.TEXT_BACKGROUND).Set(0);
                    textNodeType.get_Parameter(BuiltInParameter.LINE_COLOR).Set(32768);

                    if (arrowTypeId != null)
                    {
                        textNodeType.get_Parameter(BuiltInParameter.LEADER_ARROWHEAD).Set(arrowTypeId);
                    }
                    else
                    {
                        textNodeType.get_Parameter(BuiltInParameter.LEADER_ARROWHEAD).Set(new ElementId(-1));
                    }

                }
                catch (Autodesk.Revit.Exceptions.ArgumentException) { }

                
            }
            #endregion

            return true;
        }

        /// <summary>
        /// 获得箭头样式
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="strArrowName"></param>
        /// <param name="strArrowSize"></param>
        /// <param name="arrowType"></param>
        /// <returns></returns>
        public static bool PrepareArrowType(Document doc, string strArrowName
            , string strArrowSize, ref ElementType arrowType)
        {
            bool bFind = false; //查找标记
            string strNameString = null;

            // No arrow: returns true with a null type, which leads PrepareLeaderType to clear the
            // arrowhead.
            if (strArrowName == ValdeFen.Properties.Resources.TG_ARROW_NONE)//不存在箭头
            {
                arrowType = null;
                return true;
            }


            #region 计算相应的名字
            //计算相应的字符串
            try
            {
               strNameString = strArrowName + " " + Convert.ToDouble(strArrowSize) + "mm";
            }
            catch (Exception)
            {
              strArrowSize = MultiLeader.SymbMutilLeaderRes.DEFAULT_ARROW_SIZE;
              strNameString = strArrowName + " " + MultiLeader.SymbMutilLeaderRes.DEFAULT_ARROW_SIZE + "mm";
            }
            // The search name loses a leading TG_ARROW_PRELUDE, while strArrowName keeps it for
            // the substring test.
            if (strArrowName.IndexOf(ValdeFen.Properties.Resources.TG_ARROW_PRELUDE) == 0)
            {
                strNameString = strNameString.Substring(ValdeFen.Properties.Resources.TG_ARROW_PRELUDE.Length);
            }
            #endregion

            #region 查找模板是否有了
            try
            {
                // Scans every ElementType whose family name parameter equals "箭头". arrowType keeps
                // the last such type whose name contains strArrowName, and an exact match on the
                // search name stops the scan.
                FilteredElementIterator fei = new FilteredElementCollector(doc).OfClass(typeof(ElementType)).GetElementIterator();
                while (fei.MoveNext())
                {
                    ElementType newEType = fei.Current as ElementType;

                    string strParaName = newEType.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM).AsString();
                    if(strParaName == "箭头")
                    {
                        if (newEType.Name.IndexOf(strArrowName) != -1)
                        {
                            arrowType = newEType;
                        }

                        if (newEType.Name == strNameString)
                        {
                            bFind = true; //找到
                            break;
                        }
                    }
                }
            }
            catch (SystemException)
            {
                return false;
            }
            #endregion

            #region 如果没有则创建
            // With no exact match and no candidate to copy, it returns false, which also makes
            // PrepareLeaderType fail.
            if (!bFind)
            {
                //没有可复制的箭头样式
                if (arrowType == null)
                {
                    return false;
                }
                //尝试修改
                if (!(arrowType.Name == strNameString && 
                    arrowType.get_Parameter(BuiltInParameter.ARROW_SIZE).AsDouble() ==
                     Convert.ToDouble(strArrowSize)))
                {
                     // The new name is built from the candidate's ARROW_TYPE display text, the
                     // prefix and the size.
                     string strShortName = arrowType.get_Parameter(BuiltInParameter.ARROW_TYPE).AsValueString();//计算相应的名字

                     strNameString = ValdeFen.Properties.Resources.TG_ARROW_PRELUDE + strShortName + " " + strArrowSize + "mm";
     
                    try
                    {
                        //尝试修改
                        arrowType = arrowType.Duplicate(strNameString);
                        // The size text is converted through TgUnit.CovertToAPI before it is
                        // written to ARROW_SIZE; an ArgumentException from duplication or setting
                        // is ignored.
                        double dArrowSize = TgUnit.CovertToAPI(Convert.ToDouble(strArrowSize), doc);
                        arrowType.get_Parameter(BuiltInParameter.ARROW_SIZE).Set(dArrowSize);
                    }
                    catch (Autodesk.Revit.Exceptions.ArgumentException) { }
                }
            }
            #endregion

            return true;
        }

        /// <summary>
        /// 获得线样式
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="strGraphicsName"></param>
        /// <param name="graphicsType"></param>
        /// <returns></returns>
        public static bool PrepareGraphicsStyle(Document doc, string strGraphicsName, 
            int ilineWidth, ref GraphicsStyle graphicsType)
        {
            //创建相应的类型
            try
            {
                // Creates a subcategory of Lines with colour (0,128,0) and the given projection
                // line weight. An ArgumentException here, such as one raised when the subcategory
                // already exists, is ignored so later lookups can still find the style.
                Category bgCat = doc.Settings.Categories[BuiltInCategory.OST_Lines];
                Category newCat = doc.Settings.Categories.NewSubcategory(bgCat, strGraphicsName);
                newCat.LineColor = new Color(0,128,0);
                newCat.SetLineWeight(ilineWidth, GraphicsStyleType.Projection);
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException) { }

            try
            {
                // Takes the first style whose name equals strGraphicsName exactly. It returns true
                // whether or not one matched, leaving graphicsType unchanged when none does, and
                // false only when enumeration throws.
                FilteredElementIterator fei = new FilteredElementCollector(doc).OfClass(typeof(GraphicsStyle)).GetElementIterator();

                while (fei.MoveNext())
                {
                    GraphicsStyle currentStyle = fei.Current as GraphicsStyle;
                    if (currentStyle.Name == strGraphicsName)
                    {
                        graphicsType = currentStyle;
                        break;
                    }
                }
            }
            catch (SystemException)
            {
                return false;
            }

            return true;
        }
    }
}
