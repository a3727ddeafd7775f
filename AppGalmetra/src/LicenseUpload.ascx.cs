using System;
using Shared;
using Shared.Licensing;

namespace App_Galmetra
{
    /// <summary>
    /// User control for uploading a license file into the application root.
    /// </summary>
    public class LicenseUpload : System.Web.UI.UserControl {
        protected ComponentArt.Web.UI.Upload Upload2;
        protected ComponentArt.Web.UI.ClientTemplate FileInputTemplate;
        protected ComponentArt.Web.UI.ClientTemplate ProgressTemplate;
        protected ComponentArt.Web.UI.ClientTemplate CompletedTemplate;
        protected ComponentArt.Web.UI.Dialog UploadDialog1;
        protected ComponentArt.Web.UI.ClientTemplate UploadContent;

        protected void Page_Load(object sender, EventArgs e) {
            // Temporary and final files both go to the site root, where the license is read from.
            Upload2.TempFileFolder = Server.MapPath("~/");
            Upload2.DestinationFolder = Server.MapPath("~/");
            // Only files with the "license" extension are accepted.
            Upload2.AllowedFileExtensions = "license";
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
