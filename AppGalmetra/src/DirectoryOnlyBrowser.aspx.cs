/*
 * Lists directory users in a paged, sortable, filterable grid and shows the selected user's
 * details and photo beside it. On first load the page checks the application licence and refreshes
 * the CM and user data. It then calls bindControls, which loads every user row, may rewrite phone
 * numbers for the cluster named in the request, and hands the grid a view sorted by surname. The
 * grid's NeedDataSource event runs bindControls again, so every rebind reloads and re-transforms
 * the rows from the database instead of reusing earlier results. The same Configuration switches
 * that decide which numbers are rewritten here also decide, in DisplayContactCard, whether
 * passed-in numbers replace stored ones.
 */
namespace App_Galmetra
{
    using System;
    using System.Data;
    using ComponentArt.Web.UI;
    using System.Web.UI.WebControls;
    using System.IO;
    using System.DirectoryServices;
    using System.Threading;
    using System.Web;
    using App_Galmetra.DataModel;
    using System.Data.SqlClient;

    /// <summary>
    /// The ComponentArt grid is used to show the user search results, duplicate phone
    /// numbers accross the grid are highlighted
    /// </summary>
    public class DirectoryOnlyBrowser : System.Web.UI.Page
    {
        /// <summary>
        /// Value labels are filled from the selected grid item. Each has a matching ...Label
        /// caption, and the two are hidden together when the configuration turns that field off.
        /// </summary>
        protected ComponentArt.Web.UI.Grid Grid1;
        protected Label errorMessage;
        protected Label telephoneNumberLabel;
        protected Label ipPhoneLabel;
        protected Label mobileLabel;
        protected Label homePhoneLabel;
        protected Label facsimileTelephoneNumberLabel;
        protected Label companyLabel;
        protected Label departmentLabel;
        protected Label streetAddressLabel;
        protected Label cityLabel;
        protected Label stLabel;
        protected Label titleLabel;
        protected Label mailLabel;
        protected Label wWWHomePageLabel;
        protected Label physicalDeliveryOfficeNameLabel;
        protected Label userName;
        protected Image userImg;
        protected Label model;
        protected Label telephoneNumber;
        protected Label ipPhone;
        protected Label mobile;
        protected Label homePhone;
        protected Label facsimileTelephoneNumber;
        protected Label company;
        protected Label department;
        protected Label city;
        protected Label st;
        protected Label streetAddress;
        protected Label title;
        protected Label mail;
        protected Label wWWHomePage;
        protected Label physicalDeliveryOfficeName;

        /// <summary>
        /// Runs only on the first request; on postbacks the grid's own events drive rebinding.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                try
                {
                    Utils.checkApplicationLicense(true);
                    Utils.refreshCMData(false, true);
                    // Users are refreshed either from the DC or from the LDAP directories,
                    // depending on the configured data source type.
                    if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC) {
                        Utils.refreshUsers(false, true);
                    }
                    else {
                        Utils.updateDirectoriesLdapNew(false, true);
                    }
                }
                catch (ActivationRequiredException ex)
                {
                    // Activation errors are shown to the user but not logged, unlike the general
                    // case below.
                    errorMessage.Text = ex.Message;
                }
                catch (Exception ex)
                {
                    errorMessage.Text = ex.Message;
                    Configuration.logger.LogError(ex);
                }
 
