/*
 * Static helpers for a Revit door-and-window tool. They build type names and type codes, reading
 * the code prefixes from an INI file through the Win32 profile API, and they split path strings.
 * They create and fill in family types, either by editing the family or by duplicating an existing
 * symbol in the project. They also place and flip hosted instances, and compute insertion points
 * by finding where a wall meets other walls or grids. Many methods read the active document from
 * GLOBAL_WINDOOR.m_DlgData.m_Application, so that must be set before they are called. The
 * duplicating methods open their own transaction on the project, so they must run while no other
 * transaction is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;

using ValdeFen;

namespace TgWinDoor {
   public static class WinDoorUtility {
      /// <summary>
      /// Win32 INI reader: copies the value of key in section of filePath into retVal, up to size
      /// characters, or copies def when the key is absent; in this class only GetKeyValueFromIni
      /// calls it.
      /// </summary>
      [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
      static extern long GetPrivateProfileString(string section, string key,
                  string def, System.Text.StringBuilder retVal,
                  int size, string filePath);

      [DllImport("PickRfaImage.dll", CharSet = CharSet.Unicode)]
      public static extern IntPtr GetThubnail(string sParentFolder, string sRelFileName, int imgWidth, int imgHeight);
      
      /// <summary>
      /// 门窗族模板文件路径
      /// </summary>
      public static string STR_RFA_FILE_PATH() {
         string filepath = TgUtility.GetTgFamilyPath();

         // The result ends in a backslash, so callers can append a file name directly to get a
         // full .rfa path.
         filepath += "\\建筑\\门窗\\";

         return filepath;
      }

      /// <summary>
      /// 生成新的类型名称
      /// </summary>
      /// <param name="strKeyWord">选择的构件类型：门，窗，凸窗</param>
      /// <param name="dWidth">构件宽度</param>
      /// <param name="dHeight">构件高度</param>
      /// <param name="dPrincipalWidth">主门宽度</param>
      /// <returns></returns>
      public static string GenerateFamilySymbolName(string strKeyWord, double dWidth, double dHeight, double dPrincipalWidth = -1) {
         string name = "";
         // Example: 1500 and 2100 give "1500 * 2100 mm". Numbers use Convert.ToString's default
         // formatting, so fractional sizes keep their decimals.
         name = System.Convert.ToString(dWidth) + " * " + System.Convert.ToString(dHeight) + " mm";

         // Only keywords containing "子母门" or "门连窗" get the main-door width appended, e.g. "1500 *
         // 2100 mm 900 mm"; for any other keyword dPrincipalWidth is ignored.
         if (strKeyWord.IndexOf("子母门") != -1 || strKeyWord.IndexOf("门连窗") != -1)
            name = name + " " + System.Convert.ToString(dPrincipalWidth) + " mm";

         return name;
      }

      /// <summary>
      /// 生成构件编码
      /// </summary>
      /// <param name="strType">构件类型</param>
      /// <param name="dWidth">构件宽度</param>
      /// <param name="dHeight">构件高度</param>
      /// <returns>构件ID</returns>
      public static string GenerateFamilySymbolID(string strKeyWord, string strType, double dWidth, double dHeight) {
         string id = "";
         // Each test requires a backslash directly before the keyword, so the order matters: a
         // keyword with a backslash before 门连窗 also contains a backslash before 门 and must be
         // tested first, while a backslash before 凸窗 never matches the plain window test. With no
         // match id stays empty and the code is only the dimension digits.
         if (strKeyWord.IndexOf("\\凸窗") != -1) {
            // For 凸窗, 子母门 and 门连窗 the INI key is fixed; for plain windows and doors the caller's
            // strType selects the key within the section.
            id = GetKeyValueFromIni("Window", "凸窗");
         }
         else if (strKeyWord.IndexOf("\\窗") != -1) {
            id = GetKeyValueFromIni("Window", strType);
         }
         else if (strKeyWord.IndexOf("\\子母门") != -1) {
            id = GetKeyValueFromIni("TwoDoor", "子母门");
         }
         else if (strKeyWord.IndexOf("\\门连窗") != -1) {
            id = GetKeyValueFromIni("DoorWin", "门连窗");
         }
         else if (strKeyWord.IndexOf("\\门") != -1) {
            id = GetKeyValueFromIni("Door", strType);
         }

         // Appends the first two characters of each dimension's string form. If the INI lookup
         // returned "C", a 1500 by 2100 window gets "C1521".
         id = id + System.Convert.ToString(dWidth).Substring(0, 2) + System.Convert.ToString(dHeight).Substring(0, 2);

         return id;
      }

      /// <summary>
      /// 从构件命名文件中获取构件类型的标识
      /// </summary>
      /// <param name="section">节头，门，窗，子母门，凸窗</param>
      /// <param name="strKey">关键字，具体的构件类型</param>
      /// <returns></returns>
      public static string GetKeyValueFromIni(string section, string strKey) {
         // This default comes back when the key is missing from an existing file: "C" for the
         // Window section and "M" for every other section.
         string defau = "M";
         if ( section == "Window")
            defau = "C";

         string filename = TgUtility.GetTgRevitPath();

         filename += "\\OpeningLabel.ini";

         // A missing OpeningLabel.ini yields an empty string rather than the default, so
         // GenerateFamilySymbolID then builds a code of dimension digits only.
         if(File.Exists(filename)) {
            // The 1024-character buffer bounds the value read; the API truncates longer values to
            // fit.
            System.Text.StringBuilder temp = new System.Text.StringBuilder(1024);

            WinDoorUtility.GetPrivateProfileString(section, strKey, defau, temp, 1024, filename);

            return temp.ToString();
         }
         else
            return string.Empty;
      }

      /// <summary>
      /// 获取文件目录
      /// </summary>
      /// <param name="sPathName"></param>
      /// <returns></returns>
      public static string GetFileDirection(string sPathName) {
         // Cuts at the last backslash, so C:\a\b.rfa gives C:\a with no trailing separator; a
         // string without a backslash comes back unchanged.
         int LetterPos = sPathName.LastIndexOf("\\");
         if (LetterPos != -1) {
            sPathName = sPathName.Substring(0, LetterPos);
         }

         return sPathName;
      }

      /// <summary>
      /// 获取文件名称
      /// </summary>
      /// <param name="sPathName"></param>
      /// <returns></returns>
      public static string GetFileNameWithSuffix(string sPathName) {
         // Keeps everything after the last backslash: C:\a\b.rfa gives b.rfa; a name without a
         // backslash is returned as is.
         int LetterPos = sPathName.LastIndexOf("\\");
         if (LetterPos != -1) {
            sPathName = sPathName.Substring(LetterPos + 1, sPathName.Length - LetterPos - 1);
         }
         return sPathName;
      }

      /// <summary>
      /// 获取文件名称，不带后缀
      /// </summary>
      /// <param name="sPathName"></param>
      /// <returns></returns>
      public static string GetFileName(string sPathName) {
         int LetterPos = sPathName.LastIndexOf("\\");
         if (LetterPos != -1) {
            sPathName = sPathName.Substring(LetterPos + 1, sPathName.Length - LetterPos - 1);
         }

         // Cuts at the first dot, not the last, so C:\a\b.x.rfa gives b; dots in folder names play
         // no part because the folder part was already removed.
         LetterPos = sPathName.IndexOf('.');
         if (LetterPos != -1) {
            sPathName = sPathName.Substring(0, LetterPos);
         }

         return sPathName;
      }

      /// <summary>
      /// 获取图片文件路径
      /// </summary>
      /// <param name="sPathName"></param>
      /// <returns></returns>
      public static string GetBmpFile(string sPathName) {
         string sFileName = "";

         try {
            // Replaces the last four characters, so the input must end in a dot and a three-letter
            // extension: C:\a\b.rfa becomes C:\a\b.bmp. A string shorter than four characters
            // makes Remove throw, and the catch returns an empty string.
            sFileName = sPathName.Remove(sPathName.Length - 4, 4);
            sFileName = sFileName + ".bmp";
         }
         catch {
            sFileName = "";
         }

         return sFileName;
      }

      #region 背景色自动更换
      /// <summary>
      /// 发送Revit命令
      /// </summary>
      public static void PostCommand() {
         // Posting only queues the System Settings command; Revit runs it after the current
         // external command or event handler returns, not during this call.
         PostableCommand CmdPath = PostableCommand.SystemSetting;
         RevitCommandId CmdId = RevitCommandId.LookupPostableCommandId(CmdPath);
         GLOBAL_WINDOOR.m_DlgData.m_Application.PostCommand(CmdId);
      }
      #endregion

      #region 门窗
      public static RotateFlipType GetRotateFlipType(bool bFaceFlip, bool bHeadFlip) {
         // Maps the two flip flags to an image transform. A face flip alone rotates 180° and
         // mirrors in X. A hand flip alone only mirrors in X. Both together rotate 180° without
         // mirroring, and neither leaves the image as is.
         RotateFlipType type = RotateFlipType.RotateNoneFlipNone;
         if (bFaceFlip == false && bHeadFlip == false) {
            type = RotateFlipType.RotateNoneFlipNone;
         }
         else if (bFaceFlip == true && bHeadFlip == false) {
            type = RotateFlipType.Rotate180FlipX;
         }
         else if (bFaceFlip == false && bHeadFlip == true) {
            type = RotateFlipType.RotateNoneFlipX;
         }
         else if (bFaceFlip == true && bHeadFlip == true) {
            type = RotateFlipType.Rotate180FlipNone;
         }

         return type;
      }

      /// <summary>
      /// 在族中按类型名查找对应的族类型
      /// </summary>
      /// <param name="family"></param>
      /// <param name="strSymbolName"></param>
      /// <returns></returns>
      public static FamilySymbol GetFamilySymbol(Family family, string strSymbolName) {        
         // Symbol ids are resolved in the active document, so the family should belong to it; the
         // first symbol whose Name equals strSymbolName exactly is returned, or null if none does.
         FamilySymbol doorType = null;
         foreach (ElementId id in family.GetFamilySymbolIds()) {
            Document doc = GLOBAL_WINDOOR.m_DlgData.m_Application.ActiveUIDocument.Document;
            if (doc.GetElement(id) is FamilySymbol) {
               FamilySymbol tempDoorType = doc.GetElement(id) as FamilySymbol;
               if (tempDoorType.Name == strSymbolName) {
                  doorType = tempDoorType;
                  break;
               }
            }
         }

         return doorType;
      }

      /// <summary>
      /// 在项目中按类型名查找对应的类型
      /// </summary>
      /// <param name="doc"></param>
      /// <param name="strSymbolName"></param>
      /// <returns></returns>
      public static FamilySymbol GetFamilySymbol(Document doc, string strSymbolName) {
         FamilySymbol doorType = null;
         #region 获取该族所有的族类型，并找出其中和新类型同名的类型
         // Searches every FamilySymbol in the document regardless of family or category. When
         // several families have a type with that name, whichever the collector yields first is
         // returned; null if none matches.
         FilteredElementIterator elementIter = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).GetElementIterator();

         while (elementIter.MoveNext()) {
            FamilySymbol tempDoorType = elementIter.Current as FamilySymbol;
            if (tempDoorType != null && tempDoorType.Name == strSymbolName) {
               doorType = tempDoorType;
               break;
            }
         }
         #endregion

         return doorType;
      }

      /// <summary>
      /// 添加类型到族
      /// </summary>
      /// <param name="family"></param>
      /// <param name="sName"></param>
      /// <param name="dWidth"></param>
      /// <param name="dHeight"></param>
      public static FamilySymbol AddNewInstanceType(ref Family family, string sName, double dWidth, double dHeight, 
         string strID, string strType, string strMater) {
         // Edits the family in a separate family document, adds the type there, loads the family
         // back into the project, then looks up the new type in the reloaded family. The ref
         // argument is replaced by the reloaded Family, so the caller ends up holding the updated
         // element.
         Document pDocument = GLOBAL_WINDOOR.m_DlgData.m_Application.ActiveUIDocument.Document;
         // Revit does not allow EditFamily while a transaction is open on the project document, so
         // this method must run outside one.
         Document pFamDoc = pDocument.EditFamily(family);
         if (pFamDoc != null && pFamDoc.IsFamilyDocument) {
            FamilyManager pFamilyManager = pFamDoc.FamilyManager;
            if (pFamilyManager != null) {
               Transaction trans = new Transaction(pFamDoc, "NewOpeningType");
               trans.Start();
               try {
                  // NewType makes the new type the FamilyManager's current type, so the Set calls
                  // below write their values into that type only.
                  FamilyType newType = pFamilyManager.NewType(sName);
                  if (newType != null) {
                     // Sizes are converted to Revit internal units using the project document's
                     // settings, and any parameter the family lacks is skipped. The assembly code
                     // receives strType and strMater joined by an underscore, e.g. "A" and "B"
                     // give "A_B".
                     FamilyParameter fPara = pFamilyManager.get_Parameter(BuiltInParameter.CASEWORK_HEIGHT);
                     if (fPara != null)
                        pFamilyManager.Set(fPara, TgUnit.CovertToAPI(dHeight, pDocument));
                     
                     fPara = pFamilyManager.get_Parameter(BuiltInParameter.CASEWORK_WIDTH);
                     if (fPara != null)
                        pFamilyManager.Set(fPara, TgUnit.CovertToAPI(dWidth, pDocument));

                     fPara = pFamilyManager.get_Parameter(BuiltInParameter.UNIFORMAT_CODE);
                     if (fPara != null)
                        pFamilyManager.Set(fPara, strID);

                     fPara = pFamilyManager.get_Parameter(BuiltInParameter.DOOR_ASSEMBLY_CODE);
                     if (fPara != null)
                        pFamilyManager.Set(fPara, strType + "_" + strMater);
                  }
                  
                  // If the commit does not end in Committed, the method returns null. Otherwise
                  // the family is loaded back using TgRevitLoadOpts; a load failure is shown in a
                  // dialog and also returns null.
                  trans.Commit();
                  if (trans.GetStatus() != TransactionStatus.Committed) {
                     trans.RollBack();
                     return null;
                  }
                  else {
                     TgRevitLoadOpts defaultfamilyloadopt = new TgRevitLoadOpts();
                     try {
                        family = pFamDoc.LoadFamily(pDocument, defaultfamilyloadopt);
                     }
                     catch(System.Exception e) {
                        TaskDialog.Show("AA1", e.Message);
                        return null;
                     }
                  }
               }
               catch (System.Exception e) {
                  TaskDialog.Show("AA2", e.Message);
               }

               bool bExist = false;
               FamilySymbol newTypeSymbol = null;
               // Same first-exact-name rule as GetFamilySymbol(Family, string). newTypeSymbol can
               // still hold a non-matching symbol after the loop, so bExist alone decides whether
               // it is returned.
               foreach (ElementId id in family.GetFamilySymbolIds()) {
                  Document doc = GLOBAL_WINDOOR.m_DlgData.m_Application.ActiveUIDocument.Document;
                  if (doc.GetElement(id) is FamilySymbol) {
                     newTypeSymbol = doc.GetElement(id) as FamilySymbol;
                     if (newTypeSymbol.Name == sName) {
                        bExist = true;
                        break;
                     }
                  }
               }

               // The family document is closed without saving; its changes have already reached
               // the project through LoadFamily.
               pFamDoc.Close(false);
               pFamDoc.Dispose();               
               if (bExist) {                  
                  return newTypeSymbol;
               }
            }
         }         
         return null;
      }

      /// <summary>
      /// 复制族类型
      /// </summary>
      /// <param name="family"></param>
      /// <param name="sName"></param>
      /// <param name="dWidth"></param>
      /// <param name="dHeight"></param>
      public static FamilySymbol DumplicateFamilySymbol(Family family, string sName, double dWidth, double dHeight, 
         string strID, string strType, string strMater) {
         // Creates the type in the project by duplicating an existing symbol, inside its own
         // transaction whose failures preprocessor is an OpeningWarningSwallower.
         Document pDocument = GLOBAL_WINDOOR.m_DlgData.m_Application.ActiveUIDocument.Document;
         FamilySymbol newTypeSymbol = null;

         Transaction pTrans = new Transaction(pDocument, "NewOpeningType");
         FailureHandlingOptions pOption = pTrans.GetFailureHandlingOptions();
         pOption.SetFailuresPreprocessor(new OpeningWarningSwallower());
         pTrans.SetFailureHandlingOptions(pOption);
         pTrans.Start();

         // Only the first symbol of the family is duplicated, and it is the template for every
         // parameter not set below. A family with no symbols commits an empty transaction and the
         // method returns null.
         foreach (ElementId id in family.GetFamilySymbolIds()) {
            Document doc = GLOBAL_WINDOOR.m_DlgData.m_Application.ActiveUIDocument.Document;
            if (doc.GetElement(id) is FamilySymbol) {
               FamilySymbol oldTypeSymbol = doc.GetElement(id) as FamilySymbol;
               // Revit's Duplicate throws if the family already has a type named sName.
               newTypeSymbol = oldTypeSymbol.Duplicate(sName) as FamilySymbol;

               break;
            }
         }

         if (newTypeSymbol != null) {
            Parameter fPara = newTypeSymbol.get_Parameter(BuiltInParameter.CASEWORK_HEIGHT);
            if (fPara != null)
               fPara.Set(TgUnit.CovertToAPI(dHeight, pDocument));

            // When the generic width is read-only in this family, the window width parameter
            // receives dWidth instead.
            if (newTypeSymbol.get_Parameter(BuiltInParameter.CASEWORK_WIDTH).IsReadOnly)
               fPara = newTypeSymbol.get_Parameter(BuiltInParameter.WINDOW_WIDTH);
            else
               fPara = newTypeSymbol.get_Parameter(BuiltInParameter.CASEWORK_WIDTH);

            if (fPara != null)
               fPara.Set(TgUnit.CovertToAPI(dWidth, pDocument));

            fPara = newTypeSymbol.get_Parameter(BuiltInParameter.UNIFORMAT_CODE);
            if (fPara != null)
               fPara.Set(strID);

            fPara = newTypeSymbol.get_Parameter(BuiltInParameter.DOOR_ASSEMBLY_CODE);
            if (fPara != null)
               fPara.Set(strType + "_" + strMater);
         }

         pTrans.Commit();

         return newTypeSymbol;
      }

      /// <summary>
      /// 复制族类型
      /// </summary>
      /// <param name="family"></param>
      /// <param name="sName"></param>
      /// <param name="dWidth"></param>
      /// <param name="dHeight"></param>
      public static FamilySymbol DumplicateFamilySymbol(Family family, string sName, double dWidth, double dHeight,
         string strID, string strType, string strMater, double dWinStage, double dPrincipalDoorWidth) {
         // Duplicates a symbol the same way as the shorter overload, but which sizes are written
         // depends on the family name. 子母门 families also get the main-door width. 门连窗 families are
         // sized through four named door and window parameters. Any other family gets only the two
         // codes.
         Document pDocument = GLOBAL_WINDOOR.m_DlgData.m_Application.ActiveUIDocument.Document;
         FamilySymbol newTypeSymbol = null;

         Transaction pTrans = new Transaction(pDocument, "NewOpeningType");
         FailureHandlingOptions pOption = pTrans.GetFailureHandlingOptions();
         pOption.SetFailuresPreprocessor(new OpeningWarningSwallower());
         pTrans.SetFailureHandlingOptions(pOption);
         pTrans.Start();

         foreach (ElementId id in family.GetFamilySymbolIds()) {
            Document doc = GLOBAL_WINDOOR.m_DlgData.m_Application.ActiveUIDocument.Document;
            if (doc.GetElement(id) is FamilySymbol) {
               FamilySymbol oldTypeSymbol = doc.GetElement(id) as FamilySymbol;
               newTypeSymbol = oldTypeSymbol.Duplicate(sName) as FamilySymbol;

               break;
            }
         }

         if (newTypeSymbol != null) {
            Parameter fPara = null;
            if (family.Name.IndexOf("子母门") != -1) {
               fPara = newTypeSymbol.get_Parameter(BuiltInParameter.CASEWORK_HEIGHT);
               if (fPara != null)
                  fPara.Set(TgUnit.CovertToAPI(dHeight, pDocument));

               if (newTypeSymbol.get_Parameter(BuiltInParameter.CASEWORK_WIDTH).IsReadOnly)
                  fPara = newTypeSymbol.get_Parameter(BuiltInParameter.WINDOW_WIDTH);
               else
                  fPara = newTypeSymbol.get_Parameter(BuiltInParameter.CASEWORK_WIDTH);

               if (fPara != null)
                  fPara.Set(TgUnit.CovertToAPI(dWidth, pDocument));

               // The first non-null shared or family parameter with this name receives the main
               // door width. If none exists, no parameter is set to the main door width.
               fPara = null;
               IList<Parameter> pParameters = newTypeSymbol.GetParameters("主门宽度");
               foreach(Parameter para in pParameters) {
                  if (para != null) {
                     fPara = para;
                     break;
                  }
               }
               if (fPara != null)
                  fPara.Set(TgUnit.CovertToAPI(dPrincipalDoorWidth, pDocument));
            }
            else if (family.Name.IndexOf("门连窗") != -1) {
               // Each named parameter is set on its first writable match and skipped when there is
               // none. The overall width is split between door and window: with dWidth 2400 and
               // dPrincipalDoorWidth 900, L_门宽度 gets 900 and L_窗户宽度 gets 1500. The door height
               // comes from dHeight, the window height from dWinStage, and the generic height and
               // width are not set in this branch.
               IList<Parameter> pParameters = newTypeSymbol.GetParameters("L_门高度");
               foreach (Parameter para in pParameters) {
                  if (para != null && !para.IsReadOnly) {
                     fPara = para;
                     break;
                  }
               }
               if (fPara != null)
                  fPara.Set(TgUnit.CovertToAPI(dHeight, pDocument));

               fPara = null;
               pParameters = newTypeSymbol.GetParameters("L_门宽度");
               foreach (Parameter para in pParameters) {
                  if (para != null && !para.IsReadOnly) {
                     fPara = para;
                     break;
                  }
               }
               if (fPara != null)
                  fPara.Set(TgUnit.CovertToAPI(dPrincipalDoorWidth, pDocument));

               fPara = null;
               pParameters = newTypeSymbol.GetParameters("L_窗户宽度");
               foreach (Parameter para in pParameters) {
                  if (para != null && !para.IsReadOnly) {
                     fPara = para;
                     break;
                  }
               }
               if (fPara != null)
                  fPara.Set(TgUnit.CovertToAPI(dWidth - dPrincipalDoorWidth, pDocument));

               fPara = null;
               pParameters = newTypeSymbol.GetParameters("L_窗户高度");
               foreach (Parameter para in pParameters) {
                  if (para != null && !para.IsReadOnly) {
                     fPara = para;
                     break;
                  }
               }
               if (fPara != null)
                  fPara.Set(TgUnit.CovertToAPI(dWinStage, pDocument));
            }

            // Both codes are written for every family name, including names that match neither
            // branch.
            fPara = newTypeSymbol.get_Parameter(BuiltInParameter.UNIFORMAT_CODE);
            if (fPara != null)
               fPara.Set(strID);

            fPara = newTypeSymbol.get_Parameter(BuiltInParameter.DOOR_ASSEMBLY_CODE);
            if (fPara != null)
               fPara.Set(strType + "_" + strMater);
         }

         pTrans.Commit();

         return newTypeSymbol;
      }

      /// <summary>
      /// 加载族实例
      /// </summary>
      /// <param name="doc"></param>
      /// <param name="ptLocation"></param>
      /// <param name="symbol"></param>
      /// <param name="host"></param>
      /// <param name="leve"></param>
      /// <param name="bFace"></param>
      /// <param name="bHead"></param>
      public static FamilyInstance AddNewInstance(Document doc, XYZ ptLocation,
         FamilySymbol symbol, Element host, Level leve, 
         bool bFace = true, bool bHead = true) {
         double flipDegree = ((host as Wall).Orientation.AngleTo(new XYZ(1,0,0)))*180/Math.PI;

         // host must be a Wall, since its orientation is read through an as-cast to Wall just
         // before this call. The new instance is placed at ptLocation on that host and level.
         FamilyInstance newInstance = doc.Create.NewFamilyInstance(ptLocation, symbol, host, 
            leve, Autodesk.Revit.DB.Structure.StructuralType.UnknownFraming);
         // Both flags default to true, so a call with only the required arguments flips the
         // instance in both the hand and facing directions; pass false to keep Revit's placed
         // orientation.
         if (bHead)
            newInstance.flipHand();
         if (bFace)
            newInstance.flipFacing();

         return newInstance;
      }
      #endregion

      #region 债务标记
      /// <summary>
      /// 获取依附于门窗的标记
      /// </summary>
      /// <param name="doc"></param>
      /// <param name="insWinDoor"></param>
      /// <param name="InsTag"></param>
      public static bool GetWinDoorTag(Document doc, FamilyInstance insWinDoor, ref IndependentTag InsTag) {
         // Finds the tag by deleting the instance, reading the ids Revit deletes along with it,
         // and rolling back so nothing is removed. Starting a Transaction throws when one is
         // already open, so the sub-transaction path serves callers that are inside an outer
         // transaction.
         Transaction trans = new Transaction(doc);
         SubTransaction transSub = new SubTransaction(doc);
         try {
            trans.Start("查找关联Tag");
         }
         catch (Exception e) {
            transSub.Start();
         }
         ICollection<ElementId> ids = doc.Delete(insWinDoor.Id);
         try {
            trans.RollBack();
         }
         catch (Exception e) {
            transSub.RollBack();
         }

         // After the rollback the deleted elements exist again, so GetElement can resolve them;
         // the ids also include the instance itself. The first element in an annotation category
         // decides the result and is assigned to InsTag with an as-cast.
         foreach(ElementId id in ids) {
            Element insEle = doc.GetElement(id);
            if (insEle != null) {
               if (insEle.Category.CategoryType == CategoryType.Annotation) {
                  InsTag = insEle as IndependentTag;
                  return true;
               }
            }
         }
         return false;
      }

      /// <summary>
      /// 查找族
      /// </summary>
      /// <param name="app"></param>
      /// <param name="familyName"></param>
      /// <returns></returns>
      public static Family FindFamily(UIApplication app, string familyName) {
         // Returns the first Family in the active document of app whose name equals familyName
         // exactly (case-sensitive), or null if there is none.
         FilteredElementCollector collector = new FilteredElementCollector(app.ActiveUIDocument.Document);
         ICollection<Element> eles = collector.OfClass(typeof(Family)).ToElements();
         
         Family retFamily = null;
         Family tempFamily = null;
         foreach (Element ele in eles) {
            tempFamily = ele as Family;

            if (familyName == tempFamily.Name) {
               retFamily = tempFamily;

               break;
            }
         }

         return retFamily;
      }


      /// <summary>
      /// 获取当前平面的对应标高，为新构件的基准标高
      /// </summary>
      /// <returns></returns>
      public static Level GetCurLevel() {
         Document doc = GLOBAL_WINDOOR.m_DlgData.m_Application.ActiveUIDocument.Document;
         Level newLevel = null;                  

         // The level is matched by the name of the active view's sketch plane. Views without a
         // sketch plane, or whose plane name matches no level, yield null.
         SketchPlane sketchPlane = doc.ActiveView.SketchPlane;
         if (sketchPlane == null)
            return null;
         string viewName = sketchPlane.Name;         

         FilteredElementIterator elementIter = null;
         elementIter = new FilteredElementCollector(doc).OfClass(typeof(Level)).GetElementIterator();
         elementIter.Reset();
         while (elementIter.MoveNext()) {
            Level lvlParameter = elementIter.Current as Level;
            if (lvlParameter != null && viewName.Equals(lvlParameter.Name)) {
               foreach (Parameter para in lvlParameter.Parameters) {
                  if (para.Definition.Name == "立面") {
                     double dStage = TgUnit.CovertFromAPI(doc, para.AsDouble());

                     break;
                  }
               }
               
               // The first level whose name equals the sketch plane's name is returned.
               newLevel = lvlParameter;
               break;
            }
         }

         return newLevel;
      }

      /// <summary>
      /// 计算基于墙定宽门窗插入时的位置点
      /// </summary>
      /// <param name="ptStart"></param>
      /// <param name="ptEnd"></param>
      /// <param name="inWall"></param>
      /// <param name="dNewInstWidth"></param>
      /// <param name="dLength"></param>
      /// <param name="dStage"></param>
      /// <returns></returns>
      public static XYZ CalcFixWidthInsertLocation(Document doc, ElementId hostId, XYZ ptPointer, 
         double dNewInstWidth, double dLength, double dStage, BuiltInCategory InstanceCategory) {
         // Finds the nearest wall junctions on both sides of ptPointer along the host wall and
         // takes the closer one. It then checks whether an existing instance of InstanceCategory
         // on the same wall is even closer. The new point lies dLength beyond the edge of
         // whichever is nearer, on the pointer's side. All distances are added to model
         // coordinates directly, so they must be in Revit internal units.
         Wall oldWall = doc.GetElement(hostId) as Wall;
         XYZ pos = null;
         XYZ ptInsert = null;                  
         Wall wallStart = null;
         Wall wallEnd = null;
         Wall tempWallStart = null;
         Wall tempWallEnd = null;
         List<XYZ> ptIntersect = FindIntersectPointWithWall(doc, oldWall, ptPointer, ref tempWallStart, ref tempWallEnd);
         XYZ ptIntersectStart = ptIntersect[0];
         XYZ ptIntersectEnd = ptIntersect[1];
         //计算离门窗插入点最近的墙起点或终点
         double dMinWallWidthVal = double.MaxValue;
         // The nearer side wins. wallStart is the wall meeting the host there, or null when that
         // side had no junction and the host's own endpoint was used; then no wall thickness is
         // added.
         if (ptPointer.DistanceTo(ptIntersectStart) < ptPointer.DistanceTo(ptIntersectEnd)) {
            dMinWallWidthVal = ptPointer.DistanceTo(ptIntersectStart);
            ptInsert = ptIntersectStart;
            wallStart = tempWallStart;
         }
         else {
            dMinWallWidthVal = ptPointer.DistanceTo(ptIntersectEnd);
            ptInsert = ptIntersectEnd;
            wallStart = tempWallEnd;
         }

         //查找墙内里门窗
         FilteredElementCollector elementCollectorAxis = new FilteredElementCollector(doc)
            .OfClass(typeof(FamilyInstance))
            .OfCategory(InstanceCategory);
            
         FamilyInstance insertAxis = null;
         FamilyInstance curAxis = null;
         double dMinDarwWidthVal = double.MaxValue;
         // Only instances hosted by this wall are considered, and the one whose location point is
         // nearest ptPointer is kept.
         foreach (Element ele in elementCollectorAxis) {
            curAxis = ele as FamilyInstance;
            if (curAxis.Host.Id == oldWall.Id) {
               double dTempValue = ptPointer.DistanceTo((curAxis.Location as LocationPoint).Point);
               if (dTempValue < dMinDarwWidthVal) {
                  dMinDarwWidthVal = dTempValue;
                  insertAxis = curAxis;
               }
            }
         }

         //依据离墙窗和墙边的距离比较加载门窗         
         double dAxisWidth = 0;
         if(wallStart != null)
            dAxisWidth = wallStart.Width;
         // Junction example: junction 3.0 from the pointer, crossing wall 0.6 thick, new width 3.0
         // and dLength 0.5 give an offset of 1.5 + 0.3 + 0.5 = 2.3 from the junction toward the
         // pointer. If an instance is nearer than the junction, the offset starts at its center,
         // with half its CASEWORK_WIDTH in place of half the wall thickness.
         if (insertAxis != null && ptPointer.DistanceTo((insertAxis.Location as LocationPoint).Point) < dMinWallWidthVal) {
            Parameter widthParameter = insertAxis.Symbol.get_Parameter(BuiltInParameter.CASEWORK_WIDTH);
            double dWidthVal = widthParameter.AsDouble();
            ptInsert = (insertAxis.Location as LocationPoint).Point;
            XYZ dirVec = (ptPointer - ptInsert).Normalize();
            double dValue = dWidthVal / 2 + dNewInstWidth / 2 + dLength;
            pos = ptInsert + dirVec * dValue;
            // Z is replaced by dStage so the point sits at the requested elevation rather than the
            // pointer's.
            pos = new XYZ(pos.X, pos.Y, dStage);
         }
         else {
            XYZ dirVec = (ptPointer - ptInsert).Normalize();
            double dValue = dNewInstWidth / 2 + dAxisWidth / 2 + dLength;
            pos = ptInsert + dirVec * dValue;
            pos = new XYZ(pos.X, pos.Y, dStage);
         }
                  
         return pos;
      }

      /// <summary>
      /// 计算圆弧上指定角度处的插入点
      /// </summary>
      /// <param name="arc"></param>
      /// <param name="dAngle"></param>
      /// <param name="ptLoc"></param>
      /// <returns></returns>
      public static bool CalcArcInsertLocation(Arc arc, double dAngle, ref XYZ ptLoc) {
         // Starts at the point one radius from the center in the +X direction and rotates it
         // counterclockwise by dAngle degrees about a vertical axis through the center; e.g. 90
         // gives center plus (0, radius, 0).
         XYZ loc = new XYZ(1, 0, 0).Normalize() * arc.Radius + arc.Center;
         Transform tf = Transform.CreateRotationAtPoint(new XYZ(0, 0, 1), dAngle * Math.PI / 180, arc.Center);
         loc = tf.OfPoint(loc);
         // The rotated point lies on the arc's circle by construction, so this test accepts it
         // only when the angle falls within the arc's sweep; on false ptLoc is left untouched.
         if(TgUtility.doubleEquals(arc.Distance(loc), 0)) {
            ptLoc = loc;
            return true;
         }
         return false;
      }

      /// <summary>
      /// 方巾墙的插入，在墙均插入，获得墙的两个交点
      /// </summary>
      /// <param name="wall"></param>
      /// <param name="ptInsert"></param>
      /// <returns></returns>
      public static List<XYZ> FindIntersectPointWithAxis(Document doc, Wall wall, XYZ ptInsert) {
         // Works like FindIntersectPointWithWall, except that grid lines as well as walls can
         // bound the segment and no walls are reported back.
         List<XYZ> ptIntersectList = new List<XYZ>();                 
         Curve curveStart = (wall.Location as LocationCurve).Curve;
         XYZ ptStartPoint = TgUtility.GetWallStartPoint(wall);
         XYZ ptEndPoint = TgUtility.GetWallEndPoint(wall);
         XYZ dirStart = ptStartPoint - ptInsert;
         XYZ dirEnd = ptEndPoint - ptInsert;
         XYZ tmpInsertStart = null;
         XYZ tmpInsertEnd = null;
         // These start values mean only intersections strictly closer than the host's own
         // endpoints replace them; each list entry falls back to its endpoint when none does.
         double dHeightStart = ptInsert.DistanceTo(ptStartPoint); //墙起点到插入点的距离
         double dHeightEnd = ptInsert.DistanceTo(ptEndPoint); //墙终点到插入点的距离

         FilteredElementCollector axislines = new FilteredElementCollector(doc);
         IList<Element> elesAxis = axislines.OfClass(typeof(Grid)).ToElements();

         axislines = new FilteredElementCollector(doc);
         IList<Element> elesWall = axislines.OfClass(typeof(Wall)).ToElements();
         foreach(Element ele in elesWall) {
            elesAxis.Add(ele);
         }

         foreach (Element ele in elesAxis) {
            Curve curve = null;                        

            // Elements are told apart by runtime type name; grid curves and wall location curves
            // are intersected with the host's location curve in the same way.
            if (ele.GetType().Name == "Grid") {
               curve = (ele as Grid).Curve;
            }
            else if(ele.GetType().Name == "Wall") {
               curve = (ele.Location as LocationCurve).Curve;
            }
            else {
               continue;
            }
            
            XYZ cp = IntersectionPoint(curveStart, curve);
            if (cp != null) {               
               // A zero angle means the intersection lies on the wall-start side of ptInsert; only
               // otherwise is the end side tested, so each point counts toward at most one side.
               if(TgUtility.doubleEquals(dirStart.AngleTo(cp-ptInsert), 0)) {
                  double dTmpHeightStart = ptInsert.DistanceTo(cp);
                  if (dTmpHeightStart < dHeightStart) {
                     dHeightStart = dTmpHeightStart;
                     tmpInsertStart = cp;
                  }
               }
               else if(TgUtility.doubleEquals(dirEnd.AngleTo(cp - ptInsert), 0)) {
                  double dTmpHeightEnd = ptInsert.DistanceTo(cp);
                  if (dTmpHeightEnd < dHeightEnd) {
                     dHeightEnd = dTmpHeightEnd;
                     tmpInsertEnd = cp;
                  }
               }
            }
         }

         if (tmpInsertStart == null)
            tmpInsertStart = ptStartPoint;
         if (tmpInsertEnd == null)
            tmpInsertEnd = ptEndPoint;

         ptIntersectList.Add(tmpInsertStart);
         ptIntersectList.Add(tmpInsertEnd);

         return ptIntersectList;
      }

      /// <summary>
      /// 获取墙线与其他墙在插入点两侧最近的交点及对应的墙
      /// </summary>
      /// <param name="doc"></param>
      /// <param name="wall"></param>
      /// <param name="ptInsert"></param>
      /// <param name="EleWallStart"></param>
      /// <param name="EleWallEnd"></param>
      /// <returns></returns>
      public static List<XYZ> FindIntersectPointWithWall(Document doc, Wall wall, XYZ ptInsert, 
         ref Wall EleWallStart, ref Wall EleWallEnd) {
         // Returns the nearest intersection toward the host's start point and the nearest toward
         // its end point, as seen from ptInsert, in that order, and outputs the walls that meet
         // the host there. Every wall's location curve in the document is intersected with the
         // host's curve.
         List<XYZ> ptIntersectList = new List<XYZ>();
         Curve curveStart = (wall.Location as LocationCurve).Curve;
         XYZ ptStartPoint = TgUtility.GetWallStartPoint(wall);
         XYZ ptEndPoint = TgUtility.GetWallEndPoint(wall);
         XYZ dirStart = ptStartPoint - ptInsert;
         XYZ dirEnd = ptEndPoint - ptInsert;
         XYZ tmpInsertStart = null;
         XYZ tmpInsertEnd = null;
         double dHeightStart = ptInsert.DistanceTo(ptStartPoint); //墙起点到插入点的距离
         double dHeightEnd = ptInsert.DistanceTo(ptEndPoint); //墙终点到插入点的距离
         Element eleWallStart = null;
         Element eleWallEnd = null;         

         FilteredElementCollector axislines = new FilteredElementCollector(doc);
         IList<Element> elesWall = axislines.OfClass(typeof(Wall)).ToElements();
         foreach (Element ele in elesWall) {

            Curve curve = (ele.Location as LocationCurve).Curve;
            XYZ cp = IntersectionPoint(curveStart, curve);
            if (cp != null) {

               if (TgUtility.doubleEquals(dirStart.AngleTo(cp - ptInsert), 0)) {
                  double dTmpHeightStart = ptInsert.DistanceTo(cp);
                  // Using <= lets a wall that meets the host exactly at its endpoint be recorded,
                  // so walls joined at the ends are reported; among equal distances the wall the
                  // collector yields last wins.
                  if (dTmpHeightStart <= dHeightStart) {
                     dHeightStart = dTmpHeightStart;
                     eleWallStart = ele;
                     tmpInsertStart = cp;
                  }
               }
               else if (TgUtility.doubleEquals(dirEnd.AngleTo(cp - ptInsert), 0)) {
                  double dTmpHeightEnd = ptInsert.DistanceTo(cp);
                  if (dTmpHeightEnd <= dHeightEnd) {
                     dHeightEnd = dTmpHeightEnd;
                     eleWallEnd = ele;
                     tmpInsertEnd = cp;
                  }
               }
            }
         }

         // A side with no qualifying intersection outputs a null wall, and its list entry falls
         // back to the host's endpoint.
         EleWallStart = eleWallStart as Wall;
         EleWallEnd = eleWallEnd as Wall;

         if (tmpInsertStart == null)
            tmpInsertStart = ptStartPoint;
         if (tmpInsertEnd == null)
            tmpInsertEnd = ptEndPoint;

         ptIntersectList.Add(tmpInsertStart);
         ptIntersectList.Add(tmpInsertEnd);

         return ptIntersectList;
      }

      /// <summary>
      /// 曲线求交
      ///     验证通过
      /// </summary>
      /// <param name="curve1"></param>
      /// <param name="curve2"></param>
      /// <returns></returns>
      public static XYZ IntersectionPoint(Curve curve1, Curve curve2) {
         if (curve1 == null || curve2 == null)
            return null;

         IntersectionResultArray results = new IntersectionResultArray();
         SetComparisonResult result = curve1.Intersect(curve2, out results);
         XYZ pt = null;
         // Any result other than Disjoint returns only the first intersection point, so curves
         // that cross twice give just the one Revit lists first.
         if (result != SetComparisonResult.Disjoint && results != null && !results.IsEmpty)
            pt = results[0].XYZPoint;

         return pt;
      }
      #endregion
   }
}
