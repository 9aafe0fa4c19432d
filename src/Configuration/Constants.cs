using EPiServer.PlugIn;
using EPiServer.DataAbstraction;

namespace EPiServer.Municipality.Configuration
{
    /// <summary>
    /// Names shared across the site: the two page property names here are read by the scheduled
    /// notifier job as the changed-by and reviewed date properties.
    /// </summary>
    public class Constants
    {
        public enum BrowserMode
        {
			comment, 
            answer, 
            question, 
          	share
        }

        public const string PageChangedByUserProperty = "PageChangedByUser";
        public const string PageReviewProperty = "PageReviewed";
        public const string SYNONYM = "Synonym";
        public const string DynamicSearchpagePropertyName = "SearchPage";
    }
}