                // Binding runs even when a refresh failed, so the grid shows whatever rows are
                // already stored.
                bindControls();
                Grid1.DataBind();
            }
        }


        /// <summary>
        /// Loads all user rows and makes the configured columns visible. When a clusterNumber
        /// request parameter is present and alterNumbers reports a rewrite is configured, it
        /// rewrites phone numbers in the loaded table before that table becomes the grid's data
        /// source. Page_Load and the grid's NeedDataSource event both call it.
        /// </summary>
        public void bindControls()
        {
            // The literal string "null" marks a phone column that is not configured; such columns
            // keep the visibility set in markup.
            if(Configuration.officePhoneColumn != "null")
            {
                Grid1.Levels[0].Columns[Configuration.officePhoneColumn].Visible = true;
            }
            if(Configuration.mobilePhoneColumn != "null")
            {
                Grid1.Levels[0].Columns[Configuration.mobilePhoneColumn].Visible = true;
            }
            if (Configuration.otherPhoneColumn != "null")
            {
                Grid1.Levels[0].Columns[Configuration.otherPhoneColumn].Visible = true;
            }
            // A bad filter column setting is logged and does not stop the rest of the binding.
            try
            {
                if (Configuration.filterColumn != Configuration.NO_OTHER_FILTER)
                {
                    Grid1.Levels[0].Columns[Configuration.filterColumn].Visible = true;
                }
            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex);
            }

            // An empty parameter array fetches every user row.
            App_Galmetra.DataModel.LdapUsersDs.LdapUsersDataTable ludt = LdapUsersDb.get(new SqlParameter[0]);

            if (Request["clusterNumber"] != null && alterNumbers())
            {
                // A non-numeric clusterNumber makes int.Parse throw here.
                int clusterNumber = int.Parse(Request["clusterNumber"]);

                foreach (App_Galmetra.DataModel.LdapUsersDs.LdapUsersRow row in ludt)
                {
                    // Rows already on the requested cluster keep their numbers unchanged; only
                    // rows from other clusters are rewritten.
                    if (clusterNumber != row.clusterNumber)
                    {
                        // When this switch is on it replaces the general rules entirely: none of
                        // the office, mobile or other column rewrites in the else branch run.
                        if (Configuration.miroRioCustomNumberReplace)
                        {
                            if (clusterNumber == Configuration.miroRioClusterNumber)
                            {
                                if (row.dataSource_guid.ToString() == Configuration.miroRioDataSourceToReplace)
                                {
                                    // Example: telephoneNumber "+1 555-012-3456" with
                                    // plusReplacement "00" simplifies to "0015550123456", so a
                                    // non-empty ipPhone becomes "23456". An empty ipPhone is left
                                    // empty.
                                    string simplifiedNumber = simplifyPhoneNumber(row.telephoneNumber);
                                    if (row.ipPhone.Trim() != "")
                                    {
                                        row.ipPhone = simplifiedNumber.Length > 5 ? simplifiedNumber.Substring(simplifiedNumber.Length - 5, 5) : simplifiedNumber; //only 5 digits allowed in a jabber directory phone service
                                    }
                                    // Rows handled by the replacement skip the prefixing step
                                    // below.
                                    continue;
                                }
                            }
                            // When the requested cluster is not miroRioClusterNumber, rows from
                            // other data sources get that cluster's prefix put in front of a
                            // non-empty ipPhone. For example, prefix "8" and ipPhone "1234" give
                            // "81234". The site details are queried once for each such row.
                            if (clusterNumber != Configuration.miroRioClusterNumber)
                            {
                                if (row.dataSource_guid.ToString() != Configuration.miroRioDataSourceToReplace)
                                {
                                    App_Galmetra.DataModel.CUCMSiteDetailsDs.CUCMSiteDetailsDataTable cscdt = CUCMSiteDetailsDb.get(new SqlParameter[]
                                        {
                                            new SqlParameter("@clusterNumber", Configuration.miroRioClusterNumber)
                                        });
                                    if (cscdt.Count > 0 && row.ipPhone.Trim() != "")
                                    {
                                        row.ipPhone = cscdt[0].prefix + row.ipPhone;
                                    }
                                }
                            }
                        }
                        else
                        {
                            string prefix = "";
                            // With no filter column (none set, or NO_OTHER_FILTER) there is no site code, so no site prefix.
                            bool siteCode = Configuration.filterColumn.Trim() != "" && Configuration.filterColumn != Configuration.NO_OTHER_FILTER;
                            // The site details are queried even without a site code, using an
                            // empty @siteCode; the result is only used when a site code exists.
                            App_Galmetra.DataModel.CUCMSiteDetailsDs.CUCMSiteDetailsDataTable cscdt = CUCMSiteDetailsDb.get(new SqlParameter[]
                                    {
                                        new SqlParameter("@siteCode", siteCode ? row[Configuration.filterColumn].ToString() : "")
                                    });

                            // Only the first matching site's prefix is used.
                            if (siteCode && cscdt.Count > 0)
                            {
                                prefix = cscdt[0].prefix;
                            }

                            // Each column is rewritten only when its own prefixing, pattern or
                            // digit reduction is set, so a column with none of these keeps its
                            // original value.
                            if (Configuration.useCrossClusterPrefixing1 || Configuration.officePhoneTransformPattern != "" || Configuration.reduceDigits1 != 0)
                            {
                                row[Configuration.officePhoneColumn] = getOfficePhoneNumber(row, prefix);
                            }
                            if (Configuration.useCrossClusterPrefixing2 || Configuration.mobilePhoneTransformPattern != "" || Configuration.reduceDigits2 != 0)
                            {
                                row[Configuration.mobilePhoneColumn] = getMobilePhoneNumber(row, prefix);
                            }
                            if (Configuration.useCrossClusterPrefixing3 || Configuration.otherPhoneTransformPattern != "" || Configuration.reduceDigits3 != 0)
                            {
                                row[Configuration.otherPhoneColumn] = getOtherPhoneNumber(row, prefix);
                            }
                        }
                    }
                }
            }

            // The view keeps all current rows and sorts by surname; the grid's Sort and Filter are
            // set separately by the handlers below.
            Grid1.DataSource = new DataView(ludt, "", "sn", DataViewRowState.CurrentRows);
        }
        /// <summary>
        /// True when any number rewriting is configured. When it is false, bindControls leaves
        /// every row untouched even if clusterNumber is given.
        /// </summary>
        private static bool alterNumbers()
        {
            bool prefixing = Configuration.useCrossClusterPrefixing1 || Configuration.useCrossClusterPrefixing2 || Configuration.useCrossClusterPrefixing3;
            bool reducing = Configuration.reduceDigits1 != 0 || Configuration.reduceDigits2 != 0 || Configuration.reduceDigits3 != 0;
            bool transforming = Configuration.officePhoneTransformPattern != "" || Configuration.mobilePhoneTransformPattern != "" || Configuration.otherPhoneTransformPattern != "";
            return prefixing || reducing || transforming || Configuration.miroRioCustomNumberReplace;
        }

        /// <summary>
        /// Builds the office number as the cluster prefix (only when useCrossClusterPrefixing1 is
        /// set), then the transform pattern, then the simplified number cut to its last
        /// reduceDigits1 digits. Example: prefix "8", pattern "9", value "555-0123" and
        /// reduceDigits1 of 4 give "890123". An empty column value yields "", so no prefix or
        /// pattern is added to a missing number.
        /// </summary>
        private static string getOfficePhoneNumber(LdapUsersDs.LdapUsersRow user, string prefix)
        {
            string officePrefix = Configuration.useCrossClusterPrefixing1 ? prefix : "";
            if (user[Configuration.officePhoneColumn].ToString().Trim() != "")
            {
                string number = simplifyPhoneNumber(user[Configuration.officePhoneColumn].ToString());
                if (Configuration.reduceDigits1 != 0)
                {
                    // A number no longer than the limit is kept whole, so Substring never gets a
                    // negative start.
                    number = number.Length > Configuration.reduceDigits1 ? number.Substring(number.Length - Configuration.reduceDigits1, Configuration.reduceDigits1) : number;
                }
                return officePrefix + Configuration.officePhoneTransformPattern + number;
            }
            return "";
        }

        /// <summary>
        /// Same steps as getOfficePhoneNumber, driven by the mobile column and the
        /// useCrossClusterPrefixing2, mobilePhoneTransformPattern and reduceDigits2 settings.
        /// </summary>
        private static string getMobilePhoneNumber(LdapUsersDs.LdapUsersRow user, string prefix)
        {
            string mobilePrefix = Configuration.useCrossClusterPrefixing2 ? prefix : "";
            if (user[Configuration.mobilePhoneColumn].ToString().Trim() != "")
            {
                string number = simplifyPhoneNumber(user[Configuration.mobilePhoneColumn].ToString());
                if (Configuration.reduceDigits2 != 0)
                {
                    number = number.Length > Configuration.reduceDigits2 ? number.Substring(number.Length - Configuration.reduceDigits2, Configuration.reduceDigits2) : number;
                }
                return mobilePrefix + Configuration.mobilePhoneTransformPattern + number;
            }
            return "";
        }

        /// <summary>
        /// Same steps for the other phone column, using the third set of settings.
        /// </summary>
        private static string getOtherPhoneNumber(LdapUsersDs.LdapUsersRow user, string prefix)
        {
            string otherPrefix = Configuration.useCrossClusterPrefixing3 ? prefix : "";
            if (user[Configuration.otherPhoneColumn].ToString().Trim() != "")
            {
                string number = simplifyPhoneNumber(user[Configuration.otherPhoneColumn].ToString());
                if (Configuration.reduceDigits3 != 0)
                {
                    number = number.Length > Configuration.reduceDigits3 ? number.Substring(number.Length - Configuration.reduceDigits3, Configuration.reduceDigits3) : number;
                }
                return otherPrefix + Configuration.otherPhoneTransformPattern + number;
            }
            return "";
        }

        /// <summary>
        /// Simplify by removing characters from phone numbers The '+' sign is replaced by
        /// numberToReplacePlusSymbol the spaces are removed all other meaningless
        /// characters like '-' are also removed
        /// </summary>
        public static string simplifyPhoneNumber(string phoneNumber)
        {
            // The plus sign is replaced first, so its replacement stays part of the number. The
            // following steps strip spaces, brackets, hyphens and dots; any other character,
            // letters included, passes through. Calling this on null throws.
            phoneNumber = phoneNumber.Replace("+", Configuration.plusReplacement);
            phoneNumber = phoneNumber.Replace(" ", "").Replace(" ", "");
            phoneNumber = phoneNumber.Replace("(", "").Replace(")", "").Replace("-", "").Replace(".", "");
            return phoneNumber;
        }

        /// <summary>
        /// Fills the details panel for the grid item the user selected.
        /// </summary>
        protected void UserSelectHandler(Object sender, GridItemEventArgs e)
        {
            userName.Text = e.Item["sn"].ToString()+", "+
                                e.Item["givenName"].ToString()+ " "+
                                e.Item["initials"].ToString();

            // Local image files are named given name, initials and surname joined with no
            // separators; the PNG is checked before the JPG.
            String userImgPNGLocation = Configuration.path + @"\UserImages\" + e.Item["givenName"].ToString()+e.Item["initials"].ToString()+e.Item["sn"].ToString() + ".png";
            String userImgJPGLocation = Configuration.path + @"\UserImages\" + e.Item["givenName"].ToString() + e.Item["initials"].ToString() + e.Item["sn"].ToString() + ".jpg";
            // A photo held in the user data wins over local files; it is served through
            // DisplayPhoto.aspx keyed by user_guid.
            if (e.Item["jpegPhoto"] != null || e.Item["thumbnailPhoto"] != null)
            {
                userImg.ImageUrl = "DisplayPhoto.aspx?dn=" + e.Item["user_guid"].ToString();
            }
            else if (File.Exists(userImgPNGLocation))
            {
                userImg.ImageUrl = "UserImages/" + e.Item["givenName"].ToString() + e.Item["initials"].ToString() + e.Item["sn"].ToString() + ".png";
            }
            else if (File.Exists(userImgJPGLocation))
            {
                userImg.ImageUrl = "UserImages/" + e.Item["givenName"].ToString() + e.Item["initials"].ToString() + e.Item["sn"].ToString() + ".jpg";
            }
            else //if it's not found, then use the "No Image" placeholder
            {
                userImg.ImageUrl = "UserImages/noImage.png";
            }

            // Clearing every value first stops text from a previous selection staying on screen.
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
            // For each field, a false configuration flag hides both value and caption; this method
            // never makes them visible again.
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

            Thread.Sleep(500);
        }

        /// <summary>
        /// Writes a JPEG file into the jpegPhoto attribute of the directory entry at userDn. It
        /// binds with the user name and password stored for the given data source row.
        /// </summary>
        public void uploadImageToAD(String jpegFileName, String userDn, Guid dataSource)
        {
            try
            {
                //First connect with suitable priveledges
                App_Galmetra.DataModel.DataSourcesDs.DataSourcesDataTable dsdt = DataSourcesDb.get(new SqlParameter[]
                        {
                            new SqlParameter("@dataSource_guid", dataSource)
                        });
                DirectoryEntry de = new DirectoryEntry("LDAP://" + userDn);
                de.Username = dsdt[0].userName;
                de.Password = dsdt[0].password;
                // Reading NativeObject forces the bind, so bad credentials or a bad DN fail here
                // before the file is opened.
                Object obj = de.NativeObject; //using this to validate connection
                FileStream fileStream = new FileStream(jpegFileName, FileMode.Open);
                BinaryReader binaryReader = new BinaryReader(fileStream);
                binaryReader.BaseStream.Seek(0, SeekOrigin.Begin);

                byte[] jpegFileContents = new byte[binaryReader.BaseStream.Length];
                jpegFileContents = binaryReader.ReadBytes((Int32)binaryReader.BaseStream.Length);
                // Clearing and then inserting leaves exactly one photo value; CommitChanges writes
                // it to the directory.
                de.Properties["jpegPhoto"].Clear();
                de.Properties["jpegPhoto"].Insert(0, jpegFileContents);
                de.CommitChanges();

                fileStream.Close();
                binaryReader.Close();
            }
            catch (Exception ex)
            {
                // Any failure, including a data source with no row, is logged by message only; the
                // caller gets no error.
                Configuration.logger.LogError(ex.Message);
            }
        }



        /// <summary>
        /// NeedRebind only rebinds; the rows come from NeedDataSource, which reruns bindControls.
        /// </summary>
        public void OnNeedRebind(object sender, EventArgs oArgs)
        {
            Grid1.DataBind();
        }

        public void OnNeedDataSource(object sender, EventArgs oArgs)
        {
            bindControls();
        }

        /// <summary>
        /// These three handlers only record the new page index, sort expression or filter
        /// expression on the grid.
        /// </summary>
        public void OnPageChanged(object sender, GridPageIndexChangedEventArgs oArgs)
        {
            Grid1.CurrentPageIndex = oArgs.NewIndex;
        }

        public void OnSort(object sender, GridSortCommandEventArgs oArgs)
        {
            Grid1.Sort = oArgs.SortExpression;
        }

        public void OnFilter(object sender, GridFilterCommandEventArgs oArgs)
        {
            Grid1.Filter = oArgs.FilterExpression;
        }

        /// <summary>
        /// Grid handlers are wired before base.OnInit, so they are attached before the grid raises
        /// any event.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            Grid1.NeedRebind += new ComponentArt.Web.UI.Grid.NeedRebindEventHandler(OnNeedRebind);
            Grid1.NeedDataSource += new ComponentArt.Web.UI.Grid.NeedDataSourceEventHandler(OnNeedDataSource);
            Grid1.PageIndexChanged += new ComponentArt.Web.UI.Grid.PageIndexChangedEventHandler(OnPageChanged);
            Grid1.SortCommand += new ComponentArt.Web.UI.Grid.SortCommandEventHandler(OnSort);
            Grid1.FilterCommand += new ComponentArt.Web.UI.Grid.FilterCommandEventHandler(OnFilter);
        }

    }
}
