/*
 * User control that shows and processes a comment form on the current page. Page_Load hides it
 * unless the query string asks for comment mode or a save was posted. A posted cancel redirects
 * back to the page, and a posted save runs Validate before MailUtil.SendComment receives the page
 * id and the posted name, email and comment. UniqueKey and CheckSum are exposed as protected
 * properties, and Validate expects them back as the posted uniquekey and checksum fields. Every
 * posted value is read from fixed field names, which the form markup has to match.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using EPiServer.Municipality.Configuration;
using EPiServer.Municipality.Web;
using EPiServer.Municipality.Web.UI;
using EPiServer.Municipality.Web.Mail;
using EPiServer.Personalization;
using EPiServer.Security;

namespace EPiServer.Municipality.Templates.Units
{
    public class Comment : UserControlBase
    {
        protected PlaceHolder CommentFormPlaceHolder;
        protected Literal CommentFormErrors;
        protected Literal CommentFormMessage;

        #region Properties

        /// <summary>
        /// A new Captcha is made for each instance of the control, so UniqueKey belongs to the
        /// captcha of the current request.
        /// </summary>
        Captcha _captcha = new Captcha(3);
        protected string UniqueKey
        {
            get { return _captcha.UniqueKey; }
        }


        /// <summary>
        /// The key protected with the machine key, so a client cannot make a checksum for a key of its own.
        /// </summary>
        protected string CheckSum
        {
            get
            {
                // Protect with the purpose string captcha encrypts and signs the ASCII bytes of
                // the key. Only Unprotect with the same purpose and machine key can turn it back
                // into the key.
                return Convert.ToBase64String(MachineKey.Protect(Encoding.ASCII.GetBytes(UniqueKey), "captcha"));
            }
        }

        protected string CreatorValue
        {
            get
            {
                // Returns the posted value, or an empty string when the field was not posted.
                // EmailValue and CommentValue follow the same rule.
                if (Request.Form["creator"] != null)
                    return Request.Form["creator"];
                return string.Empty;
            }
        }

        protected string EmailValue
        {
            get
            {
                if (Request.Form["email"] != null)
                    return Request.Form["email"];
                return string.Empty;
            }
        }

        protected string CommentValue
        {
            get
            {
                if (Request.Form["comment"] != null)
                    return Request.Form["comment"];
                return string.Empty;
            }
        }
        #endregion

        #region events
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

            // When the request is neither in comment mode nor a posted save, the control is hidden
            // and nothing else runs. A posted save keeps the control active even without the mode
            // parameter, so a submitted form is still processed.
            if (Request.QueryString["mode"] != Constants.BrowserMode.comment.ToString() && string.IsNullOrEmpty(Request.Form["save"]))
            {
                this.Visible = false;
                return;
            }

            if (!string.IsNullOrEmpty(Request.Form["cancel"]))
            {
                // Response.Redirect with a single argument ends the response, so the save branch
                // below does not run after a cancel.
                Response.Redirect(CurrentPage.LinkURL);
            }

            if (!string.IsNullOrEmpty(Request.Form["save"]))
            {
                if (Validate())
                {
                    // The text returned by SendComment becomes the message, and the form is hidden
                    // only after a valid save. On failure Validate has already written the errors
                    // and the form stays visible.
                    CommentFormMessage.Text = MailUtil.SendComment(CurrentPage.PageLink.ID, CreatorValue, EmailValue, CommentValue);
                    CommentFormPlaceHolder.Visible = false;
                }
            }
        }

        #endregion

        #region validation

        private bool Validate()
        {
            List<string> errorList = new List<string>();

            string cs = null;
            byte[] checksum = Convert.FromBase64String(Request["checksum"]);
            try
            {
                // Unprotect throws when the data was altered or protected with another purpose or
                // key. The catch below then leaves cs null, and the comparison that follows fails.
                cs = Encoding.ASCII.GetString(MachineKey.Unprotect(checksum, "captcha"));
            }
            catch (Exception)
            {
                // A checksum that this site did not protect matches no key.
            }
            string key = Request["uniquekey"];
            // The decoded key and the posted key are compared ignoring case.
            if (!String.Equals(cs, key, StringComparison.InvariantCultureIgnoreCase))
            {
                errorList.Add(Translate("/municipality/units/comment/checksumerror"));
            }
            
            if (string.IsNullOrEmpty(Request.Form["creator"]))
            {
                errorList.Add(Translate("/municipality/units/comment/nameerror"));
            }

            if (string.IsNullOrEmpty(Request.Form["comment"]))
            {
                errorList.Add(Translate("/municipality/units/comment/commenterror"));
            }

            Regex reg = new Regex(@"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
            if (!string.IsNullOrEmpty(Request.Form["email"]) && !reg.IsMatch(Request.Form["email"]))
            {
                errorList.Add(Translate("/municipality/units/comment/emailerror"));

            }

            // Every check runs before this point, so all failing fields are reported together. The
            // errors are appended with +=, which adds them to any text the literal already holds.
            if (errorList.Count == 0)
                return true;
            {
                this.CommentFormErrors.Text += "<div id=\"comment-form-message\" class=\"systemwarning\">" +
                                               "<div>" +
                                               "<strong>" + Translate("/municipality/global/systemwarning") + "</strong>" +
                                               "<ul>";
                foreach (string error in errorList)
                    this.CommentFormErrors.Text += "<li>" + error + "</li>";
                this.CommentFormErrors.Text += "</ul>" +
                                               "</div>" +
                                               "</div>";

                return false;
            }
        }
        #endregion

    }

}
