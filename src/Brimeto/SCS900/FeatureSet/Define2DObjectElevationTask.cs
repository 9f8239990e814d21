/*
 * Builds a workflow panel for choosing how a 2D object gets its elevation, and writes that choice
 * and its settings into shared workflow parameters. OnCreatePanel fills one combo box with only
 * the methods the current data supports, and attaches controls to each method that are preloaded
 * from stored parameters. When the panel is validated, OnValidateData reads the selected method
 * and writes back only that method's controls, so settings are stored there and OnAction does
 * nothing. The availability flags read with GetData come from the workflow's shared data, and the
 * owning workflow resets them on cleanup.
 */
using System;
using System.Drawing;
using Resources = Brimeto.SCS900.Resources;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Sensor;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Input;
using Brimeto.SCS900.Driver.Instrument.Impl.BrimetoInstrumentDriver;
using Brimeto.SCS900.Driver.Instrument.Impl.SpectraInstrumentDriver;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.ConfigManager;
using Brimeto.SCS900.Framework.ExceptionHandling;
using Brimeto.SCS900.Driver.GPS.Impl.BrimetoGpsDriver;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Utility;
using Brimeto.SCS900.Data.JobData;
using FeatureSet.Stakeout;
using Brimeto.SCS900.FeatureSet.CommonControls;
using FeatureSet.FeatureSetInterface;
using Brimeto.SCS900.Framework.OutputData;
using Brimeto.SCS900.Framework.OutputData.Config;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Util.LogFile;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Workflow.Impl;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;


namespace Brimeto.SCS900.FeatureSet
{
    public class Define2DObjectElevationTask : WorkflowPanelTask
    {
        public override NLSmartString TaskName { get { return Brimeto.SCS900.Resources.SCS900Strings.Task_Define2dObjectElev; } }

        /// <summary>
        /// Top-level method picker; each offered method carries the extra controls attached to its
        /// entry.
        /// </summary>
        IGCComboBoxControl m_comboElevationMethods = null;
        IGCEditableTextControl m_txtEnteredElevation = null;
        /// <summary>
        /// Surface-offset type picker and above/below picker (index 0 Above, 1 Below) for
        /// addSurfaceElevation. Like the other per-method fields here, these stay null when their
        /// method is not offered, and OnValidateData touches them only when that method is
        /// selected.
        /// </summary>
        IGCComboBoxControl m_comboElevationState = null;
        IGCComboBoxControl m_comboElevationChangeDirection = null;
        /// <summary>
        /// Holds the offset magnitude only; the direction combo carries the sign.
        /// </summary>
        IGCEditableTextControl m_txtSGElevation = null;

        /// <summary>
        /// Reference-point picker and its read-only elevation readout, both used only by
        /// useLinework.
        /// </summary>
        SelectPointControl m_selPointControl = null;
        IGCEditableTextControl m_txtPointElevation = null;

        public Define2DObjectElevationTask(IWorkflowArgs args)
            : base(args)
        {

        }

        /// <summary>
        /// Parameter holding the chosen method as its integer enum value. Because it is virtual, a
        /// derived class can change which parameter is read and stored.
        /// </summary>
        protected virtual IntParam CurrentElevationOption
        {
            get { return Brimeto.SCS900.Framework.WorkflowArgs.Define2DObjectElevationArgs.ElevationOption; }
        }

        /// <summary>
        /// Elevation typed for enterElevation, shown with its unit when the panel opens.
        /// </summary>
        protected virtual DoubleParam CurrentEnteredElevation
        {
            get { return Brimeto.SCS900.Framework.WorkflowArgs.Define2DObjectElevationArgs.EnteredElevation; }
        }

