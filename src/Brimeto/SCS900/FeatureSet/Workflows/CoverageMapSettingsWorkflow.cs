/*
 * Builds a one-screen workflow that shows the coverage map settings title and a picture, with only
 * a Close button. The constructor creates one CoverageMapPanelTask and registers it as both the
 * initial and the final task, so that panel is the whole flow. The panel picks its bitmap from the
 * platform name reported by the document manager. Neither the accept path nor the cancel path
 * saves any data.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    // Workflow / Panel implementation to show coverage map settings
    public class CoverageMapSettingsWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Title_CoverageMapSettings; }
        }

        public CoverageMapSettingsWorkflow(IWorkflowArgs args)
            : base(args)
        {
            CoverageMapPanelTask coverageMapSettings = new CoverageMapPanelTask(base.Args);

            AddInitialTask(coverageMapSettings);
            // Because the same task is both first and last, finishing this one panel ends the
            // workflow.
            SetFinalTask(coverageMapSettings);
            
            // Allow cancelling but dont allow accept.
            ShowOkButton(false);
            // With OK hidden, this renamed cancel button is the only way out, so closing the
            // screen goes through OnWorkflowCancel.
            SetCancelButtonText( SCS900Strings.Btn_Close );
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            // Ok button not visible. Should not hit this
            return true;
        }
    }
}

// Coverage map options panel. This is the first workflow screen.
internal class CoverageMapPanelTask : WorkflowPanelTask
{
    protected IGCStaticTextControl TitleText;
    protected IGCBitmapControl CoverageBitmap;
    public override Brimeto.Notelib.NLSmartString TaskName { get { return SCS900Strings.Title_CoverageMapSettings; } }

    public CoverageMapPanelTask(IWorkflowArgs e)
        : base(e)
    {
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        panel.ShouldHideTitle = true;

        TitleText = UIFactory.CreateStaticTextControl();
        TitleText.IsMultiLine = true;
        TitleText.StaticText = SCS900Strings.Title_CoverageMapSettings;

        panel.AddControl(TitleText);

        CoverageBitmap = UIFactory.CreateBitmapControl();
        // string.Compare returns 0 only when the names are equal, so it acts as an equality test,
        // like the == check on the next line.
        int result = string.Compare( GCDocumentManager.Instance.Application.PlatformInternalName, SCS900Constants.ProMarkX_Platform );

        // The two named platforms get the plain bitmap, and every other platform falls to the
        // portrait variant.
        if ( result == 0 || GCDocumentManager.Instance.Application.PlatformInternalName == SCS900Constants.Promark200_Platform )
        {
            CoverageBitmap.SetBitmap(UIFactory.ScaleBitmap(SCS900Bitmaps.CoverageMapSettings), true, @"BRIMETOINTERNAL");
        }
        else
        {
            CoverageBitmap.SetBitmap(UIFactory.ScaleBitmap(SCS900Bitmaps.CoverageMapSettings_Portrait), true, @"BRIMETOINTERNAL");
        }

        panel.AddControl(CoverageBitmap);

        return true;
    }
    
    protected override bool OnAction()
    {
        // The panel has no inputs to validate or store, so the action always succeeds.
        return true;
    }
}
