/*
 * Creates a Revit material whose surface pattern, cut pattern and color are chosen by the
 * material's name, and holds static fields kept for the life of the process. CreatNewMaterial
 * first renames a few inputs, then, inside one transaction, creates the material and walks the
 * document's FillPatternElements. For each pattern it calls setFillPatternElement, which keeps the
 * best surface and cut candidates in two ref variables. Matching is by substring:
 * JudgeIncludeString grades a pattern name, and IsFullMatch tests a chosen pattern. A pattern
 * holding only the first keyword is kept until one with both keywords turns up, and the found
 * patterns and an RGB color are written before commit, with any exception rolling the transaction
 * back.
 */
using System;
using System.Linq;

using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace JalveFen
{
    /// <summary>
    /// Static holder: the material routine takes its Document as an argument, while the fields at
    /// the bottom keep values between calls until reassigned.
    /// </summary>
    public static class TgWallGlobleVar
    {
        /// <summary>
        /// Process-wide document reference; CreatNewMaterial does not read it and works on its doc
        /// argument instead.
        /// </summary>
        public static Autodesk.Revit.DB.Document GbvDoc;

        //创立一个新的材质
        public static ElementId CreatNewMaterial(Document doc, string sMaterial)
        {

            // Null is returned when the exception comes before Material.Create returns.
            ElementId materialID = null;

            Transaction mytran = new Transaction(doc, "CreateMaterial");

            try
            {
                //降材质名称转化为Revit能懂得名称
                string materialname = "";
                // Only these four inputs are renamed; every other input passes through unchanged,
                // so the later branches for 加气块, 钢筋砼, 毛石, 混凝土 and 石材 match only when sMaterial is
                // exactly that string. Example: 砖 becomes 砌体-普通砖 and then takes the 普通砖 branch.
                if (sMaterial == "石膏板")
                {
                    materialname = "填充墙";
                }
                else if (sMaterial == "砖")
                {
                    materialname = "砌体-普通砖";
                }
                else if (sMaterial == "空心砖")
                {
                    materialname = "砌体-空心砖";
                }
                else if (sMaterial == "耐火砖")
                {
                    materialname = "砌体-耐火砖";
                }
                else
                {
                    materialname = sMaterial;
                }

                // Material.Create changes the document, so it must run after Start; any exception
                // from here on goes to the catch and is rolled back.
                mytran.Start();
                //先创建一个新材质
                materialID = Material.Create(doc, materialname);
                Material material = doc.GetElement(materialID) as Material;//新创建的材质

                // Both start null and are filled only through the ref arguments of
                // setFillPatternElement; whatever they hold after the chosen loop becomes the
                // material's patterns.
                FillPatternElement surface = null;//surface中加入匹配的
                FillPatternElement section = null;//section中加入匹配的
                // Passed by value as 0, which tells setFillPatternElement to work out the match
                // state again from the current surface and section on each call.
                int iSurface = 0;//surface中是否存在匹配的表面填充图案
                int iSection = 0;//section中是否存在匹配的截面图案
                // The color channels stay 0 when none of the branches below matches, giving black
                // together with no patterns.
                byte br = 0, bg = 0, bb = 0;


                //找出所有的填充图案
                FilteredElementIterator iter = new FilteredElementCollector(doc)
                  .OfClass(typeof(FillPatternElement))
                  .GetElementIterator();

                // Branches with two keyword pairs search both surface and cut patterns and stop
                // early once both hold full matches. Branches that pass 1 as the surface state
                // skip the surface search, so those materials get no surface pattern.
                if (materialname == "砌体-耐火砖")
                {
                    //循环判断，找填充图案
                    while (iter.MoveNext())
                    {
                        FillPatternElement pElement = iter.Current as FillPatternElement;

                        // Example: a pattern named 砖 80x240mm without 砌体 is taken as the surface
                        // with state 2. A later one whose name holds both strings replaces it, and
                        // after that no further pattern can.
                        setFillPatternElement(pElement, iSurface, iSection, "砖 80x240mm", "砌体", "耐火砖", "砌体", ref surface, ref section);
                        if (IsFullMatch(surface, "砖 80x240mm", "砌体") && IsFullMatch(section, "耐火砖", "砌体"))
                        {
                            break;
                        }
                    }
                    br = 170;
                    bg = 100;
                    bb = 105;
                }
                else if (materialname == "砌体-普通砖")
                {
                    //循环判断，找填充图案
                    while (iter.MoveNext())
                    {
                        FillPatternElement pElement = iter.Current as FillPatternElement;

                        setFillPatternElement(pElement, iSurface, iSection, "砖 80x240mm", "砌体", "普通砖剖面", "砌体", ref surface, ref section);
                        if (IsFullMatch(surface, "砖 80x240mm", "砌体") && IsFullMatch(section, "普通砖剖面", "砌体"))
                        {
                            break;
                        }
                    }
                    br = 170;
                    bg = 100;
                    bb = 105;
                }
                else if (materialname == "砌体-空心砖")
                {
                    //循环判断，找填充图案
                    while (iter.MoveNext())
                    {
                        FillPatternElement pElement = iter.Current as FillPatternElement;

                        setFillPatternElement(pElement, iSurface, iSection, "砖 80x240mm", "砌体", "空心砖剖面", "砌体", ref surface, ref section);
                        if (IsFullMatch(surface, "砖 80x240mm", "砌体") && IsFullMatch(section, "空心砖剖面", "砌体"))
                        {
                            break;
                        }
                    }
                    br = 170;
                    bg = 100;
                    bb = 105;
                }
                else if (materialname == "加气块")
                {
                    //循环判断，找填充图案
                    while (iter.MoveNext())
                    {
                        FillPatternElement pElement = iter.Current as FillPatternElement;

                        // Passing 1 marks the surface as already settled, so only the cut pattern
                        // is searched here and surface stays null.
                        setFillPatternElement(pElement, 1, iSection, "", "", "加气砼", "砌体", ref surface, ref section);

                        if (iSection == 1)
                        {
                            break;
                        }
                    }
                    br = 192;
                    bg = 192;
                    bb = 192;
                }
                else if (materialname == "填充墙")
                {
                    //循环判断，找填充图案
                    while (iter.MoveNext())
                    {
                        FillPatternElement pElement = iter.Current as FillPatternElement;

                        setFillPatternElement(pElement, 1, iSection, "", "", "多孔材料", "松散", ref surface, ref section);

                        if (iSection == 1)
                        {
                            break;
                        }
                    }
                    br = 249;
                    bg = 249;
                    bb = 249;
                }
                else if (materialname == "钢筋砼")
                {
                    //循环判断，找填充图案
                    while (iter.MoveNext())
                    {
                        FillPatternElement pElement = iter.Current as FillPatternElement;

                        setFillPatternElement(pElement, 1, iSection, "", "", "钢砼", "混凝土", ref surface, ref section);

                        if (iSection == 1)
                        {
                            break;
                        }
                    }

                    br = 192;
                    bg = 192;
                    bb = 192;
                }
                else if (materialname == "毛石")
                {
                    while (iter.MoveNext())
                    {
                        FillPatternElement pElement = iter.Current as FillPatternElement;

                        // The same keywords serve surface and cut, so a single pattern whose name
                        // holds both 毛石 and 砌体 can become both.
                        setFillPatternElement(pElement, iSurface, iSection, "毛石", "砌体", "毛石", "砌体", ref surface, ref section);

                        if (IsFullMatch(surface, "毛石", "砌体") && IsFullMatch(section, "毛石", "砌体"))
                        {
                            break;
                        }
                    }
                    br = 104;
                    bg = 104;
                    bb = 103;
                }
                else if (materialname == "混凝土")
                {
                    //循环判断，找填充图案
                    while (iter.MoveNext())
                    {
                        FillPatternElement pElement = iter.Current as FillPatternElement;
                        setFillPatternElement(pElement, 1, iSection, "", "", "素砼", "混凝土", ref surface, ref section);
                        if (iSection == 1)
                        {
                            break;
                        }
                    }

                    br = 192;
                    bg = 192;
                    bb = 192;
                }
                else if (materialname == "石材")
                {
                    while (iter.MoveNext())
                    {
                        FillPatternElement pElement = iter.Current as FillPatternElement;

                        setFillPatternElement(pElement, iSurface, iSection, "砌块 225x450mm", "砌体", "剖面纹理", "石材", ref surface, ref section);

                        if (IsFullMatch(surface, "砌块 225x450mm", "砌体") && IsFullMatch(section, "剖面纹理", "石材"))
                        {
                            break;
                        }
                    }
                    br = 104;
                    bg = 104;
                    bb = 103;
                }

                // ElementId(-1) is Revit's invalid id, which leaves the material without that
                // pattern when nothing was found.
                if (surface != null)
                {
                    material.SurfacePatternId = surface.Id;//将表面填充图案给予新创建的材质
                }
                else
                {
                    material.SurfacePatternId = new ElementId(-1);
                }

                if (section != null)
                {
                    material.CutPatternId = section.Id;//将截面填充图案给予新创建的材质
                }
                else
                {
                    material.CutPatternId = new ElementId(-1);
                }

                // Color is set last, inside the same transaction, so a failure before Commit
                // undoes the material and all its settings together.
                material.Color = new Color(br, bg, bb);//将颜色给予新创建的材质
                mytran.Commit();
            }
            catch
            {
                // The exception is not rethrown, so callers see no error, only the return value.
                mytran.RollBack();
            }

            return materialID;

        }
        //判断字符串sAll里面是否包含子字符串sSub1和sSub2
        //全包含返回1
        //只包含sSub1返回2
        //不包含sSub1返回0
        static int JudgeIncludeString(string sAll, string sSub1, string sSub2)
        {
            // Both tests use string.Contains, which is ordinal and case-sensitive. sSub2 is
            // checked only once sSub1 is found, so a name holding sSub2 alone scores 0. Example:
            // with 耐火砖 and 砌体, a name holding both scores 1, and one holding only 耐火砖 scores 2.
            if (sAll.Contains(sSub1))
            {
                if (sAll.Contains(sSub2))
                {
                    //同时包含
                    return 1;
                }
                else
                {
                    //包含sSub1
                    return 2;
                }
            }
            else
            {
                return 0;
            }
        }

        //判断填充图案是否同时包含两个子字符串
        private static bool IsFullMatch(FillPatternElement p, string sSub1, string sSub2)
        {
            // The null check covers the state before any pattern has been chosen; a partial match
            // (2) does not count.
            return p != null && JudgeIncludeString(p.Name, sSub1, sSub2) == 1;
        }

        /**
         * @brief 这个函数用于在两个字符串匹配的时候根据逻辑设置专门的surface和section这两个填充图案
         * @param pElement 现在匹配的系统里面的填充图案
         * @param iSurface surface的匹配状态
         * @param iSection section的匹配状态
         * @param sSub1 surface的匹配字符串1
         * @param sSub2 surface的匹配字符串2
         * @param sSub3 section的匹配字符串1
         * @param sSub4 section的匹配字符串2
         * @param psurface 系统当前的surface应该为什么
         * @param psection 系统当前的section应该为什么
         * @return <无返回值>
        */
        static void setFillPatternElement(FillPatternElement pElement, int iSurface, int iSection, string sSub1, string sSub2, string sSub3, string sSub4, ref FillPatternElement psurface, ref FillPatternElement psection)
        {
            // The ints arrive by value, so the match state of an already chosen pattern is worked
            // out again from its name. Without this, a partial choice would be treated as
            // unmatched and replaced by any later pattern containing sSub1.
            if (iSurface == 0 && psurface != null)
            {
                iSurface = JudgeIncludeString(psurface.Name, sSub1, sSub2);
            }
            if (iSection == 0 && psection != null)
            {
                iSection = JudgeIncludeString(psection.Name, sSub3, sSub4);
            }
            // Net rule: the first pattern containing sSub1 is held, then upgraded once to the
            // first later pattern containing both strings, and a full match is never replaced.
            switch (iSurface)
            {
                //0表示还没有匹配
                case 0:
                    iSurface = JudgeIncludeString(pElement.Name, sSub1, sSub2);
                    if (iSurface != 0)
                    {
                        psurface = pElement; //找到合适的表面填充图案
                    }
                    break;
                //2表示包含了其中的一个字符串，但是不包含全的字符串
                case 2:
                    int iSurfaceMatch = JudgeIncludeString(pElement.Name, sSub1, sSub2);
                    //包含了全的字符串
                    if (iSurfaceMatch == 1)
                    {
                        iSurface = 1;
                        psurface = pElement;
                    }
                    break;
                //其他选项表示已经匹配，就不再需要匹配了
                default:
                    break;
            }
            // The cut pattern follows the same rules independently, so one pElement may fill both
            // surface and section in the same call.
            switch (iSection)
            {
                //0表示还没有匹配
                case 0:
                    iSection = JudgeIncludeString(pElement.Name, sSub3, sSub4);
                    if (iSection != 0)
                    {
                        psection = pElement;
                    }
                    break;
                //2表示包含了其中的一个字符串，但是不包含全的字符串
                case 2:
                    int iSectionMatch = JudgeIncludeString(pElement.Name, sSub3, sSub4);
                    //包含了全的字符串
                    if (iSectionMatch == 1)
                    {
                        iSection = 1;
                        psection = pElement;
                    }
                    break;
                //其他选项表示已经匹配，就不再需要匹配了
                default:
                    break;
            }
        }

        /// <summary>
        /// The methods of this class neither read nor write these fields. They start as false, 0,
        /// empty strings or null and keep their values across calls until something assigns them.
        /// </summary>
        public static bool GbvbLeftHeat = false;
        public static Double GbvdLeftHeat = 0;
        public static bool GbvbRightHeat = false;
        public static Double GbvdRightHeat = 0;
        public static string GbvsGridMeterialName = "";
        public static string GbvsGridNewWallTypeName = "";
        public static string GbvGridsMeterialHead = "";
        public static Autodesk.Revit.DB.WallType GbvGridCopyWallType = null;
        public static Autodesk.Revit.DB.WallType GbvGridSetCurWallType = null;
        public static Double GbvdGridWallWidth = 0;
        public static Autodesk.Revit.DB.ElementId GbvsGridMeterialId = null;
    }
}
