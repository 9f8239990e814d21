// Stand-in for the host application: data management types of the host's workflows.
namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>The kind of a point on an alignment.</summary>
    public enum AlignmentPointType
    {
        None,
        Tangent,
    }
}

namespace Brimeto.SCS900.Data.DataManagement.Workflows
{
    /// <summary>A toolbar of the map view.</summary>
    public interface IGCToolbar
    {
        /// <summary>Puts a control (a combo, a button) on the toolbar.</summary>
        void AddControl(global::Brimeto.SCS900.UI.IGCUIControl control);
    }
}
