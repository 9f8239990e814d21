/*
 * Base panel task for point entry, building its UI from an FxlEntryCollection that subclasses
 * supply. The constructor calls InitializeParameters. OnCreatePanel gets the collection from
 * CreateControlGroup and adds its controls. OnValidateData runs the ValidateControlGroup hook
 * first, then the collection's own entry checks. The default hooks give no collection and accept
 * everything, so a subclass must override CreateControlGroup to get a panel.
 */
using System;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.FeatureSet;

class MenuPointTask : WorkflowPanelTask
{
    /// <summary>
    /// Set by OnCreatePanel and used by OnValidateData, so validation depends on the panel having
    /// been created first.
    /// </summary>
    private FxlEntryCollection m_PointControl;

    public override NLSmartString TaskName
    {
        get
        {
            return Brimeto.SCS900.Resources.SCS900Strings.Menu_Point;
        }
    }
    protected virtual void InitializeParameters()
    {
    }
    protected virtual FxlEntryCollection CreateControlGroup(IGCUIFactory UIFactory)
    {
        return null;
    }
    protected virtual bool ShouldAddControls(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        return true;
    }
    protected virtual bool CanCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        return true;
    }
    protected virtual bool ValidateControlGroup(out NLSmartString errorMsg, out bool continueValidation, FxlEntryCollection pointControl)
    {
        NLSmartString retVal = NLSmartString.Empty;
        errorMsg = retVal;
        continueValidation = true;
        return true;
    }
    public MenuPointTask(IWorkflowArgs args)
        : base(args)
    {
        InitializeParameters();
    }
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        m_PointControl = CreateControlGroup(UIFactory);

        //we need a point control in order to create the UI....
        if (m_PointControl == null)
            return false;

        if (!CanCreatePanel(panel, UIFactory))
            return false;

        //if the point control has controls we add them to the UI
        if (m_PointControl.EnumerateControls().Count() > 0)
        {
            // ShouldAddControls is consulted only when the collection has at least one control; an
            // empty collection still yields a panel with nothing added.
            if (ShouldAddControls(panel, UIFactory) == false)
            {
                return false;
            }
            else
            {
                //ok now we can add the controls to the uI.
                foreach (IGCUIControl control in m_PointControl.EnumerateControls())
                {
                    panel.AddControl(control);
                }
            }
        }

        return true;
    }
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = NLSmartString.Empty;

        bool retVal = true;
        // retVal receives continueValidation. A false return from the hook fails validation with
        // its message, while continueValidation false accepts the data without checking the
        // entries.
        if (!ValidateControlGroup(out errorMsg, out retVal, m_PointControl))
        {
            return false;
        }

        if (!retVal)
        {
             return true;
        }

        //validate the entries of the point control
        if (!m_PointControl.ValidateEntries(out errorMsg))
        {
             return false;
        }

        return true;
    }
    protected override bool OnAction()
    {
        return true;
    }
}
