/*
 * Defines an enum with three values, optReBench, optReCheck and optFinish, which take the
 * underlying integers 0, 1 and 2 from their declaration order.
 */
using Brimeto.SCS900.FeatureSet.Resources.Keys;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Position;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Device.Configuration;
using Brimeto.SCS900.Framework.Device.GPSSettings;
using Brimeto.SCS900.PointFilter;
using Brimeto.SCS900.Framework.Device.MapElements;
using Brimeto.SCS900.Framework.Device;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Services;
using Brimeto.SCS900.DataModel;

namespace Brimeto.SCS900.FeatureSet
{
    public enum BenchMyRoverSystemCheckOptions
    {
        optReBench,
        optReCheck,
        optFinish
    }
}
