/*
 * Serves Cisco IP phone XML for directory search. Page_Load reads the phone name and options from
 * the query string, resolves the phone's tenant and site, and then picks one of four builders by
 * directory ID and predictive mode. Directory ID -1 first builds the directory menu from
 * AppGalmetraMenu and falls back to the corporate search only when that menu has one item or
 * fewer; 0 is the corporate directory, and any other ID is a custom directory. The builders
 * produce either an input form that posts to the AppGalmetra results page or a keypad menu whose
 * items call AppGalmetraPredict. Page_Load must set host, prefix, local and country before any
 * builder runs, because the builders read these fields instead of taking them as parameters.
 */
using System;
using AVVID.XML;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using AVVID.PhoneControl;
using System.Web.UI.WebControls;
using Shared;
using App_Galmetra.DataModel;

namespace App_Galmetra
{
  public class AppGalmetraService : System.Web.UI.Page
  {
    /// <summary>
    /// Reserved directory IDs: 0 selects the corporate directory, and -1, which is also the default
    /// when dID is absent, shows the directory menu first.
    /// </summary>
    public const int DIRECTORY_CORPORATE = 0;
    public const int DIRECTORY_ALL = -1;
    /// <summary>
    /// Set from the query string in Page_Load, with 0 when the value is absent.
    /// getCorporateDirectoryPredictive reads them, and a value of 1 marks a local or country-scoped
    /// search.
    /// </summary>
    public int country;
    public int local;

    protected void Page_Load(object sender, System.EventArgs e)
    {
      try
      {
          Utils.checkApplicationLicenseForXMLPage();
          string deviceName = Converter.toString(Request.QueryString["name"]);
          string ou = Converter.toString(Request.QueryString["ou"]);
          string site = Converter.toString(Request.QueryString["site"]);
          // A missing or unparsable dID falls back to -1, so a bare request starts at the
          // directory menu.
          int directoryID = Converter.intValue(Request.QueryString["dID"], DIRECTORY_ALL);
          prefix = Converter.toString(Request.QueryString["prefix"]);
          // Without a pred parameter, the configured default decides between the predictive and
          // non-predictive pages.
          Boolean usepred = Converter.toBool(Request.QueryString["pred"], Configuration.usePredictiveDirectory);
          local = Converter.intValue(Request.QueryString["local"], 0);
          country = Converter.intValue(Request.QueryString["country"], 0);
          // Stored in a ThreadStatic field that the builders read when they make absolute URLs, so
          // it must be assigned here before any of them is called.
          host = Request.Url.Authority;


          SqlInt32 tenantID;
          // Single-tenant sites start from NO_TENANT and multi-tenant sites from UNKNOWN_TENANT; a
          // site mapping found for the phone overrides either value.
          if (Configuration.siteType == SITE_TYPE.NO_TENANT)
          {
              tenantID = TenantDb.NO_TENANT;
          }
          else
          {
              tenantID = TenantDb.UNKNOWN_TENANT;
          }

          SqlGuid siteID = SqlGuid.Null;
          TenantSiteMapDs.TenantSiteMapRow siteData = TenantSiteMapDb.getPhoneSiteData(deviceName);
          if (siteData != null)
          {
              tenantID = siteData.tenantFk;
              siteID = siteData.siteFk;
          }
          // Reached on a multi-tenant site when no mapping changed the start value; the exception
          // ends in handlePhoneError through the catch below.
          if (tenantID == TenantDb.UNKNOWN_TENANT)
          {
              throw new Exception("Unknown tenant for phone " + deviceName + ". Please refresh Call Manager data and check tenants associations.");
          }

          if (directoryID == DIRECTORY_ALL)
          {
              CiscoIPPhoneMenu menu = (CiscoIPPhoneMenu)AppGalmetraMenu.getDirectoryMenu(siteID, deviceName, ou, host);

              // With more than one item the user picks a directory. Otherwise the corporate search
              // is shown directly, and directoryID is still -1 when it is passed on.
              if (menu.menuItemCollection.count > 1)
              {
                  Utils.writeXMLToPhone(menu.toXML(), false);
              }
              else
              {
                  if (usepred)
                  {
                      Utils.writeXMLToPhone(this.getCorporateDirectoryPredictive(deviceName, tenantID, directoryID, "", ou).toXML(), false);
                  }
                  else
                  {
                      Utils.writeXMLToPhone(this.getCorporateDirectory(deviceName, tenantID, directoryID, ou, local, country, site).toXML(), false);
                  }
              }
          }
          else if (directoryID == DIRECTORY_CORPORATE)
          {
              if (usepred)
              {
                  Utils.writeXMLToPhone(this.getCorporateDirectoryPredictive(deviceName, tenantID, directoryID, "", ou).toXML(), false);
              }
              else
              {
                  Utils.writeXMLToPhone(this.getCorporateDirectory(deviceName, tenantID, directoryID, ou, local, country, site).toXML(), false);
              }
          }
          else
          {
              if (usepred)
              {
                  Utils.writeXMLToPhone(this.getCustomDirectoryPredictive(deviceName, tenantID, directoryID, "", ou).toXML(), false);
              }
              else
              {
                  // getCustomDirectory returns XML text already, unlike the other three builders,
                  // so no toXML call is made here.
                  Utils.writeXMLToPhone(this.getCustomDirectory(deviceName, tenantID, directoryID, ou), false);
              }
          }
      }
      catch (Exception ex)
      {
          // Every failure lands here, including an unknown tenant or directory and parse errors
          // inside the builders, and it is sent to the phone as an error response.
          Utils.handlePhoneError(ex);
      }
    }
    
