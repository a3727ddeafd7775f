/*
 * Builds a troubleshooting bundle and sends it to support. When the report button is clicked, it
 * creates a working folder stamped to the minute under applicationPath_\Report. It can add a
 * database backup, then the text and license files found in the application tree, then a
 * description file. Each file is staged in the working folder, added to one zip, and deleted. The
 * zip is then uploaded over FTP, and an email is sent if an SMTP server is configured. The fields
 * start from Configuration and can be replaced through init. If a step fails, the working folder
 * is removed and the zip is left in the Report folder for the user to send by hand.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.IO.Packaging;

using Shared.Net;
using Shared.Logging;
using Shared.IO;
using Shared.Web;
using Shared.DB;

namespace App_Galmetra
{
    public class TroubleshootingReport :  System.Web.UI.UserControl
    {
        protected System.Web.UI.HtmlControls.HtmlAnchor prepareReportButton;
        protected System.Web.UI.WebControls.TextBox report;
        protected System.Web.UI.WebControls.TextBox email;
        protected System.Web.UI.WebControls.TextBox phoneNumber;
        protected System.Web.UI.WebControls.Label prepareReportError;
        protected System.Web.UI.WebControls.CheckBox dbBackupCheckBox;
        protected System.Web.UI.WebControls.Image warningImg;
        protected System.Web.UI.WebControls.Label Label1;

        /// <summary>
        /// These defaults are read each time the control is built, so they hold for every request
        /// in which init is not called.
        /// </summary>
        string supportEmail_ = Configuration.reportEmail;
        string applicationName_ = "App-Galmetra";
        /// <summary>
        /// Defaults to one folder above the running assembly's folder. The trailing separator
        /// matters, because file paths are made relative by cutting this string off their front.
        /// </summary>
        string applicationPath_ = System.IO.Path.Combine(Shared.Reflection.getCurrentAssemblyPath(), "..\\");
        string sqlServerName_ = Configuration.sqlFullServerName;
        string sqlDatabaseName_ = Configuration.sqlDatabase; 
        string sqlUserName_;
        string sqlUserPassword_;
        string ftpServerIP = Configuration.ftpServerIP;
        string ftpUserID = Configuration.ftpUserID;
        string ftpPassword = Configuration.ftpPassword;

        /// <summary>
        /// Largest buffer CopyStream uses; smaller files get a buffer the size of the file.
        /// </summary>
        const long BUFFER_SIZE = 4096;

        private void Page_Load(object sender, EventArgs e)
        {
            // Hidden on every load, and shown again only by the no-SMTP check or by the click
            // handler's outcome.
            warningImg.Visible = false;
            // A null value, whether from configuration or passed to init, stops the page here
            // instead of failing partway through a report.
            if (applicationName_ == null || applicationPath_ == null || sqlServerName_ == null || sqlDatabaseName_ == null)
            {
                throw new Exception("Control is not properly initialized");
            }
            // On postbacks the warning text isn't set here, because the click handler writes its
            // own message.
            if (!IsPostBack && Configuration.smptServer == "") 
            {
                warningImg.Visible = true;
 
                prepareReportError.Text = string.Format("Warning(no SMPT server configured): For fully automated reporting Main>>Settings>>Email Settings>>SMTP Server must be set, or continue and you will be instructed to send a notification email manually.");
          
            }
           
            DataBind();
        }

        /// <summary>
        /// Nothing here is kept in view state, so this must be called on each request before the
        /// click handler runs. The SQL user name and password are stored, but the backup below does
        /// not use them.
        /// </summary>
        public void init(string applicationName, string applicationPath, string sqlServerName, string sqlDatabaseName, 
            string sqlUserName, string sqlUserPassword, string supportEmail)
        {
            applicationName_ = applicationName;
            applicationPath_ = applicationPath;
            sqlServerName_ = sqlServerName;
            sqlDatabaseName_ = sqlDatabaseName;
            sqlUserName_ = sqlUserName;
            sqlUserPassword_ = sqlUserPassword;
            supportEmail_ = supportEmail;
        }

        protected void prepareReportClick(object sender, EventArgs e)
        {
            // The zip file goes directly in Report, while the staged copies go in a subfolder
            // named for the current minute.
            string reportPath = Path.Combine(applicationPath_, "Report");
            string customerName = Utils.getCustomerName();
            string zipFilename = String.Format("App_Galmetra {0:yyyy-MM-dd-HH-mm} {1}.zip", DateTime.Now, customerName);
            string zipFile = Path.Combine(reportPath, zipFilename);
            reportPath = Path.Combine(reportPath, DateTime.Now.ToString("yyyy-MM-dd-HH-mm"));

            try
            {
                if (!Directory.Exists(reportPath))
                {                    
                    // CreateDirectory also creates the Report folder itself if it is missing.
                    Directory.CreateDirectory(reportPath);
                }

                if (dbBackupCheckBox.Checked)
                {
                    string bakFile = reportPath + "\\" + applicationName_ + ".bak";

                    // Clearing the attributes first keeps a read-only leftover from making the
                    // delete throw.
                    if (File.Exists(bakFile))
                    {
                        File.SetAttributes(bakFile, FileAttributes.Normal);
                        File.Delete(bakFile);
                    }

                    // A failed backup is only logged, so the report still goes out without it.
                    try
                    {
                        DBTools.backupDatabaseSSPI(sqlServerName_, sqlDatabaseName_, bakFile);

                        AddFileToZip(zipFile, bakFile);

                        File.Delete(bakFile);
                    }
                    catch (Exception ex)
                    {
                        Configuration.logger.LogError(ex);
                    }
                }

                // The pattern lists several masks separated by semicolons. Files under a Report
                // folder (earlier bundles and this staging area) and under .svn folders are left
                // out.
                foreach (string f in FileUtils.recursiveFind(applicationPath_, "*.txt;MeldaLor.license"))
                {
                    if (File.Exists(f) && f.IndexOf("\\Report\\") == -1 && f.IndexOf("\\.svn\\") == -1)
                    {
                        // With the default path, a file at applicationPath_ + "logs\a.txt" is
                        // staged as reportPath\logs\a.txt, which keeps its folder structure inside
                        // the zip.
                        string shortFile = f.Replace(applicationPath_, "");
                        string targetFile = reportPath + "\\" + shortFile;                        

                        FileInfo fileInfo = new FileInfo(targetFile);
                        // Nested source files need their subfolders created in the staging area
                        // before the copy.
                        if (!fileInfo.Directory.Exists)
                        {
                            Directory.CreateDirectory(fileInfo.Directory.ToString());
                        }

                        if (File.Exists(targetFile))
                        {
                            File.SetAttributes(targetFile, FileAttributes.Normal);
                            File.Delete(targetFile);
                        }

                        File.Copy(f, targetFile, true);

                        // The staged path, not the original, is passed so that AddFileToZip can
                        // turn it into an entry name relative to the Report folder.
                        AddFileToZip(zipFile, targetFile);

                        File.Delete(targetFile);
                    }
                }

                // The same text becomes reportDescription.txt in the zip and the email body, and
                // it names the uploaded file so the two can be matched.
                String description = String.Format(
                    "Problem Description: \n\n{0}",
                    report.Text);
                // Each field starts on a line of its own.
                description +=
                        "\nCustomer Name: \n" + customerName +
                        "\nMaintenance End Date: \n" + Utils.getMaintEndDate() +
                        "\nApp-Galmetra Version: \n" + Configuration.setupVersion +
                        "\nEMAIL: \n" + email.Text +
                        "\nPHONE: \n" + phoneNumber.Text +
                        "\nUpload File: \n" + zipFilename;

                FileUtils.writeFile(reportPath + "\\reportDescription.txt", description);

                AddFileToZip(zipFile, reportPath + "\\reportDescription.txt");
                File.Delete(reportPath + "\\reportDescription.txt");
                // The upload runs only after every part is in the zip. If it throws, control jumps
                // to the catch block and the zip stays on disk.
                Upload(zipFile);

                if (Configuration.smptServer != "")
                {
                    String subject = "App_Galmetra Trouble Report";
                    // The mail goes from the address the user typed to Configuration.reportEmail.
                    // supportEmail_ is used only in the messages shown on the page.
                    Mailer.sendMessage(Configuration.smptServer, email.Text, Configuration.reportEmail, "", "", subject, description, null, false);
                    prepareReportError.Text = String.Format("The report has been sent to MeldaLor Support.<br>  You will receive a confirmation email with your ticket number shortly.");
       
                    warningImg.Visible = true;
                }
                else
                {
                    prepareReportError.Text = String.Format("Warning(no SMPT server configured): The report was ftp'd to MeldaLor but an email must be sent to notify MeldaLor support. Please send an email to {0}.",
                        supportEmail_);
                    warningImg.Visible = true;
                }


                // Cleanup of both the zip and the staging folder happens only when every step
                // above succeeded.
                File.Delete(zipFile);
                Directory.Delete(reportPath, true);
            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex);

                // The message points to the Report folder, where any zip built before the failure
                // is left.
                prepareReportError.Text = String.Format("Upload Error (are you connected to the internet?): The report was created at {0}. Please send the zip file to {1}.",
                    Path.Combine(applicationPath_, "Report"),
                    supportEmail_);
                warningImg.Visible = true;
                // The failure may have happened before the folder was created.
                if (Directory.Exists(reportPath))
                    Directory.Delete(reportPath, true);
            }


        }

        private static void saveComponentVersion(string sqlConnectionString, string reportPath)
        {
            DataTable table = DBTools.getDataTable(sqlConnectionString, "select softwareComponent, version, installationComponent from ComponentVersion");
            string[] fields = { "softwareComponent", "version", "installationComponent" };
            int[] columnLengths = { 60, 20, 60 };
            FileUtils.writeFile(reportPath + "\\ComponentVersion.txt", DBTools.serializeTable(table, fields, columnLengths));
        }

        private static void saveDefaultLoad(string sqlConnectionString, string reportPath, string zipFile)
        {
            DataTable table = DBTools.getDataTable(sqlConnectionString,
                " select loadInformation, TypeModel.[name] as modelName from Defaults " +
                " inner join TypeModel on Defaults.tkModel = TypeModel.enum "
                );            
            string[] fields = { "modelName", "loadInformation" };
            int[] columnLengths = { 60, 60 };
            FileUtils.writeFile(reportPath + "\\DefaultLoads.txt", DBTools.serializeTable(table, fields, columnLengths));
            AddFileToZip(zipFile, reportPath + "\\DefaultLoads.txt");
            File.Delete(reportPath + "\\DefaultLoads.txt");
        }

        /// <summary>
        /// The package is opened and closed for each file, so every call writes its part to disk,
        /// and the first call creates the zip. The entry name comes from removing the
        /// assembly-based Report prefix. An existing part with the same URI is deleted first, so
        /// adding the same file again replaces it instead of throwing.
        /// </summary>
        private static void AddFileToZip(string zipFilename, string fileToAdd)
        {
            using (Package zip = Package.Open(zipFilename, FileMode.OpenOrCreate))
            {
                string destFilename = ".\\" +
                    fileToAdd.Replace(Path.Combine(Shared.Reflection.getCurrentAssemblyPath(), "..\\Report\\"), "");
                Uri uri = PackUriHelper.CreatePartUri(new Uri(destFilename, UriKind.Relative));
                if (zip.PartExists(uri))
                {
                    zip.DeletePart(uri);
                }
                PackagePart part = zip.CreatePart(uri, "", CompressionOption.Normal);
                using (FileStream fileStream = new FileStream(fileToAdd, FileMode.Open, FileAccess.Read))
                {
                    using (Stream dest = part.GetStream())
                    {
                        CopyStream(fileStream, dest);
                    }
                }
            }
        }

        private static void CopyStream(FileStream inputStream, Stream outputStream)
        {
            // For example, a 100-byte file gets a 100-byte buffer and a 10000-byte file gets a
            // 4096-byte buffer. An empty file gets a zero-length buffer, and the loop ends at
            // once.
            long bufferSize = inputStream.Length < BUFFER_SIZE ? inputStream.Length : BUFFER_SIZE;
            byte[] buffer = new byte[bufferSize];
            int bytesRead = 0;
            long bytesWritten = 0;
            while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                outputStream.Write(buffer, 0, bytesRead); 
                bytesWritten += bufferSize;
            }
        }

        private void Upload(string filename)
        {
            // Only the file name is used in the FTP URI, so the zip lands under that name in the
            // server's root for this login.
            FileInfo fileInfo = new FileInfo(filename);
            FtpWebRequest reqFTP;
            // Create FtpWebRequest object
            reqFTP = (FtpWebRequest)WebRequest.Create(new Uri("ftp://" + ftpServerIP + "/" + fileInfo.Name));
            // Enter FTP Server credentials
            reqFTP.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
            // Set the KeepAlive
            reqFTP.KeepAlive = false;
            // Set the method for the request
            reqFTP.Method = WebRequestMethods.Ftp.UploadFile;
            // Set the encoding method 
            reqFTP.UseBinary = true;
            // Set the content length
            reqFTP.ContentLength = fileInfo.Length;
            // Initialize and create the data buffer
            const int BufferSize = 2048;
            byte[] buffer = new byte[BufferSize];
            int bytesRead = 0;
            // Open a File Stream to Read the File for Upload
            FileStream readStream = fileInfo.OpenRead();
            
            // Create a Stream object
            Stream stream = reqFTP.GetRequestStream();
            // Read from the file stream 2kb at a time                        
            bytesRead = readStream.Read(buffer, 0, BufferSize);
            // Loop until the end of the file is reached
            while (bytesRead != 0)
            {
                // Write the data to the Upload Stream
                stream.Write(buffer, 0, bytesRead);
                // Continue reading from the file stream 2kb at a time                        
                bytesRead = readStream.Read(buffer, 0, BufferSize);
            }

            // Closing the request stream ends the transfer of the file's bytes to the server.
            stream.Close();
            readStream.Close();
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Load is wired before base.OnInit runs, so Page_Load is in place for this request's Load
        /// event.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
    }
}
