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
            Controls.Add(new LiteralControl("<!DOCTYPE html>\n<html>\n<head><title>Scheduled jobs</title></head>\n<body>\n<h1>Scheduled jobs</h1>\n"));
            HtmlForm form = new HtmlForm();
            Controls.Add(form);
            form.Controls.Add(new LiteralControl("<ul>\n"));
            foreach (Type type in JobTypes())
            {
                ScheduledPlugInAttribute attribute = (ScheduledPlugInAttribute)type.GetCustomAttributes(typeof(ScheduledPlugInAttribute), false)[0];
                string name = string.IsNullOrEmpty(attribute.LanguagePath) ? type.Name
                    : LanguageManager.Instance.TranslateFallback(attribute.LanguagePath + "/displayname", type.Name);
                Button run = new Button { ID = type.FullName.Replace('.', '_'), Text = "Run", CommandArgument = type.AssemblyQualifiedName };
                run.Command += Run;
                form.Controls.Add(new LiteralControl("<li>" + HttpUtility.HtmlEncode(name) + " "));
                form.Controls.Add(run);
                form.Controls.Add(new LiteralControl("</li>\n"));
            }
            form.Controls.Add(new LiteralControl("</ul>\n"));
            Controls.Add(_result);
            Controls.Add(new LiteralControl("</body>\n</html>\n"));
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

        /// <summary>The classes marked [ScheduledPlugIn] in the loaded assemblies, by name.</summary>
        private static Type[] JobTypes()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null).ToArray(); }
            }).Where(t => t.IsClass && t.IsDefined(typeof(ScheduledPlugInAttribute), false)).OrderBy(t => t.FullName).ToArray();
        }
    }
}
