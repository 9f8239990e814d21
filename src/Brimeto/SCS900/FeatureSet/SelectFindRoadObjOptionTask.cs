/*
 * Builds the panel shown when road discovery cannot find the requested target, and records the
 * fallback the user picks. OnCreatePanel reads the target type stored under
 * StakeoutTargetType_CHAR (road feature, tie slope, or anything else). It shows a matching message
 * and a radio group of RoadOption entries, each pairing a label with a StakeRoadDiscoverOp, and
 * preselects the option saved in RoadDiscoverObjOption. The fields menuEntries and radioBtn are
 * shared by every method and are filled only in OnCreatePanel, so that must run first.
 * OnValidateData checks that an outer-segment tie has enough nodes, then writes the chosen option
 * and tie flags back to workflow parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brimeto.SCS900.Base;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Data.RTF;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.UI;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;
using StakeRoadDiscoverOp = Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp;
using StakeRoadObjType = Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType;
using RoadSelectionTaskPath = Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath;

namespace Brimeto.SCS900.FeatureSet
{
    public class SelectFindRoadObjOptionTask : WorkflowPanelTask
    {
        public SelectFindRoadObjOptionTask(IWorkflowArgs args)
            : base(args)
        {
        }

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Title_MissingSelection; }
        }

        /// <summary>
        /// Radio button i always maps to menuEntries[i], because buttons are added in list order;
        /// OnRadioClick and OnValidateData rely on this to turn SelectedIndex into an option.
        /// </summary>
        List<RoadOption> menuEntries;
        IGCRadioButtonGroupControl radioBtn;

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // only set task NAME as the title.
            UseTaskNameOnly(true);
            ShowCancelButton(false);
            radioBtn = UIFactory.CreateRadioButtonGroupControl();
            radioBtn.ItemClick += OnRadioClick;
            // Clears RoadResetFindOption each time the panel is built, before any choice is made.
            SetParamBoolValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadResetFindOption, false);
            menuEntries = new List<RoadOption>();
            // The double cast unboxes the stored value; if it is not a boxed StakeRoadObjType,
            // this throws InvalidCastException.
            if ((StakeRoadObjType)(object)Args.GetData(DataKey.StakeoutTargetType_CHAR) == StakeRoadObjType.RoadFeature)
            {
                // road discovery failed. Alert window is workflow alerting, while our warning message is task displaying.
                panel.AddControl(CreateInfoTextControl(SCS900Strings.Err_NoSelectedRoadFeature));
                // Fixed interval offers station selection as the second choice; otherwise the
                // second choice is to ignore the design. Both branches add exactly two entries, so
                // indexes 0 and 1 below exist.
                if (WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue)
                {
                    menuEntries.Add(new RoadOption(SCS900Strings.Item_Road_Feature_Selection, StakeRoadDiscoverOp.RoadFeatureSelection));
                    menuEntries.Add(new RoadOption(SCS900Strings.Menu_Station_Selection, StakeRoadDiscoverOp.StationOffsetFeatureSelection));
                }
                else 
                {
                    menuEntries.Add(new RoadOption(SCS900Strings.Item_Road_Feature_Selection, StakeRoadDiscoverOp.RoadFeatureSelection));
                    menuEntries.Add(new RoadOption(SCS900Strings.Menu_Ignore, StakeRoadDiscoverOp.RoadIgnoreDesignUseExistingFeature));
                }
                radioBtn.AddRadioButton(menuEntries[0]);
                radioBtn.AddRadioButton(menuEntries[1]);
               
                // A saved option selects one of the two buttons; any value not listed leaves the
                // control's default selection.
                switch ((int)WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue)
                {
                    case (int)StakeRoadDiscoverOp.RoadFeatureSelection:
                        radioBtn.SelectedIndex = 0;
                        break;
                    case (int)StakeRoadDiscoverOp.StationOffsetFeatureSelection:
                        radioBtn.SelectedIndex = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue ? 1 : 0;
                        break;
                    case (int)StakeRoadDiscoverOp.RoadIgnoreDesignUseExistingFeature:
                        radioBtn.SelectedIndex = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue ? 1 : 0;
                        break;
                    default:
                        break;
                }
                panel.AddControl(radioBtn);
                return true;
            }
            else if (StakeRoadObjType.TieSlope == (StakeRoadObjType)(object)Args.GetData(DataKey.StakeoutTargetType_CHAR))
            {
                // keep the control reference
                IGCStaticTextControl infoText = CreateInfoTextControl(SCS900Strings.Err_NoSelectedTieSlope);
                panel.AddControl(infoText);

                // construct menu entry

                IGCXSection section = GetData(DataKey.RoadSurfaceCrossSection_CHAR) as IGCXSection;
                // Without a cross-section the task reports failure; the info text is already added
                // but the radio group is not.
                if (section == null) return false;

                if (WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue)
                {
                    // If the section yields any slopes for 1u, the design tie slope is offered and
                    // the message changes to "not found". Otherwise the outer-segment option is
                    // offered first, then the custom-tie option.
                    if(Enumerable.Count(section.GetSlopes(1u)) > 0)
                    {
                        menuEntries.Add(new RoadOption(SCS900Strings.Item_Road_TieSlope, StakeRoadDiscoverOp.RoadFeatureSelection));
                        infoText.StaticText = SCS900Strings.Err_SelectedTieSlopeNotFound;
                    }
                    else
                    {
                        // in M31 requirement, offering Outer segment as custom tie is prior to user defined tie selection
                        menuEntries.Add(new RoadOption(SCS900Strings.Item_UseOuterSegment, StakeRoadDiscoverOp.OuterSegmentAsTieSlope));
                        menuEntries.Add(new RoadOption(SCS900Strings.Item_DefineTieSlope, StakeRoadDiscoverOp.DefineCustomTieSlope));
                    }
                    // The last entry is station selection under fixed interval, so the tie-slope
                    // list holds two or three entries.
                    menuEntries.Add(new RoadOption(SCS900Strings.Menu_Station_Selection, StakeRoadDiscoverOp.StationOffsetFeatureSelection));
                }
                else
                {
                    if (Enumerable.Count(section.GetSlopes(1u)) > 0)
                    {
                        menuEntries.Add(new RoadOption(SCS900Strings.Item_Road_TieSlope, StakeRoadDiscoverOp.RoadFeatureSelection));
                        infoText.StaticText = SCS900Strings.Err_SelectedTieSlopeNotFound;
                    }
                    else
                    {
                        // in M31 requirement, offering Outer segment as custom tie is prior to user defined tie selection
                        menuEntries.Add(new RoadOption(SCS900Strings.Item_UseOuterSegment, StakeRoadDiscoverOp.OuterSegmentAsTieSlope));
                        menuEntries.Add(new RoadOption(SCS900Strings.Item_DefineTieSlope, StakeRoadDiscoverOp.DefineCustomTieSlope));
                    }
                    // Without fixed interval the last entry is the ignore-design option instead of
                    // station selection.
                    menuEntries.Add(new RoadOption(SCS900Strings.Menu_Ignore, StakeRoadDiscoverOp.RoadIgnoreDesignUseExistingFeature));
                }



                // The saved option is stored as an int and cast back. The loop selects the
                // matching entry; if none matches, SelectedIndex stays at the control's default.
                // Example: with no slopes and no fixed interval, the entries are
                // [OuterSegmentAsTieSlope, DefineCustomTieSlope,
                // RoadIgnoreDesignUseExistingFeature], and a saved DefineCustomTieSlope selects
                // index 1.
                StakeRoadDiscoverOp preOption = (StakeRoadDiscoverOp)WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue;

                for (int j = 0; j < menuEntries.Count; j++)
                {
                    radioBtn.AddRadioButton(menuEntries[j]);
                    if(menuEntries[j].Option == preOption) radioBtn.SelectedIndex = j;
                };
                panel.AddControl(radioBtn);
                return true;
            }
            else
            {
                // Any other target type gets a fixed pair: station/offset selection first, then
                // ignore, with a message about a road surface lacking elevation.
                menuEntries.Add(new RoadOption(SCS900Strings.Menu_StationOffset_Selection, StakeRoadDiscoverOp.StationOffsetFeatureSelection));
                panel.AddControl(CreateInfoTextControl(SCS900Strings.Err_RoadSurfaceNoElevation));
                menuEntries.Add(new RoadOption(SCS900Strings.Menu_Ignore, StakeRoadDiscoverOp.RoadIgnoreDesignUseExistingFeature));
                

                StakeRoadDiscoverOp preOption = (StakeRoadDiscoverOp)WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue;
                radioBtn.AddRadioButton(menuEntries[0]);
                radioBtn.AddRadioButton(menuEntries[1]);
                // Only a saved ignore option selects index 1; every other saved value selects
                // index 0.
                radioBtn.SelectedIndex = (preOption == StakeRoadDiscoverOp.RoadIgnoreDesignUseExistingFeature) ? 1 : 0;
                
                panel.AddControl(radioBtn);
                return true;
            }
        }

        /// <summary>
        /// Looks up the entry through radioBtn.SelectedIndex rather than the event argument.
        /// </summary>
        protected void OnRadioClick(int i)
        {
            // Ignoring the design makes this the final step, so the action button reads Finish
            // instead of Next; the panel is refreshed so the new label shows.
            if (menuEntries[radioBtn.SelectedIndex].Option == StakeRoadDiscoverOp.RoadIgnoreDesignUseExistingFeature)
            {
                // ignore design use existing feature means this is the final task in this workflow.
                SetActionButtonText(SCS900Strings.Btn_Finish);
            }
            else
            {
                SetActionButtonText(SCS900Strings.Btn_Next);
            }
            RefreshPanelDisplay();
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            
            errorMsg = null;

            // Same unboxing cast as in OnCreatePanel; the type decides which checks and flags
            // apply below.
            StakeRoadObjType objType = (StakeRoadObjType)(object)Args.GetData(DataKey.StakeoutTargetType_CHAR);

            // fetch option result from task panel
            StakeRoadDiscoverOp resultOption = menuEntries[radioBtn.SelectedIndex].Option;

            // The node check applies only when a tie-slope target uses the outer segment; if the
            // section is missing, the check is skipped and validation goes on.
            if ((StakeRoadDiscoverOp.OuterSegmentAsTieSlope == resultOption) && (StakeRoadObjType.TieSlope == objType))
            {
                IGCXSection section = GetData(DataKey.RoadSurfaceCrossSection_CHAR) as IGCXSection;
                if (section != null)
                {
                    // Points are summed over every polyline returned for 2u. For example, two
                    // polylines of 2 points each give 4 and pass, while a total of 3 fails with
                    // Err_NotEnoughNodesToMakeOuterSegTie.
                    int pointcount = 0;

                    // the outer segment needs at least 4 nodes to be used as tie slope
                    foreach (IGCPolyline customTie in section.GetPolylines(2u))
                    {
                        pointcount += customTie.PointCount;
                    }
           
                    if(pointcount < 4)
                    {
                        errorMsg = SCS900Strings.Err_NotEnoughNodesToMakeOuterSegTie;
                        return false;
                    }

                }
            }
            // The task path is set to StationOffsetFeatureSelection whatever option was picked.
            // The chosen option is then saved as an int, so the next panel build can preselect it.
            SetData(DataKey.RoadSelectionTaskPath_CHAR, RoadSelectionTaskPath.StationOffsetFeatureSelection);
            SetIntParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, (int)resultOption);
            // Tie flags change only for tie-slope targets. Outer segment and custom tie each set
            // their own flag and clear the other, and the ignore option leaves both as they were.
            // Any other option clears both.
            if (StakeRoadObjType.TieSlope == objType)
            {
                switch(resultOption)
                {
                    case StakeRoadDiscoverOp.OuterSegmentAsTieSlope:
                        SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie, true);
                        SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDefinedCustomTie, false);
                        break;
                    case StakeRoadDiscoverOp.DefineCustomTieSlope:
                        SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDefinedCustomTie, true);
                        SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie, false);
                        break;
                    case StakeRoadDiscoverOp.RoadIgnoreDesignUseExistingFeature:
                        break;
                    default:
                        SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDefinedCustomTie, false);
                        SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie, false);
                        break;
                }
            }
            return true;

        }

        // internal class start from menu selection
        internal class RoadOption : INLFormattableSmartString
        {
            /// <summary>
            /// A menu entry: the radio group shows Label, and Option is the value that OnRadioClick
            /// and OnValidateData read back. Option is read-only once constructed, while Label is a
            /// public field that can be reassigned.
            /// </summary>
            readonly StakeRoadDiscoverOp m_option;
            public NLSmartString Label;

            public RoadOption(NLSmartString lb, StakeRoadDiscoverOp op)
            {
                Label = lb;
                m_option = op;
            }

            /// <summary>
            /// An explicit interface implementation, reachable only through an
            /// INLFormattableSmartString reference; it returns the same label that ToString
            /// formats.
            /// </summary>
            NLSmartString INLFormattableSmartString.ToSmartString()
            {
                return Label;
            }

            public override string ToString()
            {
                return Label.ToString();
            }

            public StakeRoadDiscoverOp Option { get { return m_option; } }
        } // internal class end here

        /// <summary>
        /// No work is done here; the choice and parameters were already stored in OnValidateData.
        /// </summary>
        protected override bool OnAction()
        {
            return true;
        } // Task OnAction end here
    
    
    } // Task Class end here

} // namespace end here
