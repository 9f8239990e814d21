using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.FeatureSet.Resources.Keys;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Device.Configuration;
#if BRIMETO_MAP
using Brimeto.SCS900.Map.FileType;
#endif
using Brimeto.SCS900.Framework.Services;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Framework;
using Brimeto.SCS900.Resources.Bitmaps;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Device;

namespace Brimeto.SCS900.FeatureSet
{
    public enum TurnToTargetOptions
    {
        turn_from_last_pos,
        turn_to_point,
        turn_to_angles,
    }
}
