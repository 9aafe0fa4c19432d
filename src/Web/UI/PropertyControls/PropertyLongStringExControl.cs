using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;
using EPiServer.Core.PropertySettings;
using EPiServer.Editor.TinyMCE;
using EPiServer.SpecializedProperties;
using EPiServer.Web.PropertyControls;
using Literal = System.Web.UI.WebControls.Literal;
namespace EPiServer.Municipality.Web.UI.PropertyControls
{
  /// <summary>
  /// PropertyLongStringExControl
  /// A combined control for short/long strings
  /// </summary>
  [PropertySettings(typeof(TinyMCESettings), true)]
  public class PropertyLongStringExControl : PropertyXhtmlStringControl
  {
    /// <summary>
    /// Creates the default controls.
    /// </summary>
    public override void CreateDefaultControls()
    {
      bool needPanel = false;
      System.Web.UI.Control textControl;
      // A Panel is needed only when a style has to be copied onto a wrapping element; otherwise a
      // PlaceHolder adds no markup.
      if (!AttributeSourceControl.ControlStyle.IsEmpty)
        needPanel = true;
      if (needPanel)
        textControl = new Panel();
      else
        textControl = new PlaceHolder();
      // Display Xhtml control
      PropertyXhtmlString xhtmlString = PropertyData as PropertyXhtmlString;
      if (xhtmlString != null)
      {
        foreach (IStringFragment fragment in xhtmlString.StringFragments)
        {
          // Static fragments are matched by type name; only these are rewritten as text. Dynamic
          // fragments render their own controls.
          if (fragment.GetType().Name == "StaticFragment")
          {
            string markup = fragment.InternalFormat;
            markup = AddClassToList( markup );
            // Strips a leading "</p>" and a trailing "<p>" left at the fragment edges, so no
            // unbalanced paragraph tags are emitted.
            if (markup.StartsWith("</p>"))
              markup = markup.Substring(4);
            if (markup.EndsWith("<p>"))
              markup = markup.Substring(0, markup.Length - 3);
            Literal newLiteral = new Literal();
            newLiteral.Text = markup;
            textControl.Controls.Add(newLiteral);
          }
          else
          {
            textControl.Controls.Add(fragment.GetControl((PageBase)Page));
          }
        }
        if (textControl is Panel)
          CopyWebAttributes((Panel)textControl);

        Controls.Add(textControl);
      }
      else
      {
        //Display short text
        base.CreateDefaultControls();
      }
    }


    /// <summary>
    /// Adds a class="editorial-list" to every ul in the editorial data. Only if
    /// the class is not already there;
    /// </summary>
    /// <param name="markup">The markup.</param>
    /// <returns></returns>
    private string AddClassToList( string markup )
    {
      string verifiedMarkup = null;
      try
      {
        // Group 1 matches a ul or ol tag without a class attribute. Group 2 holds the class value
        // of a tag that has one.
        Regex regex = new Regex( "(<[uo]l(?![^>]*class=)[^>]*>)|<[uo]l[^>]+class=[\"']([^\"']*)[\"'][^>]*>", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        verifiedMarkup = regex.Replace( markup, new MatchEvaluator( ComputeReplacement ) );
      }
      catch (ArgumentException)
      {
      }
      return verifiedMarkup;
    }

    /// <summary>
    /// Computes the replacement for a regex match.
    /// </summary>
    /// <param name="m">The match. Either return an empty class="editorial-list" or appends it to the existing classes</param>
    /// <returns></returns>
    private string ComputeReplacement(Match m)
    {
      // Matches the class attribute, with optional spaces around "=", so the new class can be
      // appended inside its quotes.
      Regex regex = new Regex( @"class\s*=\s*[""']([^""']*)[""']");

      // Case 1 : existing class attribute
      if ( m.Groups[1].Value.Length == 0 )
      {
        // An existing class="a" becomes class="a editorial-list", unless editorial-list is already
        // present.
        if ( !(" " + m.Groups[2].Value + " " ).Contains( " editorial-list " ) )
        {
          return regex.Replace( m.Groups[0].Value, "class=\"$1 editorial-list\"");
        }
        return m.Groups[0].Value;
      }

      // Case 2 : No class -> <ul>
      string retval = m.Groups[0].Value.Trim();
      // Drops the closing ">" and appends the class, so "<ul>" becomes "<ul
      // class=\"editorial-list\">".
      return retval.Remove(retval.Length - 1 ) + " class=\"editorial-list\">";
    }


  }
}
