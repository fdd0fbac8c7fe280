/*
 * Lets the user choose how CPU data is gathered and how to sign in, writes those choices into the
 * shared Global settings, and closes only once the chosen path passes its checks. The constructor
 * sets every caption from resource strings and copies Global values into the controls.
 * FrmConfig_Load then restores the radio selections and turns off the duration option when the SDK
 * assembly check fails. On OK, btnOK_Click saves the numbers and credentials, then either closes
 * with the current-metric option or calls ValidateSCOMServer, which connects to the named server
 * before saving the duration option. Field errors appear beside their text box through three
 * ErrorProviders, and other failures go to RackException.HandleExceptions.
 */
using System;
using System.Globalization;
using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Common;
using System.Windows.Forms;
using UtilityManager;
using System.Security;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Reflection;


namespace RackServerManager
{
    public partial class FrmConfig : Form
    {
        /// <summary>
        /// Constructor creates new instance of config form
        /// </summary>
        public FrmConfig()
        {
            // InitializeComponent must run first because it creates every control the following
            // lines write into.
            InitializeComponent();

            // The designer gives every label and button an empty caption, so these resource
            // lookups are the only source of the visible text.
            btnCancel.Text = Global.GetResourceString("CancelButton_Text");
            btnOK.Text = Global.GetResourceString("OKButton_Text");

            lblDesc.Text = Global.GetResourceString("ConfigDesc_Text");
            lblHeader.Text = Global.GetResourceString("ConfigHeader_Text");
            tbPageData.Text = Global.GetResourceString("ConfigTab1_Text");
            lblSCOMRoot.Text = Global.GetResourceString("ConfigSCOMRoot_Label");
            lblNoOfServers.Text = Global.GetResourceString("ConfigServersNo_Label");
            lblCpuThreshold.Text = Global.GetResourceString("ConfigThreshold_Label");
            rbCPUCurrent.Text = Global.GetResourceString("ConfigCPUCurrent_Radio");
            rbCPUDuration.Text = Global.GetResourceString("ConfigCPUDuration_Radio");
            tbPageLogin.Text = Global.GetResourceString("ConfigTab2_Text");
            lblUsername.Text = Global.GetResourceString("ConfigUser_Label");
            lblPassword.Text = Global.GetResourceString("ConfigPass_Label");
            rbUsername.Text = Global.GetResourceString("ConfigUser_Radio");
            rbWindows.Text = Global.GetResourceString("ConfigWindows_Radio");
            this.Text = Global.GetResourceString("ConfigForm_Text");
            this.groupBoxManagementServer.Text = Global.GetResourceString("RootManagementServer");
            //Fill the control fields with the settings
            txtBoxSCOMRoot.Text = Global.ServerName;
            txtBoxUsername.Text = Global.UserName;
            // The NumericUpDown Value setter throws ArgumentOutOfRangeException outside Minimum to
            // Maximum, and the designer leaves both controls at the default 0 to 100, so both
            // Global values must fall in that range or construction fails.
            cpuThresholdUpDwn.Value = Global.CpuUsageThreshold;
            maxServersUpDwn.Value = Global.MaxServerConsolidate;

        }
        /// <summary>
        /// Function to enable controls when SCOM radio button is checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbCPUDuration_CheckedChanged(object sender, EventArgs e)
        {
            // The handler runs whenever the duration option becomes checked or unchecked. Leaving
            // the option clears the server-name error so no stale icon stays beside a disabled
            // box.
            if (this.rbCPUDuration.Checked)
            {
                this.panelOpsServer.Enabled = true;
            }
            else
            {
                errorProviderRoot.Clear();
                this.panelOpsServer.Enabled = false;
            }
        }

