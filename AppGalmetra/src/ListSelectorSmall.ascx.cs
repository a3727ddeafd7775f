using System;
using System.Data;

using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using Shared.DB;

namespace App_Galmetra {

    /// Provides the method to filter the select list by typing in a filter description. Returns the selected Ids and Items chosen from the filter. 
    /// <summary>
    /// Provides a dual list with list editing methods to aid in selecting items to add and remove.
    /// </summary>
    public class ListSelectorSmall : System.Web.UI.UserControl {
        /// <summary>
        /// Two list boxes: lbLeft holds the items still available and lbRight holds the chosen
        /// ones. The ids in lbRight are mirrored in selectedIds, which lives in ViewState.
        /// </summary>
        protected Label label2;
        protected Label error;
        public ListBox lbLeft;
        public ListBox lbRight;
        protected Button addButton;
        protected Button removeButton;
        protected HtmlAnchor addItemButton;
        protected HtmlAnchor removeItemButton;
        protected Label leftFooter;
        protected Label rightFooter;

        /// <summary>
        /// Returns the keys of selectedIds in hashtable order, not in list order. A selectedIds
        /// that was never set (only loadList with setIds, or a caller, assigns it) reads as empty.
        /// </summary>
        public string[] getSelectedIds() {
            Hashtable selected = selectedIds ?? new Hashtable();

            ArrayList rv = new ArrayList();

            foreach (string s in selected.Keys) {
                rv.Add(s);
            }

            return rv.ToArray(typeof(string)) as string[];
        }

        public string caption;
                
        /// <summary>
        /// Null ids are ignored and duplicates are skipped, so each id appears as a key only once.
        /// </summary>
        public void AddToSelectedIds(string id) {
            if (id != null) {
                if (!selectedIds.ContainsKey(id))
                    selectedIds.Add(id, null);
            }
        }

        public void RemoveFromSelectedIds(string id) {
            if (id != null) {
                selectedIds.Remove(id);
            }
        }

        /// <summary>
        /// Stored in ViewState so the selection survives postbacks. Values are always null because
        /// only the keys are used.
        /// </summary>
        protected Hashtable selectedIds {
            get { return (Hashtable)ViewState["selectedIds"]; }
            set { ViewState["selectedIds"] = value; }
        }

        /// <summary>
        /// A missing ViewState entry makes ToString throw, and the catch turns that into an empty
        /// string.
        /// </summary>
        protected string filterColumnTemplate_ {
            get {
                try {
                    return ViewState["filterColumnTemplate_"].ToString();
                } catch { return ""; }
            }
            set { ViewState["filterColumnTemplate_"] = value; }
        }

        protected string filterValue_ {
            get {
                try {
                    return ViewState["filterValue_"].ToString();
                } catch { return ""; }
            }
            set { ViewState["filterValue_"] = value; }
        }

        protected bool filtered {
            get {
                try {
                    return bool.Parse(ViewState["filtered"].ToString());
                } catch { return false; }
            }
            set { ViewState["filtered"] = value; }
        }

        /// <summary>
        /// This column and textTemplate_ must be set through the five-argument loadData before any
        /// list is loaded. Otherwise the getters throw.
        /// </summary>
        protected string uniqueIdColumn_ {
            get { try { return ViewState["uniqueIdColumn_"].ToString(); } catch { throw new Exception("uniqueIdColumn_ cannot be null"); } }
            set { ViewState["uniqueIdColumn_"] = value; }
        }

        protected string textTemplate_ {
            get { try { return ViewState["textTemplate_"].ToString(); } catch { throw new Exception("textTemplate_ cannot be null"); } }
            set { ViewState["textTemplate_"] = value; }
        }

        protected string sortColumns_ {
            get { try { return ViewState["sortColumns_"].ToString(); } catch { return ""; } }
            set { ViewState["sortColumns_"] = value; }
        }

        /// <summary>
        /// Kept in Session under this control's UniqueID, so the flag is shared by every page in
        /// the session that has the same UniqueID. It defaults to true when unset.
        /// </summary>
        public bool enabled {
            get {
                return Shared.Converter.toBool(Session[this.UniqueID + ":Enabled"], true);
            }
            set {
                lbLeft.Enabled = value;
                lbRight.Enabled = value;

                addItemButton.Disabled = !value;
                removeItemButton.Disabled = !value;

                Session[this.UniqueID + ":Enabled"] = value;
            }
        }

        public event buttonClick beforeAddClick;
        public event buttonClick addClick;
        public event buttonClick beforeRemoveClick;
        public event buttonClick removeClick;
        public event collectionChange itemAdded;
        public event collectionChange itemRemoved;

        protected void Page_Load(object sender, EventArgs e) {
            error.Text = "";
        }

        /// <summary>
        /// Filters the list
        /// </summary>
        /// <param name="filterColumnTemplate">The desired expression used to filter the data</param>
        /// <param name="filterValue">The optional text the formatted rows must contain</param>
        public virtual void setFilter(string filterColumnTemplate, string filterValue) {
            // Null is stored as an empty string. An empty filter value turns filtering off, so the
            // template is not used at all.
            filterColumnTemplate_ = filterColumnTemplate ?? "";
            filterValue_ = filterValue ?? "";

            filtered = filterValue_ != "";
        }

