/*
 * Lets the user pick an object with any valid selection filter, then switches to staking it.
 * OnEnter requires a selected object or design surface and resolves the selection by name. It then
 * picks alignment staking for a polyline and point staking for anything else, records the choice
 * in SelectObjectsWorkflowArgs and stacks that mode. CurrentObject is backed by
 * GlobalData.LastStakeoutObject.
 */
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;

class StakeoutSelectionTask : StakeoutFeatureBase
{
    #region Public members
    public override FEATURE_TYPE FeatureID
    {
        get { return FEATURE_TYPE.FEATURE_TYPE_SELECT_OBJECT; }
    }
    #endregion

    #region Constructor and Destructor
    public StakeoutSelectionTask()
    {
        SetSelectionFilter(SelectObjectsWorkflowArgs.SelectionFilters.AllValidFilterFlags);
    }
    #endregion

    #region Protected methods
    protected override bool SaveCurrentPosition()
    {
        // Reports success without storing anything.
        return true;
    }
    protected override void OnEnter()
    {
        if (SelectedObject == null && SelectedDesignSurface == null)
        {
            m_UIFactory.ShowErrorMessage(SCS900Strings.Err_SelectAnItem);
            return;
        }

        if (!TrySelectByName())
        {
            return;
        }

        FEATURE_TYPE featureType = FEATURE_TYPE.FEATURE_TYPE_STAKE_MAP_POINT;
        // A CurrentObject that casts to IGCPolyline is staked as an alignment, and any other
        // object, including null, falls back to point staking.
        if (!(CurrentObject as IGCPolyline == null))
        {
            featureType = FEATURE_TYPE.FEATURE_TYPE_STAKE_MAP_ALIGNMENT;
        }

        GlobalData.NewStakeObject = CurrentObject;

        WorkflowArgsQuickModifier wfArgs = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
        wfArgs.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, (int)featureType);

        StackMode(featureType);
        // NewStakeObject holds the object only while StackMode runs and is cleared as soon as that
        // call returns.
        GlobalData.NewStakeObject = null;
    }

    protected override IGCShapeObject CurrentObject
    {
        get { return GlobalData.LastStakeoutObject; }
        set { GlobalData.LastStakeoutObject = value; }
    }
    #endregion
}
