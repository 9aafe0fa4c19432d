/*
 * User control that only wires an empty Load handler; this class adds no logic of its own.
 */
using System;
using EPiServer;

namespace EPiServer.Municipality.Templates.Units
{
  public class SiteInfo : UserControlBase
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
