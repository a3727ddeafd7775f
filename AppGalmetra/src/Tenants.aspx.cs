using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using App_Galmetra.DataModel;


namespace App_Galmetra {
	/// <summary>
	/// Admin page that lists tenants in tenantList, edits the selected tenant's name and dynamic
	/// filter, maps users and sites to it through two ListSelector controls, and sets the password
	/// of the tenant's login user. Every handler reads the tenant id from tenantList.SelectedValue,
	/// so that list must hold a numeric id or ITEM_NEW before any handler runs.
	/// </summary>
	public class Tenants : System.Web.UI.Page {
		protected ListSelector userList;
		protected Button refreshCmData;
		protected Label columnOrderLabel;
		protected ListSelector siteSelector;
		protected CheckBox isDynamic;
		/// <summary>
		/// Value of the extra last entry in tenantList that stands for creating a tenant; handlers
		/// compare against it before calling int.Parse on the selection.
		/// </summary>
		protected const string ITEM_NEW = "NEW";
		protected UpdatePanel UpdatePanelBroadcaster;
		protected Label noTenantMessage;
		protected Label errorMessage;
		protected Panel tenantPanel;
		protected Panel usersPanel;
		protected Panel passwordPanel;
		protected DropDownList tenantList;
		protected TextBox tenantName;
		protected Panel tenantEditorPanel;
		protected DropDownList filterField;
		protected TextBox filterValue;
		protected Button applyFilter;
		protected Label noAssignedWarning;
		protected TextBox userName;
		protected TextBox password;
		protected TextBox password2;
		protected Button changePassword;
		protected HyperLink loginUrl;

		/// <summary>
		/// Clears the message labels on every request, but only the first request checks the server
		/// and login and fills the lists.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e) {
			errorMessage.Text = "";
			noTenantMessage.Visible = false;

			if (!IsPostBack) {
				Login.redirectIfWrongServer();
				Login.loginIfNoCurrentUser();
				// Only the account named by Configuration.cmNtAdminUser may use this page; anyone
				// else goes to Login.aspx with this page's URL encoded as ReturnUrl.
				if (Login.currentUser.userName != Configuration.cmNtAdminUser) {
					Response.Redirect(Shared.Web.Configuration.getBaseUrl() + "Login.aspx?ReturnUrl=" + HttpUtility.UrlEncode(HttpContext.Current.Request.Url.ToString()));
					return;
				}

				try {
					// A license activation failure only shows its message and the tenants still
					// load; any other exception skips loadTenants and lands in the outer catch.
					try {
						Utils.checkApplicationLicense(true);
					} catch (ActivationRequiredException ex) {
						errorMessage.Text = ex.Message;
					} 

					loadTenants(-1);

				} catch (Exception ex) {
					Configuration.logger.LogError(ex);
					errorMessage.Text = "Error: " + ex.Message;
				}
			}
		}

