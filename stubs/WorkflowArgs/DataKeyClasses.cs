// Stand-in for the host application: classes of data keys that workflows and their callers share.
namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class WorkflowArgs_StakePoint
    {
        public const string InitialAlignment = "WorkflowArgs_StakePoint.InitialAlignment";
        public const string InitialStakeoutObject = "WorkflowArgs_StakePoint.InitialStakeoutObject";
        public const string Point = "WorkflowArgs_StakePoint.Point";
    }

    public static class WorkflowArgsField
    {
        public const string FXLCodeProperties = "WorkflowArgsField.FXLCodeProperties";
        public const string FeatureCode = "WorkflowArgsField.FeatureCode";
        public const string IsFixLine = "WorkflowArgsField.IsFixLine";
    }

    public static class WorkflowArgsDefinition
    {
        public const string FxlAttribute = "WorkflowArgsDefinition.FxlAttribute";
        public const string NowHasNoValidPoltline = "WorkflowArgsDefinition.NowHasNoValidPoltline";
    }

    public static class SCS900WorkflowArgsKeys
    {
        public const string MapInstance = "SCS900WorkflowArgsKeys.MapInstance";
        public const string PointList = "SCS900WorkflowArgsKeys.PointList";
    }

    public static class WorkflowArgsParser
    {
        public static class PointFilterParser
        {
            public const string PointRoleMask = "WorkflowArgsParser.PointFilterParser.PointRoleMask";
        }

        public static class SelectObjectsWorkflowArgs
        {
            public const string PointDestination = "WorkflowArgsParser.SelectObjectsWorkflowArgs.PointDestination";
        }
    }

    public static class WorkflowArgsData
    {
        public const string DATA_FXL_CODE_ATTRIBUTE = "WorkflowArgsData.DATA_FXL_CODE_ATTRIBUTE";
        public const string DATA_FXL_LINE_CODE_ONLY = "WorkflowArgsData.DATA_FXL_LINE_CODE_ONLY";
        public const string DATA_FXL_POINT_CODE_ONLY = "WorkflowArgsData.DATA_FXL_POINT_CODE_ONLY";
        public const string DATA_LAST_EDITED_FXL_CODE = "WorkflowArgsData.DATA_LAST_EDITED_FXL_CODE";
        public const string DATA_MODAL_WORKFLOW = "WorkflowArgsData.DATA_MODAL_WORKFLOW";
        public const string DATA_SELECT_FXL_CODE = "WorkflowArgsData.DATA_SELECT_FXL_CODE";
    }

    public static class WorkflowArgsKeywords
    {
        public const string GENERIC_FXL = "WorkflowArgsKeywords.GENERIC_FXL";
    }

    public static class WorkflowArgsKeys
    {
        public static class CommonWorkflowArgsCoordinateAction
        {
            public const string ID = "WorkflowArgsKeys.CommonWorkflowArgsCoordinateAction.ID";
        }
    }

    public static class WorkflowArgKeys
    {
        public const string AK_CONTEXT_HELP_TOPIC = "WorkflowArgKeys.AK_CONTEXT_HELP_TOPIC";
        public const string AK_FINISHED_TASK_DELEGATE = "WorkflowArgKeys.AK_FINISHED_TASK_DELEGATE";
        public const string GISMapObject = "WorkflowArgKeys.GISMapObject";
    }

    public static class WorkflowArgData
    {
        public const string HelpIcons = "WorkflowArgData.HelpIcons";
    }

    public static class WorkflowArgKeywords
    {
        public const string ArgKeyword_SHOT_TYPE = "WorkflowArgKeywords.ArgKeyword_SHOT_TYPE";
    }

    public static class WorkflowArgParameters
    {
        public const string LocationForGCPointCreation = "WorkflowArgParameters.LocationForGCPointCreation";
    }

    public static class WorkflowsArgsConstants
    {
        public const string SelectedEntity = "WorkflowsArgsConstants.SelectedEntity";
        public const string ThematicData = "WorkflowsArgsConstants.ThematicData";
    }

    public static class SCS900ArgsKeys
    {
        public const string AdvancedMeasurementsLicensed = "SCS900ArgsKeys.AdvancedMeasurementsLicensed";
        public const string CreateStatusItems = "SCS900ArgsKeys.CreateStatusItems";
        public const string IsStationSetup = "SCS900ArgsKeys.IsStationSetup";
        public const string OutputPath = "SCS900ArgsKeys.OutputPath";
        public const string ShowChangeFacePrompt = "SCS900ArgsKeys.ShowChangeFacePrompt";
        public const string TaskLogger = WorkflowArgNames.TS_LOGGER;
    }

    public static class WFArgConstant
    {
        public const string CHOOSE_POINT_WORKING_PLANE = "WFArgConstant.CHOOSE_POINT_WORKING_PLANE";
        public const string CURRENT_ALIGNMENT = "WFArgConstant.CURRENT_ALIGNMENT";
        public const string CURRENT_XSECTION = "WFArgConstant.CURRENT_XSECTION";
        public const string ROAD_SELECTION_TASK_PATH = StakeoutRoadSettingWorkflowArgs.ROAD_SELECTION_TASK_PATH;
        public const string STAKEOUT_ROAD_OBJECT = "WFArgConstant.STAKEOUT_ROAD_OBJECT";
    }

    public static class ArgKeys
    {
        public const string DESGIN_POINTS = "ArgKeys.DESGIN_POINTS";
        public const string MEASURED_SURFACE_PATH = "ArgKeys.MEASURED_SURFACE_PATH";
    }

    public static class ArgDictionary
    {
        // The control point, the measured position and the result: the keys the check result tasks read and write.
        public const string BaseLocation = "CalcPos";
        public const string FromMenu = "ArgDictionary.FromMenu";
        public const string LogResult = "DispResult";
        public const string MovedTo = "MeasPos";
        public const string OpenSessionPointName = "ArgDictionary.OpenSessionPointName";
        public const string SetAsBase = "ArgDictionary.SetAsBase";
    }

    public static class ArgumentStrings
    {
        public const string m_StakeoutLineAlignmentArgs = "ArgumentStrings.m_StakeoutLineAlignmentArgs";
        public const string m_StakeoutLineCheckFeatureWorkflowArgs = "ArgumentStrings.m_StakeoutLineCheckFeatureWorkflowArgs";
        public const string m_StakeoutLinePreviousFeatureArgs = "ArgumentStrings.m_StakeoutLinePreviousFeatureArgs";
        public const string m_StakeoutLineSelectedStationArgs = "ArgumentStrings.m_StakeoutLineSelectedStationArgs";
    }

    public static class SCS900ArgumentType
    {
        public const string HalElements = Brimeto.SCS900.Resources.KeyInRoadDataKeys.DK_HAL_ELEMENTS;
        public const string KeyInRoadBuilder = Brimeto.SCS900.Resources.KeyInRoadDataKeys.DK_KEYINROAD_BUILDER;
        public const string POBInformation = "SCS900ArgumentType.POBInformation";
    }
}