    /// <summary>
    /// pred is written as 1 or 0 from Configuration.usePredictiveDirectory, so the target opens in
    /// the default mode. deviceName and ou are URL-encoded, and the numeric dID is inserted as is.
    /// </summary>
    public static string getUrl(string host, int directoryID, string deviceName, string ou)
    {
        // return url encoded for use in XML
        return string.Format("http://{0}/{1}/PhonePages/AppGalmetraService.aspx?name={2}&amp;dID={3}&amp;ou={4}&amp;pred={5}", host, Configuration.virtualDirectory, System.Web.HttpUtility.UrlEncode(deviceName), directoryID, System.Web.HttpUtility.UrlEncode(ou), Configuration.usePredictiveDirectory ? "1" : "0");
    }
    /// <summary>
    /// The caller fixes the mode and scope here: predictive, local and country are written as
    /// numbers and site is URL-encoded. The soft keys below use this to toggle the mode or narrow
    /// the search to local or country.
    /// </summary>
    public static string getUrlNoPred(string host, int directoryID, string deviceName, string ou, int predictive, int local, int country, string site)
    {
        // return url encoded for use in XML
        return string.Format("http://{0}/{1}/PhonePages/AppGalmetraService.aspx?name={2}&amp;dID={3}&amp;ou={4}&amp;pred={5}&amp;local={6}&amp;country={7}&amp;site={8}", host, Configuration.virtualDirectory, System.Web.HttpUtility.UrlEncode(deviceName), directoryID, System.Web.HttpUtility.UrlEncode(ou), predictive.ToString(), local, country, System.Web.HttpUtility.UrlEncode(site));
    }
    public static string getUrlNoParams(string host)
    {
        // return url encoded for use in XML
        return string.Format("http://{0}/{1}/PhonePages/AppGalmetraService.aspx", host, Configuration.virtualDirectory);
    }

    /// <summary>
    /// These are static yet hold per-request values, so they are marked per-thread, and Page_Load
    /// assigns them on every request before the builders read them.
    /// </summary>
    [ThreadStatic]
    private static string prefix = "";
    [ThreadStatic]
    private static string host = "";

