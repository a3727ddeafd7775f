/*
 * A settings page for the admin account. On the first GET it copies application-wide values from
 * Configuration into form controls. On postback, each save handler writes one group of those
 * controls back to Configuration. Two ComponentArt grids list CUCM site details (Grid1) and data
 * sources (Grid2); InitializeComponent wires each grid to handlers that rebuild its DataView on
 * demand and record paging, sort and filter changes before it rebinds. Other handlers refresh
 * directory data, store a new admin password hash, and keep the three site-code checkboxes from
 * being checked together.
 */
using System;
using System.Data;
using System.Configuration;
using System.Security.Cryptography;
using System.Web;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web.UI;
using System.Web.SessionState;
using ComponentArt.Web.UI;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using App_Galmetra.DataModel;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using System.Web.Security;


namespace App_Galmetra
{
    /// <summary>
    /// Per request, OnInit attaches the grid handlers, Page_Load checks access and fills controls
    /// on first load, and then whichever button or checkbox handler the postback targets runs
    /// against the posted control values.
    /// </summary>
    public class Services : System.Web.UI.Page 
	{
        #region Controls
        protected System.Web.UI.WebControls.ListBox customDirSoftKeyOrder;
        protected System.Web.UI.WebControls.Button moveUp;
        protected System.Web.UI.WebControls.Button moveDown;
        protected global::ComponentArt.Web.UI.Grid Grid1;
        protected global::ComponentArt.Web.UI.Grid Grid2;
        /// <summary>
        /// Only one of siteCodeFilterPanel and searchKeyPanel stays visible; Page_Load hides the
        /// other according to Configuration.dataSourceType.
        /// </summary>
        protected Panel siteCodeFilterPanel;
        protected Panel searchKeyPanel;
        /// <summary>
        /// Set on first load to show Configuration.filterColumn in parentheses.
        /// </summary>
        protected Label filterColumnLabel;
        #endregion
        #region Event Handlers
        #region event handlers
        /// <summary>
        /// Rebinds Grid1, so the DataSource supplied by OnNeedDataSource and the page index, Sort
        /// and Filter recorded by the handlers below take effect together.
        /// </summary>
        public void OnNeedRebind(object sender, System.EventArgs oArgs) 
		{
		   Grid1.DataBind();
		}
      
		/// <summary>
		/// Grid1's data is not kept here between requests, so each time the grid asks for it a new
		/// DataView is built over a fresh CUCMSiteDetailsDb.get() result.
		/// </summary>
		public void OnNeedDataSource(object sender, System.EventArgs oArgs) 
	    {
            CUCMSiteDetailsDs.CUCMSiteDetailsDataTable t;

            t = CUCMSiteDetailsDb.get();

            // An empty row filter keeps every row, and rows are sorted by clusterNumber.
            // OriginalRows shows the original version of each row, including rows marked deleted,
            // but omits rows added since the table's last AcceptChanges.
            DataView dv = new DataView(t, "", "clusterNumber", DataViewRowState.OriginalRows);
            Grid1.DataSource = dv;
            
               
              
           }
    
        /// <summary>
        /// Only stores the requested page; the visible rows change when the grid rebinds.
        /// </summary>
        public void OnPageChanged(object sender, ComponentArt.Web.UI.GridPageIndexChangedEventArgs oArgs) 
            
        {
            Grid1.CurrentPageIndex = oArgs.NewIndex;
           
        }

        /// <summary>
        /// The sort expression comes from the grid's own sort command and is applied as given, with
        /// no check against known columns.
        /// </summary>
        public void OnSort(object sender, ComponentArt.Web.UI.GridSortCommandEventArgs oArgs) 
        {
            Grid1.Sort = oArgs.SortExpression;   
            
        }

        /// <summary>
        /// Stores the grid-built filter expression; it is applied to the rows at the next bind.
        /// </summary>
        public void OnFilter(object sender, ComponentArt.Web.UI.GridFilterCommandEventArgs oArgs) 
        {
            Grid1.Filter = oArgs.FilterExpression;

        }

        #endregion

