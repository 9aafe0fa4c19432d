// Stand-in for the CMS's sign-in screen: a user name and password checked by the membership provider.
using System;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace EPiServer.UI
{
    public class LoginPage : Page
    {
        private TextBox _userName;
        private TextBox _password;
        private Literal _error;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            HtmlForm form = AddForm(this, "Sign in");
            _userName = new TextBox { ID = "UserName" };
            _password = new TextBox { ID = "Password", TextMode = TextBoxMode.Password };
            Button signIn = new Button { ID = "SignIn", Text = "Sign in" };
            signIn.Click += SignIn_Click;
            _error = new Literal();
            form.Controls.Add(_error);
            form.Controls.Add(new LiteralControl("<p><label for=\"UserName\">User name</label> "));
            form.Controls.Add(_userName);
            form.Controls.Add(new LiteralControl("</p><p><label for=\"Password\">Password</label> "));
            form.Controls.Add(_password);
            form.Controls.Add(new LiteralControl("</p><p>"));
            form.Controls.Add(signIn);
            form.Controls.Add(new LiteralControl("</p>"));
        }

        private void SignIn_Click(object sender, EventArgs e)
        {
            if (Membership.ValidateUser(_userName.Text, _password.Text))
                FormsAuthentication.RedirectFromLoginPage(_userName.Text, false);
            else
                _error.Text = "<p>Wrong user name or password.</p>";
        }

        /// <summary>Gives a page built in code its document around a server form, with a heading.</summary>
        internal static HtmlForm AddForm(Page page, string title)
        {
            string encoded = page.Server.HtmlEncode(title);
            page.Controls.Add(new LiteralControl("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">\n"
                + "<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>" + encoded + "</title></head><body><h1>" + encoded + "</h1>"));
            HtmlForm form = new HtmlForm { ID = "Form" };
            page.Controls.Add(form);
            page.Controls.Add(new LiteralControl("</body></html>"));
            return form;
        }
    }
}