		#region Tenant Actions
		/// <summary>
		/// Rebuilds the editor for the current tenantList selection; runs on the dropdown's change
		/// and at the end of loadTenants. The filter controls are reset first, then refilled from
		/// the tenant row when it is dynamic.
		/// </summary>
		protected void tenantListChanged(object sender, EventArgs e) {
			try {
				filterField.SelectedIndex = 0;
				filterValue.Text = "";

				// The new-tenant entry hides the site, user and password panels because there is
				// no id to map against yet.
				if (tenantList.SelectedValue == ITEM_NEW) {
					tenantName.Text = "";
					tenantPanel.Visible = false;
					passwordPanel.Visible = false;
					usersPanel.Visible = false;
					isDynamic.Checked = false;

				} else {
					tenantPanel.Visible = true;
					passwordPanel.Visible = true;
					usersPanel.Visible = true;
					userList.setFilter("", "");

					DataTable tenantUsers = null;
					tenantName.Text = tenantList.SelectedItem.Text;

					// Looks the tenant up by its display name and reads only the first row, so
					// each name is expected to match exactly one tenant.
					TenantDs.TenantDataTable tenantRecords = TenantDb.getTenants(new SqlParameter("@name", tenantList.SelectedItem.Text));
					isDynamic.Checked = tenantRecords[0].isDynamic;

					if (tenantRecords[0].isDynamic) {
						this.filterValue.Text = tenantRecords[0].filter;
						// The stored filterField is the bare column name; wrapping it in braces,
						// e.g. lastName becomes {lastName}, matches the item values loadTenants
						// put in filterField.
						this.filterField.SelectedValue = string.Format("{{{0}}}", tenantRecords[0].filterField);
						userList.setFilter(this.filterField.SelectedValue, this.filterValue.Text);
						// Wraps the stored filter in SQL LIKE wildcards, e.g. Smith becomes
						// %Smith%, so the dynamic query matches it anywhere in the column.
						string filterString = string.Format("%{0}%", tenantRecords[0].filter);
						tenantUsers = TenantUserMapDb.getTenantUsersDynamic(tenantRecords[0].filterField, filterString);
					}


					DataTable tenantSites = TenantSiteMapDb.getTenantSites(int.Parse(tenantList.SelectedValue));
					siteSelector.loadData(tenantSites,
												"pkid",
												"{name} / {label}",
												"label asc, name asc",
												false);

					// Only the first security user for the tenant is shown; changePasswordClick
					// later updates the user whose name is in this box.
					SecurityDs.SecurityDataTable users = SecurityDb.getUsers(new SqlParameter("@tenantID", int.Parse(tenantList.SelectedValue)));
					if (users.Count > 0) {
						userName.Text = users[0].userName;
					} else {
						userName.Text = "";
					}

					// The data-source column differs by Configuration.dataSourceType: label for
					// the DC type, dataSourceLabel otherwise.
					string label = (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC) ? "{label}" : "{dataSourceLabel}";

					// Static tenants use their explicit user map; dynamic tenants already got
					// their users from the filter query above.
					if (!tenantRecords[0].isDynamic) {
						tenantUsers = TenantUserMapDb.getTenantUsers(int.Parse(tenantList.SelectedValue));
					}
					userList.loadData(tenantUsers,
												"userID",
												"{lastName}, {firstName} / {phoneNumber} / {filter} / " + label,
												"lastName asc, firstName asc",
												false);

					columnOrderLabel.Text = string.Format("Displayed Fields: LastName, FirstName / PhoneNumber / {0} / Data Source", Configuration.filterColumn);
				}

			} catch (Exception ex) {
				Configuration.logger.LogError(ex);
				errorMessage.Text = "Error: " + ex.Message;
			}

		}

		/// <summary>
		/// Handles userList's itemAdded event and inserts one map row per selected user id for the
		/// current tenant. An exception stops the loop, so ids before the failing one stay
		/// inserted.
		/// </summary>
		private void userList_addClick(string[] ids) {

			try {
				foreach (string id in ids) {
					TenantUserMapDb.insert(int.Parse(tenantList.SelectedValue), id);
				}

			} catch (Exception ex) {
				Configuration.logger.LogError(ex);
				errorMessage.Text = "Error: " + ex.Message;
			}
		}

		/// <summary>
		/// Handles userList's itemRemoved event and deletes the tenant/user map row for each id,
		/// with the same stop-on-first-error behaviour as the add handler.
		/// </summary>
		private void userList_removeClick(string[] ids) {

			try {
				foreach (string id in ids) {
					TenantUserMapDb.delete(int.Parse(tenantList.SelectedValue), id);
				}

			} catch (Exception ex) {
				Configuration.logger.LogError(ex);
				errorMessage.Text = "Error: " + ex.Message;
			}
		}

		/// <summary>
		/// Site ids arrive as strings and are parsed as Guids; a malformed id throws a
		/// FormatException, which is logged and shown like any other error.
		/// </summary>
		private void siteSelector_addClick(string[] ids) {

			try {
				foreach (string id in ids) {
					TenantSiteMapDb.insert(int.Parse(tenantList.SelectedValue), new Guid(id));
				}

			} catch (Exception ex) {
				Configuration.logger.LogError(ex);
				errorMessage.Text = "Error: " + ex.Message;
			}
		}

		private void siteSelector_removeClick(string[] ids) {

			try {
				foreach (string id in ids) {
					TenantSiteMapDb.delete(int.Parse(tenantList.SelectedValue), new Guid(id));
				}

			} catch (Exception ex) {
				Configuration.logger.LogError(ex);
				errorMessage.Text = "Error: " + ex.Message;
			}
		}