        #region event handlers
        /// <summary>
        /// Grid2 counterpart of OnNeedRebind, wired in InitializeComponent.
        /// </summary>
        public void OnNeedRebind2(object sender, System.EventArgs oArgs)
        {
            Grid2.DataBind();
        }

        /// <summary>
        /// Same pattern as OnNeedDataSource, but for the data sources table.
        /// </summary>
        public void OnNeedDataSource2(object sender, System.EventArgs oArgs)
        {
            App_Galmetra.DataModel.DataSourcesDs.DataSourcesDataTable t;

            t = DataSourcesDb.get();

            // Rows are ordered by dataSource_guid, using the same empty filter and OriginalRows
            // state as Grid1.
            DataView dv = new DataView(t, "", "dataSource_guid", DataViewRowState.OriginalRows);
            Grid2.DataSource = dv;



        }

        /// <summary>
        /// Records Grid2's new page index for the next rebind.
        /// </summary>
        public void OnPageChanged2(object sender, ComponentArt.Web.UI.GridPageIndexChangedEventArgs oArgs)
        {
            Grid2.CurrentPageIndex = oArgs.NewIndex;

        }

        /// <summary>
        /// Applies Grid2's sort expression unchanged.
        /// </summary>
        public void OnSort2(object sender, ComponentArt.Web.UI.GridSortCommandEventArgs oArgs)
        {
            Grid2.Sort = oArgs.SortExpression;

        }

        /// <summary>
        /// Applies Grid2's filter expression unchanged.
        /// </summary>
        public void OnFilter2(object sender, ComponentArt.Web.UI.GridFilterCommandEventArgs oArgs)
        {
            Grid2.Filter = oArgs.FilterExpression;

        }

        #endregion

