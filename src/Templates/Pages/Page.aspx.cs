using System;

namespace EPiServer.Municipality.Templates.Pages
{
  /// <summary>
  /// Plain content page; the Load handler does nothing.
  /// </summary>
  public class Page : TemplatePage
  {
    protected override void OnInit(EventArgs e)
    {
      InitializeComponent();
      base.OnInit(e);
    }

    private void InitializeComponent()
    {
      this.Load += new EventHandler(Page_Load);
    }

    /// <summary>
    /// Handles the PageLoad event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
    }
  }
}
