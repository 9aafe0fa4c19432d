// Stand-in for the CMS's forms engine: the postings made on a page, as a table; renders nothing.
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Xml.Linq;

namespace EPiServer.XForms.WebControls
{
    public class XFormPostings : Control
    {
        public Guid PageGuid { get; set; }
        public string PropertyName { get; set; }

        /// <summary>One row per posting on the page: ID, PostingID, DATEPOSTED, then one text column per field.</summary>
        public DataTable Posts
        {
            get
            {
                List<XElement> postings = PostingStore.Read(PageGuid);
                DataTable table = new DataTable("Posts");
                table.Columns.Add("ID", typeof(int));
                table.Columns.Add("PostingID", typeof(Guid));
                table.Columns.Add("DATEPOSTED", typeof(DateTime));
                foreach (XElement field in postings.Elements("field"))
                {
                    string name = (string)field.Attribute("name");
                    if (!table.Columns.Contains(name))
                        table.Columns.Add(name, typeof(string));
                }
                foreach (XElement posting in postings)
                {
                    DataRow row = table.NewRow();
                    row["ID"] = (int)posting.Attribute("id");
                    row["PostingID"] = (Guid)posting.Attribute("postingId");
                    row["DATEPOSTED"] = (DateTime)posting.Attribute("posted");
                    foreach (XElement field in posting.Elements("field"))
                        row[(string)field.Attribute("name")] = field.Value;
                    table.Rows.Add(row);
                }
                return table;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}
