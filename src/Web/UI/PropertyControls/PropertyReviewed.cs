using System;
using EPiServer.Core;
using EPiServer.PlugIn;

namespace EPiServer.Municipality.Web.UI.PropertyControls
{
    /// <summary>
    /// The date a page was last reviewed, edited as a checkbox.
    /// </summary>
    [Serializable, PageDefinitionTypePlugIn(DisplayName = "Granskad")]
    public class PropertyReviewed : PropertyDate
    {
        public override IPropertyControl CreatePropertyControl()
        {
            return new PropertyReviewedControl();
        }
    }
}
