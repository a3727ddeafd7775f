/*
 * Shows the value names and values stored under one local-machine registry key in a grid, masking
 * values whose names are on a hide list. The constructor picks a default key path, and the hide
 * list starts with two names. init can replace both, so it must run before Page_Load to take
 * effect. Page_Load builds the rows only when a user is logged in, and getFieldValue reads each
 * value through the key field that Page_Load opened.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ComponentArt.Web.UI;
using Microsoft.Win32;
using Registry = Microsoft.Win32.Registry;
using Shared;

namespace App_Galmetra
{
    public class DisplayRegistryKey : System.Web.UI.UserControl {
        protected System.Web.UI.WebControls.DataList registryValueList;
        protected string registryKey_;
        protected RegistryKey key;
        protected ComponentArt.Web.UI.Grid Grid1;
        protected ComponentArt.Web.UI.ClientTemplate keyTemplate;
        protected ComponentArt.Web.UI.ClientTemplate valueTemplate;
        private string[] fieldsToHide_ = new String[]{ "cmNTAdminPassword", "cmAdminPassword" };

        public DisplayRegistryKey() {
            // When Win32Utility.isWow6432 returns true, the default path runs through the
            // Wow6432Node subkey.
            if (Win32Utility.isWow6432()) {
                registryKey_ = "SOFTWARE\\Wow6432Node\\MeldaLor\\App-Galmetra";
            } else {
                registryKey_ = "SOFTWARE\\MeldaLor\\App-Galmetra";
            }
        }

        /// <summary>
        /// Replaces the hide list outright. Calling it with only a key path leaves an empty list,
        /// so no value is masked; an explicit null list is handled in getFieldValue.
        /// </summary>
        public void init(string registryKey, params string[] fieldsToHide) {
            fieldsToHide_ = fieldsToHide;
            registryKey_ = registryKey;
        }

        private void Page_Load(object sender, EventArgs e) {
            // The path is null only when init was called with null, since the constructor always
            // sets one.
            if (registryKey_ == null) {
                throw new Exception("Please specify the registry key as an attribute");
            }
            DataTable registryTable = new DataTable();
            registryTable.Columns.Add("key");
            registryTable.Columns.Add("value");
            if(Login.currentUser != null) {
                // The key is opened read-only; CreateSubKey, which needs write access, makes it
                // only when it does not exist.
                key = Registry.LocalMachine.OpenSubKey(registryKey_) ?? Registry.LocalMachine.CreateSubKey(registryKey_);
                string[] registryValueNames = key.GetValueNames();
                for (int i = 0; i < registryValueNames.Count(); i++) {
                    DataRow dr = registryTable.NewRow();
                    dr["key"] = registryValueNames[i];
                    dr["value"] = getFieldValue(registryValueNames[i]);
                    registryTable.Rows.Add(dr);
                }
                key.Close();
            } else {
                // Without a logged-in user the registry is not read, and the grid shows one
                // placeholder row.
                DataRow dr = registryTable.NewRow();
                dr["key"] = "Login as administrator to view this table";
                dr["value"] = "Login as administrator to view this table";
                registryTable.Rows.Add(dr);
            }
            Grid1.DataSource = registryTable;
            Grid1.DataBind();
            DataBind();
        }

        protected string getFieldValue(string fieldName) {
            // Falls back to creating or opening the key when called before Page_Load has opened
            // one.
            key = key ?? Registry.LocalMachine.CreateSubKey(registryKey_);
            bool isRestitristed = false;
            if(fieldsToHide_ != null) {
                for (int i = 0; i < fieldsToHide_.Length; i++) {
                    // Both names are lowercased before comparing, so a hide entry matches in any
                    // case.
                    if (fieldsToHide_[i].ToLower() == fieldName.ToLower()) {
                        isRestitristed = true;
                        break;
                    }
                }
            }
            if (isRestitristed) {
                return "*****";
            } else {
                // GetValue returns the stored value in its own type, and ToString gives its text
                // form for the grid.
                return key.GetValue(fieldName).ToString();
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
            this.Load += new global::System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