    /// <summary>
    /// Builds the non-predictive search form with first name, last name and an optional third
    /// filter that submits to the AppGalmetra results page.
    /// </summary>
    private AVVID.XML.CiscoIPPhoneInput getCorporateDirectory(string deviceName, SqlInt32 tenantID, int directoryID, string ou, int local, int country, string site)
    {
        // The suffix comes from the site name first, then the local flag, then the country flag.
        // For example, site "" with local 1 gives " (" + localSearchSoftKeyLabel + ")", and site
        // "North" gives " (North)".
        string siteSuffix = site == "" ? "" : " (" + site + ")";
        if (siteSuffix == "" && local == 1)
        {
            siteSuffix = string.Format(" ({0})", Configuration.localSearchSoftKeyLabel);
        }
        else if (siteSuffix == "" && country == 1)
        {
            siteSuffix = string.Format(" ({0})", Configuration.countrySearchSoftKeyLabel);
        }

        string header = PhoneUtils.phoneEncodeXML32Char(Configuration.corporateDirName + siteSuffix);
        // The count uses the same tenant, ou, scope and site filters as the search, so the caption
        // matches what the form will search.
        string caption = PhoneUtils.phoneEncodeXML32Char(TenantUserMapDb.getTenantUsersCount(tenantID, ou, local, country, deviceName, site) + " users " + siteSuffix);
        // The form posts to the AppGalmetra results page with the current scope, prefix and site,
        // so the results keep the same filtering.
        string url = AppGalmetra.getUrl(host, "", "", "", 1, 0, deviceName, prefix, ou, local, country, System.Web.HttpUtility.UrlEncode(site));

        CiscoIPPhoneInput dir = new CiscoIPPhoneInput(header, caption, url);

        // adding filter options
        string firstNamePrompt = PhoneUtils.phoneEncodeXML(Configuration.firstNamePrompt);
        dir.AddItem(firstNamePrompt, "p1", InputFlags.A);
        string lastNamePrompt = PhoneUtils.phoneEncodeXML(Configuration.lastNamePrompt);
        dir.AddItem(lastNamePrompt, "p2", InputFlags.A);
        string secondFieldPrompt = PhoneUtils.phoneEncodeXML(Configuration.filterPrompt);
        string secondFieldType = Configuration.filterType;
        // The third field is added only when a filter prompt is configured and is not
        // NO_OTHER_FILTER, and never during a site search. A filterType of "Numeric" gives numeric
        // input; any other value gives alphanumeric input.
        if (secondFieldPrompt != "" && secondFieldPrompt != Configuration.NO_OTHER_FILTER && site == "")
        {
            dir.AddItem(secondFieldPrompt, "p3", secondFieldType == "Numeric" ? InputFlags.N : InputFlags.A);
        }
        dir.AddSoftKey(Configuration.submitSoftKeyLabel, "SoftKey:Submit");
        dir.AddSoftKey("&lt;&lt;", "SoftKey:&lt;&lt;");
        dir.AddSoftKey("Exit", "SoftKey:Exit");

        int index = 4;
        // The site search key targets the results page with local and country cleared and
        // siteSearch=1 appended.
        if (Configuration.useSiteSearchSoftKey)
        {
            url = AppGalmetra.getUrl(host, "", "", "", 1, 0, deviceName, prefix, ou, 0, 0, "");
            // Appended after getUrl so the results page gets the site search flag; it uses &amp;
            // to stay valid inside the XML.
            url += "&amp;siteSearch=1";
            dir.AddSoftKey(Configuration.siteSearchSoftKeyLabel, url);
            index++;
        }
        // The local and country keys appear only for the DC data source type. They reload this
        // page in non-predictive corporate mode (dID 0) with local=1 or country=1.
        if (Configuration.useLocalSoftKey && Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC)
        {
            url = getUrlNoPred(host, 0, deviceName, ou, 0 /*predictive*/, 1 /*local*/, 0, "" /*site*/);
            dir.AddSoftKey(Configuration.localSearchSoftKeyLabel, url);
            index++;
        }
        if (Configuration.useCountrySoftKey && Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC)
        {
            url = getUrlNoPred(host, 0, deviceName, ou, 0 /*predictive*/, 0 /*local*/, 1 /*country*/, "" /*site*/);
            dir.AddSoftKey(Configuration.countrySearchSoftKeyLabel, url);
            index++;
        }
        // Opens the predictive version of the same directory, with local, country and site
        // cleared.
        if (Configuration.useNonPredSoftKey)
        {
            dir.AddSoftKey(Configuration.predictSoftKeyLabel, getUrlNoPred(host, directoryID, deviceName, ou, 1 /*predictive*/, 0 /*local*/, 0 /*country*/, "" /*site*/));
        }

        return dir;
    }

