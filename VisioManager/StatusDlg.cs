/*
 * The status window's form lists analysis steps above a Cancel button that starts disabled.
 * UpdateStatus, ResetStatus and CancelButtonEnabled may run on the analysis thread: when
 * InvokeRequired is true, each re-posts itself to the form's thread with BeginInvoke and returns
 * at once, so the caller never waits for the UI. Cancel hands the stop request to AddinDocument,
 * which must be set before the button is enabled.
 */
namespace VisioManager
{
    using System;
    using System.Windows.Forms;
    using UtilityManager;

    /// <summary>
    /// The status window's form: a line per step of an analysis, and Cancel to stop it. Its methods may be called from
    /// the analysis thread.
    /// </summary>
    internal class StatusDlg : Form
    {
        private ListBox lstStatus;
        private Button btnCancel;

        public StatusDlg()
        {
            this.lstStatus = new ListBox();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.lstStatus.Dock = DockStyle.Fill;
            this.lstStatus.HorizontalScrollbar = true;
            this.lstStatus.IntegralHeight = false;
            this.lstStatus.Name = "lstStatus";
            this.btnCancel.Dock = DockStyle.Bottom;
            this.btnCancel.Enabled = false;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = Global.GetResourceString("CancelButton_Text");
            this.btnCancel.Click += new EventHandler(btnCancel_Click);
            this.ClientSize = new System.Drawing.Size(420, 220);
            // The list is added before the button, so the button, later in the collection, is
            // docked first and the Fill list takes the space left above it.
            this.Controls.Add(this.lstStatus);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "StatusDlg";
            this.ShowInTaskbar = false;
            this.Text = Global.GetResourceString("StatusWindow_Caption");
            this.ResumeLayout(false);
        }

        internal Document AddinDocument { get; set; }

        internal void UpdateStatus(string status)
        {
            // InvokeRequired is false while the form has no handle, so the handle must already
            // exist (AddonWindowWrapper.Activate creates it on Visio's thread); otherwise the list
            // would be touched from the calling thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(UpdateStatus), status);
                return;
            }
            lstStatus.Items.Add(status);
            // Setting TopIndex to the last index keeps the newest line in view.
            lstStatus.TopIndex = lstStatus.Items.Count - 1;
        }

        internal void ResetStatus()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(ResetStatus));
                return;
            }
            lstStatus.Items.Clear();
        }

        internal void CancelButtonEnabled(bool enabled)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<bool>(CancelButtonEnabled), enabled);
                return;
            }
            btnCancel.Enabled = enabled;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                AddinDocument.StopAnalyze(Global.ThreadStop.CANCEL);
            }
            catch (RackException ex)
            {
                // A RackException usually wraps the real cause, so its inner exception's message
                // is the one shown under the user message.
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
            }
            catch (Exception ex)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
            }
        }
    }
}
