/*
 * Prepares the issue-report point panel: it presets the next free point name and builds attribute
 * controls from the issue FXL code. MenuPointTask calls both hooks, InitializeParameters from its
 * constructor and CreateControlGroup from OnCreatePanel. The control group is also stored on the
 * args, which must be SaveObjectWorkflowArgs or the cast throws.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Resources;

class IssuePointTask : MenuPointTask
{
    public IssuePointTask(IWorkflowArgs args)
        : base(args)
    {
    }

    public override NLSmartString TaskName
    {
        get
        {
            return SCS900Strings.Menu_Point;
        }
    }

    /// <summary>
    /// Runs inside the base constructor, before any field of this class is set, so it may only use
    /// the args and shared data.
    /// </summary>
    protected override void InitializeParameters()
    {
        NLSmartString name = NLSmartString.FromFixedText(Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(SCS900Strings.DefPtName_IssueReport.ToString()));
        SetParamValue(Brimeto.SCS900.Framework.WorkflowArgs.SaveObjectWorkflowArgs.LastPointName, name);
    }

    protected override FxlEntryCollection CreateControlGroup(IGCUIFactory UIFactory)
    {
        Brimeto.SCS900.Framework.Data.FxlCode brimetoFXL = Brimeto.SCS900.Framework.Data.FxlFile.IssueFXLCode;

        // When no issue code is defined, a fallback code is built with a single string attribute
        // named after the note label.
        if (brimetoFXL == null)
        {
            brimetoFXL = new Brimeto.SCS900.Framework.Data.FxlCode(Brimeto.SCS900.Framework.Data.FxlFile.IssueMarkupCodeName, Brimeto.SCS900.Framework.Data.FXLFILE_FEATURE.BRIMETO_FEATURE);

            Brimeto.SCS900.Framework.Data.FXLStringAttribute note = new Brimeto.SCS900.Framework.Data.FXLStringAttribute();
            note.m_sName = SCS900Strings.Lbl_Note.ToString();

            brimetoFXL.AppendAttribute(note);
        }

        ((Brimeto.SCS900.Framework.WorkflowArgs.SaveObjectWorkflowArgs)(this.Args)).IssueFXL = new Brimeto.SCS900.Framework.Data.FxlCodeAttribute(brimetoFXL);

        return new FxlEntryCollection(UIFactory,
                           ((Brimeto.SCS900.Framework.WorkflowArgs.SaveObjectWorkflowArgs)(this.Args)).IssueFXL,
                           (Brimeto.SCS900.FeatureSet.IFeature)Args.GetData(BaseWorkflowArgs.Feature_Data),
                           false,
                           null);
    }
}
