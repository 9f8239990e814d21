// Stand-in for the host application: members of Brimeto.SCS900.DataModel.SurveyPointDataModel that the feature set calls.
namespace Brimeto.SCS900.DataModel.SurveyPointDataModel
{
    public partial class ComputeAreaModel
    {
    }
}
