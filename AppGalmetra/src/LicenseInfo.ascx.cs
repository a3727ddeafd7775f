/*
 * Shows the application's license parameters in a grid together with the configured phone count. A
 * missing license or a failed license check is reported in red. All of this runs only on the
 * page's first request, not on postbacks.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Globalization;
using ComponentArt.Web.UI;
using Shared.Licensing;

namespace App_Galmetra
{
    public class LicenseInfo : System.Web.UI.UserControl {
        protected ComponentArt.Web.UI.Grid Grid1;
        protected ComponentArt.Web.UI.ClientTemplate keyTemplate;
        protected ComponentArt.Web.UI.ClientTemplate valueTemplate;
        protected System.Web.UI.WebControls.Label currentPhonesLabel;
        protected System.Web.UI.WebControls.Label currentPhones;
        protected System.Web.UI.WebControls.Label licenseErrorText;
        protected LicenseUpload LicenseUpload;

        protected void Page_Load(object sender, EventArgs e) {
            if (!Page.IsPostBack) {
                // set licensing fields if key exists
                License license = ApplicationLicenses.getLicenseFromPath(Configuration.path, "App-Galmetra");
                // A missing license still leads to an empty grid and the phone count being shown.
                // The license check below may replace this message with its own.
                if (license == null) {
                    licenseErrorText.Text = "The license file was not found.";
                    licenseErrorText.Style["Color"] = "Red";
                }
                DataTable licenseTable = new DataTable();
                licenseTable.Columns.Add("label");
                licenseTable.Columns.Add("value");
                if (license != null) {
                    for(int i = 0; i < license.xmlParameters.count; i++) {
                        XMLParameter param = license.xmlParameters[i];
                        // The four date parameters are read with US date rules and rewritten as
                        // long dates in the current culture. The new text replaces the value on
                        // the license object itself, not only in the grid.
                        if (param.name == "date" || param.name == "maintenanceStartDate" || param.name == "maintenanceEndDate" || param.name == "expirationDate") {

                            param.value = DateTime.Parse(param.value, new CultureInfo("en-US").DateTimeFormat).ToLongDateString();
                        }
                        DataRow dr = licenseTable.NewRow();
                        dr["label"] = param.label;
                        dr["value"] = param.value;
                        licenseTable.Rows.Add(dr);
                    }
                }
                Grid1.DataSource = licenseTable;
                Grid1.DataBind();
                currentPhones.Text = Configuration.numberOfPhones.ToString();
                // verify max-phones
                try {
                    // Any exception from the license check, which is called with true, becomes the
                    // error text instead of stopping the page.
                    Utils.checkApplicationLicense(true);
                } catch (Exception ex) {
                    licenseErrorText.Text = ex.Message;
                    licenseErrorText.Style["Color"] = "Red";
                }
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
        }
        #endregion
    }
}
