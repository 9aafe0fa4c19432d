/*
 * Acts as an HTTP visitor of the running site and keeps cookies in one container, so cookies set
 * by one response, such as after SignIn, go with later requests. Send makes a GET, or a form POST
 * when fields are given. Get also requires status 200 and returns the body. PostBack merges the
 * hidden inputs scraped from an earlier page with the given fields. SignIn uses it to fill the
 * login form, finding each field by the end of its name. MailsSince reads the .eml files under
 * Root's App_Data/Mail folder. Every call blocks on Result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace EPiServer.Municipality.Tests
{
    /// <summary>
    /// A visitor of the site that scripts/test.sh started: SITE_URL is its address, SITE_ROOT its
    /// application folder. Keeps cookies, so a signed-in visitor stays signed in.
    /// </summary>
    public class Site
    {
        /// <summary>
        /// Without SITE_URL or SITE_ROOT set, a local address and the source folder beside the
        /// tests are used.
        /// </summary>
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/";
        public static readonly string Root = Environment.GetEnvironmentVariable("SITE_ROOT") ?? "../src";
        public static string MailFolder { get { return Path.Combine(Root, "App_Data", "Mail"); } }

        private readonly HttpClient _client;

        public Site(bool followRedirects = true)
        {
            // With followRedirects false, callers see redirect responses themselves instead of the
            // final page.
            _client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = followRedirects })
            {
                BaseAddress = new Uri(Url),
                Timeout = TimeSpan.FromMinutes(3)
            };
        }

        public HttpResponseMessage Send(string path, IDictionary<string, string> form = null)
        {
            // The path is relative and resolves against BaseAddress. A null form means GET.
            HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, path);
            if (form != null)
                request.Content = new FormUrlEncodedContent(form);
            return _client.SendAsync(request).Result;
        }

        public string Get(string path)
        {
            HttpResponseMessage response = Send(path);
            string body = response.Content.ReadAsStringAsync().Result;
            // A redirect followed by default ends in its final status. Any status other than 200
            // throws with the body included.
            if (response.StatusCode != HttpStatusCode.OK)
                throw new Exception(path + " answered " + response.StatusCode + ": " + body);
            return body;
        }

        /// <summary>Posts a page back: its hidden fields (view state) plus the given fields.</summary>
        public string PostBack(string path, string page, IDictionary<string, string> fields)
        {
            // Unlike Get, PostBack returns the body whatever the status.
            return Body(Send(path, PostBackFields(page, fields)));
        }

        public static Dictionary<string, string> PostBackFields(string page, IDictionary<string, string> fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Matches only hidden inputs whose attributes are written in the order type, name, id,
            // value. Values are HTML-decoded because the page encodes them. A repeated name keeps
            // its last value.
            foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            // A given field replaces a scraped field of the same name.
            foreach (KeyValuePair<string, string> field in fields)
                form[field.Key] = field.Value;
            return form;
        }

        public static string Body(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>The name attribute of the first input whose name ends with the given text.</summary>
        public static string FieldName(string page, string nameEnd)
        {
            // The end text is escaped and any prefix before it is allowed. The first such name in
            // the page wins.
            Match m = Regex.Match(page, "name=\"([^\"]*" + Regex.Escape(nameEnd) + ")\"");
            if (!m.Success)
                throw new Exception("No field " + nameEnd);
            return m.Groups[1].Value;
        }

        public void SignIn(string user, string password)
        {
            string page = Get("cms/ui/login.aspx");
            // The response is not checked. A sign-in cookie it sets stays in the container for
            // later requests.
            PostBack("cms/ui/login.aspx", page, new Dictionary<string, string>
            {
                { FieldName(page, "UserName"), user },
                { FieldName(page, "Password"), password },
                { FieldName(page, "SignIn"), "Sign in" }
            });
        }

        /// <summary>The mails written to the pickup folder since the given time, oldest first.</summary>
        public static List<string> MailsSince(DateTime since)
        {
            // The time is compared with LastWriteTimeUtc, so callers pass UTC. A mail written
            // exactly at that time is included.
            return new DirectoryInfo(MailFolder).GetFiles("*.eml").Where(f => f.LastWriteTimeUtc >= since)
                .OrderBy(f => f.LastWriteTimeUtc).Select(f => File.ReadAllText(f.FullName)).ToList();
        }
    }
}
