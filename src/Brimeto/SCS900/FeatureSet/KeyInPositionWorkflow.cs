/*
 * Lets the user key in a position on one panel, prefilled from the last known location, and passes
 * it on as an NLLocation. The task keeps plane values (northing, easting, elevation) and geodetic
 * values (latitude, longitude, height) in fields, and the three text boxes show one set at a time.
 * A combo for choosing between the two appears only under fake GPS with a calibrated projection
 * engine, and its handler refills the boxes from the fields. OnValidateData parses the boxes back
 * into the chosen set. OnAction reads those fields, converts geodetic input to plane when needed,
 * and stores the location in the workflow args.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.DataMgmt;
using Brimeto.SCS900.DriverBase;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Elements;
using Brimeto.SCS900.Framework.WorldTransformation;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.FeatureSet;
using System;

/// <summary>
/// One panel task that holds both coordinate sets, so switching the combo only reformats stored
/// values and does not recompute them.
/// </summary>
internal class KeyInPositionTask : WorkflowPanelTask
{
    /// <summary>
    /// Created only under fake GPS with a calibrated projection engine and null otherwise; the
    /// later methods treat a null combo as plane mode.
    /// </summary>
    protected IGCComboBoxControl locationTypeCombo;
    protected IGCEditableTextControl northingInput;
    protected IGCEditableTextControl eastingInput;
    protected IGCEditableTextControl elevationInput;

    public override NLSmartString TaskName
    {
        get
        {
            return NLSmartString.FromFixedText("个人信息");
        }
    }

    /// <summary>
    /// Plane values start as the missing-value marker, are filled from the last known location when
    /// the panel is built, and are overwritten from the text boxes on validation.
    /// </summary>
    protected double northing = NLConstants.MissingValue;//Northing
    protected double easting = NLConstants.MissingValue;//Easting
    protected double elevation = NLConstants.MissingValue;
    /// <summary>
    /// Geodetic values are filled only when a calibrated projection engine is present under fake
    /// GPS; otherwise they keep the missing-value marker.
    /// </summary>
    protected double latitude = NLConstants.MissingValue;
    protected double longitude = NLConstants.MissingValue;
    protected double height = NLConstants.MissingValue;

    public KeyInPositionTask(IWorkflowArgs args)
        : base(args)
    { }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, Brimeto.SCS900.UI.IGCUIFactory UIFactory)
    {
        // The selector is offered only where a plane/geodetic conversion is possible.
        if (GPSInterface.TheReceivers.IsFakeGPS)
        {
            if (SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
            {
                locationTypeCombo = UIFactory.CreateComboBoxControl();
                locationTypeCombo.LabelText = SCS900Strings.Lbl_ControlPointType;
                locationTypeCombo.WidthType = UIControlWidthType.AutoArrange;
                locationTypeCombo.AddItem(NLSmartString.FromFixedText("网格点"));
                locationTypeCombo.AddItem(NLSmartString.FromFixedText("WGS84"));
                // Index 0 is the plane item, which matches the plane labels and values set below.
                locationTypeCombo.SelectedIndex = 0;
                panel.AddControl(locationTypeCombo);
                // The handler is attached after SelectedIndex is set, so the initial selection
                // cannot run it before the text controls below exist.
                locationTypeCombo.OnSelectedItemChanged += new EventHandler(OnComboLocationTypeSelectedIndexChanged);
            }
        }

        northingInput = UIFactory.CreateEditableTextControl();
        northingInput.ValueWidthType = UIControlWidthType.AutoArrange;
        northingInput.LabelText = SCS900Strings.Lbl_Northing;
        panel.AddControl(northingInput);

        eastingInput = UIFactory.CreateEditableTextControl();
        eastingInput.ValueWidthType = UIControlWidthType.AutoArrange;
        eastingInput.LabelText = SCS900Strings.Lbl_Easting;
        panel.AddControl(eastingInput);

        elevationInput = UIFactory.CreateEditableTextControl();
        elevationInput.ValueWidthType = UIControlWidthType.AutoArrange;
        elevationInput.LabelText = SCS900Strings.Lbl_Elevation;
        panel.AddControl(elevationInput);

        // The prefill comes from the receivers' last map location under fake GPS, and from the
        // instruments' last shot otherwise.
        if (GPSInterface.TheReceivers.IsFakeGPS)
        {
            NLLocation lastShot = new NLLocation();
            GPSInterface.TheReceivers.GetLastMapLocation(ref lastShot);
            // NLLocation keeps easting in x and northing in y, so the axes swap here and again
            // when OnAction builds the location.
            northing = lastShot.y;
            easting = lastShot.x;
            elevation = lastShot.z;

            if (SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
            {
                // The geodetic values are computed once here so that choosing WGS84 can show them
                // at once.
                SCS900ShapeObjectDB.Instance.GetProjectionEngine().PlaneToGeodeticCoordinate(northing, easting, elevation, out latitude, out longitude, out height);
            }
        }
        else
        {
            northing = InstrumentsInterface.TheInstruments.LastShotLocation.y;
            easting = InstrumentsInterface.TheInstruments.LastShotLocation.x;
            elevation = InstrumentsInterface.TheInstruments.LastShotLocation.z;
        }
        // The boxes are always filled in plane format first, matching the combo's initial
        // selection.
        northingInput.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Northing2WithUnit).ToString(northing, true, true);
        eastingInput.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Easting2WithUnit).ToString(easting, true, true);
        elevationInput.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation2WithUnit).ToString(elevation, true, true);

        return true;
    }

    /// <summary>
    /// Relabels the three boxes and reformats them from the stored fields of the chosen system, so
    /// text typed but not yet validated is replaced.
    /// </summary>
    private void OnComboLocationTypeSelectedIndexChanged(object sender, EventArgs args)
    {
        // Equality with the first item's fixed text means plane mode; any other selection is
        // treated as WGS84.
        bool isGridDegree = (locationTypeCombo.SelectedItem == NLSmartString.FromFixedText("网格点"));
		if (isGridDegree)
		{
			northingInput.LabelText = SCS900Strings.Lbl_Northing;
			eastingInput.LabelText = SCS900Strings.Lbl_Easting;
            elevationInput.LabelText = SCS900Strings.Lbl_Elevation;

            northingInput.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Northing2WithUnit).ToString(northing, true, true);
            eastingInput.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Easting2WithUnit).ToString(easting, true, true);
            elevationInput.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation2WithUnit).ToString(elevation, true, true);
        }
		else
		{
			northingInput.LabelText = SCS900Strings.Lbl_Latitude;
			eastingInput.LabelText = SCS900Strings.Lbl_Longitude;
            elevationInput.LabelText = SCS900Strings.Lbl_Height;

            northingInput.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Latitude).ToString(latitude, true, true);
            eastingInput.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Longitude).ToString(longitude, true, true);
            elevationInput.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Height).ToString(height, true, true);
        }

        // Redraws the panel so the new labels and values show.
        RefreshPanelDisplay();
    }

    /// <summary>
    /// Parses the boxes into the plane fields or the geodetic fields, following the combo (null
    /// means plane), and always reports success with a null error message.
    /// </summary>
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
		NLSmartString errorString = null;
		if (locationTypeCombo == null || locationTypeCombo.SelectedItem == NLSmartString.FromFixedText("网格点"))
		{
			northing = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Northing2WithUnit).FromString(northingInput.ValueText.ToString());
			easting = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Easting2WithUnit).FromString(eastingInput.ValueText.ToString());
			elevation = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation2WithUnit).FromString(elevationInput.ValueText.ToString());
		}
		else
		{
			latitude = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Latitude).FromString(northingInput.ValueText.ToString());
			longitude = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Longitude).FromString(eastingInput.ValueText.ToString());
			height = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Height).FromString(elevationInput.ValueText.ToString());
		}

		errorMsg = errorString;

        return true;
    }

    /// <summary>
    /// Always stores a plane location under the panel-mode input key, converting geodetic input
    /// first.
    /// </summary>
    protected override bool OnAction()
    {
        // Without fake GPS no combo exists, so the plane fields parsed during validation are used
        // as they are.
        if(!GPSInterface.TheReceivers.IsFakeGPS)
        {
            NLLocation loc = new NLLocation(easting, northing, elevation);
            Args.SetData(WorkflowPanelBasedModeArgs.DataInput, loc);
        }
        else
        {
			if (locationTypeCombo != null && locationTypeCombo.SelectedItem == NLSmartString.FromFixedText("WGS84"))
			{
				// Overwrites the plane fields with the converted values, so those fields then hold
				// the converted position.
				SCS900ShapeObjectDB.Instance.GetProjectionEngine().GeodeticToPlaneCoordinate(latitude, longitude, height, out northing, out easting, out elevation);
			}

			NLLocation loc = new NLLocation(easting, northing, elevation);
            Args.SetData(WorkflowPanelBasedModeArgs.DataInput, loc);
        }
        return true;
    }
}

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// The logic of manual entry of GPS position.
    /// </summary>
	public class KeyInPositionWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get
            {
                return NLSmartString.FromFixedText("个人信息");
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="args">The workflow arguments <see cref="IWorkflowArgs"/>.</param>
        public KeyInPositionWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // The same task instance is registered as both the initial and the final task, so this
            // workflow has a single step.
            KeyInPositionTask panel = new KeyInPositionTask(args);
            AddInitialTask(panel);

            SetFinalTask(panel);
        }
    }
}
