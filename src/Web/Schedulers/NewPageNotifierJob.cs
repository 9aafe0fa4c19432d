/*
 * Scheduled job that finds pages published or saved since a cutoff and mails an HTML list of them.
 * The cutoff is today's midnight minus the job's own run interval, so each run covers about one
 * interval. Settings come from a plug-in settings object that is filled on first use and then
 * cached statically; root pages, sender, receiver and the text language each fall back to a
 * default when the setting is empty. Execute runs the search over every enabled language and root,
 * calls Send only when something was found, and turns every outcome into a status string.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using EPiServer.Configuration;
using EPiServer.Core;
using EPiServer.Core.Html;
using EPiServer.DataAbstraction;
using EPiServer.Filters;
using EPiServer.Municipality.Configuration;
using EPiServer.Municipality.Web.Mail;
using EPiServer.PlugIn;

namespace EPiServer.Municipality.Web.Schedulers
{
    /// <summary>
    /// Job för att skicka ut information om nya sidor.
    /// Kraven på jobbets execution-intervall ska vara samma som antal dagar som
    /// kriterium för nyhetsbrev.
    /// </summary>
    [ScheduledPlugIn(LanguagePath = "/municipality/schedulers/newpagenotifier")]
    public class NewPageNotifierJob
    {
        /// <summary>
        /// Built and filled from plug-in settings on first access, then reused by every later run
        /// in the process.
        /// </summary>
        private static SiteSettings _config;
        protected static SiteSettings Config
        {
            get
            {
                if (_config == null)
                {
                    _config = new SiteSettings();
                    PlugInSettings.AutoPopulate(_config);
                }
                return _config;
            }
        }

        /// <summary>
        /// Looked up again on each access, so interval changes made in admin apply to the next run.
        /// </summary>
        private static ScheduledJob ThisJob
        {
            get { return ScheduledJob.Load("Execute", typeof(NewPageNotifierJob).FullName, "EPiServer.Municipality"); }
        }

        /// <summary>
        /// Parses a comma-separated list of page IDs, so "3,5" gives two roots; an empty entry such
        /// as "3,,5" makes int.Parse throw, which Execute reports as [FAILED]. With no setting the
        /// search starts at the site's start page.
        /// </summary>
        private static PageReferenceCollection RootPages
        {
            get
            {
                string configRootPages = Config.RootPages;
                PageReferenceCollection pages = new PageReferenceCollection();

                if (!string.IsNullOrEmpty(configRootPages))
                {
                    string[] ids = configRootPages.Split(',');
                    if (ids.Length > 0)
                    {
                        foreach (string id in ids) pages.Add(new PageReference(int.Parse(id)));
                    }
                    return pages;
                }
                else
                {
                    pages.Add(PageReference.StartPage);
                    return pages;
                }
            }
        }

        private static string Sender
        {
            get
            {
                string mail = Config.Sender;
                if (string.IsNullOrEmpty(mail) || mail.IndexOf("@") <= 0) return Config.SystemEmail;
                return mail;
            }
        }
        /// <summary>
        /// Same rule as Sender, falling back to the webmaster address.
        /// </summary>
        private static string Receiver
        {
            get
            {
                string mail = Config.Receiver;
                if (string.IsNullOrEmpty(mail) || mail.IndexOf("@") <= 0) return Config.WebmasterEmail;
                return mail;
            }
        }

        /// <summary>
        /// Converts the job's interval into a time span; months are subtracted on the calendar, so
        /// their length varies (for example 28 to 31 days for one month). With no job found or
        /// another interval type the window is 7 days.
        /// </summary>
        private static TimeSpan NewPagesSince
        {
            get
            {
                ScheduledJob job = ThisJob;
                if (job != null)
                {
                    if (job.IntervalType == ScheduledIntervalType.Seconds)
                        return TimeSpan.FromSeconds(job.IntervalLength);
                    if (job.IntervalType == ScheduledIntervalType.Minutes)
                        return TimeSpan.FromMinutes(job.IntervalLength);
                    if (job.IntervalType == ScheduledIntervalType.Hours)
                        return TimeSpan.FromHours(job.IntervalLength);
                    if (job.IntervalType == ScheduledIntervalType.Days)
                        return TimeSpan.FromDays(job.IntervalLength);
                    if (job.IntervalType == ScheduledIntervalType.Months)
                        return new TimeSpan(System.DateTime.Now.Ticks - System.DateTime.Now.AddMonths(-job.IntervalLength).Ticks);
                }
                return TimeSpan.FromDays(7);
            }
        }

        /// <summary>
        /// Language used only to translate the status string and mail texts; "sv" when unset.
        /// </summary>
        private static string Language
        {
            get
            {
                string lang = Config.LanguageId;
                return string.IsNullOrEmpty(lang) ? "sv" : lang;
            }
        }

        /// <summary>
        /// Returns a status string prefixed [OK] or [FAILED]; every exception is caught and its
        /// message returned instead of being thrown.
        /// </summary>
        public static string Execute()
        {
            try
            {
                PropertyCriteriaCollection criterias = new PropertyCriteriaCollection();

                // The cutoff starts at today's midnight, not the current time: a 1-day interval
                // run at 10:00 looks back to midnight of the previous day.
                DateTime date = DateTime.Today;

                PropertyCriteria criteria = new PropertyCriteria();
                criteria.Name = "PageStartPublish";
                criteria.Value = date.Subtract(NewPagesSince).ToString();
                criteria.Condition = EPiServer.Filters.CompareCondition.GreaterThan;
                criteria.Type = PropertyDataType.Date;
                // Neither criterion is required, so a page matches when either its publish start
                // or its save time is after the cutoff.
                criteria.Required = false;
                criterias.Add(criteria);

                PropertyCriteria criteria1 = new PropertyCriteria();
                criteria1.Name = "PageSaved";
                criteria1.Value = date.Subtract(NewPagesSince).ToString();
                criteria1.Condition = EPiServer.Filters.CompareCondition.GreaterThan;
                criteria1.Type = PropertyDataType.Date;
                criteria1.Required = false;
                criterias.Add(criteria1);

                PageDataCollection newPages = new PageDataCollection();

                // The search repeats for every enabled language and every root; hits are added
                // together, so the count sums all of them.
                foreach (LanguageBranch lang in LanguageBranch.ListEnabled())
                {
                    LanguageSelector currentLangSelector = new LanguageSelector(lang.LanguageID);
                    foreach (PageReference pr in RootPages)
                    {
                        PageDataCollection pages = DataFactory.Instance.FindPagesWithCriteria(pr, criterias, lang.LanguageID, currentLangSelector);
                        newPages.Add(pages);
                    }
                }

                // No mail is sent when nothing was found, but the run still reports [OK].
                if (newPages.Count > 0)
                {
                    Send(newPages);
                    return "[OK] " + string.Format(LanguageManager.Instance.Translate("/municipality/schedulers/newpagenotifier/returnstring", Language), newPages.Count, Receiver);
                }

                return "[OK] " + string.Format(LanguageManager.Instance.Translate("/municipality/schedulers/newpagenotifier/returnstringempty", Language), newPages.Count);
            }
            catch (Exception ex)
            {
                return "[FAILED] " + ex.Message;
            }
        }

        /// <summary>
        /// Sorts the pages, builds one list item per page with link, author, save date, description
        /// and edit link, and mails the result.
        /// </summary>
        private static void Send(PageDataCollection newPages)
        {
            SortByLatestDate(newPages);

            string subject = String.Format(LanguageManager.Instance.Translate("/municipality/schedulers/newpagenotifier/subject", Language), Settings.Instance.SiteDisplayName);
            // Days is whole days only, so an interval of 12 hours shows as 0 in the introduction.
            string intro = String.Format(LanguageManager.Instance.Translate("/municipality/schedulers/newpagenotifier/introduction", Language), Settings.Instance.SiteDisplayName, NewPagesSince.Days);

            StringBuilder pagesList = new StringBuilder();
            pagesList.Append("<p class=\"introduction\">");
            pagesList.Append(intro);
            pagesList.Append("</p>");
            pagesList.Append("<ul>");
            foreach (PageData pd in newPages)
            {
                pagesList.Append("<li>");
                pagesList.Append("<a href=\"");
                pagesList.Append(MailUtil.GeneratePageUrl(pd));
                pagesList.Append("\">");
                pagesList.Append(pd.PageName);
                pagesList.Append("</a>");
                pagesList.Append("<br />");

                pagesList.Append("<span class=\"date\">");
                pagesList.Append(LanguageManager.Instance.Translate("/municipality/schedulers/newpagenotifier/createdby", Language));
                // ChangedBy is resolved through membership to get the user name; the raw value is
                // printed when no user is found.
                MembershipUser changedBy = Membership.GetUser(pd.ChangedBy);
                if (changedBy != null) pagesList.Append(changedBy.UserName + " ");
                else pagesList.Append(pd.ChangedBy + " ");
                // Cast assumes PageSaved holds a DateTime, which a found page should have.
                pagesList.Append(((DateTime)pd["PageSaved"]).ToShortDateString());
                pagesList.Append("</span>");
                pagesList.Append("<br />");

                string description = null;
                // MainIntro is preferred; otherwise MainBody has its HTML stripped and is limited
                // to 255 characters, and the line is left out when both are empty.
                if (pd["MainIntro"] != null)
                    description = pd.Property["MainIntro"].ToWebString();
                else
                {
                    string pageMainBody = TextIndexer.StripHtml((pd["MainBody"] as string), 255);
                    if (pageMainBody != null)
                        description = pageMainBody;
                }
                if (!string.IsNullOrEmpty(description))
                {
                    pagesList.Append(description);
                    pagesList.Append("<br />");
                }
                
                pagesList.Append("<a class=\"textlink\" href=\"");
                // Link into edit mode built from the page ID.
                pagesList.Append(UriSupport.UIUrl + "edit/default.aspx?id=" + pd.PageLink.ID);
                pagesList.Append("\">");
                pagesList.Append(LanguageManager.Instance.Translate("/municipality/misc/editpage", Language));
                pagesList.Append("</a>");
                pagesList.Append("<br />");

                pagesList.Append("<br />");
                pagesList.Append("</li>");

            }
            pagesList.Append("</ul>");

            MailUtil.SendHtmlMail(subject, pagesList.ToString(), Receiver, Sender);
        }

        /// <summary>
        /// The collection is sorted in place by creation date, newest first, so no result needs to
        /// be returned.
        /// </summary>
        private static void SortByLatestDate(PageDataCollection pages)
        {
            FilterSort sorter = new FilterSort(FilterSortOrder.CreatedDescending);
            sorter.Filter(null, new FilterEventArgs(pages));
        }

    }
}
