// Stand-in for the host application: types of Brimeto.SCS900.Data.JobData.
namespace Brimeto.SCS900.Data.JobData
{

    public enum DataID
    {
        INST_LaserState,
        RECORDSHOT_SAVEDATATOJOB,
        RECORDSHOT_REDIRECTSHOTDATATOTSSETUP,
        RECORDSHOT_TSSHOTDATA,
        RECORDSHOT_TSREPSHOTDATALIST,
    }

}
