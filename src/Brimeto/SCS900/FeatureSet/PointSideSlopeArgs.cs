/*
 * Declares the parameter set for a side-slope workflow from a point: cut and fill slopes with
 * on/off switches, an azimuth, and an "Origin" data slot typed as IGCPoint, with the params
 * created in the "PointSideSlopeWorkflow" settings group.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Geometry;
using Brimeto.SCS900.Framework.Geometry.Solvers;
using Brimeto.SCS900.Framework.Geometry.Geodetic;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.FeatureSet
{
	public class PointSideSlopeArgs : BaseWorkflowArgs
	{
		protected static ArgSettings woSettings = new ArgSettings(new ISettings[] { WOSettings.Instance}, "PointSideSlopeWorkflow");

		/// <summary>
		/// Default equals π/2; unlike the slopes, no formatter is passed.
		/// </summary>
		public static DoubleParam Azimuth = new DoubleParam("Azimuth", woSettings, 1.5707963267948966);
		/// <summary>
		/// Key under which the origin point data slot is registered; it is a plain static field,
		/// not a param.
		/// </summary>
		public static string ORIGIN_POINT = "Origin";
		public static BoolParam UseCutSlope = new BoolParam("UseCutSlope", woSettings, true);
		public static DoubleParam CutSlope = new DoubleParam("CutSlope", woSettings, 1.0, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Slope));

		public static BoolParam UseFillSlope = new BoolParam("UseFillSlope", woSettings, true);
		public static DoubleParam FillSlope = new DoubleParam("FillSlope", woSettings, 1.0, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Slope));

		public PointSideSlopeArgs()
		{
			AddParam(PointSideSlopeArgs.UseCutSlope);
			AddParam(PointSideSlopeArgs.CutSlope);

			AddParam(PointSideSlopeArgs.UseFillSlope);
			AddParam(PointSideSlopeArgs.FillSlope);
			AddParam(PointSideSlopeArgs.Azimuth);
			// Registers a typed data slot rather than a param, keyed by ORIGIN_POINT.
			this.AddDataType(PointSideSlopeArgs.ORIGIN_POINT, typeof(IGCPoint));

		}
	}
}
