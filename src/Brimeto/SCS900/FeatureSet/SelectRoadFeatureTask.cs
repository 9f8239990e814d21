/*
 * Lets the user pick a road feature on the cross section at a chosen station, using one of three
 * methods: design, custom and custom segment. OnInit reads the alignment and station from the
 * workflow args, finds the stored cross section whose station matches, and rebuilds the stored
 * feature model against it. Three top rows hold the method drop-down, the point and segment
 * picking buttons, and an offset row that appears only when ValidateSelectColors allows it. Map
 * clicks, the left and right keys and the point list change the selection inside the feature
 * model, and each change redraws through UpdateXSectionObjects. OnAction writes the chosen feature
 * back to the args; with the UI hidden, ValidateSelectionOnHideUI rebuilds it from the stored args
 * instead.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Command;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Brimeto.SCS900.FeatureSet
{
	/// <summary>
	/// Task state lives in the cross section, the current feature model, the chosen method and the
	/// current selection type; the handlers below keep these four in step with the controls.
	/// </summary>
	public class SelectRoadFeatureTask : BasicSelectRoadTask
	{

	    /// <summary>
	    /// Station read in OnInit from RoadSelectedStation; cross sections are accepted only when
	    /// their station matches it within NLMath's zero-station tolerance.
	    /// </summary>
	    double _selectedStation;
		/// <summary>
		/// Alignment from RoadReferenceData; it is dereferenced in OnInit only after a cross
		/// section and a feature method have both been found.
		/// </summary>
		IGCAlignment _alignment;
		#region StakeRoadTaskControl
		/// <summary>
		/// Backing field for RoadXSectionFeatureMethod; GetCurrentRoadFeatureMethod writes it
		/// directly so that it can keep a rebuilt model, which the property setter would throw
		/// away.
		/// </summary>
		StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod _methodRoadXSectionFeatureMethod;
        /// <summary>
        /// Which part the user is picking (none, start point, end point or segment); it is passed
        /// to the model on map clicks, key presses and point-list picks.
        /// </summary>
        SelectionRoadObjType _selectionRoadObjType;
		/// <summary>
		/// Result of ValidateSelectColors cached when the third top row was last built; handlers
		/// compare it with a fresh result to decide whether the rows must be rebuilt.
		/// </summary>
		bool _selectColors;

		#endregion
		#region Control Members
		IGCStaticTextControl _lblInformation;								//Task control
		IGCEditableTextControl _txtSegmentVerticalOffset;					//Task control

		IGCStickyBitmapButtonControl _btnStartPoint;						//Task control
		IGCStickyBitmapButtonControl _btnEndPoint;						//Task control
		IGCStickyBitmapButtonControl _btnSegment;						//Task control

		IGCBitmapButtonControl _btnPointList;								//Tasl Control
		IGCBitmapButtonControl _btnOffset;								//Task Control
		IGCBitmapButtonControl _btnGradeOffset;							//Task Control

		IGCDropDownMenuControl _ddlSelectStakeMethod;					//Task Control
		IGCDropDownMenuControl _ddlOffsetType;									//Task Control
		#endregion
		#region Private Members
        /// <summary>
        /// Set by GetZeroOffsetCrossSection and replaced by a grade-offset section in
        /// RefreshCrossSectionButtonClick; every feature model is built against it.
        /// </summary>
        public IGCXSection CrossSection { get; private set; }

        BaseRoadStakeFeatureObjModel RoadStakeFeature
        {
            get
            {
                return _featureModel;
            }
            set
            {
                _featureModel = value;
            }
		}

        BaseRoadStakeFeatureObjModel _featureModel;

		/// <summary>
		/// Setting this property discards the current model and creates an empty one of the
		/// matching kind, so any selection made so far is lost.
		/// </summary>
		public StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod RoadXSectionFeatureMethod
		{
			get
			{
				return _methodRoadXSectionFeatureMethod;
			}
			private set
			{
				_methodRoadXSectionFeatureMethod = value;
                ResetHelper();
				// The switch has no default, so any other enum value leaves RoadStakeFeature null
				// after ResetHelper.
				switch (_methodRoadXSectionFeatureMethod)
				{
					case StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.DESIGN:
						RoadStakeFeature = new DesignRoadStakeFeatureObjModel(CrossSection);
						break;
					case StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.CUSTOM:
						RoadStakeFeature = new CustomRoadStakeFeatureObjModel(CrossSection);
						break;
					case StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.CUSTOMSEGMENT:
						RoadStakeFeature = new CustomSegmentRoadStakeFeatureObjModel(CrossSection);
						break;
				}
			}
		}
		#endregion

        /// <summary>
        /// Clears the current stake road feature model
        /// </summary>
        void ResetHelper()
        {
            RoadStakeFeature = null;
        }


        /// <summary>
		/// Takes the cross section or its template that lies at the selected station
		/// </summary>
		/// <returns></returns>
		bool GetZeroOffsetCrossSection()
		{

            // The current cross section is preferred; the template is tried only when the current
            // one is missing or sits at another station. Example: selected station 100.0, current
            // section at 120.0, template at 100.0, so the template is used.
            IGCXSection currentSection = GetData(StakeoutRoadSettingWorkflowArgs.CrossSection) as IGCXSection;
            if (currentSection != null && NLMath.IsZeroStationDistance(_selectedStation - currentSection.Station))
            {
                CrossSection = currentSection;
                return true;
            }

            IGCXSection tmpSection = GetData(StakeoutRoadSettingWorkflowArgs.CrossSectionTemplate) as IGCXSection;

            // When neither section matches, CrossSection keeps its old value and the method
            // returns false, which makes OnInit skip reading the feature method.
            if (tmpSection == null || !NLMath.IsZeroStationDistance(_selectedStation - tmpSection.Station))
            {
                return false;
            }

            CrossSection = tmpSection;
            return true;
	    }

        /// <summary>
		/// Check the feature method of the current feature object (if any) and update the XSectionFeatureMethod accordingly
		/// </summary>
		bool GetCurrentRoadFeatureMethod()
		{
		    // Cleared first so that a stale model never survives when no stored feature is found.
		    RoadStakeFeature = null;
		    // The stored feature must derive from BaseRoadStakeFeatureObjModel, or this cast
		    // throws; a null entry passes through as null.
		    var roadFeature = (BaseRoadStakeFeatureObjModel) (Args.GetData(StakeoutRoadSettingWorkflowArgs.RoadStakeFeature) as IStakeoutRoadFeatureModel);
	        if (roadFeature != null)
	        {
	            // Rebuilds the stored feature against the current cross section so that its
	            // earlier picks carry over to this station.
	            var newFeature = roadFeature.CreateNewStakeoutRoadModel(CrossSection) as BaseRoadStakeFeatureObjModel;
	            if (newFeature != null)
	            {
	                RoadStakeFeature = newFeature;
	                if (newFeature.GetType() == typeof (DesignRoadStakeFeatureObjModel))
	                {
	                    // The backing field is written here rather than the property, because the
	                    // setter would replace newFeature with an empty model.
	                    _methodRoadXSectionFeatureMethod = StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.DESIGN;
	                }
	                else if (newFeature.GetType() == typeof (CustomRoadStakeFeatureObjModel))
	                {
	                    _methodRoadXSectionFeatureMethod = StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.CUSTOM;
	                }
	                else
	                {
	                    // Any model type other than the two named above is treated as custom
	                    // segment.
	                    _methodRoadXSectionFeatureMethod = StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.CUSTOMSEGMENT;
	                }
	            }
	            else if (roadFeature.GetType() == typeof (DesignRoadStakeFeatureObjModel))
	            {
	                RoadXSectionFeatureMethod = StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.DESIGN;
	            }
	            else if (roadFeature.GetType() == typeof (CustomRoadStakeFeatureObjModel))
	            {
	                RoadXSectionFeatureMethod = StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.CUSTOM;
	            }
	            else
	            {
	                RoadXSectionFeatureMethod = StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.CUSTOMSEGMENT;
	            }
	        }
	        else
	        {
	          // With no stored feature the task starts in design mode.
	          RoadXSectionFeatureMethod = StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.DESIGN;
	        }

	      return true;
	    }

		#region Control Event Interfaces
		private void DropDownMenu1SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Indexes follow the AddItem order in OnUpdateFirstTopControl: 0 design, 1 custom, 2
			// custom segment. Design has no point buttons, so its selection type is none; the
			// other two begin by picking the start point.
			switch (_ddlSelectStakeMethod.SelectedIndex)
			{
				case 0:
					RoadXSectionFeatureMethod = StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.DESIGN;
					SetSelectionObject(SelectionRoadObjType.SRSPOINT_NONE);
					break;

				case 1:
					RoadXSectionFeatureMethod = StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.CUSTOM;
					SetSelectionObject(SelectionRoadObjType.SRSPOINT_START_POINT);
					break;

				case 2:
					RoadXSectionFeatureMethod = StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.CUSTOMSEGMENT;
					SetSelectionObject(SelectionRoadObjType.SRSPOINT_START_POINT);
					break;
			}

			//update XSectionFeatureMethod drop down and XSectionFeature
            UpdateTopControls(TopControlType.TOPCONTROL_TYPE_LEFT, TopControlType.TOPCONTROL_TYPE_MIDDLE);

			//update cross section
			UpdateXSectionObjects();
		}

		private void DropDownMenu2SelectedIndexChanged(object sender, System.EventArgs e)
		{
            // Index 0 is vertical and any other index is perpendicular, matching the item order
            // set in OnUpdateThirdTopControl.
            ShapeOffsetType offsetType = _ddlOffsetType.SelectedIndex == 0 ? ShapeOffsetType.OFFSET_VERTICAL : ShapeOffsetType.OFFSET_PERPENDICULAR;
			if (RoadStakeFeature != null)
			{
				RoadStakeFeature.SetSelectedSegmentOffsetType(offsetType);
			}
			UpdateXSectionObjects();
		}

		private void RefreshCrossSectionButtonClick(object sender, System.EventArgs e)
		{
            // The three offset parameters are captured before the workflow runs, so that only an
            // actual change leads to a new cross section.
            double old_offset = StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
            int old_offsetType = StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue;
            int old_direction = StakeoutRoadSettingWorkflowArgs.RoadOffsetDirection.IntValue;

            IWorkflow w = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_STAKE_ADD_ZEROCROSSSECTION);

            // When the workflow reports failure, for example on cancel, the cross section and the
            // selection stay as they were.
            if (!ExecuteWorkflow(w))
                return;

		    double offset = StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
		    int offsetType = StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue;
		    int offsetDirection = StakeoutRoadSettingWorkflowArgs.RoadOffsetDirection.IntValue;

            // A change in any one of the three values builds a new grade-offset section from the
            // current CrossSection, using the new subgrade offset and type.
            if (offset != old_offset || offsetType != old_offsetType || offsetDirection != old_direction)
            {
                old_offset = StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
                // Offset type 0 is vertical and any other value is perpendicular, the same mapping
                // used by the offset drop-down.
                ShapeOffsetType offsetType2 = (StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue == 0)
                    ? ShapeOffsetType.OFFSET_VERTICAL
                    : ShapeOffsetType.OFFSET_PERPENDICULAR;
                CrossSection = CrossSection.CreateGradeOffsetXSection(old_offset, offsetType2);

                IGCXSectionMap map = CurrentMapControl.Map as IGCXSectionMap;

                if (map != null)
                {
                    map.SetXSection(CrossSection);
                    // The new section is stored in the args so that later steps and
                    // ValidateSelectionOnHideUI work on it.
                    SetData(StakeoutRoadSettingWorkflowArgs.CrossSection, CrossSection);
                    if (RoadStakeFeature != null)
                    {
                        // Earlier picks belong to the previous section, so they are cleared and
                        // picking restarts at the start point before the model takes the new
                        // section.
                        RoadStakeFeature.ClearSelectedObj();
                        _selectionRoadObjType = SelectionRoadObjType.SRSPOINT_START_POINT;
                        UpdateButtonSelection();
                        RoadStakeFeature.UpdateCrossSection(CrossSection);
                        UpdateXSectionObjects();
                    }
                    ((IGCMap)map).Redraw();
                    ((IGCMap)map).ZoomFull();
                }
            }
        }

		void RefreshXSectionButtonHandler(object sender, System.EventArgs e)
		{
			IWorkflow workflow;

            // Offset editing needs a complete feature, so the handler stops here with an error
            // otherwise.
            if (RoadStakeFeature == null || !RoadStakeFeature.IsObjectValid())
			{
			    ShowErrorMessage(SCS900Strings.Err_SelectOrDefineRoadFeature);
				return;
			}

		    // The stored feature is saved, and the working model is put in its place while the
		    // offset workflow runs; the saved one is put back afterwards. When nothing was stored,
		    // the working model stays in the args.
		    var roadFeature = (BaseRoadStakeFeatureObjModel) (Args.GetData(StakeoutRoadSettingWorkflowArgs.RoadStakeFeature) as IStakeoutRoadFeatureModel);
            Args.SetData(StakeoutRoadSettingWorkflowArgs.RoadStakeFeature, RoadStakeFeature);
			workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_MAKEXSECTION_X_FROM_PARAMS);
			ExecuteWorkflow(workflow);
			if (roadFeature != null)
			{
                Args.SetData(StakeoutRoadSettingWorkflowArgs.RoadStakeFeature, roadFeature);
			}

            IGCXSectionMap map = CurrentMapControl.Map as IGCXSectionMap;

            if (map != null)
			{
				// The map is reset to CrossSection after the workflow so the redrawn feature lies
				// on the shown section.
				map.SetXSection(CrossSection);

				if (RoadStakeFeature != null)
				{
                    UpdateXSectionObjects();
				}
			}
		}

        void RefreshCrossSectionListButtonHandler(object sender, System.EventArgs e)
        {
            if (RoadStakeFeature == null)
            {
                return;
            }

            IGCPoint ptSelected = null;
            // Candidate points for the current selection type; ptSelected receives the point that
            // is already selected, so the selector can show it as preselected.
            List<IGCPoint> ptList = RoadStakeFeature.GetSelectablePointList(_selectionRoadObjType, ref ptSelected, false);

            // With no candidates there is nothing to choose, so no selector is opened.
            if (!ptList.Any())
            {
                return;
            }
            IWorkflow pWf2 = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_FIELDPOINT_SELECTOR);

            // The selector is given the cross-section plane, the candidate list and, when one
            // exists, the current point.
            pWf2.Args.SetData(SelectPointWorkflowArgs.SelectionAlignment, CrossSection.XSectionPlane);
            if (ptSelected != null)
            {
                pWf2.Args.SetData(SelectPointWorkflowArgs.SelectionPoint, ptSelected);
            }
            pWf2.Args.SetData(SelectPointWorkflowArgs.SelectionPoints, ptList);

            // The model is changed only when the selector succeeds and returns a point, so
            // cancelling keeps the earlier selection.
            if (ExecuteWorkflow(pWf2)) // if cancel, do not modify _selectionPoint if it currently exits.
            {
                IGCPoint pt = pWf2.Args.GetData(SelectPointWorkflowArgs.SelectionPoint) as IGCPoint;
                if (pt != null)
                {
                    RoadStakeFeature.SetSelectedPointFromList(pt, _selectionRoadObjType);
                }
            }

            // Redraws even when nothing changed, so the map always matches the model after the
            // selector closes.
            UpdateXSectionObjects();
        }

		/// <summary>
		/// Decides whether the offset row is shown. Custom shows it only while a segment is being
		/// picked, custom segment once both start and end points are valid, and design never.
		/// </summary>
		bool ValidateSelectColors()
		{
            switch (_methodRoadXSectionFeatureMethod)
            {
                case StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.CUSTOM:
                    return _selectionRoadObjType == SelectionRoadObjType.SRSPOINT_SEGMENT;

                case StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.CUSTOMSEGMENT:
                    if (RoadStakeFeature == null)
                    {
                        return false;
                    }
                    // The feature is cast to BaseRoadStakeObjModel to reach the per-part validity
                    // check.
                    return ((BaseRoadStakeObjModel)RoadStakeFeature).IsObjectValid(SelectionRoadObjType.SRSPOINT_START_POINT) &&
                           ((BaseRoadStakeObjModel)RoadStakeFeature).IsObjectValid(SelectionRoadObjType.SRSPOINT_END_POINT);

                default:
                    return false;
            }
		}

		void RefreshStartPointButtonClick(object sender, System.EventArgs e)
		{
			// Each of the three point-button handlers follows this pattern: set the selection
			// type, then rebuild the left and middle rows if the offset row's visibility changed,
			// or else just refresh the button states and the left row.
			SetSelectionObject(SelectionRoadObjType.SRSPOINT_START_POINT);

            if (_selectColors != ValidateSelectColors())
            {
                UpdateTopControls(TopControlType.TOPCONTROL_TYPE_LEFT, TopControlType.TOPCONTROL_TYPE_MIDDLE);
            }
            else
            {
                UpdateButtonSelection();
			    RefreshTopControls(TopControlType.TOPCONTROL_TYPE_LEFT);
            }
		}

		void RefreshEndPointButtonClick(object sender, System.EventArgs e)
		{
			SetSelectionObject(SelectionRoadObjType.SRSPOINT_END_POINT);

            if (_selectColors != ValidateSelectColors())
            {
                UpdateTopControls(TopControlType.TOPCONTROL_TYPE_LEFT, TopControlType.TOPCONTROL_TYPE_MIDDLE);
            }
            else
            {
                UpdateButtonSelection();
                RefreshTopControls(TopControlType.TOPCONTROL_TYPE_LEFT);
            }
		}

		void RefreshFeatureButtonClick(object sender, System.EventArgs e)
		{
			SetSelectionObject(SelectionRoadObjType.SRSPOINT_SEGMENT);

            if (_selectColors != ValidateSelectColors())
            {
                UpdateTopControls(TopControlType.TOPCONTROL_TYPE_LEFT, TopControlType.TOPCONTROL_TYPE_MIDDLE);
            }
            else
            {
                UpdateButtonSelection();
                RefreshTopControls(TopControlType.TOPCONTROL_TYPE_LEFT);
            }
		}

		#endregion

		/// <summary>
		/// Update api for Select Road Feature task box.  
		/// Based on the current selection type show the selected items.
		/// </summary>
		void UpdateButtonSelection()
		{
            // Mirrors _selectionRoadObjType onto the sticky buttons and the label. The null checks
            // are needed because the start and end buttons exist only for non-design methods, and
            // the segment button only for custom.
            switch (_selectionRoadObjType)
			{
				// None is the design state, in which no point buttons exist, so only the label
				// changes.
				case SelectionRoadObjType.SRSPOINT_NONE:
					_lblInformation.StaticText = SCS900Strings.Lbl_SelectFeature;
				    return;

				case SelectionRoadObjType.SRSPOINT_START_POINT:
				    _lblInformation.StaticText = SCS900Strings.Lbl_Select;
					if (_btnSegment != null) _btnSegment.Pressed = false;
					if (_btnStartPoint != null)
					{
						_btnStartPoint.Pressed = true;
						// Focus moves to the pressed button so that key input follows the current
						// selection.
						_btnStartPoint.Focus();
					}
					if (_btnEndPoint != null) _btnEndPoint.Pressed = false;
				    return;

				case SelectionRoadObjType.SRSPOINT_END_POINT:
                    _lblInformation.StaticText = SCS900Strings.Lbl_Select;
					if (_btnSegment != null) _btnSegment.Pressed = false;
					if (_btnStartPoint != null) _btnStartPoint.Pressed = false;
					if (_btnEndPoint == null)
					{
						return;
					}
					_btnEndPoint.Pressed = true;
					_btnEndPoint.Focus();

					return;

				case SelectionRoadObjType.SRSPOINT_SEGMENT:
					_lblInformation.StaticText = SCS900Strings.Lbl_Select;
					if (_btnSegment != null) _btnSegment.Pressed = true;
					if (_btnStartPoint != null) _btnStartPoint.Pressed = false;
					if (_btnEndPoint == null)
					{
						return;
					}
					_btnEndPoint.Pressed = false;
					return;

				default:
					return;
			}
		}

	    void SetSelectionObject(SelectionRoadObjType selectionRoadObjType)
		{
			_selectionRoadObjType = selectionRoadObjType;
		}

	    protected override Brimeto.SCS900.Framework.Map.eMapViewMode InitMapMode
		{
            get { return Brimeto.SCS900.Framework.Map.eMapViewMode.PLAN_VIEW; }
		}

		/// <summary>
		/// Three rows, built by OnUpdateFirstTopControl, OnUpdateSecondTopControl and
		/// OnUpdateThirdTopControl.
		/// </summary>
		protected override int NumberOfTopControls
		{
            get { return 3;}
		}

		public override NLSmartString TaskName
		{
			get
			{ 
				return SCS900Strings.Item_SelectRoadFeatureMethod_Design;
			}
		}

		protected override bool ShouldShowKeyboard
		{
			get { return false; }
		}

		protected override bool OnAction()
		{
            // With the UI hidden, no dialogs are shown and the feature is rebuilt from the args
            // instead.
            if (Args.HideUI)
            {
                if (!ValidateSelectionOnHideUI()) 
                    return false;
                return true;
            }
            else
		    {
                // A missing or incomplete feature blocks the action and shows an error.
                if (RoadStakeFeature == null || !RoadStakeFeature.IsObjectValid())
		        {
                    ShowErrorMessage(SCS900Strings.Err_SelectOrDefineRoadFeature);
                    return false;
                }
                // Only design features are checked for an offset that can be applied;
                // segMidSelected picks which of the two errors is shown.
                if (RoadStakeFeature.GetType() == typeof (DesignRoadStakeFeatureObjModel))
                {
                    bool segMidSelected = false;
                    if (((DesignRoadStakeFeatureObjModel)RoadStakeFeature).IsOffsetValid(out segMidSelected) == false)
                    {
                            if (segMidSelected)
                            { 
                                ShowErrorMessage(SCS900Strings.Err_RoadVerticalSegmentSelected);
                            }
                            else
                            {
                                ShowErrorMessage(SCS900Strings.Err_UnableToApplyRoadFeatureOffset);
                            }

                        // BeginInvoke queues the offset handler to run after this action returns,
                        // so the user is taken straight to redefining the offset instead of a
                        // nested call.
                        this._btnOffset.BeginInvoke(new EventHandler(RefreshXSectionButtonHandler));
                        return false;
                    }
                }
		    }
			
            // On success the discover option becomes SAME_OBJECT_ON_END and the chosen feature is
            // stored for the steps that follow.
            SetIntParamValue(StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, (int)StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp.SAME_OBJECT_ON_END);

			Args.SetData(StakeoutRoadSettingWorkflowArgs.RoadStakeFeature, RoadStakeFeature);

			return true;
		}

		#region TopControlSegment

		protected override void OnInit()
		{
            // Order matters: the station must be read before GetZeroOffsetCrossSection, and
            // CrossSection must be set before GetCurrentRoadFeatureMethod rebuilds the model
            // against it. Because of short-circuiting, the method is read only when a matching
            // section exists.
            _alignment = Args.GetData(StakeoutRoadSettingWorkflowArgs.RoadReferenceData) as IGCAlignment;
            _selectedStation = StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue;
            _selectionRoadObjType = SelectionRoadObjType.SRSPOINT_NONE;
            if (GetZeroOffsetCrossSection() && GetCurrentRoadFeatureMethod())
            {
                NLLocation loc;
                double offset;
                _alignment.GetOffsetLoc(new StationPoint(null, _selectedStation), 0, out loc, out offset);
            }
        }


        protected override void OnCancel()
		{
		}

		protected override void OnDestroy()
		{
            // Releasing the control references makes the next top-row update create the controls,
            // and attach their handlers, again.
            _lblInformation = null;
            _txtSegmentVerticalOffset = null;
            _btnStartPoint = null;
            _btnEndPoint = null;
            _btnSegment = null;
            _btnPointList = null;
            _btnOffset = null;
            _btnGradeOffset = null;
            _ddlSelectStakeMethod = null;
            _ddlOffsetType = null;

		}

		protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
		{
			// The drop-down is created and wired once and then reused on every rebuild, so its
			// handler is never attached twice.
			if (_ddlSelectStakeMethod == null)
			{
				_ddlSelectStakeMethod = UIFactory.CreateDropDownMenuControl();
			    _ddlSelectStakeMethod.AddItem(SCS900Strings.Item_SelectRoadFeatureMethod_Design);
			    _ddlSelectStakeMethod.AddItem(SCS900Strings.Item_SelectRoadFeatureMethod_Custom);
			    _ddlSelectStakeMethod.AddItem(SCS900Strings.Item_SelectRoadFeatureMethod_Segmt);
			    _ddlSelectStakeMethod.TextDisplayPositionType = TextDisplayPositionType.DISPLAYNONE;
			    _ddlSelectStakeMethod.OnSelectedItemChanged += DropDownMenu1SelectedIndexChanged;
			}

		    // The enum is cast to an item index, which relies on DESIGN, CUSTOM and CUSTOMSEGMENT
		    // mapping to 0, 1 and 2 in the order added above.
		    _ddlSelectStakeMethod.SelectedIndex = (int)RoadXSectionFeatureMethod;
						
			topControl.AddLeftControl(_ddlSelectStakeMethod);
			
            if (_btnOffset == null)
            {
                _btnOffset = UIFactory.CreateBitmapButtonControl(Brimeto.SCS900.UI.UIBitmapButton.OFFSET);
                _btnOffset.Click += RefreshXSectionButtonHandler;
            }
			
            if (_btnGradeOffset == null)
			{
				_btnGradeOffset = UIFactory.CreateBitmapButtonControl(Brimeto.SCS900.UI.UIBitmapButton.RING);
				_btnGradeOffset.Click += RefreshCrossSectionButtonClick;
			}
			// The grade-offset and offset buttons are created once and re-added on each rebuild,
			// like the drop-down.
			topControl.AddRightControl(_btnGradeOffset);
			topControl.AddRightControl(_btnOffset);
		}

		protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
		{
			if (_lblInformation == null)
			{
				_lblInformation = UIFactory.CreateStaticTextControl();
				_lblInformation.HasBorder = false;
				_lblInformation.TextColor = System.Drawing.Color.Black;
			}
			topControl.AddLeftControl(_lblInformation);

			// The point-list button is left out only for custom while a segment is being picked.
			if (!(RoadXSectionFeatureMethod == StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.CUSTOM &&
			      _selectionRoadObjType == SelectionRoadObjType.SRSPOINT_SEGMENT))
			{
				if (_btnPointList == null)
				{
					_btnPointList = UIFactory.CreatePointListButtonControl();
					_btnPointList.Click += RefreshCrossSectionListButtonHandler;
					_btnPointList.HasBorder = false;
				}
				topControl.AddRightControl(_btnPointList);
			}

			// The segment button exists only for custom; the start and end buttons below are shown
			// for both custom methods.
			if (RoadXSectionFeatureMethod == StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.CUSTOM)
			{
				if (_btnSegment == null)
				{
                    _btnSegment = UIFactory.CreateRoadCustomFeatureSelectSegmentButton();
					_btnSegment.Click += RefreshFeatureButtonClick;
					_btnSegment.HasBorder = false;
				}
				topControl.AddRightControl(_btnSegment);
			}

		    if (RoadXSectionFeatureMethod != StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.DESIGN)
			{
				if (_btnEndPoint == null)
				{
                    _btnEndPoint = UIFactory.CreateRoadCustomFeatureEndPointButton();
					_btnEndPoint.Click += RefreshEndPointButtonClick;
					_btnEndPoint.HasBorder = false;
				}
				topControl.AddRightControl(_btnEndPoint);

				if (_btnStartPoint == null)
				{
                    _btnStartPoint = UIFactory.CreateRoadCustomFeatureStartPointButton();
					_btnStartPoint.Click += RefreshStartPointButtonClick;
					_btnStartPoint.HasBorder = false;
					// The selection type is set to start point only when the start button is first
					// created, so the first switch away from design begins with start-point
					// picking.
					SetSelectionObject(SelectionRoadObjType.SRSPOINT_START_POINT);
				}

			    topControl.AddRightControl(_btnStartPoint);
			}

			// Called last so that the buttons just added reflect the current selection type.
			UpdateButtonSelection();
		}

		protected override void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
		{
            // The result is cached so that later handlers can tell whether this row needs
            // rebuilding; when it is false the row stays empty.
            _selectColors = ValidateSelectColors();

			if (!_selectColors)
			{
				return;
			}

			if (_ddlOffsetType == null)
			{
				_ddlOffsetType = UIFactory.CreateDropDownMenuControl();
                _ddlOffsetType.AddItem(SCS900Strings.Lbl_VerticalOffset);
                _ddlOffsetType.AddItem(SCS900Strings.Lbl_PerpendicularOffset);
				// A new drop-down defaults to vertical, then is overwritten by the model's
				// CustomSegmentOffsetType, cast to an index in the same 0 vertical, 1
				// perpendicular order.
				_ddlOffsetType.SelectedIndex = 0;
				_ddlOffsetType.TextDisplayPositionType = TextDisplayPositionType.DISPLAYNONE;
				_ddlOffsetType.OnSelectedItemChanged += DropDownMenu2SelectedIndexChanged;
			}

			if (RoadStakeFeature != null)
			{
				if (RoadStakeFeature as BaseCustomRoadStakeFeatureObjModel != null)
				{
                    // Only custom-based models carry a segment offset type; a design model leaves
                    // the drop-down unchanged.
                    _ddlOffsetType.SelectedIndex = (int)((BaseCustomRoadStakeFeatureObjModel)RoadStakeFeature).CustomSegmentOffsetType;
				}
			}

			topControl.AddLeftControl(_ddlOffsetType);

			if (_txtSegmentVerticalOffset == null)
            {
                _txtSegmentVerticalOffset = UIFactory.CreateEditableTextControl(true);
				_txtSegmentVerticalOffset.LeftAlignBox = true;
				double defaultValue = 0;
                // A new text box starts at zero and is overwritten below when the model holds a
                // segment offset.
                _txtSegmentVerticalOffset.ValueText = (NLSmartString)NLSmartString.FromFixedText(defaultValue.ToString());
            }

            if (RoadStakeFeature != null)
            {
                if (RoadStakeFeature as BaseCustomRoadStakeFeatureObjModel != null)
                {
                    double offset = ((BaseCustomRoadStakeFeatureObjModel)RoadStakeFeature).CustomSegmentOffset;
                    // The offset is formatted with the RoadSelectedVOffset formatter.
                    _txtSegmentVerticalOffset.ValueText = StakeoutRoadSettingWorkflowArgs.RoadSelectedVOffset.Formatter.ToString(offset);
                }
            }
			topControl.AddRightControl(_txtSegmentVerticalOffset);
		}

		protected override void OnUpdateXSectionObjects(IMapTemporaryDB mapTempDB)
		{
            if (RoadStakeFeature != null)
            {
                // The model supplies the map objects for the current selection, and they are added
                // to the temporary map database for drawing.
                var segment = RoadStakeFeature.GetXSectionMapObjects(null, CurrentUIFactory, true);

                foreach (var mapObject in segment)
                {
                    mapTempDB.AddTempObject(mapObject);
                }
            }
		}

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;

            // The text is read only while the offset row is shown. SetParamValue parses it into
            // RoadSegmentVOffset, the box is rewritten with its unit, and the numeric value is
            // handed to the model. Example: the user types 0.25, and the model's segment offset
            // becomes 0.25.
            if (_selectColors)
            {
                SetParamValue(StakeoutRoadSettingWorkflowArgs.RoadSegmentVOffset, _txtSegmentVerticalOffset.ValueText);
                _txtSegmentVerticalOffset.ValueText = StakeoutRoadSettingWorkflowArgs.RoadSegmentVOffset.ValueWithUnit;

                if (RoadStakeFeature != null)
                {
                    double offset = StakeoutRoadSettingWorkflowArgs.RoadSegmentVOffset.DoubleValue;
                    RoadStakeFeature.SetSelectedSegmentOffset(offset);
                }

                UpdateXSectionObjects();
            }

            // This method never sets errorMsg and always returns true.
            return true;
        }

		protected override void OnInitMap(IGCMap map)
		{
             IGCXSectionMap xSectionMap = map as IGCXSectionMap;

		    // Only cross-section maps are set up here; any other map is left as it is.
		    if (xSectionMap == null)
		    { 
		        return;
            }

            xSectionMap.SetXSection(CrossSection);

		    if (RoadStakeFeature != null)
		    {
                UpdateXSectionObjects();
		    }

            // The map is given an invalid location and an invalid value for its current position.
            CurrentMapControl.Map.SetCurrentLocation(NLLocation.GetInvalidLoc(), NLMath.doubleInvalid);

            // With no cross section the extents stay empty, so the zoom below is skipped.
            NLExtents extents = new NLExtents();
            if (CrossSection != null)
            {
                extents = CrossSection.GetXSectionExtent();
            }

		    extents.AdjustBorder(0.125);

		    // Zooms to the section's extents after the border adjustment.
		    if (!extents.IsEmpty())
		    {
				CurrentMapControl.Map.ZoomRect(extents);
		    }
		}

		protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
		{
			// Clicks are ignored until a model exists.
			if (RoadStakeFeature == null)
			{
				return;
			}

			// The pick tolerance is 20 device units converted to view distance, or 25 when the
			// application's platform internal name matches the decoded string.
			if (XorStringDecoder.Decode("", 63429) != Brimeto.SCS900.Data.DataManagement.GCDocumentManager.Instance.Application.PlatformInternalName)
			{
                ((BaseRoadStakeObjModel)RoadStakeFeature).SelectObjectOnNewMousePosition(loc, _selectionRoadObjType, CurrentMapControl.DeviceDistanceToView(20));
			}
			else
			{
                ((BaseRoadStakeObjModel)RoadStakeFeature).SelectObjectOnNewMousePosition(loc, _selectionRoadObjType, CurrentMapControl.DeviceDistanceToView(25));
			}

			StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod method = this._methodRoadXSectionFeatureMethod;
			// Picking moves forward on its own. On a custom or custom-segment model, picking the
			// start point while no end point exists queues the end-point handler. On a custom
			// model that has both points but no segment, the segment handler is queued; this check
			// runs after end-point picks too.
			if (method != StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.DESIGN &&
			    (_selectionRoadObjType == SelectionRoadObjType.SRSPOINT_START_POINT || _selectionRoadObjType == SelectionRoadObjType.SRSPOINT_END_POINT))
			{
				BaseCustomRoadStakeFeatureObjModel custom = this.RoadStakeFeature as BaseCustomRoadStakeFeatureObjModel;
				if (custom != null)
				{
					if (_selectionRoadObjType == SelectionRoadObjType.SRSPOINT_START_POINT)
					{
						if (custom.CustomStartPoint != null && custom.CustomEndPoint == null)
						{
							((IGCUIControl)CurrentMapControl).BeginInvoke(new EventHandler(this.RefreshEndPointButtonClick));
						}
					}
					CustomRoadStakeFeatureObjModel custom2 = this.RoadStakeFeature as CustomRoadStakeFeatureObjModel;
					if (custom2 != null && custom2.CustomStartPoint != null && custom2.CustomEndPoint != null &&
                        custom2.CustomSegment == null)
					{
						((IGCUIControl)CurrentMapControl).BeginInvoke(new EventHandler(this.RefreshFeatureButtonClick));
					}
				}
			}
            // When the offset row's visibility differs from the cached value, the middle row is
            // rebuilt before the redraw.
            if (_selectColors != ValidateSelectColors())
            {
                UpdateTopControls(TopControlType.TOPCONTROL_TYPE_MIDDLE);
            }
            UpdateXSectionObjects();

			// Marked handled so the click is not processed any further.
			handled = true;
		}

		protected override void OnKeyPlus(KeyEventArgs e)
		{
			// Plus behaves like the right key and minus like the left key.
			OnRightButton(e);
		}

		protected override void OnKeyMinus(KeyEventArgs e)
		{
			OnLeftButton(e);
		}

		protected override void OnLeftButton(KeyEventArgs e)
		{
            if (RoadStakeFeature != null)
            {
                // A nonzero station orientation reverses the key direction. Example: with
                // orientation 1, the left key selects the next object and the right key the
                // previous one.
                if (StakeoutRoadSettingWorkflowArgs.RoadStationOrientation.IntValue != 0)
                {
                    ((BaseRoadStakeObjModel)RoadStakeFeature).SelectNextObject(_selectionRoadObjType);
                }
                else
                {
                    ((BaseRoadStakeObjModel)RoadStakeFeature).SelectPreviousObject(_selectionRoadObjType);
                }
                UpdateXSectionObjects();
            }
			e.Handled = true;
		}

		protected override void OnRightButton(KeyEventArgs e)
		{
            if (RoadStakeFeature != null)
            {
                if (StakeoutRoadSettingWorkflowArgs.RoadStationOrientation.IntValue != 0)
                {
                    ((BaseRoadStakeObjModel)RoadStakeFeature).SelectPreviousObject(_selectionRoadObjType);
                }
                else
                {
                    ((BaseRoadStakeObjModel)RoadStakeFeature).SelectNextObject(_selectionRoadObjType);
                }

                UpdateXSectionObjects();
            }
			e.Handled = true;
		}

		#endregion

        /// <summary>
        /// Requires both a stored cross section and a stored feature, and rebuilds the feature
        /// against that section. A failed rebuild succeeds only when the discover option is NONE. A
        /// successful rebuild replaces the stored feature in the args, so calling this changes
        /// state.
        /// </summary>
        protected override bool ValidateSelectionOnHideUI()
        {
            IGCXSection crossSection = GetData(StakeoutRoadSettingWorkflowArgs.CrossSection) as IGCXSection;

            if (crossSection == null)
            {
                return false;
            }

            var roadFeature = Args.GetData(StakeoutRoadSettingWorkflowArgs.RoadStakeFeature) as IStakeoutRoadFeatureModel;

            if (roadFeature == null)
            {
                return false;
            }

            IStakeoutRoadFeatureModel newFeatureModel = roadFeature.CreateNewStakeoutRoadModel(crossSection) as IStakeoutRoadFeatureModel;

            var op = (StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp)StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue;

            if (newFeatureModel == null)
            {
                return op == StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp.NONE;
            }

            // The stored feature must derive from BaseRoadStakeFeatureObjModel for this cast to
            // succeed.
            var baseFeature = (BaseRoadStakeFeatureObjModel)roadFeature;
            // When the stored feature had an offset object that the rebuild did not recreate,
            // RoadFeatureOffsetMissing is flagged rather than the selection being rejected.
            if (baseFeature.OffsetObj != null && !baseFeature.WasOffsetCreated(newFeatureModel))
            {
                SetBoolParamValue(StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing, true);
            }
            // A discover option of NONE is raised to SAME_OBJECT_ON_END once the rebuild succeeds,
            // the same option OnAction sets.
            if (op == StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp.NONE)
            {
                SetIntParamValue(StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, (int) StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp.SAME_OBJECT_ON_END);
            }

            Args.SetData(StakeoutRoadSettingWorkflowArgs.RoadStakeFeature, newFeatureModel);
            return true;

        }

        public bool InvalidStationSelection()
        {
            // RoadObjType must hold a boxed StakeRoadObjType, because unboxing null or another
            // type throws.
            StakeoutRoadSettingWorkflowArgs.StakeRoadObjType type = (StakeoutRoadSettingWorkflowArgs.StakeRoadObjType)Args.GetData(StakeoutRoadSettingWorkflowArgs.RoadObjType);

            if (type != StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.STAKE)
            {
                return false;
            }

            // True means the stored selection could not be rebuilt for this station. This call
            // also updates the args when rebuilding succeeds.
            bool retValue = !ValidateSelectionOnHideUI();

            if (retValue && !Args.HideUI && !StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue)
            {
                // With the UI visible and without fixed intervals, STATION_SELECT is recorded
                // under the decoded key so that station selection is the path taken next.
                SetData(XorStringDecoder.Decode("", 60877), StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.STATION_SELECT);
            }

            return retValue;
        }

        public bool ValidStationSelection()
        {
            // Both this method and InvalidStationSelection return false for non-stake object
            // types, so they are not exact opposites.
            if ((StakeoutRoadSettingWorkflowArgs.StakeRoadObjType)Args.GetData(StakeoutRoadSettingWorkflowArgs.RoadObjType) != StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.STAKE)
            {
                return false;
            }

            return ValidateSelectionOnHideUI();
        }

        /// <summary>
        /// All state is set later, in OnInit and the top-row builders; the constructor only passes
        /// the args to the base task.
        /// </summary>
        public SelectRoadFeatureTask(IWorkflowArgs args)
            : base(args)
        {
        }

	}
}
