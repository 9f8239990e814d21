/*
 * Lets the user pick an alignment line as the first step of creating offset points, with station
 * display turned off. The chosen selection is handed to later steps through an
 * OffsetPointsFromLineModel kept under the "WorkflowData" key. On map setup an existing model
 * restores its earlier selection. On action a line is built from the alignment, and a model is
 * created only if none is stored. The stored model is cleared when this step is destroyed.
 */
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

internal class OffsetPointsFromLineStartStep : AlignmentLineSelectionTask
{
	protected override Brimeto.Notelib.NLSmartString InitFirstRowText
	{
		get
		{
			return SCS900Strings.Task_OffsetPtsFromLine;
		}
	}
	public OffsetPointsFromLineStartStep(IWorkflowArgs e)
		: base(e)
	{
	}
	protected override void OnInit()
	{
		base.OnInit();
		SelectionModel.ShouldShowStation = false;
	}
	protected override void OnDestroy()
	{
		SetData("WorkflowData", null);
		base.OnDestroy();
	}
	protected override void OnInitMap(IGCMap map)
	{
		base.OnInitMap(map);
		OffsetPointsFromLineModel offsetPointsFromLineModel = GetData("WorkflowData") as OffsetPointsFromLineModel;
		if (offsetPointsFromLineModel == null)
		{
			return;
		}
		// Reusing the stored model's selection model makes a return to this step show the line
		// picked before.
		SelectionModel = ((BaseLineStationOffsetModel)offsetPointsFromLineModel).AlignmentSelectionModel;
		RestoreSelectedLine();
		UpdateMapAlignment();
	}
	protected override bool OnAction()
	{
		if (!CreateLineFromAlignment())
		{
			return false;
		}
		OffsetPointsFromLineModel offsetPointsFromLineModel = GetData("WorkflowData") as OffsetPointsFromLineModel;
		// An existing model is kept as is, so its interval and creation-method settings carry
		// over.
		if (offsetPointsFromLineModel == null)
		{
			offsetPointsFromLineModel = new OffsetPointsFromLineModel(SelectionModel);
			SetData("WorkflowData", offsetPointsFromLineModel);
		}
		return true;
	}
}
