/*
 * Runs a manhole inspection as a three-step wizard: cover, outer edge and then floor measurements,
 * linked in that order. HasValidCheckPoint gathers the results held by the three tasks into a
 * check report model. It hands that model to the check point workflow along with
 * WriteToCheckReport, which is called back to save each task's job data under shared identifiers.
 * Accepting the workflow itself stores nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using static Brimeto.Notelib.NLMath;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.ProcedureCache;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Bitmaps;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.ValidationRules;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.FeatureSet
{
	public class ManholeWorkflow : FeaturePanelBasedWorkflowWithStatusItems
	{
		private ManholeCoverPointTask m_manholeCoverPointTask;
		private ManholeOuterEdgePointTask m_manholeOuterEdgePointTask;
		private ManholeFloorPointTask m_manholeFloorPointTask;
		private CheckReportDataModel m_checkReportDM;

		public override NLSmartString WorkflowName
		{
			get { return SCS900Strings.Title_ManholeInspection; }
		}

		public ManholeWorkflow(IWorkflowArgs args)
			: base(args)
		{	
			ShowMeasureModeItem = true;
			
			m_manholeCoverPointTask = new ManholeCoverPointTask(Args, this);
			m_manholeOuterEdgePointTask = new ManholeOuterEdgePointTask(Args, this);
			m_manholeFloorPointTask = new ManholeFloorPointTask(Args, this);

			// The links fix the order cover, outer edge, floor, and the wizard list must keep that
			// same order so its steps match the task chain.
			AddInitialTask(m_manholeCoverPointTask);
			AddTaskLink(m_manholeCoverPointTask, m_manholeOuterEdgePointTask);
			AddTaskLink(m_manholeOuterEdgePointTask, m_manholeFloorPointTask);
			SetFinalTask(m_manholeFloorPointTask);
			AddWizard(WorkflowName, new WorkflowPanelTask[] { m_manholeCoverPointTask, m_manholeOuterEdgePointTask, m_manholeFloorPointTask });
		}

		protected override bool OnWorkflowCancel()
		{
			return base.OnWorkflowCancel();
		}

		/// <summary>
		/// Reads results from all three tasks, so its values are meaningful only after each task
		/// has been measured. The measured location is the floor task's centre, recorded with a
		/// zero value and an undefined side. The rim elevation is the z of the measured cover
		/// location.
		/// </summary>
		protected CheckReportDataModel CreateCheckReportDataModel()
		{
			ManholeInspectionSettingsArgs settings = (ManholeInspectionSettingsArgs)Args;
			IGCCheckPoint gcCp = settings.CheckPoint;
			string pointFeatureCode = CheckPointFeature.ResolveCheckPointName(gcCp);
			CheckReportDataModel newCheckReportDM = new CheckReportDataModel(pointFeatureCode, gcCp.Location, settings.IsInternalGps);

			newCheckReportDM.MeasuredLocation = new CheckMeasurement(m_manholeFloorPointTask.ManholeCenterLocation, CheckMeasurementType.Floor, 0.0, SideType.Undefined);
			newCheckReportDM.RimElevation = m_manholeCoverPointTask.ManholeModel.ManholeCoverMeasuredLoc.z;
			newCheckReportDM.MeasuredLength = m_manholeOuterEdgePointTask.MeasuredLength;
			newCheckReportDM.MeasuredDiameter = m_manholeOuterEdgePointTask.MeasuredDiameter;
			newCheckReportDM.MeasuredWidth = m_manholeOuterEdgePointTask.MeasuredWidth;
			newCheckReportDM.MeasuredOrientation = m_manholeOuterEdgePointTask.MeasuredOrientation;
			newCheckReportDM.MeasuredBearingToEntrance = m_manholeFloorPointTask.MeasuredBearingToEntrance;
			newCheckReportDM.MeasuredDistanceToEntrance = m_manholeFloorPointTask.MeasuredDistanceToEntrance;
			newCheckReportDM.InspectionComplete = true;

			return newCheckReportDM;
		}

		internal bool HasValidCheckPoint()
		{
			ManholeInspectionSettingsArgs settings = (ManholeInspectionSettingsArgs)Args;
			// The model is rebuilt on every call and kept in m_checkReportDM because
			// WriteToCheckReport, called back from the check point workflow, passes this same
			// model to the floor task.
			m_checkReportDM = CreateCheckReportDataModel();
			IGCCheckPoint cp = settings.CheckPoint;
			CheckPointOrLineDataModel checkModel = new CheckPointOrLineDataModel(cp.DesignPoint, null, false);
			// Fallback pairing of an empty Guid with the unknown-check-type label. It is used when
			// the check point has no collections, or none under its InspectionCollectionGuid.
			KeyValuePair<Guid, NLSmartString> collection = new KeyValuePair<Guid, NLSmartString>(Guid.Empty, SCS900Strings.Value_UnknownCheckType);

			if (cp.AllInspectionCollections.Count > 0)
			{
				if (cp.AllInspectionCollections.ContainsKey(cp.InspectionCollectionGuid))
				{
					// Uses the dictionary's own comparer so the entry found matches the key that
					// ContainsKey accepted, giving both the key and its display name.
					collection = cp.AllInspectionCollections.First(p => cp.AllInspectionCollections.Comparer.Equals(p.Key, cp.InspectionCollectionGuid));
				}
			}

			// A null result from the check point workflow makes this return false; any other
			// result makes it return true.
			if (null == CheckPointFeature.RunCheckPointWorkflow(GetUIFactory(), cp.InspectionCollection, cp, m_checkReportDM, checkModel, collection, WriteToCheckReport))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns true without saving anything; job data is written only through
		/// WriteToCheckReport.
		/// </summary>
		protected override bool OnWorkflowAccept()
		{
			return true;
		}

		private IGCPoint WriteToCheckReport(Report targetReport, IWorkflowArgs wfArgs)
		{
			ManholeInspectionSettingsArgs basicWFA = (ManholeInspectionSettingsArgs)Args;
			IGCCheckPoint gcCp = basicWFA.CheckPoint;
			Guid jobDataGuid = gcCp.SyncId;
			// One new observation id and the check point's SyncId are shared by all three saves
			// below, tying the cover, outer edge and floor records to one observation. Only the
			// floor task receives the report model, and the point it returns becomes the result.
			Guid observationId = Guid.NewGuid();
			IGCPoint ptMeasurement = m_manholeFloorPointTask.SaveJobData(jobDataGuid, observationId, wfArgs, m_checkReportDM);
			m_manholeCoverPointTask.SaveJobData(jobDataGuid, observationId, wfArgs);
			m_manholeOuterEdgePointTask.SaveJobData(jobDataGuid, observationId, wfArgs);
			// Called only after all three saves have been written.
			bool b = SCS900ShapeObjectDB.Instance.DefaultJobDocument.GenerateTAMIssueItems();

			return ptMeasurement;
		}

	}
}
