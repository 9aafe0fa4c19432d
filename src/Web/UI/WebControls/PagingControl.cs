using System;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Principal;

using System.Web;
using System.Web.UI.HtmlControls;
using EPiServer;
using EPiServer.Security;
using EPiServer.Core;

namespace EPiServer.Municipality.Web.UI.WebControls
{
	/// <summary>
	/// Renders a pager for a PagedDataSource from the "page" query value, which is 1-based in the
	/// URL and 0-based inside the control.
	/// </summary>
	public class PagingControl : WebControl
    {

        private PagedDataSource _source;
        public PagedDataSource Source
        {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
            }
        }

        private int CurrentPageIndex
        {
            get
            {
                if (HttpContext.Current.Request.QueryString["page"] != null)
                {
                    // The URL value is 1-based; "3" becomes index 2. Out-of-range values are
                    // clamped to the first or last page, and a non-numeric value gives the first.
                    int page;
                    int.TryParse(HttpContext.Current.Request.QueryString["page"], out page);
                    page = page - 1;
                    if (page < 0) page = 0;
                    if (page >= Source.PageCount) page = Source.PageCount - 1;
                    return page;
                }
                else
                {
                    return 0;
                }
            }
        }

        private string _resultText;
        public string ResultText
        {
            get
            {
                return _resultText;
            }
            set
            {
                _resultText = value;
            }
        }

        public PagingControl(PagedDataSource source)
        {
            _source = source;
        }

        protected override void CreateChildControls()
        {
            if (Source.PageCount >= 2)
            {
                if (!Source.IsFirstPage)
                {
                    HyperLink prevLink = new HyperLink();
                    // CurrentPageIndex is 0-based, so +1 gives the URL page number and -1 steps
                    // back one page.
                    prevLink.NavigateUrl = UriSupport.AddQueryString(HttpContext.Current.Request.Url.PathAndQuery, "page", (Source.CurrentPageIndex + 1 - 1).ToString());
                    prevLink.Text = "< Föregående";
                    prevLink.CssClass = "prev";
                    this.Controls.Add(prevLink);
                }
                else
                {
                    HtmlGenericControl atStartControl = new HtmlGenericControl("span");
                    atStartControl.InnerText = "< Föregående";
                    atStartControl.Attributes.Add("class", "atstart");
                    this.Controls.Add(atStartControl);
                }
                // Shows a window of up to seven page numbers, starting three before the current
                // page. With 20 pages on index 18, the end is clamped to 20 and the start to 13,
                // giving pages 14 to 20.
                int page = CurrentPageIndex - 3;
                if (page < 0) page = 0;
                int pageEnd = page + 7;
                if (pageEnd > Source.PageCount)
                {
                    pageEnd = Source.PageCount;
                    page = (Source.PageCount) < 7 ? 0 : (Source.PageCount - 7);
                }
                // Leading dots appear only when the window does not start at page 1.
                if (page + 1 > 1)
                {
                    HtmlGenericControl breakStartControl = new HtmlGenericControl("span");
                    breakStartControl.InnerText = "...";
                    breakStartControl.Attributes.Add("class", "break");
                    this.Controls.Add(breakStartControl);
                }
                for (int i = page + 1; i < pageEnd + 1; i++)
                {
                    if (CurrentPageIndex + 1 == i)
                    {
                        HtmlGenericControl currentControl = new HtmlGenericControl("span");
                        currentControl.InnerText = i.ToString();
                        currentControl.Attributes.Add("class", "current");
                        this.Controls.Add(currentControl);
                    }
                    else
                    {
                        HyperLink pageLink = new HyperLink();
                        pageLink.NavigateUrl = UriSupport.AddQueryString(HttpContext.Current.Request.Url.PathAndQuery, "page", i.ToString());
                        pageLink.Text = i.ToString();
                        this.Controls.Add(pageLink);
                    }
                }
                // Trailing dots appear only when the window does not end at the last page.
                if (pageEnd < Source.PageCount)
                {
                    HtmlGenericControl breakEndControl = new HtmlGenericControl("span");
                    breakEndControl.InnerText = "...";
                    breakEndControl.Attributes.Add("class", "break");
                    this.Controls.Add(breakEndControl);
                }

                if (!Source.IsLastPage)
                {
                    HyperLink nextLink = new HyperLink();
                    nextLink.NavigateUrl = UriSupport.AddQueryString(HttpContext.Current.Request.Url.PathAndQuery, "page", (Source.CurrentPageIndex + 1 + 1).ToString());
                    nextLink.Text = "Nästa >";
                    nextLink.CssClass = "next";
                    this.Controls.Add(nextLink);
                }
                else
                {
                    HtmlGenericControl atEndControl = new HtmlGenericControl("span");
                    atEndControl.InnerText = "Nästa >";
                    atEndControl.Attributes.Add("class", "atend");
                    this.Controls.Add(atEndControl);
                }

            }
            else
            {
                // With zero or one page there is nothing to page through, so the control is
                // hidden.
                this.Visible = false;
            }
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            writer.Write("<div class=\"paginator\">");
            writer.Write("<div>");
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            writer.Write("</div>");
            writer.Write("<div class=\"results\">");
            // The total is the whole data source count, not just the rows on the current page.
            writer.Write("(" + Source.DataSourceCount + " " + ResultText + ")");
            writer.Write("</div>");
            writer.Write("</div>");
        }
    }
}
