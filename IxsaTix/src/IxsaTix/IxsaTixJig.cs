/*
 * Draws the curves held in curveArray as detail curves inside a new drafting view of the family
 * document, all within one transaction. CreateJig finds the first drafting ViewFamilyType, creates
 * the view, adds the curves and commits; any exception rolls back and returns false. A failures
 * preprocessor is attached before the transaction starts. The document-changed override only
 * forwards to the base handler.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValdeFen;

namespace IxsaTix
{
    public class IxsaTixJig : TgJig
    {
        #region Reference

        #endregion

        #region Variable

        /// <summary>
        /// Must be filled before CreateJig runs; each of its curves becomes a detail curve in the
        /// new view.
        /// </summary>
        public CurveArray curveArray;

        #endregion

        #region Main

        public override bool CreateJig()
        {
            Transaction trans = new Transaction(m_familyDocument, "CreateColumn");
            try
            {

                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                failOpt.SetFailuresPreprocessor(new TgWarningSwallower());
                // Options are set before Start, so the preprocessor already applies to failures
                // raised at Commit.
                trans.SetFailureHandlingOptions(failOpt);

                //The error message to the customer disappears
                

                try
                {
                    trans.Start();

                    //Get the ID of ViewFamilyType
                    ViewFamilyType viewFamilyType = null;
                    FilteredElementCollector familyType = new FilteredElementCollector(m_familyDocument);
                    IList<Element> viewFamilyTypes = familyType.OfClass(typeof(ViewFamilyType)).ToElements();
                    foreach (Element elem in viewFamilyTypes)
                    {
                        ViewFamilyType vft = elem as ViewFamilyType;
                        // The first drafting type wins; if none exists, viewFamilyType stays null,
                        // the Id access throws, and the catch rolls back and returns false.
                        if (vft.ViewFamily == ViewFamily.Drafting)
                        {
                            viewFamilyType = vft;
                            break;
                        }
                    }

                    ViewDrafting view = ViewDrafting.Create(m_familyDocument, viewFamilyType.Id);

                    m_creationFamily.NewDetailCurveArray(view, curveArray);
                    trans.Commit();
                }
                catch (Exception e)
                {
                    // Rolling back discards the view and any curves already created.
                    trans.RollBack();
                    return false;
                }
            }
            catch (SystemException tgEx)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Implementation

        public override void Tg_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            base.Tg_DocumentChanged(sender, e);
        }
        #endregion
    }
}
