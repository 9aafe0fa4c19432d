/*
 * Form page template code-behind whose server code only subscribes an empty Page_Load, leaving
 * rendering and behaviour to the markup and the TemplatePage base.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer.Municipality.Web.Mail;
using EPiServer.Municipality.Extensions;
using EPiServer.Municipality.Web.UI;
using EPiServer.Municipality.Configuration;
using EPiServer.Security;
using EPiServer.Personalization;
using EPiServer.Filters;

namespace EPiServer.Municipality.Templates.Pages
{
    public class FormPage : TemplatePage
    {
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            Load += Page_Load;
        }

        /// <summary>
        /// The handler is empty but stays subscribed through InitializeComponent, so any logic
        /// added here runs on every load.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
