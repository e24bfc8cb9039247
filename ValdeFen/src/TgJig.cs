/*
 * Abstract base for a placement jig built from a temporary family. CreatJigFile makes a family
 * document from a template, lets the subclass's CreateJig draw geometry into it, then saves it and
 * loads it into the active project. SetJigToCurrent then starts interactive placement of that
 * family. While placement runs, Tg_DocumentChanged, when attached to document-changed events,
 * records the placed instance's id, point and rotation and posts Esc to end placement.
 * DeleteJigElement removes that instance, and UnloadJigFamilyAndDeleteFile deletes the family and
 * its saved file. All steps share the public Gbv fields, and GbvUIapp must be set before the first
 * call.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ValdeFen
{
    public abstract class TgJig
    {
        public UIApplication GbvUIapp = null;
        public ElementId GbvAddedElementId = null;
        /// <summary>
        /// This flag is true only while SetJigToCurrent is inside its placement prompt;
        /// Tg_DocumentChanged ignores changes at all other times.
        /// </summary>
        public bool GbvbPaintJig = false;
        /// <summary>
        /// Counts the document changes seen during placement; only the change seen when the count
        /// is 1, the second one, is captured.
        /// </summary>
        public int GbviCount = 0;
        public FamilySymbol GbvFamSym = null;
        /// <summary>
        /// The Revit window that is brought to the foreground and receives the posted Esc keys; the
        /// caller must set it.
        /// </summary>
        public IntPtr GbvRevitHandle = IntPtr.Zero;
        public TgRevitWindowHandle GbvRevitWindow = null;
        public UIDocument GbvUIDoc = null;
        public Autodesk.Revit.DB.Document GbvDoc = null;
        public XYZ GbvAddedPoint = null;
        public bool GbvbCreatJigFile = false;
        public double GbvRotation = 0;
        public string sNewFilePath = "";
        public string sFamilyPath = "";
        public string sJigName = "";
        public int iScale = 1;
        /// <summary>
        /// The family loaded by CreatJigFile; SetJigToCurrent picks its type, and
        /// UnloadJigFamilyAndDeleteFile deletes it.
        /// </summary>
        public Autodesk.Revit.DB.Family m_familyType = null;
        public Autodesk.Revit.DB.Document m_familyDocument = null;// m_familyDocument 打开的临时项目族文档
        public Autodesk.Revit.Creation.FamilyItemFactory m_creationFamily = null;

        /// <summary>
        /// 创建临时项目族，每次创建一个新的临时项目族
        /// </summary>
        public abstract bool CreateJig();
        /// <summary>
        /// 获取Jig临时项目族文件路径
        /// </summary>
        /// <returns></returns>
        public string GetJigFilePath()
        {
            // Side effect: sFamilyPath is set here, and CreatJigFile reuses it as the save folder,
            // so this must run before the save path is built.
            sFamilyPath = TgUtility.GetTgFamilyPath();
            string JigFilePath = "";
            JigFilePath = sFamilyPath + @"\天正Jig模版.rft";

            return JigFilePath;
        }
        /// <summary>
        /// 根据比例创建临时项目族
        /// </summary>
        public bool CreatJigFile(int iscale)
        {
            iScale = iscale;
            Document m_doc = GbvUIapp.ActiveUIDocument.Document;

            // 创建临时项目族文档
            m_familyDocument = m_doc.Application.NewFamilyDocument(GetJigFilePath());
            // NewFamilyDocument uses the template path from GetJigFilePath, which also fixes the
            // folder the family is later saved to.
            if (m_familyDocument == null) { return false; }
            
            m_creationFamily = m_familyDocument.FamilyCreate;

            //根据比例绘制构件模型
            if (! CreateJig()) { return false; }

            // 保存文档
            sJigName = "TgTemporaryJig";
            // Because the name is fixed, each run overwrites the previous jig file; any existing
            // copy is deleted first, and a failed delete returns false before saving.
            sNewFilePath = sFamilyPath + @"\" + sJigName + ".rfa";
            if (System.IO.File.Exists(sNewFilePath ))
            {
                try
                {
                    System.IO.File.Delete(sNewFilePath);
                }
                catch
                { return false; }
            }
            
            try
            {
                m_familyDocument.SaveAs(sNewFilePath);
                // The family document is closed once saved, because the project loads the family
                // from the file rather than from this document.
                m_familyDocument.Close();
            }
            catch
            {
                return false;
            }
                        
            // 将Jig临时项目族加载到当前项目
            Transaction transLabel = new Transaction(m_doc, "CreateFamily");
            // LoadFamily runs inside a transaction on the project document; its out parameter
            // fills m_familyType, which later steps use.
            try
            {
                transLabel.Start();

                // 加载项目族
                bool isLoaded = m_doc.LoadFamily(sNewFilePath, out m_familyType);

                // 完成事务
                transLabel.Commit();
            }
            catch (Exception)
            {
                transLabel.RollBack();
                return false;
            }
            return true;
        }
        /// <summary>
        /// 在当前项目中，创建相应的Jig构件
        /// </summary>
        public bool SetJigToCurrent(FamilySymbol famsym = null)
        {
            UIDocument UIdoc = GbvUIapp.ActiveUIDocument;
            Document doc = GbvUIapp.ActiveUIDocument.Document;

            //开启Jig
            try
            {
                //选择类型
                if (famsym == null)
                {
                    // When no symbol is given, the first type of the loaded jig family that has a
                    // category is written to GbvFamSym for placement.
                    JudgeTangentFamilySymbolExist(m_familyType, ref GbvFamSym);
                }
                TgUtility.SetForegroundWindow(GbvRevitHandle);
                // The flag is set before the prompt and the counter reset with it, so
                // Tg_DocumentChanged captures only the second change of this placement; finally
                // clears the flag even on failure.
                GbvbPaintJig = true;
                GbviCount = 0;

                // 置空
                GbvAddedElementId = null;
                GbvAddedPoint = null;
                GbvRotation = 0;

                if (famsym != null)
                    UIdoc.PromptForFamilyInstancePlacement(famsym);
                else
                    UIdoc.PromptForFamilyInstancePlacement(GbvFamSym);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Placement ends by Esc or user cancel, which is normal completion.
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                GbvbPaintJig = false;
            }
            return true;
        }
        /// <summary>
        /// 删除Jig产生的构件
        /// </summary>
        public bool DeleteJigElement()
        {          
            Document doc = GbvUIapp.ActiveUIDocument.Document;
            Transaction transLabel = new Transaction(doc, "DeleteColumn");
            // With no captured instance, nothing is deleted and true is returned.
            if (GbvAddedElementId != null)
            {
                try
                {
                    //族实例satrt
                    transLabel.Start();
                    doc.Delete(GbvAddedElementId);
                    GbvAddedElementId = null;
                    transLabel.Commit();
                }
                catch
                {
                    transLabel.RollBack();
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 卸载Jig产生的项目族，并删除Jig项目族文件
        /// </summary>
        public bool UnloadJigFamilyAndDeleteFile()
        {
            // Without an application there is no document to unload from, so this returns false at
            // once. A successful unload clears GbvUIapp, so a repeated call also returns false
            // here.
            if (GbvUIapp == null) { return false; }
            //删除项目族，也卸载了族
            Document doc = GbvUIapp.ActiveUIDocument.Document;
            Transaction transLabel = new Transaction(doc, "DeleteElement");
            try
            {
                if (m_familyType != null)
                {
                    transLabel.Start();
                    // Deleting the Family element removes the family and all its types from the
                    // project.
                    doc.Delete(m_familyType.Id);
                    m_familyType = null;
                    transLabel.Commit();
                }
            }
            catch
            {
                transLabel.RollBack();
                return false;
            }
            GbvUIapp = null;

            //删除项目族文件
            if (sFamilyPath == "")
            { return false; }
            try
            {
                System.Collections.ArrayList aList = new System.Collections.ArrayList();
                // Collects every .rfa in the family folder by name with its last four characters
                // removed, for comparison with sJigName; for example, TgTemporaryJig.rfa becomes
                // TgTemporaryJig.
                string[] sFiles = System.IO.Directory.GetFiles(sFamilyPath, "*.rfa");
                for (int i = 0; i < sFiles.Length; i++)
                {
                    aList.Add(System.IO.Path.GetFileName(sFiles[i]).Remove(System.IO.Path.GetFileName(sFiles[i]).Length - 4, 4));
                }

                //删除Jig项目族
                string JigFileName = "";
                foreach (string item in aList)
                {
                    // Only the .rfa whose name equals sJigName is deleted, and nothing when
                    // sJigName is still empty.
                    if (sJigName != "" && item == sJigName)
                    {
                        JigFileName = sFamilyPath + @"\" + item + ".rfa";
                        if (System.IO.File.Exists(JigFileName))
                        {
                            try
                            {
                                System.IO.File.Delete(JigFileName);
                            }
                            catch
                            { return false; }
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            sFamilyPath = "";
            return true;
        }
        /// <summary>
        /// 判断当前项目是否有对应项目族的类型，无则新建
        /// </summary>
        /// <param name="family"></param>
        /// <param name="familyType"></param>
        /// <returns></returns>
        public bool JudgeTangentFamilySymbolExist(Family family, ref FamilySymbol familyType)
        {
            Document doc = GbvUIapp.ActiveUIDocument.Document;
            
            try 
            { 
                bool IsTypeExist = false;
            
                foreach (ElementId id in family.GetFamilySymbolIds())
                {
                    object obj = doc.GetElement(id);
                    // familyType is overwritten on each pass. If no type with a category exists,
                    // it ends up holding the last symbol tried or null, while an empty family
                    // leaves it unchanged.
                    familyType = obj as FamilySymbol;
                    if (familyType != null)
                    {
                        if (familyType.Category != null)
                        {
                            IsTypeExist = true;
                            break;
                        }
                    }
                }
                // Returns false when the family has no types or none has a category; an exception,
                // such as one from a null family, also gives false.
                return IsTypeExist;
           }
            catch
            { return false; }
        }

        /// <summary>
        /// Dock File文档改变事件，Jig需要重构
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void Tg_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            Autodesk.Revit.ApplicationServices.Application app = sender as Autodesk.Revit.ApplicationServices.Application;
            if (app != null)
            {
                // The application, UI document and document fields are refreshed from the event
                // sender on every change, even when no jig is running.
                UIApplication m_uiapp = new UIApplication(app);
                GbvUIapp = m_uiapp;
                GbvUIDoc = m_uiapp.ActiveUIDocument;
                GbvDoc = m_uiapp.ActiveUIDocument.Document;
                if (GbvbPaintJig == true)
                {
                    //判断是否第二次监听到构建改变
                    if (GbviCount == 1)
                    {
                        // Only the first added element that is an Instance is recorded; all other
                        // added elements are ignored.
                        ICollection<ElementId> m_col = e.GetAddedElementIds();
                        foreach (ElementId id in m_col)
                        {
                            Element m_element = GbvDoc.GetElement(id);

                            if ((m_element as Autodesk.Revit.DB.Instance) != null)
                            {
                                GbvAddedElementId = id;
                                LocationPoint LP = m_element.Location as LocationPoint;
                                Autodesk.Revit.DB.Instance inst = m_element as Autodesk.Revit.DB.Instance;
                                Transform trans = inst.GetTotalTransform();

                                // This unit Y axis is compared with the instance's transformed Y,
                                // flattened to the XY plane. AngleOnPlaneTo measures counterclockwise
                                // about Z, giving 0 to 2π.
                                XYZ v1 = new XYZ(0, 1, 0);
                                v1 = v1.Normalize();

                                // Example: for an instance rotated 90° counterclockwise, Y maps to
                                // (-1,0,0), so GbvRotation becomes π/2.
                                XYZ v1Transformed = trans.OfVector(v1);
                                v1Transformed = new XYZ(v1Transformed.X, v1Transformed.Y, 0);
                                v1Transformed = v1Transformed.Normalize();

                                GbvRotation = v1.AngleOnPlaneTo(v1Transformed, XYZ.BasisZ);

                                GbvAddedPoint = LP.Point;
                                break;
                            }
                        }

                        //按Esc键，退出构件绘制
                        int intkeyCode = 27;
                        {
                            // Keycode 27 is Escape and 0x100 is WM_KEYDOWN. Two keydowns are
                            // posted to the Revit window to end the placement prompt, which
                            // SetJigToCurrent treats as normal completion through
                            // OperationCanceledException.
                            int WM_KEYDOWN = 0x100;
                            TgUtility.PostMessage(GbvRevitHandle, (uint)WM_KEYDOWN, (uint)intkeyCode, 0u);
                            TgUtility.PostMessage(GbvRevitHandle, (uint)WM_KEYDOWN, (uint)intkeyCode, 0u);
                        }
                    }
                    // The counter is incremented on every change during placement, so only the
                    // second change reaches the capture branch above; SetJigToCurrent resets it to
                    // 0.
                    GbviCount++;
                }
            }
        }
    }
}
