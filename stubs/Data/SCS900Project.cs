// Stand-in for the host application: the project folder (sites, their designs and work orders) on disk.
namespace Brimeto.SCS900.Data.DataManagement
{
    using System.IO;
    using System.Linq;

    /// <summary>A project: the folder &lt;project&gt;/&lt;site&gt;/Designs/&lt;design&gt; and &lt;project&gt;/&lt;site&gt;/WorkOrders/&lt;work order&gt;.</summary>
    public class SCS900Project
    {
        private readonly string path;

        private SCS900Project(string path)
        {
            this.path = path ?? string.Empty;
        }

        public static SCS900Project GetProject(string projectPath)
        {
            return new SCS900Project(projectPath);
        }

        public string GetDesignPath(string site, string design)
        {
            return Path.Combine(path, site ?? string.Empty, "Designs", design ?? string.Empty);
        }

        /// <summary>The site's designs (its design folders).</summary>
        public SCS900Design[] GetDesigns(string site)
        {
            string folder = GetDesignPath(site, string.Empty);
            return Directory.Exists(folder)
                ? Directory.GetDirectories(folder).Select(d => new SCS900Design(Path.GetFileName(d))).ToArray()
                : new SCS900Design[0];
        }

        /// <summary>Creates the design's folder and gives back its path.</summary>
        public string CreateDesign(string site, string design)
        {
            string folder = GetDesignPath(site, design);
            Directory.CreateDirectory(folder);
            return folder;
        }

        public string GetWorkOrderPath(string site, string workOrder)
        {
            return Path.Combine(path, site ?? string.Empty, "WorkOrders", workOrder ?? string.Empty);
        }

        public string[] GetWorkOrderFiles(string site, string workOrder)
        {
            string folder = GetWorkOrderPath(site, workOrder);
            return Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
        }
    }

    public class SCS900Design
    {
        public SCS900Design(string folder)
        {
            Folder = folder;
        }

        /// <summary>The design's folder name.</summary>
        public string Folder { get; }
    }
}
