using System.Web.UI.WebControls;

namespace EPiServer.Municipality.Web.UI.WebControls
{
    /// <summary>
    /// Lists the files of a FileSystemDataSource through its templates.
    /// </summary>
    public class FileSystemList : Repeater
    {
    }
}
