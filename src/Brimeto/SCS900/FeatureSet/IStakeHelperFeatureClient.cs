using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.FeatureSet.Resources.Keys;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Framework;
using Brimeto.SCS900.Resources.Bitmaps;
using Brimeto.SCS900.Framework.Device.Configuration;
using Brimeto.SCS900.Framework.Device;
using Brimeto.SCS900.Framework.Position;
#if BRIMETO_MAP
using Brimeto.SCS900.Map.FileType;
#endif

namespace Brimeto.SCS900.FeatureSet
{
    public interface IStakeHelperFeatureClient
    {
        NLLocation HingeLocation
        {
            get;
        }

        double Azimuth
        {
            get;
        }

        Brimeto.SCS900.Framework.Data.SlopeDirectionType Direction
        {
            get;
        }

        bool LocationIsOnLeft(NLLocation loc);

        bool ForPoint
        {
            get;
        }
    }
}
