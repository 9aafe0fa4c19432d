using System;
using EPiServer.Core;
using EPiServer.Municipality.Templates.MasterPages;
using EPiServer.Municipality.Web.UI.WebControls;
using EPiServer.Web.WebControls;

namespace EPiServer.Municipality.Templates.Pages
{
  /// <summary>
  /// Page type for listing documents
  /// </summary>
  public class DocumentList : TemplatePage
  {
    #region Declarations
    protected FileSystemList FileList;

    /// <summary>
    /// An unset DocumentRoot becomes an empty string, so the data source never gets a null root.
    /// </summary>
    private string DocumentRoot
    {
      get { return (string)CurrentPage["DocumentRoot"] ?? string.Empty; }
    }
    #endregion

    protected override void OnInit(EventArgs e)
    {
      InitializeComponent();
      base.OnInit(e);
    }

    private void InitializeComponent()
    {
      this.Load += new EventHandler(Page_Load);
    }

    #region Local methods
    /// <summary>
    /// Converts the filesize.
    /// </summary>
    /// <param name="fileSize">Size of the file.</param>
    /// <returns></returns>
    protected string ConvertFileSize(long fileSize)
    {
      // Below 1024 the size is shown in bytes.
      if (fileSize < 1024)
      {
        return String.Concat(fileSize, " bytes");
      }
      else if (fileSize >= 1024 && fileSize < 1024000)
      {
        // Integer division truncates, so 1500 bytes shows as "1 kb". The result stays below 1000,
        // so it fits in an Int16.
        return String.Concat(Convert.ToInt16(fileSize / 1024), " kb");
      }
      // The megabyte value divides by 1024 and then by 1000, so 2,500,000 bytes gives 2500000 /
      // 1024 / 1000 = 2.44 Mb.
      return String.Concat(Math.Round(1d * fileSize / 1024 / 1000, 2), " Mb");
    }

    protected string WrapContent(string content, string wrapElement)
    {
      // Content is returned unchanged when it is empty or when there is no element to wrap it in.
      if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(wrapElement)) return content;

      return string.Format("<{0}>{1}</{0}>", wrapElement, content);
    }
    #endregion

    /// <summary>
    /// Handles the Load event of the Page control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void Page_Load(object sender, EventArgs e)
    {
      ((MasterPages.Default)Page.Master).CssClass = "documents";
      FileList.DataSource = new FileSystemDataSource() { Root = DocumentRoot };
      FileList.DataBind();
    }
  }
}
