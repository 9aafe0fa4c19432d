/*
 * Drop-down input listing each page type by localized name, with its ID as the value, after a
 * blank first entry valued -1. The PageTypeId setter only marks which entry starts selected. The
 * getter parses the current selection, so it returns -1 while the blank entry is chosen.
 */
using System;
using System.Web.UI.WebControls;
using EPiServer.DataAbstraction;
using EPiServer.Web.WebControls;
using Literal=System.Web.UI.WebControls.Literal;

namespace EPiServer.Municipality.Web.UI.WebControls
{
  public class InputPageType : InputBase
  {

    private int _id;

    private DropDownList _input;
    
    public int PageTypeId
    {
      // This getter works only after CreateChildControls has built _input.
      get { return Int32.Parse(_input.SelectedValue); }
      set { _id = value; }
    }
   
    protected override void CreateChildControls()
    {
      _input = new DropDownList();
      CopyWebAttributes(_input);
      PageTypeCollection pageTypes = PageType.List();
      var defaultListItem = new ListItem()
      {
        Text = "",
        Value = "-1"
      };
      _input.Items.Add(defaultListItem);
      foreach (PageType pageType in pageTypes)
      {
         ListItem pageTypeListItem = new ListItem
                                          {
                                            Text = pageType.LocalizedName,
                                            Value = pageType.ID.ToString(),
                                            Selected = (_id == pageType.ID)
                                          };
        _input.Items.Add(pageTypeListItem);
      }

      // On change, the page calls a script function named On<ClientID>Change if the page defines
      // one.
      _input.Attributes.Add("OnChange", "if(window.On" + this.ClientID + "Change) window.On" + this.ClientID + "Change(this)");

      Controls.Add(_input);
    }
  }
}