		/// <summary>
		/// Builds six LIKE patterns for the tenant user query: the selected field gets the typed
		/// text wrapped in %, and every other field gets % so it matches any value. Example:
		/// {phoneNumber} with 555 passes %, %, %, %555%, %, %. The last argument tells the query
		/// whether the DC data source is in use.
		/// </summary>
		private DataTable getUsers() {

			string filterField = this.filterField.SelectedValue;
			string filterValue = this.filterValue.Text == string.Empty ? "%" : string.Format("%{0}%", this.filterValue.Text);

			switch (filterField) {
				case "{firstName}":
					return TenantUserMapDb.getTenantUsers(int.Parse(tenantList.SelectedValue),
																					 filterValue, 
																					 "%", 
																					 "%", 
																					 "%", 
																					 "%", 
																					 "%",
																					 Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC);


				case "{lastName}":
					return TenantUserMapDb.getTenantUsers(int.Parse(tenantList.SelectedValue),
																					 "%",
																					 filterValue,
																					 "%",
																					 "%",
																					 "%",
																					 "%",
																					 Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC);
				case "{filter}":
					return TenantUserMapDb.getTenantUsers(int.Parse(tenantList.SelectedValue),
																					 "%",
																					 "%",
																					 filterValue,
																					 "%",
																					 "%",
																					 "%",
																					 Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC);

				case "{phoneNumber}":
					return TenantUserMapDb.getTenantUsers(int.Parse(tenantList.SelectedValue),
																					 "%",
																					 "%",
																					 "%",
																					 filterValue,
																					 "%",
																					 "%",
																					 Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC);
				case "{dataSourceLabel}":
					return TenantUserMapDb.getTenantUsers(int.Parse(tenantList.SelectedValue),
																					 "%",
																					 "%",
																					 "%",
																					 "%",
																					 filterValue,
																					 "%",
																					 Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC);

				case "{dn}":
					return TenantUserMapDb.getTenantUsers(int.Parse(tenantList.SelectedValue),
																					 "%",
																					 "%",
																					 "%",
																					 "%",
																					 "%",
																					 filterValue,
																					 Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC);
				// Any other value, including an empty selection, matches all users of the tenant.
				default:
					return TenantUserMapDb.getTenantUsers(int.Parse(tenantList.SelectedValue),
																					 "%",
																					 "%",
																					 "%",
																					 "%",
																					 "%",
																					 "%",
																					 Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC);
			}
		}

