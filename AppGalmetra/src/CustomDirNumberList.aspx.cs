/*
 * Shows the numbers stored on one custom directory row as a phone directory. Page_Load reads the
 * directory and row IDs and writes the list that getCustomDirNumberList builds. The header comes
 * from the row's role-7 field, or from its role-1 field when there is no role-7 field. Each field
 * with a list role from 2 to 6 becomes one entry, in role order.
 */
using System;
using AVVID.XML;
using System.Data;
using System.Data.SqlClient;
using AVVID.PhoneControl;
using System.Web.UI.WebControls;
using Shared;
using App_Galmetra.DataModel;


namespace App_Galmetra
{
  public class CustomDirNumberList : System.Web.UI.Page
  {

    protected void Page_Load(object sender, System.EventArgs e)
    {
      try
      {
          // Missing or invalid dID and rowID values fall back to -1.
          int directoryID = Converter.intValue(Request.QueryString["dID"], -1);
          int rowID = Converter.intValue(Request.QueryString["rowID"], -1);
          
          Utils.writeXMLToPhone(CustomDirNumberList.getCustomDirNumberList(directoryID, rowID));
      }
      catch (Exception ex)
      {
          Utils.handlePhoneError(ex);
      }
    }
    
    public static string getUrl(string host, int directoryID, int rowID)
    {
        // return url encoded for use in XML
        return string.Format("http://{0}/{1}/PhonePages/CustomDirNumberList.aspx?dID={2}&amp;rowID={3}", host, Configuration.virtualDirectory, directoryID, rowID);
    }

    public static CiscoIPPhoneDirectory getCustomDirNumberList(int directoryID, int rowID)
    {
      string phoneNumberFieldName = "";
      // first looking for ID field name
      DirectoryFieldDs.DirectoryFieldDataTable idFields = DirectoryFieldDb.getDirectoryFields(new SqlParameter("@directoryID", directoryID),
          new SqlParameter("@directoryListRole", 7));
      if (idFields.Count != 0)
      {
        // Row columns are named "field" plus the field number; for example, fieldNumber 3 reads
        // column "field3".
        phoneNumberFieldName = "field" + idFields[0].fieldNumber.ToString();
      }
      else
      {
        // trying to get first directory entry field if ID field is missing
        idFields = DirectoryFieldDb.getDirectoryFields(new SqlParameter("@directoryID", directoryID),
            new SqlParameter("@directoryListRole", 1));
        if (idFields.Count != 0)
        {
            phoneNumberFieldName = "field" + idFields[0].fieldNumber.ToString();
        }
        else
        {
            // With neither a role-7 nor a role-1 field the list has no header, so the request
            // fails and Page_Load reports the error.
            throw new Exception("There is no directory entry field defined for this directory");
        }
      }

      DirectoryRowDs.DirectoryRowDataTable rowTable = DirectoryRowDb.getDirectoryRows(new SqlParameter("@id", rowID));
      // An unknown rowID throws, and Page_Load reports it to the phone.
      if (rowTable.Count == 0)
      {
        throw new Exception("Unable to load phone numbers.");
      }

      string header = PhoneUtils.phoneEncodeXML(rowTable[0][phoneNumberFieldName].ToString());

      string caption = PhoneUtils.phoneEncodeXML("Select #");
      CiscoIPPhoneDirectory dir = new CiscoIPPhoneDirectory(header, caption);

      DirectoryFieldDs.DirectoryFieldDataTable otherFields = CustomDirNumberList.getNumberFields(directoryID);

        // Entries follow directoryListRole order, so role 2 comes first and role 6 last.
        DataView sortedFDView = new DataView(otherFields, "", "directoryListRole asc", DataViewRowState.CurrentRows);
        for (int i = 0; i < sortedFDView.Count; i++)
      {
        string fieldCaption = PhoneUtils.phoneEncodeXML(sortedFDView[i]["fieldName"].ToString());
        string fieldName = "field" + sortedFDView[i]["fieldNumber"].ToString();
        string fieldValue = PhoneUtils.phoneEncodeXML(rowTable[0][fieldName].ToString());

        dir.directoryEntryCollection.add(new CiscoIPPhoneDirectoryEntry(fieldCaption, fieldValue));
      }
      return dir;
    }

    private static DirectoryFieldDs.DirectoryFieldDataTable getNumberFields(int directoryID)
    {
        // Roles 2 to 6 inclusive are the number fields, and both bounds are formatted into the
        // filter text as constants.
        return DirectoryFieldDb.getDirectoryFields(string.Format(" directoryListRole >= {0} and directoryListRole <= {1} ", 2, 6), new SqlParameter("@directoryID", directoryID));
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
