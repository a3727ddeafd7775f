/*
 * A two-list picker: the left list holds the available rows of a DataTable and the right list
 * holds the chosen ones, with the ids of chosen rows kept in ViewState. The loadData overload with
 * column, text template and sort stores those settings for loadList to read, so it must run before
 * the shorter overload. setFilter, if used, must run before loadData to narrow what is listed. The
 * add and remove buttons move the selected items, update the stored ids and raise, in order, a
 * cancelable before event, itemAdded or itemRemoved with the moved ids, and an after event.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Shared;
using Shared.DB;

namespace App_Galmetra
{
    public class ListSelector : System.Web.UI.UserControl {
        protected System.Web.UI.WebControls.Label label2;
        protected System.Web.UI.WebControls.Label error;
        public System.Web.UI.WebControls.ListBox lbLeft;
        public System.Web.UI.WebControls.ListBox lbRight;
        protected System.Web.UI.WebControls.Button addButton;
        protected System.Web.UI.WebControls.Button removeButton;
        protected System.Web.UI.HtmlControls.HtmlAnchor addItemButton;
        protected System.Web.UI.HtmlControls.HtmlAnchor removeItemButton;
        protected System.Web.UI.WebControls.Label leftFooter;
        protected System.Web.UI.WebControls.Label rightFooter;
        public System.Web.UI.WebControls.Label selectedLabel;
        public string caption;

        /// <summary>
        /// Holds the chosen ids as Hashtable keys with null values, so each id appears once. Null
        /// until loadData runs with keepOldSelected false (getSelectedIds then reads it as empty),
        /// and the add and remove handlers need it set.
        /// </summary>
        protected Hashtable selectedIds {
            get { return (Hashtable) ViewState["selectedIds"]; }
            set { ViewState["selectedIds"] = value; }
        }

        /// <summary>
        /// Copies the Hashtable keys into an array. Their order follows the Hashtable, not the
        /// list.
        /// </summary>
        public string[] getSelectedIds() {
            Hashtable ids = selectedIds ?? new Hashtable();
            ArrayList ret = new ArrayList();
            foreach (string id in ids.Keys) {
                ret.Add(id);
            }
            return (string[]) ret.ToArray(typeof(string));
        }

        /// <summary>
        /// The ViewState-backed settings below return an empty string or false when nothing is
        /// stored. The exceptions are uniqueIdColumn_ and textTemplate_, which throw, because every
        /// list load reads them.
        /// </summary>
        protected string filterColumnTemplate_ { 
            get {
                try {
                    return ViewState["filterColumnTemplate_"].ToString();
                } catch {
                    return "";
                }
            } set {
                ViewState["filterColumnTemplate_"] = value;
            }
        }

        protected string filterValue_ {
            get {
                try {
                    return ViewState["filterValue_"].ToString();
                } catch {
                    return "";
                }
            } set {
                ViewState["filterValue_"] = value;
            }
        }

        protected bool filtered {
            get {
                try {
                    return Boolean.Parse(ViewState["filtered"].ToString());
                } catch {
                    return false;
                }
            } set {
                ViewState["filtered"] = value;
            }
        }

        protected string uniqueIdColumn_ { 
            get {
                try {
                    return ViewState["uniqueIdColumn_"].ToString();
                } catch {
                    throw new Exception("uniqueIdColumn_ cannot be null");
                }
            } set {
                ViewState["uniqueIdColumn_"] = value;
            }
        }
        protected string textTemplate_ { 
            get {
                try {
                    return ViewState["textTemplate_"].ToString();
                } catch {
                    throw new Exception("textTemplate_ cannot be null");
                }
            } set {
                ViewState["textTemplate_"] = value;
            }
        }
        protected string sortColumns_ {
            get {
                try {
                    return ViewState["sortColumns_"].ToString();
                } catch {
                    return "";
                }
            } set {
                ViewState["sortColumns_"] = value;
            }
        }

        /// <summary>
        /// Adding skips an id that is already present, and removing an absent id does nothing.
        /// </summary>
        public void AddToSelectedIds(string id) {
            if (id != null) {
                if (!selectedIds.ContainsKey(id)) {
                    selectedIds.Add(id, null);
                }
            }
        }

        public void RemoveFromSelectedIds(string id) {
            if (id != null) {
                selectedIds.Remove(id);
            }
        }

        /// <summary>
        /// The state lives in Session under this control's UniqueID and falls back to true. The
        /// getter only reports it; the list boxes and buttons change only when the setter runs.
        /// </summary>
        public bool enabled {
            get {
                return Converter.toBool(Session[UniqueID + ":Enabled"], true);
            }
            set {
                lbLeft.Enabled = value;
                lbRight.Enabled = value;
                addItemButton.Disabled = !value;
                removeItemButton.Disabled = !value;
                Session[UniqueID + ":Enabled"] = value;
            }
        }

        protected void Page_Load(object sender, EventArgs e) { 
            error.Text = "";
        }

        /// <summary>
        /// Null arguments become empty strings, and filtering turns on only for a non-empty value:
        /// setFilter("{name}", null) leaves filtering off.
        /// </summary>
        public virtual void setFilter(string filterColumnTemplate, string filterValue) {
            filterColumnTemplate_ = filterColumnTemplate == null ? "" : filterColumnTemplate;
            filterValue_ = filterValue == null ? "" : filterValue;
            filtered = filterValue_ != "";
        }

        public void loadData(DataTable dataSource, bool keepOldSelected) {
            // DataBind runs first so the control's own binding expressions are evaluated before
            // the lists are filled.
            DataBind();
            if (keepOldSelected) {
                // Here the stored ids decide the sides. With ids a and b and a unique column named
                // pkid, the left filter is " pkid not in ( 'a', 'b' )" and the right filter uses
                // in instead. With no stored ids, both filters compare against (null). The stored
                // ids are left unchanged.
                string[] selectedIds = getSelectedIds();
                string selectedIdsSQLString = "";
                string filter = "";
                if(selectedIds.Length != 0) {
                    selectedIdsSQLString = String.Format("'{0}'", String.Join("', '", getSelectedIds()));
                    filter = String.Format(" {0} not in ( {1} )", uniqueIdColumn_, selectedIdsSQLString);
                } else {
                    filter = String.Format(" {0} not in (null)", uniqueIdColumn_);
                }
                loadList(dataSource, lbLeft, filter, leftFooter, false);
                if (selectedIdsSQLString != String.Empty) {
                    filter = String.Format(" {0} in ( {1} )", uniqueIdColumn_, selectedIdsSQLString);
                } else {
                    filter = String.Format(" {0} in (null)", uniqueIdColumn_);
                }
                loadList(dataSource, lbRight, filter, rightFooter, false);
            } else {
                // Otherwise the table's isSelected column decides the sides, and the right list's
                // rows become the new stored ids.
                loadList(dataSource, lbLeft, "isSelected = 0", leftFooter, false);
                loadList(dataSource, lbRight, "isSelected = 1", rightFooter, true);
            }
        }

        public void loadData(DataTable dataSource, string uniqueIdColumn, string textTemplate, string sortColumns, bool keepOldSelected) {
            this.uniqueIdColumn_ = uniqueIdColumn;
            this.textTemplate_ = textTemplate;
            this.sortColumns_ = sortColumns;
            loadData(dataSource, keepOldSelected);
        }

        private void loadList(DataTable dataSource, ListBox list, string selectorFilter, Label footer, bool setIds) {
            // DefaultView belongs to the table, so its Sort and RowFilter stay set after this
            // call. An empty filter leaves the previous RowFilter in place.
            DataView view = dataSource.DefaultView;
            view.Sort = sortColumns_;
            if(selectorFilter != String.Empty) {
                view.RowFilter = selectorFilter;
            }
            // totalCount is the row count after the side filter but before the text filter and the
            // cap; the footer reports it as the total.
            int totalCount = view.Count;
            int count = 0;
            bool capped = false;
            Hashtable existingItems = new Hashtable();
            list.Items.Clear();
            // With setIds every row that the side filter keeps is selected, including rows that
            // the text filter or the cap below leave out of the list.
            if (setIds) {
                for (int i = 0; i < view.Count; i++) {
                    if (!existingItems.ContainsKey(view[i][uniqueIdColumn_].ToString())) {
                        existingItems.Add(view[i][uniqueIdColumn_].ToString(), null);
                    }
                }
            }
            for (int i = 0; i < view.Count; i++) {
                // The text filter formats each row with filterColumnTemplate_ and keeps the row
                // when filterValue_ appears anywhere in the result, ignoring case.
                if (!filtered || DBTools.formatRowExpresion(view[i].Row, filterColumnTemplate_).ToLower().IndexOf(filterValue_.ToLower()) != -1) {
                    count++;
                    ListItem item = new ListItem();
                    item.Value = view[i][uniqueIdColumn_].ToString();
                    item.Text = DBTools.formatRowExpresion(view[i].Row, textTemplate_);
                    list.Items.Add(item);
                    // On large systems the list stops at the configured maximum, so the footer
                    // reports "Filtered: count of total".
                    if (Configuration.largeSystemFlag && Configuration.largeSystemMaxListBoxItems <= count) {
                        capped = true;
                        break;
                    }
                }
            }
            // For example, with a cap of 200 and 1000 rows on this side, the footer reads
            // "Filtered: 200 of 1000".
            if (filtered || capped) {
                footer.Text = String.Format("<BR>Filtered: {0} of {1}", count, totalCount);
            } else {
                footer.Text = String.Format("<BR>Showing: {0} users.", count);
            }
            if (setIds) {
                this.selectedIds = existingItems;
            }
        }

        public event buttonClick beforeAddClick;
        public event buttonClick addClick;

        /// <summary>
        /// A beforeAddClick handler can set cancel to true to stop the move entirely.
        /// </summary>
        protected void addButton_Click(object sender, EventArgs e) {
            bool cancel = false;
            if (beforeAddClick != null) {
                beforeAddClick(ref cancel);
            }
            if (!cancel) {
                ArrayList ids = new ArrayList();
                // SelectedIndex gives the first selected item, and removing that item brings the
                // next one forward, so the loop moves every selected item. Hashtable.Add throws if
                // the id is already stored, so no left item may carry a stored id.
                while (lbLeft.SelectedIndex != -1) {
                    selectedIds.Add(lbLeft.SelectedValue, null);
                    ids.Add(lbLeft.SelectedValue);
                    lbRight.Items.Add(lbLeft.SelectedItem);
                    lbLeft.Items.Remove(lbLeft.SelectedItem);
                }
                // After a move the footers show plain counts, dropping any earlier "Filtered"
                // text.
                leftFooter.Text = String.Format("<BR>Showing: {0} users", lbLeft.Items.Count);
                rightFooter.Text = String.Format("<BR>Showing: {0} users", lbRight.Items.Count);
                if (itemAdded != null) {
                    itemAdded((string[])ids.ToArray(typeof(string)));
                }
                if (addClick != null) {
                    addClick(ref cancel);
                }
            }
        }

        public event buttonClick beforeRemoveClick;
        public event buttonClick removeClick;

        /// <summary>
        /// Mirrors the add handler, and removing an id that is not stored does nothing.
        /// </summary>
        protected void removeButton_Click(object sender, EventArgs e) {
            bool cancel = false;
            if (beforeRemoveClick != null) {
                beforeRemoveClick(ref cancel);
            }
            if (!cancel) {
                ArrayList ids = new ArrayList();
                while (lbRight.SelectedIndex != -1) {
                    selectedIds.Remove(lbRight.SelectedValue);
                    ids.Add(lbRight.SelectedValue);
                    lbLeft.Items.Add(lbRight.SelectedItem);
                    lbRight.Items.Remove(lbRight.SelectedItem);
                }
                leftFooter.Text = String.Format("<BR>Showing: {0} users", lbLeft.Items.Count);
                rightFooter.Text = String.Format("<BR>Showing: {0} users", lbRight.Items.Count);
                if (itemRemoved != null) {
                    itemRemoved((string[])ids.ToArray(typeof(string)));
                }
                if (removeClick != null) {
                    removeClick(ref cancel);
                }
            }
        }

        /// <summary>
        /// Both carry the ids moved in one click as a string array, in the order they were moved.
        /// </summary>
        public event collectionChange itemAdded;
        public event collectionChange itemRemoved;

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e) {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.Load += new global::System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
