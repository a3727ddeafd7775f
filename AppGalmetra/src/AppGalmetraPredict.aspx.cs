/*
 * Serves a phone-driven predictive directory search. Each request carries the digits pressed so
 * far in the filter query parameter. The page answers with an XML menu that either offers nine
 * keypad items to extend that filter or lists the matching entries. Page_Load refreshes cached
 * data, resolves the phone's tenant from its device name, then routes to createSitesDirectory for
 * a paged site picker or to createPredictiveDirectory for the search itself.
 * createPredictiveDirectory decodes the filter's trailing control letter and counts matches, then
 * picks getCorporateDirectoryPredictive for the keypad menu or
 * getDirectoryResult/getCustomDirectoryResult for a paged list. Every link is built by getUrl, so
 * page, site, ou and directory travel between requests only in the query string.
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
using System.Web.Configuration;
using App_Galmetra.DataModel;
using System.Data.SqlTypes;
using System.Xml.Serialization;
using System.IO;
using System.Data.SqlClient;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Runtime.CompilerServices;
using System.Web.Caching;
using App_Galmetra;
using AVVID.PhoneControl;
using Shared;
using AVVID.XML;

/// <summary>
/// Description: Company Directory predictive search
///
/// http://host/phone/PhonePages/AppGalmetraPredict.aspx?name=SEPDEVICENAME.....&amp;pg=1&amp;filter=20
///
/// Required Query String Parameters:
/// name - Device Name
/// pg - Page Number
///
/// Optional Query String Parameters:
/// filter - Predict text for search
/// directoryID - 0 for Corporate directory, otherwise the ID of a custom directory
/// </summary>

namespace App_Galmetra
{
    /// <summary>
    /// Page handler whose Page_Load writes phone XML for each request; the public static builders
    /// also read host from the current HttpContext, so they only work while a request is being
    /// served.
    /// </summary>
    public class AppGalmetraPredict : Page
    {
        /// <summary>
        /// Corporate directory id; createPredictiveDirectory tests directoryID against the literal
        /// 0 for the same case, and the directoryID query parameter defaults to 0.
        /// </summary>
        public const int DIRECTORY_CORPORATE = 0;
        public const int DIRECTORY_ALL = -1;

        /// <summary>
        /// Returns URL to this page.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="deviceName"></param>
        /// <param name="directoryID"></param>
        /// <param name="filter"></param>
        /// <param name="pageNumber"></param>
        /// <param name="ou"></param>
        /// <param name="local"></param>
        /// <param name="country"></param>
        /// <returns></returns>
        public static string getUrl(string host, string deviceName, int directoryID, string filter, int pageNumber, string ou, int local, int country, string site)
        {
            // Filter is placed last so callers can extend it by appending a digit, "s" or "b" to
            // the returned string; with filter "52", appending "3" requests "523". Separators are
            // "&amp;" because the URL is embedded in phone XML, and values are inserted as given,
            // so callers encode site themselves.
            return string.Format("http://{0}/{1}/PhonePages/AppGalmetraPredict.aspx?pg={2}&amp;name={3}&amp;directoryID={4}&amp;ou={5}&amp;local={6}&amp;country={7}&amp;site={8}&amp;filter={9}",
                host, Configuration.virtualDirectory, pageNumber, deviceName, directoryID, ou, local, country, site, filter);
        }

        private static string host
        {
            // Authority includes the port when it is not the default, so generated links point
            // back at the same host and port the phone used.
            get { return HttpContext.Current.Request.Url.Authority; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Cached call-manager and user data are refreshed before any lookup, so the tenant
                // mapping and the searches below see current rows; the data source type chooses
                // between the user refresh and the LDAP directory update.
                Utils.refreshCMData(false, true);
                if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC)
                {
                    Utils.refreshUsers(false, true);
                }
                else
                {
                    Utils.updateDirectoriesLdapNew(false, true);
                }
                // Missing parameters become empty strings or the numeric defaults below: page 1,
                // and 0 for siteSearch, local, country and directoryID, where 0 selects the
                // corporate directory.
                string filter = Shared.Converter.toString(Request.QueryString["filter"]);
                string deviceName = Shared.Converter.toString(Request.QueryString["name"]);
                string ou = Shared.Converter.toString(Request.QueryString["ou"]);
                string site = Shared.Converter.toString(Request.QueryString["site"]);
                int pageNumber = Shared.Converter.intValue(Request.QueryString["pg"], 1);
                int siteSearch = Shared.Converter.intValue(Request.QueryString["siteSearch"], 0);
                int local = Shared.Converter.intValue(Request.QueryString["local"], 0);
                int country = Shared.Converter.intValue(Request.QueryString["country"], 0);
                int directoryID = Shared.Converter.intValue(Request.QueryString["directoryID"], 0);

                SqlInt32 tenantID;

                // In tenant mode the tenant starts as unknown and must be resolved from the
                // phone's tenant-site mapping; without tenants it starts as NO_TENANT, though a
                // mapping row for the device still overrides it.
                if (Configuration.siteType != SITE_TYPE.NO_TENANT)
                {
                    tenantID = TenantDb.UNKNOWN_TENANT;
                }
                else
                {
                    tenantID = TenantDb.NO_TENANT;
                }

                SqlGuid siteID;

                // The mapping is looked up by the device name from the query string; no row leaves
                // the starting tenant in place.
                TenantSiteMapDs.TenantSiteMapRow tenantSiteMapRow = TenantSiteMapDb.getPhoneSiteData(deviceName);

                if (tenantSiteMapRow != null)
                {
                    tenantID = tenantSiteMapRow.tenantFk;
                    siteID = tenantSiteMapRow.siteFk;
                }

                // Reached only in tenant mode when the device has no mapping row; the exception is
                // reported by handlePhoneError instead of a menu being written.
                if (tenantID == TenantDb.UNKNOWN_TENANT)
                {
                    throw new Exception("Unknown tenant for phone " + deviceName + ". Please refresh Call Manager data and check tenants associations.");
                }

                // In this page, only the site list's Next/Prev links add siteSearch=1, so paging
                // stays in the site picker while choosing a site returns to predictive search.
                if (siteSearch == 1)
                {
                    Utils.writeXMLToPhone(createSitesDirectory(deviceName, directoryID, filter, tenantID, pageNumber, local, country, ou));
                }
                else
                {
                    Utils.writeXMLToPhone(createPredictiveDirectory(deviceName, directoryID, filter, tenantID, pageNumber, local, country, ou, site));
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Response.Redirect to a single user's menu ends the request this way; no error.
            }
            catch (Exception error)
            {
                // Every other failure, including a non-numeric or overflowing filter in
                // Int32.Parse, is reported through handlePhoneError rather than as a menu.
                Utils.handlePhoneError(error);
            }
        }

        /// <summary>
        /// Creates the predictive directory menu to be shown to the user.
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="directoryID"></param>
        /// <param name="filter"></param>
        /// <param name="tenantID"></param>
        /// <param name="pageNumber"></param>
        /// <param name="local"></param>
        /// <param name="country"></param>
        /// <param name="ou"></param>
        /// <returns>Menu with Directory Results</returns>
        public CiscoIPPhoneMenu createPredictiveDirectory(string deviceName, int directoryID, string filter, SqlInt32 tenantID, int pageNumber, int local, int country, string ou, string site)
        {
            // When set, the keypad menu is skipped and the result list is built directly; only a
            // trailing "s" sets it.
            bool forceList = false;

            // A trailing "b" is the back soft key: it removes the "b" and the digit before it, so
            // "523b" becomes "52" and "5b" becomes ""; "b" alone also resets to an empty filter.
            if (filter.EndsWith("b"))
            {
                if (filter == "b")
                {
                    filter = "";
                }
                else
                {
                    filter = filter.Substring(0, filter.Length - 2);
                }
            }

            // A trailing "s" comes from the submit key or the paging keys of getSoftKeys; "52s"
            // becomes "52" with forceList set. The "b" test runs first, so "52sb" is handled as
            // back and yields "52".
            if (filter.EndsWith("s"))
            {
                filter = filter.Substring(0, filter.Length - 1);
                forceList = true;
            }

            // An empty filter maps to 0, which below means no filter; keypad items built here
            // append only digits 1 to 9.
            int searchInt = (filter == "") ? 0 : Int32.Parse(filter);

            // A single digit needs no reversal; longer filters pass through MathTools.reverseInt,
            // and searchStr carries the result as text for the queries.
            if (filter.Length > 1)
            {
                //Make the filtering left to right
                searchInt = MathTools.reverseInt(Int32.Parse(filter));
            }

            String searchStr = searchInt.ToString();

            CiscoIPPhoneMenu directoryMenu = null;

            // 0 is the corporate directory; any other id is treated as a custom directory.
            if (directoryID == 0) //Corporate Directory
            {
                DataTable users = null;
                int numUsers = 0;
                // With no filter only the total count is fetched; users stays null, so
                // filterString stays empty and the title shows only dashes.
                if (searchStr != "0")
                {
                    users = TenantUserMapDb.findTenantUserPredictive(tenantID, searchStr, local, country, deviceName, ou, site);
                }
                else
                {
                    numUsers = TenantUserMapDb.getTenantUsersCount(tenantID, ou, local, country, deviceName, site);
                }

                string filterString = "";

                if (users != null && users.Rows.Count != 0)
                {
                    // Once there are matching rows, the count is taken again for the same search
                    // value, so numUsers follows the current filter.
                    numUsers = TenantUserMapDb.getTenantUsersCount(tenantID, searchStr, local, country, deviceName, ou, site);

                    // Picks which value of the first match the typed digits stand for: its first
                    // name when firstNameCode ends with the search value, else its last name when
                    // lastNameCode does, else its filter column.
                    filterString = (users.Rows[0]["firstNameCode"].ToString().EndsWith(searchInt.ToString())) ? users.Rows[0]["firstName"].ToString()
                        : (users.Rows[0]["lastNameCode"].ToString().EndsWith(searchInt.ToString())) ? users.Rows[0]["lastName"].ToString() : users.Rows[0]["filter"].ToString();

                    // The label keeps as many characters as digits were typed: filter "52" with
                    // first name "Jake" gives "Ja", padded later to "Ja-------".
                    if (filterString.Length > filter.Length)
                        filterString = filterString.Substring(0, filter.Length);
                }

                // Exactly one match, or a submit, leads to the list; for the corporate directory
                // getDirectoryResult turns a single row into a redirect to that user's menu. Zero
                // or several matches keep the keypad menu.
                if (forceList == false && numUsers != 1)
                {
                    directoryMenu = getCorporateDirectoryPredictive(deviceName, directoryID, tenantID, filter, numUsers, filterString, ou, local, country, site);
                    directoryMenu.imediateExpire = true;
                }
                else
                {
                    // The no-filter value 0 is turned back into an empty string before the list
                    // query.
                    searchStr = (searchStr == "0") ? "" : searchStr;
                    users = TenantUserMapDb.findTenantUsersPredictive(tenantID, searchStr, local, country, deviceName, ou, site);

                    // The stripped filter, in typed order, is passed on so the paging links can
                    // rebuild it.
                    directoryMenu = getDirectoryResult(deviceName, tenantID, filter, users, pageNumber, ou, directoryID, local, country, site);

                }

            }
            else
            {
                // Custom directory predictive search

                DataTable users = null;
                int nrofusers = 0;

                if (searchStr != "0")
                {
                    // The custom branch mirrors the corporate one, using directory-scoped queries
                    // and no tenant filter.
                    users = TenantUserMapDb.findCustomUserPredictive(directoryID, searchStr, deviceName);
                }
                else
                {
                    nrofusers = TenantUserMapDb.getCustomUsersCount(directoryID);
                }

                string filterString = "";
                // Search columns default to field1 and are replaced by the first three fields with
                // a non-zero searchFieldRole in the order returned; with fewer than three such
                // fields the rest stay field1.
                string field1 = "field1";
                string field2 = "field1";
                string field3 = "field1";

                if (users != null && users.Rows.Count != 0)
                {
                    DirectoryFieldDs.DirectoryFieldDataTable searcFieldsTable;

                    // The condition text is concatenated to " searchFieldRole != 0"; only the
                    // directory id is passed as a parameter.
                    searcFieldsTable = DirectoryFieldDb.getDirectoryFields(" searchFieldRole != " + 0
                        , new SqlParameter("@directoryID", directoryID));


                    if (searcFieldsTable.Rows.Count > 0)
                    {
                        field1 = "field" + searcFieldsTable[0].fieldNumber.ToString();
                    }
                    if (searcFieldsTable.Rows.Count > 1)
                    {
                        field2 = "field" + searcFieldsTable[1].fieldNumber.ToString();
                    }
                    if (searcFieldsTable.Rows.Count > 2)
                    {
                        field3 = "field" + searcFieldsTable[2].fieldNumber.ToString();
                    }
                    

                    nrofusers = TenantUserMapDb.getCustomUsersCount(directoryID, searchStr, deviceName);


                    // Same choice as in the corporate branch, using firstSearchCode and
                    // secondSearchCode and the configured field columns.
                    filterString = (users.Rows[0]["firstSearchCode"].ToString().EndsWith(searchInt.ToString())) ? users.Rows[0][field1].ToString()
                        : (users.Rows[0]["secondSearchCode"].ToString().EndsWith(searchInt.ToString())) ? users.Rows[0][field2].ToString() : users.Rows[0][field3].ToString();

                    if (filterString.Length > filter.Length)
                        filterString = filterString.Substring(0, filter.Length);
                }

                if (forceList == false && nrofusers != 1)
                {
                    directoryMenu = getCorporateDirectoryPredictive(deviceName, directoryID, tenantID, filter, nrofusers, filterString, ou, local, country, site);
                    directoryMenu.imediateExpire = true;
                }
                else
                {
                    searchStr = (searchStr == "0") ? "" : searchStr;
                    users = TenantUserMapDb.findCustomUsersPredictive(directoryID, searchStr, deviceName);
                    // For custom directories a single match is shown as a one-line list; nothing
                    // redirects here.
                    directoryMenu = getCustomDirectoryResult(deviceName, directoryID, tenantID, filter, users, pageNumber, ou);
                }
            }

            // Every path above assigns directoryMenu, so the log call always has a built menu.
            Configuration.logger.LogDebug("directory: " + directoryMenu.ToString());

            return directoryMenu;

        }

        /// <summary>
        /// Creates predictive results directory when the number of users is greater than one.
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="directoryID"></param>
        /// <param name="filter"></param>
        /// <param name="currentNumUsers"></param>
        /// <param name="filterText"></param>
        /// <param name="ou"></param>
        /// <param name="local"></param>
        /// <param name="country"></param>
        /// <param name="site"></param>
        /// <returns></returns>
        private CiscoIPPhoneMenu getCorporateDirectoryPredictive(string deviceName, int directoryID, SqlInt32 tenantID, string filter, int currentNumUsers, string filterText, string ou, int local, int country, string site)
        {
            // Pads the label to at least nine characters with "-" and leaves longer labels
            // unchanged, so a single site-code digit "4" becomes "4--------".
            for (int i = filterText.Length; i < 9; i++)
            {
                filterText += "-"; //filterText when directory is Site Codes is a single digit and the title gets confusing without padding
            }

            string title = Configuration.corporateDirName;
            string name = PhoneUtils.phoneEncodeXML32Char(filterText + " " + title);
            // An empty site reads as "ALL"; with local set, the caller's own site from
            // getSiteLabel is shown instead, or "can't find site".
            string currentSite = site == "" ? "ALL" : site;

            if (local == 1)
            {
                currentSite = getSiteLabel(deviceName);
            }

            // For example "12 users (site: ALL)"; the count is whatever createPredictiveDirectory
            // passed in.
            string message = PhoneUtils.phoneEncodeXML32Char(string.Format("{0} users (site: {1})", currentNumUsers, currentSite));

            // The same prompt fills all nine keypad items; the four "\r" separate the main message
            // from the footer.
            string prompt = PhoneUtils.phoneEncodeXML64Char(String.Format("{0}\r\r\r\r{1}",
                Configuration.predictiveDirectoryMessage, Configuration.predictiveDirectoryFooterMessage));

            CiscoIPPhoneMenu menu =
                (CiscoIPPhoneMenu)
                CiscoIPPhoneMenu.CreateMenu(
                    IPPhoneClientType.Cisco, name, message);

            // The device lookup only decides whether to switch to a graphic menu for PNG-capable
            // phones; an unknown device keeps the plain text menu.
            using (DeviceDs.DeviceDataTable devices = DeviceDb.get(new SqlParameter("@name", deviceName)))
            {
                Configuration.logger.LogDebug(String.Format("Got {0} devices", devices.Count));
                if (devices.Count > 0)
                {
                    Configuration.logger.LogDebug(String.Format("Got device with name {0}", deviceName));
                    int model = 7;
                    Int32.TryParse(devices[0].model, out model);
                    PhoneCapabilities phoneCaps = new PhoneCapabilities(PhoneTypeUtils.getPhoneTypeFromModelNumber(model, PhoneType.PhoneTypeCisco));
                    if (phoneCaps.canDisplayPNGImage)
                    {
                        Configuration.logger.LogDebug(String.Format("Set UseGraphicFileMenu for phone model {0}", model));
                        // Phones with a screen width of 498 or a height of 140 or less get no
                        // offset; the rest get x 16 and y 24 for the image from
                        // GetDirectoryMessage.aspx.
                        int yoffset = (phoneCaps.screenWidth == 498 || phoneCaps.screenHeight <= 140) ? 0 : 24;
                        int xoffset = (phoneCaps.screenWidth == 498 || phoneCaps.screenHeight <= 140) ? 0 : 16;
                        menu.UseGraphicFileMenu(String.Format("http://{0}/{1}/PhonePages/GetDirectoryMessage.aspx?model={2}", host, Configuration.virtualDirectory, model), xoffset, yoffset);
                    }
                }
            }

            // Page 1 and the current filter are used, so each keypad choice restarts at the first
            // result page with the filter extended.
            string url = getUrl(host, deviceName, directoryID, filter, 1, ou, local, country, HttpUtility.UrlEncode(site));

            // Items 1 to 9 append their own digit: with filter "52", item 3 requests "523".
            for (int i = 1; i < 10; i++)
            {
                menu.AddItem(prompt, url + i.ToString());
            }

            // Create SoftKeys in same page for wrap around
            menu.AddSoftKey(Configuration.submitSoftKeyLabel, url + "s");
            // Submit appends "s" and this back key appends "b"; createPredictiveDirectory strips
            // either on the next request, so "52b" returns to "5".
            menu.AddSoftKey("&lt;&lt;", url + "b");
            menu.AddSoftKey("Exit", "SoftKey:Exit");
            return menu;
        }

        /// <summary>
        /// Get the site label for the specified device.
        /// </summary>
        /// <param name="deviceName">The name of the device.</param>
        /// <returns>The site label.</returns>
        private string getSiteLabel(string deviceName)
        {
            // Returns the filter value of the first end user mapped to the device; a missing
            // device or end user falls through to "can't find site".
            DeviceDs.DeviceDataTable devices = DeviceDb.get(new SqlParameter("@name", deviceName));
            if (devices.Rows.Count != 0)
            {
                string endUserId = "";
                // this causes a null reference exception when the device has no associated end users in Tenant_User_Map...
                // although the end user exists in the system so the lookup doesn't break further down...
                // so only do the lookup here if an end user exists for this device.
                DataModel.EndUserDeviceMapDs.EndUserDeviceMapDataTable endUserDeviceMaps = EndUserDeviceMapDb.get(new SqlParameter("@fkDevice", devices[0].pkid));
                // check to ensure at least one endUser exists before executing another select...
                if (endUserDeviceMaps.Rows.Count != 0)
                {
                    // should be only one, right? for the curdevice, look in the Tenant_User_Map
                    endUserId = endUserDeviceMaps[0].fkEndUser.ToString();
                }
                // if there is one, and its not empty, find the user, and use their filter
                if (endUserId != "")
                {
                    // get the User's filter.
                    return UsersVDb.getById(endUserId).filter;
                }
            }
            return "can't find site";
        }

        /// <summary>
        /// Creates a sites result directory to be shown to the user.
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="directoryID"></param>
        /// <param name="filter"></param>
        /// <param name="tenantID"></param>
        /// <param name="pageNumber"></param>
        /// <param name="local"></param>
        /// <param name="country"></param>
        /// <param name="ou"></param>
        /// <returns>Menu with List of sites Results</returns>
        public CiscoIPPhoneMenu createSitesDirectory(string deviceName, int directoryID, string filter, SqlInt32 tenantID, int pageNumber, int local, int country, string ou)
        {
            string title = PhoneUtils.phoneEncodeXML32Char(Configuration.corporateDirName);
            string message = PhoneUtils.phoneEncodeXML("Select " + Configuration.siteSearchSoftKeyLabel + ".");
            // Each row is a candidate site; its configured column supplies both the label and the
            // site value in the link.
            DataTable filters = LdapUsersDb.getFilters();

            CiscoIPPhoneMenu menu =
                (CiscoIPPhoneMenu)
                CiscoIPPhoneMenu.CreateMenu(
                    IPPhoneClientType.Cisco, title, message);

            // Pages round up, so 25 sites with a page size of 10 give 3 pages; an empty table
            // gives 0 pages, and then no Select key is added.
            int pages = MathTools.ceiling((decimal)filters.Rows.Count / (decimal)Configuration.pageSize);
            if (pages > 1)
            {
                menu.prompt = string.Format("Select {0}.  pg({1}/{2})", Configuration.siteSearchSoftKeyLabel, pageNumber, pages);
            }

            if (pageNumber > 1)
            {
                menu.imediateExpire = true;
            }

            // Page 2 with page size 10 covers rows 10 to 19; a page past the end yields no items
            // and the "No ... found" prompt.
            int min = (pageNumber - 1) * Configuration.pageSize;
            int max = pageNumber * Configuration.pageSize;

            // A filterColumn of "l", in any case, reads the city column; any other value is used
            // as the column name.
            string firstField = (Configuration.filterColumn.ToLower() == "l" ? "city" : Configuration.filterColumn);
            for (int i = min; i < filters.Rows.Count && i < max; i++)
            {
                // Rows with an empty value are skipped, so a page can show fewer than pageSize
                // items while the page count still includes them.
                if (filters.Rows[i][firstField].ToString() != "")
                {
                    String filterName = PhoneUtils.phoneEncodeXML(filters.Rows[i][firstField].ToString());
                    // Choosing a site leaves siteSearch off the link, so the phone returns to
                    // predictive search on page 1, limited to that site.
                    string url = getUrl(host, deviceName, directoryID, filter, 1, ou, local, country, HttpUtility.UrlEncode(filters.Rows[i][firstField].ToString()));
                    menu.AddItem(filterName, url);
                }
            }
            if (menu.menuItemCollection.count == 0)
            {
                menu.prompt = string.Format("No {0} found", Configuration.siteSearchSoftKeyLabel);
            }

            // Create additional SoftKeys. Note Next
            if (pageNumber < pages)
            {
                // Paging links clear the site and add siteSearch=1 so Page_Load routes back to
                // this list.
                string nextPageUrl = getUrl(host, deviceName, directoryID, filter, pageNumber + 1, ou, local, country, "") + "&amp;siteSearch=1";
                // The third argument is the soft key position: Select 1, Prev 2, Exit 3, Next 4,
                // the same as in getSoftKeys.
                menu.softKeyItemCollection.add(new CiscoIPSoftKeyItem("Next Pg", nextPageUrl, "4"));
            }

            // Create SoftKeys. Note Previous
            if (pageNumber > 1)
            {
                string previousPageUrl = getUrl(host, deviceName, directoryID, filter, pageNumber - 1, ou, local, country, "") + "&amp;siteSearch=1";
                menu.softKeyItemCollection.add(new CiscoIPSoftKeyItem("Prev Pg", previousPageUrl, "2"));
            }

            menu.softKeyItemCollection.add(new CiscoIPSoftKeyItem("Exit", "SoftKey:Exit", "3"));
            if (pages > 0)
            {
                menu.softKeyItemCollection.add(new CiscoIPSoftKeyItem("Select", "SoftKey:Select", "1"));
            }

            return menu;
        }


        /// <summary>
        /// Generates the XML that presents the results to the user
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="directoryID"></param>
        /// <param name="filter"></param>
        /// <param name="users"></param>
        /// <param name="tenantID"></param>
        /// <param name="pageNumber"></param>
        /// <param name="local"></param>
        /// <param name="country"></param>
        /// <param name="ou"></param>
        /// <returns></returns>
        public static CiscoIPPhoneMenu getDirectoryResult(string deviceName, SqlInt32 tenantID, string filter, DataTable users, int pageNumber, string ou, int directoryID, int local, int country, string site)
        {
            // Zero rows give 0 pages, but the subtitle still reads "Page 1 of 1".
            int pages = MathTools.ceiling((decimal)users.Rows.Count / (decimal)Configuration.pageSize);
            string subTitle = "Page " + pageNumber + " of " + ((pages == 0) ? 1 : pages);
            string corpDir = PhoneUtils.phoneEncodeXML32Char(Configuration.corporateDirName);
            string location = "";
            string userSiteCode = "";
            string curruserId = "";

            int clusterNumber = 0; // default to cluster 0 (assume cluster 0 => single cluster)

            // The caller's cluster and own site code are looked up only when locations are shown
            // or prefixing is on; otherwise clusterNumber stays 0 and userSiteCode stays empty, so
            // the cluster comparisons below do nothing.
            if (Configuration.showLocationDetails || useCrossClusterPrefixing())
            {
                DeviceDs.DeviceDataTable devices = DeviceDb.get(new SqlParameter("@name", deviceName));
                if (devices.Rows.Count != 0)
                {
                    clusterNumber = devices[0].clusterNumber;

                    // this lookup only works using the deviceName string and user table join (standard sql query)
                    // because the user has a primary phone field which equals the device name.

                    // the user calling this query IS the device, so find the device's end user, and use that guid to find the site name
                    // to whatever/whereever. because the whatever/wherever displays any other user's details in the menu
                    if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC ||
                        !Configuration.siteCodeIsCN && !Configuration.siteCodeIsDC && !Configuration.siteCodeIsOU)
                    {
                        // The caller's own site code comes from the device's first end user only
                        // for the DC source or when no siteCodeIs option is set.
                        DataModel.EndUserDeviceMapDs.EndUserDeviceMapDataTable endUsers = EndUserDeviceMapDb.get(new SqlParameter("@fkDevice", devices[0].pkid));
                        if (endUsers.Rows.Count != 0)
                        {
                            curruserId = endUsers[0].fkEndUser.ToString();
                        }
                        if (curruserId != "")
                        {
                            userSiteCode = UsersVDb.getById(curruserId).filter;
                        }
                    }
                }
                // if site prefiltered show site location
                if (ou != "")
                {
                    // An ou from the query string replaces the site code read from the end user.
                    userSiteCode = ou;
                }
            }

            CiscoIPPhoneMenu menu = new CiscoIPPhoneMenu(corpDir, subTitle);

            if (pageNumber > 1)
            {
                // Only pages after the first are marked imediateExpire, as in the other builders.
                menu.imediateExpire = true;
            }

            // Only rows of the requested page are built, with the same start and end rule as
            // createSitesDirectory.
            int start = (pageNumber - 1) * Configuration.pageSize;
            int end = pageNumber * Configuration.pageSize;

            for (int i = start; i < users.Rows.Count && i < end; i++)
            {
                string prefix = "";
                string firstName = PhoneUtils.phoneEncodeXML(users.Rows[i]["FirstName"].ToString());
                string lastName = PhoneUtils.phoneEncodeXML(users.Rows[i]["LastName"].ToString());
                string siteCodeFilter = PhoneUtils.phoneEncodeXML(users.Rows[i]["filter"].ToString());
                // Site details are looked up by the row's site code and reused below for the
                // location and for the non-DC prefix choice.
                DataModel.CUCMSiteDetailsDs.CUCMSiteDetailsDataTable dtCucmSite = CUCMSiteDetailsDb.get(new SqlParameter("@siteCode", siteCodeFilter));

                if (Configuration.showLocationDetails)
                {
                    if (dtCucmSite.Rows.Count != 0)
                        location = dtCucmSite[0].location;
                }

                // For the DC source with a known caller cluster, the destination cluster comes
                // from the destination user's first device; a prefix is taken from that cluster's
                // site details only when it differs from the caller's.
                if (clusterNumber != 0 && useCrossClusterPrefixing() && Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC)
                {
                    DeviceDs.DeviceDataTable destDevices = null;
                    string destUserId = users.Rows[i]["userID"].ToString().ToLower();
                    DataModel.EndUserDeviceMapDs.EndUserDeviceMapDataTable destEndUsers = EndUserDeviceMapDb.get(new SqlParameter("@fkEndUser", destUserId));
                    if (destEndUsers.Count != 0)
                    {
                        destDevices = DeviceDb.get(new SqlParameter("@pkid", destEndUsers[0].fkDevice));
                        if (destDevices.Count != 0)
                        {
                            if (clusterNumber != destDevices[0].clusterNumber)
                            {
                                dtCucmSite = CUCMSiteDetailsDb.get(new SqlParameter("@clusterNumber", destDevices[0].clusterNumber));
                                if (dtCucmSite.Count != 0)
                                    prefix = dtCucmSite[0].prefix;
                            }

                            Configuration.logger.LogDebug(String.Format("Prefixing: callerCluster = {0}, destCluster = {1}, prefix = {2}",
                                clusterNumber.ToString(), destDevices[0].clusterNumber.ToString(), prefix));
                        }
                    }
                }
                else
                {
                    // Otherwise the destination cluster is the one in the row's site details: a
                    // caller on cluster 1 and details on cluster 2 give that row's prefix, and the
                    // same cluster gives none.
                    if (userSiteCode != "" && dtCucmSite.Count != 0 && useCrossClusterPrefixing())
                    {
                        if (clusterNumber != dtCucmSite[0].clusterNumber)
                        {
                            prefix = dtCucmSite[0].prefix;
                        }
                        Configuration.logger.LogDebug(String.Format("Prefixing: callerCluster = {0}, destCluster = {1}, prefix = {2}",
                            clusterNumber.ToString(), dtCucmSite[0].clusterNumber.ToString(), prefix));
                    }
                }

                // The miroRio settings run after the cluster logic and replace its prefix: a
                // caller on the configured cluster gets "*****" for rows from the configured data
                // source, and a caller elsewhere gets the configured cluster's prefix for rows
                // from other data sources.
                if (Configuration.miroRioCustomNumberReplace)
                {
                    if (clusterNumber == Configuration.miroRioClusterNumber &&
                        users.Rows[i]["dataSource_guid"].ToString() == Configuration.miroRioDataSourceToReplace)
                    {
                        prefix = "*****";
                    }
                    else if (clusterNumber != Configuration.miroRioClusterNumber &&
                        users.Rows[i]["dataSource_guid"].ToString() != Configuration.miroRioDataSourceToReplace)
                    {
                        dtCucmSite = CUCMSiteDetailsDb.get(new SqlParameter("@clusterNumber", Configuration.miroRioClusterNumber));
                        prefix = dtCucmSite[0].prefix;
                    }

                    Configuration.logger.LogDebug(String.Format("Prefixing (set special prefix MiroRio): callerCluster = {0}, destLDAP = {1}, prefix = {2}",
                                    clusterNumber.ToString(), users.Rows[i]["dataSource_guid"].ToString(), prefix));
                }


                // A single result becomes a redirect to that user's menu; Replace drops "amp;" so
                // the XML-escaped separators become plain "&". Redirect ends the request with a
                // ThreadAbortException that Page_Load ignores, so the menu below is never
                // returned.
                if (users.Rows.Count == 1)
                {
                    string url = UserMenu.getUrl(host, users.Rows[0]["userId"].ToString(), prefix, deviceName).Replace("amp;", "");
                    HttpContext.Current.Response.Redirect(url);
                }

                // Entries read "Last, First " with ", " only when both parts exist, followed by
                // "(location)" when location details are on.
                string name = lastName;

                if (firstName != "" && lastName != "")
                    name += ", ";
                //WARNING - Order of ifs are important, this is the order in which this will be built for the menu
                name += firstName + " ";

                if (Configuration.showLocationDetails)
                {
                    name += "(" + location + ")";
                }

                // The prefix chosen above is passed in this link, so dialling from the user menu
                // can use it.
                string newUrl = UserMenu.getUrl(host, users.Rows[i]["userId"].ToString(), prefix, deviceName);

                menu.AddItem(name, newUrl);
            }


            // getSoftKeys supplies paging and Exit; Select is added only when there is at least
            // one page.
            menu.softKeyItemCollection = getSoftKeys(filter, deviceName, pageNumber, pages, ou, directoryID, local, country, site);
            if (pages > 0)
            {
                menu.softKeyItemCollection.add(new CiscoIPSoftKeyItem("Select", "SoftKey:Select", "1"));
            }

            return menu;
        }

        /// <summary>
        /// Test if any of the options in the web.config suggest that we should be doing cross cluster prefixing
        /// </summary>
        /// <returns></returns>
        private static bool useCrossClusterPrefixing()
        {
            // True when any one of the three cross-cluster prefixing options is set.
            return Configuration.useCrossClusterPrefixing1 || Configuration.useCrossClusterPrefixing2 || Configuration.useCrossClusterPrefixing3;
        }

        /// <summary>
        /// Generates the XML to be displayed after a search on a custom directory
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="directoryID"></param>
        /// <param name="filter"></param>
        /// <param name="users"></param>
        /// <param name="pageNumber"></param>
        /// <param name="ou"></param>
        /// <returns></returns>
        public static CiscoIPPhoneMenu getCustomDirectoryResult(string deviceName, int directoryID, SqlInt32 tenantID, string filter, DataTable users, int pageNumber, string ou)
        {
            string field = "";
            // The entry label comes from the first field with directoryListRole 1; a directory
            // without one throws, and Page_Load reports it through handlePhoneError.
            DirectoryFieldDs.DirectoryFieldDataTable fields = DirectoryFieldDb.getDirectoryFields(
                    new SqlParameter("@directoryID", directoryID), new SqlParameter("@directoryListRole", 1));

            if (fields.Count != 0)
            {
                field = "field" + fields[0].fieldNumber.ToString();
            }
            else
            {
                throw new Exception("There is no directory entry field defined for this directory");
            }

            int pages = MathTools.ceiling((decimal)users.Rows.Count / (decimal)Configuration.pageSize);
            string subTitle = "Page " + pageNumber + " of " + ((pages == 0) ? 1 : pages);

            // A missing directory leaves the title empty instead of failing.
            DirectoryDs.DirectoryDataTable dir = DirectoryDb.getDirectories(new SqlParameter("@id", directoryID));
            string cusTitle = "";

            if (dir.Count > 0)
            {
                cusTitle = dir[0].name;
            }

            CiscoIPPhoneMenu menu = new CiscoIPPhoneMenu(PhoneUtils.phoneEncodeXML32Char(cusTitle), subTitle);

            if (pageNumber > 1)
            {
                menu.imediateExpire = true;
            }

            int start = (pageNumber - 1) * Configuration.pageSize;
            int end = pageNumber * Configuration.pageSize;

            for (int i = start; i < users.Rows.Count && i < end; i++)
            {
                string fullName = PhoneUtils.phoneEncodeXML(users.Rows[i][field].ToString());
                // Each item links to that entry's number list; the id column must parse as an int,
                // or int.Parse throws.
                string url = CustomDirNumberList.getUrl(host, directoryID, int.Parse(users.Rows[i]["id"].ToString()));

                menu.AddItem(fullName, url);
            }

            // Create SoftKeys. Note Next
            menu.softKeyItemCollection = getSoftKeys(filter, deviceName, pageNumber, pages, ou, directoryID, 0, 0, "");
            // Custom results page without local, country or site, so their paging links carry 0, 0
            // and "".
            if (pages > 0)
            {
                menu.softKeyItemCollection.add(new CiscoIPSoftKeyItem("Select", "SoftKey:Select", "1"));
            }

            return menu;
        }

        /// <summary>
        /// Generates the softkeys used in several of the directory options (predicting, and search)
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="deviceName"></param>
        /// <param name="pageNumber"></param>
        /// <param name="noPages"></param>
        /// <param name="ou"></param>
        /// <param name="directoryID"></param>
        /// <returns></returns>
        public static CiscoIPItemCollection getSoftKeys(string filter, string deviceName, int pageNumber, int noPages, string ou, int directoryID, int local, int country, string site)
        {
            // Builds the paging and Exit soft keys shared by both result lists; callers add Select
            // themselves.
            CiscoIPItemCollection softKeys = new CiscoIPItemCollection();

            // Create additional SoftKeys. Note Next
            if (pageNumber < noPages)
            {
                // Paging links append "s" to the filter, so the next request sets forceList and
                // renders the list again instead of the keypad menu: filter "52" becomes "52s"
                // with pg 2.
                string nextPageUrl = getUrl(host, deviceName, directoryID, filter + "s", pageNumber + 1, ou, local, country, HttpUtility.UrlEncode(site));
                softKeys.add(new CiscoIPSoftKeyItem("Next Pg", nextPageUrl, "4"));
            }

            // Create SoftKeys. Note Previous
            if (pageNumber > 1)
            {
                string previousPageUrl = getUrl(host, deviceName, directoryID, filter + "s", pageNumber - 1, ou, local, country, HttpUtility.UrlEncode(site));
                softKeys.add(new CiscoIPSoftKeyItem("Prev Pg", previousPageUrl, "2"));
            }

            // Exit is always added, whatever the page count.
            softKeys.add(new CiscoIPSoftKeyItem("Exit", "SoftKey:Exit", "3"));

            return softKeys;
        }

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
        }
    }
}
