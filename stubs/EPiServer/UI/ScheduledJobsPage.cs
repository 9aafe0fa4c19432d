// Stand-in for the CMS's scheduled-job admin screen: lists the [ScheduledPlugIn] jobs and runs one's static Execute.
using System;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.PlugIn;

namespace EPiServer.UI
{
    public class ScheduledJobsPage : Page
    {
        private readonly Literal _result = new Literal();

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            HtmlForm form = LoginPage.AddForm(this, "Scheduled jobs");
            form.Controls.Add(new LiteralControl("<ul>\n"));
            foreach (Type type in PlugInTypes.Find(typeof(ScheduledPlugInAttribute)).OrderBy(t => t.FullName))
            {
                ScheduledPlugInAttribute attribute = (ScheduledPlugInAttribute)type.GetCustomAttributes(typeof(ScheduledPlugInAttribute), false)[0];
                // Where no LanguagePath is set, this stub names the job by its type name, unlike
                // EPiServer, which shows the DisplayName set on the attribute.
                string name = string.IsNullOrEmpty(attribute.LanguagePath) ? type.Name
                    : LanguageManager.Instance.TranslateFallback(attribute.LanguagePath + "/displayname", type.Name);
                Button run = new Button { ID = type.FullName.Replace('.', '_'), Text = "Run", CommandArgument = type.AssemblyQualifiedName };
                run.Command += Run;
                form.Controls.Add(new LiteralControl("<li>" + HttpUtility.HtmlEncode(name) + " "));
                form.Controls.Add(run);
                form.Controls.Add(new LiteralControl("</li>\n"));
            }
            form.Controls.Add(new LiteralControl("</ul>\n"));
            form.Controls.Add(_result);
        }

        private void Run(object sender, CommandEventArgs e)
        {
            string answer;
            try
            {
                answer = (string)Type.GetType((string)e.CommandArgument, true).GetMethod("Execute", BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
            }
            catch (TargetInvocationException ex)
            {
                answer = "[FAILED] " + ex.InnerException.Message;
            }
            _result.Text = "<pre class=\"result\">" + HttpUtility.HtmlEncode(answer) + "</pre>\n";
        }
    }
}
