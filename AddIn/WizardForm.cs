/*
 * Hosts the WizardPages added to it as child controls, keeps them in a list in the order they were
 * added, and shows one at a time above a bottom-docked button panel. Back and Next ask the active
 * page for a target name, and ActivatePage looks that name up. The target page then gets a chance
 * to refuse through SetActive before the visible page is swapped. The buttons field keeps the last
 * flags set, so a refusing page cannot leave the buttons changed. OnLoad sizes the form and
 * activates the first page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AddIn.Windows.Forms
{
    /// <summary>
    /// A wizard: its child WizardPages are shown one at a time, the first added first, above the
    /// Back, Next, Finish and Cancel buttons. Pages move between each other by name.
    /// </summary>
    public class WizardForm : Form
    {
        /// <summary>
        /// Kept in the order OnControlAdded saw the pages, so pages[0] is the first one shown on
        /// load.
        /// </summary>
        private readonly List<WizardPage> pages = new List<WizardPage>();
        private WizardPage activePage;
        /// <summary>
        /// Saved in ActivatePage before the target's SetActive runs. A page that changes the
        /// buttons and then refuses has its change undone.
        /// </summary>
        private WizardButtons buttons;
        private Panel buttonPanel;
        private Label separator;
        private Button btnBack;
        private Button btnNext;
        private Button btnFinish;
        private Button btnCancel;

        public WizardForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Enables the given buttons and disables the others; Cancel stays enabled.
        /// </summary>
        public void SetWizardButtons(WizardButtons wizardButtons)
        {
            buttons = wizardButtons;
            // Each button tests its own bit. For example, Back | Finish (1 + 4 = 5) enables Back
            // and Finish and disables Next (bit 2).
            btnBack.Enabled = (wizardButtons & WizardButtons.Back) != 0;
            btnNext.Enabled = (wizardButtons & WizardButtons.Next) != 0;
            btnFinish.Enabled = (wizardButtons & WizardButtons.Finish) != 0;
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Other controls, such as buttonPanel, are not listed.
            WizardPage page = e.Control as WizardPage;
            if (page != null)
            {
                pages.Add(page);
                // Every page starts hidden; only ActivatePage makes one visible.
                page.Visible = false;
                page.Dock = DockStyle.Fill;
                // Docking goes from the back of the z-order, so the page, in front, fills what the
                // button panel leaves.
                page.BringToFront();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Pages scale themselves to the font; the form grows to hold the largest one.
            foreach (WizardPage page in pages)
                ClientSize = new Size(Math.Max(ClientSize.Width, page.Width), Math.Max(ClientSize.Height, page.Height + buttonPanel.Height));
            // With no pages, nothing is shown and the buttons keep their designer state, which is
            // enabled.
            if (pages.Count > 0)
                ActivatePage(pages[0].Name);
        }

        /// <summary>
        /// Shows the named page if its OnSetActive accepts; null or a refusal keeps the current page.
        /// </summary>
        private void ActivatePage(string name)
        {
            if (name == null)
                return;
            // The name must match the Name of a listed page. With duplicate names, Find returns
            // the one added first.
            WizardPage page = pages.Find(delegate(WizardPage p) { return p.Name == name; });
            // For example, FrmDataSummary sets Back | Finish and then returns false when a sheet
            // can't be read. Restoring current puts back the buttons of the page still shown.
            WizardButtons current = buttons;
            if (!page.SetActive())
            {
                SetWizardButtons(current);
                return;
            }
            // activePage is null only until the first page is accepted.
            if (activePage != null)
                activePage.Visible = false;
            activePage = page;
            page.Visible = true;
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // A null return from the page leaves the current page shown.
            ActivatePage(activePage.WizardBack());
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            ActivatePage(activePage.WizardNext());
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // A false result keeps the form open on the same page.
            if (activePage.WizardFinish())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The button panel is added here, before any page, so it sits at the back of the z-order
        /// and docks first.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonPanel = new Panel();
            this.separator = new Label();
            this.btnBack = new Button();
            this.btnNext = new Button();
            this.btnFinish = new Button();
            this.btnCancel = new Button();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.separator);
            this.buttonPanel.Controls.Add(this.btnBack);
            this.buttonPanel.Controls.Add(this.btnNext);
            this.buttonPanel.Controls.Add(this.btnFinish);
            this.buttonPanel.Controls.Add(this.btnCancel);
            this.buttonPanel.Dock = DockStyle.Bottom;
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new Size(499, 48);
            // 
            // separator
            // 
            this.separator.BorderStyle = BorderStyle.Fixed3D;
            this.separator.Dock = DockStyle.Top;
            this.separator.Name = "separator";
            this.separator.Size = new Size(499, 2);
            // 
            // btnBack
            // 
            this.btnBack.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnBack.Location = new Point(171, 14);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new Size(75, 23);
            this.btnBack.TabIndex = 0;
            this.btnBack.Text = "< Back";
            this.btnBack.Click += new EventHandler(this.btnBack_Click);
            // 
            // btnNext
            // 
            this.btnNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnNext.Location = new Point(246, 14);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new Size(75, 23);
            this.btnNext.TabIndex = 1;
            this.btnNext.Text = "Next >";
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            // 
            // btnFinish
            // 
            this.btnFinish.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnFinish.Location = new Point(329, 14);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new Size(75, 23);
            this.btnFinish.TabIndex = 2;
            this.btnFinish.Text = "Finish";
            this.btnFinish.Click += new EventHandler(this.btnFinish_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.Location = new Point(412, 14);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // WizardForm
            // 
            // Off, so the form does not scale the pages a second time (they scale themselves).
            this.AutoScale = false;
            this.ClientSize = new Size(499, 362);
            this.Controls.Add(this.buttonPanel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardForm";
            this.ShowInTaskbar = false;
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
