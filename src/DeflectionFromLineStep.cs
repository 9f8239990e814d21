/*
 * Runs a workflow step where the user picks an alignment line, then moves along it by station. The
 * station can be stepped with plus/minus keys or buttons, or typed in. The working model is stored
 * under the CachedStakeinPoint data key: OnAction creates it, OnInitMap restores its selection on
 * re-entry, and OnDestroy clears it. UpdateMapAlignment switches the map between line and point
 * selection and rebuilds the top controls only when the presence of an alignment changes.
 * Validation turns the typed station into a point at zero offset on the alignment.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.RTF;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;

internal class DeflectionFromLineStep : AlignmentLineSelectionTask
{
    /// <summary>
    /// True while the second top control holds the station entry; UpdateMapAlignment compares it
    /// with whether an alignment exists to decide if the top controls need rebuilding.
    /// </summary>
    private bool m_ShouldUpdateMapAlignment;
    /// <summary>
    /// Created once in OnUpdateSecondTopControl and reused, so the plus/minus handlers are attached
    /// only once; stays null until an alignment is selected.
    /// </summary>
    protected Brimeto.SCS900.UI.IGCEnterStationControl enterStationControl;

    protected override int NumberOfTopControls
    {
        get
        {
            return 3;
        }
    }

    protected override NLSmartString InitFirstRowText
    {
        get
        {
            return SCS900Strings.Task_DeflectionFromLine;
        }
    }

    public DeflectionFromLineStep(IWorkflowArgs args) :
        base(args)
    {
        m_ShouldUpdateMapAlignment = false;
        this.ShouldShowUndoButton = false;
    }

    protected override void OnDestroy()
    {
        this.enterStationControl = null;
        // Clearing the cached model means the next OnAction creates a fresh one with the default
        // offset.
        SetData(StrKey.CachedStakeinPoint, null);

        base.OnDestroy();
        m_ShouldUpdateMapAlignment = false;
    }

    protected override void OnInitMap(IGCMap map)
    {
        base.OnInitMap(map);

        DeflectionFromLineModel model = GetData(StrKey.CachedStakeinPoint) as DeflectionFromLineModel;
        // On first entry no model is cached, so only the base map setup applies.
        if (model == null)
            return;

        // Reusing the cached model's selection restores the previously chosen line and station.
        this.SelectionModel = ((BaseLineStationOffsetModel)model).AlignmentSelectionModel;

        RestoreSelectedLine();
        UpdateMapAlignment();
    }

    protected override bool OnAction()
    {
        if (!CreateLineFromAlignment())
            return false;

        DeflectionFromLineModel model = GetData(StrKey.CachedStakeinPoint) as DeflectionFromLineModel;
        if (model == null)
        {
            model = new DeflectionFromLineModel(this.SelectionModel);
            // The default offset of 10 applies only to a newly created model; a cached model keeps
            // its own value.
            model.HOffset = 10d;
            SetData(StrKey.CachedStakeinPoint, model);
        }

        return true;
    }

    protected override void OnUpdateSecondTopControl(Brimeto.SCS900.UI.IGCCompoundControl topControl, Brimeto.SCS900.UI.IGCUIFactory UIFactory)
    {
        // With no alignment the base control is shown and the flag is cleared, so a later
        // alignment triggers a rebuild.
        if (this.SelectionModel.Alignment == null)
        {
            base.OnUpdateSecondTopControl(topControl, UIFactory);
            this.m_ShouldUpdateMapAlignment = false;
            return;
        }

        if (this.enterStationControl == null)
        {
            this.enterStationControl = UIFactory.CreateEnterStationControl();
            this.enterStationControl.LabelText = SCS900Strings.Lbl_Station;
            this.enterStationControl.LeftAlignBox = true;
            this.enterStationControl.OnPlusButton += new EventHandler(cboSetting_PlusClicked);
            this.enterStationControl.OnMinusButton += new EventHandler(cboSetting_MinusClicked);
        }
        topControl.AddLeftControl((Brimeto.SCS900.UI.IGCUIControl)this.enterStationControl);

        if (ShowReverseLineButton)
            AddReverseLineButton(topControl, UIFactory);

        // Marks the station control as shown; UpdateMapAlignment relies on this to skip redundant
        // rebuilds.
        this.m_ShouldUpdateMapAlignment = true;
    }

    protected override void UpdateMapAlignment()
    {
        base.UpdateMapAlignment();

        if (this.SelectionModel.Alignment != null)
            SwitchToPointSelection();
        else
            SwitchToLineSelection();

        bool hasAlignment = this.SelectionModel.Alignment != null;
        // For example, if the flag is false but an alignment now exists, the split list is
        // rebuilt, OnUpdateSecondTopControl adds the station control and sets the flag true; once
        // both match, nothing is rebuilt.
        if (this.m_ShouldUpdateMapAlignment == hasAlignment)
            return;

        TopControlType[] topControlTypes = new TopControlType[1] { TopControlType.SplitGraphicList };
        UpdateTopControls(topControlTypes);

        // The station display is refreshed only when both an alignment and a station point exist.
        if (this.SelectionModel.Alignment == null || this.SelectionModel.StationPoint == null)
            return;

        RefreshStationDisplay(this.SelectionModel.StationPoint);
        OnUpdateData();
    }

    protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
    {
        base.OnNewMapPosition(loc, ref handled);

        if (this.SelectionModel.StationPoint == null)
            return;

        RefreshStationDisplay(this.SelectionModel.StationPoint);
        OnUpdateData();
        // Marks the position as handled only when a station point exists to display.
        handled = true;
    }

    protected virtual void RefreshStationDisplay(StationPoint stationPoint)
    {
        if (stationPoint == null || stationPoint.Point == null)
            return;

        if (this.enterStationControl != null)
        {
            // The same ShoreTransitStationMeters formatter parses this text back in
            // OnValidateData, so both directions must use the same format type.
            this.enterStationControl.CurrentStation = Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ShoreTransitStationMeters).ToString(stationPoint.Station);
        }

        // The cross-section map is never panned to the station.
        if (this.CurrentMap == null || this.CurrentMap == this.MapManager.GetXSectionMap())
            return;

        // Panning happens only when the station point lies outside the current view, so the view
        // stays put while the point is visible.
        if (!this.CurrentMap.GetTransformer().GetViewExtent().IsPointWithinExtents(stationPoint.Point))
        {
            this.CurrentMap.PanToLocation(stationPoint.Point.x, stationPoint.Point.y);
        }
    }

    protected override void OnKeyPlus(KeyEventArgs e)
    {
        Step(true);
        // Marking the key handled stops it from being processed any further.
        e.Handled = true;
    }

    protected override void OnKeyMinus(KeyEventArgs e)
    {
        Step(false);
        e.Handled = true;
    }

    private void cboSetting_MinusClicked(object sender, EventArgs e)
    {
        //dec
        Step(false);
    }

    private void cboSetting_PlusClicked(object sender, EventArgs e)
    {
        //inc
        Step(true);
    }

    private void Step(bool bSign)
    {
        StationPoint stn = this.SelectionModel.StationPoint;
        if (stn == null)
            return;

        Brimeto.SCS900.Framework.Data.IGCAlignment alignment = this.SelectionModel.Alignment;
        double dblStationInterval = StakeoutSettingArgs.StationInterval.DoubleValue;
        // The interval setting is applied to the alignment before moving, so each step uses the
        // current setting.
        alignment.StationInterval = dblStationInterval;

        if (bSign)
        {
            // When the move reports failure, the display and data are left unchanged.
            if (!this.SelectionModel.GoToNextStation())
                return;
        }
        else
        {
            bool step = this.SelectionModel.GoToPreviousStation();
            if (!step)
                return;
        }

        RefreshStationDisplay(this.SelectionModel.StationPoint);
        OnUpdateData();
        // Zooms to the full extent only while the map is in point-selection mode.
        if (this.CurrentMap.MapMode == eMapViewMode.SelectPoint)
        {
            this.CurrentMap.ZoomFull();
        }
    }

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;

        if (this.enterStationControl != null && this.SelectionModel.Alignment != null)
        {
            // Parses the typed station and takes the location at zero offset from the alignment.
            double curStation = Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ShoreTransitStationMeters).FromString(this.enterStationControl.CurrentStation.ToString());
            Brimeto.Notelib.NLLocation stakeoutLoc = this.SelectionModel.Alignment.GetOffsetLocToOriginal(curStation, 0d);
            // An invalid location adds no point, yet validation still succeeds.
            if (stakeoutLoc.IsValid())
            {
                ((BaseCogoModel)this.SelectionModel).AddNewPoint(new LocationPoint(stakeoutLoc), out errorMsg);
                // A non-null message from AddNewPoint fails validation and is passed back to the
                // caller.
                if (errorMsg != null)
                    return false;

                RefreshStationDisplay(this.SelectionModel.StationPoint);
            }
        }

        // Runs whether or not a point was added.
        OnUpdateData();
        return true;
    }
}
