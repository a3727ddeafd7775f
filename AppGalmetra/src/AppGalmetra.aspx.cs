/*
 * Serves the phone's paged directory lists as XML menus. Page_Load runs the refresh helpers and
 * reads the query string. It stores host, prefix and device name in thread-static fields and keeps
 * the search values in locals. It then resolves the phone's tenant and writes either a list of
 * site values or one page of a directory. getAppGalmetraDirectory sends directory 0 to the user
 * directory built from tenant user rows and any other ID to a custom directory filtered by
 * getCustomDirRowFilter. Each list page gets Prev/Next soft keys whose links come from getUrl, so
 * paging re-enters Page_Load with the same search values and a new page number.
 */
namespace App_Galmetra
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using Shared;
	using App_Galmetra.DataModel;
	using AVVID.XML;
	using AVVID.PhoneControl;
using System.Data.SqlTypes;
	
	/// <summary>
	/// Builds the paged XML directory menus for the IP phone. The static fields hold per-request
	/// values, one copy per thread, so concurrent requests keep their own host, prefix and device name.
	/// </summary>
	public class AppGalmetra : System.Web.UI.Page
	{	 
		[ThreadStatic]
		private static string prefix = "";
		[ThreadStatic]
		private static string deviceName = "";	
		[ThreadStatic]
		private static string host = "";
	
		/// <summary>
		/// Builds a link back to this page for another page of the same search. Separators are
		/// written as &amp;amp; because the link is placed inside phone XML;
		/// createCorporateDirectory strips the "amp;" before it redirects. Device name, prefix and
		/// ou are URL-encoded here, but site is inserted as given, so callers pass it already
		/// encoded.
		/// </summary>
		public static string getUrl( string host,
									 string searchPattern1, string searchPattern2, string searchPattern3,
									 int pageNumber, int directoryID, string deviceName, string prefix,
									 string ou, int local, int country, string site )
		{
			string url = string.Format(
				"http://{0}/{1}/PhonePages/AppGalmetra.aspx?pg={2}&amp;dID={3}&amp;name={4}" +
				"&amp;prefix={5}&amp;ou={6}&amp;local={7}&amp;country={8}&amp;site={9}",
					host,
					Configuration.virtualDirectory,
					pageNumber,
					directoryID,
					System.Web.HttpUtility.UrlEncode(deviceName),
					System.Web.HttpUtility.UrlEncode(prefix),
					System.Web.HttpUtility.UrlEncode(ou),
					local, country, site);
					
			// Each search pattern is appended only when it is not empty, so a link for a search
			// with no patterns carries no p1, p2 or p3.
			if ( Converter.toString( searchPattern1 ) != "" )
			{
				url += "&amp;p1=" + System.Web.HttpUtility.UrlEncode( searchPattern1 );
			}
			if ( Converter.toString( searchPattern2 ) != "" )
			{
				url += "&amp;p2=" + System.Web.HttpUtility.UrlEncode( searchPattern2 );
			}
			if ( Converter.toString( searchPattern3 ) != "" )
			{
				url += "&amp;p3=" + System.Web.HttpUtility.UrlEncode( searchPattern3 );
			}
			
			return url;
		}
		

		protected void Page_Load(object sender, System.EventArgs e)
		{			
			try
			{
				// The refresh helpers run on every request before any lookup: the user refresh for
				// the DC data source, the LDAP directory update for any other source.
				Utils.refreshCMData(false, true);
				
				if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC)
					Utils.refreshUsers(false, true);
				else
					Utils.updateDirectoriesLdapNew(false, true);
					
				// host name needed on every page
				host = Request.Url.Authority;

				// These assignments fill the thread-static fields that the static menu builders
				// and getSoftKeys read later in the same request, so they must run before any
				// builder is called.
				prefix = Converter.toString(Request.QueryString["prefix"]);
				
				string searchPattern1 = Converter.toString( Request.QueryString[ "p1" ] );
				string searchPattern2 = Converter.toString( Request.QueryString[ "p2" ] );
				string searchPattern3 = Converter.toString( Request.QueryString[ "p3" ] );
				
				deviceName = Converter.toString(Request.QueryString["name"]);
				string ou = Converter.toString(Request.QueryString["ou"]);
				
				// ASP.NET query-string lookup ignores case, so "PG" reads the "pg" parameter that
				// getUrl writes.
				int pageNumber = Converter.intValue( Request.QueryString["PG"], 1 );
				int directoryID = Converter.intValue( Request.QueryString["dID"], 0); 
				int local = Converter.intValue(Request.QueryString["local"], 0);
				int country = Converter.intValue(Request.QueryString["country"], 0);
				
				int siteSearch = Converter.intValue(Request.QueryString["siteSearch"], 0);
				string site = Converter.toString(Request.QueryString["site"]);
	
				// The tenant starts as NO_TENANT on single-tenant installs and as UNKNOWN_TENANT
				// otherwise. A site-map row for the phone overrides both. A tenant that is still
				// unknown after that is thrown as an exception, which the catch below reports to
				// the phone through handlePhoneError.
				SqlInt32 tenantID;
				if (Configuration.siteType == SITE_TYPE.NO_TENANT)
					tenantID  = TenantDb.NO_TENANT;
				else
					tenantID  = TenantDb.UNKNOWN_TENANT;
				SqlGuid siteFk = SqlGuid.Null;
								
				TenantSiteMapDs.TenantSiteMapRow siteMapRow = TenantSiteMapDb.getPhoneSiteData(deviceName);
				if (siteMapRow != null)
				{
					tenantID = siteMapRow.tenantFk;
					siteFk = siteMapRow.siteFk;
				}
				if (TenantDb.UNKNOWN_TENANT == tenantID)
				{
					throw new Exception("Unknown tenant for phone "+deviceName+". Please refresh Call Manager data and check tenants associations.");
				}
	
				// siteSearch=1 comes from the site links on the top menu and from the site list's
				// own paging keys; it shows site values instead of users.
				if (siteSearch == 1)
					Utils.writeXMLToPhone(getSitesDirectory(searchPattern1, searchPattern2, searchPattern3, deviceName, pageNumber,
								directoryID, tenantID, ou, local, country));
				else
					Utils.writeXMLToPhone(getAppGalmetraDirectory(searchPattern1, searchPattern2, searchPattern3, deviceName,
								pageNumber, directoryID, tenantID, ou, local, country, site));

			}
			catch (System.Threading.ThreadAbortException)
			{
				// Response.Redirect to a single user's menu ends the request this way; no error.
			}
			catch 
			(Exception ex)
			{
					Utils.handlePhoneError(ex);
			}
		}
		#region create Dirs

		/// <summary>
		/// Directory 0 selects the user directory built from tenant user rows, and any other ID
		/// selects a custom directory. Both builders fill noPages, but only the menu is returned.
		/// </summary>
		public static CiscoIPPhoneMenu getAppGalmetraDirectory( string searchPattern1, string searchPattern2, string searchPattern3,
		                                                      string deviceName, int pageNumber, int directoryID, SqlInt32 tenantID,
		                                                      string ou, int local, int country, string site )		
		{
			int noPages = 0;
			// The request's host, also where another page (AppGalmetraService) builds the list.
			host = System.Web.HttpContext.Current.Request.Url.Authority;
 
			if (directoryID == 0)
				return createCorporateDirectory( searchPattern1, searchPattern2, searchPattern3,
				                                 deviceName, pageNumber, directoryID, tenantID, ou, local, country, site, ref noPages );
			else 
				return createCustomDir( searchPattern1, searchPattern2, searchPattern3,
				                        deviceName, pageNumber, directoryID, ref noPages );
 
		}
		
		/// <summary>
		/// Builds one page of users who match up to three prefix patterns. It fetches the matching
		/// rows and counts the pages, then works out the caller's cluster and site code. For each
		/// row on the page it finds the location and dial prefix and adds an item that links to
		/// that user's menu.
		/// </summary>
		public static CiscoIPPhoneMenu createCorporateDirectory(	string searchPattern1, string searchPattern2,
			                                                        string searchPattern3, string deviceName, int pageNumber,
			                                                        int directoryID, SqlInt32 tenantID, string ou, int local,
			                                                        int country, string site, ref int noPages)
		{
			// Each pattern gets a trailing %, so "sm" is passed as "sm%" and an empty pattern
			// becomes a lone "%".
			DataView v = new DataView(
				TenantUserMapDb.getSimpleTenantUsers( deviceName, tenantID, searchPattern1 + "%", searchPattern2 + "%", searchPattern3 + "%", ou, local, country, site ),
				"", "", DataViewRowState.CurrentRows );

			noPages = MathTools.ceiling( (decimal)v.Count / (decimal)Configuration.pageSize );

			// With no rows noPages is 0, and the title reads "Page 1 of 1" rather than "of 0".
			string menuTitle = "Page " + pageNumber + " of " + (noPages == 0 ? 1 : noPages);		
			string encodedTitle = PhoneUtils.phoneEncodeXML32Char( Configuration.corporateDirName );

			string siteCodeToCompare = "";
			string locationToDisplay = "";
			string user = "";
			
			int callerClusterNumber = 0;
			
			// The caller's cluster and site code are looked up only when locations are shown or a
			// cross-cluster prefixing flag is on. Otherwise callerClusterNumber stays 0, which
			// disables the DC per-user prefix branch below.
			if (Configuration.showLocationDetails || useCrossClusterPrefixing())
			{
				DeviceDs.DeviceDataTable dtDevices = DeviceDb.get(new SqlParameter("@name", deviceName));
				if (dtDevices.Rows.Count != 0)
				{
					callerClusterNumber = dtDevices[0].clusterNumber;
				
					// The site code comes from the filter of the caller device's first end user
					// for the DC source, or when the site code is not taken from CN, DC or OU. An
					// ou from the query string replaces it in every case.
					if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC || (!Configuration.siteCodeIsCN && !Configuration.siteCodeIsDC && !Configuration.siteCodeIsOU))
					{
						EndUserDeviceMapDs.EndUserDeviceMapDataTable endUserDeviceMapData = EndUserDeviceMapDb.get(new SqlParameter("@fkDevice", dtDevices[0].pkid));
						if (endUserDeviceMapData.Rows.Count != 0)
							user = endUserDeviceMapData[0].fkEndUser.ToString();

						if (user != "")
						{
							DataModel.UsersVDs.UsersVRow dtUsersV = UsersVDb.getById(user);
							siteCodeToCompare = dtUsersV.filter;
						}
					
					}
				}
				
				if (ou != "")
					siteCodeToCompare = ou;
			}

			CiscoIPPhoneMenu dir = new CiscoIPPhoneMenu( encodedTitle, menuTitle );
			if (pageNumber > 1)
				dir.imediateExpire = true;
			
			// Example: page size 10 and page 3 give rows 20 to 29. The loop also stops at v.Count,
			// so the last page can be short, and a page past the end adds no rows.
			int intStart = (pageNumber - 1) * Configuration.pageSize;
			int intEnd = pageNumber * Configuration.pageSize;

			for ( int i=intStart; (i < v.Count && i < intEnd); i++)
			{
				// The prefix and location are cleared per row so one entry's values cannot carry
				// over to the next.
				prefix = "";
				locationToDisplay = "";
				
				// The names are XML-encoded for the phone before they are joined into the display
				// text.
				string firstName = PhoneUtils.phoneEncodeXML( v[i]["FirstName"].ToString() );
				string lastName = PhoneUtils.phoneEncodeXML( v[i]["LastName"].ToString() );
				string siteCodeFilter = PhoneUtils.phoneEncodeXML( v[i]["filter"].ToString() );

				// The row's filter value, used as a site code, selects the site-details row that
				// supplies the location and, in the second prefix branch, the destination cluster.
				DataModel.CUCMSiteDetailsDs.CUCMSiteDetailsDataTable dtCucmSite = CUCMSiteDetailsDb.get(new SqlParameter("@siteCode", siteCodeFilter));
				if (Configuration.showLocationDetails && dtCucmSite.Rows.Count != 0)
					locationToDisplay = dtCucmSite[0].location;

				// For the DC source, the destination cluster is that of the first device mapped to
				// the entry's user. The prefix is taken from that cluster's site details only when
				// it differs from the caller's cluster, so entries on the caller's own cluster
				// keep an empty prefix.
				if (callerClusterNumber != 0 && useCrossClusterPrefixing() && Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC) 
				{
					DeviceDs.DeviceDataTable dtDevice = null;
					string userID = v[i]["userID"].ToString();
					EndUserDeviceMapDs.EndUserDeviceMapDataTable dtEndUserDeviceMap = EndUserDeviceMapDb.get(new SqlParameter("@fkEndUser", userID));
					if (dtEndUserDeviceMap.Count != 0)
					{
						dtDevice = DeviceDb.get(new SqlParameter("@pkid", dtEndUserDeviceMap[0].fkDevice));
						if (dtDevice.Count != 0)
						{
							if (callerClusterNumber != dtDevice[0].clusterNumber) 
							{
								dtCucmSite = CUCMSiteDetailsDb.get(new SqlParameter("@clusterNumber", dtDevice[0].clusterNumber));
								// A cluster without site details has no prefix.
								if (dtCucmSite.Count != 0)
									prefix = dtCucmSite[0].prefix;
							}
							Configuration.logger.LogDebug(string.Format("Prefixing: callerPhone: {0}, callerCluster = {1}, destCluster = {2}, prefix = {3}", deviceName, callerClusterNumber.ToString(), dtDevice[0].clusterNumber.ToString(), prefix));
						}
					}
				}

				else if (siteCodeToCompare != "" && dtCucmSite.Count != 0 && useCrossClusterPrefixing()) 
				{
					// When a site code applies and the entry's site has details, the site's
					// cluster is compared with the caller's, and a mismatch takes that site's
					// prefix.
					if (callerClusterNumber != dtCucmSite[0].clusterNumber) 
					{
						prefix = dtCucmSite[0].prefix;
					} 
					Configuration.logger.LogDebug(string.Format("Prefixing: callerPhone: {0}, callerCluster = {1}, destCluster = {2}, prefix = {3}", deviceName, callerClusterNumber.ToString(), dtCucmSite[0].clusterNumber.ToString(), prefix));
				}
				
				// This override runs after both prefix branches and wins over them. A caller on
				// the configured cluster with an entry from the configured data source gets
				// "*****". A caller off that cluster with an entry from another source gets that
				// cluster's prefix. Any other combination keeps the earlier prefix.
				if (Configuration.miroRioCustomNumberReplace) 
				{
					if (callerClusterNumber == Configuration.miroRioClusterNumber && v[i]["dataSource_guid"].ToString() == Configuration.miroRioDataSourceToReplace)
					{
							prefix = "*****";
					}
					else if (callerClusterNumber != Configuration.miroRioClusterNumber && v[i]["dataSource_guid"].ToString() != Configuration.miroRioDataSourceToReplace)
					{
						dtCucmSite = CUCMSiteDetailsDb.get(new SqlParameter("@clusterNumber", Configuration.miroRioClusterNumber));
						prefix = dtCucmSite[0].prefix;
					}
					Configuration.logger.LogDebug(string.Format("Prefixing (set special prefix MiroRio): callerCluster = {0}, destLDAP = {1}, prefix = {2}", callerClusterNumber.ToString(), v[i]["dataSource_guid"].ToString(), prefix));
				}

				// With a single match the list is skipped. Stripping "amp;" turns the XML link
				// into a plain URL, and Response.Redirect ends the request with a
				// ThreadAbortException that Page_Load catches. With one row, the loop body runs
				// only on page 1.
				if (v.Count == 1)
				{
					string urlForward = UserMenu.getUrl(host, v[0]["userId"].ToString(), prefix, deviceName).Replace("amp;", "");
					System.Web.HttpContext.Current.Response.Redirect(urlForward);
				}

				// Example: "Smith" and "Ann" give "Smith, Ann", and an empty first name gives
				// "Smith" with no comma. When locations are shown, the parentheses are added even
				// for an empty location, as "Smith ()".
				string displayData = lastName;
				if (firstName != "" && lastName != "" ) displayData += ", ";
				displayData += firstName;				
				if (Configuration.showLocationDetails) displayData = displayData + " (" + locationToDisplay + ")";
				// The link carries this row's prefix, which is why the prefix is worked out again
				// for each row.
				string nextLevel = UserMenu.getUrl( host, v[i]["userId"].ToString(), prefix, deviceName );
				dir.AddItem( displayData, nextLevel );
			}
			
			// An empty result still gets one item, linked to Exit, so the menu is never blank.
			if ( v.Count == 0 )
			{
				dir.AddItem( "No users matching search criteria.", "SoftKey:Exit" );
			}
			
			// getSoftKeys reads the static prefix, which now holds the value left by the last row
			// processed; host and device name are the request's.
			dir.softKeyItemCollection = getSoftKeys( searchPattern1, searchPattern2, searchPattern3,
													deviceName, pageNumber, directoryID, noPages, ou, local, country, site );
			
			// The Select key is added only when at least one page exists, so the "no users" item
			// has no Select key.
			if ( noPages > 0 )
			{
				dir.softKeyItemCollection.add( new CiscoIPSoftKeyItem( "Select", "SoftKey:Select", "1" ) );
			}
			
			return dir;
		}
		
		/// <summary>
		/// True when any one of the three cross-cluster prefixing settings is on.
		/// </summary>
		private static bool useCrossClusterPrefixing()
		{
			return ( Configuration.useCrossClusterPrefixing1 || Configuration.useCrossClusterPrefixing2 || Configuration.useCrossClusterPrefixing3 );
		}

		/// <summary>
		/// Lists one page of site values from getFilters. Each entry links to the directory service
		/// with that value as the site filter. The Prev/Next links add siteSearch=1 so that paging
		/// stays in this list.
		/// </summary>
		public static CiscoIPPhoneMenu getSitesDirectory( string searchPattern1, string searchPattern2, string searchPattern3,
		                                                  string deviceName, int pageNumber, int directoryID, SqlInt32 tenantID,
		                                                  string ou, int local, int country )		
		{
			string encodedTitle = PhoneUtils.phoneEncodeXML32Char( Configuration.corporateDirName );
			string prompt = PhoneUtils.phoneEncodeXML( String.Format("Select {0}..", Configuration.siteSearchSoftKeyLabel ) );
DataTable siteCodeTable = LdapUsersDb.getFilters();
			CiscoIPPhoneMenu dir = new CiscoIPPhoneMenu( encodedTitle, prompt );
			
			// The page count uses every row, including rows with empty values that the loop skips.
			int noPages = MathTools.ceiling( (decimal)siteCodeTable.Rows.Count / (decimal)Configuration.pageSize );
			if ( noPages > 1 )
			{
				dir.prompt = String.Format("Select {0}.  pg({1}/{2})", Configuration.submitSoftKeyLabel, pageNumber, noPages);
			}
			if (pageNumber > 1)
				dir.imediateExpire = true;
			
			int intStart = (pageNumber - 1) * Configuration.pageSize;
			int intEnd = pageNumber * Configuration.pageSize;

			// A filter column of "l", in any case, reads the city column; any other setting is
			// used as the column name.
			string column = Configuration.filterColumn.ToLower()=="l" ? "city" : Configuration.filterColumn;
			for ( int i=intStart; (i < siteCodeTable.Rows.Count && i < intEnd); i++)
			{
				// Skipped rows still take slots on the page, so a page can show fewer than
				// pageSize items.
				if (siteCodeTable.Rows[i][column].ToString() == "")
				{continue;}
				string siteCode = PhoneUtils.phoneEncodeXML( siteCodeTable.Rows[i][column].ToString() );
				string nextLevel = AppGalmetraService.getUrlNoPred( host, directoryID, deviceName, ou, 0, local, country, System.Web.HttpUtility.UrlEncode(siteCodeTable.Rows[i][column].ToString()) );
				dir.AddItem( siteCode, nextLevel );
			}

			// A page whose rows were all empty, or a page past the end, gets a "none found" prompt
			// instead of items.
			if ( dir.menuItemCollection.count == 0 )
			{
				dir.prompt = String.Format("No {0} found", Configuration.submitSoftKeyLabel );
			}

			if (pageNumber < noPages)
			{
				// The site argument is empty because the site list is not itself filtered by site.
				string urlNext = getUrl( host, searchPattern1, searchPattern2, searchPattern3,
								pageNumber + 1, directoryID, deviceName, prefix, ou, local, country, "" ) + "&amp;siteSearch=1";
	 
				dir.softKeyItemCollection.add( new CiscoIPSoftKeyItem( "Next Pg", urlNext, "4" ) );
			}
			
			if (pageNumber > 1)	{
				string urlBack = getUrl( host, searchPattern1, searchPattern2, searchPattern3,
								pageNumber - 1, directoryID, deviceName, prefix, ou, local, country, "" ) + "&amp;siteSearch=1";
	 
				dir.softKeyItemCollection.add( new CiscoIPSoftKeyItem( "Prev Pg", urlBack, "2" ) );
			}
			
			dir.softKeyItemCollection.add( new CiscoIPSoftKeyItem( "Exit", "SoftKey:Exit", "3" ) );

			if ( noPages > 0 )
			{
				dir.softKeyItemCollection.add( new CiscoIPSoftKeyItem( "Select", "SoftKey:Select", "1" ) );
			}
			
			return dir;
		}

		/// <summary>
		/// Builds one page of a custom directory. The field with list role 1 gives both the item
		/// text and the sort order, and the search fields filter the rows. Each item opens that
		/// entry's numbers by its row id.
		/// </summary>
		public static CiscoIPPhoneMenu createCustomDir(	string searchPattern1, string searchPattern2, string searchPattern3,
			                                            string deviceName, int pageNumber, int directoryID, ref int noPages)
		{
			string directoryEntryField = "";
			
			DataModel.DirectoryFieldDs.DirectoryFieldDataTable dtDirectoryFieldDirEnt;
			dtDirectoryFieldDirEnt = DirectoryFieldDb.getDirectoryFields(
					new SqlParameter("@directoryID", directoryID),
					new SqlParameter("@directoryListRole", 1) );
			
			if (dtDirectoryFieldDirEnt.Count != 0)
			{
				// Example: field number 4 gives the column "field4". A directory with no list
				// field throws, and the phone gets the error through Page_Load.
				directoryEntryField = "field" + dtDirectoryFieldDirEnt[0].fieldNumber.ToString();
			}
			else
			{
				throw new Exception("There is no directory entry field defined for this directory");
			}
			
			string rowFilter = getCustomDirRowFilter( searchPattern1, searchPattern2, searchPattern3, directoryID );

			// The filter string from getCustomDirRowFilter is applied by the DataView, with rows
			// sorted ascending on the entry column.
			DataView v = new DataView(DirectoryRowDb.getDirectoryRows( new SqlParameter("@directoryID", directoryID ) ),
				rowFilter, directoryEntryField + " asc", DataViewRowState.CurrentRows );

			noPages = MathTools.ceiling( (decimal)v.Count / (decimal)Configuration.pageSize );
			string menuTitle = "Page " + pageNumber + " of " + (noPages == 0 ? 1 : noPages);

			string directoryName = "";
			
			DataModel.DirectoryDs.DirectoryDataTable dtDirectory = DirectoryDb.getDirectories(
				new SqlParameter("@id", directoryID ) );
			
			// An unknown directory ID leaves the title empty while still listing its rows.
			if (dtDirectory.Count > 0)
			{		
				directoryName = dtDirectory[0].name;
			}
			
			CiscoIPPhoneMenu dir = new CiscoIPPhoneMenu( PhoneUtils.phoneEncodeXML32Char(directoryName), menuTitle );
			if (pageNumber > 1)
				dir.imediateExpire = true;
			
			int intStart = (pageNumber - 1) * Configuration.pageSize;
			int intEnd = pageNumber * Configuration.pageSize;

			for ( int i=intStart; (i < v.Count && i < intEnd); i++)
			{
				string name = PhoneUtils.phoneEncodeXML( v[i][directoryEntryField].ToString() );
				// int.Parse throws when the row id is not integer text, and that error reaches the
				// phone through handlePhoneError.
				string nextLevel = CustomDirNumberList.getUrl( host, directoryID, int.Parse( v[i]["id"].ToString() ) );
				dir.AddItem( name, nextLevel );
			}

			// Custom directories carry no ou, local, country or site, so the paging links pass
			// empty strings and zeros.
			dir.softKeyItemCollection = getSoftKeys( searchPattern1, searchPattern2, searchPattern3,
													 deviceName, pageNumber, directoryID, noPages, "", 0, 0, "" );
			
			if ( noPages > 0 )
			{
				dir.softKeyItemCollection.add( new CiscoIPSoftKeyItem( "Select", "SoftKey:Select", "1" ) );
			}
			
			return dir;
		}
		
		/***
		 * Generates a CiscoIPItemCollection with the appropriate next page and back page links
		 * for a paged Galmetra result set.
		 * @searchPattern1 part of the search filter spelled out to the first alphanumeric character.
		 * @searchPattern2 part of the search filter spelled out to the second alphanumeric character
		 * @searchPattern3 part of the search filter spelled out to the third alphanumeric character
		 * @deviceName the IP Phone device calling this script 
		 * @pageNumber the current page
		 * @directoryID the directory number used to lookup directory entries and the directory element used for menu item call-backs.
		 * @Returns a CiscoIPItemCollection of links to Prev Page and Next Page based on the current page number.
		 ***/
		public static CiscoIPItemCollection getSoftKeys( string searchPattern1, string searchPattern2, string searchPattern3,
			                                             string deviceName, int pageNumber, int directoryID, int noPages, 
			                                             string ou, int local, int country, string site )
		{
			// The key positions are Select 1 (added by callers), Prev 2, Exit 3 and Next 4.
			// Example: page 2 of 3 gets Prev, Next and Exit, and page 1 of 1 gets only Exit. The
			// site is encoded here because getUrl inserts it raw.
			CiscoIPItemCollection c = new CiscoIPItemCollection();

			
			if (pageNumber < noPages)
			{
				string urlNext = getUrl( host, searchPattern1, searchPattern2, searchPattern3,
								pageNumber + 1, directoryID, deviceName, prefix, ou, local, country, System.Web.HttpUtility.UrlEncode(site) );
	 
				c.add( new CiscoIPSoftKeyItem( "Next Pg", urlNext, "4" ) );
			}
			
			if (pageNumber > 1)	{
				string urlBack = getUrl( host, searchPattern1, searchPattern2, searchPattern3,
								pageNumber - 1, directoryID, deviceName, prefix, ou, local, country, System.Web.HttpUtility.UrlEncode(site) );
	 
				c.add( new CiscoIPSoftKeyItem( "Prev Pg", urlBack, "2" ) );
			}
			
			c.add( new CiscoIPSoftKeyItem( "Exit", "SoftKey:Exit", "3" ) );

			return c;
		}

		/// <summary>
		/// Builds a DataView row filter from the directory's search fields (those with a nonzero
		/// searchFieldRole), ordered by role. The first three patterns are matched in turn against
		/// the first three fields. Example: fields 3 and 5 with patterns "sm" and "j" give " 1=1
		/// and field3 like 'sm%'  and field5 like 'j%' ".
		/// </summary>
		public static string getCustomDirRowFilter( string searchPattern1, string searchPattern2, string searchPattern3, int directoryID )
		{
			
			DataView dvSearchEnabledFields =
				new DataView(DirectoryFieldDb.getDirectoryFields(" searchFieldRole != " + 0,
				new SqlParameter("@directoryID", directoryID ) ), "", " searchFieldRole asc ",
				DataViewRowState.CurrentRows );

			// The "1=1" seed lets each clause begin with "and", and with no search fields the
			// filter keeps every row.
			string rowFilter = " 1=1 "; 
			if (dvSearchEnabledFields.Count >= 1)
			{
				rowFilter += String.Format(" and {0} like '{1}' ", "field"+dvSearchEnabledFields[0]["fieldNumber"].ToString(), escapeRowFilterValue(searchPattern1) +'%' );
			}
			if (dvSearchEnabledFields.Count >= 2)
			{
				rowFilter += String.Format(" and {0} like '{1}' ", "field"+ dvSearchEnabledFields[1]["fieldNumber"].ToString(), escapeRowFilterValue(searchPattern2) +'%' );
			}
			if (dvSearchEnabledFields.Count >= 3)
			{
				rowFilter += String.Format(" and {0} like '{1}' ", "field"+dvSearchEnabledFields[2]["fieldNumber"].ToString(), escapeRowFilterValue(searchPattern3) +'%' );
			}
			
			return rowFilter;
		}

		private static string escapeRowFilterValue( string value )
		{
			// Doubling quotes keeps a value such as O'Neil inside the quoted literal as O''Neil. A
			// null value becomes empty, so its clause matches with a lone %.
			return (value ?? "").Replace("'", "''");
		}
		#endregion create Dirs

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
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

		}
		#endregion

	}
}
