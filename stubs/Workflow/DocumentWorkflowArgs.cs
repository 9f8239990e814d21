// Stand-in for the host application: the argument keys and args of the host's photo, document and file-browse workflows.
namespace Brimeto.SCS900.Framework.Workflow
{
    using Brimeto.Notelib;

    /// <summary>The host's document workflows (viewing a document or photo).</summary>
    public static class PWorkflow
    {
        /// <summary>Argument keys of the document view.</summary>
        public static class WORKFLOW_ARGS
        {
            public const string DOCUMENTNAME = "PWorkflow.DOCUMENTNAME";
            public const string DOCUMENT_ABSPATH = "PWorkflow.DOCUMENT_ABSPATH";
            public const string READ_ONLY = "PWorkflow.READ_ONLY";
        }
    }

    /// <summary>Argument keys of the host's file browser.</summary>
    public static class FILEBROWSE_ARGS
    {
        public const string ENABLE_MULTIPLE_FILE_SELECTION = "FILEBROWSE_ARGS.ENABLE_MULTIPLE_FILE_SELECTION";
        public const string INITIAL_FOLDER = "FILEBROWSE_ARGS.INITIAL_FOLDER";
        public const string ALLOW_FOLDER_NAVIGATION = "FILEBROWSE_ARGS.ALLOW_FOLDER_NAVIGATION";
        public const string FILE_FILTER_LIST = "FILEBROWSE_ARGS.FILE_FILTER_LIST";
        public const string FILE_FILTER_NAMELIST = "FILEBROWSE_ARGS.FILE_FILTER_NAMELIST";
        public const string SELECTED_FILE = "FILEBROWSE_ARGS.SELECTED_FILE";
    }

    /// <summary>The args of the take-photo workflow: where the photo is taken, and the file it was saved to.</summary>
    public class TakePhotoArgs : BaseWorkflowArgs
    {
        public NLGeodeticLocation GeoLocation { get; set; }

        public string PhotoFilename { get; set; }
    }
}
