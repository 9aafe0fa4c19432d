using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

using EPiServer.Configuration;
using EPiServer.Core;
using EPiServer.Core.Html;
using EPiServer.DataAbstraction;
using EPiServer.Filters;
using EPiServer.PlugIn;
using EPiServer.Web.WebControls;

using EPiServer.Municipality.Configuration;
using EPiServer.Municipality.Web.Mail;

namespace EPiServer.Municipality.Web.Schedulers
{
    [ScheduledPlugIn(LanguagePath = "/municipality/schedulers/updatedpagenotifier")]
    public class UpdatePageNotifierJob
    {
        /// <summary>
        /// Built once per application domain on first use; later changes to the plug-in settings
        /// are not seen until the process restarts.
        /// </summary>
        static SiteSettings _config = null;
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
        /// Parsed again on every read, so Execute re-parses the list once per language branch. A
        /// value like "5, 12" with spaces parses fine; an empty entry such as "5,,12" makes
        /// int.Parse throw, and the job then reports FAILED.
        /// </summary>
        static PageReferenceCollection RootPages
        {
            get
            {
                string configRootPages = Config.RootPages;
                PageReferenceCollection rootPages = new PageReferenceCollection();
                if (!string.IsNullOrEmpty(configRootPages))
                {
                    string[] rp = configRootPages.Split(',');
                    if (rp.Length > 0)
                        foreach (string r in rp)
                            rootPages.Add(new PageReference(int.Parse(r)));
                    return rootPages;
                }
                else
                {
                    //If no root pages are configured, add startpage
                    rootPages.Add(PageReference.StartPage);
                    return rootPages;
                }
            }
        }

        static string Receiver
        {
            get
            {
                string recipient = Config.Receiver;
                // An address with "@" at position 0 or none at all is treated as unset and the
                // webmaster address is used instead.
                if (string.IsNullOrEmpty(recipient) || recipient.IndexOf("@") <= 0)
                {
                    recipient = Config.WebmasterEmail;
                }
                return recipient;
            }
        }

        static string Sender
        {
            get
            {
                string sender = Config.Sender;
                if (string.IsNullOrEmpty(sender) || sender.IndexOf("@") <= 0)
                {
                    sender = Config.SystemEmail;
                }
                return sender;
            }
        }

        private static List<int> _includedPageTypes;
        /// <summary>
        /// Stays null when nothing is configured, which Execute treats as "do not run". A cached
        /// list from an earlier read is kept if the setting later becomes empty.
        /// </summary>
        private static List<int> IncludedPageTypes
        {
            get
            {
                string configIncludedPageTypes = Config.IncludedPageTypes;
                if (!string.IsNullOrEmpty(configIncludedPageTypes))
                {
                    string[] includedPageTypeIDs = configIncludedPageTypes.Split(',');
                    if (includedPageTypeIDs.Length > 0)
                    {
                        _includedPageTypes = new List<int>();
                        foreach (string i in includedPageTypeIDs)
                            _includedPageTypes.Add(int.Parse(i));
                    }
                }
                return _includedPageTypes;
            }
        }

        static string PropertyReviewed
        {
            get
            {
                return Constants.PageReviewProperty;
            }
        }

        private static TimeSpan NotChangedPagesSince
        {
            get
            {
                // ChangedSince is a day count; with 90, pages changed before today minus 90 days
                // qualify.
                return TimeSpan.FromDays(Config.ChangedSince);
            }
        }

        static string Language
        {
            get
            {
                string languageId = Config.LanguageId;
                if (!String.IsNullOrEmpty(languageId))
                {
                    return languageId;
                }
                else
                    return "sv";
            }

        }

