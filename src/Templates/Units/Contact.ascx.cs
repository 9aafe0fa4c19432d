/*
 * Contact card user control whose properties each return an HTML fragment built from the contact
 * properties of CurrentData. CurrentData is the assigned page or, when none is set, the current
 * page. Each fragment is empty when its property has no value. Otherwise it carries its own
 * leading <br /> or wrapping element, so markup can place the fragments side by side without
 * checking for gaps. Property values are inserted into the HTML as stored.
 */
using System;
using EPiServer;
using EPiServer.Core;

using EPiServer.Municipality.Extensions;

namespace EPiServer.Municipality.Templates.Units
{
  /// <summary>
  ///  Displays a contact card
  /// </summary>
  public class Contact : UserControlBase
  {

    #region Declarations
    private PageData _currentData;

    public PageData CurrentData
    {
      // Assigning null brings back the fallback to the current page.
      get { return _currentData ?? CurrentPage; }
      set { _currentData = value; }
    }

    public string Name
    {
      get
      {
        // With an e-mail address the name becomes a mailto link; otherwise it is the plain page
        // name.
        return CurrentData.IsValue("ContactEmail") ?
           string.Format( "<a class=\"email\" href=\"mailto:{0}\" >{1}</a>", CurrentData["ContactEmail"], CurrentData.PageName ) :
           CurrentData.PageName ;
      }
    }

    public string Title
    {
      get { return CurrentData.IsValue("ContactTitle") ? ", " + CurrentData["ContactTitle"] : string.Empty; }
    }

    public string Department
    {
      get { return CurrentData.IsValue("ContactDepartment") ? "<br />" + CurrentData["ContactDepartment"] : string.Empty; }
    }

    public string PhoneGeneral
    {
      get { return CurrentData.IsValue("ContactPhoneNumberGeneral") ? "<br />" + Translate("/municipality/templates/contactcard/phonegeneral") + CurrentData["ContactPhoneNumberGeneral"] : string.Empty; }
    }

    public string PhoneDirect
    {
      get { return CurrentData.IsValue("ContactPhoneNumberDirectly") ? "<br />" + Translate( "/municipality/templates/contactcard/phonedirect" ) + CurrentData["ContactPhoneNumberDirectly"] : string.Empty; }
    }

    public string PhoneMobile
    {
      get { return CurrentData.IsValue("ContactPhoneNumberMobile") ? "<br />" + Translate( "/municipality/templates/contactcard/phonemobile" ) + CurrentData["ContactPhoneNumberMobile"] : string.Empty; }
    }

    public string Telefax
    {
      get { return CurrentData.IsValue("ContactTelefax") ? "<br />" + Translate( "/municipality/templates/contactcard/telefax" ) + CurrentData["ContactTelefax"] : string.Empty; }
    }

    public string Address
    {
      get
      {
        var returnValue = string.Empty;

        if ( CurrentData.IsValue("ContactStreetAddress"))
          returnValue = "<br />" + CurrentData["ContactStreetAddress"];

        if ( CurrentData.IsValue("ContactBoxAddress"))
          returnValue += "<br />" + CurrentData["ContactBoxAddress"];

        // The postal line is written when either part exists, so one part may be blank, e.g.
        // "12345 " with no city.
        if ( CurrentData.IsValue("ContactPostalNumber") || CurrentData.IsValue("ContactAddress") )
          returnValue += "<br />" + CurrentData["ContactPostalNumber"] + " " + CurrentData["ContactAddress"];

        // A trailing <br /> is always appended, so the result is never empty, even with no address
        // fields set.
        return returnValue + "<br />";
      }
    }

    public string Information
    {
      get { return  CurrentData.IsValue("ContactInformation") ? "<p>" + CurrentData["ContactInformation"] + "</p>" : string.Empty; }
    }

    public string Link
    {
      get
      {
        if (CurrentData.IsValue("ContactLink") && CurrentData.IsValue("ContactLinkText"))
        {
          // Any "://" in the link marks it as external and wraps it in an "external" span; a
          // relative link such as "/about" gets a plain anchor.
          return (CurrentData["ContactLink"].ToString().ToLower().IndexOf("://") > - 1) ? 
            string.Format( "<span class=\"external\"><a href=\"{0}\" >{1}</a></span>", CurrentData["ContactLink"], CurrentData["ContactLinkText"]) :
            string.Format( "<a href=\"{0}\" >{1}</a>", CurrentData["ContactLink"], CurrentData["ContactLinkText"]);
        }
        return string.Empty;
      }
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
