// Stand-in for the host application: a utility node of the job (a valve, manhole or other structure on a utility network).
namespace Brimeto.SCS900.Framework.Data
{
    using System;
    using System.Collections.Generic;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;

    /// <summary>
    /// A utility node: a job point with the utility members (its node type, its horizontal tolerance,
    /// its inspection collections), the design point that a point check measures against.
    /// </summary>
    public class UtilityNodePoint : JobPoint, IGCUtilityNodePoint
    {
        public UtilityNodePoint(string name, NLLocation location, SupportedUtilityNodeType nodeType)
            : base(name, location, false)
        {
            NodeType = nodeType;
        }

        public SupportedUtilityNodeType NodeType { get; }

        public Guid ObjectGuid { get; } = Guid.NewGuid();

        /// <summary>The horizontal tolerance of a check of this node (null: none).</summary>
        public double? XYTolerance { get; set; }

        object IGCUtilityObject.XYTolerance
        {
            get { return XYTolerance; }
        }

        public Dictionary<Guid, NLSmartString> AllInspectionCollections { get; } = new Dictionary<Guid, NLSmartString>();

        public IEnumerable<IGCInspectionDesignCriterion> InspectionCollection { get; } = new List<IGCInspectionDesignCriterion>();

        public string NetworkName { get; set; }

        public object DisplayObjectTypeString
        {
            get { return NodeType.ToString(); }
        }
    }
}
