using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using EPiServer;
using EPiServer.Configuration;
using EPiServer.Core;
using EPiServer.PlugIn;
using EPiServer.Web.PropertyControls;

namespace EPiServer.Municipality.Web.UI.PropertyControls
{
	/// <summary>
	/// Property control for LongString data presented with a multi line text box.
	/// </summary>
	
	public class PropertyLongMainIntroControl : PropertyTextBoxControlBase
	{
		/// <summary>
		/// Gets the preferred table row layout to use when rendering the 
		/// property value and associated control in the page editing mode.
		/// </summary>
		public override TableRowLayout RowLayout
		{
			get { return TableRowLayout.Wide; }
		}

		/// <summary>
		/// Creates child controls used when editing the property.
		/// </summary>
		public override void CreateEditControls()
		{
			TextBox tb = new TextBox();
			// Caps the intro at 255 characters, the same length the notifier job uses when it cuts
			// the body text as an intro substitute.
			tb.MaxLength = 255;
			tb.TextMode = TextBoxMode.MultiLine;
			tb.Rows = 8;
            // Ten pixels narrower than the configured editor width, so the box fits inside the
            // edit panel.
            tb.Width = Unit.Pixel(Settings.Instance.UIEditorWidth - 10);
			EditControl = tb;
            EditControl.Attributes.Add("style", "font: normal 13px Arial;");
			ApplyControlAttributes(EditControl);
			Controls.Add(EditControl);
			SetupEditControls();
		}

		/// <summary>
		/// Allows the property control to create child controls used when rendering the property 
		/// value in a Web user control that is registered for this property control
		/// </summary>
		public override void CreateDefaultControls()
		{
			Literal literalControl = new Literal();
			// Line breaks typed in the plain text box are kept on the page as <br /> tags.
			literalControl.Text = ToWebString().Replace("\n", "<br />");
			Controls.Add(literalControl);
		}

		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			// No <p> wrapper is written when the value is null, so an empty intro leaves no empty
			// paragraph. The begin and end tags must use the same test to stay balanced.
			if (AttributeSourceControl != null && IsNull == false)
			{
				writer.WriteBeginTag("p");
                if (!string.IsNullOrEmpty(AttributeSourceControl.ControlStyle.CssClass))
					writer.WriteAttribute("class", AttributeSourceControl.ControlStyle.CssClass);
				writer.Write('>');
			}
		}

		// Wraps the rendering inside a <p> element with the same
		// css class as when rendered through a property output control
		public override void RenderEndTag(HtmlTextWriter writer)
		{
			if (AttributeSourceControl != null && !IsNull)
				writer.WriteEndTag("p");
		}
	}
}
