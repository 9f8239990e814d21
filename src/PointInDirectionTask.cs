/*
 * PointSelectionBaseTask holds a BasePointSelectionModel and a static text control on the right of
 * the second top row, which shows the model's PointInfo after map taps and data updates. The
 * control is created in OnUpdateSecondTopControl, and the methods that set its text depend on that
 * having run first. PointInDirectionTask is the origin-picking step. When the map initializes, it
 * can reuse the selection model from a PointInDirectionModel stored under
 * PointInDirectionModelKey. On action it makes sure the point has an elevation, runs a
 * mapping-check workflow when the original point has no name, and stores a PointInDirectionModel
 * under that key if none is there; OnDestroy clears the key.
 */
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using System.Collections.Generic;

/// <summary>
/// Abstract base class for Point in Direction and Point on End of Horizontal Offset.
/// </summary>
abstract class PointSelectionBaseTask : PointCreationBaseTask
{
    #region Data Members

    /// <summary>
    /// Protected so a subclass can swap it; PointInDirectionTask replaces it with the model held by
    /// the stored PointInDirectionModel.
    /// </summary>
    protected BasePointSelectionModel pointSelectionModel;

    /// <summary>
    /// Created lazily and reused on later calls, so text set elsewhere is kept; null again after
    /// OnDestroy.
    /// </summary>
    private IGCStaticTextControl m_TopControlText;

    #endregion

    protected override ICogoModel DataModel
    {
        get { return pointSelectionModel; }
    }

    #region Constructor

    public PointSelectionBaseTask(IWorkflowArgs args)
        : base(args)
    {
        ShouldShowUndoButton = false;

        EnablePointSelection(uint.MaxValue, true);
    }

    #endregion

    #region Overrides

    protected override void OnInit()
    {
        base.OnInit();
        // A new model on each init; OnInitMap in the subclass may replace it with a stored one.
        pointSelectionModel = new BasePointSelectionModel();
    }

    // uninitialize model and controls.
    protected override void OnDestroy()
    {
        pointSelectionModel = null;
        m_TopControlText = null;

        // With the key cleared, the next OnAction finds no stored data and creates a new
        // PointInDirectionModel.
        SetData(Constants.PointInDirectionModelKey, null);

        base.OnDestroy();
    }

    protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
    {
        base.OnUpdateSecondTopControl(topControl, UIFactory);

        if (m_TopControlText == null)
        {
            m_TopControlText = UIFactory.CreateStaticTextControl();
            m_TopControlText.StaticText = NLSmartString.Empty;
        }

        // The same control is added again on each call to this method.
        topControl.AddRightControl(m_TopControlText);
    }

    protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
    {
        base.OnNewMapPosition(loc, ref handled);

        // Reads the model after the base class has processed the tap, so the text reflects the
        // newly picked position.
        m_TopControlText.StaticText = pointSelectionModel.PointInfo;
        RefreshTopControls(new TopControlType[] { TopControlType.SecondTop });

        handled = true;
    }

    protected void UpdatePointInfoText(NLSmartString pointInfo)
    {
        m_TopControlText.StaticText = pointSelectionModel.PointInfo;
    }

    // Overriden just to update the second top control.
    protected override void OnUpdateData()
    {
        base.OnUpdateData();

        // An empty text shows that no point has been picked yet.
        if (pointSelectionModel.Point == null)
        {
            m_TopControlText.StaticText = NLSmartString.Empty;
        }
        else
        {
            m_TopControlText.StaticText = pointSelectionModel.PointInfo;
        }

        RefreshTopControls(new TopControlType[] { TopControlType.SecondTop });
    }

    #endregion
}

/// <summary>
/// Selection point task for Point in Direction and Point on End of Horizontal Offset.
/// </summary>
class PointInDirectionTask : PointSelectionBaseTask
{
    protected override NLSmartString InitFirstRowText
    {
        get { return SCS900Strings.Task_PointInDirection; }
    }

    protected override NLSmartString InitSecondRowText
    {
        get { return SCS900Strings.Lbl_PickOriginPoint; }
    }

    #region Constructor

    public PointInDirectionTask(IWorkflowArgs args)
        : base(args)
    {
    }

    #endregion

    #region Overrides

    protected override void OnInitMap(IGCMap map)
    {
        PointInDirectionModel model = GetData(Constants.PointInDirectionModelKey) as PointInDirectionModel;

        // On a first run nothing is stored, so the fresh model from OnInit stays in use.
        if (model == null)
        {
            return;
        }

        pointSelectionModel = model.PointSelectionModel;
        // The shared model is reset to its original point before its info is shown.
        pointSelectionModel.RestoreToOriginalPoint();
        UpdatePointInfoText(pointSelectionModel.PointInfo);
        RefreshTopControls(new TopControlType[] { TopControlType.SecondTop });
    }

    protected override bool OnAction()
    {
        // if already has a point for next task, don't get elevation again
        if (!pointSelectionModel.Point.Location.Is3d())
        {
            double elevation;
            // Only 2D points reach this branch. If no elevation is obtained, the action fails and
            // nothing is stored under the key.
            if (!AdjustPointElev(pointSelectionModel.Point.Location, true, false, false, out elevation, true))
            {
                return false;
            }
                
            pointSelectionModel.SetElevation(elevation);
            // The mapping check runs only for an unnamed original point. It gets a one-element
            // list, plus the current map as an alignment-based map, which is null if the map is
            // not one.
            if (string.IsNullOrEmpty(pointSelectionModel.OriginalPoint.Name))
            {
                List<IGCPoint> pointList = new List<IGCPoint>();

                IWorkflow mappingChecks = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_MAPPINGCHECK);
                pointList.Add(pointSelectionModel.Point);
                mappingChecks.Args.SetData(Brimeto.SCS900.Constants.CONTROL, pointList);
                mappingChecks.Args.SetData(Brimeto.SCS900.Constants.CURR_MAP_KEY, CurrentMap as IGCAlignmentBasedMap);

                // delegate to workflow manager for selection
                bool returnFlag = ExecuteWorkflow(mappingChecks);
                if (returnFlag)
                {
                    // The result is read back from the workflow args. The first entry of a
                    // non-empty list is added to the model as a new point. A failed workflow, an
                    // empty list or a null first entry makes OnAction return false.
                    List<IGCPoint> p_List = mappingChecks.Args.GetData(mappingChecks.Manager.Keys.CONTROL) as List<IGCPoint>;
                    if (p_List.Count > 0)
                    {
                        if (p_List[0] != null)
                        {
                            NLSmartString strName;
                            ((BaseCogoModel)pointSelectionModel).AddNewPoint(p_List[0], out strName);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        // A point that is already 3D skips all of the above and comes straight here.
        PointInDirectionModel data = GetData(Constants.PointInDirectionModelKey) as PointInDirectionModel;
        if (data == null)
        {
            // initialization in the first run
            data = new PointInDirectionModel(pointSelectionModel);

            // Default offset distance is 10m.
            data.HOffset = 10;
            // Stored under the key that OnInitMap reads and OnDestroy clears.
            SetData(Constants.PointInDirectionModelKey, data);
        }

        return true;
    }

    #endregion
}
