/*
 * News listing template that sets up its PagedList from properties of the current page and then
 * binds it. Page_Load also sets the master page's CSS class, which needs the master to be
 * MasterPages.Default, or the cast throws.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer;
using EPiServer.Core;
using EPiServer.Filters;
using EPiServer.Municipality.Templates.MasterPages;
using EPiServer.Municipality.Web.UI;
using EPiServer.Municipality.Web.UI.WebControls;
using EPiServer.Web;
using EPiServer.Web.WebControls;

namespace EPiServer.Municipality.Templates.Pages
{
    public class NewsList : TemplatePage
    {
        protected EPiServer.Municipality.Web.UI.WebControls.PagedList NewsPagePagedList;

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            Load += Page_Load;
        }

        protected string GetTeaserImage(PageData pageData)
        {
            // A missing TeaserImage gives an empty string. Otherwise the property's string form is
            // written as the src of an img tag with an empty alt.
            return pageData["TeaserImage"] == null ? string.Empty : string.Format("<img src=\"{0}\" alt=\"\" />", pageData["TeaserImage"]);
        }

        protected void Page_Load(object sender, EventArgs e)
        {

            ((MasterPages.Default)this.Page.Master).CssClass = "news";

            // NewsCount is used only when it holds a boxed int, and any other value or no value
            // gives 3 items per page. PageSize has to be set before DataBind, because PagedList
            // copies it when it first builds its data source.
            NewsPagePagedList.PageSize = CurrentPage["NewsCount"] is int
                                             ? (int)CurrentPage["NewsCount"]
                                             : 3;

            // A null ResultType falls back to the translated default label. It has to be set
            // before binding, because PagingControl copies it when it is created.
            NewsPagePagedList.ResultType = (string)CurrentPage["ResultType"] ?? Translate("/municipality/templates/newslist/resulttype");

            NewsPagePagedList.DataBind();
        }

    }
}
