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
            body.Append("<p><a href=\"").Append(GeneratePageUrl(page)).Append("\">").Append(HttpUtility.HtmlEncode(page.PageName)).Append("</a></p>");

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
                new SmtpClient().Send(message);
            }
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
