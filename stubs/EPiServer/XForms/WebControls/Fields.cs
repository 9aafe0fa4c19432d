// Stand-in for the CMS's forms engine: the field controls a form definition is built from.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EPiServer.XForms.WebControls
{
    public enum RenderType
    {
        Dropdown,
        Full
    }

    /// <summary>One field of a form: its label (markup), its posted value and its rules.</summary>
    [ValidationProperty("Value")]
    public abstract class XFormControlBase : WebControl, IPostBackDataHandler
    {
        private string _value = string.Empty;

        /// <summary>The field's name in the postings.</summary>
        public string Ref { get; set; }
        public string Label { get; set; }
        public bool Required { get; set; }
        public string Pattern { get; set; }

        public string Value
        {
            get { return _value; }
            set { _value = value ?? string.Empty; }
        }

        /// <summary>True when there is no pattern, the value is empty or the whole value matches the pattern.</summary>
        public bool IsValidInput()
        {
            return string.IsNullOrEmpty(Pattern) || Value.Length == 0 || Regex.IsMatch(Value, "^(?:" + Pattern + ")$");
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            Value = postCollection[postDataKey];
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<label for=\"" + ClientID + "\">" + Label + "</label>");
            RenderField(writer);
        }

        protected abstract void RenderField(HtmlTextWriter writer);

        /// <summary>The name and id of the field, then the attributes set on the control.</summary>
        protected string FieldAttributes(bool withId)
        {
            string result = " name=\"" + UniqueID + "\"";
            if (withId)
                result += " id=\"" + ClientID + "\"";
            foreach (string key in Attributes.Keys)
                result += " " + key + "=\"" + HttpUtility.HtmlAttributeEncode(Attributes[key]) + "\"";
            return result;
        }
    }

    public class Input : XFormControlBase
    {
        protected override void RenderField(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"text\"" + FieldAttributes(true) + " value=\"" + HttpUtility.HtmlAttributeEncode(Value) + "\" />");
        }
    }

    public class TextArea : XFormControlBase
    {
        protected override void RenderField(HtmlTextWriter writer)
        {
            // XHTML needs both rows and cols.
            string size = (Attributes["rows"] == null ? " rows=\"5\"" : "") + (Attributes["cols"] == null ? " cols=\"40\"" : "");
            writer.Write("<textarea" + FieldAttributes(true) + size + ">" + HttpUtility.HtmlEncode(Value) + "</textarea>");
        }
    }

    /// <summary>A field whose value is chosen among items.</summary>
    public abstract class SelectControl : XFormControlBase
    {
        private readonly List<ListItem> _items = new List<ListItem>();

        public List<ListItem> Items { get { return _items; } }
    }

    /// <summary>One choice: a drop-down list, or radio buttons when Full.</summary>
    public class Select1 : SelectControl
    {
        public RenderType Appearence { get; set; }

        protected override void RenderField(HtmlTextWriter writer)
        {
            if (Appearence == RenderType.Dropdown)
            {
                writer.Write("<select" + FieldAttributes(true) + ">");
                foreach (ListItem item in Items)
                {
                    string selected = item.Value == Value ? " selected=\"selected\"" : "";
                    writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(item.Value) + "\"" + selected + ">"
                        + HttpUtility.HtmlEncode(item.Text) + "</option>");
                }
                writer.Write("</select>");
                return;
            }

            writer.Write("<span id=\"" + ClientID + "\"");
            foreach (string key in Attributes.Keys)
                writer.Write(" " + key + "=\"" + HttpUtility.HtmlAttributeEncode(Attributes[key]) + "\"");
            writer.Write(">");
            for (int i = 0; i < Items.Count; i++)
            {
                ListItem item = Items[i];
                string id = ClientID + "_" + i;
                string check = item.Value == Value ? " checked=\"checked\"" : "";
                writer.Write("<input type=\"radio\" name=\"" + UniqueID + "\" id=\"" + id + "\" value=\""
                    + HttpUtility.HtmlAttributeEncode(item.Value) + "\"" + check + " /><label for=\"" + id + "\">"
                    + HttpUtility.HtmlEncode(item.Text) + "</label>");
            }
            writer.Write("</span>");
        }
    }

    /// <summary>The button that sends the form; its label is the button text.</summary>
    public class Submit : XFormControlBase
    {
        protected override void Render(HtmlTextWriter writer)
        {
            RenderField(writer);
        }

        protected override void RenderField(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"submit\"" + FieldAttributes(false) + " value=\"" + HttpUtility.HtmlAttributeEncode(Label) + "\" />");
        }
    }
}