        /// <summary>
        /// Event handler to handle form OK button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // These flags tell the RackException catch where to show its message. errTextBox marks
            // a text-box error. errorUserName starts true and is set false only for a blank user
            // name, so a true value with errTextBox set means the password field.
            bool errorUserName = true;
            bool errTextBox = false;
            bool errTextRoot = false;
            try
            {
               
                // Clearing all three providers first means only errors from this attempt are
                // shown.
                errorProviderRoot.Clear();
                errorProviderUserName.Clear();
                errorProviderPswd.Clear();

                // The numeric settings are stored before any credential or server check, so they
                // are kept even when the rest of this click fails.
                Global.CpuUsageThreshold = Convert.ToInt32(this.cpuThresholdUpDwn.Value);
                Global.MaxServerConsolidate = Convert.ToInt32(this.maxServersUpDwn.Value);

                // Credentials are checked only for the user-name option. A blank user name is
                // reported before a blank password, so if both are empty only the user-name error
                // appears.
                if (rbUsername.Checked)
                {
                    if (string.IsNullOrEmpty(txtBoxUsername.Text))
                    {
                        errorUserName = false;
                        errTextBox = true;
                        throw new RackException(Global.GetResourceString("ConfigForm_UserName"));
                    }
                    if (string.IsNullOrEmpty(txtBoxPassword.Text))
                    {
                        errTextBox = true;
                        throw new RackException(Global.GetResourceString("ConfigForm_Password"));
                    }
                    // The two authentication flags are always set as opposites. ValidateSCOMServer
                    // reads UserCredentials to choose how it connects.
                    Global.WindowsAuthentication = false;
                    Global.UserCredentials = true;
                    Global.UserName = txtBoxUsername.Text;
                    Global.Password = txtBoxPassword.Text;
                }
                else
                {
                    Global.WindowsAuthentication = true;
                    Global.UserCredentials = false;
                }

                // The duration path leaves closing to ValidateSCOMServer, which closes the form
                // only after a successful connection. On any failure the dialog stays open for
                // correction.
                if (!rbCPUCurrent.Checked)
                {
                    //Validate the SCOM server name and connection
                    ValidateSCOMServer();
                }
                else
                {
                    Global.DTOption = Global.DataOption.CurrentMetric;
                    Close();
                }

            }
            catch (RackException errconection)
            {
                if (errTextRoot)
                {
                    errTextRoot = false;
                    errorProviderRoot.SetError(txtBoxSCOMRoot, errconection.Message);
                }
                else if (errTextBox)
                {
                    errTextBox = false;
                    if (!errorUserName)
                    {
                        errorProviderUserName.SetError(txtBoxUsername, errconection.Message);
                    }
                    else
                    {
                        errorProviderPswd.SetError(txtBoxPassword, errconection.Message);
                    }
                }
                else
                {
                    // A RackException that is not tied to a field is passed on through its
                    // InnerException, not the exception itself.
                    RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"),
                                Global.GetResourceString("Exception_UsrMsg"), errconection.InnerException);
                }
            }
            catch (Exception error)
            {
                // An unknown host is detected by matching the message text against a resource
                // string, so it depends on the wording of the exception message.
                if (error.Message.Contains(Global.GetResourceString("Unknown_Host")))
                {
                    errorProviderRoot.SetError(txtBoxSCOMRoot, error.Message);
                }
                else
                {
                    RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"),
                                Global.GetResourceString("Exception_UsrMsg"), error);
                }
            }
            finally
            {
                // This runs on every outcome and restores the default cursor, undoing the wait
                // cursor that ValidateSCOMServer sets before it connects.
                this.FindForm().Focus();
                this.FindForm().Cursor = Cursors.Default;
            }

        }

        /// <summary>
        /// Function to validate the SCOM server name and connect to it
        /// </summary>
        private void ValidateSCOMServer()
        {
            // These flags are local to this method and separate from btnOK_Click. Here
            // errorUserName means the connection returned but is not connected.
            bool errorUserName = false;
            bool errTextBox = false;
            try
            {
                ManagementGroup Rootmg = null;

                //Change the arrow cursor to a wait cursor
                this.FindForm().Cursor = Cursors.WaitCursor;

                // A blank server name is rejected before any connection is tried, and
                // Global.ServerName is updated only after this check passes.
                if (string.IsNullOrEmpty(txtBoxSCOMRoot.Text))
                {
                    errTextBox = true;
                    throw new RackException(Global.GetResourceString("SCOMRoot_Blank_Text"));
                }
                Global.ServerName = txtBoxSCOMRoot.Text;
                if (Global.UserCredentials)
                {
                    //To provide a secure password as the SCOM SDK requires
                    SecureString securePassword = new SecureString();
                    // The password is copied one character at a time into a SecureString. Each
                    // one-character Substring becomes a char, so "ab1" appends 'a', 'b' and '1'.
                    for (int count = 0; count < Global.Password.Length; count++)
                    {
                        securePassword.AppendChar(Convert.ToChar
                                           (Global.Password.Substring(count, 1), CultureInfo.CurrentCulture));
                    }
                    // With user credentials the connection uses the entered name and password. The
                    // else branch connects as the current Windows identity.
                    ManagementGroupConnectionSettings MgSettingsRoot =
                                             new ManagementGroupConnectionSettings(Global.ServerName);
                    MgSettingsRoot.UserName = Global.UserName;
                    MgSettingsRoot.Password = securePassword;
                    Rootmg = ManagementGroup.Connect(MgSettingsRoot);
                }
                else
                {
                    Rootmg = ManagementGroup.Connect(Global.ServerName);
                }
                // The error names the account that was tried: the entered user name, or the
                // current Windows user name, together with the server.
                if (!Rootmg.IsConnected)
                {
                    errorUserName = true;
                    throw new RackException(string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("SDK_Error"),
                                                Global.UserCredentials ? Global.UserName : System.Environment.UserName, Global.ServerName));
                }
                // The connection only checked the server, so it is closed again.
                Rootmg.Dispose();
                // The duration option is saved only after the connection succeeds, so a failed
                // check leaves the earlier DTOption in place.
                Global.DTOption = Global.DataOption.DurationMetric;
                Close();
            }
            catch (ServerDisconnectedException)
            {
                if (Global.UserCredentials)
                {
                    errorProviderRoot.SetError(txtBoxSCOMRoot, string.Format(CultureInfo.CurrentCulture,
                    Global.GetResourceString("UnauthorizedAccess"), Global.UserName));
                }
                else
                {
                    errorProviderRoot.SetError(txtBoxSCOMRoot, string.Format(CultureInfo.CurrentCulture,
                    Global.GetResourceString("UnauthorizedAccess"), Environment.UserDomainName + '\\' + Environment.UserName));
                }
            }
            catch (ServiceNotRunningException opsServerNotRunning)
            {
                // Messages from the SDK's service and access exceptions are shown unchanged beside
                // the server-name box.
                errorProviderRoot.SetError(txtBoxSCOMRoot, opsServerNotRunning.Message);
            }
            catch (UnauthorizedAccessMonitoringException accessdeniedException)
            {
                errorProviderRoot.SetError(txtBoxSCOMRoot, accessdeniedException.Message);
            }
            catch (RackException exception)
            {
                // The flags route the message: a blank server name goes to the server box, a
                // failed connection goes to the user-name box, and anything else goes to the
                // general handler.
                if (errTextBox)
                {
                    errTextBox = false;
                    errorProviderRoot.SetError(txtBoxSCOMRoot, exception.Message);
                }
                else if (errorUserName)
                {
                    errorUserName = false;
                    errorProviderUserName.SetError(txtBoxUsername, exception.Message);
                }
                else
                {
                    RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"),
                                Global.GetResourceString("Exception_UsrMsg"), exception.InnerException);
                }
            }
            catch (Exception error)
            {
                // This uses the same message-text match for an unknown host as btnOK_Click.
                if (error.Message.Contains(Global.GetResourceString("Unknown_Host")))
                {
                    errorProviderRoot.SetError(txtBoxSCOMRoot, error.Message);
                }
                else
                {
                    RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"),
                                Global.GetResourceString("Exception_UsrMsg"), error);
                }
            }
        }
        /// <summary>
        /// Only rbWindows is wired, but the two radios share a tab page, so this runs when either
        /// one changes. It reads rbUsername to decide whether the credential boxes can be edited.
        /// </summary>
        private void rbWindows_CheckedChanged(object sender, EventArgs e)
        {
            if (rbUsername.Checked)
            {
                panelCredentials.Enabled = true;
            }
            else
            {
                panelCredentials.Enabled = false;
            }
        }

        /// <summary>
        /// Load runs after the constructor and overrides its defaults. The SDK check comes last so
        /// it can force the current-metric option even when DurationMetric was saved.
        /// </summary>
        private void FrmConfig_Load(object sender, EventArgs e)
        {
            try
            {
                //Load the header icon from the embedded resources
                Stream iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RackServerManager.Images.office.ico");
                // A missing or unreadable embedded icon throws here, and the general catch reports
                // it, which skips all the restore steps below.
                pictureBoxIcon.Image = Image.FromStream(iconStream);

                if (Global.DTOption == Global.DataOption.CurrentMetric)
                {
                    rbCPUCurrent.Checked = true;
                }
                else if (Global.DTOption == Global.DataOption.DurationMetric)
                {
                    txtBoxSCOMRoot.Text = Global.ServerName;
                    // Checking this radio raises rbCPUDuration_CheckedChanged, which enables the
                    // server-name panel.
                    rbCPUDuration.Checked = true;
                }
                // If neither flag is set, the designer default keeps Windows authentication
                // selected.
                if (Global.WindowsAuthentication)
                {
                    this.rbWindows.Checked = true;
                }
                else if (Global.UserCredentials)
                {
                    this.rbUsername.Checked = true;
                    this.txtBoxUsername.Text = Global.UserName;
                    this.txtBoxPassword.Text = Global.Password;
                    // When the saved user name or password is empty, the Login tab (index 1) opens
                    // so the missing value is visible.
                    if (string.IsNullOrEmpty(Global.Password) || string.IsNullOrEmpty(Global.UserName))
                    {
                        tbCtrlConfig.SelectedIndex =1;
                    }
                }

                // These values are applied again here, under the same 0 to 100 range rule as in
                // the constructor.
                cpuThresholdUpDwn.Value = Global.CpuUsageThreshold;
                maxServersUpDwn.Value = Global.MaxServerConsolidate;

                lblNoScomErrMsg.Visible = false;

                // Forcing the current-metric option raises the duration handler, which disables
                // the server panel and clears its error before the duration radio itself is
                // disabled.
                if (!IsOpsMgrSDKInstalled)
                {
                    //SCOM console or SCOM SDK not installed disable the duration option
                    rbCPUCurrent.Checked = true;
                    rbCPUDuration.Enabled = false;
                    lblNoScomErrMsg.Text="(" + GlobalResource.ConsoleNotInstalled_Message + ")";
                    lblNoScomErrMsg.Visible = true;
                    
                    
                }
            }
            catch (RackException error)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"),
                                   Global.GetResourceString("Exception_UsrMsg"), error.InnerException);
            }
            catch (Exception error)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"),
                                Global.GetResourceString("Exception_UsrMsg"), error);
            }
        }

        /// <summary>
        /// Property to check if SCOM SDK is installed
        /// </summary>
        internal bool IsOpsMgrSDKInstalled
        {
            get
            {
                // The check scans the assemblies this program references for the common SDK
                // assembly, loads it and reads its file version. Only the first match is examined,
                // because every path breaks out of the loop. Given "6.1.3063.0", the tokens are 6,
                // 1, 3063 and 0, so major 6 gives true, while a major of 7 gives false.
                bool scomSDKInstalled = false;
                try
                {
                    AssemblyName[] assemblies = System.Reflection.Assembly.GetExecutingAssembly().GetReferencedAssemblies();
                    IEnumerable<AssemblyName> commonAssemblies = from nextAssembly in assemblies
                                                          where nextAssembly.Name == "Microsoft.EnterpriseManagement.OperationsManager.Common"
                                                          select nextAssembly;
                    if (commonAssemblies.Count() > 0)
                    {
                        foreach (AssemblyName assemblyName in commonAssemblies)
                        {
                            Assembly loadAssembly = Assembly.Load(assemblyName);
                            object[] customAttributes = loadAssembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
                            AssemblyFileVersionAttribute commonFileVersion = customAttributes.GetValue(0) as AssemblyFileVersionAttribute;
                            if (commonFileVersion == null) break;
                            string[] tokens = commonFileVersion.Version.Split('.');
                            int major = int.Parse(tokens[0]);
                            int minor = int.Parse(tokens[1]);
                            int build = int.Parse(tokens[2]);
                            //Format looks like 6.1.3063.0
                            if (major != 6 || minor < 0)
                            {
                                break;
                            }
                            scomSDKInstalled = true;
                            break;
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Any failure, such as the load failing or a version token that will not
                    // parse, is reported and makes the property return false.
                    RackException.HandleExceptions(exp);
                    scomSDKInstalled = false;
                }
                return scomSDKInstalled;
            }
        }

        /// <summary>
        /// This empty handler is wired to the tab page's Click event in the designer, so removing
        /// it means removing that wiring too.
        /// </summary>
        private void tbPageData_Click(object sender, EventArgs e)
        {

        }
    }
}
