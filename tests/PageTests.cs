/*
 * Fetches rendered pages from the running site through a Site visitor and checks the returned
 * markup with string and regular-expression assertions. Most tests cut one region out of a page
 * with Between before counting or matching inside it. Window builds on Between to read the page
 * numbers shown by the paginator. The document list test writes files into the Documents folder
 * under Site.Root before its request and deletes them afterwards, so Root must be the folder the
 * site serves. The index list test posts a page back with its hidden fields.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace EPiServer.Municipality.Tests
{
    /// <summary>The page templates as a visitor sees them, with the sample content.</summary>
    public class PageTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own Site and its
        /// own cookies.
        /// </summary>
        private readonly Site _site = new Site();

        /// <summary>
        /// Returns the text from the first occurrence of start up to the first occurrence of end
        /// after it. Start is included and end is not. Example: for "a&lt;ul&gt;x&lt;/ul&gt;" with
        /// "&lt;ul&gt;" and "&lt;/ul&gt;", i is 1 and end is found at 6, giving "&lt;ul&gt;x". A
        /// missing start fails the test with a message. A missing end makes the length negative,
        /// and Substring throws.
        /// </summary>
        private static string Between(string page, string start, string end)
        {
            int i = page.IndexOf(start);
            Assert.True(i >= 0, "missing " + start);
            return page.Substring(i, page.IndexOf(end, i) - i);
        }

        [Fact]
        public void HomePageListsNewsCountNewsWithoutTheTeasers()
        {
            string page = _site.Get("Default.aspx");
            string news = Between(page, "<ul class=\"news\">", "</ul>");

            // Five items must remain once the two news items the test name calls teasers are left
            // out of the list.
            Assert.Equal(5, Regex.Matches(news, "<li>").Count);
            Assert.DoesNotContain("Ny förskola öppnar", news);
            Assert.DoesNotContain("Vägarbete på Storgatan", news);
            Assert.Contains("Biblioteket förlänger öppettiderna", news);
            Assert.Contains("<body class=\"home\">", page);
            // The question mark is escaped for the regex, and any text may come before the link.
            // The ampersand in the expected href is written encoded.
            Assert.Matches("<p class=\"archive\">[^<]*<a href=\"/Templates/Pages/NewsList.aspx\\?id=10&amp;epslanguage=sv\">Nyheter</a>", page);
        }

        [Fact]
        public void MasterPageShowsTitleLanguageTranslateAndChangedBy()
        {
            // The start page puts the site name before the heading, and its ä is a numeric
            // character reference. The page below puts the page name first.
            Assert.Contains("<title>Exempelkommun - V&#228;lkommen till Exempelkommun</title>", _site.Get("Default.aspx"));

            string page = _site.Get("Templates/Pages/Page.aspx?id=2");
            Assert.Contains("<title>Om Exempelkommun - Exempelkommun</title>", page);
            Assert.Contains("<li><a href=\"/Templates/Pages/Page.aspx?id=2&amp;epslanguage=en\">På English</a></li>", page);
            Assert.Contains("<p class=\"changedby\">Senast ändrad: Anna Andersson</p>", page);
            Assert.Contains("<strong class=\"selected\">Om kommunen</strong>", page);

            // Takes the query of the translation link, from "translate?" up to the closing quote
            // of its href.
            string translate = Regex.Match(page, "translate\\?[^\"]*").Value;
            string address = System.Net.WebUtility.UrlEncode(Site.Url + "Templates/Pages/Page.aspx?id=2&epslanguage=sv");
            // The u parameter must end with the page's full address in Swedish, URL-encoded. Case
            // is ignored because percent escapes may use either hex case.
            Assert.EndsWith("u=" + address, translate, System.StringComparison.OrdinalIgnoreCase);
            // Exactly one encoded "http:" means the address appears once and is not prefixed by a
            // second absolute address.
            Assert.Equal(1, Regex.Matches(translate, "http%3a", RegexOptions.IgnoreCase).Count);
        }

        [Fact]
        public void ContentPageShowsIntroBodyLinksAndContacts()
        {
            string page = _site.Get("Templates/Pages/Page.aspx?id=2");

            Assert.Contains("<h1>Om kommunen</h1>", page);
            Assert.Contains("<p class=\"introduction\">Exempelkommun ligger vid kusten.<br />Här bor 12 000 invånare.</p>", page);
            // Every list of the body is marked, one without a class and one with a class of its own.
            Assert.Contains("<ul class=\"editorial-list\">", page);
            Assert.Contains("<ol class=\"numbered editorial-list\">", page);

            // The region stops at the first closing div after the links block.
            string links = Between(page, "<div class=\"additionallinks\">", "</div>");
            // Each link gets a class by its target: an external http address, a mailto address, a
            // file under /Documents, or an internal page reached through its /link/ address.
            Assert.Contains("<li class=\"external\"><a href=\"http://www.example.com/\">", links);
            Assert.Contains("<li class=\"email\"><a href=\"mailto:info@exempelkommun.se\">", links);
            Assert.Contains("<li class=\"file\"><a href=\"/Documents/Taxor.txt\">", links);
            Assert.Contains("<li class=\"page\"><a href=\"/link/aaaaaaaa-0000-0000-0000-000000000006.aspx\">Dokument</a>", links);

            // Only the linked page of the contact page type is shown.
            string contacts = page.Substring(page.IndexOf("<div class=\"additionalcontacts\">"));
            // Karin Lund must appear after the contacts block starts, "Bygga och bo" must not, and
            // page 3 has no contacts block at all.
            Assert.Contains("Karin Lund", contacts);
            Assert.DoesNotContain("Bygga och bo", contacts);
            Assert.DoesNotContain("additionalcontacts", _site.Get("Templates/Pages/Page.aspx?id=3"));
        }

        [Fact]
        public void NewsListPagesThroughTheNewsInAWindowOfSevenPages()
        {
            string first = _site.Get("Templates/Pages/NewsList.aspx?id=10");
            // The first page starts the window at 1 and shows one break toward the later pages.
            Assert.Contains("<span class=\"atstart\">", first);
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, Window(first));
            Assert.Equal(1, Regex.Matches(first, "class=\"break\"").Count);
            // 27 news over the 9 pages reached below fits three news per page, and all three on
            // the first page carry a teaser image.
            Assert.Contains("<div class=\"results\">(27 nyheter)</div>", first);
            Assert.Equal(3, Regex.Matches(Between(first, "<ul class=\"newslist\">", "</ul>"), "<img src=\"/Images/teaser.svg\"").Count);

            string middle = _site.Get("Templates/Pages/NewsList.aspx?id=10&page=5");
            // Page 5 sits in the middle, with three numbers on each side, so breaks appear before
            // 2 and after 8.
            Assert.Equal(new[] { "2", "3", "4", "5", "6", "7", "8" }, Window(middle));
            Assert.Equal(2, Regex.Matches(middle, "class=\"break\"").Count);
            Assert.Contains("<span class=\"current\">5</span>", middle);
            Assert.Contains("page=4\">< Föregående</a>", middle);
            Assert.Contains("page=6\">Nästa ></a>", middle);

            string last = _site.Get("Templates/Pages/NewsList.aspx?id=10&page=9");
            // On the last page the window ends at 9 and keeps seven numbers, so it starts at 3
            // with a single break before it.
            Assert.Equal(new[] { "3", "4", "5", "6", "7", "8", "9" }, Window(last));
            Assert.Equal(1, Regex.Matches(last, "class=\"break\"").Count);
            Assert.Contains("<span class=\"atend\">", last);
            // The last news has no teaser image, so it gets no image tag.
            Assert.Equal(2, Regex.Matches(last, "<img ").Count);
        }

        private static string[] Window(string page)
        {
            // Keeps only the numbers that form the whole text of a link or span between the
            // paginator and the results count. Previous and next links and break markers are
            // therefore skipped: "<span class=\"current\">5</span>" yields "5".
            return Regex.Matches(Between(page, "<div class=\"paginator\">", "<div class=\"results\">"), ">(\\d+)</(a|span)>")
                .Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void DocumentListShowsEachFileWithItsSize()
        {
            // The sizes sit around the unit boundaries. 1023 stays in bytes and 1024 becomes 1 kb.
            // 1023999 / 1024 ≈ 999.999 is expected as 999, so kilobytes are cut, not rounded.
            // 2500000 / 1024 = 2441.4 kb, and the expected "2,44 Mb" fits that divided by 1000,
            // with two decimals and a comma.
            Dictionary<string, int> files = new Dictionary<string, int>
            {
                { "size-1023.bin", 1023 }, { "size-1024.bin", 1024 }, { "size-1023999.bin", 1023999 }, { "size-2500000.bin", 2500000 }
            };
            // The files are filled with zeros and have exactly the given lengths. They go into the
            // folder the site lists, so the page sees them on the next request.
            string folder = Path.Combine(Site.Root, "Documents");
            foreach (KeyValuePair<string, int> file in files)
                File.WriteAllBytes(Path.Combine(folder, file.Key), new byte[file.Value]);
            try
            {
                string page = _site.Get("Templates/Pages/DocumentList.aspx?id=6");

                Assert.Contains("<body class=\"documents\">", page);
                Assert.Contains("<a href=\"/Documents/Taxor.txt\">Taxor.txt</a>", page);
                Assert.Contains("size-1023.bin</a> <span>1023 bytes</span>", page);
                Assert.Contains("size-1024.bin</a> <span>1 kb</span>", page);
                Assert.Contains("size-1023999.bin</a> <span>999 kb</span>", page);
                Assert.Contains("size-2500000.bin</a> <span>2,44 Mb</span>", page);
            }
            finally
            {
                // Runs even when an assertion fails, so the Documents folder is left as it was
                // before the test.
                foreach (string file in files.Keys)
                    File.Delete(Path.Combine(folder, file));
            }
        }

        [Fact]
        public void ContactCardShowsTheFieldsThatHaveValues()
        {
            string full = _site.Get("Templates/Pages/ContactCard.aspx?id=4");
            // Filled fields follow one another, each ended by a line break. The name becomes a
            // mailto link when an email address is set.
            Assert.Contains("<p><strong><a class=\"email\" href=\"mailto:karin.lund@exempelkommun.se\" >Karin Lund</a></strong>, Kommunikatör<br />Kommunikationsenheten"
                + "<br />Växel: 0123-100 00<br />Direkt: 0123-100 42<br />Mobil: 070-100 42 42<br />Fax: 0123-100 01"
                + "<br />Storgatan 1<br />Box 100<br />123 45 Exempelby<br /></p>", full);
            Assert.Contains("<p>Nås bäst på förmiddagar.</p>", full);
            Assert.Contains("<span class=\"external\"><a href=\"http://www.example.com/kommunikation\" >Kommunikationsenheten</a></span>", full);

            string nameOnly = _site.Get("Templates/Pages/ContactCard.aspx?id=5");
            // With only a name, the card shows it bold without a link and skips every empty field.
            Assert.Contains("<p><strong>Per Holm</strong><br /></p>", nameOnly);
            // On a contact page the contacts unit shows the page itself.
            Assert.Contains("Per Holm</strong>", nameOnly.Substring(nameOnly.IndexOf("<div class=\"additionalcontacts\">")));
        }

        [Fact]
        public void HeadingKeepsTheLastTwoWordsTogetherUnlessTheLastIsLong()
        {
            // The short last word "Ö" is joined to the word before it by a non-breaking space. The
            // longer last words of the other two headings are not joined.
            Assert.Contains("<h1>Från A till&nbsp;Ö</h1>", _site.Get("Templates/Pages/Page.aspx?id=40"));
            Assert.Contains("<h1>Biblioteket förlänger öppettiderna</h1>", _site.Get("Templates/Pages/Page.aspx?id=13"));
            Assert.Contains("<h1>Om kommunen</h1>", _site.Get("Templates/Pages/Page.aspx?id=2"));
        }

        [Fact]
        public void EveryPageIsStrictXhtmlWithoutByteOrderMark()
        {
            // Send is used instead of Get to read the raw bytes, so a UTF-8 byte order mark would
            // show up as a first byte other than '<'.
            HttpResponseMessage response = _site.Send("Default.aspx");
            byte[] body = response.Content.ReadAsByteArrayAsync().Result;
            string page = System.Text.Encoding.UTF8.GetString(body);

            Assert.Equal((byte)'<', body[0]);
            // Strict XHTML allows no name attribute on a form.
            Assert.DoesNotMatch("<form[^>]* name=", page);
            // Fails on any href holding an ampersand not written as "&amp;".
            Assert.DoesNotMatch("href=\"[^\"]*&(?!amp;)[^\"]*\"", page);
            // Shows that hrefs with query parameters exist, so the check above matches something
            // real.
            Assert.Contains("href=\"/Templates/Pages/Page.aspx?id=2&amp;epslanguage=sv\"", page);
        }

        [Fact]
        public void IndexListGroupsPagesAndSynonymsByFirstLetter()
        {
            string page = _site.Get("Examples/Controls.aspx?id=40");

            // The headings come in letter order with Å after S.
            Assert.Equal(new[] { "A", "B", "K", "S", "Å" }, Regex.Matches(page, "<h2>(.)</h2>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray());
            // Under S, Skola (id 44) comes before Sopor (id 41), so entries are ordered by name,
            // not by id.
            Assert.Contains("<h2>S</h2><ul><li><a href=\"/Templates/Pages/Page.aspx?id=44&amp;epslanguage=sv\">Skola</a></li><li><a href=\"/Templates/Pages/Page.aspx?id=41&amp;epslanguage=sv\">Sopor</a></li></ul>", page);
            // The external link Kollektivtrafik closes its group and keeps its external class.
            Assert.Contains("<li class=\"external\"><a href=\"http://www.example.com/trafik\">Kollektivtrafik</a></li></ul>", page);

            // With the item template alone every entry takes it, inside one header and footer.
            string plain = Between(page, "<ul class=\"plain\">", "</ul>");
            Assert.Equal(1, Regex.Matches(page, "<ul class=\"plain\">").Count);
            // The grouped lists run from the first heading to the plain list. Their items are
            // counted as "<li" so that the external one with a class is included. The plain items
            // have no class.
            Assert.Equal(Regex.Matches(Between(page, "<h2>", "<ul class=\"plain\">"), "<li").Count, Regex.Matches(plain, "<li>").Count);
            Assert.Contains("<li>Kollektivtrafik</li>", plain);

            // Sends the page's hidden fields back with a value of 5 for PageTypes$ctl00 and the
            // Show button, and the answer names the chosen value.
            string chosen = _site.PostBack("Examples/Controls.aspx?id=40", page, new Dictionary<string, string> { { "PageTypes$ctl00", "5" }, { "Show", "OK" } });
            Assert.Contains("<p class=\"chosen\">Vald: 5</p>", chosen);
        }
    }
}