		/// <summary>
		/// Re-queries and redraws userList for the chosen filter. A dynamic tenant has its filter
		/// saved first and gets its users from the filter query; a static tenant reloads its mapped
		/// users unchanged, and the filter only affects display through setFilter and the template.
		/// </summary>
		protected void applyFilterClick(object sender, EventArgs e) {

			try {
				string label = (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC) ? "{label}" : "{dataSourceLabel}";
				string filterLabel = Configuration.filterColumn;

				DataTable users = null;
				// Strips the braces so the stored field is the bare column name, e.g. {lastName}
				// becomes lastName; tenantListChanged adds them back.
				string filterField = this.filterField.SelectedValue.Replace("{","").Replace("}","");
				string filterValue = this.filterValue.Text == string.Empty ? "%" : string.Format("%{0}%", this.filterValue.Text);
				int tenantID = int.Parse(tenantList.SelectedValue);

				if (isDynamic.Checked) {
					// Saves the raw typed text rather than the %-wrapped pattern, so
					// tenantListChanged can wrap it again on the next load.
					TenantDb.update(tenantID, tenantName.Text, isDynamic.Checked, filterField, this.filterValue.Text);
					users = TenantUserMapDb.getTenantUsersDynamic(filterField, filterValue);
				} else {
					users = TenantUserMapDb.getTenantUsers(tenantID);
				}

				userList.setFilter(this.filterField.SelectedValue, this.filterValue.Text);

				// Each branch moves the filtered column to the front of the display template and
				// the sort, and updates columnOrderLabel to match. If no branch matches, loadData
				// is not called.
				if (this.filterField.SelectedValue == "{firstName}" || this.filterField.SelectedValue == "{lastName}") {
					userList.loadData(users,
												"userID",
												"{lastName}, {firstName} / {phoneNumber} / {filter} / " + label,
												"lastName asc, firstName asc",
												false);
					columnOrderLabel.Text = string.Format("Displayed Fields: LastName, FirstName / PhoneNumber / {0} / Data Source", filterLabel);

				} else if (this.filterField.SelectedValue == "{phoneNumber}") {
					userList.loadData(users,
												"userID",
												" {phoneNumber} / {lastName}, {firstName} / {filter} / " + label,
												"phoneNumber asc, lastName asc, firstName asc",
												false);
					columnOrderLabel.Text = string.Format("Displayed Fields: PhoneNumber / LastName, FirstName / {0} / Data Source", filterLabel);

				} else if (this.filterField.SelectedValue == "{filter}") {
					userList.loadData(users,
												"userID",
												"{filter} / {lastName}, {firstName} / {phoneNumber} / " + label,
												"filter asc, lastName asc, firstName asc",
												false);
					columnOrderLabel.Text = string.Format("Displayed Fields: {0} / LastName, FirstName / PhoneNumber / Data Source", filterLabel);

				} else if (this.filterField.SelectedValue == "{dataSourceLabel}") {
					userList.loadData(users,
												"userID",
												label + " / {lastName}, {firstName} / {phoneNumber} / {filter} ",
												"dataSourceLabel asc, lastName asc, firstName asc",
												false);
					columnOrderLabel.Text = string.Format("Displayed Fields: Data Source / LastName, FirstName / PhoneNumber / {0}", filterLabel);
				} else if (this.filterField.SelectedValue == "{dn}") {
					// The doubled braces escape string.Format, so this yields {dn} / {label} /
					// {lastName} or {dn} / {dataSourceLabel} / {lastName}, depending on the data
					// source type.
					userList.loadData(users,
												"userID",
												string.Format("{{dn}} / {0} / {{lastName}} ", label),
												"dn asc, lastName asc, firstName asc",
												false);
					columnOrderLabel.Text = "Displayed Fields: LDAP Search Path / Data Source / LastName ";
				}

			} catch (Exception ex) {
				Configuration.logger.LogError(ex);
				errorMessage.Text = "Error: " + ex.Message;
			}

		}
		/// <summary>
		/// Turning dynamic off saves the tenant with an empty filter and resets the controls before
		/// refreshing. Turning it on leaves the save to applyFilterClick, which stores the current
		/// field and text because isDynamic is now checked.
		/// </summary>
		protected void isDynamicCheckedChanged(object sender, EventArgs e) {
			if (!isDynamic.Checked) {
				TenantDb.update(int.Parse(tenantList.SelectedValue), tenantName.Text, isDynamic.Checked, "", "");
				filterField.SelectedIndex = 0;
				filterValue.Text = "";
			}

			applyFilterClick(null, null);
		}

		/// <summary>
		/// Sets the password of the user shown in userName for the selected tenant. The empty check
		/// comes first so two empty boxes are not taken as a match; the value passed on is the SHA1
		/// hash from FormsAuthentication, not the typed text.
		/// </summary>
		protected void changePasswordClick(object sender, EventArgs e) {
			try {
				if (password.Text == "") {
					errorMessage.Text = "Type the new password in both text boxes.";
				} else if (password.Text == password2.Text) {
					string passwordHash = FormsAuthentication.HashPasswordForStoringInConfigFile(password.Text, "SHA1");
					SecurityDb.updateTenantUser(userName.Text, passwordHash, int.Parse(tenantList.SelectedValue));
				} else {
					errorMessage.Text = "The passwords you typed do not match. Type the new password in both text boxes.";
				}
			} catch (Exception ex) {
				Configuration.logger.LogError(ex);
				errorMessage.Text = "Error: " + ex.Message;
			}
		}

		protected void deleteTenantClick(object sender, EventArgs e) {
			try {
				// Skips the new-tenant entry and an empty selection, neither of which int.Parse
				// could handle; after the delete, loadTenants(-1) rebuilds the list and the
				// dropdown falls back to its first entry.
				if (tenantList.SelectedIndex != -1 && tenantList.SelectedValue != ITEM_NEW) {
					TenantDb.delete(int.Parse(tenantList.SelectedValue));
					loadTenants(-1);
				}

			} catch (Exception ex) {
				Configuration.logger.LogError(ex);
				errorMessage.Text = "Error: " + ex.Message;
			}
		}

