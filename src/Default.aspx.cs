/*
 * Start page code-behind. On load it gives the master page the "home" CSS class, caps the news
 * list at the page's NewsCount value and binds the archive link. The news list filter removes any
 * listed page that the current page names in its FirstTeaser or SecondTeaser property.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Filters;
using EPiServer.Municipality.Extensions;
using EPiServer.Municipality.Templates.MasterPages;
using EPiServer.Web.WebControls;

namespace EPiServer.Municipality
{
  /// <summary>
  /// Default page class
  /// </summary>
  public class Default : TemplatePage
  {
    protected PageList NewsList;
    protected Property ArchiveLink;

    protected override void OnInit(System.EventArgs e)
    {
      InitializeComponent();
      base.OnInit(e);
    }

    private void InitializeComponent()
    {
      this.Load += new System.EventHandler(Page_Load);
      this.NewsList.Filter += new EPiServer.Web.WebControls.FilterEventHandler(this.NewsList_Filter);
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
      (Page.Master as Templates.MasterPages.Default).CssClass = "home";
      // 5 is the fallback passed to PropertyValueWithDefault when NewsCount gives no value.
      NewsList.MaxCount = this.CurrentPage.PropertyValueWithDefault("NewsCount", 5 );
      ArchiveLink.DataBind();
    }

    private void NewsList_Filter(object sender, FilterEventArgs e)
    {
      PageReferenceCollection listedTeasers = new PageReferenceCollection();

      if (IsValue("FirstTeaser"))
      {
        listedTeasers.Add(CurrentPage["FirstTeaser"] as PageReference);
      }
      if (IsValue("SecondTeaser"))
      {
        listedTeasers.Add(CurrentPage["SecondTeaser"] as PageReference  );
      }

      // With neither teaser set there is nothing to exclude, so the list is left as it is.
      if (listedTeasers.Count <= 0)
        return;

      PageDataCollection pages = e.Pages;
      for (int i = 0; i < pages.Count; i++)
      {
        PageData page = pages[i];
        if(!listedTeasers.Contains(page.PageLink))
          continue;

        // Removing shifts later items down one place, so i steps back to check the same index
        // again; e.g. removing index 2 of 5 moves the old index 3 to index 2.
        pages.RemoveAt(i);
        i--;
      }
    }

  }
}