    /// <summary>
    /// Builds the predictive keypad menu: items 1–9 each lead to AppGalmetraPredict with that digit
    /// appended, so a keypad press picks the matching item.
    /// </summary>
    private AVVID.XML.CiscoIPPhoneMenu getCorporateDirectoryPredictive(string deviceName, SqlInt32 tenantID, int directoryID, string filter, string ou)
    {
        // adding header
        string humanReadableLocal = "";
        // The header suffix comes from the instance fields set in Page_Load, and local takes
        // precedence over country.
        if (local == 1)
        {
            humanReadableLocal += string.Format(" ({0})", Configuration.localSearchSoftKeyLabel);
        }
        else if (country == 1)
        {
            humanReadableLocal += string.Format(" ({0})", Configuration.countrySearchSoftKeyLabel);
        }

        string caption = PhoneUtils.phoneEncodeXML32Char(Configuration.corporateDirName + humanReadableLocal);
        // The predictive search ignores site, so the count is taken with an empty site.
        string subCaption = PhoneUtils.phoneEncodeXML32Char(TenantUserMapDb.getTenantUsersCount(tenantID, ou, local, country, deviceName, "") + " users total");
        string menuCaption = PhoneUtils.phoneEncodeXML64Char(string.Format("{0}\r\r\r\r{1}", Configuration.predictiveDirectoryMessage, Configuration.predictiveDirectoryFooterMessage));
        CiscoIPPhoneMenu dir = new CiscoIPPhoneMenu(caption, subCaption);
        Configuration.logger.LogDebug(string.Format("Try getting device from DB..."));
        // The phone's model is looked up only to decide whether a graphic menu can be used; a
        // phone that is not found keeps the text menu.
        using (DeviceDs.DeviceDataTable devices = DeviceDb.get(new SqlParameter("@name", deviceName)))
        {
            Configuration.logger.LogDebug(string.Format("Got {0} devices", devices.Count));
            if (devices.Count > 0)
            {
                Configuration.logger.LogDebug(string.Format("Got device with name {0}", deviceName));
                // Defaults to 7 if the model text does not parse.
                int modelNumber;
                if (!int.TryParse(devices[0].model, out modelNumber)) modelNumber = 7;
                PhoneCapabilities caps = new PhoneCapabilities(PhoneTypeUtils.getPhoneTypeFromModelNumber(modelNumber, PhoneType.PhoneTypeCisco));
                if (caps.canDisplayPNGImage)
                {
                    Configuration.logger.LogDebug(string.Format("Set UseGraphicFileMenu for phone model {0}", modelNumber));
                    // Both offsets are 0 for a screen width of 498 or a height of 140 or less;
                    // otherwise x is 16 and y is 24. For example, width 320 with height 212 gives
                    // xoffset 16 and yoffset 24.
                    int yoffset = (caps.screenWidth == 498 || caps.screenHeight <= 140) ? 0 : 24;
                    int xoffset = (caps.screenWidth == 498 || caps.screenHeight <= 140) ? 0 : 16;
                    dir.UseGraphicFileMenu(string.Format("http://{0}/{1}/PhonePages/GetDirectoryMessage.aspx?model={2}", host, Configuration.virtualDirectory, modelNumber), xoffset, yoffset);
                }
            }
        }
        
        // adding predict menu
        string url = AppGalmetraPredict.getUrl(host, deviceName, 0, "", 1/*predictive*/, ou, local, country, "");

        // The loop bounds give exactly nine items, i = 1 to 9, with no item for 0; for example,
        // item 3 links to url + "3".
        for (int i = 1; i < 10; i++)
        {
            dir.menuItemCollection.add(new CiscoIPMenuItem(menuCaption, url + i.ToString()));
        }

        // and softkeys
        dir.softKeyItemCollection.add(new CiscoIPSoftKeyItem(Configuration.submitSoftKeyLabel, url + "s", "1"));
        dir.softKeyItemCollection.add(new CiscoIPSoftKeyItem("&lt;&lt;", url + "b", "2"));
        dir.softKeyItemCollection.add(new CiscoIPSoftKeyItem("Exit", "SoftKey:Exit", "3"));
        int index = 4;

        // Optional keys take consecutive positions from index, so a disabled key shifts the ones
        // after it; with site search off and local on, local gets position 4.
        if (Configuration.useSiteSearchSoftKey)
        {
            url = AppGalmetraPredict.getUrl(host, deviceName, 0, "", 1/*predictive*/, ou, 0, 0, "");
            url += "&amp;siteSearch=1";
            dir.softKeyItemCollection.add(new CiscoIPSoftKeyItem(Configuration.siteSearchSoftKeyLabel, url, index.ToString()));
            index++;
        }
        if (Configuration.useLocalSoftKey && Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC)
        {
            url = AppGalmetraPredict.getUrl(host, deviceName, 0, "", 1/*predictive*/, ou, 1, 0, "");
            dir.softKeyItemCollection.add(new CiscoIPSoftKeyItem(Configuration.localSearchSoftKeyLabel, url, index.ToString()));
            index++;
        }
        if (Configuration.useCountrySoftKey && Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC)
        {
            url = AppGalmetraPredict.getUrl(host, deviceName, 0, "", 1/*predictive*/, ou, 0, 1, "");
            dir.softKeyItemCollection.add(new CiscoIPSoftKeyItem(Configuration.countrySearchSoftKeyLabel, url, index.ToString()));
            index++;
        }
        if (Configuration.useNonPredSoftKey)
        {
            // Opens the non-predictive form for the same directory and keeps the current local and
            // country scope.
            dir.softKeyItemCollection.add(new CiscoIPSoftKeyItem(Configuration.nonPredictSoftKeyLabel, getUrlNoPred(host, directoryID, deviceName, ou, 0/*predictive*/, local, country, ""), index.ToString()));
        }
        Configuration.logger.LogDebug(dir.toXML());

        return dir;
    }

