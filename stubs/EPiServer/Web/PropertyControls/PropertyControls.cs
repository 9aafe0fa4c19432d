// Stand-in for the CMS's property controls: show a property on a page, or edit it in edit mode.
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;

namespace EPiServer.Web.PropertyControls
{
    public class PropertyDataControl : WebControl, IPropertyControl, INamingContainer
    {
        public PropertyData PropertyData { get; set; }
        public WebControl AttributeSourceControl { get; set; }
        public bool EditMode { get; set; }

        public virtual TableRowLayout RowLayout { get { return TableRowLayout.Default; } }
        public string Name { get { return PropertyData.Name; } }
        public bool IsNull { get { return PropertyData.IsNull; } }

        public virtual string ToWebString() { return PropertyData.ToWebString(); }

        protected override void CreateChildControls()
        {
            if (EditMode)
                CreateEditControls();
            else
                CreateDefaultControls();
        }

        public virtual void CreateEditControls() { }

        /// <summary>Makes the edit controls now, so that the edit page has them before posted values load.</summary>
        internal void EnsureEditControls() { EnsureChildControls(); }

        public virtual void CreateDefaultControls()
        {
            Controls.Add(new Literal { Text = ToWebString() });
        }

        public virtual void ApplyEditChanges() { }

        protected void SetValue(object value) { PropertyData.Value = value; }

        /// <summary>Gives the control the class and style set on the control that shows the property.</summary>
        protected void CopyWebAttributes(WebControl target)
        {
            if (AttributeSourceControl != null)
                target.ApplyStyle(AttributeSourceControl.ControlStyle);
        }

        public override void RenderBeginTag(HtmlTextWriter writer) { }

        public override void RenderEndTag(HtmlTextWriter writer) { }
    }

    /// <summary>Edits the value as text in a text box.</summary>
    public class PropertyTextBoxControlBase : PropertyDataControl
    {
        public TextBox EditControl { get; set; }

        public override void CreateEditControls()
        {
            EditControl = new TextBox();
            Controls.Add(EditControl);
            SetupEditControls();
        }

        protected void ApplyControlAttributes(WebControl control)
        {
            if (AttributeSourceControl != null && !string.IsNullOrEmpty(AttributeSourceControl.CssClass))
                control.CssClass = AttributeSourceControl.CssClass;
        }

        protected void SetupEditControls()
        {
            EditControl.ID = Name;
            EditControl.Text = PropertyData.ToRawString();
        }

        public override void ApplyEditChanges()
        {
            PropertyData.ParseToSelf(EditControl.Text);
        }
    }

    /// <summary>The plain text box of the stand-in, for property types without a control of their own.</summary>
    public class PropertyTextBoxControl : PropertyTextBoxControlBase { }

    public class PropertyXhtmlStringControl : PropertyTextBoxControlBase
    {
        public override void CreateEditControls()
        {
            base.CreateEditControls();
            EditControl.TextMode = TextBoxMode.MultiLine;
        }
    }

    /// <summary>Shows a page reference as a link to the page.</summary>
    public class PropertyPageReferenceControl : PropertyTextBoxControlBase
    {
        public override void CreateDefaultControls()
        {
            if (IsNull) return;
            PageData page = DataFactory.Instance.GetPage((PageReference)PropertyData.Value);
            HyperLink link = new HyperLink { NavigateUrl = page.LinkURL, Text = page.PageName };
            CopyWebAttributes(link);
            Controls.Add(link);
        }
    }
}
