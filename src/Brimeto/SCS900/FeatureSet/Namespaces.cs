// The feature set's own sub-namespaces that the features import and that hold no type of their own
// in this source; declared here so that their using lines resolve.
namespace Brimeto.SCS900.FeatureSet.BaseLib { }
namespace Brimeto.SCS900.FeatureSet.Common { }
namespace Brimeto.SCS900.FeatureSet.Configurations { }
namespace Brimeto.SCS900.FeatureSet.FeatureEdit { }
namespace Brimeto.SCS900.FeatureSet.FeatureGraphic { }
namespace Brimeto.SCS900.FeatureSet.Features { }
namespace Brimeto.SCS900.FeatureSet.GPSControl { }
namespace Brimeto.SCS900.FeatureSet.MultiRTKReceiverGPS { }
namespace Brimeto.SCS900.FeatureSet.Stakeout { }
namespace Brimeto.SCS900.FeatureSet.Tilt { }
namespace Brimeto.SCS900.FeatureSet.TopBase.MessageBroadcast { }
namespace Brimeto.SCS900.FeatureSet.Utilities.UI { }
namespace Brimeto.SCS900.FeatureSet.ViewModel { }
namespace Brimeto.SCS900.FeatureSet.WorkOrder { }
namespace Brimeto.TELMELIX.FeatureSet.CoordinateDefinition { }
namespace Brimeto.TELMELIX.FeatureSet.DynamicCoordinateDefinition { }
namespace Brimeto.TELMELIX.FeatureSet.Generic { }
namespace Brimeto.SCS900.FeatureSet.Controls.GridsAndGroups { }
namespace Brimeto.SCS900.FeatureSet.Data { }
namespace Brimeto.SCS900.FeatureSet.Work { }
