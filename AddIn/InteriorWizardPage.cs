using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddIn.Windows.Forms
{
    /// <summary>
    /// A wizard page with a white header holding the page's title and an icon on the right.
    /// </summary>
    public class InteriorWizardPage : WizardPage
    {
        /// <summary>
        /// The header. Its layout is left suspended: the page adds its title label and then calls
        /// HeaderPanel.ResumeLayout(false).
        /// </summary>
        protected Panel HeaderPanel;
        protected PictureBox pictureBoxIcon;

        public InteriorWizardPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.HeaderPanel = new Panel();
            this.pictureBoxIcon = new PictureBox();
            this.HeaderPanel.SuspendLayout();
            ((ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // HeaderPanel
            // 
            this.HeaderPanel.BackColor = Color.White;
            this.HeaderPanel.Controls.Add(this.pictureBoxIcon);
            this.HeaderPanel.Dock = DockStyle.Top;
            this.HeaderPanel.Name = "HeaderPanel";
            this.HeaderPanel.Size = new Size(499, 64);
            // 
            // pictureBoxIcon
            // 
            this.pictureBoxIcon.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.pictureBoxIcon.Location = new Point(443, 8);
            this.pictureBoxIcon.Name = "pictureBoxIcon";
            this.pictureBoxIcon.Size = new Size(48, 48);
            this.pictureBoxIcon.SizeMode = PictureBoxSizeMode.CenterImage;
            // 
            // InteriorWizardPage
            // 
            this.Controls.Add(this.HeaderPanel);
            this.Name = "InteriorWizardPage";
            this.Size = new Size(499, 314);
            ((ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
