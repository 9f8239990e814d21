// Stand-in for the host application: the ManholeInspectionSettingsArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// Holds the manhole inspection inputs in three forms. String constants name each value a step
    /// stores or reads, each being the class name joined to the member name. Two settable
    /// properties, the check point and the internal GPS flag, ride on the BaseWorkflowArgs instance
    /// itself. Two nested enums list the manhole shapes and the measurement kinds. Their values are
    /// numbered from zero in the order they are declared, so MeasurementType.Cover is 1 and
    /// ManholeType.Offset is 5.
    /// </summary>
    public class ManholeInspectionSettingsArgs : BaseWorkflowArgs
    {
        public const string AngleKey = "ManholeInspectionSettingsArgs.AngleKey";
        public const string BaseCenter = "ManholeInspectionSettingsArgs.BaseCenter";
        public const string BaseCenterRadiusToleranceKey = "ManholeInspectionSettingsArgs.BaseCenterRadiusToleranceKey";
        public const string BaseHeight = "ManholeInspectionSettingsArgs.BaseHeight";
        public const string BaseRadius = "ManholeInspectionSettingsArgs.BaseRadius";
        public const string BaseRadiusToleranceKey = "ManholeInspectionSettingsArgs.BaseRadiusToleranceKey";
        public const string BoxLength = "ManholeInspectionSettingsArgs.BoxLength";
        public const string BoxOrientation = "ManholeInspectionSettingsArgs.BoxOrientation";
        public const string BoxWidth = "ManholeInspectionSettingsArgs.BoxWidth";
        public const string CenterDesignPoint = "ManholeInspectionSettingsArgs.CenterDesignPoint";
        public const string CheckPointCenterToleranceArg = "ManholeInspectionSettingsArgs.CheckPointCenterToleranceArg";
        public const string CheckPointJunctionBoxLengthArg = "ManholeInspectionSettingsArgs.CheckPointJunctionBoxLengthArg";
        public const string CheckPointJunctionBoxOrientationArg = "ManholeInspectionSettingsArgs.CheckPointJunctionBoxOrientationArg";
        public const string CheckPointJunctionBoxWidthArg = "ManholeInspectionSettingsArgs.CheckPointJunctionBoxWidthArg";
        public const string CheckPointPointDistanceArg = "ManholeInspectionSettingsArgs.CheckPointPointDistanceArg";
        public const string CheckPointPointOrientationArg = "ManholeInspectionSettingsArgs.CheckPointPointOrientationArg";
        public const string CheckPointRadiusArg = "ManholeInspectionSettingsArgs.CheckPointRadiusArg";
        public const string CheckPointRadiusToleranceArg = "ManholeInspectionSettingsArgs.CheckPointRadiusToleranceArg";
        public const string CoverCenter = "ManholeInspectionSettingsArgs.CoverCenter";
        public const string CoverRadius = "ManholeInspectionSettingsArgs.CoverRadius";
        public const string CoverRadiusToleranceKey = "ManholeInspectionSettingsArgs.CoverRadiusToleranceKey";
        public const string CurrentManholeTypeArg = "ManholeInspectionSettingsArgs.CurrentManholeTypeArg";
        public const string DiffKey = "ManholeInspectionSettingsArgs.DiffKey";
        public const string DistanceFromCenterKey = "ManholeInspectionSettingsArgs.DistanceFromCenterKey";
        public const string FoundPointRadius = "ManholeInspectionSettingsArgs.FoundPointRadius";
        public const string FoundPointRadiusToleranceArg = "ManholeInspectionSettingsArgs.FoundPointRadiusToleranceArg";
        public const string HeightKey = "ManholeInspectionSettingsArgs.HeightKey";
        public const string LengthKey = "ManholeInspectionSettingsArgs.LengthKey";
        public const string ManholeInspectionType = "ManholeInspectionSettingsArgs.ManholeInspectionType";
        public const string ManholeTypeKey = "ManholeInspectionSettingsArgs.ManholeTypeKey";
        public const string MeasuredPointsArg = "ManholeInspectionSettingsArgs.MeasuredPointsArg";
        public const string MeasurementTypeArg = "ManholeInspectionSettingsArgs.MeasurementTypeArg";
        public const string MeasurementTypeKey = "ManholeInspectionSettingsArgs.MeasurementTypeKey";
        public const string OrientationKey = "ManholeInspectionSettingsArgs.OrientationKey";
        public const string RadiusKey = "ManholeInspectionSettingsArgs.RadiusKey";
        public const string ReferenceFromCenterLoc = "ManholeInspectionSettingsArgs.ReferenceFromCenterLoc";
        public const string ThicknessKey = "ManholeInspectionSettingsArgs.ThicknessKey";
        public const string ToleranceKey = "ManholeInspectionSettingsArgs.ToleranceKey";
        public const string WidthKey = "ManholeInspectionSettingsArgs.WidthKey";

        /// <summary>The check point the manhole is inspected against.</summary>
        public IGCCheckPoint CheckPoint { get; set; }

        /// <summary>Whether positions come from the controller's internal GPS.</summary>
        public bool IsInternalGps { get; set; }

        public enum ManholeType
        {
            Centered,
            Cylinder_Concentric,
            Cylinder_Eccentric,
            JunctionBox_Concentric,
            JunctionBox_Eccentric,
            Offset,
            RectangularCentered,
            RectangularOffset
        }

        public enum MeasurementType
        {
            Build,
            Cover,
            Floor,
            FloorPoint,
            ManualPoint,
            OuterEdge
        }
    }
}
