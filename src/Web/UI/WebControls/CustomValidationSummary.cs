/*
 * Replaces the built-in validation summary output with a warning block. On postback, when any
 * validator in the control's validation group is invalid, it renders a translated heading over a
 * list of the non-empty error messages gathered by GetErrorMessages. Render never calls the base
 * implementation, so nothing else is output.
 */
using System.Web.UI.WebControls;
using System.Web.UI;

namespace EPiServer.Municipality.Web.UI.WebControls
{
    public class CustomValidationSummary : ValidationSummary
    {
        /// <summary>
        /// Works in two passes: the first counts invalid validators that have a message and sets
        /// inError for any invalid one; the second fills an array of exactly that size. Two invalid
        /// validators, one with an empty message, give inError true and a one-element array; with
        /// no messages the result is null.
        /// </summary>
        private string[] GetErrorMessages(out bool inError)
        {
            string[] ret = null;
            inError = false;

            int errors = 0;
            ValidatorCollection validators = Page.GetValidators(ValidationGroup);

            // Count the validation errors
            for (int i = 0; i < validators.Count; i++)
            {
                IValidator validator = validators[i];
                if (!validator.IsValid)
                {
                    inError = true;

                    // Display the validator's error message, if it ErrorMessage is not Empty
                    if (validator.ErrorMessage.Length != 0)
                    {
                        errors++;
                    }
                }
            }

            // Create the error messages list
            if (errors != 0)
            {
                ret = new string[errors];

                int index = 0;
                for (int i = 0; i < validators.Count; i++)
                {
                    IValidator validator = validators[i];
                    if (!validator.IsValid &&
                       (validator.ErrorMessage != null) &&
                        validator.ErrorMessage.Length != 0)
                    {
                        ret[index] = string.Copy(validator.ErrorMessage);
                        index++;
                    }
                }
            }

            return ret;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Nothing renders on a first request. The heading renders whenever inError is true,
            // even if messages is null, in which case the list stays empty.
            if (Page.IsPostBack)
            {
                try
                {
                    bool inError;
                    string[] messages = GetErrorMessages(out inError);

                    if (inError)
                    {
                        writer.AddAttribute("class", "systemwarning");
                        writer.RenderBeginTag(HtmlTextWriterTag.Div);
                        writer.RenderBeginTag(HtmlTextWriterTag.Div);
                            writer.RenderBeginTag(HtmlTextWriterTag.Strong);
                                writer.Write(EPiServer.Core.LanguageManager.Instance.Translate("/municipality/global/systemwarning"));
                            writer.RenderEndTag();

                            writer.RenderBeginTag(HtmlTextWriterTag.Ul);

                            for (int i = 0; messages != null && i < messages.Length; i++)
                            {
                                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                                writer.Write(messages[i]);
                                writer.RenderEndTag();
                            }

                            writer.RenderEndTag();
                        writer.RenderEndTag();
                        writer.RenderEndTag();
                    }
                }
                catch
                {
                }
            }
        }
    }
}
