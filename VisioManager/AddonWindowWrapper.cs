namespace VisioManager
{
    using System;
    using System.Windows.Forms;
    using Visio = Microsoft.Office.Interop.Visio;

    /// <summary>
    /// Shows a form inside an add-on window anchored to a Visio drawing window. Terminate is raised when the add-on
    /// window is closed.
    /// </summary>
    internal class AddonWindowWrapper
    {
        internal delegate void TerminateEventHandler();

        internal event TerminateEventHandler Terminate;

        private readonly bool floating;
        private Form formToShow;
        private Visio.Window addonWindow;

        /// <param name="floating">True for a floating window, false for one anchored to the drawing window.</param>
        internal AddonWindowWrapper(bool floating)
        {
            this.floating = floating;
        }

        internal Form FormToShow
        {
            get { return formToShow; }
            set { formToShow = value; }
        }

        internal bool Visible
        {
            get { return addonWindow != null && addonWindow.Visible; }
            set
            {
                if (addonWindow != null)
                {
                    addonWindow.Visible = value;
                }
            }
        }

        internal string WindowCaption
        {
            get { return addonWindow == null ? string.Empty : addonWindow.Caption; }
            set
            {
                if (addonWindow != null)
                {
                    addonWindow.Caption = value;
                }
            }
        }

        /// <summary>
        /// Opens the add-on window in the drawing window and puts the form inside it.
        /// </summary>
        internal void ShowWindow(Visio.Window parentWindow, string mergeID, int mergePosition)
        {
            object caption = formToShow.Text;
            object flags = (int)(floating ? Visio.VisWindowStates.visWSFloating : Visio.VisWindowStates.visWSAnchorRight) | (int)Visio.VisWindowStates.visWSVisible;
            object type = (int)Visio.VisWinTypes.visAnchorBarAddon;
            object left = 0;
            object top = 0;
            object width = formToShow.Width;
            object height = formToShow.Height;
            object merge = mergeID;
            object mergeClass = string.Empty;
            object position = mergePosition;
            addonWindow = parentWindow.Windows.Add(ref caption, ref flags, ref type, ref left, ref top, ref width, ref height, ref merge, ref mergeClass, ref position);
            addonWindow.BeforeWindowClosed += new Visio.EWindow_BeforeWindowClosedEventHandler(AddonWindow_BeforeWindowClosed);
            Control host = Control.FromHandle(new IntPtr(addonWindow.WindowHandle32));
            formToShow.TopLevel = false;
            formToShow.FormBorderStyle = FormBorderStyle.None;
            formToShow.Dock = DockStyle.Fill;
            host.Controls.Add(formToShow);
            formToShow.Show();
        }

        /// <summary>
        /// Creates the form's window handle on this (Visio's) thread, so that other threads can post to it.
        /// </summary>
        internal void Activate()
        {
            if (!formToShow.IsHandleCreated)
            {
                IntPtr handle = formToShow.Handle;
            }
        }

        private void AddonWindow_BeforeWindowClosed(Visio.Window window)
        {
            addonWindow = null;
            if (Terminate != null)
            {
                Terminate();
            }
        }
    }
}
