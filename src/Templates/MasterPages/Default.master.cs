/*
 * Site master page code-behind that supplies strings the markup binds to: the window title, an
 * optional class attribute that content pages set through CssClass, a translation link, a link to
 * one other enabled language version and the start page address. On load it binds the utility
 * links, shows the Debug or Release placeholder according to the application's debug setting, and
 * sets the response encoding to UTF-8 without a byte order mark.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Configuration;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Globalization;
using EPiServer.Municipality.Extensions;
using EPiServer.Municipality.Templates.Units;
using EPiServer.Municipality.Web.UI;
using EPiServer.Municipality.Web.UI.WebControls;
using Literal = System.Web.UI.WebControls.Literal;
using EPiServer.Editor.TinyMCE;

namespace EPiServer.Municipality.Templates.MasterPages
{
  /// <summary>
  /// The default master page 
  /// </summary>
  public class Default : MasterPageBase
  {
    #region Declarations
    protected MetaHeader MetaHeader;
    protected PlaceHolder Debug;
    protected PlaceHolder Release;
    protected ContentPlaceHolder LogotypeArea;
    protected LinkList UtilityLinks;
    protected Navigation Navigation;
    protected ContentPlaceHolder PathArea;
    protected ContentPlaceHolder Content;
    protected ContentPlaceHolder ContentBeforeMain;
    protected ContentPlaceHolder ComplementaryContent;
    protected ContentPlaceHolder ContentBeforeAdditional;

    protected string PageTitle
    {
      get
      {
        // The start page puts the site name first, e.g. "Site - Home"; other pages put their
        // heading first, falling back to the page name, e.g. "Contact - Site".
        return PageReference.StartPage.CompareToIgnoreWorkID(CurrentPage.PageLink)
          ? string.Format("{0} - {1}", Settings.Instance.SiteDisplayName,
                          CurrentPage.PropertyValueWithDefault("Heading", CurrentPage.PageName))
          : string.Format("{0} - {1}", CurrentPage.PropertyValueWithDefault("Heading", CurrentPage.PageName),
                          Settings.Instance.SiteDisplayName);
      }
    }

    /// <summary>
    /// Gets or sets the CSS class.
    /// </summary>
    /// <value>The CSS class.</value>
    public string CssClass { get; set; }

    /// <summary>
    /// The query prefix is HTML-encoded for output in markup. The page's absolute address is
    /// URL-encoded so it can be passed as the u parameter.
    /// </summary>
    protected string TranslateLink
    {
      get
      {
        return Server.HtmlEncode("http://translate.google.com/translate?hl=en&sl=sv&u=")+ Server.UrlEncode(CurrentPage.GetExternalUrl());
      }
    }

    protected string ChangeLanguageLink
    {
      get
      {
        // A null result means no branches were returned, and no language link is written.
        PageDataCollection languageBranches = DataFactory.Instance.GetLanguageBranches(CurrentPage.PageLink);
        if (languageBranches == null)
          return string.Empty;

        foreach (PageData page in languageBranches)
        {
          // Only the first branch in another language whose LanguageBranch is enabled produces a
          // link; any further languages are ignored.
          if (page.LanguageID != CurrentPage.LanguageID && LanguageBranch.Load(page.LanguageID).Enabled)
          {
            string languageLink = UriSupport.AddLanguageSelection(page.LinkURL, page.LanguageID);
            // NativeName gives the language's name in that language, e.g. "English" for en.
            string languageName = new CultureInfo(page.LanguageID).NativeName;
            return string.Format("<li><a href=\"{0}\">{1} {2}</a></li>", languageLink, Translate("/municipality/masterpage/langlinkprefix"), languageName);
          }
        }
        return string.Empty;
      }
    }

    protected string StartPageLink
    {
      get
      {
        return DataFactory.Instance.GetPage(PageReference.StartPage).LinkURL;
      }
    }
    #endregion

    #region Methods

    protected string GetClass()
    {
      if (!string.IsNullOrEmpty(CssClass))
      {
        // Returns the whole attribute, e.g. class="home", so markup can place it in a tag
        // directly; with no class it writes nothing.
        return string.Format("class=\"{0}\"", CssClass );
      }

      return string.Empty;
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

    protected void Page_Load(object sender, EventArgs e)
    {
      UtilityLinks.DataBind();

      // Only the matching placeholder is switched on here; the other keeps whatever visibility the
      // markup gives it.
      if (System.Web.HttpContext.Current.IsDebuggingEnabled)
      {
        Debug.Visible = true;
      }
      else
      {
        Release.Visible = true;
      }

      // UTF8Encoding(false) turns off the byte order mark for this response.
      System.Web.HttpContext.Current.Response.ContentEncoding = new System.Text.UTF8Encoding(false);

    }
  }
}
