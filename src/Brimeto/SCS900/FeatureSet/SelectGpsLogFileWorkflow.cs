/*
 * Lists every file in the site settings' file folder by name and passes the full path of the
 * selected file on as the GPS log file name parameter. The list shows bare names, while
 * logFilePaths keeps the full paths in the same order, so a list index maps straight to its path.
 * The one task is both the initial and the final task of the workflow.
 */
using System.IO;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

internal class SelectGpsLogFileTask : WorkflowPanelTask {
	public override NLSmartString TaskName {
		get {
			return SCS900Strings.Task_SelectXFormat(SCS900Strings.Item_GpsLogFile);
		}
	}

	public SelectGpsLogFileTask(IWorkflowArgs e)
		: base(e) { }

	protected IGCListViewControl listView;
	/// <summary>
	/// Full paths in list order, where the list row index is the array index.
	/// </summary>
	protected string[] logFilePaths;

	protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory) {
		listView = UIFactory.CreateListViewControl();
		listView.ViewableItemCount = 10;
		listView.MultiSelect = false;
		listView.AddColumn(NLSmartString.FromFixedText(""));

		string dir = SiteSettings.Instance.FilePath;
		// The pattern matches every name, so all files are listed whatever their extension.
		logFilePaths = Directory.GetFiles(dir, "*");

		for (int i = 0; i < logFilePaths.Length; i++) {
			//remove the path of the file, just keep the file name only
			string name = logFilePaths[i];
			name = Path.GetFileName(name);

			listView.AddItem(NLSmartString.FromFixedText(name));
		}
		panel.AddControl(listView);

		return true;
	}

	protected override bool OnValidateData(out NLSmartString errorMsg) {
		errorMsg = null;
		return true;
	}

	protected override bool OnAction() {
		System.Collections.Generic.List<int> sels = this.listView.SelectedIndices;
		// With no selection, an error message is shown and the action reports failure.
		if (sels.Count <= 0) {
			ShowErrorMessage(SCS900Strings.Err_SelectAnItem);
			return false;
		}

		// MultiSelect is off, so only the first selected index is used.
		string filename = logFilePaths[sels[0]];
		base.SetParamValue(Brimeto.SCS900.Framework.WorkflowArgs.GPSLogFileArgs.LogFileName, NLSmartString.FromFixedText(filename));

		return true;
	}
}

namespace Brimeto.SCS900.FeatureSet {
	public class SelectGpsLogFileWorkflow : FeaturePanelBasedWorkflow {
		public override NLSmartString WorkflowName {
			get {
				return SCS900Strings.Task_SelectXFormat(SCS900Strings.Item_GpsLogFile);
			}
		}

		public SelectGpsLogFileWorkflow(IWorkflowArgs args)
			: base(args) {
			SelectGpsLogFileTask task = new SelectGpsLogFileTask(args);
			AddInitialTask(task);

			SetFinalTask(task);
		}
	}
}
