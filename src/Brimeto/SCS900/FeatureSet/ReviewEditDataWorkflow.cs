/*
 * Review-and-edit workflow that offers the cogo tasks (distance, total distance, area,
 * down-and-out, angle, line, volume, point deletion and contours) from left toolbars and adds a 3D
 * surface viewer action. The constructor registers one instance of each task as an initial task.
 * OnInit lays the buttons out according to the UI mode and then calls the base OnInit, which hides
 * the reference line and check objects until cleanup. The 3D viewer handler runs a surface
 * selection workflow, checks the resulting surfaces, and only then may start the 3D graph
 * workflow.
 */
using System;
using System.Data;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Images;
using Brimeto.SCS900.Testing.TestCasesManagement.Workflow;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
	public class ReviewEditDataWorkflow : BaseCogoWorkflow
	{
		public override NLSmartString WorkflowName
		{
			get { return SCS900Strings.Task_ReviewAndEditData; }
		}

		protected override bool OnInit()
		{
			// Empties the shared handler table first, so a repeated OnInit does not keep handlers
			// added by an earlier run, such as the live help handler registered below.
			BaseCogoTask.ClearWorkflowEventHandlerTable();
			bool isWVGAUIMode = GetUIFactory().Application.IsWVGAUIMode;
			// WVGA mode uses two toolbars: delete and contours first, then the seven compute and
			// create buttons. This layout has no 3D surface viewer button, so
			// OnShow3DSurfaceViewer is never wired up in this mode.
			if (isWVGAUIMode)
			{
				IToolbar toolbar = GetUIFactory().GetToolbar();
				AddLeftBarButton(UIBitmapButton.DeletePointLine, toolbar,
					typeof(DeletePointTask),
					SCS900Strings.Lbl_DeletePointLine);
				AddLeftBarButton(UIBitmapButton.GenerateSurfaceContourMap, toolbar,
					typeof(GenerateContoursTask),
					SCS900Strings.Lbl_GenerateMeasuredContours);
				AddLeftBar(toolbar);

				IToolbar toolbar2 = GetUIFactory().GetToolbar();
				AddLeftBarButton(UIBitmapButton.ComputeDistance, toolbar2,
					typeof(ComputeDistanceTask),
					SCS900Strings.Lbl_ComputeDistance);
				AddLeftBarButton(UIBitmapButton.ComputeTotalDistance, toolbar2,
					typeof(ComputeTotalDistanceTask),
					SCS900Strings.Lbl_ComputeTotalDistance);
				AddLeftBarButton(UIBitmapButton.ComputeArea, toolbar2,
					typeof(ComputeAreaTask),
					SCS900Strings.Lbl_ComputeArea);
				AddLeftBarButton(UIBitmapButton.ComputeDownAndOut, toolbar2,
					typeof(ComputeDownAndOutTask),
					SCS900Strings.Lbl_ComputeDownAndOut);
				AddLeftBarButton(UIBitmapButton.ComputeAngle, toolbar2,
					typeof(ComputeAngleTask),
					SCS900Strings.Lbl_ComputeAngle);
				AddLeftBarButton(UIBitmapButton.CreateLine, toolbar2,
					typeof(CreateLineTask),
					SCS900Strings.Lbl_CreateLineBoundary);
				AddLeftBarButton(UIBitmapButton.ComputeVolume, toolbar2,
					typeof(ComputeVolumeTask),
					SCS900Strings.Lbl_ComputeVolume);
				AddLeftBar(toolbar2);
			}
			else
			{
				// Other modes split the buttons differently: five compute buttons on the first
				// toolbar, then volume, line, delete, the 3D viewer and contours on the second.
				IToolbar t = GetUIFactory().GetToolbar();
				AddLeftBarButton(UIBitmapButton.ComputeDistance, t,
					typeof(ComputeDistanceTask),
					SCS900Strings.Lbl_ComputeDistance);
				AddLeftBarButton(UIBitmapButton.ComputeTotalDistance, t,
					typeof(ComputeTotalDistanceTask),
					SCS900Strings.Lbl_ComputeTotalDistance);
				AddLeftBarButton(UIBitmapButton.ComputeArea, t,
					typeof(ComputeAreaTask),
					SCS900Strings.Lbl_ComputeArea);
				AddLeftBarButton(UIBitmapButton.ComputeDownAndOut, t,
					typeof(ComputeDownAndOutTask),
					SCS900Strings.Lbl_ComputeDownAndOut);
				AddLeftBarButton(UIBitmapButton.ComputeAngle, t,
					typeof(ComputeAngleTask),
					SCS900Strings.Lbl_ComputeAngle);
				AddLeftBar(t);

				IToolbar showForm3DAsDialogToolbar = GetUIFactory().GetToolbar();
				AddLeftBarButton(UIBitmapButton.ComputeVolume, showForm3DAsDialogToolbar,
					typeof(ComputeVolumeTask),
					SCS900Strings.Lbl_ComputeVolume);
				AddLeftBarButton(UIBitmapButton.CreateLine, showForm3DAsDialogToolbar,
					typeof(CreateLineTask),
					SCS900Strings.Lbl_CreateLineBoundary);
				AddLeftBarButton(UIBitmapButton.DeletePointLine, showForm3DAsDialogToolbar,
					typeof(DeletePointTask),
					SCS900Strings.Lbl_DeletePointLine);
				// Unlike the other buttons, this one is given a click handler,
				// OnShow3DSurfaceViewer, alongside the ComputeVolumeTask type.
				AddLeftBarButton(UIBitmapButton.Show3DSurfaceViewer, showForm3DAsDialogToolbar,
					new EventHandler(OnShow3DSurfaceViewer),
					typeof(ComputeVolumeTask),
					SCS900Strings.Lbl_3DSurfaceViewer);
				// Registers the same handler for the button's live help icon in BaseCogoTask's
				// table, which is cleared at the start of each OnInit.
				BaseCogoTask.AddWorkflowLiveHelpIconEvent(UIBitmapButton.Show3DSurfaceViewer,
					new EventHandler(OnShow3DSurfaceViewer));
				AddLeftBarButton(UIBitmapButton.GenerateSurfaceContourMap, showForm3DAsDialogToolbar,
					typeof(GenerateContoursTask),
					SCS900Strings.Lbl_GenerateMeasuredContours);
				AddLeftBar(showForm3DAsDialogToolbar);
			}
			// The base OnInit runs after the toolbars are added; it saves and disables
			// check-object drawing.
			return base.OnInit();
		}

		public ReviewEditDataWorkflow(IWorkflowArgs args)
			: base(args)
		{
			// Every task is built with this workflow's Args, so they all read the same workflow
			// data, including the feature the base class uses.
			ComputeVolumeTask computeVolumeInitialTask = new ComputeVolumeTask(Args);
			CreateLineTask createLineTask = new CreateLineTask(Args);
			ComputeDistanceTask computeDistanceTask = new ComputeDistanceTask(Args);
			ComputeTotalDistanceTask computeTotalDistanceTask = new ComputeTotalDistanceTask(Args);
			ComputeAreaTask computeAreaTask = new ComputeAreaTask(Args);
			ComputeDownAndOutTask computeDownAndOutTask = new ComputeDownAndOutTask(Args);
			ComputeAngleTask computeAngleTask = new ComputeAngleTask(Args);
			DeletePointTask deletePointTask = new DeletePointTask(Args);
			GenerateContoursTask genContoursInitialtask =
								new GenerateContoursTask(Args);

			AddInitialTask(computeVolumeInitialTask);
			AddInitialTask(createLineTask);
			AddInitialTask(computeDistanceTask);
			AddInitialTask(computeTotalDistanceTask);
			AddInitialTask(computeAreaTask);
			AddInitialTask(computeDownAndOutTask);
			AddInitialTask(computeAngleTask);
			AddInitialTask(deletePointTask);
			AddInitialTask(genContoursInitialtask);

			ShouldAllTasksOpenable = true;
		}

		private void OnShow3DSurfaceViewer(object sender, EventArgs e)
		{
			IDesignSurface surface;
			IWorkflow workflow;
			bool isRoadPRO = false;
			bool isTINPRO = false;
			bool isSecondTINPRO = false;

			// The surfaces are read from SCS900ShapeObjectDB only after the selection workflow has
			// been executed.
			workflow = WorkflowManager.Instance.CreateWorkflow(
				WORKFLOW_TYPE.SELECT_3D_SURFACES);
			ExecuteWorkflow(workflow);

			surface = SCS900ShapeObjectDB.Instance.GetDesignSurface();
			if (surface != null)
			{
				// A TTM surface counts as displayable. A road surface only sets the flag for the
				// error below, and any other kind of surface sets neither flag.
				if (surface.IsTTM())
				{
					isTINPRO = true;
				}
				else if (surface.IsRoad())
				{
					isRoadPRO = true;
				}
			}

			// The second surface is classified the same way, but a road here sets the same
			// isRoadPRO flag as the first surface.
			IDesignSurface secondSurface = SCS900ShapeObjectDB.Instance.GetSecondDesignSurface();
			if (secondSurface != null)
			{
				if (secondSurface.IsTTM())
				{
					isSecondTINPRO = true;
				}
				else if (secondSurface.IsRoad())
				{
					isRoadPRO = true;
				}
			}

			// The road error does not return. If the other surface is TTM, the graph still opens:
			// for example, a road first surface and a TTM second surface give the error and then
			// the 3D view.
			if (isRoadPRO)
			{
				GetUIFactory().ShowErrorMessage(SCS900Strings.Err_UnableToLoadPROIn3D);
			}

			// With a non-empty action parameter, the graph workflow runs even when neither surface
			// is TTM. With no parameter and no TTM surface, for example when both surfaces are
			// null, only the no-surfaces error is shown.
			String actionParam = Args.GetData(Constants.WORKFLOW_ACTION_PARAM) as String;
			if (String.IsNullOrEmpty(actionParam) && !isTINPRO && !isSecondTINPRO)
			{
				GetUIFactory().ShowErrorMessage(SCS900Strings.Err_NoSurfacesToDisplayIn3D);
				return;
			}

			workflow = WorkflowManager.Instance.CreateWorkflow(
				WORKFLOW_TYPE.SHOW_3D_SURFACE_GRAPH);
			ExecuteWorkflow(workflow);
		}
	}
}
