/*
 * Configures an application from the command line: it either runs a setup wizard built from
 * Windows Forms or removes the web and registry setup. With no arguments or "-install", install
 * checks for a license file and creates every wizard form into public static fields. It then
 * starts the message loop on either the license form or the data-source form. "-remove" deletes
 * the IIS virtual directory and the application's registry key, and any other arguments only show
 * a message.
 */
using System;
using System.Windows.Forms;
using System.IO;
using App_Galmetra;
using Shared.License;
using Shared.Setup;
using Shared.Net;

namespace AppGalmetraConfiguration
{
    public class Program
    {
        /// <summary>
        /// Each form stays null until install creates it, and is then kept here for the rest of the
        /// run.
        /// </summary>
        public static SelectLicense selectLicense;
        public static DataSourceTypeForm dataSourceTypeForm;
        public static SQLSelectDataSourceForm sqlSelectDataSourceForm;
        public static SQLSelectColumnsForm sqlSelectColumnsForm;
        public static ADSelectADInfoForm adSelectADInfoForm;
        public static ADSelectDataDestinationForm adSelectDataDestinationForm;
        public static ADSelectColumnsForm adSelectColumnsForm;
        public static CallManagerInfoForm callManagerInfoForm;
        public static MiscellaneousForm miscellaneousForm;

        [STAThread]
        static void Main(string[] args)
        {
            // Points the shared logging helpers at the configuration's logger before anything else
            // can log.
            Shared.Logging.LogUtils.logger = Configuration.logger;
            Configuration.logger.LogError("Logger initialized!!");
            try
            {
                Application.EnableVisualStyles();

                // An empty argument list counts as -install, so a plain launch opens the wizard.
                if (args.Length == 0 || (args.Length == 1 && args[0] == "-install")) install();
                else if (args.Length == 1 && args[0] == "-remove") remove();
                else
                {
                    MessageBox.Show("Unknown parameters", "App-Galmetra Configuration");
                    Application.Exit();
                }
            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex);
                MessageBox.Show(ex.Message, "App-Galmetra Configuration");
            }
        }

        public static void install()
        {
            bool showFirstForm = false;

            Configuration.logger.LogError("Configuration.install()");

            // Without a license file the wizard starts at license selection.
            if (!File.Exists(Path.Combine(Configuration.path, "MeldaLor.license")))
                showFirstForm = true;
            else
            {
                try
                {
                    Configuration.logger.LogError("Configuration.install().checkLicense(start)");
                    // An ActivationRequiredException is swallowed and leaves showFirstForm false,
                    // so the wizard opens at the data-source step; any other failure is shown,
                    // logged and sends the user to license selection.
                    Utils.checkApplicationLicense(false);
                    Configuration.logger.LogError("Configuration.install().checkLicense(complete)");
                }
                catch (ActivationRequiredException)
                {
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "App-Galmetra");
                    Configuration.logger.LogError(ex);
                    showFirstForm = true;
                }
            }

            Configuration.logger.LogError("Configuration.install().loadFirstForm");
            //Load the forms..
            selectLicense = new SelectLicense("App-Galmetra", Configuration.path);
            // Every form is created before the loop starts, whichever one is shown first.
            dataSourceTypeForm = new DataSourceTypeForm();
            sqlSelectDataSourceForm = new SQLSelectDataSourceForm();
            sqlSelectColumnsForm = new SQLSelectColumnsForm();
            adSelectDataDestinationForm = new ADSelectDataDestinationForm();
            adSelectADInfoForm = new ADSelectADInfoForm();
            adSelectColumnsForm = new ADSelectColumnsForm();
            callManagerInfoForm = new CallManagerInfoForm();
            miscellaneousForm = new MiscellaneousForm();

            // Application.Run blocks until the chosen form's loop ends.
            if (showFirstForm) Application.Run(selectLicense);
            else Application.Run(dataSourceTypeForm);
        }

        public static void remove()
        {
            // The IIS configuration is built for the IP address resolved from the local machine
            // name.
            IISConfig iis = new IISConfig(NetTools.safeGetHostIP(System.Net.Dns.GetHostName()));

            iis.removeVirtualDirectory(Configuration.virtualDirectory);

            try
            {
                // Deletes the whole subtree under HKEY_LOCAL_MACHINE; any exception, such as for a
                // missing key, is ignored so removal still ends without an error.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(Configuration.getApplicationRegistryKeyString());
            }
            catch { }
        }
    }
}
