// Stand-in for the host application: the Define2DObjectElevationArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class Define2DObjectElevationArgs
    {
        public const string Cogo2DObjectElevationPointsToStore = "Define2DObjectElevationArgs.Cogo2DObjectElevationPointsToStore";
        public const string ExtractPointsElevations = "Define2DObjectElevationArgs.ExtractPointsElevations";
        public const string LblCreateNewDesignForStakeoutPoint = "Define2DObjectElevationArgs.LblCreateNewDesignForStakeoutPoint";
        public const string PointsStoredFromDefineObjectElevation = "Define2DObjectElevationArgs.PointsStoredFromDefineObjectElevation";

        public static readonly IntParam ElevationOption = new IntParam("Define2DObjectElevationArgs.ElevationOption", null, 0);
        public static readonly DoubleParam EnteredElevation = new DoubleParam("Define2DObjectElevationArgs.EnteredElevation", null, 0.0);
        public static readonly StringParam ExtractFromPointName = new StringParam("Define2DObjectElevationArgs.ExtractFromPointName", null, NLSmartString.Empty);

        /// <summary>An elevation method as a list item: its value and display text.</summary>
        public class Define2DObjectElevationMethod : INLFormattableSmartString
        {
            public Define2DObjectElevationMethod(Define2DObjectElevations value, string text)
            {
                Value = value;
                Text = text;
            }

            public Define2DObjectElevations Value { get; private set; }

            public string Text { get; private set; }

            public NLSmartString ToSmartString()
            {
                return NLSmartString.FromFixedText(Text);
            }

            public override string ToString()
            {
                return Text;
            }
        }
        public static readonly List<Define2DObjectElevationMethod> define2DObjectElevationMethods = new List<Define2DObjectElevationMethod>
        {
            new Define2DObjectElevationMethod(Define2DObjectElevations.none, "None"),
            new Define2DObjectElevationMethod(Define2DObjectElevations.enterElevation, "Enter elevation"),
            new Define2DObjectElevationMethod(Define2DObjectElevations.useSurface, "Use surface"),
            new Define2DObjectElevationMethod(Define2DObjectElevations.addSurfaceElevation, "Add surface elevation"),
            new Define2DObjectElevationMethod(Define2DObjectElevations.useRoadDesign, "Use road design"),
            new Define2DObjectElevationMethod(Define2DObjectElevations.useLinework, "Use linework"),
        };

        public enum Define2DObjectElevations
        {
            Elevation_ElevationFromPoint,
            Elevation_EnteredElevation,
            Elevation_MapElevation,
            Elevation_OriginalElevation,
            Elevation_SurfaceElevation,
            EnterFixedElevation,
            ExtractPointElevationFromASinglePoint,
            ExtractPointElevationsFromSurface,
            ScaleMoveGrid,
            UseOriginalElevation,
            addSurfaceElevation,
            enterElevation,
            none,
            useLinework,
            useRoadDesign,
            useSurface
        }
    }
}
