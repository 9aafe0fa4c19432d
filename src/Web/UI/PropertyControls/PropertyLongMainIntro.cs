/*
 * Defines two edit-mode property types. The first is a divider control that spans the whole row
 * and shows its property's translated display name as a table heading. The second is a long-string
 * property, listed under a custom display name, that creates its own edit control and reports the
 * default editor tool option.
 */
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Configuration;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Editor;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.Web.PropertyControls;
using Literal=System.Web.UI.WebControls.Literal;

namespace EPiServer.Municipality.Web.UI.PropertyControls
{

  public  class PropertyDividerControl : PropertyDataControl
  {
    
    public override TableRowLayout RowLayout
    {
      get
      {
        // Wide layout gives the divider the full table row instead of separate label and input
        // cells.
        return TableRowLayout.Wide;
      }
    }
    public PropertyDivider PropertyDivider
    {
      get
      {
        return this.PropertyData as PropertyDivider;
      }
      
    }

    /// <summary>
    /// Nothing is written back from the divider's edit controls.
    /// </summary>
    public override void ApplyEditChanges()
    {
    }

    public override void CreateEditControls()
    {
      Literal literal = new Literal();
      literal.Text = "<table class=\"epistandardtable\" width=\"100%\"><tr><th>" + PropertyDivider.TranslateDividerDisplayName() + "</th></tr></table>";
      Controls.Add(literal);
    }
  }

  /// <summary>
  /// Custom property that combines a short and long text
  /// </summary>
  [PageDefinitionTypePlugIn(DisplayName = "Puff-text (>255)")]
  public class PropertyLongMainIntro : PropertyLongString
  {

    private EditorToolOption _editorToolOptions;
    public override EditorToolOption EditorToolOptions
    {
      // Reads always return the default value, whatever the setter stored.
      get { return default(EditorToolOption); }
      set
      {
        base.ThrowIfReadOnly();
        _editorToolOptions = value;
      }
    }

    public override IPropertyControl CreatePropertyControl()
    {
      return new PropertyLongMainIntroControl();
    }
  }
}
