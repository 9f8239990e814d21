/*
 * When the feature is choosing an existing line, a mouse position picks one of the candidate
 * polylines near the cursor and switches to measuring on that line. In any other mode, mouse
 * handling goes to the base point-measuring behaviour. Candidates come from the shape database,
 * searched within a pixel radius converted to view units. If several lines match, a choice dialog
 * lets the user pick one. The chosen line's description is written as the last line name in the
 * save-object workflow args before onChangeToExistingLine(true) runs.
 */
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Resources;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.DataManagement;


namespace Brimeto.SCS900.FeatureSet
{
    public partial class MeasureFXLMapFeature : MeasurePointFeature
	{
        // m_closeOnCompletion, m_bChooseExistingLine, m_bMeasurePoint and m_existingLines: declared in MeasureFXLMapFeature.cs.

        protected override void HandleNewMousePosition(object send, MousePositionUpdateEventArgs e)
        {
            // The pick radius is in device units: 24 by default and 30 on the SCS900 platform. It
            // is converted to a view distance for the polyline search.
            int selectDistance = 24;
            if ((GCDocumentManager.Instance.Application.PlatformInternalName == "SCS900"))
            {
                selectDistance = 30;
            }

            if ((m_bChooseExistingLine == false))
            {
                base.HandleNewMousePosition(send, e);
                return;
            }

            IGCSimpleChoiceDialog choiceDialog = null;
            if ((!HandleTargetLostMessageBox(e)))
            {
                return;
            }

            // With no candidate lines there is nothing to hit-test, so the search is skipped.
            if ((m_existingLines.Count == 0))
            {
                return;
            }

            IEnumerator < IGCPolyline > list = SCS900ShapeObjectDB.Instance.SelectPolylines(m_existingLines, e.MouseLocation.x, e.MouseLocation.y, _currentMapFrame.DeviceDistanceToView(selectDistance)).GetEnumerator();
            // Matches are copied into a list so they can be counted and indexed.
            List < IGCPolyline > existingLines = new List < IGCPolyline >();
            while ((list.MoveNext()))
            {
                existingLines.Add(list.Current);
            }

            if ((existingLines.Count == 0))
            {
                return;
            }

            IGCPolyline target = existingLines[0];
            // A single hit is taken directly. With several hits the user chooses, and a null
            // Choice ends handling below.
            if ((existingLines.Count > 1))
            {
                choiceDialog = UIFactory.CreateSimpleChoiceDialog();
                foreach (IGCPolyline pl in existingLines)
                {
                    choiceDialog.AddChoice((INLFormattableSmartString)pl);
                }

                ((IGCDialog)(choiceDialog)).ShowDialog(UIFactory.GetActiveForm().WinForm);
                target = ((IGCPolyline)(choiceDialog.Choice));
            }

            if ((target == null))
            {
                return;
            }

            WorkflowArgsQuickModifier qmod = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
            qmod.SetValue(SaveObjectWorkflowArgs.LastLineName, ((NLSmartString)(NLSmartString.FromFixedText(target[PolylineAttributes.Description].ToString()))));
            IFeature fe = onChangeToExistingLine(true);

            if ((fe == null))
            {
                return;
            }

            // When a different feature is returned, its parameter dialog is marked as already
            // shown. A result that is not a MeasurePointFeature is left untouched.
            if ((fe != this))
            {
                MeasurePointFeature mef = (fe as MeasurePointFeature);
                if ((mef == null))
                {
                    return;
                }

                mef.m_parameterDialogWasShown = true;
                return;
            }

            // m_closeOnCompletion is refreshed from the workflow args only when this feature
            // continues and is not measuring a point.
            if ((m_bMeasurePoint == true))
            {
                return;
            }

            m_closeOnCompletion = SaveObjectWorkflowArgs.CloseOnCompletion.BoolValue;
        }
    }
}