        /// <summary>
        /// Reference point name for useLinework; the point is looked up by this name when the panel
        /// is built.
        /// </summary>
        protected virtual StringParam CurrentExtractFromPointName
        {
            get { return Brimeto.SCS900.Framework.WorkflowArgs.Define2DObjectElevationArgs.ExtractFromPointName; }
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            m_comboElevationMethods = UIFactory.CreateComboBoxControl();
            m_comboElevationMethods.LabelText = Brimeto.SCS900.Resources.SCS900Strings.Lbl_DefineElevation;
            m_comboElevationMethods.WidthType = UIControlWidthType.Full;

            // Methods whose data is missing are skipped with continue, so they never get an entry
            // and cannot be preselected. If the stored option was skipped, this loop preselects
            // nothing.
            foreach (var method in Define2DObjectElevationArgs.define2DObjectElevationMethods)
            {
                if (method.Value == Define2DObjectElevationArgs.Define2DObjectElevations.addSurfaceElevation)
                {
                    // Surface offset needs an object with elevation and a loaded design surface.
                    // The flags read with GetData must hold booleans, because unboxing a missing
                    // value throws.
                    if (!(bool)GetData(Define2DObjectElevationTaskArgs.UnderlyingObjectHasElevation)
                        || SCS900ShapeObjectDB.Instance.GetDesignSurface() == null
                        || SCS900ShapeObjectDB.Instance.GetDesignSurface().HasDesignSurface() == false)
                        continue;
                }
                if (method.Value == Define2DObjectElevationArgs.Define2DObjectElevations.useSurface)
                {
                    if (!(bool)GetData(Define2DObjectElevationTaskArgs.HasActiveDesignSurface))
                        continue;
                }

                if (method.Value == Define2DObjectElevationArgs.Define2DObjectElevations.useRoadDesign)
                {
                    if (!(bool)GetData(Define2DObjectElevationTaskArgs.HasActiveDesignRoad))
                        continue;
                }
                IGCCompoundControl comboRightCtrl = null;

                // AddItem returns the entry's position, and AttachControls uses that position
                // below to bind this method's controls to its entry.
                int methodIndex = m_comboElevationMethods.AddItem(method);

                if ((int)method.Value == CurrentElevationOption.IntValue)
                    m_comboElevationMethods.SelectedIndex = methodIndex;


                // Offset settings come from the road stakeout parameters on a road design and from
                // the measurement parameters otherwise; OnValidateData writes back to the same
                // set.
                if (method.Value == Define2DObjectElevationArgs.Define2DObjectElevations.addSurfaceElevation)
                {
                    IGCStaticTextControl lblSGcoffset = UIFactory.CreateStaticTextControl();

                    m_txtSGElevation = UIFactory.CreateEditableTextControl(true);
                    m_txtSGElevation.ValueWidthType = UIControlWidthType.Percent50;

                    m_comboElevationChangeDirection = UIFactory.CreateComboBoxControl();
                    m_comboElevationChangeDirection.WidthType = UIControlWidthType.Manual;
                    m_comboElevationChangeDirection.AddItem(Brimeto.SCS900.Resources.SCS900Strings.Value_Above);
                    m_comboElevationChangeDirection.AddItem(Brimeto.SCS900.Resources.SCS900Strings.Value_Below);

                    comboRightCtrl = UIFactory.CreateCompoundControl();
                    comboRightCtrl.AddLeftControl(lblSGcoffset);
                    comboRightCtrl.AddRightControl(m_comboElevationChangeDirection);
                    comboRightCtrl.AddRightControl(m_txtSGElevation);

                    m_comboElevationState = UIFactory.CreateComboBoxControl();
                    m_comboElevationState.LabelText = Brimeto.SCS900.Resources.SCS900Strings.Lbl_SurfaceOffsetType;
                    m_comboElevationState.WidthType = UIControlWidthType.Full;

                    if (SCS900ShapeObjectDB.Instance.IsRoadDesign())
                    {
                        lblSGcoffset.StaticTextLabel = Brimeto.SCS900.Resources.SCS900Strings.Lbl_SubgradeOffset;

                        // The text shows the absolute subgrade value, and the stored direction
                        // index restores the sign through the direction combo.
                        m_txtSGElevation.ValueText = Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSubgrade.AbsoluteValueWithUnit;

                        m_comboElevationChangeDirection.SelectedIndex =
                            Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOffsetDirection.IntValue;

                        // Lists all offset types and selects the one whose value equals the stored
                        // type.
                        foreach (SurfaceOffsetTextType _sot in SurfaceOffsetTextType.SurfaceOffsetTypes)
                        {
                            m_comboElevationState.AddItem(_sot);
                            if (Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue == (int)_sot.Value)
                                m_comboElevationState.SelectedItem = _sot;
                        }
                    }
                    else
                    {
                        lblSGcoffset.StaticTextLabel = Brimeto.SCS900.Resources.SCS900Strings.Lbl_SurfaceOffset;

                        m_txtSGElevation.ValueText = Brimeto.SCS900.Framework.WorkflowArgs.MeasurementSettingWorkflowArgs.SurfaceOffset.AbsoluteValueWithUnit;
                        // The sign chooses the direction: 0.3 shows 0.3 with Above, and -0.3 shows
                        // 0.3 with Below. Zero counts as Above.
                        if (Brimeto.SCS900.Framework.WorkflowArgs.MeasurementSettingWorkflowArgs.SurfaceOffset.DoubleValue >= 0)
                        {
                            m_comboElevationChangeDirection.SelectedIndex = 0;
                        }
                        else
                        {
                            m_comboElevationChangeDirection.SelectedIndex = 1;
                        }

                        foreach (SurfaceOffsetTextType _sot in SurfaceOffsetTextType.SurfaceOffsetTypes)
                        {
                            m_comboElevationState.AddItem(_sot);
                            if (Brimeto.SCS900.Framework.WorkflowArgs.MeasurementSettingWorkflowArgs.SurfaceOffsetType.IntValue == (int)_sot.Value)
                                m_comboElevationState.SelectedItem = _sot;
                        }
                    }

                    m_comboElevationMethods.AttachControls(methodIndex, comboRightCtrl, m_comboElevationState);
                }
                else if (method.Value == Define2DObjectElevationArgs.Define2DObjectElevations.enterElevation)
                {
                    m_txtEnteredElevation = UIFactory.CreateEditableTextControl(true);

                    m_txtEnteredElevation.LabelText = Brimeto.SCS900.Resources.SCS900Strings.Lbl_Elevation;
                    m_txtEnteredElevation.ValueWidthType = UIControlWidthType.Full;


                    m_txtEnteredElevation.ValueText = CurrentEnteredElevation.ValueWithUnit;

                    m_comboElevationMethods.AttachControls(methodIndex, m_txtEnteredElevation);
                }
                else if (method.Value == Define2DObjectElevationArgs.Define2DObjectElevations.useLinework)
                {
                    // ValidlidPointByElevation makes the picker reject points without an
                    // elevation; the base cancel handler is passed to the control.
                    m_selPointControl = SelectPointControl.Create(UIFactory,
                        this, ValidlidPointByElevation, base.SendCancelEvent);

                    m_selPointControl.LabelText = Brimeto.SCS900.Resources.SCS900Strings.Lbl_ReferencePoint;
                    m_selPointControl.SelectedPoint = SCS900ShapeObjectDB.Instance.GetPointByName(CurrentExtractFromPointName.StringValue);
                    m_selPointControl.NewSelectedPoint += new EventHandler(pointSelected);

                    m_txtPointElevation = UIFactory.CreateEditableTextControl();
                    m_txtPointElevation.LabelText = Brimeto.SCS900.Resources.SCS900Strings.Lbl_Elevation;
                    m_txtPointElevation.ReadOnly = true;
                    m_txtPointElevation.ValueTextColor = Color.DarkGray;
                    m_txtPointElevation.ValueWidthType = UIControlWidthType.Full;


                    // If the stored name matches no point, the readout formats the missing-value
                    // marker instead of an elevation.
                    m_txtPointElevation.ValueText = Framework.Converter.Formatters.Instance
                        .GetDoubleFormatter(DoubleFormatTypes.XY).ToString(m_selPointControl.SelectedPoint != null ? m_selPointControl.SelectedPoint.Location.z : NLConstants.MI_Double, false);
                    m_comboElevationMethods.AttachControls(methodIndex, m_selPointControl.Control, m_txtPointElevation);

                }

            }


            panel.AddControl(m_comboElevationMethods);

            return true;
        }

