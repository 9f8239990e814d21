/*
 * Shows a point-attribute panel built from an FXL code attribute that the caller has already
 * placed in the workflow args. It reuses MenuPointTask's panel and validation flow and supplies
 * only the control group, with no parameters preset.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Workflow;

class ExistingPointTask : MenuPointTask
{
    public ExistingPointTask(IWorkflowArgs args)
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

    protected override void InitializeParameters()
    {
        
    }

    protected override FxlEntryCollection CreateControlGroup(IGCUIFactory UIFactory)
    {
        // The as-cast yields null when the key holds no FxlCodeAttribute.
        FxlCodeAttribute brimetoFXL = Args.GetData(IssueFxlKey) as FxlCodeAttribute;

        return new FxlEntryCollection(UIFactory,
            brimetoFXL,
            (IFeature)Args.GetData(BaseWorkflowArgs.Feature_Data),
            false,
            null);
    }

    private static string IssueFxlKey
    {
        get { return XorStringDecoder.Decode("", 62087); }
    }
}
