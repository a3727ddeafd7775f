/*
 * Renders a user's contact card as a PNG image for an IP phone, combining a photo with company,
 * title, department, phone numbers and email. Query parameters name the user (dn), the phone
 * device (name), the layout (details) and up to three phone numbers. The device's model number
 * sets the phone type passed to the image builder. Numbers from the URL are shown only for columns
 * with a rewrite configured; otherwise the stored column value is used. The photo comes from
 * jpegPhoto, then thumbnailPhoto, then a PNG or JPG in UserImages, then noImage.png, and any error
 * goes to the phone error handler.
 */
namespace App_Galmetra
{
    using System;
    using AVVID.XML;
    using System.IO;
    using System.Drawing.Imaging;
    using System.Web;
    using System.Data.SqlClient;

    /// <summary>
    /// Creates a PNG image in memory that contains the contact information along
    /// with the user's photo.  This PNG image is then loaded onto a Cisco IP Phone.
    /// </summary>
    public class DisplayContactCard : System.Web.UI.Page
    {
        //user supplied parameters available on the url
        private string dn = "";
        /// <summary>
        /// Defaults apply when a parameter is missing: empty strings and the details layout.
        /// </summary>
        private string name = "";
        private bool showDetailsCardBeforePhotoOnly = true;
        private string firstPhoneNumber = "";
        private string secondPhoneNumber = "";
        private string thirdPhoneNumber = "";

        /// <summary>
        /// Builds this page's URL with every value URL-encoded. Separators are written as &amp;amp;
        /// so the URL can sit inside phone XML, as GetContactCard uses it. The bool is formatted as
        /// "True" or "False", which Page_Load reads back with bool.Parse.
        /// </summary>
        public static string getContactCardURL(string host, string dn, string phoneName, bool showDetailsCardBeforePhotoOnly, string firstPhoneNumber, string secondPhoneNumber, string thirdPhoneNumber)
        {
            return string.Format("http://{0}/{1}/DisplayContactCard.aspx?dn={2}&amp;name={3}&amp;details={4}&amp;n1={5}&amp;n2={6}&amp;n3={7}",
                host, Configuration.virtualDirectory, HttpUtility.UrlEncode(dn), HttpUtility.UrlEncode(phoneName), showDetailsCardBeforePhotoOnly, HttpUtility.UrlEncode(firstPhoneNumber), HttpUtility.UrlEncode(secondPhoneNumber), HttpUtility.UrlEncode(thirdPhoneNumber));
        }

        /// <summary>
        /// Main functionality of the page, generate a binary stream that contains
        /// a PNG image to be sent back to a Cisco IP Phone
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                //clear the response and set the content type to PNG
                Response.ClearContent();
                // The content type is set before anything is written so the phone treats the body
                // as an image.
                Response.ContentType = "image/png";

                //read user supplied url parameters
                if (Request["dn"] != null)
                {
                    dn = Request["dn"];
                }

                if (Request["name"] != null)
                {
                    name = Request["name"];
                }

                if (Request["details"] != null)
                {
                    // A value other than true or false makes bool.Parse throw, and the error
                    // handler runs.
                    showDetailsCardBeforePhotoOnly = bool.Parse(Request["details"]);
                }

                if (Request["n1"] != null)
                {
                    firstPhoneNumber = Request["n1"];
                }

                if (Request["n2"] != null)
                {
                    secondPhoneNumber = Request["n2"];
                }

                if (Request["n3"] != null)
                {
                    thirdPhoneNumber = Request["n3"];
                }

                //get the phone type of the device
                PhoneType phoneType = PhoneTypeUtils.getPhoneTypeFromModelNumber(int.Parse(DeviceDb.get(new SqlParameter[] {
                                new SqlParameter("@name", name)
                        })[0].model), PhoneType.PhoneTypeCisco);
                // The device is found by its name and its model parsed as an int. An unknown
                // device or non-numeric model throws before any image is built.
                PhoneCapabilities phoneCapabilities = new PhoneCapabilities(phoneType);

                //get the LDAP information of the user
                App_Galmetra.DataModel.LdapUsersDs.LdapUsersDataTable ludt =
                        LdapUsersDb.get(new SqlParameter[] {
                                new SqlParameter("@user_guid", dn)
                        });

                //if the user has the JPEG Image attribute get the image
                //otherwise check for an AD thumbnail image
                //if that doesn't exist then check the UserImages folder for an image
                //if that doesn't exist then just show the default no image picture
                String userImgPNGLocation = Configuration.path + @"\UserImages\" + ludt[0].givenName + ludt[0].initials + ludt[0].sn + ".png";
                String userImgJPGLocation = Configuration.path + @"\UserImages\" + ludt[0].givenName + ludt[0].initials + ludt[0].sn + ".jpg";

