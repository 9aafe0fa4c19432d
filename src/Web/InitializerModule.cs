using System;
using System.Web;
using System.Web.UI;

namespace EPiServer.Municipality.Web
{
  /// <summary>
  /// Represents an EPiServer Custom Validation Module
  /// </summary>
  public class InitializerModule : IHttpModule
  {
    #region IHttpModule Members

    /// <summary>
    /// Initializes the specified context.
    /// </summary>
    /// <param name="context">The context.</param>
    public void Init(HttpApplication context)
    {
      // Runs late in the pipeline, after the handler has set the content type and encoding.
      context.ReleaseRequestState += InitializeResponseFilter;
    }

    /// <summary>
    /// Disposes the module.
    /// </summary>
    public void Dispose()
    {
    }
    #endregion

    /// <summary>
    /// Initializes the response filter.
    /// </summary>
    private void InitializeResponseFilter(object sender, EventArgs e)
    {
      HttpApplication app = (HttpApplication)sender;

      // Requests under the CMS UI path are left unfiltered.
      if (app.Context.Request.Url.AbsolutePath.StartsWith(UriSupport.UIUrl.AbsolutePath, StringComparison.CurrentCultureIgnoreCase))
        return;

      System.Text.Encoding encoding =
        app.Context.Response.ContentEncoding;
      // A UTF-8 encoding that writes a preamble is replaced by one that does not, so the filtered
      // output has no BOM.
      if ((encoding.GetPreamble() !=
      null) && (encoding.GetPreamble().Length > 0))
      {
        if (encoding is System.Text.UTF8Encoding)
          encoding = new System.Text.UTF8Encoding(false);
      }   
       
  
      // Does the response contain HTML that needs to be validated?
      if (app.Context.Response.ContentType.ToLower() == "text/html")
        app.Context.Response.Filter = new StrictFilter(app.Context.Response.Filter, encoding);
    }
  }
}
