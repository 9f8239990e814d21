/*
 * Runs the roadway alignment wizard: a road creation task, then a horizontal alignment panel, then
 * a vertical alignment panel that ends the workflow. Init builds one shared road context from the
 * job's survey unit and azimuth format and stores it in GlobalData and the args, then hands the
 * static key-in road builder to the workflow data. Cleanup releases the builder, then disposes the
 * context and clears both references.
 */
using System;
using Brimeto.Notelib;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet {
  public class CreateRoadwayAlignmentWorkflow : FeaturePanelBasedWorkflow {
    public override NLSmartString WorkflowName {
      get { return SCS900Strings.Task_CreateEditRoadwayAlignment; }
    }

    private void CreateRoadContext() {
      KeyInRoadConstants.SetAzimuthHeader(
          (AzimuthFormats)OpenWOWorkflowArgs.AzimuthFormat.IntValue);
      SetData(Key.KeyInRoadBuilder, _keyInRoadBuilder);
    }

    protected override bool OnInit() {
      if (GlobalData.RoadContext == null) {
        var roadContext = new TpContext(60000, GetUIFactory().Application);
        roadContext.UseUserUnit((SurveyUnits)OpenWOWorkflowArgs.SurveyUnit.IntValue);
        roadContext.SetAzimuthFormat(
            (AzimuthFormats)OpenWOWorkflowArgs.AzimuthFormat.IntValue);
        // On failure this returns before anything is stored, so GlobalData stays null and the next
        // init builds a new context.
        if (!roadContext.IsInitialized()) {
          return false;
        }
        GlobalData.RoadContext = roadContext;
        Args.SetData(Key.RoadContext, roadContext);
      }

      // Runs on every init, including when a global road context already existed and was reused.
      CreateRoadContext();

      return true;
    }

    protected override void OnCleanUp() {
      var keyInRoadBuilder = GetData(Key.KeyInRoadBuilder) as IKeyInRoadBuilder;
      keyInRoadBuilder.CleanUp();
      var roadContext = (IRoadContext)Args.GetData(Key.RoadContext);
      // Args holds the context only when this workflow's OnInit created it, so a reused global
      // context stops cleanup here undisposed.
      if (roadContext == null) {
        return;
      }
      ((IDisposable)roadContext).Dispose();
      Args.SetData(Key.RoadContext, null);
      GlobalData.RoadContext = null;
    }

    protected override bool OnWorkflowCancel() {
      if (ShowMessageBox(SCS900Strings.Info_ExitWithoutData,
                         MessageBoxType.OKCancel) == MessageBoxResultType.OK) {
        // Pressing OK returns false without calling the base handler; Cancel falls through to it.
        return false;
      }
      return base.OnWorkflowCancel();
    }

    /// <summary>
    /// Performs the functionality when the "Accept" button is clicked for the workflow
    /// </summary>
    /// <returns>True or False</returns>
    protected override bool OnWorkflowAccept() {
      return base.OnWorkflowAccept();
    }

    public CreateRoadwayAlignmentWorkflow(IWorkflowArgs args) : base(args) {
      var roadCreationTask = new RoadCreationTask(Args);
      var horizontalAlignmentPanel = new CreateHorizontalAlignmentPanel(Args);
      var verticalAlignmentPanel = new VerticalAlignmentPanel(Args);

      AddInitialTask(roadCreationTask);

      // The links set the forward order, and the vertical panel is both the last link target and
      // the final task.
      AddTaskLink(roadCreationTask, horizontalAlignmentPanel);
      AddTaskLink(horizontalAlignmentPanel, verticalAlignmentPanel);

      SetFinalTask(verticalAlignmentPanel);

      AddWizard(NLSmartString.FromFixedText("Create Roadway Alignment"),
                roadCreationTask, horizontalAlignmentPanel, verticalAlignmentPanel);
    }

    #region Private methods and data

    /// <summary>
    /// Key in road builder instance
    /// </summary>
    private static IKeyInRoadBuilder _keyInRoadBuilder = new KeyInProRoadBuilder();

    #endregion
  }
}
