/*
 * Drives the configuration dialog the way a user would and checks what it writes to the shared
 * Global settings. The constructor points OPSMGR_DATA at a test data file before the form is
 * built, shows the form without a modal loop and pumps messages. Each test sets radio buttons,
 * up-downs and text boxes, then clicks OK through WizardTests.Click, which also collects any
 * message boxes. Errors are read from the form's private ErrorProvider fields by reflection.
 * Dispose clears the variable and resets every Global field these tests touch, because tests run
 * one after another over the same static state.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using RackServerManager;
using UtilityManager;
using Xunit;

namespace RackServer.Tests
{
    /// <summary>
    /// The configuration dialog shown without a modal loop, filled and confirmed as a user would.
    /// </summary>
    public class ConfigTests : IDisposable
    {
        private readonly FrmConfig form;

        public ConfigTests()
        {
            // Set before the form is constructed and cleared again in Dispose, so only this
            // fixture's form sees the test data file.
            Environment.SetEnvironmentVariable("OPSMGR_DATA", WizardTests.DataFile("opsmgr"));
            form = new FrmConfig();
            // Show rather than ShowDialog keeps control on the test thread, and DoEvents lets Load
            // and layout finish before any control is touched.
            form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Dispose();
            Environment.SetEnvironmentVariable("OPSMGR_DATA", null);
            Global.DTOption = Global.DataOption.CurrentMetric;
            Global.CpuUsageThreshold = 20;
            Global.MaxServerConsolidate = 4;
            Global.ServerName = Global.UserName = Global.Password = string.Empty;
            Global.WindowsAuthentication = true;
            Global.UserCredentials = false;
        }

        private T Find<T>(string name) where T : Control
        {
            return WizardTests.Find<T>(form, name);
        }

        /// <summary>The error the dialog's ErrorProvider shows beside the text box.</summary>
        private string ErrorOn(string errorProvider, string textBox)
        {
            // The ErrorProvider is looked up as a private instance field by its name, so if the
            // field is renamed GetField returns null and this line throws.
            ErrorProvider provider = (ErrorProvider)typeof(FrmConfig).GetField(errorProvider, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            return provider.GetError(Find<TextBox>(textBox));
        }

        [Fact]
        public void OkWithCurrentDataSavesTheSettingsAndCloses()
        {
            Find<RadioButton>("rbCPUCurrent").Checked = true;
            Find<NumericUpDown>("cpuThresholdUpDwn").Value = 35;
            Find<NumericUpDown>("maxServersUpDwn").Value = 6;

            // An empty list means OK showed no message box.
            Assert.Empty(WizardTests.Click(form, "btnOK"));

            // A modeless form is disposed when it closes, so IsDisposed shows that OK accepted the
            // input and closed the dialog.
            Assert.True(form.IsDisposed);
            Assert.Equal(35, Global.CpuUsageThreshold);
            Assert.Equal(6, Global.MaxServerConsolidate);
            Assert.Equal(Global.DataOption.CurrentMetric, Global.DTOption);
        }

        [Fact]
        public void BlankUserNameOrPasswordShowsTheErrorOnItsField()
        {
            Find<RadioButton>("rbUsername").Checked = true;
            Find<TextBox>("txtBoxUsername").Text = string.Empty;
            Find<TextBox>("txtBoxPassword").Text = "secret";
            Assert.Empty(WizardTests.Click(form, "btnOK"));
            Assert.Equal("Enter a user name.", ErrorOn("errorProviderUserName", "txtBoxUsername"));

            // Second pass: the user name is now filled in and the password is blank.
            Find<TextBox>("txtBoxUsername").Text = "admin";
            Find<TextBox>("txtBoxPassword").Text = string.Empty;
            Assert.Empty(WizardTests.Click(form, "btnOK"));
            // The user-name error is cleared on this click, so each OK sets the errors again
            // rather than adding to earlier ones.
            Assert.Equal(string.Empty, ErrorOn("errorProviderUserName", "txtBoxUsername"));
            Assert.Equal("Enter a password.", ErrorOn("errorProviderPswd", "txtBoxPassword"));

            // Neither rejected click closed the form or turned on UserCredentials.
            Assert.False(form.IsDisposed);
            Assert.False(Global.UserCredentials);
        }

        [Fact]
        public void HistoricalDataConnectsToAKnownManagementServerAndShowsAnUnknownOnesErrorOnItsField()
        {
            RadioButton historical = Find<RadioButton>("rbCPUDuration");
            Assert.True(historical.Enabled);
            historical.Checked = true;
            Find<RadioButton>("rbUsername").Checked = true;
            Find<TextBox>("txtBoxUsername").Text = "admin";
            Find<TextBox>("txtBoxPassword").Text = "secret";

            Find<TextBox>("txtBoxSCOMRoot").Text = "no-such-server";
            Assert.Empty(WizardTests.Click(form, "btnOK"));
            // An unknown server shows its quoted name beside the root box, keeps the form open and
            // leaves DTOption at its current-data value.
            Assert.Contains("'no-such-server'", ErrorOn("errorProviderRoot", "txtBoxSCOMRoot"));
            Assert.False(form.IsDisposed);
            Assert.Equal(Global.DataOption.CurrentMetric, Global.DTOption);

            // The same click with the name opsmgr-test succeeds, closes the form and stores the
            // historical option, server name and user name.
            Find<TextBox>("txtBoxSCOMRoot").Text = "opsmgr-test";
            Assert.Empty(WizardTests.Click(form, "btnOK"));
            Assert.True(form.IsDisposed);
            Assert.Equal(Global.DataOption.DurationMetric, Global.DTOption);
            Assert.Equal("opsmgr-test", Global.ServerName);
            Assert.Equal("admin", Global.UserName);
        }
    }
}
