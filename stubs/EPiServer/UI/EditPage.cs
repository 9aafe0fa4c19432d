// Stand-in for the CMS's edit screen: each property of a page through its property control in edit mode, and Save.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.Web.PropertyControls;

namespace EPiServer.UI
{
    /// <summary>Edits the page named by ?id= (a writable copy of it is the current page).</summary>
    public class EditPage : PageBase
    {
        private readonly List<IPropertyControl> _controls = new List<IPropertyControl>();
        private Literal _message;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (!PrincipalInfo.HasEditAccess)
                throw new HttpException(403, "Only editors may edit pages.");
            CurrentPage = GetPage(CurrentPageLink).CreateWritableClone();
            HtmlForm form = LoginPage.AddForm(this, "Edit " + CurrentPage.PageName);
            _message = new Literal();
            form.Controls.Add(new LiteralControl("<p><a href=\"" + HttpUtility.HtmlAttributeEncode(CurrentPage.LinkURL) + "\">View the page</a></p>"));
            form.Controls.Add(_message);
            // Plain table markup: table controls indent their content, and a text area takes the indent into its value.
            form.Controls.Add(new LiteralControl("<table>"));
            foreach (XElement definition in PageType.Load(CurrentPage.PageTypeID).Definitions)
            {
                PropertyData property = CurrentPage.Property[(string)definition.Attribute("name")];
                IPropertyControl control = property.CreatePropertyControl();
                control.PropertyData = property;
                control.EditMode = true;
                string name = HttpUtility.HtmlEncode(property.TranslateDisplayName());
                // A wide row has no name cell: a name, where there is one, goes above the control.
                if (control.RowLayout == TableRowLayout.Wide)
                    form.Controls.Add(new LiteralControl("<tr><td colspan=\"2\">" + (name.Length == 0 ? string.Empty : name + "<br />")));
                else
                    form.Controls.Add(new LiteralControl("<tr><td>" + name + "</td><td>"));
                form.Controls.Add((Control)control);
                form.Controls.Add(new LiteralControl("</td></tr>"));
                _controls.Add(control);
            }
            Button save = new Button { ID = "Save", Text = "Save" };
            save.Click += Save_Click;
            form.Controls.Add(new LiteralControl("</table><p>"));
            form.Controls.Add(save);
            form.Controls.Add(new LiteralControl("</p>"));
            foreach (IPropertyControl control in _controls)
                ((PropertyDataControl)control).EnsureEditControls();
        }

        private void Save_Click(object sender, EventArgs e)
        {
            foreach (IPropertyControl control in _controls)
                control.ApplyEditChanges();
            DataFactory.Instance.Save(CurrentPage, SaveAction.Publish);
            _message.Text = "<p>The page was saved.</p>";
        }
    }
}
