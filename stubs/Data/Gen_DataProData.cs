// Stand-in for the host application: members of Brimeto.SCS900.Data.ProData that the feature set calls.
namespace Brimeto.SCS900.Data.ProData
{
    public partial class RoadTemplateSelectionModel
    {
        public RoadTemplateSelectionModel(global::Brimeto.SCS900.Framework.Data.IKeyInRoadTemplateEditor arg0, object arg1)
        {
            ShapeObjectDB = arg1;
        }
        public bool GoToNextTemplateStation()
        {
            return default;
        }
        public bool GoToPreviousTemplateStation()
        {
            return default;
        }
        public bool IsTemplateStation(out object arg0, out object arg1)
        {
            arg0 = default;
            arg1 = default;
            return default;
        }
        public void RefreshTemplateStations()
        {
        }
        public void ReloadRoad()
        {
        }
        public void RemoveTemplateStation()
        {
        }
        public void UpdateTemplateInfo(global::Brimeto.SCS900.Framework.Data.StationPoint arg0)
        {
        }
        public object CurrentMapControl { get; set; }
        public bool HasNextTemplate { get; set; }
        public bool HasPrevTemplate { get; set; }
        public global::Brimeto.Notelib.NLSmartString TemplateInfo { get; set; }
        public string TemplateName { get; set; }
    }
}
