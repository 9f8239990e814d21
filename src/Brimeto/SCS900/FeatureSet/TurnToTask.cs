/*
 * Lets the user turn a total-station instrument in one of three ways: by horizontal and vertical
 * offsets from the last stored shot, towards a chosen point, or to typed horizontal and zenith
 * angles. OnCreatePanel builds one radio group with the controls for each mode, turns each mode on
 * or off from the last shot data and the station setup, picks a default, and caches the current
 * and last-shot angles. OnValidateData stores the chosen mode and parses the text fields into the
 * public fields, and OnAction reads those stored values to drive TurnTo or TurnToLocation. The
 * arrow buttons only edit the angle text, in 5 degree steps. A horizontal-angle offset from the
 * workflow args is added for display and subtracted again before the instrument is turned.
 */
using System;

using Brimeto.Notelib;

using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.SelectObjectsHandlers;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map.MapManagement;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Map.VisualObjects;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class TurnToTask : WorkflowPanelTask
    {
        /// <summary>
        /// Marker for an unset angle or distance; it is compared with == here, while OnValidateData
        /// tests it through NLConstants.IsMissingValue.
        /// </summary>
        private const double kMissing = NLConstants.MissingValue;
        /// <summary>
        /// Angle step added or taken away by each click of an arrow button.
        /// </summary>
        private const double kdRotate5 = 0.08726646259971647; // 5 degrees in radians

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_TurnInstrumentTo; }
        }

        /// <summary>
        /// Target horizontal angle in radians. If it or m_dVA is still missing when the panel is
        /// built, both are filled from a live angle measurement. Between panel creation and
        /// OnAction it holds the value shown to the user, with m_dHAOffset already added.
        /// </summary>
        public double m_dHA = kMissing;
        public double m_dVA = kMissing;
        public double m_dHorzDist = kMissing;  //This is TURN TO HDist
        /// <summary>
        /// Vertical offset used by the turn-from-last-position mode; like m_dHorzDist it is shown
        /// when the panel is built and parsed back in OnValidateData.
        /// </summary>
        public double m_dVertDist = kMissing;
        /// <summary>
        /// Set to the starting angles when the panel is built.
        /// </summary>
        public double m_dNewHA = kMissing;
        public double m_dNewVA = kMissing;
        /// <summary>
        /// Raw angles and slope distance of the last stored shot, copied when the panel is built;
        /// the turn-from-last-position mode rebuilds a shot from them instead of reading the
        /// instrument again.
        /// </summary>
        public double m_dLastShotHA = kMissing;
        public double m_dLastShotVA = kMissing;
        public double m_dLastShotSD = kMissing;

        /// <summary>
        /// Set from the selected radio item in OnValidateData; OnAction branches on it, so it only
        /// reflects the user's choice once validation has run.
        /// </summary>
        public TurnToTargetOptions m_TurnToOption = TurnToTargetOptions.turn_to_angles;

        #region Create GUI

        /// <summary>
        /// Indexes returned by AddRadioButton; they are used to enable each option and to choose
        /// the selected one.
        /// </summary>
        protected int m_iTurnFromLastPos;
        protected int m_iTurnToPoint;
        protected int m_iTurnToAngles;

        protected IGCRadioButtonGroupControl m_RadioButtonGroup;

        protected IGCEditableTextControl m_DeltaHDistControl;
        protected IGCEditableTextControl m_DeltaVDistControl;
        protected IGCEditableTextControl m_PointNameControl;

        protected IGCButtonGroupControl m_SelectPointButton;

        #region angle controls
        protected IGCStaticTextControl m_HALabelControl;
        protected IGCBitmapButtonControl m_HAScrollLeftControl;
        protected IGCEditableTextControl m_HAControl;
        protected IGCBitmapButtonControl m_HAScrollRightControl;


        protected IGCStaticTextControl m_VALabelControl;
        protected IGCBitmapButtonControl m_VAScrollDownControl;
        protected IGCEditableTextControl m_VAControl;
        protected IGCBitmapButtonControl m_VAScrollUpControl;
        #endregion

        /// <summary>
        /// Point chosen through the select workflow. When it is null at action time, OnAction looks
        /// the point up by the typed name.
        /// </summary>
        public IGCPoint m_selectedPoint;

        /// <summary>
        /// Offset taken from the workflow args, left at zero when the args carry none. It is added
        /// to the horizontal angle for display and subtracted in OnAction, so the user works in the
        /// offset frame while the instrument gets the unshifted angle.
        /// </summary>
        public double m_dHAOffset;
        
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // The value is unboxed straight to double, so the args entry must hold a boxed double
            // when it is present.
            object haOffset = Args.GetData(TurnToTargetArgs.HAOffsetInControlPanel);
            if (haOffset != null)
            {
                m_dHAOffset = (double)haOffset;
            }

            // Lower status means a higher-priority mode: 0 is last position, 1 is point and 2 is
            // angles. Each mode that is available lowers it through Math.Min. If both the
            // last-position and point modes are available, Min(2,0)=0 and then Min(0,1)=0, so last
            // position is selected.
            int iPanelStatus = 2;

            //Radio Buttons
            m_RadioButtonGroup = UIFactory.CreateRadioButtonGroupControl();
            {
                // Each block adds one radio button and attaches the controls shown with that
                // option.
                m_iTurnFromLastPos = m_RadioButtonGroup.AddRadioButton(
                    new TurnToTargetOption(TurnToTargetOptions.turn_from_last_pos));

                m_DeltaHDistControl = UIFactory.CreateEditableTextControl(true);
                m_DeltaHDistControl.LabelText = SCS900Strings.Lbl_DeltaHDist;
                m_DeltaHDistControl.ValueWidthType = UIControlWidthType.FixedWidth;

                m_DeltaVDistControl = UIFactory.CreateEditableTextControl(true);
                m_DeltaVDistControl.LabelText = SCS900Strings.Lbl_DeltaVDist;
                m_DeltaVDistControl.ValueWidthType = UIControlWidthType.FixedWidth;

                m_RadioButtonGroup.AttachControls(m_iTurnFromLastPos, m_DeltaHDistControl, m_DeltaVDistControl);
            }

            {
                m_iTurnToPoint = m_RadioButtonGroup.AddRadioButton(
                    new TurnToTargetOption(TurnToTargetOptions.turn_to_point));

                m_SelectPointButton = UIFactory.CreateButtonGroupControl();
                // The click runs the select-points workflow and fills the point name field from
                // it.
                m_SelectPointButton.AddButton(SCS900Strings.MoreSuffixFormat(SCS900Strings.Btn_Select), delegate { m_SelectPointButton_Click(); });
                m_SelectPointButton.AutoWidth = 50;

                m_PointNameControl = UIFactory.CreateEditableTextControl();
                m_PointNameControl.AutoWidth = 50;
                m_PointNameControl.ValueWidthType = UIControlWidthType.AutoWidth;

                m_RadioButtonGroup.AttachControls(m_iTurnToPoint, m_PointNameControl, m_SelectPointButton);
            }

            //Angles
            {
                m_iTurnToAngles = m_RadioButtonGroup.AddRadioButton(
                    new TurnToTargetOption(TurnToTargetOptions.turn_to_angles));

                {
                    m_HALabelControl = UIFactory.CreateStaticTextControl();
                    m_HALabelControl.StaticTextLabel = SCS900Strings.Lbl_TsTurnToHA;
                    m_HALabelControl.AutoWidth = 30;            
                    m_HALabelControl.HasBorder = false;

                    // The left arrow uses the Down bitmap and the right arrow the Up bitmap; every
                    // arrow click goes through ClickScrollButton.
                    m_HAScrollLeftControl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Down);
                    m_HAScrollLeftControl.Click += delegate { ClickScrollButton(AngleButtonDirections.AngleButtonDirectionLeft); };
                    m_HAScrollLeftControl.HasBorder = false;
                    m_HAScrollLeftControl.AutoWidth = 8;

                    m_HAControl = UIFactory.CreateEditableTextControl(true);
                    m_HAControl.AutoWidth = 50;
                    m_HAControl.ValueWidthType = UIControlWidthType.AutoWidth;

                    m_HAScrollRightControl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Up);
                    m_HAScrollRightControl.Click += delegate { ClickScrollButton(AngleButtonDirections.AngleButtonDirectionRight); };
                    m_HAScrollRightControl.HasBorder = false;
                    m_HAScrollRightControl.AutoWidth = 8;
                }

                // Breaks the attached control list so that the zenith row sits below the
                // horizontal row.
                IGCStaticNewLineControl NewLine = UIFactory.CreateStaticNewLineControl();

                {
                    m_VALabelControl = UIFactory.CreateStaticTextControl();
                    m_VALabelControl.StaticTextLabel = SCS900Strings.Lbl_TsTurnToVA;
                    m_VALabelControl.AutoWidth = 30;                  
                    m_VALabelControl.HasBorder = false;

                    m_VAScrollDownControl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Down);
                    m_VAScrollDownControl.Click += delegate { ClickScrollButton(AngleButtonDirections.AngleButtonDirectionDown); };
                    m_VAScrollDownControl.HasBorder = false;
                    m_VAScrollDownControl.AutoWidth = 8;

                    m_VAControl = UIFactory.CreateEditableTextControl(true);
                    m_VAControl.AutoWidth = 50;
                    m_VAControl.ValueWidthType = UIControlWidthType.AutoWidth;

                    m_VAScrollUpControl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Up);
                    m_VAScrollUpControl.Click += delegate { ClickScrollButton(AngleButtonDirections.AngleButtonDirectionUp); };
                    m_VAScrollUpControl.HasBorder = false;
                    m_VAScrollUpControl.AutoWidth = 8;
                }

                m_RadioButtonGroup.AttachControls(m_iTurnToAngles,
                    m_HALabelControl,
                    m_HAScrollLeftControl,
                    m_HAControl,
                    m_HAScrollRightControl,
                    NewLine, //form the second line
                    m_VALabelControl,
                    m_VAScrollDownControl,
                    m_VAControl,
                    m_VAScrollUpControl
                    );
            }

            // The last-position mode needs a stored shot that has a distance. OnAction divides the
            // offsets by the horizontal distance computed from that shot, so angle-only shots and
            // shots with no slope distance disable it.
            if (InstrumentsInterface.TheInstruments.LastTakenShotData == null || InstrumentsInterface.TheInstruments.LastTakenShotData.m_bAngleOnly || 
                InstrumentsInterface.TheInstruments.LastTakenShotData.m_dRawSlopeDistance == kMissing)
            {
                m_RadioButtonGroup.EnableRadioButton(m_iTurnFromLastPos, false); 
            }
            else
            {
                m_RadioButtonGroup.EnableRadioButton(m_iTurnFromLastPos, true);
                iPanelStatus = Math.Min(iPanelStatus, 0);
            }

            // Turning to a point needs a valid station setup.
            if (InstrumentsInterface.TheInstruments.StationSetupValid == false)
            {
                m_RadioButtonGroup.EnableRadioButton(m_iTurnToPoint, false);
            }
            else
            {
                m_RadioButtonGroup.EnableRadioButton(m_iTurnToPoint, true);
                iPanelStatus = Math.Min(iPanelStatus, 1);
            }

            // The angles mode is always enabled and is the fallback default.
            m_RadioButtonGroup.EnableRadioButton(m_iTurnToAngles, true);

            switch (iPanelStatus)
            {
                case 0: m_RadioButtonGroup.SelectedIndex = m_iTurnFromLastPos; break;
                case 1: m_RadioButtonGroup.SelectedIndex = m_iTurnToPoint; break;
                default: m_RadioButtonGroup.SelectedIndex = m_iTurnToAngles; break;
            }

            // Values already in the public fields are kept; only a missing angle triggers a
            // measurement. The return value of MeasureAngles is not checked here, so whatever the
            // out parameters hold is used.
            if (m_dHA == kMissing || m_dVA == kMissing)
            {
                double dHA, dVA;
                IInstruments pInstruments = InstrumentsInterface.TheInstruments;
                pInstruments.MeasureAngles(out dHA, out dVA, false);

                m_dHA = dHA;
                m_dVA = dVA;
            }

            m_dNewHA = m_dHA;
            m_dNewVA = m_dVA;

            // The last-shot values are cached even when the last-position option is disabled;
            // without a shot they are reset to missing.
            if (InstrumentsInterface.TheInstruments.LastTakenShotData != null)
            {
                m_dLastShotHA = InstrumentsInterface.TheInstruments.LastTakenShotData.m_dRawAngleRight;
                m_dLastShotVA = InstrumentsInterface.TheInstruments.LastTakenShotData.m_dRawZenithAngle;
                m_dLastShotSD = InstrumentsInterface.TheInstruments.LastTakenShotData.m_dRawSlopeDistance;
            }
            else
            {
                m_dLastShotHA = kMissing;
                m_dLastShotVA = kMissing;
                m_dLastShotSD = kMissing;
            }

            m_DeltaHDistControl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.UserDistanceType).ToString(m_dHorzDist, true, true);
            m_DeltaVDistControl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.UserVerticalDistanceType).ToString(m_dVertDist, true, true);
            // The offset is written into m_dHA itself, not only into the text. This is why
            // OnAction must subtract it again.
            m_dHA = NLMath.Mod2PI(m_dHA + m_dHAOffset);
            m_HAControl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.UserAngleType).ToString(m_dHA, true, false);
            m_VAControl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.UserZenithType).ToString(m_dVA, true, false);
            // Besides the radio button, the point name field and the select button are disabled on
            // their own when there is no valid station setup.
            if (InstrumentsInterface.TheInstruments.StationSetupValid == false)
            {
                m_PointNameControl.Enabled = false;
                m_SelectPointButton.Enabled = false;
            }

            panel.AddControl(m_RadioButtonGroup);

            return true;
        }
        /// <summary>
        /// Maps an arrow to a signed step: left and up give minus 5 degrees, right and down give
        /// plus 5 degrees. Left and right change the horizontal angle and up and down change the
        /// zenith. Any other value returns with no change.
        /// </summary>
        protected void ClickScrollButton(AngleButtonDirections direction)
        {
            double rotate = 0;
            switch (direction)
            {
                case AngleButtonDirections.AngleButtonDirectionLeft: rotate = -kdRotate5; break;
                case AngleButtonDirections.AngleButtonDirectionRight: rotate = kdRotate5; break;
                case AngleButtonDirections.AngleButtonDirectionUp: rotate = -kdRotate5; break;
                case AngleButtonDirections.AngleButtonDirectionDown: rotate = kdRotate5; break;
                default:
                    return;
            }
            if (direction == AngleButtonDirections.AngleButtonDirectionLeft || direction == AngleButtonDirections.AngleButtonDirectionRight)
            {
                Scroll(rotate, 0);
            }
            else
            {
                Scroll(0, rotate);
            }
        }

        /// <summary>
        /// Works on the text in the controls rather than on the fields, so edits the user typed by
        /// hand are stepped from. A step is applied only if it is non-zero and the result stays
        /// within 0 to 2π. For example, 358° plus 5° is blocked because 358 &gt;= 360-5, and 3°
        /// minus 5° is blocked because 3 &lt;= 5. Text that does not parse is left as it is. The
        /// same 0 to 2π bound is used for the zenith.
        /// </summary>
        protected void Scroll(double dHAScroll, double dVAScroll)
        {
            double dHA = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.UserAngleType).FromString(m_HAControl.ValueText.ToString());

            if (dHA != kMissing)
            {
                if (dHAScroll != 0 && !(dHAScroll > 0 && dHA >= 2 * System.Math.PI - dHAScroll || dHAScroll < 0 && dHA <= -dHAScroll))
                {
                    dHA += dHAScroll;
                    m_HAControl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.UserAngleType).ToString(dHA, true, false);
                }
            }

            double dVA = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.UserZenithType).FromString(m_VAControl.ValueText.ToString());

            if (dVA != kMissing)
            {
                if (dVAScroll != 0 && !(dVAScroll > 0 && dVA >= 2 * System.Math.PI - dVAScroll || dVAScroll < 0 && dVA <= -dVAScroll))
                {
                    dVA += dVAScroll;
                    m_VAControl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.UserZenithType).ToString(dVA, true, false);
                }
            }
        }

        #region Finailize the Panel
        /// <summary>
        /// Adds nothing to the base class behaviour.
        /// </summary>
        protected override void OnDestroyPanel()
        {
            base.OnDestroyPanel();
        }

        /// <summary>
        /// Returns false with Err_NotAValidValue when a field needed by the chosen mode does not
        /// parse. The point mode returns true without checking whether any point was chosen;
        /// OnAction handles that case.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;

            // The cast holds because every radio button added in OnCreatePanel carries a
            // TurnToTargetOption.
            m_TurnToOption = ((TurnToTargetOption)m_RadioButtonGroup.SelectedItem).Value;
            switch (m_TurnToOption)
            {
                case TurnToTargetOptions.turn_from_last_pos:
                    {
                        // Both distances are parsed before either one is checked, so the fields
                        // are overwritten even when validation fails.
                        m_dHorzDist = Formatters.Instance.GetDoubleFormatter(
                            DoubleFormatTypes.UserDistanceType).FromString(m_DeltaHDistControl.ValueText.ToString());
                        m_dVertDist = Formatters.Instance.GetDoubleFormatter(
                            DoubleFormatTypes.UserVerticalDistanceType).FromString(m_DeltaVDistControl.ValueText.ToString());

                        if (NLConstants.IsMissingValue(m_dHorzDist))
                        {
                            errorMsg = SCS900Strings.Err_NotAValidValue;
                            return false;
                        }
                        if (NLConstants.IsMissingValue(m_dVertDist))
                        {
                            errorMsg = SCS900Strings.Err_NotAValidValue;
                            return false;
                        }
                    }

                    return true;

                case TurnToTargetOptions.turn_to_point:
                    return true;

                case TurnToTargetOptions.turn_to_angles:
                default:
                    {
                        // The parsed horizontal angle still includes m_dHAOffset; OnAction takes
                        // it off.
                        m_dHA = Formatters.Instance.GetDoubleFormatter(
                            DoubleFormatTypes.UserAngleType).FromString(m_HAControl.ValueText.ToString());
                        m_dVA = Formatters.Instance.GetDoubleFormatter(
                            DoubleFormatTypes.UserZenithType).FromString(m_VAControl.ValueText.ToString());

                        if (NLConstants.IsMissingValue(m_dHA))
                        {
                            errorMsg = SCS900Strings.Err_NotAValidValue;
                            return false;
                        }
                        if (NLConstants.IsMissingValue(m_dVA))
                        {
                            errorMsg = SCS900Strings.Err_NotAValidValue;
                            return false;
                        }
                    }

                    return true;
            }
        }

        #endregion
        #endregion

        #region workflow handlers

        /// <summary>
        /// Runs a select-objects workflow with no preset point, every point role allowed and point
        /// measuring turned off. If the workflow does not succeed, the earlier selection and name
        /// are kept.
        /// </summary>
        protected void m_SelectPointButton_Click()
        {
            IWorkflow pWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_SELECT_OBJECTS);

            bool bResult = pWorkflow.Args.SetData(WorkflowArgsParser.SelectObjectsWorkflowArgs.PointDestination, null);
            pWorkflow.Args.SetData(WorkflowArgsParser.PointFilterParser.PointRoleMask, uint.MaxValue);

            ((SelectObjectsWorkflowArgs)pWorkflow.Args).AllowPointMeasuring = false;

            if (ExecuteWorkflow(pWorkflow) == false)
                return;

            // The chosen point replaces any earlier selection, and its name is written into the
            // field that OnAction falls back on.
            m_selectedPoint = (IGCPoint)pWorkflow.Args.GetData(WorkflowArgsParser.SelectObjectsWorkflowArgs.PointDestination);
            m_PointNameControl.ValueText = NLSmartString.FromFixedText(m_selectedPoint.Name);
        }

        #endregion

        #region performing the task..

        /// <summary>
        /// Returns false only when the point mode finds no point. Every other path returns true,
        /// including a last-position turn that was skipped.
        /// </summary>
        protected override bool OnAction()
        {
            switch (m_TurnToOption)
            {
                case TurnToTargetOptions.turn_to_angles:
                    {
                        // Moves the angle back from the offset frame. For example, 10° typed with
                        // a 20° offset gives -10° before Mod2PI is applied.
                        m_dHA = NLMath.Mod2PI(m_dHA - m_dHAOffset);
                        InstrumentsInterface.TheInstruments.TurnTo(m_dHA, m_dVA, false);
                        break;
                    }
                case TurnToTargetOptions.turn_to_point:
                    {
                        // A point chosen with the select button takes precedence, even if the user
                        // later edited the name text. Otherwise the first point whose name matches
                        // the text, ignoring case, is used.
                        IGCPoint pPoint = m_selectedPoint;

                        if (pPoint == null)
                        {
                            foreach (IGCPoint pointGuess in SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents(), uint.MaxValue))
                            {
                                if (pointGuess.Name.Equals(m_PointNameControl.ValueText.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                {
                                    m_selectedPoint = pointGuess;
                                    break;
                                }
                            }
                        }

                        // A name that matches no point shows a message and leaves the instrument
                        // where it is.
                        if (m_selectedPoint == null)
                        {
                            ShowInfoMessage(SCS900Strings.Msg_UnableFindPoint);
                            return false;
                        }

                        InstrumentsInterface.TheInstruments.TurnToLocation(m_selectedPoint.Location);
                        break;
                    }
                case TurnToTargetOptions.turn_from_last_pos:
                default:
                    {
                        // Rebuilds a shot from the cached raw values so that ComputeHdVd can
                        // supply its horizontal distance, using the instrument's current DR mode.
                        TSShotData dShotData = new TSShotData();
                        dShotData.Invalidate();

                        dShotData.m_dRawAngleRight = m_dLastShotHA;
                        dShotData.m_dRawZenithAngle = m_dLastShotVA;
                        dShotData.m_dRawSlopeDistance = m_dLastShotSD;

                        dShotData.m_bIsInDRMode = InstrumentsInterface.TheInstruments.IsInDRMode;
                        dShotData.m_bValidData = true;
                        InstrumentsInterface.TheInstruments.ComputeHdVd(ref dShotData);

                        double dCurrentHA, dCurrentVA;
                        // A failed angle measurement ends this case without turning, while
                        // OnAction still reports success.
                        if (!InstrumentsInterface.TheInstruments.MeasureAngles(out dCurrentHA, out dCurrentVA, false))
                        {
                            break;
                        }

                        // Turns the sideways distance into an angle by dividing it by the
                        // horizontal distance of the shot. For example, 0.5 m at 20 m gives 0.025
                        // rad, about 1.43°.
                        double dHAOffset = m_dHorzDist / dShotData.m_dHorizontalDistance;

                        // Right = HA increase
                        if (InstrumentsInterface.TheInstruments.IsInRemoteMode())
                        {
                            // In remote mode the sign is reversed, so a positive distance lowers
                            // the horizontal angle.
                            dHAOffset = -dHAOffset;
                        }

                        double dHA = NLMath.Mod2PI(m_dLastShotHA + dHAOffset);

                        // DOWN = VA increase
                        double dVAOffset = m_dVertDist / dShotData.m_dHorizontalDistance;
                        // The vertical offset, for example 1 m at 20 m giving 0.05 rad, is added
                        // to the vertical angle obtained from the last zenith, and the result is
                        // turned back into a zenith.
                        double dVA = NLMath.Mod2PI(NLMath.ZenithFromVerticalAngle(NLMath.Mod2PI(NLMath.VerticalAngleFromZenith(m_dLastShotVA) + dVAOffset)));

                        InstrumentsInterface.TheInstruments.TurnTo(dHA, dVA, false);
                    }

                    break;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Renames the action and cancel buttons to Turn and Close.
        /// </summary>
        public TurnToTask(IWorkflowArgs args) : base(args) 
        {
            SetActionButtonText(SCS900Strings.Btn_TsTurn);
            SetCancelButtonText(SCS900Strings.Btn_Close);
        }
    }
}
