using EPiServer.PlugIn;

namespace EPiServer.Municipality.Configuration
{
    /// <summary>
    /// The site's settings, filled from the plug-in settings. Read by the contact units, the comment
    /// mail and the notifier jobs.
    /// </summary>
    public class SiteSettings
    {
        private static SiteSettings _instance;
        public static SiteSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    SiteSettings settings = new SiteSettings();
                    PlugInSettings.AutoPopulate(settings);
                    _instance = settings;
                }
                return _instance;
            }
        }

        public int ContactPageTypeId { get; set; }

        /// <summary>
        /// Comma-separated page ids that the notifier jobs search below.
        /// </summary>
        public string RootPages { get; set; }

        public string Sender { get; set; }
        public string Receiver { get; set; }
        public string SystemEmail { get; set; }
        public string WebmasterEmail { get; set; }
        public string LanguageId { get; set; }

        /// <summary>
        /// Comma-separated page type ids that the update notifier job reports.
        /// </summary>
        public string IncludedPageTypes { get; set; }

        /// <summary>
        /// Days without change or review before a page is reported.
        /// </summary>
        public int ChangedSince { get; set; }
    }
}