                //build up a string with its required user information
                string userInformation = "Company: " + ludt[0].company + "\r\n";
                // Each part ends with CRLF; the blank line after the department separates the
                // company details from the phone numbers.
                userInformation += "Title: " + ludt[0].title + "\r\n";
                userInformation += "Department: " + ludt[0].department + "\r\n\r\n";
                // With no prefixing, pattern or digit reduction set for a column, the stored value
                // replaces whatever came in the URL; with any of them set, the URL value is shown
                // unchanged.
                if (!(Configuration.useCrossClusterPrefixing1 || Configuration.officePhoneTransformPattern != "" || Configuration.reduceDigits1 != 0) && Configuration.officePhoneColumn != "null")
                {
                    firstPhoneNumber = ludt[0][Configuration.officePhoneColumn].ToString();
                }
                if (!(Configuration.useCrossClusterPrefixing2 || Configuration.mobilePhoneTransformPattern != "" || Configuration.reduceDigits2 != 0) && Configuration.mobilePhoneColumn != "null")
                {
                    secondPhoneNumber = ludt[0][Configuration.mobilePhoneColumn].ToString();
                }
                if (!(Configuration.useCrossClusterPrefixing3 || Configuration.otherPhoneTransformPattern != "" || Configuration.reduceDigits3 != 0) && Configuration.otherPhoneColumn != "null")
                {
                    thirdPhoneNumber = ludt[0][Configuration.otherPhoneColumn].ToString();
                }
                // A column configured as "null" gets no line on the card at all.
                if (Configuration.officePhoneColumn != "null")
                {
                    userInformation += Configuration.officePhoneLabel + ": " +  firstPhoneNumber + "\r\n";
                }
                if (Configuration.mobilePhoneColumn != "null")
                {
                    userInformation += Configuration.mobilePhoneLabel + ": " + secondPhoneNumber + "\r\n";
                }
                if (Configuration.otherPhoneColumn != "null")
                {
                    userInformation += Configuration.otherPhoneLabel + ": " + thirdPhoneNumber + "\r\n";
                }

                userInformation += "Email: " + ludt[0].mail + "\r\n";

                // With no initials the name contains two spaces.
                string userName = ludt[0].givenName + " " + ludt[0].initials + " " + ludt[0].sn;

                // details=true selects ImageUpperRight and false selects ImageLeft, matching the
                // Photo and Details soft keys in GetContactCard.
                ImageTemplate imageTemplate = showDetailsCardBeforePhotoOnly ? ImageTemplate.ImageUpperRight : ImageTemplate.ImageLeft;

                //check if the JPEG image attribute exists
                if (!ludt[0].IsjpegPhotoNull())
                {
                    //show the image specified in the JPEG Image attribute
                    byte[] cardImage = CiscoImage.createImage(
                                userName,
                                userInformation, "", imageTemplate,
                                phoneType, true, false, ImageFormat.Png, "",
                                Configuration.path + "/ribbon/images/sa_logo16.png", "",
                                Configuration.path, ludt[0].jpegPhoto);
                    Response.BinaryWrite(cardImage);
                }
                else if (!ludt[0].IsthumbnailPhotoNull())
                {
                    //show the image specified in the Thumbnail attribute
                    byte[] cardImage = CiscoImage.createImage(
                                userName,
                                userInformation, "", imageTemplate,
                                phoneType, true, false, ImageFormat.Png, "",
                                Configuration.path + "/ribbon/images/sa_logo16.png", "",
                                Configuration.path, ludt[0].thumbnailPhoto);
                    Response.BinaryWrite(cardImage);
                }
                else if (File.Exists(userImgPNGLocation) || File.Exists(userImgJPGLocation))
                {
                    //determine png or jpg
                    String fileLoc = File.Exists(userImgPNGLocation) ? userImgPNGLocation : userImgJPGLocation;
                    //there is no image attribute for this user, show the image
                    //in the UserImages folder
                    byte[] cardImage = CiscoImage.createImage(
                                userName,
                                userInformation,
                                fileLoc, imageTemplate,
                                phoneType, true, false, ImageFormat.Png, "",
                                Configuration.path + "/ribbon/images/sa_logo16.png", "",
                                Configuration.path,
                                new byte[] { });
                    Response.BinaryWrite(cardImage);
                }
                else //there is no image for this user, show the default image
                {
                    // The placeholder is passed as a file path with an empty byte array, the same
                    // way a UserImages file is.
                    String noImagePath = Configuration.path + @"\UserImages\" + "noImage.png";
                    byte[] noImagePhoto = CiscoImage.createImage(
                                userName,
                                userInformation,
                                noImagePath, imageTemplate,
                                phoneType, true, false, ImageFormat.Png, "",
                                Configuration.path + "/ribbon/images/sa_logo16.png", "",
                                Configuration.path,
                                new byte[] { });
                    Response.BinaryWrite(noImagePhoto);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing user or device row, is handed to
                // Utils.handlePhoneError.
                Utils.handlePhoneError(ex);
            }

        }
    }
}
