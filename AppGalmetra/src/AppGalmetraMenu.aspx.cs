/*
 * Builds the phone's top-level directory menu. Page_Load reads the device name and ou and resolves
 * the tenant and site from the phone's site-map row, failing on an unknown tenant. It then writes
 * the menu that getDirectoryMenu assembles. Items are added in a fixed order: personal, corporate,
 * site search, local, country, cluster and custom directories, most of them behind configuration
 * switches. Each directory link carries the device name and ou so that later pages keep them.
 */
namespace App_Galmetra
{
	using System;
	using Shared;
	using AVVID.XML;
	using AVVID.PhoneControl;
	using System.Data;
	using App_Galmetra.DataModel;
	
	public class AppGalmetraMenu : System.Web.UI.Page
	{
		/// <summary>
		/// Returns the bare page address, with no query string.
		/// </summary>
		public static string getUrl(string host)
		{
			return String.Format("http://{0}/{1}/PhonePages/AppGalmetraMenu.aspx",
						host, Configuration.virtualDirectory);
		}
		/// <summary>
		/// Set on each load from the request, per page instance, unlike the thread-static host used
		/// by the directory page.
		/// </summary>
		private string host="";

		/// <summary>
		/// Resolves the phone's tenant and site with the same rules as AppGalmetra, then writes the
		/// directory menu. An unknown tenant becomes a phone error.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
				String deviceName = Request.QueryString["name"];
				if(deviceName == null)
					deviceName="";
				// Kept as its own copy for the site-map lookup and the error message.
				String deviceNameToGetSiteData = deviceName;
				String ou = Request.QueryString["ou"];
				if(ou == null)
					ou="";
				host = Request.Url.Authority;
				
				System.Data.SqlTypes.SqlGuid siteFk = System.Data.SqlTypes.SqlGuid.Null;
				System.Data.SqlTypes.SqlInt32 tenantID;
				// On single-tenant installs siteFk stays Null unless a site-map row exists, and
				// getDirectoryMenu then ignores it.
				if (Configuration.siteType == SITE_TYPE.NO_TENANT)
				{
					tenantID = TenantDb.NO_TENANT;
					siteFk = System.Data.SqlTypes.SqlGuid.Null;
				}
				else
					tenantID = TenantDb.UNKNOWN_TENANT;
				TenantSiteMapDs.TenantSiteMapRow siteMapRow = TenantSiteMapDb.getPhoneSiteData(deviceNameToGetSiteData);
				if (siteMapRow != null)
				{
					tenantID = siteMapRow.tenantFk;
					siteFk = siteMapRow.siteFk;
				}
				
				if (TenantDb.UNKNOWN_TENANT == tenantID)
					throw new Exception("Unknown tenant for phone "+deviceNameToGetSiteData+". Please refresh Call Manager data and check tenants associations.");
				
				IPPhoneMenu dir = getDirectoryMenu(siteFk, deviceName, ou, host);
				
				Utils.writeXMLToPhone(dir.toXML(), false);
			}
			catch (Exception ex)
			{
				Utils.handlePhoneError(ex);
			}
		}
		
		public static IPPhoneMenu getDirectoryMenu(System.Data.SqlTypes.SqlGuid siteFk, string deviceName, string ou, string hostUrlAuthority)
		{
			IPPhoneMenu directoryMenu = IPPhoneMenu.CreateMenu( IPPhoneClientType.Cisco, 
				"Directories", "Select a directory" );
						
			// Personal Directory
			if(Configuration.showPersonalDirectory)
			{
				// The personal directory link targets the call manager's address on port 8080
				// rather than this host.
				string url = string.Format("http://{0}:8080/ccmpd/pdCheckLogin.do?name=undefined", Configuration.callManagerAddress);
				directoryMenu.AddItem( "Personal Directory", url );
			}

			// Corporate Directory.
			string nextLevel = AppGalmetraService.getUrl( hostUrlAuthority, 0, deviceName, ou );

			directoryMenu.AddItem( Configuration.corporateDirName, nextLevel );
		
		if(Configuration.showSitesMenuItem)	// if site config setting not set, then don't show it
		{
			string nextLevelSiteSearch = string.Empty;
			if (Configuration.usePredictiveDirectory)
				nextLevelSiteSearch = AppGalmetraPredict.getUrl( hostUrlAuthority, deviceName, 0, "", 1, ou, 0, 0, "");
			else
				nextLevelSiteSearch = AppGalmetra.getUrl(hostUrlAuthority, "", "", "", 1, 0, deviceName, "", ou, 0, 0, "");
				// This append sits outside the if/else, so both the predictive link and the plain
				// link get siteSearch=1.
				nextLevelSiteSearch = nextLevelSiteSearch + "&amp;siteSearch=1";
			directoryMenu.AddItem( Configuration.siteSearchMenuItemLabel, nextLevelSiteSearch );
		}
		
		if ( Configuration.showLocalMenuItem && Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC )
		{
			// Passes local=1 (or country=1 below) with the predictive setting as 1 or 0. These
			// items appear only for the DC data source.
			nextLevel = AppGalmetraService.getUrlNoPred( hostUrlAuthority, 0, deviceName, ou, (Configuration.usePredictiveDirectory?1:0), 1, 0, "" );
			directoryMenu.AddItem( "Local Site Directory", nextLevel );
		}
		
		if ( Configuration.showCountryMenuItem && Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC )
		{
			nextLevel = AppGalmetraService.getUrlNoPred( hostUrlAuthority, 0, deviceName, ou, (Configuration.usePredictiveDirectory?1:0), 0, 1, "" );
			directoryMenu.AddItem( "Country Directory", nextLevel );
		}

		if ( Configuration.multiCluster )
		{
			directoryMenu.AddItem(Configuration.cluster1Name, Configuration.cluster1URL );
		}
		
			// Single-tenant installs list every custom directory; otherwise only directories
			// mapped to the phone's site are listed, and siteFk is Null when the phone has no
			// site-map row.
			if (Configuration.siteType == SITE_TYPE.NO_TENANT)
			{
				// Custom Directories.
				System.Data.DataTable customDirectories = DirectorySiteMapDb.getAllDirectories();
				for (int i = 0; i < customDirectories.Rows.Count; i++)
				{
					// A non-integer id falls back to -1, which the link then carries.
					int id = Converter.intValue(customDirectories.Rows[i]["id"].ToString(), -1);
					nextLevel = AppGalmetraService.getUrl( hostUrlAuthority, id, deviceName, ou );
					
					string name = PhoneUtils.phoneEncodeXML( customDirectories.Rows[i]["name"].ToString() );
					directoryMenu.AddItem( name, nextLevel );
				}
			}
			else
			{
				System.Data.DataTable customDirectories = DirectorySiteMapDb.getDirectoriesBySite(siteFk);
				for (int i = 0; i < customDirectories.Rows.Count; i++)
				{
					int id = Converter.intValue(customDirectories.Rows[i]["id"].ToString(), -1);
					nextLevel = AppGalmetraService.getUrl( hostUrlAuthority, id, deviceName, ou );
					
					string name = PhoneUtils.phoneEncodeXML( customDirectories.Rows[i]["name"].ToString() );
					directoryMenu.AddItem( name, nextLevel );
				}
			}
			
			return directoryMenu;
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    

		}
		#endregion

	}
}
