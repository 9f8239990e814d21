/*
 * Sets up a COGO task whose prompts ask for a down-and-out from a baseline and for a tapped point
 * or line segment. The constructor turns on line segment selection, and the base class reaches the
 * computation through DataModel. The ComputeDownAndOutModel exists only between OnInit and
 * OnDestroy, so DataModel returns null outside that window.
 */
using System;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.DataModel;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Map;
using System.Windows.Forms;
using Brimeto.SCS900.Framework.TestingAPI;

namespace Brimeto.SCS900.FeatureSet
{
public class ComputeDownAndOutTask : BaseCogoTask
{
    #region Private members
    private ComputeDownAndOutModel m_dataModel = null;
    #endregion

    #region Constructor
    public ComputeDownAndOutTask(IWorkflowArgs args) : base(args)
    {
        // Passes UInt32.MaxValue, the largest unsigned value, where RadiusPointTask passes 16u for
        // the same call.
        EnableLineSegmentSelection(UInt32.MaxValue);
    }
    #endregion

    #region Protected methods
    protected override bool ShouldShowKeyboard
    {
        get { return !GetUIFactory().Application.IsWVGAUIMode; }
    }

    protected override NLSmartString InitFirstRowText
    {
        get { return SCS900Strings.Lbl_DownAndOutFromBaseline; }
    }

    protected override NLSmartString InitSecondRowText
    {
        get { return SCS900Strings.Lbl_TapPointOrLineSegment; }
    }

    protected override ICogoModel DataModel
    {
        get { return m_dataModel; }
    }

    protected override void OnInit()
    {
        base.OnInit();
        // The model is created only after base.OnInit has run.
        m_dataModel = new ComputeDownAndOutModel();
    }

    protected override void OnDestroy()
    {
        // The model is dropped before base.OnDestroy runs, so base teardown sees a null DataModel.
        m_dataModel = null;
        base.OnDestroy();
    }
    #endregion
}
}
