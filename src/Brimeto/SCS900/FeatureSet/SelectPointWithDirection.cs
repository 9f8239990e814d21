/*
 * Lets the user pick a point, with a direction shown from an origin point. A single task serves as
 * both the first and last step of the workflow. The task resolves the origin by the name held in
 * the stakeout plane settings, then draws an arrowed green line from that origin to the selected
 * point on the map's temporary layer, with a marker for each point. The measure-mode status item
 * is turned on when the args allow point measuring.
 */
using System.Collections.Generic;
using Brimeto.SCS900.Resources;
using Notelib = Brimeto.Notelib;
using Framework = Brimeto.SCS900.Framework;
using DataManagement = Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.FeatureSet
{
	/// <summary>
	/// Requires user to select a point from the job file, map, or measure new point.  
	/// Each selection can have an associated "directional" point, where the "VERTICAL" 
	/// plane of the feature is specified.
	/// </summary>
	public class SelectPointWithDirectionWorkflow : FeaturePanelBasedWorkflowWithStatusItems
	{
		public override Notelib.NLSmartString WorkflowName
		{
			get { return SCS900Strings.Task_SelectXFormat(SCS900Strings.Lbl_Point); }
		}
		protected override bool OnWorkflowAccept()
		{
			bool fSuccess = base.OnWorkflowAccept();

			return fSuccess;
		}
		public SelectPointWithDirectionWorkflow(Framework.Workflow.IWorkflowArgs args)
			: base(args)
		{
			// Add initial feature point
			PointWithDirectionTask task = new PointWithDirectionTask(this.Args, this);
			// The same task instance is passed to both calls, so the workflow has just this one
			// step.
			this.AddInitialTask(task);

			// Add final task
			this.SetFinalTask(task);

		}
		protected override List<Framework.Workflow.IWorkflowStatusItem> CreateStatusItems()
		{
			var args = Args as Framework.WorkflowArgs.SelectObjectsWorkflowArgs;
			// The flag is set before the base call that builds the status item list.
			if (args.AllowPointMeasuring)
				this.ShowMeasureModeItem = true;

			return base.CreateStatusItems();
		}
	}
}

internal class PointWithDirectionTask : PointSelectionTask2
{
	protected Framework.Data.IGCPoint OriginPoint = null;
	public override Notelib.NLSmartString TaskName
	{
		get
		{
			// The task name is a fixed empty text.
			return Notelib.NLSmartString.FromFixedText("");
		}
	}
	public PointWithDirectionTask(Framework.Workflow.IWorkflowArgs com, Framework.Workflow.PanelBasedWorkflow hostWorkflow)
		: base(com, hostWorkflow)
	{
		// The origin is looked up once, when the task is built, so later changes to the setting
		// are not seen by this instance.
		OriginPoint = DataManagement.SCS900ShapeObjectDB.Instance.GetPointByName(Framework.WorkflowArgs.StakeoutPlaneSettingsArgs.OriginalPoint.StringValue);
	}
	protected override void OnUpdatePlanObjects(Framework.Map.IMapTemporaryDB mapTempDB)
	{
		// The direction line needs both ends, so it is drawn only when the origin and the
		// selection are both known.
		if (OriginPoint != null && SelectedPoint != null)
		{
			Framework.Map.MapPolyline pline = new Framework.Map.MapPolyline();
			{
				pline.SelectFlag = true;
				pline.Color = Notelib.NLConstants.NL_GREENCOLOR;
				pline.DrawArrowsFlag = true;
				pline.AddPoint(OriginPoint.Location);
				pline.AddPoint(SelectedPoint.Location);
			}
			mapTempDB.AddTempObject(pline);
		}
		// Update original point
		if (OriginPoint != null && OriginPoint.Location.Is3d())
		{
			Framework.Map.MapPoint point = new Framework.Map.MapPoint();
			{
				point.PointWidth = 5;
				point.Color = System.Drawing.Color.Blue;
				point.SelectedWidth = 5;
				point.SelectFlag = true;
				point.Location = OriginPoint.Location;
			}
			mapTempDB.AddTempObject(point);
		}
		// The selected-point marker is drawn for any location that is not 1D, so 2D selections
		// still show.
		if (SelectedPoint != null && !SelectedPoint.Location.Is1d())
		{
			Framework.Map.MapPoint point = new Framework.Map.MapPoint();
			{
				point.PointWidth = 5;
				point.Location = SelectedPoint.Location;
				point.SelectedWidth = 5;
				point.SelectFlag = true;
				point.Color = Notelib.NLConstants.NL_GREENCOLOR;
			}
			mapTempDB.AddTempObject(point);
		}
	}
}
