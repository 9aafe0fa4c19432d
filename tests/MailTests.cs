/*
 * Covers the comment form on page 2 and two scheduled notifier jobs, checking each through the
 * mail files the site writes. A mail is found by taking a time two seconds before the request,
 * listing the mails since then, decoding each one and keeping the last that contains text unique
 * to the test. The comment tests post the form's literal field names with the captcha key and
 * checksum scraped from the page. The job tests sign in as an administrator and check that the
 * count in the job's result equals the list items in its mail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace EPiServer.Municipality.Tests
{
    /// <summary>The comment form and the two notifier jobs, with the mails they write to the pickup folder.</summary>
    public class MailTests
    {
        private const string CommentPage = "Templates/Pages/Page.aspx?id=2&mode=comment";
        private const string JobsPage = "cms/ui/admin/jobs.aspx";

        /// <summary>The mail's headers and its body, decoded when sent as base64.</summary>
        private static string Decode(string mail)
        {
            // The first blank line separates the headers from the body. A mail without one gives
            // -1, and Substring(0, -1) throws.
            int i = mail.IndexOf("\r\n\r\n");
            string headers = mail.Substring(0, i), body = mail.Substring(i + 4);
            // This is a plain substring test over all the headers. A base64 body is decoded as
            // UTF-8 so its text can be searched, and any other body is kept as it is.
            if (headers.Contains("Content-Transfer-Encoding: base64"))
                body = Encoding.UTF8.GetString(Convert.FromBase64String(body));
            return headers + "\r\n\r\n" + body;
        }

        private static string MailContaining(DateTime since, string text)
        {
            // Last throws InvalidOperationException when no mail in the window contains the text.
            // Among several matches it keeps the last in the order MailsSince returns.
            return Site.MailsSince(since).Select(Decode).Last(m => m.Contains(text));
        }

        private static string Key(string page)
        {
            // The key is the run of capital letters and digits inside the captcha element, or an
            // empty string when none is found.
            return Regex.Match(page, "class=\"captcha\">([A-Z0-9]+)<").Groups[1].Value;
        }

        private static Dictionary<string, string> CommentForm(string page, string creator, string email, string comment, string key)
        {
            // These are literal field names, not generated ones. The checksum comes from the
            // page's hidden field, so it belongs to the key shown on that page.
            return new Dictionary<string, string>
            {
                { "creator", creator }, { "email", email }, { "comment", comment }, { "uniquekey", key }, { "save", "Skicka" },
                { "checksum", Regex.Match(page, "name=\"checksum\" value=\"([^\"]*)\"").Groups[1].Value }
            };
        }

        [Fact]
        public void ValidCommentIsMailedToTheWebmaster()
        {
            Site site = new Site();
            string page = site.Get(CommentPage);
            string text = "Kommentar " + Guid.NewGuid();
            // Starting the window two seconds early keeps a mail whose time falls just before this
            // line in range.
            DateTime since = DateTime.UtcNow.AddSeconds(-2);

            string answer = Site.Body(site.Send(CommentPage, CommentForm(page, "Test Testsson", "test@example.com", text, Key(page))));

            Assert.Contains("Tack för din kommentar!", answer);
            Assert.DoesNotContain("name=\"creator\"", answer);
            string mail = MailContaining(since, text);
            Assert.Contains("From: system@exempelkommun.se", mail);
            Assert.Contains("To: webmaster@exempelkommun.se", mail);
            // Name and address must be joined by a line break in the HTML body, and the link's
            // ampersand must be escaped as &amp;.
            Assert.Contains("Test Testsson<br />test@example.com", mail);
            Assert.Contains("<a href=\"" + Site.Url + "Templates/Pages/Page.aspx?id=2&amp;epslanguage=sv\">Om kommunen</a>", mail);
        }

        [Fact]
        public void InvalidCommentsShowTheErrorsAndCancelReturnsToThePage()
        {
            // One fetched page supplies the key and checksum for every case, so the site must
            // accept the same pair again after earlier failed posts.
            Site site = new Site(false);
            string page = site.Get(CommentPage);
            string key = Key(page);
            // Each row holds creator, email, comment and key, followed by the expected errors. The
            // last row uses ZZZ, or YYY when the real key is ZZZ, so its key never matches.
            string[][] cases =
            {
                new[] { "", "a@example.com", "", key, "Du måste ange ditt namn.", "Du måste skriva en kommentar." },
                new[] { "Test", "inte en adress", "Hej", key, "E-postadressen är inte giltig." },
                new[] { "Test", "a@example.com", "Hej", key == "ZZZ" ? "YYY" : "ZZZ", "Koden stämmer inte. Försök igen." }
            };
            foreach (string[] c in cases)
            {
                string answer = Site.Body(site.Send(CommentPage, CommentForm(page, c[0], c[1], c[2], c[3])));
                // Without Singleline the dot stops at line breaks, so the warning must reach its
                // closing ul on one line. An empty match counts zero items.
                string warning = Regex.Match(answer, "<div id=\"comment-form-message\" class=\"systemwarning\">.*?</ul>").Value;
                // The item count must equal the expected errors exactly, for example 6 - 4 = 2 for
                // the first row.
                Assert.Equal(c.Length - 4, Regex.Matches(warning, "<li>").Count);
                foreach (string error in c.Skip(4))
                    Assert.Contains("<li>" + error + "</li>", warning);
                // After errors, the form must be shown again.
                Assert.Contains("name=\"creator\"", answer);
            }

            // A key of the client's own with its Base64 as the checksum is not accepted.
            Dictionary<string, string> forged = CommentForm(page, "Test", "a@example.com", "Hej", "ABC");
            forged["checksum"] = Convert.ToBase64String(Encoding.ASCII.GetBytes("ABC"));
            Assert.Contains("<li>Koden stämmer inte. Försök igen.</li>", Site.Body(site.Send(CommentPage, forged)));

            // Posting only the cancel button must answer with a redirect back to page 2 in Swedish
            // instead of the form.
            HttpResponseMessage cancel = site.Send(CommentPage, new Dictionary<string, string> { { "cancel", "Avbryt" } });
            Assert.Equal(HttpStatusCode.Found, cancel.StatusCode);
            Assert.EndsWith("Templates/Pages/Page.aspx?id=2&epslanguage=sv", cancel.Headers.Location.ToString());
        }

        /// <summary>Runs a job from the scheduled-job page as an administrator: its answer and the mail it wrote.</summary>
        private static string RunJob(string job, string introduction, out string mail)
        {
            Site site = new Site();
            site.SignIn("erik", "Vinter2026");
            string page = site.Get(JobsPage);
            DateTime since = DateTime.UtcNow.AddSeconds(-2);
            string answer = site.PostBack(JobsPage, page, new Dictionary<string, string> { { Site.FieldName(page, job), "Run" } });
            // Singleline lets the result span lines, and entities are decoded before it is
            // compared.
            string result = WebUtility.HtmlDecode(Regex.Match(answer, "<pre class=\"result\">(.*?)</pre>", RegexOptions.Singleline).Groups[1].Value);
            Assert.StartsWith("[OK] ", result);
            mail = MailContaining(since, introduction);
            Assert.Contains("From: noreply@exempelkommun.se", mail);
            Assert.Contains("To: redaktion@exempelkommun.se", mail);
            // The second space-separated word of the result is the count. For "[OK] 4 nya ..."
            // Split gives "4", and the mail must then hold exactly 4 list items; a word that is
            // not a number makes int.Parse throw.
            Assert.Equal(int.Parse(result.Split(' ')[1]), Regex.Matches(mail, "<li>").Count);
            return result;
        }

        [Fact]
        public void NewPageNotifierMailsThePagesSavedOrPublishedThisWeek()
        {
            string mail;
            // The introduction text both finds the mail and names the seven-day window the job
            // covers.
            string result = RunJob("NewPageNotifierJob", "Följande sidor har publicerats på Exempelkommun de senaste 7 dagarna:", out mail);

            Assert.EndsWith("nya sidor skickades till redaktion@exempelkommun.se.", result);
            // The English page must be listed too, while the older pages below must be left out.
            foreach (string listed in new[] { "Om kommunen", "Ny förskola öppnar", "Vägarbete på Storgatan", "New preschool opens" })
                Assert.Contains(">" + listed + "</a>", mail);
            foreach (string old in new[] { "Biblioteket förlänger öppettiderna", "Bygga och bo", "About the municipality" })
                Assert.DoesNotContain(">" + old + "</a>", mail);
        }

        [Fact]
        public void UpdatePageNotifierMailsThePagesNeitherChangedNorReviewed()
        {
            string mail;
            string result = RunJob("UpdatePageNotifierJob", "Följande sidor har varken ändrats eller granskats på länge.", out mail);

            Assert.EndsWith(" sidor att granska skickades till redaktion@exempelkommun.se.", result);
            // Bygga och bo, which the new-page mail must leave out, must appear here as a page
            // left unchanged and unreviewed.
            Assert.Contains(">Bygga och bo</a>", mail);
            Assert.Contains(">Avfall</a>", mail);
            Assert.DoesNotContain(">Bibliotek</a>", mail);
        }
    }
}
