// Stand-in for the host application: members of Brimeto.SCS900.DataModel.SurveyPointDataModel that the feature set calls.
namespace Brimeto.SCS900.DataModel.SurveyPointDataModel
{
    public partial class ComputeAreaModel
    {
        public ComputeAreaModel(object arg0)
        {
        }
        public bool CloseArea(out global::Brimeto.Notelib.NLSmartString arg0)
        {
            arg0 = default;
            return default;
        }
        public bool IsReadyToCloseArea { get; set; }
        public object Thickness { get; set; }
    }
}
