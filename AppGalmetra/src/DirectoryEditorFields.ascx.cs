/*
 * Lists the field definitions of one directory in an editable grid and saves a row's name, type,
 * list role and search role when that row is edited. Setting directoryID stores it in ViewState
 * and reloads the grid. The edit, cancel and update handlers each change the grid's EditItemIndex
 * and then reload it, because the grid must be rebound to show the change. After every load the
 * field roles are counted, and warnings are added for a missing phone column, entry name column or
 * search column. The three getter methods list the labeled role and type values those counts are
 * based on.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using Shared;
using Shared.DB;
using Shared.Web;
using Shared.DataStructures;
using App_Galmetra.DataModel;

namespace App_Galmetra
{
    public class DirectoryEditorFields : System.Web.UI.UserControl {
        protected System.Web.UI.WebControls.Panel directoryPanel;
        protected Shared.Web.EditableGrid directoryFieldsGrid;
        protected System.Web.UI.WebControls.Label directoryFieldsGridError;
        protected System.Web.UI.WebControls.Label errorMessage;

        public int directoryID {
            get {
                return Converter.intValue(ViewState["directoryID"], -1);
            } set {
                try {
                    ViewState["directoryID"] = value;
                    loadDirectoryFields();
                } catch (Exception e) {
                    Configuration.logger.LogError(e);
                    errorMessage.Text = "Error: " + e.Message;
                }
            }
        }

        protected void Page_Load(object sender, EventArgs e) {
            directoryFieldsGridError.Text = "";
            errorMessage.Text = "";
        }

        public override bool Visible { get { return base.Visible; } set { base.Visible = value; directoryPanel.Visible = value; } }

        protected void directoryFieldGrid_OnUpdate(Object sender, DataGridCommandEventArgs e) {
            try {
                // The edit controls are found by cell: the name text box in cell 2, and drop-down
                // lists for field type, list role and search role in cells 3 to 5. A missing
                // control or a non-numeric value throws and is shown in errorMessage.
                int directoryFieldID = (int) directoryFieldsGrid.DataKeys[e.Item.ItemIndex];
                string name = ((TextBox) Shared.Web.UI.getFirstChildByType(e.Item.Cells[2], typeof(TextBox))).Text;
                int fieldType = int.Parse(((DropDownList) Shared.Web.UI.getFirstChildByType(e.Item.Cells[3], typeof(DropDownList))).SelectedValue);
                int listRole = int.Parse(((DropDownList) Shared.Web.UI.getFirstChildByType(e.Item.Cells[4], typeof(DropDownList))).SelectedValue);
                int searchRole = int.Parse(((DropDownList) Shared.Web.UI.getFirstChildByType(e.Item.Cells[5], typeof(DropDownList))).SelectedValue);
                DirectoryFieldDb.update(directoryFieldID, directoryID, name, fieldType, listRole, searchRole);
                // Leaving edit mode before the reload makes the grid render the saved row as plain
                // text again.
                directoryFieldsGrid.EditItemIndex = -1;
                loadDirectoryFields();
            } catch (Exception ex) {
                Configuration.logger.LogError(ex);
                errorMessage.Text = "Error: " + ex.Message;
            }
        }

        protected void directoryFieldGrid_OnCancel(Object sender, DataGridCommandEventArgs e) {
            try {
                directoryFieldsGrid.EditItemIndex = -1;
                loadDirectoryFields();
            } catch (Exception ex) {
                Configuration.logger.LogError(ex);
                errorMessage.Text = "Error: " + ex.Message;
            }
        }

        protected void directoryFieldGrid_OnEdit(object sender, DataGridCommandEventArgs e) {
            try {
                // Rebinding is needed for the chosen row to render its edit controls.
                directoryFieldsGrid.EditItemIndex = e.Item.ItemIndex;
                loadDirectoryFields();
            } catch (Exception ex) {
                Configuration.logger.LogError(ex);
                errorMessage.Text = "Error: " + ex.Message;
            }
        }

        protected void loadDirectoryFields() {
            // Paging stays off so every field shows on one page, and an item's index equals its
            // position in DataKeys.
            directoryFieldsGrid.AllowPaging = false;
            DirectoryFieldDs.DirectoryFieldDataTable fields = DirectoryFieldDb.getDirectoryFields(new SqlParameter("@directoryID", directoryID));
            directoryFieldsGrid.DataSource = fields.DefaultView;
            directoryFieldsGrid.DataBind();
            // errors
            int phoneRoleCount = 0;
            int entryNameRoleCount = 0;
            int searchFieldCount = 0;
            // List roles 2 to 6 are the five phone number roles from getDirectoryListRoles, and 1
            // is the entry name. Any nonzero search role counts as a search column. Role 7, email,
            // counts toward none of them. For fields with list roles 1, 2 and 0 and all search
            // roles 0, only the search warning is added.
            for (int i = 0; i < fields.Count; i++) {
                if (fields[i].directoryListRole >= 2 && fields[i].directoryListRole <= 6) {
                    phoneRoleCount++;
                }
                if (fields[i].directoryListRole == 1) {
                    entryNameRoleCount++;
                }
                if (fields[i].searchFieldRole != 0) {
                    searchFieldCount++;
                }
            }
            if (phoneRoleCount == 0) {
                // Warnings are appended rather than replaced, so all that apply show together.
                // Page_Load empties the label at the start of each request.
                directoryFieldsGridError.Text += "Warning: You must define a phone number column.<br>";
            }
            if (entryNameRoleCount == 0) {
                directoryFieldsGridError.Text += "Warning: You must define a directory entry column.<br>";
            }
            if (searchFieldCount == 0) {
                directoryFieldsGridError.Text += "Warning: A search column would be helpful.<br>";
            }
        }

        /// <summary>
        /// The labels are indexed by value, so labeledInts[i] carries the value i. The counts in
        /// loadDirectoryFields depend on these numbers.
        /// </summary>
        protected LabeledInt[] getDirectoryListRoles() {
            LabeledInt[] labeledInts = new LabeledInt[8];
            labeledInts[0] = new LabeledInt("None", 0);
            labeledInts[1] = new LabeledInt("Entry Name", 1);
            labeledInts[2] = new LabeledInt("Primary Phone Number", 2);
            labeledInts[3] = new LabeledInt("Phone Number 2", 3);
            labeledInts[4] = new LabeledInt("Phone Number 3", 4);
            labeledInts[5] = new LabeledInt("Phone Number 4", 5);
            labeledInts[6] = new LabeledInt("Phone Number 5", 6);
            labeledInts[7] = new LabeledInt("Email Address", 7);
            return labeledInts;
        }

        /// <summary>
        /// Search roles run from 0, meaning unused, to 3. Every role above 0 counts as a search
        /// column.
        /// </summary>
        protected LabeledInt[] getSearchFieldRoles() {
            LabeledInt[] labeledInts = new LabeledInt[4];
            labeledInts[0] = new LabeledInt("Not used as search field", 0);
            labeledInts[1] = new LabeledInt("Use as Search Field 1", 1);
            labeledInts[2] = new LabeledInt("Use as Search Field 2", 2);
            labeledInts[3] = new LabeledInt("Use as Search Field 3", 3);
            return labeledInts;
        }

        /// <summary>
        /// Field type values are 0 for text and 1 for number. The update handler stores the
        /// selected value as an int.
        /// </summary>
        protected LabeledInt[] getFieldTypes() {
            LabeledInt[] labeledInts = new LabeledInt[2];
            labeledInts[0] = new LabeledInt("Text", 0);
            labeledInts[1] = new LabeledInt("Number", 1);
            return labeledInts;
        }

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
        }
        #endregion
    }
}
