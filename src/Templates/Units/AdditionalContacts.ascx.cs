/*
 * User control that lists contact pages for the current page through a single PageList. On a
 * contact page it shows only that page. On other pages it shows the pages linked in the
 * AdditionalContacts property, and it hides itself when there are none.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer.Core;
using EPiServer.Municipality.Configuration;
using EPiServer.Municipality.Extensions;
using EPiServer.Municipality.Web.UI;
using EPiServer.SpecializedProperties;

namespace EPiServer.Municipality.Templates.Units
{
    public class AdditionalContacts : EPiServer.Municipality.Web.UI.UserControlBase
    {
        protected EPiServer.Web.WebControls.PageList ContactsList;

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The contact page type id comes from site settings, and a match means the current
            // page is itself a contact.
            if (CurrentPage.PageTypeID == SiteSettings.Instance.ContactPageTypeId)
            {
                PageDataCollection pColl = new PageDataCollection();
                pColl.Add(CurrentPage);
                
                ContactsList.DataSource = pColl;
                ContactsList.DataBind();
            }
            else
            {

                // The as cast gives null when the property is missing or of another type, and that
                // case ends in the hidden branch below.
                PropertyLinkCollection plc = CurrentPage.Property["AdditionalContacts"] as PropertyLinkCollection;
                if (plc != null && plc.Links != null && plc.Links.Count > 0)
                {
                    // ToPageDataCollection turns the links into pages and is passed the contact
                    // page type id.
                    ContactsList.DataSource = plc.Links.ToPageDataCollection(SiteSettings.Instance.ContactPageTypeId);
                    ContactsList.DataBind(); 
                }
                else
                {
                    // Hiding the control, rather than binding an empty source, keeps it out of the
                    // rendered output.
                    Visible = false;
                }
            }
        }
    }
}
