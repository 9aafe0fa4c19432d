/*
 * Property web control that renders the property inside a heading element whose tag comes from
 * Heading, which is h1 when unset. Output is produced only when the property has a value or
 * TranslatedFallback holds a translation key. String properties are written as text with their
 * last two words joined by a non-breaking space, other types render their child controls, and an
 * empty property writes the translated fallback. The CSS class goes on the heading, and the
 * optional span sits inside it. When no inner property exists, an error line says why.
 */
using System;
using System.Web.UI;
using EPiServer.Core;
using EPiServer.Web.WebControls;
using System.Web.UI.WebControls;

namespace EPiServer.Municipality.Web.UI.WebControls
{
    public class Hn : Property
    {
        public String Heading
        {
            get
            {
                // The value is kept in ViewState so it survives postbacks, and a null entry reads
                // as h1.
                return (String)(ViewState["Heading"] ?? "h1");
            }
            set
            {
                ViewState["Heading"] = value;
            }
        }

        public String TranslatedFallback
        {
            get
            {
                return (string) ViewState["TranslatedFallback"];
            }
            set
            {
                ViewState["TranslatedFallback"] = value;
            }
        }

        public bool? AddExtraMarkup
        {
            get
            {
                // Never returns null, because an unset value reads as false. The == true tests in
                // Render therefore treat unset like false.
                return (bool?)(ViewState["AddExtraMarkup"] ?? false);
            }
            set
            {
                ViewState["AddExtraMarkup"] = value;
            }
        }

        protected override void Render( HtmlTextWriter output )
        {
            if (InnerProperty != null)
            {
                EnsurePropertyControlsCreated();
                // With neither a value nor a fallback key, nothing is written at all, not even an
                // empty heading.
                if(InnerProperty.Value != null || !string.IsNullOrEmpty(TranslatedFallback))
                {
                    output.WriteBeginTag(this.Heading);
                    if (!string.IsNullOrEmpty(CssClass))
                        output.WriteAttribute("class", CssClass);
                    output.Write('>');
                    
                    if (AddExtraMarkup == true)
                        output.RenderBeginTag("span");

                    if (InnerProperty.Value != null)
                    {
                        if (InnerProperty is PropertyString)
                        {
                            string str = InnerProperty.ToWebString().Trim();

                            // Words are split on spaces with empty entries dropped, so runs of
                            // spaces collapse when the text is rebuilt. For "Opening hours for the
                            // library" the loop gives "Opening hours for the&nbsp;library". When
                            // the last word is longer than 10 characters, a normal space is used
                            // instead. Two words or fewer are written as the trimmed string.
                            var splittings = InnerProperty.ToWebString().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            if (splittings.Length > 2)
                            {
                                str = string.Empty;
                                for (int i = 0; i < splittings.Length; i++)
                                {
                                    if (i != splittings.Length - 2 || splittings[i + 1].Length > 10)
                                        str = str + splittings[i] + " ";
                                    else
                                        str = str + splittings[i] + "&nbsp;";
                                }
                            }
                            output.Write(str.Trim());
                        }
                        else
                        {
                            RenderChildren(output);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(TranslatedFallback))
                        {
                            // TranslatedFallback is a translation key, so it goes through
                            // LanguageManager rather than being written directly.
                            output.Write(LanguageManager.Instance.Translate(TranslatedFallback));
                        }
                    }

                    if (AddExtraMarkup == true)
                        output.RenderEndTag();

                    output.WriteEndTag(Heading);

                }
            }
            else
            {
                // Diagnostics for a missing inner property. The no-current-page and
                // no-such-property messages appear only when DisplayMissingMessage is true, while
                // the unset-name and unknown cases always write a line.
                if (string.IsNullOrEmpty(PropertyName.Trim()))
                {
                    output.WriteLine("[Error: PropertyName is not set.]");
                }
                else if (((PageBase)Page).CurrentPage == null)
                {
                    if (DisplayMissingMessage)
                        output.WriteLine("[Error: Property is contained in a page/control/template that does not have a current page.]");
                }
                else if (((PageBase)Page).CurrentPage.Property[PropertyName] == null)
                {
                    if (DisplayMissingMessage)
                    {
                        output.WriteLine("[Error: No property \"{0}\".]", PropertyName);
                    }
                }
                else
                    output.WriteLine("[Error: Unknown error.]");
            }
        }
    }
}
