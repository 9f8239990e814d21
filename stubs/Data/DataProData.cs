// Stand-in for the host application: types of Brimeto.SCS900.Data.ProData.
namespace Brimeto.SCS900.Data.ProData
{
    public partial class RoadTemplateSelectionModel : global::Brimeto.SCS900.DataModel.RoadSelectionModel
    {
    }

    /// <summary>The template editor of a keyed-in road: which road and station it edits while active.</summary>
    public class KeyInProTemplateEditor : global::Brimeto.SCS900.Framework.Data.IKeyInRoadTemplateEditor, global::Brimeto.SCS900.Framework.Data.IKeyInRoadTemplateStore
    {
        private readonly System.Collections.Generic.Dictionary<string, object> templates = new System.Collections.Generic.Dictionary<string, object>();

        private readonly System.Collections.Generic.Dictionary<double, System.Collections.Generic.KeyValuePair<string, object>> stationTemplates =
            new System.Collections.Generic.Dictionary<double, System.Collections.Generic.KeyValuePair<string, object>>();

        public bool IsActive { get; private set; }

        public object RoadId { get; private set; }

        public object HalId { get; private set; }

        public double Station { get; private set; }

        public void Activate(object roadId, object halId, double station)
        {
            RoadId = roadId;
            HalId = halId;
            Station = station;
            IsActive = true;
        }

        public void Deactivate()
        {
            IsActive = false;
        }

        /// <summary>Takes the template off the road at the active station.</summary>
        public void DeleteTemplate()
        {
            stationTemplates.Remove(Station);
        }

        public void GetTemplateList(System.Collections.Generic.List<string> templates)
        {
            templates.AddRange(this.templates.Keys);
        }

        /// <summary>Makes the listed template of that name the road's template at the active station.</summary>
        public void ImportTemplate(string fileName)
        {
            object template;
            if (templates.TryGetValue(fileName, out template))
            {
                SaveTemplate(fileName, template);
            }
        }

        public object GetActiveTemplate(out string name)
        {
            System.Collections.Generic.KeyValuePair<string, object> held = default;
            bool found = IsActive && stationTemplates.TryGetValue(Station, out held);
            name = found ? held.Key : null;
            return found ? held.Value : null;
        }

        public void SaveTemplate(string name, object template)
        {
            stationTemplates[Station] = new System.Collections.Generic.KeyValuePair<string, object>(name, template);
        }

        public void ExportTemplate(string name, object template)
        {
            templates[name] = template;
        }

        public object GetTemplate(string name)
        {
            object template;
            return name != null && templates.TryGetValue(name, out template) ? template : null;
        }
    }

    /// <summary>A road alignment of a road file: its road and horizontal alignment ids, and whether the road is open for editing.</summary>
    public class ProRoadingAlignment : global::Brimeto.SCS900.Data.DataManagement.GCAlignment
    {
        public ProRoadingAlignment(global::Brimeto.SCS900.Framework.Data.IGCPolyline line)
            : base(line)
        {
        }

        public int RoadID { get; set; }

        public int HalID { get; set; }

        public bool IsOpen { get; set; }
    }

    /// <summary>Keys of the platform data: the internal name of the survey platform.</summary>
    public static class PDDataModule
    {
        public const string PD_KEY_PLATFORM_SURVEY = "Survey";
    }

}
