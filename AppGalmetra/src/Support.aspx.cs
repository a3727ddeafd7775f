/*
 * Code-behind for a support page whose load and initialization do nothing beyond the normal page
 * lifecycle. Its only member of its own returns the master page already cast to
 * App_GalmetraMaster.
 */
using System;
using System.Security.Cryptography;
using System.Web;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web.UI;
using System.Web.SessionState;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using System.Web.Security;


namespace App_Galmetra
{
	/// <summary>
	/// Summary description for Support.
	/// </summary>
	public class Support : System.Web.UI.Page {
        /// <summary>
        /// Nothing runs on load, so the page shows only what its markup renders.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e) {

        }

        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e) {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
        }
        #endregion

        /// <summary>
        /// Hides Page.Master with a typed version so callers can use App_GalmetraMaster members
        /// without casting. The cast returns null when there is no master and throws
        /// InvalidCastException when the master is a different type.
        /// </summary>
        public new App_GalmetraMaster Master {
            get { return (App_GalmetraMaster)base.Master; }
        }
	}

}
