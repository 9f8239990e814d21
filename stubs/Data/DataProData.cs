// Stand-in for the host application: types of Brimeto.SCS900.Data.ProData.
namespace Brimeto.SCS900.Data.ProData
{
    public partial class RoadTemplateSelectionModel
    {
    }

    /// <summary>Keys of the platform data: the internal name of the survey platform.</summary>
    public static class PDDataModule
    {
        public const string PD_KEY_PLATFORM_SURVEY = "Survey";
    }

}
