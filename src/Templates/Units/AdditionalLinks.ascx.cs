/*
 * User control that hides itself when the current page has no AdditionalLinks value and otherwise
 * binds its link list.
 */
using System;
using EPiServer;
using EPiServer.Municipality.Web.UI.WebControls;

namespace EPiServer.Municipality.Templates.Units
{
  public class AdditionalLinks : UserControlBase
  {
    protected LinkList Links;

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
      if (!IsValue("AdditionalLinks"))
      {
        // Once hidden, the control renders nothing, so no empty link block appears.
        Visible = false;
      }
      else
      {
        Links.DataBind();
      }
    }
  }
}
