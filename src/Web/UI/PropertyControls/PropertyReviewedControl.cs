/*
 * Edit control for a reviewed property that shows a single checkbox. When changes are applied, a
 * checked box stamps the current time, and an unchecked box fills only an empty value with the
 * page's creation time.
 */
using System;
using EPiServer.Core;
using EPiServer.Web.PropertyControls;
using EPiServer.Security;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace EPiServer.Municipality.Web.UI.PropertyControls
{
    public class PropertyReviewedControl : PropertyDataControl
    {
        private CheckBox _cb;

        public PropertyReviewed PropertyReviewed
        {
            get { return PropertyData as PropertyReviewed; }
        }

        public DateTime Date
        {
            get { return ((PropertyDate) PropertyData).Date; }
            set { ((PropertyDate) PropertyData).Date = value; }
        }
        public override void CreateEditControls()
        {
            _cb = new CheckBox {ID = Name};
            Controls.Add(_cb);
        }

        public override void ApplyEditChanges()
        {
            if (_cb.Checked)
                SetValue(DateTime.Now);
            else
            {
                // An existing date is kept when the box is left unchecked, so unchecking never
                // clears an earlier review date.
                if (PropertyData.Value == null)
                    SetValue(((PageBase)Page).CurrentPage.Created);
            }
        }
    }
}
