// Stand-in for the host application: argument keys of the host workflows that the features start.
namespace Brimeto.SCS900.Framework.Workflow
{
    public static class MeasureControlPointArgSet
    {
        public const string FIRST_TOPBAR = "TopbarSetting1";
        public const string SECOND_TOPBAR = "TopbarSetting2";
    }

    public static class MeasureProgressArgSet
    {
        public const string STAKEOUT_POINT_FLAG = "MeasureProgressArgSet.STAKEOUT_POINT_FLAG";
        public const string FIRST_POINT_FLAG = "MeasureProgressArgSet.FIRST_POINT_FLAG";
    }

    public static class MeasureTSDataArgSet
    {
        public const string IS_AUTOMATIC_MEASURE = "MeasureTSDataArgSet.IS_AUTOMATIC_MEASURE";
    }

    public static class Keywords
    {
        public const string PARAM_DEFAULT_NAMESUFFIX = "Keywords.PARAM_DEFAULT_NAMESUFFIX";
        public const string PARAM_FXL_ATTRIBUTES = "Keywords.PARAM_FXL_ATTRIBUTES";
    }

    public static class CommonWorkflowArgDefs
    {
        public const string ShowAttributeForm = "CommonWorkflowArgDefs.ShowAttributeForm";
    }

    public static class BasicMeasureWorkflowArgDefs
    {
        public const string HidePlan = "BasicMeasureWorkflowArgDefs.HidePlan";
    }

    /// <summary>Keys of the change measure method workflow's arguments.</summary>
    public static class ChangeMeasureMethodWorkflow
    {
        public const string IgnoreMachineTypeSelection = "ChangeMeasureMethodWorkflow.IgnoreMachineTypeSelection";
        public const string ShowBackButton_Param = "ChangeMeasureMethodWorkflow.ShowBackButton_Param";
    }

    /// <summary>Keys of the status presenter's arguments.</summary>
    public static class StatusPresenterForm
    {
        public const string BatteryInfo = "StatusPresenterForm.BatteryInfo";
    }

    /// <summary>The road base (design surface) that a view shows; the key its workflow reads it by.</summary>
    public class RoadBaseView
    {
        public const string CurrentBaseView = "RoadBaseView.CurrentBaseView";
    }
}

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>Kinds of object SaveObjectWorkflowArgs.LastObjectType records, as the save workflow counts them.</summary>
    public enum saveObjectTypes
    {
        POINTS,
        LINES,
    }

    /// <summary>Kinds of measured object (SaveObjectWorkflowArgs.LastObjectType).</summary>
    public enum ObjectType
    {
        MeasurePoint,
        MeasureLine,
    }
}

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>Builds the status bar items a panel workflow shows (SCS900ArgsKeys.CreateStatusItems).</summary>
    public delegate System.Collections.Generic.List<IWorkflowStatusItem> CreateStatusItemsDelegate(PanelBasedWorkflow workflow);
}

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>Keys of the connect-to-GPS workflow's arguments.</summary>
    public static class ConnectToGpsWorkFlow
    {
        public static class GeoidSelectionArgs
        {
            public static class CurrentGeoidType
            {
                public const string Arg = "ConnectToGpsWorkFlow.GeoidSelectionArgs.CurrentGeoidType";
            }
        }
    }

    /// <summary>Keys of the antenna setup workflow's arguments.</summary>
    public static class AntennaSetupWorkflow
    {
        public const string RoverConnectedArg = "AntennaSetupWorkflow.RoverConnectedArg";
    }
}
