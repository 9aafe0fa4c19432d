/*
 * Drives the CMS edit page of page 44 through a signed-in Site. Each test loads the edit form and
 * posts it back with the Save button and chosen values, then checks the returned HTML, the public
 * page or the value written to App_Data/Content.xml. xUnit builds a new instance for every test,
 * so each one signs in afresh and shares no session with the others.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace EPiServer.Municipality.Tests
{
    /// <summary>The project's property types through the stand-in's edit page; edits only page 44 ("Skola").</summary>
    public class EditModeTests
    {
        private const string EditPath = "cms/ui/edit/default.aspx?id=44";

        private readonly Site _site = new Site();

        public EditModeTests()
        {
            // Signing in is needed because the edit path redirects anonymous visitors to the
            // sign-in page, as AnonymousVisitorIsSentToSignIn checks.
            _site.SignIn("anna", "Sommar2026");
        }

        /// <summary>Opens the edit page and saves it with the given controls' values (by field name end).</summary>
        private string Save(params string[] nameEndsAndValues)
        {
            string page = _site.Get(EditPath);
            // The Save button is always sent, so Save() with no pairs still saves the page.
            Dictionary<string, string> fields = new Dictionary<string, string> { { Site.FieldName(page, "Save"), "Save" } };
            // Arguments come as name-end and value pairs: Save("MainIntro", "x") sets one field.
            // An odd count makes nameEndsAndValues[i + 1] throw, and a repeated name end
            // overwrites the earlier value.
            for (int i = 0; i < nameEndsAndValues.Length; i += 2)
                fields[Site.FieldName(page, nameEndsAndValues[i])] = nameEndsAndValues[i + 1];
            string saved = _site.PostBack(EditPath, page, fields);
            Assert.Contains("The page was saved.", saved);
            return saved;
        }

        /// <summary>A stored value of page 44, read from the site's content file.</summary>
        private static string Stored(string name)
        {
            // Attempts 0 to 4 swallow any exception and wait 200 ms. At attempt 5 the filter is
            // false, so the sixth failure propagates after about one second of waiting in all.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    XElement version = XDocument.Load(Path.Combine(Site.Root, "App_Data", "Content.xml")).Descendants("page")
                        .First(p => (string)p.Attribute("id") == "44").Element("language");
                    // Casting a missing element to string gives null, so a property that was never
                    // stored reads as null, not as an empty string.
                    return (string)version.Elements("property").FirstOrDefault(p => (string)p.Attribute("name") == name);
                }
                catch (Exception) when (attempt < 5)
                {
                    Thread.Sleep(200); // the site may be writing the file
                }
            }
        }

        [Fact]
        public void AnonymousVisitorIsSentToSignIn()
        {
            // A separate Site that is not signed in is used, because the test needs the 302
            // response itself, with the sign-in address in its Location header.
            HttpResponseMessage response = new Site(false).Send(EditPath);
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.Contains("cms/ui/login.aspx", response.Headers.Location.ToString());
        }

        [Fact]
        public void DividerIsWideHeadingRowAndSavesNothing()
        {
            // A save with no extra fields must still show the divider as a heading spanning both
            // columns, and Content.xml must hold no property for it.
            string saved = Save();
            Assert.Contains("<td colspan=\"2\"><table class=\"epistandardtable\" width=\"100%\"><tr><th>Innehåll</th></tr></table></td>", saved);
            Assert.Null(Stored("ContentDivider"));
        }

        [Fact]
        public void MainIntroEditsInMultiLineBoxAndShowsLineBreaks()
        {
            Assert.Matches("<textarea[^>]* rows=\"8\" name=\"[^\"]*MainIntro\"", _site.Get(EditPath));
            // A fresh 32-hex-digit token makes the saved text unique, so the match cannot come
            // from an earlier run.
            string token = Guid.NewGuid().ToString("N");
            Save("MainIntro", "Rad ett\r\nRad två " + token);
            string shown = _site.Get("Templates/Pages/Page.aspx?id=44");
            // The CRLF must be shown as a line break, and \r? accepts the carriage return being
            // kept or dropped before <br />.
            Assert.Matches("<p class=\"introduction\">Rad ett\r?<br />Rad två " + token + "</p>", shown);
        }

        [Fact]
        public void ReviewedCheckboxSetsReviewedDate()
        {
            // The value before saving decides what to expect, since an earlier run may already
            // have set it.
            string before = Stored("PageReviewed");
            Assert.Matches("<input [^>]*type=\"checkbox\" name=\"[^\"]*PageReviewed\"", _site.Get(EditPath));
            // Leaving PageReviewed out is how a browser posts an unchecked checkbox.
            Save();
            // Unchecked: an empty value becomes the page's created date (300 days ago), a set one stays.
            string afterUnchecked = Stored("PageReviewed");
            if (before == null)
                Assert.Equal(DateTime.Today.AddDays(-300), DateTime.Parse(afterUnchecked, CultureInfo.InvariantCulture).Date);
            else
                Assert.Equal(before, afterUnchecked);
            // "on" is what a browser sends for a checked box without a value attribute, and the
            // stored date must then be today.
            Save("PageReviewed", "on");
            Assert.Equal(DateTime.Today, DateTime.Parse(Stored("PageReviewed"), CultureInfo.InvariantCulture).Date);
        }
    }
}
