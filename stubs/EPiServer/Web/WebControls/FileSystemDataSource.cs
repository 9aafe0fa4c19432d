// Stand-in for the CMS's file system data source: the files below a virtual folder of the site.
using System.Collections;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;

namespace EPiServer.Web.WebControls
{
    public class FileSystemItem
    {
        public string Name { get; set; }
        public string VirtualPath { get; set; }
        public long Length { get; set; }
    }

    public class FileSystemDataSource : IEnumerable
    {
        /// <summary>The virtual folder, such as ~/Documents/; an empty root gives no files.</summary>
        public string Root { get; set; }

        public IEnumerator GetEnumerator()
        {
            string folder = string.IsNullOrEmpty(Root) ? null : HostingEnvironment.MapPath(Root);
            if (folder == null || !Directory.Exists(folder))
                return Enumerable.Empty<FileSystemItem>().GetEnumerator();
            string virtualRoot = VirtualPathUtility.AppendTrailingSlash(VirtualPathUtility.ToAbsolute(Root));
            return Directory.GetFiles(folder).OrderBy(f => f).Select(f => new FileSystemItem
            {
                Name = Path.GetFileName(f),
                VirtualPath = virtualRoot + Path.GetFileName(f),
                Length = new FileInfo(f).Length
            }).GetEnumerator();
        }
    }
}
