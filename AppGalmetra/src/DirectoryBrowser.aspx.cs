/*
 * Shows a grid of directory users and a detail panel for the selected user. On the first request
 * the page checks the licence and refreshes stored data from the configured directory source. It
 * then binds the grid to the stored user table, sorted by surname. OnInit wires the grid's paging,
 * sorting, filtering and rebinding events, and selecting a row fills the detail labels and picks a
 * photo source. Configuration flags decide which grid columns and detail fields appear. A helper
 * writes a JPEG file into a directory user's jpegPhoto attribute, using credentials stored for a
 * data source.
 */
using System;
using System.Data;
using System.IO;
using System.Threading;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.DirectoryServices;
using AVVID.XML;
using ComponentArt.Web.UI;
using App_Galmetra.DataModel;

namespace App_Galmetra
   {
   public class DirectoryBrowser : System.Web.UI.Page
        {
        /// <summary>
        /// Grid listing the stored directory users; its first level holds the columns that
        /// bindControls can make visible.
        /// </summary>
        protected ComponentArt.Web.UI.Grid Grid1;
        /// <summary>
        /// Shows the message of any exception raised while refreshing data in Page_Load.
        /// </summary>
        protected System.Web.UI.WebControls.Label errorMessage;
        /// <summary>
        /// Each "...Label" control is the caption for a value label of the same base name;
        /// UserSelectHandler hides both when the matching configuration flag is off.
        /// </summary>
        protected System.Web.UI.WebControls.Label telephoneNumberLabel;
        protected System.Web.UI.WebControls.Label ipPhoneLabel;
        protected System.Web.UI.WebControls.Label mobileLabel;
        protected System.Web.UI.WebControls.Label homePhoneLabel;
        protected System.Web.UI.WebControls.Label facsimileTelephoneNumberLabel;
        protected System.Web.UI.WebControls.Label companyLabel;
        protected System.Web.UI.WebControls.Label departmentLabel;
        protected System.Web.UI.WebControls.Label streetAddressLabel;
        protected System.Web.UI.WebControls.Label cityLabel;
        protected System.Web.UI.WebControls.Label stLabel;
        protected System.Web.UI.WebControls.Label titleLabel;
        protected System.Web.UI.WebControls.Label mailLabel;
        protected System.Web.UI.WebControls.Label wWWHomePageLabel;
        protected System.Web.UI.WebControls.Label physicalDeliveryOfficeNameLabel;
        protected System.Web.UI.WebControls.Label userName;
        protected System.Web.UI.WebControls.Image userImg;
        protected System.Web.UI.WebControls.Label model;
        /// <summary>
        /// Value labels that UserSelectHandler fills from the selected grid row.
        /// </summary>
        protected System.Web.UI.WebControls.Label telephoneNumber;
        protected System.Web.UI.WebControls.Label ipPhone;
        protected System.Web.UI.WebControls.Label mobile;
        protected System.Web.UI.WebControls.Label homePhone;
        protected System.Web.UI.WebControls.Label facsimileTelephoneNumber;
        protected System.Web.UI.WebControls.Label company;
        protected System.Web.UI.WebControls.Label department;
        protected System.Web.UI.WebControls.Label city;
        protected System.Web.UI.WebControls.Label st;
        protected System.Web.UI.WebControls.Label streetAddress;
        protected System.Web.UI.WebControls.Label title;
        protected System.Web.UI.WebControls.Label mail;
        protected System.Web.UI.WebControls.Label wWWHomePage;
        protected System.Web.UI.WebControls.Label physicalDeliveryOfficeName;

        protected void Page_Load(Object sender, EventArgs e)
            {
            // Refreshing and first binding happen only on the initial GET; later postbacks rely on
            // the grid events wired in InitializeComponent.
            if (!IsPostBack)
                {
                try
                    {
                    Utils.checkApplicationLicense(true);
                    Utils.refreshCMData(false, true);
                    // The configured data source type decides which refresh routine reloads the
                    // user data before binding.
                    if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC)
                        {
                        Utils.refreshUsers(false, true);
                        }
                    else
                        {
                        Utils.updateDirectoriesLdapNew(false, true);
                        }                                        
                    }
                catch(ActivationRequiredException ex) 
                    {
                    errorMessage.Text = ex.Message;
                    }
                catch (Exception ex)
                    {
                    errorMessage.Text = ex.Message;
                    Configuration.logger.LogError(ex);
                    }
                // Runs even when the refresh failed, so the grid still shows whatever user data is
                // already stored.
                bindControls();
                }
            }

        public void bindControls()
            {
            // Column names are compared with the literal text "null", which marks an unused phone
            // column; this method only ever makes columns visible and never hides them.
            if (Configuration.officePhoneColumn != "null")
                {
                Grid1.Levels[0].Columns[Configuration.officePhoneColumn].Visible=true;
                }
            if (Configuration.mobilePhoneColumn != "null")
                {
                Grid1.Levels[0].Columns[Configuration.mobilePhoneColumn].Visible=true;
                }
            if (Configuration.otherPhoneColumn != "null")
                {
                Grid1.Levels[0].Columns[Configuration.otherPhoneColumn].Visible=true;
                }
            // A filter column name that does not exist in the grid is logged instead of stopping
            // the binding.
            try
                {
                if (Configuration.filterColumn != Configuration.NO_OTHER_FILTER)
                    {
                    Grid1.Levels[0].Columns[Configuration.filterColumn].Visible=true;
                    }
                }
            catch (Exception ex)
                {
                Configuration.logger.LogError(ex);
                }

            LdapUsersDs.LdapUsersDataTable ldapUsersDt = LdapUsersDb.get();
            // Sorts by the "sn" column and uses only original row versions, so unaccepted edits in
            // the table are not shown.
            Grid1.DataSource = new DataView(ldapUsersDt,"","sn",DataViewRowState.OriginalRows);
            Grid1.DataBind();
            }

        protected void UserSelectHandler(object sender, GridItemEventArgs e)
            {
            // Builds a display name such as "Cole, Ann B" from sn, givenName and initials.
            userName.Text = e.Item["sn"].ToString() + ", " + e.Item["givenName"].ToString() + " " + e.Item["initials"].ToString();

            // On-disk photos are looked up by givenName, initials and sn joined with no separator,
            // e.g. "AnnBCole.png" under the UserImages folder.
            string userImgPNGLocation =  Configuration.path + @"\UserImages\" +  e.Item["givenName"].ToString() + e.Item["initials"].ToString() + e.Item["sn"].ToString() + ".png";
            string userImgJPGLocation =  Configuration.path + @"\UserImages\" +  e.Item["givenName"].ToString() + e.Item["initials"].ToString() + e.Item["sn"].ToString() + ".jpg"; 

            // Photo source priority: a photo stored in the directory (served by DisplayPhoto.aspx
            // using the user_guid value), then a PNG file, then a JPG file, then the default
            // noImage picture.
            if (e.Item["jpegPhoto"] != null || e.Item["thumbnailPhoto"] != null)
                {
                string ldapPicture = "DisplayPhoto.aspx?dn=" + e.Item["user_guid"].ToString(); 
                userImg.ImageUrl = ldapPicture;
                }
            else if (File.Exists(userImgPNGLocation))
                {
                userImg.ImageUrl = "UserImages/" + e.Item["givenName"].ToString() + e.Item["initials"].ToString() + e.Item["sn"].ToString() + ".png";
                }
            else if(File.Exists(userImgJPGLocation))
                {
                userImg.ImageUrl = "UserImages/" + e.Item["givenName"].ToString() + e.Item["initials"].ToString() + e.Item["sn"].ToString() + ".jpg";
                }
            else
                {
                userImg.ImageUrl = "UserImages/noImage.png";
                }

            // Clears every value first so that no text from a previously selected user remains in
            // a field.
            telephoneNumber.Text = "";
            ipPhone.Text = "";
            mobile.Text = "";
            homePhone.Text = "";
            facsimileTelephoneNumber.Text = "";
            company.Text = "";
            department.Text = "";
            streetAddress.Text = "";
            city.Text = "";
            st.Text = "";
            title.Text = "";
            mail.Text = "";
            wWWHomePage.Text = "";
            physicalDeliveryOfficeName.Text = "";

            // Each block fills a value when its flag is on; when the flag is off, it hides both
            // the value and its caption.
            if (Configuration.showTelephoneNumber)
                {
                telephoneNumber.Text = e.Item["telephoneNumber"].ToString();
                }
            else
                {
                telephoneNumber.Visible = false;
                telephoneNumberLabel.Visible = false;
                }
            if (Configuration.showIPPhoneNumber)
                {
                ipPhone.Text = e.Item["ipPhone"].ToString();
                }
            else
                {
                ipPhone.Visible = false;
                ipPhoneLabel.Visible = false;
                }
            if (Configuration.showMobileNumber)
                {
                mobile.Text = e.Item["mobile"].ToString();
                }
            else
                {
                mobile.Visible = false;
                mobileLabel.Visible = false;
                }
            if (Configuration.showHomePhone)
                {
                homePhone.Text = e.Item["homePhone"].ToString();
                }
            else
                {
                homePhone.Visible = false;
                homePhoneLabel.Visible = false;
                }
            if (Configuration.showFaxNumber)
                {
                facsimileTelephoneNumber.Text = e.Item["facsimileTelephoneNumber"].ToString();
                }
            else
                {
                facsimileTelephoneNumber.Visible = false;
                facsimileTelephoneNumberLabel.Visible = false;
                }
            if (Configuration.showCompany)
                {
                company.Text = e.Item["company"].ToString();
                }
            else
                {
                company.Visible = false;
                companyLabel.Visible = false;
                }
            if (Configuration.showDepartment)
                {
                department.Text = e.Item["department"].ToString();
                }
            else
                {
                department.Visible = false;
                departmentLabel.Visible = false;
                }
            if (Configuration.showAddress)
                {
                streetAddress.Text = e.Item["streetAddress"].ToString();
                }
            else
                {
                streetAddress.Visible = false;
                streetAddressLabel.Visible = false;
                }
            if (Configuration.showCity)
                {
                city.Text = e.Item["city"].ToString();
                }
            else
                {
                city.Visible = false;
                cityLabel.Visible = false;
                }
            if (Configuration.showState)
                {
                st.Text = e.Item["st"].ToString();
                }
            else
                {
                st.Visible = false;
                stLabel.Visible = false;
                }
            if (Configuration.showTitle)
                {
                title.Text = e.Item["title"].ToString();
                }
            else
                {
                title.Visible = false;
                titleLabel.Visible = false;
                }
            if (Configuration.showMail)
                {
                mail.Text = e.Item["mail"].ToString();
                }
            else
                {
                mail.Visible = false;
                mailLabel.Visible = false;
                }
            if (Configuration.showHomePage)
                {
                wWWHomePage.Text = e.Item["wWWHomePage"].ToString();
                }
            else
                {
                wWWHomePage.Visible = false;
                wWWHomePageLabel.Visible = false;
                }
            if (Configuration.showOfficeName)
                {
                physicalDeliveryOfficeName.Text = e.Item["physicalDeliveryOfficeName"].ToString();
                }
            else
                {
                physicalDeliveryOfficeName.Visible = false;
                physicalDeliveryOfficeNameLabel.Visible = false;
                }
            // Blocks the request thread for half a second before the handler returns.
            Thread.Sleep(500);
            }


        /// <summary>
        /// Sets the directory user at userDn to have the given file as its only jpegPhoto value,
        /// binding with the user name and password stored for the data source row.
        /// </summary>
        public void uploadImageToAD(string jpegFileName, string userDn, Guid dataSource)
            {

            try
                {

                // Only the first returned row is used; if no row matches, indexing throws and the
                // catch logs the message.
                DataSourcesDs.DataSourcesDataTable dataSourceDt = DataSourcesDb.get(new System.Data.SqlClient.SqlParameter("@dataSource_guid", dataSource));
                string userActiveDirectoryUser = dataSourceDt[0].userName;
                string userActiveDirectoryPassw = dataSourceDt[0].password;

                DirectoryEntry dirEntry = new DirectoryEntry(@"LDAP://" + userDn);
                dirEntry.Username = userActiveDirectoryUser;
                dirEntry.Password = userActiveDirectoryPassw;
                // Reading NativeObject forces the bind, so a bad path or bad credentials fail
                // here, before the file is opened.
                var nativeObject = dirEntry.NativeObject;

                FileStream fs = new FileStream(jpegFileName, FileMode.Open);
                var r = new BinaryReader(fs);
                r.BaseStream.Seek(0, SeekOrigin.Begin);
                // Reads the whole file into memory; the length is cast to int to size the read.
                var data = new byte[r.BaseStream.Length];
                data = r.ReadBytes((int)r.BaseStream.Length);

                // Clearing before inserting at index 0 leaves exactly one photo value on the
                // entry, which CommitChanges then writes.
                dirEntry.Properties["jpegPhoto"].Clear();
                dirEntry.Properties["jpegPhoto"].Insert(0, data);
                dirEntry.CommitChanges();
                fs.Close();
                r.Close();

                }
            catch (Exception e)
                {
                // Only the exception message is logged; the caller gets no sign that the upload
                // failed.
                Configuration.logger.LogError(e.Message);
                }
            }


        /// <summary>
        /// Rebinds using whatever DataSource OnNeedDataSource last set.
        /// </summary>
        public void OnNeedRebind(Object sender, EventArgs oArgs)
            {
            Grid1.DataBind();
            }

        /// <summary>
        /// Reloads the user table each time it is called; the empty sort argument leaves ordering
        /// to the grid's own Sort setting.
        /// </summary>
        public void OnNeedDataSource(Object sender, EventArgs oArgs)
            {
            LdapUsersDs.LdapUsersDataTable ldapUsersDt = LdapUsersDb.get();
            Grid1.DataSource = new DataView(ldapUsersDt, "", "", DataViewRowState.OriginalRows);
            }

        /// <summary>
        /// The page, sort and filter handlers only record the requested state on the grid; the data
        /// comes from OnNeedDataSource and binding happens in OnNeedRebind.
        /// </summary>
        public void OnPageChanged(Object sender, GridPageIndexChangedEventArgs oArgs)
            {
            Grid1.CurrentPageIndex = oArgs.NewIndex;
            }

        public void OnSort(Object sender, GridSortCommandEventArgs oArgs)
            {
            Grid1.Sort = oArgs.SortExpression;
            }

        public void OnFilter(Object sender, GridFilterCommandEventArgs oArgs)
            {
            Grid1.Filter = oArgs.FilterExpression;
            }

        override protected void OnInit(EventArgs e)
            {
            // The grid handlers are attached before base.OnInit, so they are in place for every
            // later stage of the page lifecycle.
            InitializeComponent();
            base.OnInit(e);
            }

        private void InitializeComponent()
            {
            Grid1.NeedRebind += new Grid.NeedRebindEventHandler(this.OnNeedRebind);
            Grid1.NeedDataSource += new Grid.NeedDataSourceEventHandler(this.OnNeedDataSource);
            Grid1.PageIndexChanged += new Grid.PageIndexChangedEventHandler(this.OnPageChanged);
            Grid1.SortCommand += new Grid.SortCommandEventHandler(this.OnSort);
            Grid1.FilterCommand += new Grid.FilterCommandEventHandler(this.OnFilter);
            }
        }
}
