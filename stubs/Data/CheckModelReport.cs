// Stand-in for the host application: the check model's report (the deltas of a measured point to its design point).
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>A check model answers what a check asks: the report of a measured point against the design point.</summary>
    public partial class BaseCheckModel : ICheckModel
    {
        /// <summary>Whether the last report's horizontal distance lay within its tolerance (true when none was given).</summary>
        internal bool InTolerance { get; private set; } = true;

        /// <summary>
        /// The check report: the design location, the measured one and the deltas (measured minus design,
        /// and the horizontal distance between them), with the horizontal tolerance when one is given.
        /// </summary>
        public virtual Report GenerateReport(NLLocation measured, object xyTolerance)
        {
            var report = new Report(CheckPtName);
            NLLocation design = DesignPoint != null ? DesignPoint.Location : NLLocation.GetInvalidLoc();
            report.AddGroupItem(BaseStakeoutModel.LocationGroup(SCS900Strings.Lbl_DesignPoint, DesignPoint != null ? DesignPoint.Name : null, design));
            report.AddGroupItem(BaseStakeoutModel.LocationGroup(SCS900Strings.Item_MeasuredPoint, null, measured));
            var deltas = new ReportGroupItem(0, SCS900Strings.Lbl_DeltaHDist, null);
            InTolerance = true;
            if (design != null && design.IsValid() && measured != null && measured.IsValid())
            {
                double horizontal = Math.Sqrt(Math.Pow(measured.x - design.x, 2) + Math.Pow(measured.y - design.y, 2));
                deltas.AddItem(SCS900Strings.Lbl_DeltaNorthing, BaseStakeoutModel.Format(DoubleFormatTypes.DeltaNorthing, measured.y - design.y));
                deltas.AddItem(SCS900Strings.Lbl_DeltaEasting, BaseStakeoutModel.Format(DoubleFormatTypes.DeltaEasting, measured.x - design.x));
                bool heights = !NLConstants.IsMissingValue(design.z) && !NLConstants.IsMissingValue(measured.z);
                deltas.AddItem(SCS900Strings.Lbl_DeltaElev, BaseStakeoutModel.Format(DoubleFormatTypes.DeltaElevation, heights ? measured.z - design.z : NLConstants.MissingValue));
                deltas.AddItem(SCS900Strings.Lbl_DeltaHDist, BaseStakeoutModel.Format(DoubleFormatTypes.HorizontalDistance, horizontal));
                double? tolerance = xyTolerance as double?;
                if (tolerance.HasValue)
                {
                    deltas.AddItem(SCS900Strings.Lbl_HorizontalTolerance, BaseStakeoutModel.Format(DoubleFormatTypes.HorizontalDistance, tolerance.Value));
                    InTolerance = horizontal <= tolerance.Value;
                }
            }

            report.AddGroupItem(deltas);
            return report;
        }

        /// <summary>A checked point is stored as a measured point.</summary>
        public virtual object GetRecType()
        {
            return jobPointRecType.Measured;
        }

        /// <summary>A checked point is a point (not a line vertex), so its design point is stored with it.</summary>
        public virtual jobPointSubType GetSubType()
        {
            return jobPointSubType.SUB_POINT;
        }

        /// <summary>A point check is complete with its one measurement (a valid location).</summary>
        public virtual bool IsInspectionComplete(NLLocation measured)
        {
            return measured != null && measured.IsValid();
        }

        /// <summary>A valid measured location can be checked against a design point with a valid location.</summary>
        public virtual bool IsPointCheckable(object measured)
        {
            NLLocation location = measured as NLLocation;
            return location != null && location.IsValid() && DesignPoint != null && DesignPoint.Location != null && DesignPoint.Location.IsValid();
        }
    }
}
