// Stand-in for the CMS's forms engine: the control that builds a form's fields from its definition and stores postings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;

namespace EPiServer.XForms.WebControls
{
    public delegate void LoadFormEventHandler(object sender, LoadFormEventArgs e);

    public delegate void SaveFormDataEventHandler(object sender, SaveFormDataEventArgs e);

    public class LoadFormEventArgs : EventArgs
    {
        public LoadFormEventArgs(string formDefinition, bool editMode)
        {
            FormDefinition = formDefinition;
            EditMode = editMode;
        }

        public bool EditMode { get; set; }
        public string FormDefinition { get; set; }
    }

    public class SaveFormDataEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Shows the form set in FormDefinition. The fields are built when first needed (at the latest
    /// when ASP.NET looks for the posted fields), so the owner can set the form and attach its
    /// handlers in its own Init.
    /// </summary>
    public class XFormControl : Control, INamingContainer
    {
        private static readonly string[] FieldNames = { "input", "textarea", "select1", "submit" };

        private XForm _formDefinition;

        public XFormControl()
        {
            // Everything is rebuilt from the definition on every request.
            EnableViewState = false;
        }

        public XForm FormDefinition
        {
            get { return _formDefinition; }
            set
            {
                _formDefinition = value;
                ChildControlsCreated = false;
            }
        }

        public string ValidationGroup { get { return "XForm_" + ID; } }

        public event LoadFormEventHandler BeforeLoadingForm;
        public event EventHandler ControlsCreated;
        public event SaveFormDataEventHandler BeforeReadingPostedData;
        public event SaveFormDataEventHandler AfterSubmitPostedData;

        public List<XFormControlBase> ExtractXFormControls()
        {
            EnsureChildControls();
            return Controls.OfType<XFormControlBase>().ToList();
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            if (FormDefinition == null)
                return;

            LoadFormEventArgs args = new LoadFormEventArgs(FormDefinition.Document, false);
            BeforeLoadingForm?.Invoke(this, args);
            XElement root = XElement.Parse("<form>" + args.FormDefinition + "</form>", LoadOptions.PreserveWhitespace);
            foreach (XNode node in root.Nodes())
                AddNode(node);

            ControlsCreated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>A field element becomes its control; other markup is copied, around the fields it holds.</summary>
        private void AddNode(XNode node)
        {
            XElement element = node as XElement;
            if (element != null && FieldNames.Contains(element.Name.LocalName))
            {
                AddField(element);
            }
            else if (element != null && element.Descendants().Any(d => FieldNames.Contains(d.Name.LocalName)))
            {
                string attributes = string.Concat(element.Attributes().Select(a => " " + a.ToString()));
                Controls.Add(new LiteralControl("<" + element.Name.LocalName + attributes + ">"));
                foreach (XNode child in element.Nodes())
                    AddNode(child);
                Controls.Add(new LiteralControl("</" + element.Name.LocalName + ">"));
            }
            else
            {
                Controls.Add(new LiteralControl(node.ToString(SaveOptions.DisableFormatting)));
            }
        }

        private void AddField(XElement element)
        {
            XFormControlBase field;
            switch (element.Name.LocalName)
            {
                case "input":
                    field = new Input();
                    break;
                case "textarea":
                    field = new TextArea();
                    break;
                case "select1":
                    Select1 select = new Select1();
                    select.Appearence = (string)element.Attribute("appearance") == "minimal" ? RenderType.Dropdown : RenderType.Full;
                    foreach (XElement item in element.Elements("item"))
                        select.Items.Add(new ListItem(item.Value, (string)item.Attribute("value") ?? item.Value));
                    field = select;
                    break;
                default:
                    field = new Submit();
                    break;
            }
            field.Ref = (string)element.Attribute("ref") ?? string.Empty;
            field.Label = (string)element.Attribute("label") ?? string.Empty;
            field.Required = (bool?)element.Attribute("required") ?? false;
            field.Pattern = (string)element.Attribute("pattern");
            field.ID = field.Ref.Length > 0 ? Regex.Replace(field.Ref, "[^A-Za-z0-9_]", "_") : "Field" + Controls.Count;
            Controls.Add(field);
            if (Page != null && Page.IsPostBack && !(field is Submit))
                field.Value = Page.Request.Form[field.UniqueID];

            if (field.Required)
            {
                RequiredFieldValidator required = new RequiredFieldValidator();
                required.ErrorMessage = "* måste fyllas i.";
                AddValidator(required, field);
            }
            if (!string.IsNullOrEmpty(field.Pattern))
            {
                RegularExpressionValidator pattern = new RegularExpressionValidator();
                pattern.ValidationExpression = field.Pattern;
                pattern.ErrorMessage = "* har fel format.";
                AddValidator(pattern, field);
            }
        }

        private void AddValidator(BaseValidator validator, XFormControlBase field)
        {
            validator.ID = field.ID + "_" + validator.GetType().Name;
            validator.ControlToValidate = field.ID;
            validator.ValidationGroup = ValidationGroup;
            validator.EnableClientScript = false;
            Controls.Add(validator);
        }

        /// <summary>When this form's submit button was posted and the fields are valid, stores the posting.</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (FormDefinition == null || !Page.IsPostBack)
                return;

            List<XFormControlBase> fields = ExtractXFormControls();
            if (!fields.OfType<Submit>().Any(s => Page.Request.Form[s.UniqueID] != null))
                return;

            SaveFormDataEventArgs args = new SaveFormDataEventArgs();
            BeforeReadingPostedData?.Invoke(this, args);
            // Validated here too, so the form is checked even when no handler validates it.
            Page.Validate(ValidationGroup);
            if (!Page.IsValid)
                return;

            PostingStore.Add(FormDefinition, fields.Where(f => !(f is Submit))
                .Select(f => new KeyValuePair<string, string>(f.Ref.Length > 0 ? f.Ref : f.ID, f.Value)));
            FormDefinition.IsSent = true;
            AfterSubmitPostedData?.Invoke(this, args);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();
            base.Render(writer);
        }
    }
}
