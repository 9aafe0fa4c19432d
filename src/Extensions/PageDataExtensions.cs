using System.Linq;
using System.Text;
using EPiServer.Core;
using EPiServer.SpecializedProperties;
using EPiServer.Web;


namespace EPiServer.Municipality.Extensions
{
    public static class PageDataExtensions
    {
        /// <summary>
        /// Returns false for a page without a saved reference (null link or ID below 1), even when
        /// the property holds a value, and for a property name the page does not have.
        /// </summary>
        public static bool IsValue(this PageData page, string propertyName)
        {
            if (page.PageLink == null || page.PageLink.ID < 1)
            {
                return false;
            }

            var property = page.Property[propertyName];
            return property != null && !property.IsNull;
        }

        /// <summary>
        /// Builds an absolute URL from the configured site URL and the page's link. Returns an
        /// empty string for a page without a saved reference.
        /// </summary>
        public static string GetExternalUrl(this PageData page)
        {
            string externalUrl = string.Empty;
            if (page.PageLink != null && page.PageLink.ID > 0)
            {
                UrlBuilder url = new UrlBuilder(UriSupport.Combine(EPiServer.Configuration.Settings.Instance.SiteUrl.ToString(), page.LinkURL));

                // The internal link is rewritten to its external form only when friendly URLs are
                // on; otherwise the combined internal URL is returned as it is.
                if (UrlRewriteProvider.IsFurlEnabled)
                {
                    Global.UrlRewriteProvider.ConvertToExternal(url, page, Encoding.UTF8);
                }

                externalUrl = url.ToString();
            }

            return externalUrl;
        }

        /// <summary>
        /// Gets a property value from the page, cast to the wanted type.
        /// </summary>
        /// <typeparam name="T">a property type</typeparam>
        /// <param name="propertyName">the property name</param>
        /// <returns>the property value. If the property has no value, the type's default is returned.</returns>
        public static T PropertyValue<T>(this PageData page, string propertyName)
        {
            // Also returns the type's default for a page without a saved reference, because
            // IsValue checks that first.
            return PropertyValueWithDefault<T>(page, propertyName, default(T));
        }

        /// <summary>
        /// Gets a property value from the page, cast to the wanted type. The default value is given as a string and parsed into the property type.
        /// </summary>
        /// <typeparam name="T">a property type</typeparam>
        /// <param name="propertyName">the property name</param>
        /// <param name="defaultValue"></param>
        /// <returns>the property value. If the property has no value, the default value is returned.</returns>
        public static T PropertyValue<T>(this PageData page, string propertyName, string defaultValue) where T : PropertyData, new()
        {
            // The default is parsed on every call, even when the property has a value. The result
            // is the PropertyData object itself, not its value, and a stored property of another
            // type makes the cast throw InvalidCastException.
            var defaultValueObj = new T();
            defaultValueObj.ParseToSelf(defaultValue);

            var result = page.IsValue(propertyName) ? (T)page.Property[propertyName] : defaultValueObj;

            return result;
        }

        /// <summary>
        /// Gets a property value from the page, cast to the wanted type.
        /// </summary>
        /// <typeparam name="T">a property type</typeparam>
        /// <param name="propertyName">the property name</param>
        /// <param name="defaultValue"></param>
        /// <returns>the property value. If the property has no value, default value is returned.</returns>
        public static T PropertyValueWithDefault<T>(this PageData page, string propertyName, T defaultValue)
        {
            // A missing or empty property, or an unsaved page, yields defaultValue. For value
            // types the unboxing cast needs the exact stored type.
            if (page.IsValue(propertyName))
            {
                return (T)page.GetValue(propertyName);
            }
            else
            {
                return defaultValue;
            }
        }
    }
}
