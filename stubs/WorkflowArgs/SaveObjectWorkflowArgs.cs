// Stand-in for the host application: the SaveObjectWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public class SaveObjectWorkflowArgs : BaseWorkflowArgs
    {
        public const string CheckMaskFlag = "SaveObjectWorkflowArgs.CheckMaskFlag";
        public const string DefaultNameToShow = "SaveObjectWorkflowArgs.DefaultNameToShow";
        public const string IsStaticMode = "SaveObjectWorkflowArgs.IsStaticMode";
        public const string LastDeviceRawDataInfo = "SaveObjectWorkflowArgs.LastDeviceRawDataInfo";
        public const string LastPoint = "SaveObjectWorkflowArgs.LastPoint";
        public const string LastPointInspectionGroup = "SaveObjectWorkflowArgs.LastPointInspectionGroup";
        public const string LastPointLocalGrid = "SaveObjectWorkflowArgs.LastPointLocalGrid";
        public const string LastPointLocation = "SaveObjectWorkflowArgs.LastPointLocation";
        public const string LastPointNameType = "SaveObjectWorkflowArgs.LastPointNameType";
        public const string LastPointNote = "SaveObjectWorkflowArgs.LastPointNote";
        public const string LastPointOwnerPoint = "SaveObjectWorkflowArgs.LastPointOwnerPoint";
        public const string LastPointRawData = "SaveObjectWorkflowArgs.LastPointRawData";
        public const string LastPointSubType = "SaveObjectWorkflowArgs.LastPointSubType";
        public const string LastStaticPointName = "SaveObjectWorkflowArgs.LastStaticPointName";
        public const string PointName = "SaveObjectWorkflowArgs.PointName";
        public const string PointNameSuffix = "SaveObjectWorkflowArgs.PointNameSuffix";
        public const string PointNameType = "SaveObjectWorkflowArgs.PointNameType";
        public const string ShotData = "SaveObjectWorkflowArgs.ShotData";
        public const string Subtype = "SaveObjectWorkflowArgs.Subtype";

        public static readonly BoolParam CloseOnCompletion = new BoolParam("SaveObjectWorkflowArgs.CloseOnCompletion", null, false);
        public static readonly BoolParam DisableForLine = new BoolParam("SaveObjectWorkflowArgs.DisableForLine", null, false);
        public static readonly BoolParam IsClosedLine = new BoolParam("SaveObjectWorkflowArgs.IsClosedLine", null, false);
        public static readonly BoolParam IsSurfaceLine = new BoolParam("SaveObjectWorkflowArgs.IsSurfaceLine", null, false);
        public static readonly StringParam LastLineName = new StringParam("SaveObjectWorkflowArgs.LastLineName", null, NLSmartString.Empty);
        public static readonly StringParam LastLinePointName = new StringParam("SaveObjectWorkflowArgs.LastLinePointName", null, NLSmartString.Empty);
        public static readonly IntParam LastObjectType = new IntParam("SaveObjectWorkflowArgs.LastObjectType", null, 0);
        public static readonly StringParam LastPointCode = new StringParam("SaveObjectWorkflowArgs.LastPointCode", null, NLSmartString.Empty);
        public static readonly StringParam LastPointName = new StringParam("SaveObjectWorkflowArgs.LastPointName", null, NLSmartString.Empty);
        public static readonly DoubleParam LastPointOffset = new DoubleParam("SaveObjectWorkflowArgs.LastPointOffset", null, 0.0);
        public static readonly IntParam LastPointOffsetOption = new IntParam("SaveObjectWorkflowArgs.LastPointOffsetOption", null, 0);
        public static readonly IntParam LastPointType = new IntParam("SaveObjectWorkflowArgs.LastPointType", null, 0);
        public static readonly IntParam LineDataGroup = new IntParam("SaveObjectWorkflowArgs.LineDataGroup", null, 0);
        public static readonly IntParam LinePointSubType = new IntParam("SaveObjectWorkflowArgs.LinePointSubType", null, 0);
        public static readonly BoolParam ShowEveryTimeLine = new BoolParam("SaveObjectWorkflowArgs.ShowEveryTimeLine", null, false);
        public static readonly BoolParam ShowEveryTimePoint = new BoolParam("SaveObjectWorkflowArgs.ShowEveryTimePoint", null, false);
        public static readonly BoolParam ShowOnlyCurrentType = new BoolParam("SaveObjectWorkflowArgs.ShowOnlyCurrentType", null, false);
        public static readonly BoolParam ShowOnlyFXLAttributes = new BoolParam("SaveObjectWorkflowArgs.ShowOnlyFXLAttributes", null, false);
        public static readonly BoolParam ShowUtilityData = new BoolParam("SaveObjectWorkflowArgs.ShowUtilityData", null, false);

        public const string ShotDataReplicates = "SaveObjectWorkflowArgs.ShotDataReplicates";

        /// <summary>The point types a point saved without a code may take.</summary>
        public static readonly PointType[] m_pointTypes =
        {
            new PointType(jobPointRecType.REGULAR_CONTROL_POINT),
            new PointType(jobPointRecType.PLAIN_CONTROL_POINT),
        };

        /// <summary>Where the object to save was measured.</summary>
        public NLGeodeticLocation GeoLocation { get; set; }

        /// <summary>The code and attributes an issue point is saved with, or null.</summary>
        public FxlCodeAttribute IssueFXL { get; set; }
    }
}
