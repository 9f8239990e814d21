/*
 * Declares the parameter set for a side-slope workflow along a line: a side flag plus cut and fill
 * slopes that can each be switched on or off, all created in one settings group named
 * "LineSideSlopeWorkflow" and registered with the base args on construction.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Geometry;
using Brimeto.SCS900.Framework.Geometry.Solvers;
using Brimeto.SCS900.Framework.Geometry.Geodetic;

namespace Brimeto.SCS900.FeatureSet
{
	public class LineSideSlopeArgs : BaseWorkflowArgs
	{
		/// <summary>
		/// Static, so every instance and every param below shares this one settings group.
		/// </summary>
		protected static ArgSettings woSettings = new ArgSettings(new ISettings[] { WOSettings.Instance}, "LineSideSlopeWorkflow");

		public static BoolParam IsLeft = new BoolParam("IsLeft", woSettings, true);
		public static BoolParam UseCutSlope = new BoolParam("UseCutSlope", woSettings, true);
		/// <summary>
		/// Both slopes default to 1.0 and are given the slope formatter rather than a plain number
		/// format.
		/// </summary>
		public static DoubleParam CutSlope = new DoubleParam("CutSlope", woSettings, 1.0, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Slope));

		public static BoolParam UseFillSlope = new BoolParam("UseFillSlope", woSettings, true);
		public static DoubleParam FillSlope = new DoubleParam("FillSlope", woSettings, 1.0, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Slope));

		public LineSideSlopeArgs()
		{
			AddParam(LineSideSlopeArgs.IsLeft);

			AddParam(LineSideSlopeArgs.UseCutSlope);
			AddParam(LineSideSlopeArgs.CutSlope);

			AddParam(LineSideSlopeArgs.UseFillSlope);
			AddParam(LineSideSlopeArgs.FillSlope);

		}
	}
}