        public static string Execute()
        {
            try
            {
                // If page types is not configured do not proceed.
                if (IncludedPageTypes == null || IncludedPageTypes.Count <= 0)
                    return "[OK] " + LanguageManager.Instance.Translate("/municipality/schedulers/updatedpagenotifier/nopagetypes", Language);

                // First pass: pages changed before the cutoff whose reviewed date is empty.
                PropertyCriteriaCollection oldCriterias = new PropertyCriteriaCollection();
                PropertyCriteria edit;

                edit = new PropertyCriteria();
                edit.Name = "PageChanged";
                // The cutoff is midnight today minus the day count, so the time of day the job
                // runs does not move it.
                edit.Value = DateTime.Today.Subtract(NotChangedPagesSince).ToString();
                edit.Condition = EPiServer.Filters.CompareCondition.LessThan;
                edit.Type = PropertyDataType.Date;
                edit.Required = true;
                oldCriterias.Add(edit);

                if (!string.IsNullOrEmpty(PropertyReviewed))
                {
                    PropertyCriteria ok = new PropertyCriteria();
                    ok.Name = PropertyReviewed;
                    ok.IsNull = true;
                    ok.Type = PropertyDataType.Date;
                    ok.Required = true;
                    oldCriterias.Add(ok);
                }
                // Each enabled language branch is searched separately, so a page can appear once
                // per language it exists in.
                LanguageBranchCollection languageBranches = LanguageBranch.ListEnabled();
                PageDataCollection pagesChangedNeverReviewed = new PageDataCollection();
                foreach (LanguageBranch languageBranch in languageBranches)
                {
                    LanguageSelector languageSelector = new LanguageSelector(languageBranch.LanguageID);
                    foreach (PageReference pageRef in RootPages)
                    {
                        PageDataCollection subpages = DataFactory.Instance.FindPagesWithCriteria(pageRef, oldCriterias, languageBranch.LanguageID, languageSelector);
                        pagesChangedNeverReviewed.Add(subpages);
                    }
                }
                // Second pass: pages whose changed and reviewed dates are both before the cutoff.
                // Together with the first pass this selects pages neither changed nor reviewed
                // recently.
                PropertyCriteriaCollection reviewedOldCriterias = new PropertyCriteriaCollection();
                PropertyCriteria edit2 = new PropertyCriteria();
                edit2.Name = "PageChanged";
                edit2.Value = DateTime.Today.Subtract(NotChangedPagesSince).ToString();
                edit2.Condition = EPiServer.Filters.CompareCondition.LessThan;
                edit2.Type = PropertyDataType.Date;
                edit2.Required = true;
                reviewedOldCriterias.Add(edit2);
                if (!string.IsNullOrEmpty(PropertyReviewed))
                {
                    PropertyCriteria ok2 = new PropertyCriteria();
                    ok2.Name = PropertyReviewed;
                    ok2.Value = DateTime.Today.Subtract(NotChangedPagesSince).ToString();
                    ok2.Condition = EPiServer.Filters.CompareCondition.LessThan;
                    ok2.Type = PropertyDataType.Date;
                    ok2.Required = true;
                    reviewedOldCriterias.Add(ok2);
                }
                foreach (LanguageBranch languageBranch in languageBranches)
                {
                    LanguageSelector languageSelector = new LanguageSelector(languageBranch.LanguageID);
                    foreach (PageReference pageRef in RootPages)
                    {
                        PageDataCollection subpages = DataFactory.Instance.FindPagesWithCriteria(pageRef, reviewedOldCriterias, languageBranch.LanguageID, languageSelector);
                        // Both passes add to the same collection. A page can be listed twice if it
                        // is reachable from two configured root pages that overlap.
                        pagesChangedNeverReviewed.Add(subpages);
                    }
                }

                //Filter on pagetype
                for (int i = 0; i < pagesChangedNeverReviewed.Count; i++)
                {
                    if (!IncludedPageTypes.Contains(pagesChangedNeverReviewed[i].PageTypeID))
                    {
                        pagesChangedNeverReviewed.RemoveAt(i);
                        i--;
                    }
                }

                // Sent even when no pages are found; the editor then gets a mail with an empty
                // list.
                Send(Receiver, pagesChangedNeverReviewed);

                return "[OK] " + String.Format(LanguageManager.Instance.Translate("/municipality/schedulers/updatedpagenotifier/returnstring", Language), pagesChangedNeverReviewed.Count, Receiver);
            }
            catch (System.Exception e)
            {
                return "[FAILED] " + e.Message;
            }
        }

        static void Send(string receiver, PageDataCollection oldPages)
        {
            // Sorts in place by published date, newest first, not by the changed or reviewed date
            // shown in each entry.
            SortByLatestDate(oldPages);
            string subject = String.Format(LanguageManager.Instance.Translate("/municipality/schedulers/updatedpagenotifier/subject", Language), Settings.Instance.SiteDisplayName);
            string introduction = LanguageManager.Instance.Translate("/municipality/schedulers/updatedpagenotifier/introduction", Language);
            StringBuilder message = new StringBuilder();
            message.Append("<p class=\"introduction\">");
            message.Append(introduction);
            message.Append("</p>");
            message.Append("<ul>");
            foreach (PageData page in oldPages)
            {
                message.Append("<li>");
                message.Append("<a href=\"" + MailUtil.GeneratePageUrl(page) + "\">");
                message.Append(page.PageName);
                message.Append("</a>");
                message.Append("<br />");
                message.Append("<span class=\"date\">");
                message.Append(LanguageManager.Instance.Translate("/municipality/schedulers/updatedpagenotifier/changedby", Language));
                message.Append(page.ChangedBy + " ");
                DateTime pageChanged = (DateTime)page["PageChanged"];
                DateTime pageReviewed = DateTime.MinValue;
                if (page[PropertyReviewed] != null)
                    pageReviewed = (DateTime)page[PropertyReviewed];
                // Shows whichever is later, the last change or the last review; a missing review
                // counts as DateTime.MinValue, so the change date wins.
                if (pageChanged < pageReviewed)
                    message.Append(pageReviewed.ToShortDateString());
                else
                    message.Append(pageChanged.ToShortDateString());
                message.Append("</span>");
                message.Append("<br />");
                string intro = null;
                if (page["MainIntro"] != null)
                {
                    intro = page.Property["MainIntro"].ToWebString();
                }
                else
                {
                    // Used only when MainIntro is empty: the body text without markup, cut to 255
                    // characters.
                    string mainBody = TextIndexer.StripHtml(page["MainBody"] as string, 255);
                    if (mainBody != null)
                    {
                        intro = mainBody;
                    }
                }
                if (!string.IsNullOrEmpty(intro))
                {
                    message.Append(intro);
                    message.Append("<br />");
                }
                // Link into edit mode by page ID, so the editor can open the page directly from
                // the mail.
                message.Append("<a class=\"textlink\" href=\"" + UriSupport.UIUrl + "edit/default.aspx?id=" + page.PageLink.ID + "\">");
                message.Append(LanguageManager.Instance.Translate("/municipality/misc/editpage", Language));
                message.Append("</a>");
                message.Append("<br />");
                message.Append("<br />");
                message.Append("</li>");
            }
            message.Append("</ul>");

            MailUtil.SendHtmlMail(subject, message.ToString(), receiver, Sender);
        }

        static void SortByLatestDate(PageDataCollection pages)
        {
            FilterSort sort = new FilterSort(FilterSortOrder.PublishedDescending);
            sort.Filter(null, new FilterEventArgs(pages));
        }
    }
}
