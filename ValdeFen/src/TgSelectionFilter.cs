/*
 * Revit selection filter that admits elements by category name. It works in one of two modes. If
 * either of the two name properties is non-empty, an element passes when its category name equals
 * one of them. If both are empty, it passes when its category name is in the list. Elements
 * without a category are rejected, and every reference is rejected, so only whole elements can be
 * picked through it.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

namespace ValdeFen
{
    public class TgSelectionFilter : ISelectionFilter
    {

        public TgSelectionFilter(string str)
        {
            this.sSectionName1 = str;
            this.sSectionName2 = "";
        }
        public TgSelectionFilter(string str1 , string str2)
        {
            this.sSectionName1 = str1;
            this.sSectionName2 = str2;
        }
        /// <summary>
        /// 构造函数，这里使用集合传递需要检测的图元专业类型，例如检测“钢筋” “钢筋保护层”等
        /// </summary>
        /// <param name="arCollection"></param>
        public TgSelectionFilter(List<string> arCollection)
        {
            this.sSectionName1 = "";
            this.sSectionName2 = "";
            this.arCol = new List<string>();
            // Copies the caller's names, so later edits to that list do not change the filter;
            // assigning SectionNames replaces the copy with the given list itself.
            this.arCol.Clear();
            foreach (string sType in arCollection)
            {
                this.arCol.Add(sType);
            }
        }

        #region 属性

        /// <summary>
        /// 需检测的图元专业类型1
        /// 
        /// </summary>
        private string sName1;
        public string sSectionName1
        {
            get { return this.sName1; }
            set { this.sName1 = value; }
        }

        /// <summary>
        /// 需检测的图元专业类型2
        /// </summary>
        private string sName2;
        public string sSectionName2
        {
            get { return this.sName2; }
            set { this.sName2 = value; }
        }

        /// <summary>
        /// 需检测的图元类型，通过这里进行类型定义
        /// </summary>
        private List<string> arCol;
        public List<string> SectionNames
        {
            get { return this.arCol; }
            set { this.arCol = value; }
        }
        /// <summary>
        /// 功能函数
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public bool AllowElement(Element element)
        {
            if (element.Category == null)
            {
                return false;
            }
            // List mode applies only when both names are empty strings, which the list constructor
            // sets.
            if (this.sName1 == "" && this.sName2 == "")
            {
                foreach (string sSectionName in this.arCol)
                {
                    if (element.Category.Name == sSectionName)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // String == is an exact, case-sensitive comparison, so names must match the
                // category name character for character.
                if (element.Category.Name == this.sName1 || element.Category.Name == this.sName2)
                {
                    return true;
                }
            }
            return false;
        }
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
        #endregion

    }
}