        #endregion
        #region Web Form Designer generated code
        /// <summary>
        /// The handlers are attached during Init, so they are in place before Load and before any
        /// grid event in this request is raised.
        /// </summary>
        protected override void OnInit(EventArgs e)
		{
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
		private void InitializeComponent()
		{    
            this.Grid1.NeedRebind += new ComponentArt.Web.UI.Grid.NeedRebindEventHandler(this.OnNeedRebind);
            this.Grid1.NeedDataSource += new ComponentArt.Web.UI.Grid.NeedDataSourceEventHandler(this.OnNeedDataSource);
            this.Grid1.PageIndexChanged += new ComponentArt.Web.UI.Grid.PageIndexChangedEventHandler(this.OnPageChanged);
            this.Grid1.SortCommand += new ComponentArt.Web.UI.Grid.SortCommandEventHandler(this.OnSort);
            this.Grid1.FilterCommand += new ComponentArt.Web.UI.Grid.FilterCommandEventHandler(this.OnFilter);

            this.Grid2.NeedRebind += new ComponentArt.Web.UI.Grid.NeedRebindEventHandler(this.OnNeedRebind2);
            this.Grid2.NeedDataSource += new ComponentArt.Web.UI.Grid.NeedDataSourceEventHandler(this.OnNeedDataSource2);
            this.Grid2.PageIndexChanged += new ComponentArt.Web.UI.Grid.PageIndexChangedEventHandler(this.OnPageChanged2);
            this.Grid2.SortCommand += new ComponentArt.Web.UI.Grid.SortCommandEventHandler(this.OnSort2);
            this.Grid2.FilterCommand += new ComponentArt.Web.UI.Grid.FilterCommandEventHandler(this.OnFilter2);
        }
        #endregion
        private const String DIAL = "1";
        private const String OTHER_NUMBERS = "2";
        private const String NEXT = "3";
        private const String PREV = "4";
        private const String EXIT = "5";
        #region Controls
        /// <summary>
        /// These controls are bound from the page markup. Each settings control is filled in
        /// Page_Load and read back by exactly one save handler, so a new setting needs entries in
        /// both places.
        /// </summary>
        protected System.Web.UI.UpdatePanel UpdatePanelBroadcaster;
        protected global::ComponentArt.Web.UI.TabStrip Tabs;
        protected global::ComponentArt.Web.UI.MultiPage BroadcasterTabStrip;
        protected global::ComponentArt.Web.UI.PageView Settings;
        protected Panel firstNumPanel;
        protected TextBox officeLabel;
        protected TextBox officePrefix;
        protected CheckBox useCrossClusterPrefixing1CheckBox;
        protected TextBox numDigits1TextBox;
        protected TextBox mobileLabel;
        protected TextBox mobilePrefix;
        protected CheckBox useCrossClusterPrefixing2CheckBox;
        protected TextBox numDigits2TextBox;
        protected TextBox otherLabel;
        protected TextBox otherPrefix;
        protected CheckBox useCrossClusterPrefixing3CheckBox;
        protected TextBox numDigits3TextBox;
        protected RoundedCornersExtender RoundedCornersExtender3;
        protected TextBox plusReplacement;
        protected CheckBox predictiveCheckBox;
        protected CheckBox modeToggleCheckBox;
        protected CheckBox showDetailsCheckBox;
        protected CheckBox showLocationCheckBox;
        protected CheckBox showSiteSearchCheckBox;
        protected CheckBox showSiteMenuItem;
        protected CheckBox importInactiveUsers;
        protected CheckBox localCheckBox;
        protected CheckBox countryCheckBox;
        protected Label localMenuLabel;
        protected CheckBox localMenuCheckBox;
        protected Label countryMenuLabel;
        protected CheckBox countryMenuCheckBox;
        protected RoundedCornersExtender RoundedCornersExtender5;
        protected CheckBox ouCheckBox;
        protected CheckBox dcCheckBox;
        protected CheckBox cnCheckBox;
        protected RoundedCornersExtender RoundedCornersExtender4;
        protected HtmlAnchor saveButton;
        protected HtmlImage save;
        protected HtmlAnchor refreshPhonesButton;
        protected HtmlImage refreshPhones;
        protected global::ComponentArt.Web.UI.PageView SoftKeysPageView;
        protected TextBox predictSoftKeyText;
        protected TextBox nonPredictSoftKeyText;
        protected TextBox siteSearchSoftKeyText;
        protected TextBox localSearchSoftKeyText;
        protected TextBox countrySearchSoftKeyText;
        protected TextBox submitSoftKeyText;
        protected TextBox detailsSoftKeyText;
        protected TextBox siteSearchMenuItemText;
        protected HtmlAnchor saveSoftKeysButton;
        protected HtmlImage saveSoftKeys;
        protected global::ComponentArt.Web.UI.PageView Browser;
        protected CheckBox telephoneNumberCheckBox;
        protected CheckBox cityCheckBox;
        protected CheckBox ipPhoneCheckBox;
        protected CheckBox stCheckBox;
        protected CheckBox mobileCheckBox;
        protected CheckBox titleCheckBox;
        protected CheckBox homePhoneCheckBox;
        protected CheckBox mailCheckBox;
        protected CheckBox facsimileTelephoneNumberCheckBox;
        protected CheckBox wWWHomePageCheckBox;
        protected CheckBox companyCheckBox;
        protected CheckBox physicalDeliveryOfficeNameCheckBox;
        protected CheckBox departmentCheckBox;
        protected CheckBox streetAddressCheckBox;
        protected CheckBox getImagesFromLdapCheckBox;
        protected HtmlAnchor save2Button;
        protected HtmlImage save2;
        protected PageView CUCMSites;
        protected ClientTemplate LoadingFeedbackTemplate;
        protected PageView LDAPSources;
        protected ClientTemplate ClientTemplate2;
        protected PageView Password;
        protected TextBox newPassword;
        protected TextBox newPassword2;
        protected HtmlAnchor updateTextButton;
        protected HtmlImage updateText;
        protected PageView Email;
        protected TextBox smtpServerTextBox;
        protected TextBox fromAddressTextBox;
        protected HtmlAnchor applyChangesButton;
        protected HtmlImage applyChanges;
        protected PageView Logging;
        protected TracingLevel serviceLogLevel;
        protected System.Web.UI.WebControls.HyperLink loginUrl;
        /// <summary>
        /// Page_Load clears this at the start of every request, so a message only appears on the
        /// response of the request that set it.
        /// </summary>
        protected Label errorMessage;
        protected UpdatePanelAnimationExtender upae;
        #endregion
        /// <summary>
        /// The order matters: the server and login checks run first, then the admin-only gate, and
        /// controls are filled only on the first GET.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Resets any message carried over in view state from an earlier postback.
            errorMessage.Text = "";

            // The admin comparison below reads Login.currentUser, so these two calls must come
            // first.
            Login.redirectIfWrongServer();
            Login.loginIfNoCurrentUser();

            // Only the account named in Configuration.cmNtAdminUser may use this page. Anyone else
            // is sent to Login.aspx with the current URL as ReturnUrl, URL-encoded so its own
            // query string stays intact.
            if (Login.currentUser.userName != Configuration.cmNtAdminUser)
            {
                Response.Redirect(Shared.Web.Configuration.getBaseUrl() + "Login.aspx?ReturnUrl=" + HttpUtility.UrlEncode(HttpContext.Current.Request.Url.ToString()));
                // Response.Redirect(url) ends the request by default; the return also stops the
                // rest of Page_Load if it does not.
                return;
            }

            // Controls are filled from Configuration only on the first GET. On postback they keep
            // the values the user posted, which the click handlers then read. Filling them on
            // every request would overwrite those edits before the handler runs.
            if (!IsPostBack)
            {

                // A license failure is shown in errorMessage but does not stop the settings from
                // loading. ActivationRequiredException is only displayed, while any other
                // exception is also logged.
                try
                {
                    Utils.checkApplicationLicense(true);
                }
                catch (ActivationRequiredException ex)
                {
                    errorMessage.Text = ex.Message;
                }
                catch (Exception ex)
                {
                    errorMessage.Text = ex.Message;
                    Configuration.logger.LogError(ex);
                }

                plusReplacement.Text = Configuration.plusReplacement;
                officeLabel.Text = Configuration.officePhoneLabel;
                officePrefix.Text = Configuration.officePhoneTransformPattern;
                mobileLabel.Text = Configuration.mobilePhoneLabel;
                mobilePrefix.Text = Configuration.mobilePhoneTransformPattern;
                otherLabel.Text = Configuration.otherPhoneLabel;
                otherPrefix.Text = Configuration.otherPhoneTransformPattern;
                predictiveCheckBox.Checked = Configuration.usePredictiveDirectory;
                localCheckBox.Checked = Configuration.useLocalSoftKey;
                countryCheckBox.Checked = Configuration.useCountrySoftKey;
                showLocationCheckBox.Checked = Configuration.showLocationDetails;
                
                useCrossClusterPrefixing1CheckBox.Checked = Configuration.useCrossClusterPrefixing1;
                useCrossClusterPrefixing2CheckBox.Checked = Configuration.useCrossClusterPrefixing2;
                useCrossClusterPrefixing3CheckBox.Checked = Configuration.useCrossClusterPrefixing3;
 
                ouCheckBox.Checked = Configuration.siteCodeIsOU;
                cnCheckBox.Checked = Configuration.siteCodeIsCN;
                dcCheckBox.Checked = Configuration.siteCodeIsDC;
 
                // The digit counts are ints in Configuration and are shown as text;
                // savePrefixes_Click parses them back.
                numDigits1TextBox.Text = Configuration.reduceDigits1.ToString();
                numDigits2TextBox.Text = Configuration.reduceDigits2.ToString();
                numDigits3TextBox.Text = Configuration.reduceDigits3.ToString();

                smtpServerTextBox.Text = Configuration.smptServer;
                fromAddressTextBox.Text = Configuration.mailerFromAddress;

                modeToggleCheckBox.Checked = Configuration.useNonPredSoftKey;
                showSiteSearchCheckBox.Checked = Configuration.useSiteSearchSoftKey;
                localMenuCheckBox.Checked = Configuration.showLocalMenuItem;
                countryMenuCheckBox.Checked = Configuration.showCountryMenuItem;
                showDetailsCheckBox.Checked = Configuration.showDetailsSoftKey;
                showSiteMenuItem.Checked = Configuration.showSitesMenuItem;

                // The checkbox asks whether to import inactive users, while the setting stores the
                // opposite (add only active ones). For example, onlyAddActiveUsers = true shows an
                // unchecked box. savePrefixes_Click inverts it back the same way.
                importInactiveUsers.Checked = !Configuration.onlyAddActiveUsers;

                predictSoftKeyText.Text = Configuration.predictSoftKeyLabel;
                nonPredictSoftKeyText.Text = Configuration.nonPredictSoftKeyLabel;
                siteSearchSoftKeyText.Text = Configuration.siteSearchSoftKeyLabel;
                localSearchSoftKeyText.Text = Configuration.localSearchSoftKeyLabel;
                countrySearchSoftKeyText.Text = Configuration.countrySearchSoftKeyLabel;
                submitSoftKeyText.Text = Configuration.submitSoftKeyLabel;
                detailsSoftKeyText.Text = Configuration.detailsSoftKeyLabel;
                siteSearchMenuItemText.Text = Configuration.siteSearchMenuItemLabel;


                telephoneNumberCheckBox.Checked = Configuration.showTelephoneNumber;
                ipPhoneCheckBox.Checked = Configuration.showIPPhoneNumber;
                mobileCheckBox.Checked = Configuration.showMobileNumber;
                homePhoneCheckBox.Checked = Configuration.showHomePhone;
                facsimileTelephoneNumberCheckBox.Checked = Configuration.showFaxNumber;
                companyCheckBox.Checked = Configuration.showCompany;
                departmentCheckBox.Checked = Configuration.showDepartment;
                cityCheckBox.Checked = Configuration.showCity;
                stCheckBox.Checked = Configuration.showState;
                streetAddressCheckBox.Checked = Configuration.showAddress;
                wWWHomePageCheckBox.Checked = Configuration.showHomePage;
                physicalDeliveryOfficeNameCheckBox.Checked = Configuration.showOfficeName;
                titleCheckBox.Checked = Configuration.showTitle;
                mailCheckBox.Checked = Configuration.showMail;

                getImagesFromLdapCheckBox.Checked = Configuration.getImagesFromLdap;
                // For example, a filterColumn of dept would display "(filter column: dept )".
                filterColumnLabel.Text = "(filter column: " + Configuration.filterColumn + " )";

                // With a DC data source only the search-key panel stays visible; with any other
                // type only the site-code filter panel does.
                if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC)
                {
                    siteCodeFilterPanel.Visible = false;
                }
                else
                {
                    searchKeyPanel.Visible = false;
                }

                // On first load the grids are bound directly, using the same views their
                // NeedDataSource handlers build, so they show rows without waiting for a grid
                // callback.
                CUCMSiteDetailsDs.CUCMSiteDetailsDataTable t;
                t = CUCMSiteDetailsDb.get();
                DataView dv = new DataView(t, "", "clusterNumber", DataViewRowState.OriginalRows);
                Grid1.DataSource = dv;
                Grid1.DataBind();

                #region ds
                App_Galmetra.DataModel.DataSourcesDs.DataSourcesDataTable dataSources;
                dataSources = DataSourcesDb.get();

                DataView dataSourcesView = new DataView(dataSources, "", "dataSource_guid", DataViewRowState.OriginalRows);
                Grid2.DataSource = dataSourcesView;
                Grid2.DataBind();
                #endregion



            }
        }
        /// <summary>
        /// Copies each browser-field checkbox to its Configuration flag, plus the LDAP image
        /// option. There is no validation, and each assignment stands alone.
        /// </summary>
        protected void saveBrowserSettings_Click(object sender, EventArgs e)
        {
            Configuration.showTelephoneNumber = telephoneNumberCheckBox.Checked;
            Configuration.showIPPhoneNumber = ipPhoneCheckBox.Checked;
            Configuration.showMobileNumber = mobileCheckBox.Checked;
            Configuration.showHomePhone = homePhoneCheckBox.Checked;
            Configuration.showFaxNumber = facsimileTelephoneNumberCheckBox.Checked;
            Configuration.showCompany = companyCheckBox.Checked;
            Configuration.showDepartment = departmentCheckBox.Checked;
            Configuration.showCity = cityCheckBox.Checked;
            Configuration.showState = stCheckBox.Checked;
            Configuration.showAddress = streetAddressCheckBox.Checked;
            Configuration.showHomePage = wWWHomePageCheckBox.Checked;
            Configuration.showOfficeName = physicalDeliveryOfficeNameCheckBox.Checked;
            Configuration.showTitle = titleCheckBox.Checked;
            Configuration.showMail = mailCheckBox.Checked;
            Configuration.getImagesFromLdap = getImagesFromLdapCheckBox.Checked;
        }
        /// <summary>
        /// Stores the soft-key and menu labels exactly as typed, including empty or untrimmed text.
        /// </summary>
        protected void saveSoftKeys_Click(object sender, EventArgs e)
        {
            Configuration.predictSoftKeyLabel = predictSoftKeyText.Text;
            Configuration.nonPredictSoftKeyLabel = nonPredictSoftKeyText.Text;
            Configuration.siteSearchSoftKeyLabel = siteSearchSoftKeyText.Text;
            Configuration.localSearchSoftKeyLabel = localSearchSoftKeyText.Text;
            Configuration.countrySearchSoftKeyLabel = countrySearchSoftKeyText.Text;
            Configuration.submitSoftKeyLabel = submitSoftKeyText.Text;
            Configuration.detailsSoftKeyLabel = detailsSoftKeyText.Text;
            Configuration.siteSearchMenuItemLabel = siteSearchMenuItemText.Text;
        }
        /// <summary>
        /// Refreshes CM data first, then users, from the DC path or the LDAP path depending on
        /// dataSourceType. Orphaned tenant-user maps are deleted last, so the cleanup acts on the
        /// data just refreshed. An exception skips the remaining steps and is logged and shown.
        /// </summary>
        protected void refreshCmDataClick(object sender, EventArgs e)
        {
            try
            {
                Utils.refreshCMData(true,false);
                if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC)
                {
                    Utils.refreshUsers(true, false);
                }
                else
                {
                    Utils.updateDirectoriesLdapNew(true, false);
                }
                // Runs only if both refresh calls above completed without throwing.
                TenantUserMapDb.deleteOrphanMaps();
            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex);
                errorMessage.Text = "Error: " + ex.Message;
            }
        }
        /// <summary>
        /// An empty first box is rejected. Otherwise both boxes must match; an empty second box
        /// counts as a mismatch. Success sets no message, so the cleared errorMessage stays empty.
        /// </summary>
        protected void changePasswordClick(object sender, EventArgs e)
        {
            try
            {
                if (newPassword.Text == "")
                {
                    errorMessage.Text = "Type the new password in both text boxes.";
                }
                else if (newPassword.Text == newPassword2.Text)
                {
                    // FormsAuthentication.HashPasswordForStoringInConfigFile with "SHA1" returns
                    // the SHA-1 digest of the text as an uppercase hexadecimal string; that string
                    // is what gets stored.
                    string passwordHash = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(newPassword.Text, "SHA1");
                    
                    // The hash is stored against the configured admin account name, which is the
                    // only user that can reach this handler.
                    SecurityDb.updateUserByName(Configuration.cmNtAdminUser, passwordHash, SqlInt32.Null);
                }
                else
                {
                    errorMessage.Text = "The passwords you typed do not match. Type the new password in both text boxes.";
                }
            }
            catch (Exception ex)
            {
                errorMessage.Text = ex.Message;
                Configuration.logger.LogError(ex);
            }
        }
        /// <summary>
        /// Stores the SMTP server and sender address as typed. Any exception thrown while storing
        /// them is shown and logged instead of failing the page.
        /// </summary>
        protected void saveEmailClick(object sender, EventArgs e)
        {
            try
            {
                Configuration.smptServer = smtpServerTextBox.Text;
                Configuration.mailerFromAddress = fromAddressTextBox.Text;
            }
            catch (Exception ex)
            {
                errorMessage.Text = ex.Message;
                Configuration.logger.LogError(ex);
            }
        }


        /// <summary>
        /// Saves the dialling, soft-key and site-code settings shown on the Settings tab. Nothing
        /// here is inside a try block.
        /// </summary>
        protected void savePrefixes_Click(object sender, EventArgs e)
        {
            Configuration.plusReplacement = plusReplacement.Text;
            Configuration.officePhoneLabel = officeLabel.Text;
            Configuration.officePhoneTransformPattern = officePrefix.Text;
            Configuration.mobilePhoneLabel = mobileLabel.Text;
            Configuration.mobilePhoneTransformPattern = mobilePrefix.Text;
            Configuration.otherPhoneLabel = otherLabel.Text;
            Configuration.otherPhoneTransformPattern = otherPrefix.Text;
            Configuration.usePredictiveDirectory = predictiveCheckBox.Checked;
            Configuration.useLocalSoftKey = localCheckBox.Checked;
            Configuration.useCountrySoftKey = countryCheckBox.Checked;
            Configuration.showLocationDetails = showLocationCheckBox.Checked;
            Configuration.useSiteSearchSoftKey = showSiteSearchCheckBox.Checked;
            
            Configuration.useCrossClusterPrefixing1 = useCrossClusterPrefixing1CheckBox.Checked;
            Configuration.useCrossClusterPrefixing2 = useCrossClusterPrefixing2CheckBox.Checked;
            Configuration.useCrossClusterPrefixing3 = useCrossClusterPrefixing3CheckBox.Checked;
            
            // int.Parse throws on empty or non-numeric text. With no catch in this handler,
            // settings assigned above this point are already stored and those below are not.
            Configuration.reduceDigits1 = int.Parse(numDigits1TextBox.Text);
            Configuration.reduceDigits2 = int.Parse(numDigits2TextBox.Text);
            Configuration.reduceDigits3 = int.Parse(numDigits3TextBox.Text);

            // The three site-code flags are saved as posted. Exclusivity comes only from the
            // CheckedChanged handlers below.
            Configuration.siteCodeIsCN = cnCheckBox.Checked;
            Configuration.siteCodeIsDC = dcCheckBox.Checked;
            Configuration.siteCodeIsOU = ouCheckBox.Checked;

            Configuration.useNonPredSoftKey = modeToggleCheckBox.Checked;
            Configuration.showLocalMenuItem = localMenuCheckBox.Checked;
            Configuration.showCountryMenuItem = countryMenuCheckBox.Checked;
            Configuration.showDetailsSoftKey = showDetailsCheckBox.Checked;
            Configuration.showSitesMenuItem = showSiteMenuItem.Checked;
            // Inverted again, matching the way Page_Load shows onlyAddActiveUsers.
            Configuration.onlyAddActiveUsers = !importInactiveUsers.Checked;
        }

        /// <summary>
        /// Checking OU clears CN and DC. Unchecking does nothing, so all three site-code boxes may
        /// end up unchecked.
        /// </summary>
        protected void ouCheckedChanged(object sender, EventArgs e)
        {
            if (ouCheckBox.Checked)
            {
                cnCheckBox.Checked = false;
                dcCheckBox.Checked = false;
            }
        }
        /// <summary>
        /// Checking CN clears OU and DC; unchecking leaves the others as they are.
        /// </summary>
        protected void cnCheckedChanged(object sender, EventArgs e)
        {
            if (cnCheckBox.Checked)
            {
                ouCheckBox.Checked = false;
                dcCheckBox.Checked = false;
            }
        }
        /// <summary>
        /// Checking DC clears CN and OU; unchecking leaves the others as they are.
        /// </summary>
        protected void dcCheckedChanged(object sender, EventArgs e)
        {
            if (dcCheckBox.Checked)
            {
                cnCheckBox.Checked = false;
                ouCheckBox.Checked = false;
            }
        }
    }

}