    private string getCustomDirectory(string deviceName, SqlInt32 tenantID, int directoryID, string ou)
    {
        // The directory must exist; an unknown ID throws, and Page_Load reports it to the phone.
        DirectoryDs.DirectoryDataTable dirTable = DirectoryDb.getDirectories(new SqlParameter("@id", directoryID));
        if (dirTable.Count == 0)
        {
            throw new Exception("Unknown directory");
        }

        int directorySize = TenantUserMapDb.getCustomUsersCount(directoryID);
        string header = PhoneUtils.phoneEncodeXML32Char(dirTable[0].name);
        string caption = PhoneUtils.phoneEncodeXML32Char(directorySize.ToString() + " total users.");
        // The form posts to the results page for this custom directory with no local, country or
        // site scope.
        string url = AppGalmetra.getUrl(host, "", "", "", 1, directoryID, deviceName, prefix, ou, 0, 0, "");

        CiscoIPPhoneInput dir = new CiscoIPPhoneInput(header, caption, url);

        // Only fields with a non-zero searchFieldRole become inputs. When there are none, the full
        // directory listing is returned at once instead of a search form.
        DirectoryFieldDs.DirectoryFieldDataTable searchable = DirectoryFieldDb.getDirectoryFields(" searchFieldRole != " + 0, new SqlParameter("@directoryID", directoryID));
        if (searchable.Count == 0)
        {
            return AppGalmetra.getAppGalmetraDirectory("", "", "", deviceName, 1, directoryID, tenantID, ou, 0, 0, "").toXML();

        }

        // Sorting by searchFieldRole ascending fixes the input names; for example, fields with
        // roles 2 and 1 make the role-1 field p1 and the role-2 field p2.
        DataView sortedFDView = new DataView(searchable, "", " searchFieldRole asc ", DataViewRowState.CurrentRows);
        for (int i = 0; i < sortedFDView.Count; i++)
        {
            string fieldName = PhoneUtils.phoneEncodeXML(sortedFDView[i]["fieldName"].ToString());
            InputFlags fieldType;
            // A fieldType of 1 gives numeric input and any other integer gives alphanumeric. A
            // non-integer value makes int.Parse throw into Page_Load's handler.
            if (int.Parse(sortedFDView[i]["fieldType"].ToString()) == 1)
            {
                fieldType = InputFlags.N;
            }
            else
            {
                fieldType = InputFlags.A;
            }
            dir.AddItem(fieldName, "p" + (i + 1).ToString(), fieldType);
        }
        return dir.toXML();
    }

