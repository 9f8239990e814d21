/*
 * Takes a measurement, then reads the start point and shot data from the workflow args and stores
 * shot results for the next steps. Angle-only shots store an azimuth converted from the horizontal
 * angle and a null HD. Other shots compute HD/VD, derive a station location, store it under the HD
 * key and store a null azimuth. Both paths store the start point location and the right angle.
 * Returns false if the measurement fails, no start point is set, or no station location can be
 * derived.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Localization;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Driver;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.RTF;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Driver.Instrument;

namespace Brimeto.SCS900.FeatureSet
{
  internal class TakeMeasurementRecheckTask: TakeMeasurementTask
  {
    public TakeMeasurementRecheckTask(IWorkflowArgs args)
      : base(args)
    { m_bIsRecheckSystem = true; }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    { return base.OnCreatePanel(panel, UIFactory); }

    protected override bool OnAction()
    {
      if (!TakeMeasurement()) return false;
      // The start point is checked for null before it is cast.
      if (base.Args.GetData(FSConst.START_PT_LOCATIONS) == null) return false;

      IGCPoint startPoint = (IGCPoint)base.Args.GetData(FSConst.START_PT_LOCATIONS);

      TSShotData tsShotData = (TSShotData)base.Args.GetData(SCS900Const.DS_SSShotData);
      double dHorZenithAngle = tsShotData.m_dAngleRight;
      if (tsShotData.m_bAngleOnly)
      {
        double dAzimuth = InstrumentsInterface.TheInstruments.ConvertHAToAzimuth(tsShotData.m_dAngleRight);
        base.SetData(SCS900Const.DS_SSShotLocation, startPoint.Location);
        base.SetData(SCS900Const.DS_SSShotHD, null);
        base.SetData(SCS900Const.DS_SSShotAzimuth, dAzimuth);
        base.SetData(SCS900Const.DS_SSShotRightAngle, dHorZenithAngle);
      }
      else
      {
        // ComputeHdVd takes the shot data by ref, and it runs first because ShotToStationLocation
        // uses that data.
        InstrumentsInterface.TheInstruments.ComputeHdVd(ref tsShotData);
        NLLocation loc;
        if (!InstrumentsInterface.TheInstruments.ShotToStationLocation(tsShotData, out loc))
        { return false; }
        base.SetData(SCS900Const.DS_SSShotLocation, startPoint.Location);
        base.SetData(SCS900Const.DS_SSShotHD, loc);
        // Each branch sets all four keys and nulls the one it does not produce, which overwrites
        // any value left by an earlier shot of the other kind.
        base.SetData(SCS900Const.DS_SSShotAzimuth, null);
        base.SetData(SCS900Const.DS_SSShotRightAngle, dHorZenithAngle);
      }
      
      return true;
    }
  }
}
