/*
 * Web page for creating, renaming and deleting a tenant's directories and for showing the three
 * directory editor controls for the selected one. On the first request Page_Load checks the
 * server, login and license, then loadTenants fills the tenant list. That cascades through
 * tenantListChanged and refreshDirectoryList into directoryListChanged, the path that rebuilds
 * directoryList and hands the selected directory's ID to the editors. The save and delete handlers
 * reuse this path after changing the database.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using App_Galmetra.DataModel;

namespace App_Galmetra {
    public class CustomDirectories : System.Web.UI.Page {
        // User controls
        protected DirectoryEditor directoryEditor;
        protected DirectoryEditorFields directoryEditorFields;
        /// <summary>
        /// Public, unlike the other editor controls; Page_Load reads its Grid2.IsCallback so that
        /// grid callbacks skip the first-load setup.
        /// </summary>
        public DirectoryEditorData directoryEditorData;

        /// <summary>
        /// Value of the placeholder item appended last to directoryList; handlers compare against
        /// it before calling int.Parse, which would throw on this text.
        /// </summary>
        protected const string ITEM_NEW = "NEW";

        protected System.Web.UI.UpdatePanel UpdatePanelBroadcaster;
        protected System.Web.UI.WebControls.Label errorMessage;
        protected System.Web.UI.WebControls.Panel tenantPanel;
        protected System.Web.UI.WebControls.DropDownList tenantList;
        protected System.Web.UI.WebControls.DropDownList directoryList;
        protected System.Web.UI.WebControls.Button saveDirectory;
        protected System.Web.UI.WebControls.Button deleteDirectory;
        protected System.Web.UI.WebControls.TextBox directoryName;
        protected System.Web.UI.WebControls.Label noTenantMessage;

        protected void Page_Load(Object sender, EventArgs e) {
            errorMessage.Text = "";
            noTenantMessage.Visible = false;
            // Setup runs only when the request is neither a postback nor a callback from
            // directoryEditorData's grid, so those requests do not reload the tenant list.
            if (!IsPostBack && !directoryEditorData.Grid2.IsCallback) {
                Login.redirectIfWrongServer();
                Login.loginIfNoCurrentUser();
                try {
                    // An activation error only shows its message and tenants still load; any other
                    // failure, including one from loadTenants, is logged and shown.
                    try {
                        Utils.checkApplicationLicense(true);
                    } catch (ActivationRequiredException err) {
                        errorMessage.Text = err.Message;
                    }
                    loadTenants();
                } catch (Exception err) {
                    Configuration.logger.LogError(err);
                    errorMessage.Text = "Error: " + err.Message;
                }
            }
        }

        protected void tenantListChanged(Object sender, EventArgs e) {
            try {
                // -1 matches no directory ID, so no item is marked, and the dropdown falls back to
                // its first entry: the first directory or, if there are none, New Directory.
                refreshDirectoryList(-1);
            } catch (Exception err) {
                Configuration.logger.LogError(err);
                errorMessage.Text = "Error: " + err.Message;
            }
        }

        protected void directoryListChanged(Object sender, EventArgs e) {
            try {
                if(directoryList.SelectedValue == ITEM_NEW) {
                    // Add mode clears the name box and hides the editors, since there is no
                    // directory ID to give them.
                    directoryName.Text = "";
                    directoryEditor.Visible = false;
                    directoryEditorFields.Visible = false;
                    directoryEditorData.Visible = false;
                } else {
                    directoryName.Text = directoryList.SelectedItem.Text;
                    directoryEditor.Visible = true;
                    directoryEditorFields.Visible = true;
                    directoryEditorData.Visible = true;
                    directoryEditor.directoryID = int.Parse(directoryList.SelectedValue);
                    directoryEditorFields.directoryID = int.Parse(directoryList.SelectedValue);
                    directoryEditorData.directoryID = int.Parse(directoryList.SelectedValue);
                }
            } catch (Exception err) {
                Configuration.logger.LogError(err);
                errorMessage.Text = "Error: " + err.Message;
            }
        }

        protected void deleteDirectoryClick(Object sender, EventArgs e) {
            try {
                // SelectedIndex -1 means an empty list; New Directory is excluded because its
                // value is not an ID.
                if(directoryList.SelectedIndex != -1 && directoryList.SelectedValue != ITEM_NEW) {
                    DirectoryDb.delete(int.Parse(directoryList.SelectedValue));
                    refreshDirectoryList(-1);
                }
            } catch (Exception err) {
                Configuration.logger.LogError(err);
                errorMessage.Text = "Error: " + err.Message;
            }
        }

        protected void saveDirectoryClick(Object sender, EventArgs e) {
            try {
                if(directoryList.SelectedValue == ITEM_NEW) {
                    // In both modes an empty name makes the click do nothing and shows no message.
                    if(directoryName.Text != "") {
                        // The returned ID is passed on so that the rebuilt list selects the new
                        // directory.
                        int directoryID = DirectoryDb.add(directoryName.Text,int.Parse(tenantList.SelectedValue));
                        refreshDirectoryList(directoryID);
                    }
                } else {
                    if(directoryList.SelectedIndex != -1 && directoryName.Text != "") {
                        int oldSelectedDirectoryID = int.Parse(directoryList.SelectedValue);
                        DirectoryDb.rename(oldSelectedDirectoryID,directoryName.Text);
                        refreshDirectoryList(oldSelectedDirectoryID);
                    }
                }
            } catch (Exception err) {
                Configuration.logger.LogError(err);
                errorMessage.Text = "Error: " + err.Message;
            }
        }

        private void loadTenants() {
            TenantDs.TenantDataTable tenantDataTable = TenantDb.getTenants();

            // Sites without tenants get one disabled item with value 0, which later becomes the
            // tenantFk filter.
            if(Configuration.siteType == SITE_TYPE.NO_TENANT) {
                // Set enterprise as the only tenant
                tenantList.Items.Add(new System.Web.UI.WebControls.ListItem("NA - No Tenants","0"));
                tenantList.Enabled = false;
            } else {
                tenantList.DataValueField = "id";
                tenantList.DataTextField = "name";
                tenantList.DataSource = tenantDataTable;
                tenantList.DataBind();

                if(Login.currentUser.userName != Configuration.cmNtAdminUser) {
                    try {
                        // Non-Tenant Admin user, limited to user's own tenant
                        tenantList.SelectedValue = Login.currentUser.tenantID.ToString();
                        tenantList.Enabled = false;
                    } catch (Exception err) {
                        Configuration.logger.LogError(err);
                        errorMessage.Text = "There is no tenant associated with this user";
                        tenantList.DataSource = null;
                        tenantList.DataBind();
                        tenantList.Items.Clear();
                    }
                } else {
                    tenantList.Enabled = true;
                }
            }            
            // Called directly so that the first load builds the directory list; the handler
            // ignores sender and e.
            tenantListChanged(null, null);
        }

        /// <summary>
        /// Marks the item whose ID equals defaultDirectory; for example, after directory 12 is
        /// saved, the item with value "12" is selected before directoryListChanged applies the
        /// selection to the editors.
        /// </summary>
        private void refreshDirectoryList(int defaultDirectory) {
            if(tenantList.SelectedIndex != -1) {
                int tenantID = int.Parse(tenantList.SelectedValue);

                SqlParameter[] filtersDirectory = new SqlParameter[] {
                    new SqlParameter("@tenantFk",tenantID)
                };
                DirectoryDs.DirectoryDataTable directoryDataTable = DirectoryDb.getDirectories(filtersDirectory);

                if(directoryDataTable == null) {
                    directoryEditor.Visible = false;
                    directoryEditorFields.Visible = false;
                    directoryEditorData.Visible = false;
                } else {
                    directoryList.Items.Clear();

                    for(int i = 0;i < directoryDataTable.Count;i++) {
                        System.Web.UI.WebControls.ListItem item = new System.Web.UI.WebControls.ListItem(directoryDataTable[i].name,directoryDataTable[i].id.ToString());
                        if(directoryDataTable[i].id == defaultDirectory) {
                            item.Selected = true;
                        }
                        directoryList.Items.Add(item);
                    }
                    directoryEditor.Visible = true ;
                    directoryEditorFields.Visible = true;
                    directoryEditorData.Visible = true;
                }
            }
            // Appended after the loop and outside the tenant check, so New Directory is always the
            // last item, even when no tenant is selected.
            directoryList.Items.Add(new System.Web.UI.WebControls.ListItem("New Directory",ITEM_NEW));
               directoryListChanged(null, null);
        }


            
        protected override void OnInit(EventArgs e) {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent() {

       
        }


        /// <summary>
        /// Typed access to the master page; the cast throws if the page uses a different master.
        /// </summary>
        public App_GalmetraMaster Master {
            get {
                return ((App_GalmetraMaster)(base.Master));
            }
        }    
    }
}
