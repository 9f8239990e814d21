// Stand-in for the host application: types of Brimeto.SCS900.DataModel.SurveyPointDataModel.
namespace Brimeto.SCS900.DataModel.SurveyPointDataModel
{
    public partial class ComputeAngleModel
    {
    }

    public partial interface ISearchRadius
    {
    }

    public partial class ComputeAreaModel
    {
    }

}
