/*
 * Holds the settings that the offset point panel reads and writes: the offset method, direction,
 * horizontal and vertical offsets, facing and record flags, the reference point name and the
 * use-elevation flag. The settings are static params, so every instance registers the same param
 * objects and all instances share the values last saved. The total-station flag is kept per
 * instance as a typed data entry, which each instance's constructor declares before the flag is
 * read or written.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Core;
using Brimeto.SCS900.Framework.Logging;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
  public class OffsetPointWorkflowArgs : BaseWorkflowArgs
  {
    // the offset method combo's items: single measurement, dual measurement
    public enum OffsetMethodEnum
    {
      OffsetFromInstrument = 0,
      OffsetFromDualMeasurement = 1,
    }

    /// <summary>
    /// Key of the per-instance data entry behind IsTs. Unlike the static params, this entry is not
    /// shared between instances.
    /// </summary>
    static string isTsKey;
    public static IntParam OffsetMethod;
    public static IntParam OffsetDirection;
    public static BoolParam IsFacingPoint;
    public static DoubleParam HOffset;
    public static DoubleParam VOffset;
    public static BoolParam RecordPoint;
    public static StringParam ReferencePoint;
    public static BoolParam UseElevation;

    static OffsetPointWorkflowArgs()
    {
      isTsKey = "";
      OffsetMethod = new IntParam("", (ArgSettings) null, 0);
      OffsetDirection = new IntParam("", (ArgSettings) null, 0);
      IsFacingPoint = new BoolParam("", (ArgSettings) null, true);
      // The horizontal offset formatter has a minimum validator of 0.0, so the distance cannot be
      // negative; its sign comes from OffsetDirection instead.
      HOffset = new DoubleParam("", (ArgSettings) null, 0.0, Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DistanceWithClear, (IValidator<double>) new MinValidator<double>(0.0)));
      // The vertical offset uses an elevation formatter with no validator, so negative values
      // (below the measured point) are allowed.
      VOffset = new DoubleParam("", (ArgSettings) null, 0.0, Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ElevationWithClear));
      RecordPoint = new BoolParam("", (ArgSettings) null, true);
      ReferencePoint = new StringParam("", (ArgSettings) null, "");
      UseElevation = new BoolParam("", (ArgSettings) null, true);
    }

    public bool IsTs
    {
      get
      {
        // The stored object is unboxed to bool, so the entry must hold a bool value when this
        // getter runs.
        return (bool) this.GetData(OffsetPointWorkflowArgs.isTsKey);
      }
      set
      {
        this.SetData(OffsetPointWorkflowArgs.isTsKey, (object) value);
      }
    }

    public OffsetPointWorkflowArgs()
    {
      this.AddParam((Param) OffsetPointWorkflowArgs.OffsetMethod);
      this.AddParam((Param) OffsetPointWorkflowArgs.OffsetDirection);
      this.AddParam((Param) OffsetPointWorkflowArgs.IsFacingPoint);
      this.AddParam((Param) OffsetPointWorkflowArgs.HOffset);
      this.AddParam((Param) OffsetPointWorkflowArgs.VOffset);
      this.AddParam((Param) OffsetPointWorkflowArgs.RecordPoint);
      this.AddParam((Param) OffsetPointWorkflowArgs.ReferencePoint);
      this.AddParam((Param) OffsetPointWorkflowArgs.UseElevation);
      // Declares the bool type for the IsTs entry; the IsTs accessors depend on this registration,
      // which is why it happens in the constructor.
      this.AddDataType(OffsetPointWorkflowArgs.isTsKey, typeof (bool));
    }
  }
}
