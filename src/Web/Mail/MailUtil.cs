using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Text;
using System.Web;
using EPiServer.Core;
using EPiServer.Municipality.Configuration;
using EPiServer.Municipality.Extensions;

namespace EPiServer.Municipality.Web.Mail
{
    /// <summary>
    /// Sends the site's mails through the SMTP settings of the configuration.
    /// </summary>
    public static class MailUtil
    {
        /// <summary>
        /// Mails a visitor's comment on a page to the webmaster and returns the message to show.
        /// </summary>
        public static string SendComment(int pageId, string creator, string email, string comment)
        {
            PageData page = DataFactory.Instance.GetPage(new PageReference(pageId));

            StringBuilder body = new StringBuilder();
            body.Append("<p>").Append(HttpUtility.HtmlEncode(creator)).Append("<br />");
            body.Append(HttpUtility.HtmlEncode(email)).Append("</p>");
            body.Append("<p>").Append(HttpUtility.HtmlEncode(comment).Replace("\n", "<br />")).Append("</p>");
            body.Append("<p><a href=\"").Append(HttpUtility.HtmlAttributeEncode(GeneratePageUrl(page))).Append("\">").Append(HttpUtility.HtmlEncode(page.PageName)).Append("</a></p>");

            try
            {
                string subject = string.Format(LanguageManager.Instance.Translate("/municipality/units/comment/mailsubject"), page.PageName);
                SendHtmlMail(subject, body.ToString(), SiteSettings.Instance.WebmasterEmail, SiteSettings.Instance.SystemEmail);
                return LanguageManager.Instance.Translate("/municipality/units/comment/sendmessage");
            }
            catch (SmtpException)
            {
                return LanguageManager.Instance.Translate("/municipality/units/comment/senderror");
            }
        }

        public static void SendHtmlMail(string subject, string body, string receiver, string sender)
        {
            using (MailMessage message = new MailMessage(sender, receiver))
            {
                message.Subject = subject;
                message.Body = body;
                message.IsBodyHtml = true;
                message.BodyEncoding = Encoding.UTF8;
                message.SubjectEncoding = Encoding.UTF8;
                CreateClient().Send(message);
            }
        }

        /// <summary>
        /// A client with the configured delivery: Mono's SmtpClient reads only the network settings
        /// itself, so a pickup folder is applied here, a relative one below the application root.
        /// </summary>
        private static SmtpClient CreateClient()
        {
            SmtpClient client = new SmtpClient();
            SmtpSection smtp = ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection;
            if (smtp != null && smtp.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
            {
                client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                client.PickupDirectoryLocation = Path.Combine(HttpRuntime.AppDomainAppPath, smtp.SpecifiedPickupDirectory.PickupDirectoryLocation);
            }
            return client;
        }

        /// <summary>
        /// The page's absolute address.
        /// </summary>
        public static string GeneratePageUrl(PageData page)
        {
            return page.GetExternalUrl();
        }
    }
}