    /// <summary>
    /// Builds the same nine digit items and three fixed soft keys as the corporate predictive menu,
    /// but with no graphic menu, scope keys or mode-switch key.
    /// </summary>
    private AVVID.XML.CiscoIPPhoneMenu getCustomDirectoryPredictive(string deviceName, SqlInt32 tenantID, int directoryID, string filter, string ou)
    {
        DirectoryDs.DirectoryDataTable dirTable = DirectoryDb.getDirectories(new SqlParameter("@id", directoryID));
        if (dirTable.Count == 0)
        {
            throw new Exception("Unknown directory");
        }
        // adding header
        string caption = PhoneUtils.phoneEncodeXML32Char(dirTable[0].name);
        string subCaption = PhoneUtils.phoneEncodeXML32Char(TenantUserMapDb.getCustomUsersCount(directoryID) + " users total");
        DirectoryFieldDs.DirectoryFieldDataTable searchable = DirectoryFieldDb.getDirectoryFields(" searchFieldRole != " + 0, new SqlParameter("@directoryID", directoryID));

        // The caption ends with a fixed "Predictive mode." line after five carriage returns
        // instead of the configured footer.
        string menuCaption = PhoneUtils.phoneEncodeXML64Char(Configuration.predictiveDirectoryMessage + "\r\r\r\r\rPredictive mode.");

        AVVID.XML.CiscoIPPhoneMenu dir = new CiscoIPPhoneMenu(caption, subCaption);

        // adding predict menu
        string url = AppGalmetraPredict.getUrl(host, deviceName, directoryID, "", 1/*predictive*/, ou, 0, 0, "");
        for (int predictDigits = 1; predictDigits < 10; predictDigits++)
        {
            dir.menuItemCollection.add(new CiscoIPMenuItem(menuCaption, url + predictDigits.ToString()));
        }

        // and softkeys
        dir.softKeyItemCollection.add(new CiscoIPSoftKeyItem(Configuration.submitSoftKeyLabel, url + "s", "1"));
        dir.softKeyItemCollection.add(new CiscoIPSoftKeyItem("&lt;&lt;", url + "b", "2"));
        dir.softKeyItemCollection.add(new CiscoIPSoftKeyItem("Exit", "SoftKey:Exit", "3"));

        Configuration.logger.LogDebug(dir.ToString());
        return dir;
    }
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
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {    

    }
    #endregion
  }

}
