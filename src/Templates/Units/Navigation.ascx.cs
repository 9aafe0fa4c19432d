/*
 * User control that roots its CustomPageTree at the site's start page and binds it on every load,
 * so the tree always starts from the start page wherever the control is placed.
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
using EPiServer.Municipality.Web.UI;
using EPiServer.Municipality.Web.UI.WebControls;

namespace EPiServer.Municipality.Templates.Units
{
    public class Navigation : EPiServer.Municipality.Web.UI.UserControlBase
    {
        protected CustomPageTree NavControl;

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
            // PageLink has to be set before DataBind so that the tree is built from the start
            // page.
            NavControl.PageLink = PageReference.StartPage;
            NavControl.DataBind();
        }
    }
}
