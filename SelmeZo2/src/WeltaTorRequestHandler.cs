/*
 * Carries out requests that commands queue through the shared external event, when Revit calls it
 * back in a context where API calls and transactions are allowed. Execute reads the request name
 * set beforehand and either posts placement of a named linear dimension type, or of a named text
 * type. The text type is created first, by copying an existing text type, if the document lacks
 * it. Lookups scan all types of a class and return the first match by family name and type name.
 * Creation runs duplication, parameter setting and regeneration in separate transactions. Failures
 * in any step are swallowed, so an unfinished request simply results in no placement.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using ValdeFen;


//https://adndevblog.typepad.com/aec/2014/04/task-based-revit-apis-which-do-not-support-external-events-and-the-workarounds.html
namespace SelmeZo
{
    public class WeltaTorRequestHandler : IExternalEventHandler
    {
        /// <summary>
        /// Holds the last request name; it is not cleared after Execute, so the same value stays
        /// until a command sets a new one.
        /// </summary>
        private string m_sRequest = "";

        public string RequestCmd
        {
            get
            { return m_sRequest; }
            set
            { m_sRequest = value; }
        }
        public string GetName()
        {
            // Revit uses this string to identify the handler.
            return "Cmd";
        }
        public void Execute(UIApplication uiApp)
        {
            // Revit is brought to the front before posting, since the placement tool then waits
            // for the user's input in that window.
            TgUtility.SetForegroundWindow(WeltaTorGlobleVar.GbvRevitHandle);
            // Only these two exact names do anything; any other request value makes Execute return
            // without action.
            if (m_sRequest == "CreatTgDimension")
            {
                PostTgDimensionType(uiApp.ActiveUIDocument, "Tg尺寸标注3mm");
            }
            if (m_sRequest == "CreatTgText")
            {
                PostTgTextType(uiApp.ActiveUIDocument, "Tg文字 3mm");
            }
        }
        #region sub
        /// <summary>
        /// 判断文档中是否存在指定名称的尺寸标注类型
        /// </summary>
        /// <param name="uiDoc">文档</param>
        public static void PostTgDimensionType(UIDocument uiDoc, string sDimType)
        {
            DimensionType getDimType = null;
            // Nothing is posted when no matching dimension type exists; this method does not
            // create one.
            if (JudgeTgDimensionExist(sDimType, uiDoc.Document, ref getDimType))
            {
                try
                {
                    // The placement request is posted only if the type can be placed in the active
                    // view, and any exception is ignored.
                    if (uiDoc.CanPlaceElementType(getDimType))
                    {
                        uiDoc.PostRequestForElementTypePlacement(getDimType);
                    }
                }
                catch (System.Exception)
                { }
            }
        }
        /// <summary>
        /// 判断文档中是否存在Tg标记的文字类型 ,否则新建一个
        /// </summary>
        /// <param name="uiDoc">文档</param>
        public static void PostTgTextType(UIDocument uiDoc, string sTextType)
        {
            TextNoteType getTextType = null;
            TextNoteType copyTextType = null;
            // An existing text type of the requested name is reused, so the copy is made only on
            // the first request in a document.
            if (JudgeTgTextExist(sTextType, uiDoc.Document, ref getTextType))
            {
                copyTextType = getTextType;
            }
            else
            {
                // Any text type in the text family serves as the source for the copy; its result
                // flag is not checked.
                GetCopyTgTextExist(uiDoc.Document, ref getTextType);

                // The duplicate gets the requested name and the fixed size and font set by
                // SetTextNoteType.
                CreatTextNoteType(uiDoc.Document, sTextType, getTextType, ref copyTextType);
            }
            try
            {

                // If creation did not produce a type, copyTextType stays null and this call's
                // exception is swallowed, so no placement happens.
                if (uiDoc.CanPlaceElementType(copyTextType))
                {
                    uiDoc.PostRequestForElementTypePlacement(copyTextType);
                }
            }
            catch (System.Exception)
            { }

        }
        /// <summary>
        /// 判定尺寸标注类型
        /// </summary>
        /// <param name="sDimType">尺寸标注名</param>
        /// <param name="doc"></param>
        /// <param name="getDimType"></param>
        /// <returns></returns>
        public static bool JudgeTgDimensionExist(string sDimType, Document doc, ref DimensionType getDimType)
        {
            string familyName = "线性尺寸标注样式";
            try
            {
                // Types are matched on both family name and type name, and the first match ends
                // the scan; an exception during the scan gives false.
                FilteredElementIterator iter = new FilteredElementCollector(doc).OfClass(typeof(DimensionType)).GetElementIterator();
                while (iter.MoveNext())
                {
                    DimensionType symbol = iter.Current as DimensionType;
                    if (null != symbol && symbol.FamilyName == familyName && symbol.Name == sDimType)
                    {
                        getDimType = symbol;
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// 判定文字类型
        /// </summary>
        /// <param name="sDimType">文字名</param>
        /// <param name="doc"></param>
        /// <param name="getDimType"></param>
        /// <returns></returns>
        public static bool JudgeTgTextExist(string sDimType, Document doc, ref TextNoteType getDimType)
        {
            string familyName = "文字";
            try
            {
                FilteredElementIterator iter = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).GetElementIterator();
                while (iter.MoveNext())
                {
                    TextNoteType symbol = iter.Current as TextNoteType;
                    // Same scan as for dimension types, over TextNoteType instead; getDimType is
                    // set only on a match.
                    if (null != symbol && symbol.FamilyName == familyName && symbol.Name == sDimType)
                    {
                        getDimType = symbol;
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// 获取默认文字类型
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="getDimType"></param>
        /// <returns></returns>
        public static bool GetCopyTgTextExist(Document doc, ref TextNoteType getDimType)
        {
            string familyName = "文字";
            try
            {
                FilteredElementIterator iter = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).GetElementIterator();
                while (iter.MoveNext())
                {
                    TextNoteType symbol = iter.Current as TextNoteType;
                    // Unlike JudgeTgTextExist, no type name is compared, so whichever text type of
                    // the family the collector returns first is chosen.
                    if (null != symbol && symbol.FamilyName == familyName)
                    {
                        getDimType = symbol;
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Returns true unless an exception escapes the inner handlers, so true does not prove the
        /// copy was made.
        /// </summary>
        private static bool CreatTextNoteType(Document doc, string sTextName, TextNoteType textType, ref TextNoteType getTextType)
        {
            try
            {
                // The same transaction object is started again for the regeneration step after its
                // first commit or rollback.
                Transaction ubTran = new Transaction(doc, "GetCopyWallType");
                try
                {
                    ubTran.Start();
                    getTextType = textType.Duplicate(sTextName) as TextNoteType;
                    ubTran.Commit();
                }
                catch (System.SystemException)
                {
                    ubTran.RollBack();
                }
                // Runs between the two transactions, because SetTextNoteType opens its own
                // transaction and Revit allows only one open at a time.
                SetTextNoteType(getTextType, doc);
                try
                {
                    ubTran.Start();
                    // The regeneration is run inside a transaction, after the size and font
                    // changes.
                    doc.Regenerate();
                    ubTran.Commit();
                }
                catch (System.SystemException)
                {
                    ubTran.RollBack();
                }
                return true;
            }
            catch (System.SystemException)
            {
                return false;
            }
        }

        /// <summary>
        /// 设置文字类型相关参数
        /// </summary>
        /// <param name="setTextType"></param>
        /// <param name="doc"></param>
        private static void SetTextNoteType(TextNoteType setTextType, Document doc)
        {
            Transaction ubTran = new Transaction(doc, "GetCopyWallType");
            try
            {
                ubTran.Start();
                // The size of 3 is converted through TgUnit.CovertToAPI before being stored; both
                // parameter changes share one transaction.
                setTextType.get_Parameter(BuiltInParameter.TEXT_SIZE).Set(TgUnit.CovertToAPI(3, doc));
                setTextType.get_Parameter(BuiltInParameter.TEXT_FONT).Set("TG_Simplex");
                ubTran.Commit();
            }
            catch (System.SystemException)
            {
                // A failure in either parameter change undoes both, leaving the copied type with
                // the source type's values.
                ubTran.RollBack();
            }

        }
        #endregion
    }
}
