/*
 * Builds the Cisco phone directory card for one user. Page_Load takes userId, the dialing prefix
 * and the calling phone's name, stores them in per-thread static fields, and writes getUserMenu's
 * result. getUserMenu lists the office, mobile and other numbers, each formatted by its own
 * helper, and adds Dial, EditDial and Back soft keys plus an optional details or photo key. Each
 * helper cleans the raw number, can keep only its last digits, and prepends the prefix and a
 * configured pattern. The prefix is read from the static field, so it must be set before
 * getUserMenu runs.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using AVVID.XML;
using AVVID.PhoneControl;
using Shared;
using App_Galmetra.DataModel;


namespace App_Galmetra
{
  public class UserMenu : System.Web.UI.Page
  {

        /// <summary>
        /// A pooled thread keeps these per-thread statics from its previous request, which is why
        /// Page_Load resets prefix and name every time.
        /// </summary>
        [ThreadStatic]
        private static string prefix = "";
        [ThreadStatic]
        private static string name = "";
        [ThreadStatic]
        private static string host = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
          string userId = Request.QueryString["userId"];
          host = Request.Url.Authority;
          // A missing userId fails the request; prefix and name are optional.
          if (userId == null)
          {
            throw new Exception("Must specify the userId parameter");
          }

          prefix = "";
          name = "";

          if (Request["prefix"] != null)
            prefix = Request["prefix"];

          if (Request["name"] != null)
                name = Request["name"];


          Utils.writeXMLToPhone(UserMenu.getUserMenu(userId), false);
        }
        catch (Exception ex)
        {
            Utils.handlePhoneError(ex);
        }
    }

    public static string getUserMenu(string userId) 
    {
        UsersVDs.UsersVRow user = UsersVDb.getById(userId);

        string siteInfo = "";
        string otherSiteLocation = "";
        // The user's filter value is used as the site code. When no site is found, the address and
        // location stay empty and the header ends with empty parentheses.
        if (Configuration.showLocationDetails)
        {
            App_Galmetra.DataModel.CUCMSiteDetailsDs.CUCMSiteDetailsDataTable cucmSiteDetails = CUCMSiteDetailsDb.get(new SqlParameter("@siteCode", user.filter));
            if (cucmSiteDetails.Rows.Count != 0)
            {
                // get from CUCM
                siteInfo = cucmSiteDetails[0].siteAddress;
                otherSiteLocation = cucmSiteDetails[0].location;
            }
        }
        CiscoIPPhoneDirectory dir = new CiscoIPPhoneDirectory(PhoneUtils.phoneEncodeXML32Char(user.lastName + ", " + user.firstName + " (" + otherSiteLocation + ")"), PhoneUtils.phoneEncodeXML32Char(siteInfo));

        string officePhoneNumber = getOfficePhoneNumber(user);
        string mobilePhoneNumber = getMobilePhoneNumber(user);
        string otherPhoneNumber = getOtherPhoneNumber(user);
        // Only non-empty numbers get an entry, so a user with no numbers shows just the header.
        if (officePhoneNumber != "")
            dir.directoryEntryCollection.add(new CiscoIPPhoneDirectoryEntry(Configuration.officePhoneLabel, officePhoneNumber));
        if (mobilePhoneNumber != "")
            dir.directoryEntryCollection.add(new CiscoIPPhoneDirectoryEntry(Configuration.mobilePhoneLabel, mobilePhoneNumber));
        if (otherPhoneNumber != "")
            dir.directoryEntryCollection.add(new CiscoIPPhoneDirectoryEntry(Configuration.otherPhoneLabel, otherPhoneNumber));



        dir.softKeyItemCollection.add(new CiscoIPSoftKeyItem("Dial", "SoftKey:Dial", "1"));
        dir.softKeyItemCollection.add(new CiscoIPSoftKeyItem("EditDial", "SoftKey:EditDial", "2"));
        dir.softKeyItemCollection.add(new CiscoIPSoftKeyItem("Back", "SoftKey:Exit", "3"));

        // The fourth key depends on the calling phone's model, looked up by the name parameter; a
        // phone that is not found gets no fourth key.
        DeviceDs.DeviceDataTable devices = DeviceDb.get(new SqlParameter("@name", name));
        if (devices.Count > 0)
        {
            int modelNumber;
            if (!int.TryParse(devices[0].model, out modelNumber)) modelNumber = 7;
            PhoneCapabilities caps = new PhoneCapabilities(PhoneTypeUtils.getPhoneTypeFromModelNumber(modelNumber, PhoneType.PhoneTypeCisco));
            if (Configuration.showDetailsSoftKey && caps.canDisplayPNGImage)
            {
                string menuCaption = Configuration.detailsSoftKeyLabel;
                if (!Configuration.showDetailsCardBeforePhotoOnly)
                {
                    menuCaption = "Photo";
                }
                dir.softKeyItemCollection.add(new CiscoIPSoftKeyItem(menuCaption, GetContactCard.getContactCardURL(host, user.userID, name, Configuration.showDetailsCardBeforePhotoOnly, officePhoneNumber, mobilePhoneNumber, otherPhoneNumber), "4"));
            }
        }
        return dir.ToString();
    }

    /// <summary>
    /// Returns true only when exactly one of the three numbers is non-empty. The out value is the
    /// last non-empty number in office, mobile, other order; for example, a user with only a mobile
    /// number gives true and that number.
    /// </summary>
    private static bool hasUniquePhoneNumber(UsersVDs.UsersVRow user, out string uniquePhoneNumber)
    {
        int count = 0;
        uniquePhoneNumber = "";
        if (getOfficePhoneNumber(user) != "")
        {
            count++;
            uniquePhoneNumber = getOfficePhoneNumber(user);
        }
        if (getMobilePhoneNumber(user) != "")
        {
            count++;
            uniquePhoneNumber = getMobilePhoneNumber(user);
        }
        if (getOtherPhoneNumber(user) != "")
        {
            count++;
            uniquePhoneNumber = getOtherPhoneNumber(user);
        }
        return count == 1;
    }

    private static string getOfficePhoneNumber(UsersVDs.UsersVRow user)
    {
        // The cross-cluster prefix is added only when the flag for this number type is on.
        string pre = Configuration.useCrossClusterPrefixing1 ? prefix : "";
        if (user.officePhoneNumber.Trim() != "")
        {
            // With the replace flag set, the ipPhone office column and a prefix of exactly
            // "*****", the result is the last five digits of the simplified mobile number, with no
            // prefix or pattern added.
            if (Configuration.miroRioCustomNumberReplace && Configuration.officePhoneColumn == "ipPhone" && prefix == "*****")
            {
                // here we return native number
                string res = simplifyPhoneNumber(user.mobilePhoneNumber);
                res = res.Length > 5 ? res.Substring(res.Length - 5, 5) : res;
                return res;
            }
            else
            {
                string res = simplifyPhoneNumber(user.officePhoneNumber);
                if (Configuration.reduceDigits1 != 0)
                {
                    // reduceDigits1 keeps the last N digits, and 0 keeps all of them. For example,
                    // "555-123-4567" simplifies to "5551234567", becomes "4567" with N = 4, and is
                    // returned as pre + pattern + "4567".
                    res = res.Length > Configuration.reduceDigits1 ? res.Substring(res.Length - Configuration.reduceDigits1, Configuration.reduceDigits1) : res;
                }
                return pre + Configuration.officePhoneTransformPattern + res;
            }
        }
        else
        {
            return "";
        }
    }
    private static string getMobilePhoneNumber(UsersVDs.UsersVRow user)
    {
        // Follows the same steps as the office number, using the second set of prefix, digit and
        // pattern settings.
        string pre = Configuration.useCrossClusterPrefixing2 ? prefix : "";
        if (user.mobilePhoneNumber.Trim() != "")
        {
            string res = simplifyPhoneNumber(user.mobilePhoneNumber);
            if (Configuration.reduceDigits2 != 0)
            {
                res = res.Length > Configuration.reduceDigits2 ? res.Substring(res.Length - Configuration.reduceDigits2, Configuration.reduceDigits2) : res;
            }
            return pre + Configuration.mobilePhoneTransformPattern + res;
        }
        else
        {
            return "";
        }
    }
    private static string getOtherPhoneNumber(UsersVDs.UsersVRow user)
    {
        // Follows the same steps using the third set of settings.
        string pre = Configuration.useCrossClusterPrefixing3 ? prefix : "";
        if (user.otherPhoneNumber.Trim() != "")
        {
            string res = simplifyPhoneNumber(user.otherPhoneNumber);
            if (Configuration.reduceDigits3 != 0)
            {
                res = res.Length > Configuration.reduceDigits3 ? res.Substring(res.Length - Configuration.reduceDigits3, Configuration.reduceDigits3) : res;
            }
            return pre + Configuration.otherPhoneTransformPattern + res;
        }
        else
        {
            return "";
        }
    }

    public static string simplifyPhoneNumber(string phoneNumber)
    {
        // '+' is replaced by the configured string first; spaces, parentheses, hyphens and dots
        // are then removed, so "(555) 123.4567" becomes "5551234567".
        phoneNumber = phoneNumber.Replace("+", Configuration.plusReplacement);
        phoneNumber = phoneNumber.Replace(" ", "").Replace(" ", ""); // here we have a space and non-breakable space, separated by copy-past from tel number on a user record
        phoneNumber = phoneNumber.Replace("(", "").Replace(")", "").Replace("-", "").Replace(".", "");
        return phoneNumber;
    }

    private static void addIfNotEmpty(AVVID.XML.CiscoIPItemCollection directoryEntryCollection, UsersVDs.UsersVRow user, string label, string columnName)
    {
        // The column is read by name, trimmed and simplified, and an entry is added only if
        // anything is left.
        string labelString = simplifyPhoneNumber(user[columnName].ToString().Trim());
        if (labelString != "")
        {
            directoryEntryCollection.add(new CiscoIPPhoneDirectoryEntry(label, labelString));
        }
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

    /// <summary>
    /// phoneName fills the name parameter that Page_Load uses for the model lookup, and all three
    /// string values are URL-encoded.
    /// </summary>
    public static string getUrl(string host, string userId, string prefix, string phoneName)
    {
        // return url encoded for use in XML
        return string.Format("http://{0}/{1}/PhonePages/UserMenu.aspx?userID={2}&amp;prefix={3}&amp;name={4}", host, Configuration.virtualDirectory, HttpUtility.UrlEncode(userId.ToString()), HttpUtility.UrlEncode(prefix), HttpUtility.UrlEncode(phoneName));
    }
    }
}
