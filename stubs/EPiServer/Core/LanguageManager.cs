// Stand-in for the CMS's translation service: reads the language files in ~/lang/ and answers a key
// (an XPath below <language>) in the asked language, else in the current page's language.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Xml;

namespace EPiServer.Core
{
    public class LanguageManager
    {
        private static readonly LanguageManager _instance = new LanguageManager();
        private Dictionary<string, List<XmlElement>> _languages;

        public static LanguageManager Instance { get { return _instance; } }

        /// <summary>The language of the current request (epslanguage), else the site's first language.</summary>
        public static string CurrentLanguage
        {
            get
            {
                HttpContext context = HttpContext.Current;
                string lang = context == null ? null : context.Request.QueryString["epslanguage"];
                return string.IsNullOrEmpty(lang) ? EPiServer.Configuration.Settings.Instance.DefaultLanguage : lang;
            }
        }

        public string Translate(string key)
        {
            return Translate(key, CurrentLanguage);
        }

        public string Translate(string key, string language)
        {
            return TranslateFallback(key, "[Missing text '" + key + "' for '" + language + "']", language);
        }

        public string TranslateFallback(string key, string fallback)
        {
            return TranslateFallback(key, fallback, CurrentLanguage);
        }

        /// <summary>A key is a path starting with a slash; any other text is no key, so it gets the fallback.</summary>
        public string TranslateFallback(string key, string fallback, string language)
        {
            if (!key.StartsWith("/"))
                return fallback;
            List<XmlElement> roots;
            if (Languages.TryGetValue(language, out roots))
            {
                foreach (XmlElement root in roots)
                {
                    XmlNode node = root.SelectSingleNode(key.Trim('/'));
                    if (node != null) return node.InnerText;
                }
            }
            return fallback;
        }

        private Dictionary<string, List<XmlElement>> Languages
        {
            get
            {
                if (_languages == null)
                {
                    Dictionary<string, List<XmlElement>> languages = new Dictionary<string, List<XmlElement>>(StringComparer.OrdinalIgnoreCase);
                    string folder = HostingEnvironment.MapPath("~/lang");
                    if (folder != null && Directory.Exists(folder))
                    {
                        foreach (string file in Directory.GetFiles(folder, "*.xml"))
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(file);
                            foreach (XmlElement language in doc.SelectNodes("/languages/language"))
                            {
                                string id = language.GetAttribute("id");
                                if (!languages.ContainsKey(id)) languages[id] = new List<XmlElement>();
                                languages[id].Add(language);
                            }
                        }
                    }
                    _languages = languages;
                }
                return _languages;
            }
        }
    }
}
