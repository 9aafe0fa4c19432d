/*
 * Exercises the public form pages over HTTP as an anonymous visitor. Postbacks are built from the
 * fetched page, and the tests check the answer HTML, the redirect, App_Data/Postings.xml and the
 * exports an editor gets after signing in. Fields are found by the end of their generated names:
 * FormControl$ plus the field's ref, which matches the IDs XFormControl gives its fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace EPiServer.Municipality.Tests
{
    /// <summary>The form page: postings, validation, the expired form, the redirect and the editor's exports.</summary>
    public class FormTests
    {
        private const string ContactForm = "Templates/Pages/FormPage.aspx?id=7";
        private readonly Site _site = new Site();

        /// <summary>
        /// The submit button must be included, because XFormControl stores a posting only when one
        /// of its Submit controls is in the posted form. The regex takes the first submit input
        /// whose name contains FormControl and yields an empty name when there is none.
        /// </summary>
        private static Dictionary<string, string> Fields(string page, string name, string email)
        {
            return new Dictionary<string, string>
            {
                { Site.FieldName(page, "FormControl$Name"), name },
                { Site.FieldName(page, "FormControl$Email"), email },
                { Site.FieldName(page, "FormControl$Message"), "Hej" },
                { Site.FieldName(page, "FormControl$Subject"), "Synpunkt" },
                { Regex.Match(page, "<input type=\"submit\" name=\"([^\"]*FormControl[^\"]*)\"").Groups[1].Value, "Skicka" }
            };
        }

        [Fact]
        public void ValidPostingIsStoredAndThanked()
        {
            // The GUID makes the name unique, since Postings.xml gains a posting on every run and
            // a fixed name would match earlier ones.
            string name = "Lisa " + Guid.NewGuid().ToString("N");
            string page = _site.Get(ContactForm);

            string answer = _site.PostBack(ContactForm, page, Fields(page, name, "lisa@example.com"));

            Assert.Contains("<div class=\"systeminfo\"><div><strong>", answer);
            // After a successful post the form's fields must be gone from the answer, which shows
            // the thank-you box instead.
            Assert.DoesNotContain("FormControl$Name", answer);
            Assert.Contains(name, File.ReadAllText(Path.Combine(Site.Root, "App_Data", "Postings.xml")));
        }

        [Fact]
        public void FailedFieldsAreListedAndMarked()
        {
            string page = _site.Get(ContactForm);

            // An empty name breaks the required rule and a malformed address breaks the pattern
            // rule, so two summary entries are expected.
            string answer = _site.PostBack(ContactForm, page, Fields(page, "", "not-an-address"));

            // Only the text from the warning box onward is searched. If the box is missing,
            // IndexOf gives -1 and Substring throws, so the test fails with an exception.
            string summary = answer.Substring(answer.IndexOf("<div class=\"systemwarning\">"));
            Assert.Contains("<li>Namn måste fyllas i.</li>", summary);
            Assert.Contains("<li>E-post har fel format.</li>", summary);
            // Each failing field's input must carry the error class, and the regex requires it
            // after the name within the same tag.
            Assert.Matches("name=\"[^\"]*FormControl\\$Name\"[^>]*class=\"text error\"", answer);
            Assert.Matches("name=\"[^\"]*FormControl\\$Email\"[^>]*class=\"text error\"", answer);
            Assert.Contains("Namn <em>(obligatoriskt)</em>", answer);
        }

        [Fact]
        public void ExpiredFormShowsItsMessageOnly()
        {
            string page = _site.Get("Templates/Pages/FormPage.aspx?id=9");

            Assert.Contains("<div class=\"systeminfo\"><p>Enkäten är stängd.</p></div>", page);
            // Nothing of the form control, not even a field name, may appear on the expired form's
            // page.
            Assert.DoesNotContain("FormControl", page);
        }

        [Fact]
        public void FormWithAPageAfterPostRedirectsThere()
        {
            string page = _site.Get("Templates/Pages/FormPage.aspx?id=8");
            // Only the name and the submit button are posted. The Location header must be exactly
            // the relative address of page 2 in Swedish.
            HttpResponseMessage response = new Site(false).Send("Templates/Pages/FormPage.aspx?id=8", Site.PostBackFields(page, new Dictionary<string, string>
            {
                { Site.FieldName(page, "FormControl$Name"), "Olle" },
                { Regex.Match(page, "<input type=\"submit\" name=\"([^\"]*FormControl[^\"]*)\"").Groups[1].Value, "Skicka" }
            }));

            Assert.Equal("/Templates/Pages/Page.aspx?id=2&epslanguage=sv", response.Headers.Location.OriginalString);
        }

        [Fact]
        public void EditorSeesThePostingCountAndExportsThePostings()
        {
            string name = "Export " + Guid.NewGuid().ToString("N");
            string form = _site.Get(ContactForm);
            // Posting anonymously first ensures at least one posting exists for the count and the
            // exports.
            _site.PostBack(ContactForm, form, Fields(form, name, "export@example.com"));
            // The export buttons must not be offered to an anonymous visitor.
            Assert.DoesNotContain("ExportToXMLButton", _site.Get(ContactForm));

            _site.SignIn("anna", "Sommar2026");
            string page = _site.Get(ContactForm);
            // The first paragraph of the internal box must hold a number of at least 1, because
            // [1-9]\d* rejects 0 and leading zeros; 12 matches, 0 does not. A missing box gives an
            // empty match, so the assertion fails.
            Assert.Matches("<p>\\D*[1-9]\\d*\\D*</p>", Regex.Match(page, "<div class=\"internal\">\\s*<p>[^<]*</p>").Value);

            string xml = _site.PostBack(ContactForm, page, new Dictionary<string, string> { { Site.FieldName(page, "ExportToXMLButton"), "XML" } });
            Assert.StartsWith("<FormPostings>", xml.TrimStart());
            Assert.Contains("<Name>" + name + "</Name>", xml);
            // The XML export must leave out the posting id, although the postings table has a
            // PostingID column.
            Assert.DoesNotContain("<PostingID>", xml);

            HttpResponseMessage excel = _site.Send(ContactForm, Site.PostBackFields(page, new Dictionary<string, string> { { Site.FieldName(page, "ExportToExcelButton"), "Excel" } }));
            byte[] bytes = excel.Content.ReadAsByteArrayAsync().Result;
            Assert.Equal("application/vnd.ms-excel", excel.Content.Headers.ContentType.MediaType);
            // FF FE is the UTF-16 little-endian byte order mark, and Encoding.Unicode decodes the
            // text from byte 2 onward. A reply shorter than two bytes makes the indexing throw.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, new[] { bytes[0], bytes[1] });
            Assert.Contains(name, System.Text.Encoding.Unicode.GetString(bytes, 2, bytes.Length - 2));
        }
    }
}