        /// <summary>
        /// Accepts a point only when it exists and its z is not the missing-value marker, so a
        /// point with no elevation cannot be the source.
        /// </summary>
        private bool ValidlidPointByElevation(IGCPoint point)
        {

            return point != null && !NLConstants.IsMissingValue(point.Location.z);
        }

        private void pointSelected(object sender, EventArgs e)
        {
            updateSelectePointElevation();
        }

        /// <summary>
        /// Refreshes the readout from the picker's SelectedElevation each time a new point is
        /// chosen.
        /// </summary>
        private void updateSelectePointElevation()
        {
            double pointElevation = m_selPointControl.SelectedElevation;
            m_txtPointElevation.ValueText = Framework.Converter.Formatters.Instance
             .GetDoubleFormatter(DoubleFormatTypes.XY).ToString(pointElevation, false);
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {

            errorMsg = null;

            // An entry must be selected; with none, SelectedItem is null and reading Value throws.
            Define2DObjectElevationArgs.Define2DObjectElevations _method = ((Define2DObjectElevationArgs.Define2DObjectElevationMethod)
                m_comboElevationMethods.SelectedItem).Value;

            // The option is stored before the method-specific checks, so it is saved even when the
            // useLinework check below returns false.
            base.SetIntParamValue(CurrentElevationOption, (int)_method);
            switch (_method)
            {
                case Define2DObjectElevationArgs.Define2DObjectElevations.none:
                    break;
                case Define2DObjectElevationArgs.Define2DObjectElevations.addSurfaceElevation:
                    if (SCS900ShapeObjectDB.Instance.IsRoadDesign())
                    {
                        // Below (any index other than 0) negates the parsed magnitude unless it is
                        // the missing-value marker: text 0.25 with Below stores -0.25.
                        double dOffsetValue = StakeoutRoadSettingWorkflowArgs.m_dFormatter.FromString(m_txtSGElevation.ValueText.ToString());
                        if (dOffsetValue != NLConstants.MI_Double && m_comboElevationChangeDirection.SelectedIndex != 0)
                            dOffsetValue *= -1;

                        base.SetDoubleParamValue(StakeoutRoadSettingWorkflowArgs.RoadSubgrade, dOffsetValue);
                        base.SetIntParamValue(StakeoutRoadSettingWorkflowArgs.RoadOffsetDirection, m_comboElevationChangeDirection.SelectedIndex);
                        // Stores the offset type as the combo position. The break that follows
                        // also skips the SurfaceOffsetType write below.
                        base.SetIntParamValue(StakeoutRoadSettingWorkflowArgs.RoadOffsetType, m_comboElevationState.SelectedIndex);
                        break;
                    }
                    else
                    {
                        // The parameter parses the text itself and is then negated in place for
                        // Below; a missing value is left unchanged.
                        base.SetParamValue(MeasurementSettingWorkflowArgs.SurfaceOffset, m_txtSGElevation.ValueText);
                        if (MeasurementSettingWorkflowArgs.SurfaceOffset.DoubleValue != NLConstants.MI_Double && m_comboElevationChangeDirection.SelectedIndex != 0)
                        {
                            base.SetDoubleParamValue(MeasurementSettingWorkflowArgs.SurfaceOffset, MeasurementSettingWorkflowArgs.SurfaceOffset.DoubleValue * -1);
                        }
                    }
                    // Only the non-road path reaches this line, and it stores the selected type's
                    // own Value.
                    base.SetIntParamValue(MeasurementSettingWorkflowArgs.SurfaceOffsetType, (int)(m_comboElevationState.SelectedItem as SurfaceOffsetTextType).Value);

                    break;

                case Define2DObjectElevationArgs.Define2DObjectElevations.enterElevation:
                    base.SetParamValue(CurrentEnteredElevation, m_txtEnteredElevation.ValueText);
                    break;
                // This method has no settings beyond the stored option.
                case Define2DObjectElevationArgs.Define2DObjectElevations.useSurface:
                    break;
                case Define2DObjectElevationArgs.Define2DObjectElevations.useLinework:
                    // Fails when no point is chosen, or when the control's PointName differs from
                    // the selected point's Name; the stored name is left unchanged in that case.
                    if (m_selPointControl.SelectedPoint == null || m_selPointControl.PointName != m_selPointControl.SelectedPoint.Name)
                    {
                        errorMsg = Brimeto.SCS900.Resources.SCS900Strings.Err_EnterValidPointName;
                        return false;
                    }
                    base.SetParamValue(CurrentExtractFromPointName, NLSmartString.FromFixedText(m_selPointControl.SelectedPoint.Name));
                    break;
            }

            return true;
        }



        /// <summary>
        /// Nothing to do here; every setting is written in OnValidateData.
        /// </summary>
        protected override bool OnAction()
        {

            return true;
        }
    }
}
