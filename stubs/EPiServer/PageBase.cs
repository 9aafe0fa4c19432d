// Stand-in for the CMS's page and user control base classes: the current page is the one named by the
// id query value (the start page when there is none), in the language named by epslanguage.
using System;
using System.Web.UI;
using EPiServer.Core;

namespace EPiServer
{
    public class PageBase : System.Web.UI.Page
    {
        private PageData _currentPage;

        public virtual PageReference CurrentPageLink
        {
            get
            {
                PageReference pageLink = PageReference.ParseUrl(Request.Url.Query);
                return PageReference.IsNullOrEmpty(pageLink) ? PageReference.StartPage : pageLink;
            }
        }

        public virtual PageData CurrentPage
        {
            get { return _currentPage ?? (_currentPage = GetPage(CurrentPageLink)); }
            set { _currentPage = value; }
        }

        public PageData GetPage(PageReference pageLink)
        {
            return DataFactory.Instance.GetPage(pageLink);
        }

        public virtual string Translate(string key)
        {
            return LanguageManager.Instance.Translate(key);
        }

        public bool IsValue(string propertyName)
        {
            PropertyData property = CurrentPage.Property[propertyName];
            return property != null && !property.IsNull;
        }
    }

    public class TemplatePage : PageBase { }

    public class UserControlBase : UserControl
    {
        public PageBase PageBase { get { return (PageBase)Page; } }

        public PageData CurrentPage { get { return PageBase.CurrentPage; } }

        public PageData GetPage(PageReference pageLink) { return PageBase.GetPage(pageLink); }

        public string Translate(string key) { return PageBase.Translate(key); }

        public bool IsValue(string propertyName) { return PageBase.IsValue(propertyName); }
    }
}
