/*
 * Edits which sites belong to one directory, using a small list selector whose added and removed
 * ids are written straight to the directory-site map. Setting directoryID stores the id in
 * ViewState and reloads the selector, so it must be set before the lists are shown or changed.
 * Each add or remove event carries the ids moved in that click, with one insert or delete call per
 * id. Errors are logged and shown in errorMessage, which Page_Load clears on every request.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Shared;
using App_Galmetra.DataModel;

namespace App_Galmetra
{
    public class DirectoryEditor : System.Web.UI.UserControl {
        protected ListSelectorSmall siteSelector;
        protected System.Web.UI.WebControls.Panel directoryPanel;
        protected System.Web.UI.WebControls.Label errorMessage;

        /// <summary>
        /// Returns -1 while ViewState holds no id. Setting it triggers a reload, and a failed
        /// reload still leaves the new id stored.
        /// </summary>
        public int directoryID {
            get {
                return Converter.intValue(ViewState["directoryID"], -1);
            } set {
                try {
                    ViewState["directoryID"] = value;
                    loadDirectorySites();
                } catch (Exception e) {
                    Configuration.logger.LogError(e);
                    errorMessage.Text = "Error: " + e.Message;
                }
            }
        }

        protected void Page_Load(object sender, EventArgs e) {
            errorMessage.Text = "";
            // The caption follows the configured site type: any type other than calling search
            // spaces is captioned as device pools.
            if (Configuration.siteType == SITE_TYPE.CALLING_SEARCH_SPACE) {
                siteSelector.caption = "Calling Search Spaces";
            } else {
                siteSelector.caption = "Device Pools";
            }
        }

        public override bool Visible { get { return base.Visible; } set { base.Visible = value; directoryPanel.Visible = value; } }

        /// <summary>
        /// Each id must parse as a Guid. A bad id throws, and ids inserted before it in the same
        /// click stay inserted.
        /// </summary>
        private void siteSelector_addClick(string[] ids) {
            try {
                foreach(string id in ids) {
                    DirectorySiteMapDb.insert(directoryID, new Guid(id));
                }
            } catch (Exception ex) {
                Configuration.logger.LogError(ex);
                errorMessage.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Deletes follow the same rule: a failure stops the loop but keeps the deletions already
        /// made.
        /// </summary>
        private void siteSelector_removeClick(string[] ids) {
            try {
                foreach(string id in ids) {
                    DirectorySiteMapDb.delete(directoryID, new Guid(id));
                }
            } catch (Exception ex) {
                Configuration.logger.LogError(ex);
                errorMessage.Text = "Error: " + ex.Message;
            }
        }

        protected void loadDirectorySites() {
            // Outside device-pool mode the choices come from the database map. In device-pool mode
            // the selector gets a single hand-built row instead.
            if (Configuration.siteType != SITE_TYPE.DEVICE_POOLS) {
                DataTable sels = DirectorySiteMapDb.getDirectorySites(directoryID);
                siteSelector.loadData(sels, "pkid", "{name} / {label}", "label asc, name asc", false);
            } else {
                // The hand-built table uses the same column names as the id column, text template
                // and sort strings passed to loadData.
                DataTable sels = new DataTable("Sites");
                sels.Columns.Add("pkid");
                sels.Columns.Add("name");
                sels.Columns.Add("label");
                sels.Columns.Add("isSelected");
                DataRow dr = sels.NewRow();
                dr["pkid"] = System.Data.SqlTypes.SqlGuid.Null.ToString();
                dr["name"] = "All Phones";
                dr["label"] = "All Phones";
                dr["isSelected"] = "1";
                sels.Rows.Add(dr);
                siteSelector.loadData(sels, "pkid", "{name} / {label}", "label asc, name asc", false);
            }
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
            this.siteSelector.itemAdded += new collectionChange(this.siteSelector_addClick);
            this.siteSelector.itemRemoved += new collectionChange(this.siteSelector_removeClick);
        }
        #endregion
    }
}
