/*
 * Page template code-behind whose server code only hooks an empty load handler, so everything the
 * page shows comes from its markup and from the TemplatePage base class.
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
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Filters;
using EPiServer.Personalization;
using EPiServer.Security;
using EPiServer.SpecializedProperties;
using EPiServer.Web;
using EPiServer.Municipality.Web.Mail;
using EPiServer.Municipality.Extensions;
using EPiServer.Municipality.Web.UI;

namespace EPiServer.Municipality.Templates.Pages
{
    public class ContactCard : TemplatePage
    {
        protected override void OnInit(EventArgs e)
        {
            // The load handler is subscribed before base.OnInit runs, so Page_Load is attached
            // before base initialisation carries on.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