        /// <summary>
        /// Load a datasource into the control.
        /// </summary>
        public void loadData(DataTable dataSource, bool keepOldSelected) {            
            DataBind();

            if (keepOldSelected) {
                // Builds a quoted list, for example ids 3 and 7 give "'3', '7'". With no selection
                // this gives "''", which matches no row, so every row goes to the left list.
                string selectedIdsString = "'" + string.Join("', '", getSelectedIds()) + "'";

                // The ids are put straight into a DataView RowFilter expression, so an id
                // containing a quote changes the expression.
                string filter = string.Format(" {0} not in ( {1} )", uniqueIdColumn_, selectedIdsString);
                loadList(dataSource, lbLeft, filter, leftFooter, false);

                filter = string.Format(" {0} in ( {1} )", uniqueIdColumn_, selectedIdsString);
                loadList(dataSource, lbRight, filter, rightFooter, false);
            } else {
                // Without keepOldSelected, the table must have an isSelected column of 0 or 1. The
                // right list's ids then replace selectedIds.
                loadList(dataSource, lbLeft, "isSelected = 0", leftFooter, false);
                loadList(dataSource, lbRight, "isSelected = 1", rightFooter, true);
            }
        }

        public void loadData(DataTable dataSource, string uniqueIdColumn, string textTemplate, string sortColumns, bool keepOldSelected) {
            uniqueIdColumn_ = uniqueIdColumn;
            textTemplate_ = textTemplate;
            sortColumns_ = sortColumns;

            loadData(dataSource, keepOldSelected);
        }

        /// <summary>
        /// Both lists share the table's DefaultView, so each call overwrites its Sort and RowFilter
        /// from the one before.
        /// </summary>
        private void loadList(DataTable dataSource, ListBox list, string selectorFilter, Label footer, bool setIds) {
            DataView dv = dataSource.DefaultView;

            dv.Sort = sortColumns_;
            dv.RowFilter = selectorFilter;
            // Count = total number of rows before filtering.
            int rowsCount = dv.Count; // Count after filtering performed below as "numRows".

            int numRows = 0;
            Hashtable ids = new Hashtable();

            list.Items.Clear();
            for (int i = 0; i < dv.Count; i++) {
                // Only the right list rebuilds selectedIds, from every row that the side filter
                // keeps, so rows hidden by the text filter stay selected.
                if (setIds) {
                    if (!ids.ContainsKey(dv[i][uniqueIdColumn_].ToString()))
                        ids.Add(dv[i][uniqueIdColumn_].ToString(), null);
                }

                // Case-insensitive substring match on the row formatted with
                // filterColumnTemplate_.
                if (!filtered || DBTools.formatRowExpresion(dv[i].Row, filterColumnTemplate_).ToLower().IndexOf(filterValue_.ToLower()) != -1) {
                    numRows++; // Number of DataView rows filtered in to appear in lists.
                    ListItem item = new ListItem();
                    
                    item.Value = dv[i][uniqueIdColumn_].ToString();

                    item.Text = DBTools.formatRowExpresion(dv[i].Row, textTemplate_);
                    list.Items.Add(item);
                }
            }

            if (filtered) {
                footer.Text = String.Format("<BR>Filtered: {0} of {1}", numRows, rowsCount);
            } else {
                footer.Text = "";
            }

            if (setIds)
                selectedIds = ids;
        }

        protected void addButton_Click(object sender, EventArgs e) {
            bool cancel = false;

            if (beforeAddClick != null)
                beforeAddClick(ref cancel);

            if (!cancel) {
                ArrayList added = new ArrayList();

                // Each pass moves the current first selected item. Removing it from lbLeft makes
                // the next selected item current, and the loop ends when none is left.
                while (lbLeft.SelectedIndex != -1) {
                    // Hashtable.Add throws if the id is already a key, so lbLeft must never hold
                    // an id that is already selected.
                    selectedIds.Add(lbLeft.SelectedValue, null);

                    added.Add(lbLeft.SelectedValue);

                    lbRight.Items.Add(lbLeft.SelectedItem);
                    lbLeft.Items.Remove(lbLeft.SelectedItem);
                }

                // itemAdded still fires when nothing was moved, passing an empty array. addClick
                // runs after the items have moved, so its cancel flag has no effect on them.
                if (itemAdded != null)
                    itemAdded(added.ToArray(typeof(string)) as string[]);

                if (addClick != null)
                    addClick(ref cancel);
            }
        }

        protected void removeButton_Click(object sender, EventArgs e) {
            bool cancel = false;

            if (beforeRemoveClick != null)
                beforeRemoveClick(ref cancel);

            if (!cancel) {
                ArrayList removed = new ArrayList();

                // Same move loop as for adding, in the other direction. Remove does nothing for a
                // missing key.
                while (lbRight.SelectedIndex != -1) {
                    selectedIds.Remove(lbRight.SelectedValue);

                    removed.Add(lbRight.SelectedValue);

                    lbLeft.Items.Add(lbRight.SelectedItem);
                    lbRight.Items.Remove(lbRight.SelectedItem);
                }

                if (itemRemoved != null)
                    itemRemoved(removed.ToArray(typeof(string)) as string[]);

                if (removeClick != null)
                    removeClick(ref cancel);
            }
        }

        protected override void OnInit(EventArgs e) {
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
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }

}
