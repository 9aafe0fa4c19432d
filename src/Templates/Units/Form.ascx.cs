/*
 * Renders a page's main form inside a user control, restyles its markup and controls, and gives
 * editors posting counts and exports. At Init the form definition is built from the page's
 * MainForm guid and the form control's events are wired. Before the form loads, layout table tags
 * are stripped from its markup; once its controls exist, validators are routed to the summary and
 * CSS classes are added. On postback, failing fields are marked before posted data is read, and
 * after submission the visitor is redirected or shown a sent message. Exports pass through
 * DataforExport, then GetFormatedPostedDataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.Municipality;
using EPiServer.Municipality.Web.UI.WebControls;
using EPiServer.Security;
using EPiServer.Web.WebControls;
using EPiServer.XForms;
using EPiServer.XForms.WebControls;

namespace EPiServer.Municipality.Templates.Units
{
    public class Form : UserControlBase
    {
        protected Literal FormMessage;
        protected PlaceHolder FormPlaceHolder;
        protected CustomValidationSummary FormValidationSummary;
        protected XFormControl FormControl;
        protected PlaceHolder FormExpiredPlaceHolder;
        protected PlaceHolder InternalInformationPlaceHolder;
        protected XFormPostings Statistics;
        protected Literal HitsCount;
        protected Button ExportToXMLButton;
        protected Button ExportToExcelButton;

        /// <summary>
        /// Built by SetupForm during Init and shared with the form control and the statistics
        /// control; stays null when the page has no MainForm value.
        /// </summary>
        private XForm CurrentForm { get; set; }

        /// <summary>
        /// Returns an empty string rather than null when the page property has no value.
        /// </summary>
        protected string FormHeading
        {
            get
            {
                if (IsValue("FormHeading"))
                    return (string)CurrentPage["FormHeading"];
                return string.Empty;
            }
        }

        /// <summary>
        /// InitializeComponent must run before base.OnInit, because base.OnInit raises Init and
        /// Page_Init is only attached inside InitializeComponent; swapped, Page_Init would never
        /// run.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private bool IsEditor
        {
            get
            {
                return PrincipalInfo.HasEditAccess;
            }
        }

        /// <summary>
        /// False before FormStartDate or after FormStopDate, each bound applying only when set; for
        /// example, with a start date tomorrow and no stop date, the form stays hidden until then.
        /// </summary>
        private bool IsFormVisible
        {
            get
            {
                if (IsValue("FormStartDate") && (DateTime)CurrentPage["FormStartDate"] > DateTime.Now)
                    return false;

                if (IsValue("FormStopDate") && (DateTime)CurrentPage["FormStopDate"] < DateTime.Now)
                    return false;

                return true;
            }
        }

        private void InitializeComponent()
        {
            this.Init += new EventHandler(Page_Init);
            this.Load += new EventHandler(Page_Load);

            ExportToXMLButton.Click += new EventHandler(ExportToXmlButtonClick);
            ExportToExcelButton.Click += new EventHandler(ExportToExcelButtonClick);
        }

        private void RedirectAfterSubmit()
        {
            if (FormControl.FormDefinition.IsSent)
            {
                // Have to find reference separately, due to EPiServer bug regarding packaged pages losing thier NotPacked reference
                PageReference pageLink = EPiServer.Web.PermanentLinkUtility.FindPageReference(FormControl.FormDefinition.PageGuidAfterPost);
                // No target page was configured or found, so return and let the caller show the
                // sent message instead.
                if (PageReference.IsNullOrEmpty(pageLink))
                {
                    return;
                }

                PageData page = GetPage(pageLink);
                // Redirect with one argument ends the response, so the lines after
                // RedirectAfterSubmit in the submit handler run only when no redirect happens.
                Page.Response.Redirect(page.LinkURL);
            }
        }

        private void SetupForm()
        {
            // Precondition: MainForm holds a guid string; Page_Init checks it for null first, but
            // a malformed value makes the Guid constructor throw FormatException.
            CurrentForm = XForm.CreateInstance(new Guid((string)CurrentPage["MainForm"]));
            CurrentForm.PageGuid = CurrentPage.PageGuid;

            // Postings are tied to this page and, for signed-in visitors, to their user name; for
            // anonymous visitors PostingUser is left unset.
            if (Page.User.Identity.IsAuthenticated)
                CurrentForm.PostingUser = HttpContext.Current.User.Identity.Name;

            // The statistics control reads postings for this page's MainForm property; Page_Load
            // counts them and the export methods read them.
            Statistics.PageGuid = CurrentForm.PageGuid;
            Statistics.PropertyName = "MainForm";
        }

        private void Page_Init(object sender, EventArgs e)
        {
            // A page without a main form hides the whole control and skips setup, leaving
            // CurrentForm null and no form events wired.
            if (CurrentPage.Property["MainForm"].IsNull)
            {
                Visible = false;
                return;
            }

            SetupForm();

            FormControl.FormDefinition = CurrentForm;
            // Summary and form share one validation group, so the Page.Validate call in
            // CheckErrors and the summary see the same validators.
            FormValidationSummary.ValidationGroup = FormControl.ValidationGroup;
            FormControl.BeforeLoadingForm += new LoadFormEventHandler(FormControl_BeforeLoadingForm);
            FormControl.AfterSubmitPostedData += new SaveFormDataEventHandler(FormControl_AfterSubmitPostedData);
            FormControl.ControlsCreated += new EventHandler(FormControl_ControlsCreated);
            FormControl.BeforeReadingPostedData += new SaveFormDataEventHandler(FormControl_CheckErrors);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            if (IsEditor)
            {
                InternalInformationPlaceHolder.Visible = true;
                // Statistics.Posts.Rows.Count is passed as argument 0 to the translated numofposts
                // format string, e.g. 12 postings gives 12.
                HitsCount.Text = string.Format(Translate("/municipality/units/form/numofposts"), Statistics.Posts.Rows.Count);
                ExportToXMLButton.Text = Translate("/municipality/units/form/exporttoxmlbutton");
                ExportToExcelButton.Text = Translate("/municipality/units/form/exporttoexcelbutton");
            }

            if (!IsFormVisible)
            {
                FormPlaceHolder.Visible = false;
            }

            // The expired message also shows before the start date, since IsFormVisible is false
            // in both cases, and it shows only when FormExpiredMessage has a value.
            if (!IsFormVisible && IsValue("FormExpiredMessage"))
            {
                FormExpiredPlaceHolder.Visible = true;
            }
        }

        /// <summary>
        /// Strips table layout from the form markup for visitors, while edit mode keeps it.
        /// </summary>
        private static void FormControl_BeforeLoadingForm(Object sender, LoadFormEventArgs e)
        {
            if (e.EditMode)
                return;

            string xformDefinition = e.FormDefinition;

            // Example: <table><tbody><tr><td>Name</td><td><input/></td></tr></tbody></table>
            // becomes the row markup after this pattern, the cell markup after the next, and
            // Name<input/> after the last; an empty cell reduces to its whitespace. Singleline
            // lets .*? span line breaks.
            xformDefinition = Regex.Replace(xformDefinition, @"<table[^>]*?>([^<]*)?(<tbody>)?(.*?)(</tbody>)?([^<]*)?</table>", "$3", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            xformDefinition = Regex.Replace(xformDefinition, @"<tr[^>]*?>(.*?)</tr>", "$1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            xformDefinition = Regex.Replace(xformDefinition, @"<td[^>]*?>(\s*)</td>", "$1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            xformDefinition = Regex.Replace(xformDefinition, @"<td[^>]*?>(.*?)</td>", "$1", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            e.FormDefinition = xformDefinition;
        }

        /// <summary>
        /// Runs after posted data is submitted: redirects if a target page is set, otherwise swaps
        /// the form for the translated sent message.
        /// </summary>
        public void FormControl_AfterSubmitPostedData(Object sender, SaveFormDataEventArgs e)
        {
            RedirectAfterSubmit();
            FormPlaceHolder.Visible = false;
            FormMessage.Visible = true;
            FormMessage.Text = @"<div class=""systeminfo""><div><strong>" + Translate("/municipality/units/form/sentmessage") + @"</strong></div></div>";
        }

        public void FormControl_ControlsCreated(Object sender, EventArgs e)
        {
            // Only direct children of the form control are checked for validators. Display None
            // keeps each message out of the form, so it appears only in the validation summary.
            foreach (Control c in FormControl.Controls)
            {
                if (c is RequiredFieldValidator)
                {
                    ((RequiredFieldValidator)c).Display = ValidatorDisplay.None;

                    // Assumes ControlToValidate names an XFormControlBase inside the form; that
                    // control's label fills the mandatorymessage format string.
                    XFormControlBase formControl = (XFormControlBase)FormControl.FindControl(((RequiredFieldValidator)c).ControlToValidate);
                    ((RequiredFieldValidator)c).ErrorMessage = string.Format(Translate("/municipality/units/form/mandatorymessage"), formControl.Label);
                }
                else if (c is RegularExpressionValidator)
                {
                    ((RegularExpressionValidator)c).Display = ValidatorDisplay.None;
                    // Each asterisk in the existing message is replaced by the field label.
                    XFormControlBase formControl = (XFormControlBase)FormControl.FindControl(((RegularExpressionValidator)c).ControlToValidate);
                    ((RegularExpressionValidator)c).ErrorMessage = ((RegularExpressionValidator)c).ErrorMessage.Replace("*", formControl.Label);
                }
            }

            // Labels get the mandatory marker only after the validator loop above, so validator
            // messages carry the plain label rather than the em markup.
            List<XFormControlBase> formControls = FormControl.ExtractXFormControls();

            foreach (XFormControlBase formControl in formControls)
            {
                if (formControl.Required)
                {
                    formControl.Label = formControl.Label + " <em>" + Translate("/municipality/units/form/mandatory") + "</em>";
                }

                if (formControl is Input)
                {
                    formControl.Attributes.Add("class", "text");
                }

                if (formControl is TextArea)
                {
                    formControl.Attributes.Add("class", "textarea");
                    formControl.Attributes.Add("rows", "5");
                }

                if (formControl is Submit)
                    formControl.Attributes.Add("class", "button");

                // Only Select1 controls rendered as a dropdown get the select class; other
                // appearances get no class here.
                if (formControl is Select1)
                {
                    Select1 selectControl = formControl as Select1;

                    if (selectControl.Appearence == RenderType.Dropdown)
                        formControl.Attributes.Add("class", "select");
                }
            }
        }

        /// <summary>
        /// Runs before posted data is read. When validation of the shared group fails, it appends
        /// error to the class of each failing text input, text area or select control; class text
        /// becomes text error, and a control with no class gets a leading space.
        /// </summary>
        public void FormControl_CheckErrors(Object sender, SaveFormDataEventArgs e)
        {
            Page.Validate(FormControl.ValidationGroup);

            if (!Page.IsValid)
            {
                List<XFormControlBase> formControls = FormControl.ExtractXFormControls();

                foreach (XFormControlBase formControl in formControls)
                {
                    // A field counts as failing when it is required and empty, or when its own
                    // input check fails.
                    if ((formControl.Required && formControl.Value == String.Empty) || !formControl.IsValidInput())
                    {
                        if (formControl is Input || formControl is TextArea || formControl is SelectControl)
                        {
                            AttributeCollection attributes = formControl.Attributes;
                            attributes["class"] += " error";
                        }
                    }
                }
            }
        }

        protected void ExportToXmlButtonClick(object sender, EventArgs e)
        {
            // An unnamed DataSet serialises with root element NewDataSet, which is renamed here to
            // FormPostings; each row becomes a record element, named by GetFormatedPostedDataSet.
            string xmlFile = GetFormatedPostedDataSet().GetXml().Replace("NewDataSet", "FormPostings");

            Response.Clear();
            Response.AddHeader("content-disposition", "fileattachment;filename=xFormData.xml");
            Response.ContentType = "text/xml";
            Response.Write(xmlFile);
            // Response.End stops the request, so no page markup follows the file.
            Response.End();
        }

        /// <summary>
        /// Sends the postings as an HTML table rendered by a DataGrid under a spreadsheet content
        /// type, with Unicode encoding and two leading bytes written before the text.
        /// </summary>
        protected void ExportToExcelButtonClick(object sender, EventArgs e)
        {
            System.Data.DataSet dssource = GetFormatedPostedDataSet();
            Response.Clear();
            Response.ContentType = "application/vnd.ms-excel";
            Response.ContentEncoding = System.Text.Encoding.Unicode;
            Response.AddHeader("content-disposition", "fileattachment;filename=xFormData.xls");
            Response.BinaryWrite(new byte[] { 0xFF, 0xFE });

            using (StringWriter sw = new StringWriter())
            {
                using (HtmlTextWriter htw = new HtmlTextWriter(sw))
                {
                    DataGrid dg = new DataGrid();
                    // Only the first table is rendered, and paging is off so every posting is
                    // included.
                    dg.DataSource = dssource.Tables[0];
                    dg.GridLines = GridLines.Both;
                    dg.HeaderStyle.Font.Bold = true;
                    dg.AllowPaging = false;
                    dg.DataBind();
                    dg.RenderControl(htw);

                    //  render the htmlwriter into the response
                    Response.Write(sw.ToString());
                    Response.End();
                }
            }
        }

        /// <summary>
        /// Copies the export table into a new table named record whose columns keep the source
        /// names but use DataColumn's default type, string; DATEPOSTED is set to string explicitly.
        /// Rows are brought across with ImportRow.
        /// </summary>
        protected DataSet GetFormatedPostedDataSet()
        {
            DataSet ds = DataforExport();
            DataTable dt = new DataTable("record");

            foreach (DataColumn drColumn in ds.Tables[0].Columns)
            {
                DataColumn dcol = new DataColumn();
                if (string.Compare(drColumn.ColumnName, "DATEPOSTED", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    dcol.DataType = System.Type.GetType("System.String");
                    dcol.ColumnName = drColumn.ColumnName;
                }
                else
                {
                    dcol.ColumnName = drColumn.ColumnName;
                }
                dt.Columns.Add(dcol);
            }

            DataTable dtSource = ds.Tables[0];

            foreach (DataRow drSource in dtSource.Rows)
            {
                dt.ImportRow(drSource);
            }

            DataSet ds_new = new DataSet();
            ds_new.Tables.Add(dt);

            return ds_new;
        }

        /// <summary>
        /// Copies the statistics postings, in the default view's order, into a clone of their
        /// schema, drops the ID and PostingID columns and returns the result as table Record in a
        /// new DataSet.
        /// </summary>
        private DataSet DataforExport()
        {
            DataView view = Statistics.Posts.DefaultView;

            DataSet ds = new DataSet();
            DataSet dsExport = new DataSet();
            ds.Tables.Add(view.Table);

            System.Data.DataTable dtnew = ds.Tables[0].DefaultView.Table.Clone();
            //import  rows
            foreach (DataRowView s in ds.Tables[0].DefaultView)
            {
                dtnew.ImportRow(s.Row);
            }

            // remove unwanted columns PostingID, ID
            dtnew.Columns.Remove("ID");
            // Columns.Remove throws ArgumentException when a name is absent, so the postings table
            // must contain both columns.
            dtnew.Columns.Remove("PostingID");
            // Marks the imported rows as unchanged before export.
            dtnew.AcceptChanges();

            dsExport.Tables.Add(dtnew);

            dsExport.Tables[0].TableName = "Record";
            dtnew.Dispose();
            ds.Dispose();
            view.Dispose();

            return dsExport;
        }
    }
}
