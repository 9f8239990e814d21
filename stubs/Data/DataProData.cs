// Stand-in for the host application: types of Brimeto.SCS900.Data.ProData.
namespace Brimeto.SCS900.Data.ProData
{
    public partial class RoadTemplateSelectionModel : global::Brimeto.SCS900.DataModel.RoadSelectionModel
    {
    }

    /// <summary>The template editor of a keyed-in road: which road and station it edits while active.</summary>
    public class KeyInProTemplateEditor : global::Brimeto.SCS900.Framework.Data.IKeyInRoadTemplateEditor
    {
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

        /// <summary>No template is kept in the stand-in, so there is none to delete.</summary>
        public void DeleteTemplate()
        {
        }

        public void GetTemplateList(System.Collections.Generic.List<string> templates)
        {
        }

        public void ImportTemplate(string fileName)
        {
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
