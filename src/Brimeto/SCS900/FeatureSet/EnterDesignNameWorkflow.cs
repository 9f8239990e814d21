/*
 * Collects a name for a new design on the selected site, creates the design folder and hands the
 * name back to the caller. The workflow runs one panel task, which is both its first and its last
 * task. The panel shows a migration message and a name box. Validation rejects an empty name or
 * one matching an existing design folder, then creates the folder. The action publishes the name
 * and invokes an optional callback. Cleanup clears both caller-supplied data entries.
 */
using System.IO;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;

namespace Brimeto.SCS900.FeatureSet
{
	public class EnterDesignNameWorkflow : FeaturePanelBasedWorkflow
	{
		#region Constructure
		/// <summary>
		/// The single panel task is registered as both initial and final task, so finishing it ends
		/// the workflow.
		/// </summary>
		public EnterDesignNameWorkflow(IWorkflowArgs args)
			: base(args)
		{
			EnterDesignNamePanelTask nameWorkflow = new EnterDesignNamePanelTask(this.Args);
			AddInitialTask(nameWorkflow);
			SetFinalTask(nameWorkflow);
		}
		#endregion Constructure

		#region Base Class's virtual function override

		public override Notelib.NLSmartString WorkflowName
		{
			get { return SCS900Strings.Workflow_CreateNewDesign; }
		}

		protected override void OnCleanUp()
		{
			// Clears the caller-supplied message and callback so they do not carry over to a later
			// run of the workflow.
			SetData(WFTaskVariableNames.WOMigrationStatusInformation, null);
			SetData(WFTaskVariableNames.DesignCreatedEventHandler, null);
		}

		#endregion Base Class's virtual function override
	}
}

/// <summary>
/// This subclass is used to get a design name from user
/// </summary>
class EnterDesignNamePanelTask : WorkflowPanelTask
{
	#region Member Variables
	string m_DesignName;
	string m_DesignPath;
	IGCStaticTextControl sttxMigrationInformation;
	IGCEditableTextControl etxDesignName;
	#endregion Member Variables

	#region Properties
	public override NLSmartString TaskName
	{
		get { return SCS900Strings.Workflow_CreateNewDesign; }
	}
	#endregion Properties

	#region Constructure
	public EnterDesignNamePanelTask(IWorkflowArgs e)
		: base(e)
	{ }
	#endregion Constructure

	#region overridden function
	protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
	{
		sttxMigrationInformation = UIFactory.CreateStaticTextControl();
		// If no status message was stored, or it is not an NLSmartString, the 'as' cast yields
		// null and the text control gets null.
		sttxMigrationInformation.StaticText = (NLSmartString)(GetData((string)WFTaskVariableNames.WOMigrationStatusInformation) as NLSmartString);
		sttxMigrationInformation.IsMultiLine = true;
		sttxMigrationInformation.HasBorder = false;
		panel.AddControl(sttxMigrationInformation);

		etxDesignName = UIFactory.CreateEditableTextControl();
		etxDesignName.LabelText = SCS900Strings.Lbl_NewDesignName1;
		etxDesignName.ValueWidthType = UIControlWidthType.Stretch;
		panel.AddControl(etxDesignName);
		return true;
	}

	protected override bool OnValidateData(out NLSmartString errorMsg)
	{
		SCS900Design[] allDesigns;
		int i = 0;	// enumerator

		errorMsg = null;
		// Surrounding whitespace is trimmed, so "  A  " is stored and checked as "A"; a name of
		// only spaces becomes empty and is rejected below.
		m_DesignName = etxDesignName.ValueText.ToString().Trim();

		// verify for null or empty string value
		if (string.IsNullOrEmpty(m_DesignName))
		{
			errorMsg = SCS900Strings.Err_ValueCannotBeEmpty;
			return false;
		}

		SCS900Project scs900Proj = SCS900Project.GetProject(AllSiteSettings.ProjectPath);

		// Check for already existing designs
		allDesigns = scs900Proj.GetDesigns(OpenWOWorkflowArgs.SelectedSite.StringValue);
		// Linear search for a folder with the same name, ignoring case: "Road1" matches an
		// existing "ROAD1". If nothing matches, i ends equal to allDesigns.Length.
		while (i < allDesigns.Length)
		{
			if (allDesigns[i].Folder.Equals(m_DesignName, System.StringComparison.OrdinalIgnoreCase))
			{
				break;
			}

			++i;
		}

		// design found!
		if (i < allDesigns.Length)
		{
			errorMsg = SCS900Strings.Err_DesignAlreadyExists;
			return false;
		}

		// create design directory on the current site
		m_DesignPath = scs900Proj.CreateDesign(OpenWOWorkflowArgs.SelectedSite.StringValue, m_DesignName);

		// verify newly created design folder
		if (!Directory.Exists(m_DesignPath))
		{
			errorMsg = SCS900Strings.Err_FailCreateDesignFormat(
				NLSmartString.FromFixedText(m_DesignName));

			return false;
		}

		return true;
	}

	protected override bool OnAction()
	{
		StringParam designNameParam = OpenWOWorkflowArgs.SelectedDesign;
		NLFixedTextSmartString name = NLSmartString.FromFixedText(m_DesignName);
		SetParamValue(designNameParam, name);

		// call back to workflow caller
		OnDesignCreatedEventHandler designCreatedCB = GetData((string)WFTaskVariableNames.DesignCreatedEventHandler) as OnDesignCreatedEventHandler;
		// A registered callback that returns false fails the action, although the design parameter
		// has already been set.
		if ((designCreatedCB != null) && (!designCreatedCB(this)))
		{
			return false;
		}

		return true;
	}

	#endregion overridden function
}
