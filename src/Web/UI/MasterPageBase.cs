/*
 * Base class for master pages that gives them the current page, a display name for the page's last
 * editor, property checks and translation. All of these work by casting Page to PageBase, so each
 * member throws when the content page does not derive from PageBase.
 */
using EPiServer.Web;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using EPiServer.Web.Hosting;
using EPiServer.Util;
using EPiServer.Core;
using EPiServer.Personalization;

namespace EPiServer.Municipality.Web.UI
{
    public class MasterPageBase : System.Web.UI.MasterPage
    {
        public virtual PageData CurrentPage
        {
            get { return ((PageBase)Page).CurrentPage; }
        }

        public string ChangedBy
        {
            get
            {
                string changedBy = null;
                if (IsValue("PageChangedByUser"))
                {
                    // The stored user name is kept unless the profile has both a first and a last
                    // name. For example, a profile with only a first name still shows the user
                    // name. Null is returned when the property is empty.
                    changedBy = (string) CurrentPage["PageChangedByUser"];
                    EPiServerProfile profile = EPiServerProfile.Get(changedBy);
                    if (profile != null && !string.IsNullOrEmpty(profile.FirstName) && !string.IsNullOrEmpty(profile.LastName))
                        changedBy = (profile.FirstName + " " + profile.LastName);
                }
                return changedBy;
            }
        }

        /// <summary>
        /// Same test as the PageData IsValue extension, but without its page link check.
        /// </summary>
        public virtual bool IsValue(string propertyName)
        {
            var property = CurrentPage.Property[propertyName];
            return property != null && !property.IsNull;
        }

        public virtual string Translate(string key)
        {
            return ((PageBase)Page).Translate(key);
        }
    }
}
