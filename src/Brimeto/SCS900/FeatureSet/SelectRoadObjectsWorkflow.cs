/*
 * Drives a wizard for choosing road stake-out objects: a station, a station with offset, a roadway
 * feature, a tie slope, or a defined or custom tie. The constructor builds seven panel tasks over
 * the shared args and wires them into named wizards, guarded initial tasks, conditional links and
 * conditional final tasks. The guards come from a SelectionRoadTaskManager and from the private
 * predicates here. Those predicates read the object type, task path and alignment from the args
 * data store and the current cross section from the workflow's own data, then inspect its
 * right-top slopes and polylines.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public class SelectRoadObjectsWorkflow : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// Created first in the constructor because its methods are bound as ConditionChecker
        /// delegates for the wizards, initial tasks, links and final tasks registered there.
        /// </summary>
        private SelectionRoadTaskManager taskManager;

        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Workflow_SelectRoadObject;
            }
        }

        /// <summary>
        /// Forces RoadResetFindOption on and RoadFeatureOffsetMissing off before base
        /// initialisation, writing each parameter only when it differs from the target value.
        /// </summary>
        protected override bool OnInit()
        {
            bool boolValue = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadResetFindOption.BoolValue;
            if (!boolValue)
            {
                this.SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadResetFindOption, true);
            }
            if (WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing.BoolValue)
            {
                this.SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing, false);
            }
            // Stores false under this workflow data key; OnWorkflowCancel stores true under the
            // same key.
            base.SetData(XorStringDecoder.Decode("", 63526), false);
            return base.OnInit();
        }

        protected override bool OnWorkflowCancel()
        {
            base.SetData(XorStringDecoder.Decode("", 63526), true);
            return base.OnWorkflowCancel();
        }

        /// <summary>
        /// RoadSelectionFromHome is cleared only here, so a cancelled run leaves it set; both
        /// CanSelect predicates read it while tasks are linked.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            if (WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectionFromHome.BoolValue)
            {
                this.SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectionFromHome, false);
            }
            return base.OnWorkflowAccept();
        }

        public SelectRoadObjectsWorkflow(IWorkflowArgs args) : base(args)
        {
            this.taskManager = new SelectionRoadTaskManager(base.Args);
            SelectFindRoadObjOptionTask task = new SelectFindRoadObjOptionTask(base.Args);
            SelectRoadStationTask task2 = new SelectRoadStationTask(base.Args);
            SelectRoadStationAndOffsetTask task3 = new SelectRoadStationAndOffsetTask(base.Args);
            SelectRoadFeatureTask task4 = new SelectRoadFeatureTask(base.Args);
            SelectRoadTieSlopeTask task5 = new SelectRoadTieSlopeTask(base.Args);
            DefineRoadTieSlopeTask task6 = new DefineRoadTieSlopeTask(base.Args);
            DefineCustomTieTask task7 = new DefineCustomTieTask(base.Args);
            // Every wizard except Options is guarded by the same IsRoadFeatureWizardPath check;
            // task4 and task5 each appear twice, once after the station task and once after the
            // options task.
            base.AddWizard(SCS900Strings.Task_DefineTieSlope, new ConditionChecker(this.taskManager.IsRoadFeatureWizardPath), new WorkflowPanelTask[]
            {
                task3,
                task6
            });
            base.AddWizard(SCS900Strings.Task_SelectRoadwayFeature, new ConditionChecker(this.taskManager.IsRoadFeatureWizardPath), new WorkflowPanelTask[]
            {
                task2,
                task4
            });
            base.AddWizard(SCS900Strings.Task_SelectAnotherFeature, new ConditionChecker(this.taskManager.IsRoadFeatureWizardPath), new WorkflowPanelTask[]
            {
                task,
                task4
            });
            base.AddWizard(SCS900Strings.Task_SelectRoadwayTieSlope, new ConditionChecker(this.taskManager.IsRoadFeatureWizardPath), new WorkflowPanelTask[]
            {
                task2,
                task5
            });
            base.AddWizard(SCS900Strings.Task_SelectAnotherTieSlope, new ConditionChecker(this.taskManager.IsRoadFeatureWizardPath), new WorkflowPanelTask[]
            {
                task,
                task5
            });
            base.AddWizard(SCS900Strings.Task_SelectAnotherStation, new ConditionChecker(this.taskManager.IsRoadFeatureWizardPath), new WorkflowPanelTask[]
            {
                task,
                task2
            });
            base.AddWizard(SCS900Strings.Task_Options, new WorkflowPanelTask[]
            {
                task,
                task3
            });
            // task3 is registered under three different path checks and task2 under two, so
            // several path states open the same first panel.
            base.AddInitialTask(new ConditionChecker(this.taskManager.IsRoadFeatureOnlyPath), task4);
            base.AddInitialTask(new ConditionChecker(this.taskManager.IsStationOnlyPath), task2);
            base.AddInitialTask(new ConditionChecker(this.taskManager.IsDefaultRoadSurfacePath), task3);
            base.AddInitialTask(new ConditionChecker(this.taskManager.IsDefaultRoadHalValCatchPointPath), task3);
            base.AddInitialTask(new ConditionChecker(this.taskManager.IsStationOnlyPathWithRoadHalValCatchPointPath), task3);
            base.AddInitialTask(new ConditionChecker(this.taskManager.IsDefaultRoadFeatureOrCatchPointPath), task2);
            base.AddInitialTask(new ConditionChecker(this.taskManager.IsShowOptionEnabled), task);
            base.AddInitialTask(new ConditionChecker(this.taskManager.IsDefineRoadTieOnly), task6);
            base.AddInitialTask(new ConditionChecker(this.IsSelectTieSlopeInitialPath), task5);
            // Leaving the options task, the chosen option picks the next panel: station, feature,
            // station and offset, tie slope or custom tie.
            base.AddTaskLink(task, new ConditionChecker(this.taskManager.IsOptionStationSelected), task2);
            base.AddTaskLink(task, new ConditionChecker(this.taskManager.IsOptionRoadFeatureSelected), task4);
            base.AddTaskLink(task, new ConditionChecker(this.taskManager.IsOptionStationOffsetSelected), task3);
            base.AddTaskLink(task, new ConditionChecker(this.taskManager.IsOptionRoadTieSelected), task5);
            base.AddTaskLink(task, new ConditionChecker(this.taskManager.IsOptionCustomTieSelected), task7);
            // Each forward link out of task2 has a partner back to the options task: an invalid
            // station for task4 or task5, or no tie slope for the station, returns the user to
            // task.
            base.AddTaskLink(task2, new ConditionChecker(task4.InvalidStationSelection), task);
            base.AddTaskLink(task2, new ConditionChecker(CanSelectRoadFeatureFromStation), task4);
            base.AddTaskLink(task2, new ConditionChecker(task5.InvalidStationSelection), task);
            base.AddTaskLink(task2, new ConditionChecker(CanSelectTieSlopeFromStation), task5);
            base.AddTaskLink(task2, new ConditionChecker(IsTieSlopeUnavailableForStation), task);
            base.AddTaskLink(task2, new ConditionChecker(HasTieSlopesWithOptions), task5);
            // This is the only link leaving task3, and it leads to the define-tie task on the
            // catch-point path.
            base.AddTaskLink(task3, new ConditionChecker(this.taskManager.IsDefaultRoadHalValCatchPointPath), task6);
            // task4, task5, task6 and task7 end the workflow unconditionally; task2, task3 and
            // task end it only under their guards, e.g. task2 finishes when task4 or task5 reports
            // its station selection valid.
            base.SetFinalTask(task4);
            base.SetFinalTask(task2, new ConditionChecker(taskManager.IsSelectStationOnlyWithNoUI));
            base.SetFinalTask(task3, new ConditionChecker(task3.ValidStationOffsetSelection));
            base.SetFinalTask(task2, new ConditionChecker(task4.ValidStationSelection));
            base.SetFinalTask(task2, new ConditionChecker(task5.ValidStationSelection));
            base.SetFinalTask(task3, new ConditionChecker(task5.ValidStationSelection));
            base.SetFinalTask(task, new ConditionChecker(taskManager.IsOptionIgnore));
            base.SetFinalTask(task5);
            base.SetFinalTask(task6);
            base.SetFinalTask(task7);
            base.ShouldAllTasksOpenable = true;
        }

        /// <summary>
        /// Link guard from task2 to task4; false unless the default road feature path is active,
        /// and true without further checks when the UI is hidden.
        /// </summary>
        private bool CanSelectRoadFeatureFromStation()
        {
            if (!this.taskManager.IsDefaultRoadFeaturePath())
            {
                return false;
            }
            if (base.Args.HideUI)
            {
                return true;
            }
            // The cross section is read from the workflow's own data, while the feature model
            // below comes from the args data store.
            IGCXSection xSection = base.GetData(XorStringDecoder.Decode("", 58172)) as IGCXSection;
            if (xSection == null)
            {
                return false;
            }
            IStakeoutRoadFeatureModel featureModel = base.Args.GetData(XorStringDecoder.Decode("", 62929)) as IStakeoutRoadFeatureModel;
            // With no existing feature model there is nothing to rebuild, so the link is allowed.
            if (featureModel == null)
            {
                return true;
            }
            // A non-null feature model rebuilt on this section allows the link; otherwise the
            // result falls back to the RoadSelectionFromHome flag.
            IStakeoutRoadFeatureModel newFeatureModel = ((IStakeoutRoadModel)featureModel).CreateNewStakeoutRoadModel(xSection) as IStakeoutRoadFeatureModel;
            if (newFeatureModel != null)
            {
                return true;
            }
            return WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectionFromHome.BoolValue;
        }

        /// <summary>
        /// Link guard from task2 to task5; requires the default road surface path, a Surface object
        /// type and an alignment with cross sections defined, then returns true at once when the UI
        /// is hidden.
        /// </summary>
        private bool CanSelectTieSlopeFromStation()
        {
            WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath taskPath = (WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath)base.Args.GetData(XorStringDecoder.Decode("", 60877));
            if (taskPath != WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.DefaultRoadSurfacePath)
            {
                return false;
            }
            WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType objType = (WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType)base.Args.GetData(XorStringDecoder.Decode("", 59174));
            if (objType != WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.Surface)
            {
                return false;
            }
            if (!((IGCAlignment)base.Args.GetData(XorStringDecoder.Decode("", 61651))).IsXSectionDefined)
            {
                return false;
            }
            if (base.Args.HideUI)
            {
                return true;
            }
            IGCXSection xSection = base.GetData(XorStringDecoder.Decode("", 58172)) as IGCXSection;
            // A missing section blocks the link, as does a section with no right-top slopes unless
            // RoadOuterSegmentAsTie is set.
            if (xSection == null || (!WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue && System.Linq.Enumerable.Count<IXSectionSlope>(xSection.GetSlopes(XSectionSlopeFormation.RightTop)) == 0))
            {
                return false;
            }
            IStakeoutRoadCatchPointModel catchPointModel = base.Args.GetData(XorStringDecoder.Decode("", 61123)) as IStakeoutRoadCatchPointModel;
            // With no catch-point model, or when selection started from home, the link proceeds;
            // otherwise it needs a non-null model rebuilt on this section.
            if (catchPointModel == null || WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectionFromHome.BoolValue)
            {
                return true;
            }
            return ((IStakeoutRoadModel)catchPointModel).CreateNewStakeoutRoadModel(xSection) != null;
        }

        /// <summary>
        /// Complements CanSelectTieSlopeFromStation for the task2-to-options link; it also accepts
        /// the catch-point path. Example: surface path, Surface type, a section with zero right-top
        /// slopes and RoadOuterSegmentAsTie off makes the tie-slope link false and this true, so
        /// task2 leads back to task.
        /// </summary>
        private bool IsTieSlopeUnavailableForStation()
        {
            WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath taskPath = (WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath)base.Args.GetData(XorStringDecoder.Decode("", 60877));
            if (taskPath != WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.DefaultRoadSurfacePath && taskPath != WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.DefaultRoadHalValCatchPointPath)
            {
                return false;
            }
            WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType objType = (WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType)base.Args.GetData(XorStringDecoder.Decode("", 59174));
            if (objType != WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.Surface)
            {
                return false;
            }
            if (!((IGCAlignment)base.Args.GetData(XorStringDecoder.Decode("", 61651))).IsXSectionDefined)
            {
                return false;
            }
            IGCXSection xSection = base.GetData(XorStringDecoder.Decode("", 58172)) as IGCXSection;
            // A missing section counts as unavailable here, whereas the tie-slope link guard
            // returns false for it, so a null section always sends task2 back to the options task
            // on these paths.
            if (xSection == null)
            {
                return true;
            }
            if (WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue)
            {
                return false;
            }
            return System.Linq.Enumerable.Count<IXSectionSlope>(xSection.GetSlopes(XSectionSlopeFormation.RightTop)) == 0;
        }

        /// <summary>
        /// Initial-task guard for task5; false unless the object type is Surface, the manager
        /// reports tie-only selection and a cross section is present.
        /// </summary>
        private bool IsSelectTieSlopeInitialPath()
        {
            WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType objType = (WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType)base.Args.GetData(XorStringDecoder.Decode("", 59174));
            if (objType != WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.Surface)
            {
                return false;
            }
            if (!this.taskManager.IsSelectRoadTieOnly())
            {
                return false;
            }
            IGCXSection xSection = base.GetData(XorStringDecoder.Decode("", 58172)) as IGCXSection;
            if (xSection == null)
            {
                return false;
            }
            // Any right-top slope makes the tie-slope task a valid starting panel.
            if (System.Linq.Enumerable.Count<IXSectionSlope>(xSection.GetSlopes(XSectionSlopeFormation.RightTop)) > 0)
            {
                return true;
            }
            if (WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue)
            {
                // Point counts are summed over all right-top polylines; e.g. two polylines of two
                // points each give 4, which exceeds 3 and returns true.
                int pointCount = 0;
                foreach (IGCPolyline polyline in xSection.GetPolylines(XSectionPolylineType.RightTop))
                {
                    pointCount += ((IGCReadonlyPolyline)polyline).PointCount;
                }
                if (pointCount > 3)
                {
                    return true;
                }
            }
            return !WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDefinedCustomTie.BoolValue || true;
        }

        /// <summary>
        /// Link guard from task2 to task5 when options are shown; true only for a Surface type with
        /// a cross section holding at least one right-top slope.
        /// </summary>
        private bool HasTieSlopesWithOptions()
        {
            WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType objType = (WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType)base.Args.GetData(XorStringDecoder.Decode("", 59174));
            if (objType != WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.Surface)
            {
                return false;
            }
            if (!this.taskManager.IsShowOptionEnabled())
            {
                return false;
            }
            IGCXSection xSection = base.GetData(XorStringDecoder.Decode("", 58172)) as IGCXSection;
            return xSection != null && System.Linq.Enumerable.Count<IXSectionSlope>(xSection.GetSlopes(XSectionSlopeFormation.RightTop)) > 0;
        }
    }
}
