// Stand-in for the host application: where the keyed-in road's template editor keeps templates.
namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The templates a road template editor keeps: the one the road has at the station the editor is
    /// active at, and the list of named templates (GetTemplateList, ImportTemplate). A template is kept
    /// as it is handed in.
    /// </summary>
    public interface IKeyInRoadTemplateStore
    {
        /// <summary>The template the road has at the active station (null if none), and its name.</summary>
        object GetActiveTemplate(out string name);

        /// <summary>Makes the template, under the name, the road's template at the active station.</summary>
        void SaveTemplate(string name, object template);

        /// <summary>Puts the template into the list under the name (replacing one of that name).</summary>
        void ExportTemplate(string name, object template);

        /// <summary>The template the list holds under the name; null if none.</summary>
        object GetTemplate(string name);
    }
}
