// Stand-in for the host application: creates workflows and runs them headless, one user action at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// Creates workflows (by WORKFLOW_TYPE or class name) and runs them. Workflows run on one
    /// workflow thread, as on the device's UI thread: Execute is modal there (a nested loop that
    /// takes the user's actions), so a child workflow started from a task becomes the active one
    /// until it ends. Start/Accept/Cancel called from another thread (a test, the start program)
    /// are handed to that thread and return once it waits for the user again.
    /// </summary>
    public class WorkflowManager
    {
        public const string INHIBIT_REQUIRED_FIELD = "INHIBIT_REQUIRED_FIELD";
        public const string HIDE_CONTROLLER = "HIDE_CONTROLLER";

        /// <summary>Workflow kinds beyond WORKFLOW_TYPE; cast to WORKFLOW_TYPE to create them.</summary>
        public enum WorkflowTypeEx
        {
            INSTRUMENT_CONTROL = 10000,
        }

        private static readonly WorkflowManager instance = new WorkflowManager();

        private readonly object sync = new object();
        private readonly Queue<System.Action> actions = new Queue<System.Action>();
        private readonly List<WorkflowBase> running = new List<WorkflowBase>();
        private Thread thread;
        private bool waiting;
        private long posted;
        private long taken;
        private Exception lastError;

        protected WorkflowManager()
        {
            ActionTimeout = TimeSpan.FromSeconds(60);
        }

        public static WorkflowManager Instance
        {
            get { return instance; }
        }

        /// <summary>The keys of the data workflows hand back.</summary>
        public WorkflowManagerKeys Keys { get; } = new WorkflowManagerKeys();

        /// <summary>The UI factory workflows build their panels with (set by the start or a test).</summary>
        public IGCUIFactory UIFactory { get; set; }

        /// <summary>The maps of the application that map-based tasks show.</summary>
        public Brimeto.SCS900.Framework.Map.IGCMapManager MapManager
        {
            get
            {
                lock (sync)
                {
                    return mapManager ?? (mapManager = new Brimeto.SCS900.Framework.Map.GCMapManager());
                }
            }

            set
            {
                lock (sync)
                {
                    mapManager = value;
                }
            }
        }

        private Brimeto.SCS900.Framework.Map.IGCMapManager mapManager;

        /// <summary>How long a user action may take before Invoke gives up.</summary>
        public TimeSpan ActionTimeout { get; set; }

        /// <summary>The workflow that shows its panel now (the innermost running one), or null.</summary>
        public IWorkflow ActiveWorkflow
        {
            get
            {
                lock (sync)
                {
                    return running.Count == 0 ? null : running[running.Count - 1];
                }
            }
        }

        /// <summary>Creates the project's workflow class named like the member, else a stand-in that ends at once.</summary>
        public IWorkflow CreateWorkflow(WORKFLOW_TYPE type)
        {
            string name = Enum.IsDefined(typeof(WORKFLOW_TYPE), type)
                ? type.ToString()
                : Enum.IsDefined(typeof(WorkflowTypeEx), (int)type) ? ((WorkflowTypeEx)(int)type).ToString() : type.ToString();
            string className;
            return CreateWorkflow(workflowClasses.TryGetValue(type, out className) ? className : name);
        }

        /// <summary>WORKFLOW_TYPE members whose workflow class the host names otherwise.</summary>
        private static readonly Dictionary<WORKFLOW_TYPE, string> workflowClasses = new Dictionary<WORKFLOW_TYPE, string>
        {
            { WORKFLOW_TYPE.GENERALREPORT, "GeneralReportWorkflow" },
            { WORKFLOW_TYPE.wftGeneralReport, "GeneralReportWorkflow" },
            { WORKFLOW_TYPE.FIELD_COMPUTE_POINTS_ADD_POINT, "PointManagerAddWorkflow" },
            { WORKFLOW_TYPE.WORKFLOW_FEATURESET_POINT_MANAGER, "PointManagerWorkflow" },
            { WORKFLOW_TYPE.WORKFLOW_TYPE_POINT_MANAGER, "PointManagerWorkflow" },
            { WORKFLOW_TYPE.FXL_ATTRIBUTE_EDIT, "FxlAttributeEditWorkflow" },
            { WORKFLOW_TYPE.FXLFILE_EDIT, "FxlNewCodeEditWorkflow" },
            { WORKFLOW_TYPE.COMPACT_OBJECT, "SupervisorReportMarkUpWorkflow" },
            { WORKFLOW_TYPE.WORKFLOW_ICON_HELP, "IconHelpWorkflow" },
            { WORKFLOW_TYPE.TAKE_PHOTO, "TakePhotoUsingCameraWorkflow" },
            { WORKFLOW_TYPE.wfConfigureTopbar, "ConfigureTopbarWorkflow" },
            { WORKFLOW_TYPE.POINT_SAVING, "StoreCreatedPointsWorkflow" },
            { WORKFLOW_TYPE.WORKFLOW_TYPE_CREATE_STATION_FROM_CURVE, "StoreCreatedPointsWorkflow" },
            { WORKFLOW_TYPE.WORKFLOW_TYPE_CREATE_STAKEOUT_POINT_WORKFLOW, "StoreCreatedPointsWorkflow" },
            { WORKFLOW_TYPE.WORKFLOW_TYPE_STAKEOUT_POINT, "StoreCreatedPointsWorkflow" },
            { WORKFLOW_TYPE.STAKEOUT_CATCHPOINT_SETTING, "StakeoutCatchPointSettingWorkflow" },
            { WORKFLOW_TYPE.COGO_WORKFLOW_IMPORT_XSECTION, "ImportRoadTemplateWorkflow" },
            { WORKFLOW_TYPE.COGO_WORKFLOW_SAVE_ROAD_TEMPLATE, "ExportRoadTemplateWorkflow" },
            { WORKFLOW_TYPE.COGO_WORKFLOW_SAVE_ROAD_TEMPLATE_WITH_MODEL, "SaveRoadTemplateWorkflow" },
            { WORKFLOW_TYPE.WORKFLOW_EZLEVEL, "EZLevelWindowWorkflow" },
            { WORKFLOW_TYPE.SCANNING_MEASURE_WORKFLOW, "StockpileScanRunningWorkflow" },
            { WORKFLOW_TYPE.CHECK_CONFIRM, "CheckConfirmWorkflow" },
            { WORKFLOW_TYPE.VIEW_RESULTS, "ViewResultsWorkflow" },
            { WORKFLOW_TYPE.WF_COLLECT_WITH_TS, "CollectWithTSWorkflow" },
            { WORKFLOW_TYPE.WORKFLOW_REPORT, "ReportWorkflow" },
            { WORKFLOW_TYPE.WORKFLOW_ADD_POINT_TO_DB, "AddPointToDBWorkflow" },
            // Members the code opens the project's own workflows by (README: Joined names).
            { WORKFLOW_TYPE.CALIBRATIONREPORT, "CalibrationReportWorkflow" },
            { WORKFLOW_TYPE.MOVEBASE, "MoveBaseWorkflow" },
            { WORKFLOW_TYPE.CAMERA_SETTINGS, "CameraSettingsWorkflow" },
            { WORKFLOW_TYPE.EDIT_CHANGE_TARGET, "ChangeTargetWorkflow" },
            { WORKFLOW_TYPE.TURN_TO_TARGET, "TurnToTargetWorkflow" },
            { WORKFLOW_TYPE.SearchTarget, "SearchTargetWorkflow" },
            { WORKFLOW_TYPE.DEFINE_PLANE, "DefinePlaneWorkflow" },
            { WORKFLOW_TYPE.Define_Plane_Points, "ThreePointPlaneWorkflow" },
            { WORKFLOW_TYPE.EZLEVELSETTINGSNEW, "EZLevelSettingsWorkflow" },
            { WORKFLOW_TYPE.KeyInRoadSettings, "KeyInRoadSettingsWorkflow" },
            { WORKFLOW_TYPE.Stakeout_Road_Settings, "StakeoutRoadSettingWorkflow" },
            { WORKFLOW_TYPE.wfRoadSettings, "StakeoutRoadFeatureSettingWorkflow" },
            { WORKFLOW_TYPE._SideSlopeWorkflow, "SideSlopeWorkflow" },
            { WORKFLOW_TYPE.SHOW_3D_SURFACE_GRAPH, "Show3DViewWorkflow" },
            { WORKFLOW_TYPE.ComputeDeltaValues, "BenchMyRoverResultsWorkflow" },
            { WORKFLOW_TYPE.VersionWarning, "VersionWarningWorkflow" },
            { WORKFLOW_TYPE.MARK_CP_SETTING, "StakeoutCatchPointSettingWorkflow" },
            { WORKFLOW_TYPE.STAKEOUT_CATCH_SETTING, "StakeoutCatchPointSettingWorkflow" },
            // Host steps a job waits on: the licence step, shots, top of stake and record steps, and the project classes that answer others.
            { WORKFLOW_TYPE.STAKEOUT_DESIGN_LICENSING, "StakeoutLicensingWorkflow" },
            { WORKFLOW_TYPE.Measure, "CollectWithTSWorkflow" },
            { WORKFLOW_TYPE.MeasureWorkflow, "CollectWithTSWorkflow" },
            { WORKFLOW_TYPE.TS_SHOT_COLLECTION, "CollectWithTSWorkflow" },
            { WORKFLOW_TYPE.TS_TARGET_SETUP_ELEVATION, "CollectWithTSWorkflow" },
            { WORKFLOW_TYPE.WORKFLOW_TYPE_MEASURETSDATA, "TsMeasureControlPointWorkflow" },
            { WORKFLOW_TYPE.WORKFLOW_TYPE_MEASUREPROGRESS, "MeasureProgressWorkflow" },
            { WORKFLOW_TYPE.WF_ExecuteTransient, "MeasureModeSettingsWorkflow" },
            { WORKFLOW_TYPE.SIDE_SHOT, "SideShotWorkflow" },
            { WORKFLOW_TYPE.wfRoadSettingRoadFeatureOffset, "SelectRoadFeatureOffsetWorkflow" },
            { WORKFLOW_TYPE.CREATE_ROAD_INSPECTION, "SelectCheckObjFromMapWorkflow" },
            { WORKFLOW_TYPE.FOOTPRINT, "FootprintWorkflow" },
            { WORKFLOW_TYPE.STAKE_SIMPLE_POINT_AND_LINE_RESULT, "StakeResultWorkflow" },
            { WORKFLOW_TYPE.STAKE_ROAD_RESULT, "StakeResultWorkflow" },
            { WORKFLOW_TYPE.WF_TEXT_REPORT, "StakeMarkResultWorkflow" },
            { WORKFLOW_TYPE.WF_DIAGRAM_REPORT, "StakeMarkResultWorkflow" },
            { WORKFLOW_TYPE.StakeoutRecordPrompt, "StakeoutRecordPromptWorkflow" },
            { WORKFLOW_TYPE.StakeoutRecordPromptWithDiagram, "StakeoutRecordPromptWorkflow" },
            { WORKFLOW_TYPE.ControlPointCoordModify, "CheckControlPointResultWorkflow" },
            { WORKFLOW_TYPE.RequestMapCenterLocation, "EnterPlaneCenterPointWorkflow" },
            { WORKFLOW_TYPE.WORKFLOW_TYPE_SELECT_LOCATION, "ComputeDatumShiftResultsWorkflow" },
            // The host's road selection, and what it made as the catch point feature reads it (StakeoutRoadSelectionWorkflow).
            { WORKFLOW_TYPE.Stakeout_Roadway_Selection, "StakeoutRoadSelectionWorkflow" },
            { WORKFLOW_TYPE.WORKFLOW_TYPE_CREATE_STAKEOUT_ROAD_CATCHPOINT_MODEL, "StakeoutRoadSelectionWorkflow" },
            // The same selection as the road features read its road feature and road surface models (StakeoutRoadSelectionWorkflow).
            { WORKFLOW_TYPE.Stakeout_Road_Feature_Setting, "StakeoutRoadSelectionWorkflow" },
            { WORKFLOW_TYPE.wfFeatureBegin, "StakeoutRoadSelectionWorkflow" },
            { WORKFLOW_TYPE.Workflow_ISRoadSurfaceStakeoutSettings, "StakeoutRoadSelectionWorkflow" },
            // The road features' stake report, which names the staked point (StakeoutRoadReportWorkflow).
            { WORKFLOW_TYPE.Stakeout_Report, "StakeoutRoadReportWorkflow" },
            { WORKFLOW_TYPE.Stakeout_Diagram_Report, "StakeoutRoadReportWorkflow" },
            { WORKFLOW_TYPE.Workflow_NLStakeMarking, "StakeoutRoadReportWorkflow" },
            { WORKFLOW_TYPE.Workflow_NLStakeMarkingWithGraphic, "StakeoutRoadReportWorkflow" },
        };

        /// <summary>Args classes the host registers for workflow classes whose constructor names only IWorkflowArgs.</summary>
        private static readonly Dictionary<string, string> registeredArgs = new Dictionary<string, string>
        {
            { "MemoryReportWorkflow", "Brimeto.SCS900.FeatureSet.Workflows.GenerateMemoryReportArgs" },
            { "ReviewDesignFeaturesSaveComputationWorkflow", "Brimeto.TELMELIX.FeatureSet.ReviewDesignFeaturesSaveComputationWorkflowArgs" },
            { "TapHoldStakeoutReport", "Brimeto.SCS900.Framework.WorkflowArgs.TapHoldStakeMarkingWorkflowArgs" },
            { "OffsetPointWorflow", "Brimeto.SCS900.FeatureSet.OffsetPointWorkflowArgs" },
            { "IssueFXLMarkUpWorkflow", "Brimeto.SCS900.Framework.WorkflowArgs.SaveObjectWorkflowArgs" },
            { "ShowDiagramWorkfow", "Brimeto.SCS900.Framework.WorkflowArgs.ShowDiagramWorkflowArgs" },
            { "TakePhotoUsingCameraWorkflow", "Brimeto.SCS900.Framework.Workflow.TakePhotoArgs" },
            { "Define2DObjectElevationWorkflow", "Brimeto.SCS900.Framework.WorkflowArgs.Define2DObjectElevationWorkflowArgs" },
            { "SelectPointFromMapWorkflow", "Brimeto.SCS900.Framework.WorkflowArgs.SelectObjectsWorkflowArgs" },
            { "SelectPointWithDirectionWorkflow", "Brimeto.SCS900.Framework.WorkflowArgs.SelectObjectsWorkflowArgs" },
            { "ManholeWorkflow", "Brimeto.SCS900.Framework.WorkflowArgs.ManholeInspectionSettingsArgs" },
            { "MeasurePointWithFXLCodeWorkflow", "Brimeto.SCS900.Framework.WorkflowArgs.SaveObjectWorkflowArgs" },
            { "MeasureLineWithFXLCodeWorkflow", "Brimeto.SCS900.Framework.WorkflowArgs.SaveObjectWorkflowArgs" },
            { "StakeoutCatchPointSettingWorkflow", "Brimeto.SCS900.Framework.WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs" },
        };

        private readonly Dictionary<Type, IWorkflowArgs> keptArgs = new Dictionary<Type, IWorkflowArgs>();

        /// <summary>
        /// Workflow classes whose args the code writes into one creation and reads from a later one (the catch point
        /// features hand the multi-stake features their data so: BaseMultiStakeCatchPointFeature.cs:266, 300, 551).
        /// </summary>
        private static readonly HashSet<string> keptFromCreation = new HashSet<string> { "StakeoutCatchPointSettingWorkflow" };

        /// <summary>
        /// The args the host keeps for a workflow class (made on the first ask), which a calling feature fills
        /// before it runs the workflow: workflows of that class created afterwards run with this object.
        /// </summary>
        public IWorkflowArgs GetWorkflowArgs(string className)
        {
            Type type = FindWorkflowClass(className);
            if (type == null)
            {
                throw new ArgumentException("No workflow class '" + className + "'.");
            }

            lock (sync)
            {
                IWorkflowArgs args;
                if (!keptArgs.TryGetValue(type, out args))
                {
                    ConstructorInfo ctor;
                    args = NewArgs(type, out ctor) ?? ((IWorkflow)CreateWithArgs(type, null)).Args;
                    keptArgs[type] = args;
                }

                return args;
            }
        }

        /// <summary>Creates the workflow class with this name (simple or full), else a stand-in that ends at once.</summary>
        public IWorkflow CreateWorkflow(string className)
        {
            Type type = FindWorkflowClass(className);
            if (type == null)
            {
                return new StandInWorkflow(className, new BaseWorkflowArgs());
            }

            IWorkflowArgs kept;
            lock (sync)
            {
                keptArgs.TryGetValue(type, out kept);
            }

            // The host keeps one args object per settings workflow class that the code reads back later, from its first creation on.
            var workflow = (IWorkflow)CreateWithArgs(type, kept);
            lock (sync)
            {
                if (!keptArgs.ContainsKey(type) && keptFromCreation.Contains(type.Name))
                {
                    keptArgs[type] = workflow.Args;
                }
            }

            return workflow;
        }

        public WorkflowArgsQuickModifier CreateWorkflowArgsQuickModifier(Type argsType)
        {
            return new WorkflowArgsQuickModifier(argsType);
        }

        /// <summary>Params keep their values in memory only: there is nothing stored to read back.</summary>
        public void ReloadAllParams()
        {
        }

        /// <summary>
        /// Runs a user action (a button press, a value entered) on the workflow thread and waits until
        /// the workflows wait for the user again. Exceptions of the action are thrown here.
        /// </summary>
        public void Invoke(System.Action action)
        {
            if (Thread.CurrentThread == thread)
            {
                action();
                return;
            }

            long ticket;
            lock (sync)
            {
                EnsureThread();
                lastError = null;
                actions.Enqueue(action);
                ticket = ++posted;
                Monitor.PulseAll(sync);
                DateTime deadline = DateTime.UtcNow + ActionTimeout;
                while (!(taken >= ticket && waiting && actions.Count == 0))
                {
                    TimeSpan left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        throw new TimeoutException("The workflow did not come back to wait for the user.");
                    }

                    Monitor.Wait(sync, left);
                }

                if (lastError != null)
                {
                    Exception error = lastError;
                    lastError = null;
                    throw new InvalidOperationException("The workflow action failed: " + error.Message, error);
                }
            }
        }

        /// <summary>Queues an action for the workflow thread without waiting (a posted event).</summary>
        internal void Post(System.Action action)
        {
            lock (sync)
            {
                EnsureThread();
                actions.Enqueue(action);
                posted++;
                Monitor.PulseAll(sync);
            }
        }

        /// <summary>A hidden window of the workflow thread, for code that hands work to a WinForms window from other threads.</summary>
        public System.Windows.Forms.Form Window
        {
            get
            {
                Invoke(() =>
                {
                    if (window == null)
                    {
                        var form = new System.Windows.Forms.Form();
                        form.CreateControl();
                        IntPtr handle = form.Handle;
                        window = form;
                    }
                });
                return window;
            }
        }

        private System.Windows.Forms.Form window;

        /// <summary>
        /// Ends every running workflow, innermost first, as the host does when it closes; the start
        /// and tests use it so that a job left open does not stay active for the next one.
        /// </summary>
        public void CloseAll()
        {
            for (int i = 0; i < 100 && ActiveWorkflow is WorkflowBase open; i++)
            {
                Invoke(() => open.Finish(WorkflowResult.Cancelled));
            }
        }

        internal void Begin(WorkflowBase workflow)
        {
            lock (sync)
            {
                running.Add(workflow);
            }
        }

        internal void End(WorkflowBase workflow)
        {
            lock (sync)
            {
                running.Remove(workflow);
                Monitor.PulseAll(sync);
            }
        }

        /// <summary>Modal loop: runs the user's actions until the workflow ends.</summary>
        internal void RunUntilFinished(WorkflowBase workflow)
        {
            if (Thread.CurrentThread != thread)
            {
                throw new InvalidOperationException(
                    "A workflow waiting for the user can only run on the workflow thread: start it with Start() " +
                    "or call the code that runs it through WorkflowManager.Instance.Invoke.");
            }

            while (!workflow.IsFinished)
            {
                RunNextAction();
            }
        }

        private void EnsureThread()
        {
            if (thread != null)
            {
                return;
            }

            thread = new Thread(() =>
            {
                while (true)
                {
                    RunNextAction();
                }
            });
            thread.IsBackground = true;
            thread.Name = "Workflow";
            thread.Start();
        }

        private void RunNextAction()
        {
            System.Action action;
            lock (sync)
            {
                while (actions.Count == 0)
                {
                    waiting = true;
                    Monitor.PulseAll(sync);
                    if (window == null)
                    {
                        Monitor.Wait(sync);
                        continue;
                    }

                    // Work handed to the window from other threads runs here while the thread waits.
                    Monitor.Wait(sync, 10);
                    Monitor.Exit(sync);
                    try
                    {
                        System.Windows.Forms.Application.DoEvents();
                    }
                    finally
                    {
                        Monitor.Enter(sync);
                    }
                }

                waiting = false;
                action = actions.Dequeue();
                taken++;
            }

            try
            {
                action();
            }
            catch (Exception e)
            {
                lock (sync)
                {
                    lastError = e;
                }
            }
        }

        private static Type FindWorkflowClass(string className)
        {
            if (string.IsNullOrEmpty(className))
            {
                return null;
            }

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (Type type in types)
                {
                    if ((type.Name == className || type.FullName == className) && !type.IsAbstract &&
                        typeof(IWorkflow).IsAssignableFrom(type) && type != typeof(StandInWorkflow))
                    {
                        return type;
                    }
                }
            }

            return null;
        }

        /// <summary>Constructs the workflow with the kept args, else fresh ones (the args class its constructor names, or the host registers, when it can be made).</summary>
        private static object CreateWithArgs(Type type, IWorkflowArgs kept)
        {
            ConstructorInfo ctor;
            IWorkflowArgs args = NewArgs(type, out ctor, kept == null);
            if (ctor != null)
            {
                return Invoke(ctor, new object[] { kept ?? args });
            }

            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            ConstructorInfo plain = type.GetConstructor(flags, null, Type.EmptyTypes, null);
            if (plain == null)
            {
                throw new MissingMethodException(type.FullName + " has no constructor taking IWorkflowArgs.");
            }

            return Invoke(plain, new object[0]);
        }

        /// <summary>The args the host makes for a workflow class (null where it takes none), and the constructor that takes them.</summary>
        private static IWorkflowArgs NewArgs(Type type, out ConstructorInfo argsCtor, bool create = true)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            foreach (ConstructorInfo ctor in type.GetConstructors(flags))
            {
                ParameterInfo[] parameters = ctor.GetParameters();
                if (parameters.Length == 1 && typeof(IWorkflowArgs).IsAssignableFrom(parameters[0].ParameterType))
                {
                    argsCtor = ctor;
                    if (!create)
                    {
                        return null;
                    }

                    Type argsType = parameters[0].ParameterType;
                    bool canCreate = !argsType.IsAbstract && !argsType.IsInterface &&
                                     argsType.GetConstructor(flags, null, Type.EmptyTypes, null) != null;
                    if (!canCreate)
                    {
                        // The host hands a workflow named NameWorkflow the args class NameArgs beside it, where there is one.
                        string argsName = type.Namespace + "." + (type.Name.EndsWith("Workflow") ? type.Name.Substring(0, type.Name.Length - 8) : type.Name) + "Args";
                        string registered;
                        Type named = registeredArgs.TryGetValue(type.Name, out registered)
                            ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(registered)).FirstOrDefault(t => t != null)
                            : type.Assembly.GetType(argsName);
                        if (named != null && argsType.IsAssignableFrom(named) && !named.IsAbstract && named.GetConstructor(flags, null, Type.EmptyTypes, null) != null)
                        {
                            argsType = named;
                            canCreate = true;
                        }
                    }

                    return (IWorkflowArgs)(canCreate ? Activator.CreateInstance(argsType, true) : new BaseWorkflowArgs());
                }
            }

            argsCtor = null;
            return null;
        }

        private static object Invoke(ConstructorInfo ctor, object[] args)
        {
            try
            {
                // Where the runtime can (DoNotWrapExceptions), the constructor's error comes out as it was thrown, with where it stood.
                return ctor.Invoke((BindingFlags)0x02000000, null, args, null);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }
    }
}

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>The keys under which workflows hand back what they made.</summary>
    public sealed class WorkflowManagerKeys
    {
        /// <summary>The key of the objects a checking workflow hands back.</summary>
        public string CONTROL
        {
            get { return Brimeto.SCS900.Constants.CONTROL; }
        }
    }
}
