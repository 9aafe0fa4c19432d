/*
 * A string page property type whose editor is PropertyDividerControl. Its translated display name
 * is blanked, while TranslateDividerDisplayName still returns the base class's translated name.
 */
using System;
using System.Web.UI;
using EPiServer.Core;
using EPiServer.PlugIn;

namespace EPiServer.Municipality.Web.UI.PropertyControls
{
    [Serializable, PageDefinitionTypePlugIn(DisplayName = "Avgränsare")]
    public class PropertyDivider : PropertyString
    {
        public override IPropertyControl CreatePropertyControl()
        {
            return new PropertyDividerControl();
        }

        public override string TranslateDisplayName()
        {
           return string.Empty;
        }

        public string TranslateDividerDisplayName()
        {
            return base.TranslateDisplayName();
        }
    }
}