		/// <summary>
		/// Creates a tenant when the new-tenant entry is selected, and otherwise updates the
		/// selected tenant; both paths reload the list with the saved tenant preselected. An empty
		/// name does nothing.
		/// </summary>
		protected void saveTenantClick(object sender, EventArgs e) {
			try {
				string filterField = this.filterField.SelectedValue.Replace("{", "").Replace("}", "");
				if (tenantList.SelectedValue == ITEM_NEW) {
					if (tenantName.Text != "") {
						int newTenantID = TenantDb.add(tenantName.Text, isDynamic.Checked, filterField, filterValue.Text);
						loadTenants(newTenantID);
					}
				} else if (tenantList.SelectedIndex != -1 && tenantName.Text != "") {
					int tenantID = int.Parse(tenantList.SelectedValue);
					TenantDb.update(tenantID, tenantName.Text, isDynamic.Checked, filterField, filterValue.Text);
					loadTenants(tenantID);
				}
			} catch (Exception ex) {
				Configuration.logger.LogError(ex);
				errorMessage.Text = "Error: " + ex.Message;
			}
		}

		/// <summary>
		/// Fills filterField and tenantList, then shows the tenant whose id equals defaultTenant
		/// through tenantListChanged. The NEW entry is always appended last, so an empty tenant
		/// table leaves it as the only choice.
		/// </summary>
		private void loadTenants(int defaultTenant) {
			// For the NO_TENANT site type, all editing panels are hidden and only the notice is
			// shown.
			if (Configuration.siteType == SITE_TYPE.NO_TENANT) {
				tenantPanel.Visible = false;
				passwordPanel.Visible = false;
				usersPanel.Visible = false;
				noTenantMessage.Visible = true;
				return;
			}

			TenantDs.TenantDataTable tenantRecords = TenantDb.getTenants();
			tenantPanel.Visible = true;
			passwordPanel.Visible = true;
			usersPanel.Visible = true;
			noTenantMessage.Visible = false;

			// Item values are column names in braces, the form used by the display templates,
			// getUsers and the dynamic filter.
			filterField.Items.Clear();
			filterField.Items.Add(new ListItem("Last Name", "{lastName}"));
			filterField.Items.Add(new ListItem("First Name", "{firstName}"));
			filterField.Items.Add(new ListItem("Phone Number", "{phoneNumber}"));
			filterField.Items.Add(new ListItem(Configuration.filterColumn, "{filter}"));
			filterField.Items.Add(new ListItem("Data Source Label", "{dataSourceLabel}"));

			// The LDAP search path filter is offered only for the AD data source.
			if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_AD) {
				filterField.Items.Add(new ListItem("LDAP Search Path", "{dn}"));
			}

			tenantList.Items.Clear();
			for (int i = 0; i < tenantRecords.Count; i++) {
				ListItem item = new ListItem(tenantRecords[i].name, tenantRecords[i].id.ToString());
				if (tenantRecords[i].id == defaultTenant) {
					item.Selected = true;
				}
				tenantList.Items.Add(item);
			}
			tenantList.Items.Add(new ListItem("New Tenant", ITEM_NEW));

			// Called directly so the editor panels match the rebuilt list and its preselected
			// tenant.
			tenantListChanged(null, null);
		}
		#endregion

		/// <summary>
		/// Attaches the ListSelector handlers during init, before the page raises postback events
		/// later in the request.
		/// </summary>
		protected override void OnInit(EventArgs e) {
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// Wires the add and remove events of the two ListSelector controls to the map handlers;
		/// the collectionChange delegate passes the selected ids as a string array.
		/// </summary>
		private void InitializeComponent() {
			this.userList.itemAdded += new collectionChange(this.userList_addClick);
			this.userList.itemRemoved += new collectionChange(this.userList_removeClick);

			this.siteSelector.itemAdded += new collectionChange(this.siteSelector_addClick);
			this.siteSelector.itemRemoved += new collectionChange(this.siteSelector_removeClick);

		}

		/// <summary>
		/// Typed view of the master page; the cast throws if the page runs under a different master
		/// type.
		/// </summary>
		public App_GalmetraMaster Master { get { return (App_GalmetraMaster)base.Master; } }
	}

	/// <summary>
	/// Page_Load catches this type separately from other exceptions, shows only its message and
	/// still loads the tenants.
	/// </summary>
	public class ActivationRequiredException : Exception {
		public ActivationRequiredException(string text)
			: base(text) {
		}
	}
}
