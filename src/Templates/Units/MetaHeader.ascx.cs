/*
 * User control that supplies meta header values to its markup. The title is the page's Heading, or
 * its page name when Heading is empty. Creator and publisher are the matching page properties, or
 * an empty string.
 */
using System;
using EPiServer;
using EPiServer.Core;

using EPiServer.Municipality.Extensions;

namespace EPiServer.Municipality.Templates.Units
{
  /// <summary>
  /// Used to output metaheader.
  /// </summary>
  public class MetaHeader : UserControlBase
  {

    protected string MetaTitle
    {
      get { return IsValue("Heading") ? CurrentPage.PropertyValue<string>("Heading") : CurrentPage.PageName; }
    }

    protected string MetaCreator
    {
      // The cast expects MetaCreator to hold a string.
      get { return IsValue("MetaCreator") ? (string)CurrentPage["MetaCreator"] : string.Empty; }
    }

    protected string MetaPublisher
    {
      get { return IsValue("MetaPublisher") ? (string)CurrentPage["MetaPublisher"] : string.Empty; }
    }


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
