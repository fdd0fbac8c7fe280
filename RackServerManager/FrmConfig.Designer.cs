namespace RackServerManager
{
    partial class FrmConfig
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.line = new System.Windows.Forms.GroupBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.headerPanel = new System.Windows.Forms.Panel();
            this.pictureBoxIcon = new System.Windows.Forms.PictureBox();
            this.lblDesc = new System.Windows.Forms.Label();
            this.lblHeader = new System.Windows.Forms.Label();
            this.tbCtrlConfig = new System.Windows.Forms.TabControl();
            this.tbPageData = new System.Windows.Forms.TabPage();
            this.lblNoScomErrMsg = new System.Windows.Forms.Label();
            this.panelOpsServer = new System.Windows.Forms.Panel();
            this.groupBoxManagementServer = new System.Windows.Forms.GroupBox();
            this.txtBoxSCOMRoot = new System.Windows.Forms.TextBox();
            this.lblSCOMRoot = new System.Windows.Forms.Label();
            this.maxServersUpDwn = new System.Windows.Forms.NumericUpDown();
            this.lblNoOfServers = new System.Windows.Forms.Label();
            this.cpuThresholdUpDwn = new System.Windows.Forms.NumericUpDown();
            this.lblCpuThreshold = new System.Windows.Forms.Label();
            this.rbCPUCurrent = new System.Windows.Forms.RadioButton();
            this.rbCPUDuration = new System.Windows.Forms.RadioButton();
            this.tbPageLogin = new System.Windows.Forms.TabPage();
            this.panelCredentials = new System.Windows.Forms.Panel();
            this.lblUsername = new System.Windows.Forms.Label();
            this.txtBoxPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtBoxUsername = new System.Windows.Forms.TextBox();
            this.rbUsername = new System.Windows.Forms.RadioButton();
            this.rbWindows = new System.Windows.Forms.RadioButton();
            this.errorProviderRoot = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProviderUserName = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProviderPswd = new System.Windows.Forms.ErrorProvider(this.components);
            this.headerPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
            this.tbCtrlConfig.SuspendLayout();
            this.tbPageData.SuspendLayout();
            this.panelOpsServer.SuspendLayout();
            this.groupBoxManagementServer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maxServersUpDwn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpuThresholdUpDwn)).BeginInit();
            this.tbPageLogin.SuspendLayout();
            this.panelCredentials.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderRoot)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderUserName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderPswd)).BeginInit();
            this.SuspendLayout();
            // 
            // line
            // 
            this.line.Location = new System.Drawing.Point(-2, 333);
            this.line.Name = "line";
            this.line.Size = new System.Drawing.Size(530, 2);
            this.line.TabIndex = 29;
            this.line.TabStop = false;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(427, 348);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(68, 23);
            this.btnCancel.TabIndex = 28;
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(341, 348);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(69, 23);
            this.btnOK.TabIndex = 27;
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // headerPanel
            // 
            this.headerPanel.BackColor = System.Drawing.Color.White;
            this.headerPanel.Controls.Add(this.pictureBoxIcon);
            this.headerPanel.Controls.Add(this.lblDesc);
            this.headerPanel.Controls.Add(this.lblHeader);
            this.headerPanel.Location = new System.Drawing.Point(-2, -2);
            this.headerPanel.Name = "headerPanel";
            this.headerPanel.Size = new System.Drawing.Size(530, 68);
            this.headerPanel.TabIndex = 33;
            // 
            // pictureBoxIcon
            // 
            this.pictureBoxIcon.Location = new System.Drawing.Point(429, 7);
            this.pictureBoxIcon.Name = "pictureBoxIcon";
            this.pictureBoxIcon.Size = new System.Drawing.Size(77, 50);
            this.pictureBoxIcon.TabIndex = 0;
            this.pictureBoxIcon.TabStop = false;
            // 
            // lblDesc
            // 
            this.lblDesc.AutoSize = true;
            this.lblDesc.ForeColor = System.Drawing.Color.Black;
            this.lblDesc.Location = new System.Drawing.Point(47, 38);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new System.Drawing.Size(0, 13);
            this.lblDesc.TabIndex = 1;
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader.ForeColor = System.Drawing.Color.Black;
            this.lblHeader.Location = new System.Drawing.Point(24, 11);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(0, 13);
            this.lblHeader.TabIndex = 0;
            // 
            // tbCtrlConfig
            // 
            this.tbCtrlConfig.Controls.Add(this.tbPageData);
            this.tbCtrlConfig.Controls.Add(this.tbPageLogin);
            this.tbCtrlConfig.Location = new System.Drawing.Point(4, 72);
            this.tbCtrlConfig.Name = "tbCtrlConfig";
            this.tbCtrlConfig.SelectedIndex = 0;
            this.tbCtrlConfig.Size = new System.Drawing.Size(518, 260);
            this.tbCtrlConfig.TabIndex = 4;
            // 
            // tbPageData
            // 
            this.tbPageData.BackColor = System.Drawing.Color.Transparent;
            this.tbPageData.Controls.Add(this.lblNoScomErrMsg);
            this.tbPageData.Controls.Add(this.panelOpsServer);
            this.tbPageData.Controls.Add(this.maxServersUpDwn);
            this.tbPageData.Controls.Add(this.lblNoOfServers);
            this.tbPageData.Controls.Add(this.cpuThresholdUpDwn);
            this.tbPageData.Controls.Add(this.lblCpuThreshold);
            this.tbPageData.Controls.Add(this.rbCPUCurrent);
            this.tbPageData.Controls.Add(this.rbCPUDuration);
            this.tbPageData.Location = new System.Drawing.Point(4, 22);
            this.tbPageData.Name = "tbPageData";
            this.tbPageData.Padding = new System.Windows.Forms.Padding(3);
            this.tbPageData.Size = new System.Drawing.Size(510, 234);
            this.tbPageData.TabIndex = 0;
            this.tbPageData.UseVisualStyleBackColor = true;
            this.tbPageData.Click += new System.EventHandler(this.tbPageData_Click);
            // 
            // lblNoScomErrMsg
            // 
            this.lblNoScomErrMsg.AutoSize = true;
            this.lblNoScomErrMsg.Location = new System.Drawing.Point(46, 74);
            this.lblNoScomErrMsg.Name = "lblNoScomErrMsg";
            this.lblNoScomErrMsg.Size = new System.Drawing.Size(0, 13);
            this.lblNoScomErrMsg.TabIndex = 8;
            // 
            // panelOpsServer
            // 
            this.panelOpsServer.Controls.Add(this.groupBoxManagementServer);
            this.panelOpsServer.Enabled = false;
            this.panelOpsServer.Location = new System.Drawing.Point(17, 90);
            this.panelOpsServer.Name = "panelOpsServer";
            this.panelOpsServer.Size = new System.Drawing.Size(459, 112);
            this.panelOpsServer.TabIndex = 3;
            // 
            // groupBoxManagementServer
            // 
            this.groupBoxManagementServer.Controls.Add(this.txtBoxSCOMRoot);
            this.groupBoxManagementServer.Controls.Add(this.lblSCOMRoot);
            this.groupBoxManagementServer.Location = new System.Drawing.Point(9, 15);
            this.groupBoxManagementServer.Name = "groupBoxManagementServer";
            this.groupBoxManagementServer.Size = new System.Drawing.Size(429, 85);
            this.groupBoxManagementServer.TabIndex = 103;
            this.groupBoxManagementServer.TabStop = false;
            // 
            // txtBoxSCOMRoot
            // 
            this.txtBoxSCOMRoot.Location = new System.Drawing.Point(216, 34);
            this.txtBoxSCOMRoot.Name = "txtBoxSCOMRoot";
            this.txtBoxSCOMRoot.Size = new System.Drawing.Size(180, 20);
            this.txtBoxSCOMRoot.TabIndex = 37;
            // 
            // lblSCOMRoot
            // 
            this.lblSCOMRoot.AutoSize = true;
            this.lblSCOMRoot.Location = new System.Drawing.Point(24, 41);
            this.lblSCOMRoot.Name = "lblSCOMRoot";
            this.lblSCOMRoot.Size = new System.Drawing.Size(0, 13);
            this.lblSCOMRoot.TabIndex = 100;
            // 
            // maxServersUpDwn
            // 
            this.maxServersUpDwn.Location = new System.Drawing.Point(215, 208);
            this.maxServersUpDwn.Name = "maxServersUpDwn";
            this.maxServersUpDwn.Size = new System.Drawing.Size(51, 20);
            this.maxServersUpDwn.TabIndex = 5;
            this.maxServersUpDwn.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // lblNoOfServers
            // 
            this.lblNoOfServers.AutoSize = true;
            this.lblNoOfServers.Location = new System.Drawing.Point(23, 208);
            this.lblNoOfServers.Name = "lblNoOfServers";
            this.lblNoOfServers.Size = new System.Drawing.Size(0, 13);
            this.lblNoOfServers.TabIndex = 4;
            this.lblNoOfServers.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // cpuThresholdUpDwn
            // 
            this.cpuThresholdUpDwn.Location = new System.Drawing.Point(424, 208);
            this.cpuThresholdUpDwn.Name = "cpuThresholdUpDwn";
            this.cpuThresholdUpDwn.Size = new System.Drawing.Size(51, 20);
            this.cpuThresholdUpDwn.TabIndex = 7;
            this.cpuThresholdUpDwn.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // lblCpuThreshold
            // 
            this.lblCpuThreshold.AutoSize = true;
            this.lblCpuThreshold.Location = new System.Drawing.Point(284, 211);
            this.lblCpuThreshold.Name = "lblCpuThreshold";
            this.lblCpuThreshold.Size = new System.Drawing.Size(0, 13);
            this.lblCpuThreshold.TabIndex = 6;
            this.lblCpuThreshold.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // rbCPUCurrent
            // 
            this.rbCPUCurrent.AutoSize = true;
            this.rbCPUCurrent.Checked = true;
            this.rbCPUCurrent.Location = new System.Drawing.Point(26, 26);
            this.rbCPUCurrent.Name = "rbCPUCurrent";
            this.rbCPUCurrent.Size = new System.Drawing.Size(14, 13);
            this.rbCPUCurrent.TabIndex = 1;
            this.rbCPUCurrent.TabStop = true;
            this.rbCPUCurrent.UseVisualStyleBackColor = true;
            // 
            // rbCPUDuration
            // 
            this.rbCPUDuration.AutoSize = true;
            this.rbCPUDuration.Location = new System.Drawing.Point(26, 59);
            this.rbCPUDuration.Name = "rbCPUDuration";
            this.rbCPUDuration.Size = new System.Drawing.Size(14, 13);
            this.rbCPUDuration.TabIndex = 2;
            this.rbCPUDuration.UseVisualStyleBackColor = true;
            this.rbCPUDuration.CheckedChanged += new System.EventHandler(this.rbCPUDuration_CheckedChanged);
            // 
            // tbPageLogin
            // 
            this.tbPageLogin.BackColor = System.Drawing.Color.Transparent;
            this.tbPageLogin.Controls.Add(this.panelCredentials);
            this.tbPageLogin.Controls.Add(this.rbUsername);
            this.tbPageLogin.Controls.Add(this.rbWindows);
            this.tbPageLogin.Location = new System.Drawing.Point(4, 22);
            this.tbPageLogin.Name = "tbPageLogin";
            this.tbPageLogin.Padding = new System.Windows.Forms.Padding(3);
            this.tbPageLogin.Size = new System.Drawing.Size(510, 234);
            this.tbPageLogin.TabIndex = 1;
            this.tbPageLogin.UseVisualStyleBackColor = true;
            // 
            // panelCredentials
            // 
            this.panelCredentials.Controls.Add(this.lblUsername);
            this.panelCredentials.Controls.Add(this.txtBoxPassword);
            this.panelCredentials.Controls.Add(this.lblPassword);
            this.panelCredentials.Controls.Add(this.txtBoxUsername);
            this.panelCredentials.Enabled = false;
            this.panelCredentials.Location = new System.Drawing.Point(40, 83);
            this.panelCredentials.Name = "panelCredentials";
            this.panelCredentials.Size = new System.Drawing.Size(299, 57);
            this.panelCredentials.TabIndex = 12;
            // 
            // lblUsername
            // 
            this.lblUsername.AutoSize = true;
            this.lblUsername.Location = new System.Drawing.Point(10, 9);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Size = new System.Drawing.Size(0, 13);
            this.lblUsername.TabIndex = 6;
            // 
            // txtBoxPassword
            // 
            this.txtBoxPassword.Location = new System.Drawing.Point(73, 32);
            this.txtBoxPassword.Name = "txtBoxPassword";
            this.txtBoxPassword.Size = new System.Drawing.Size(190, 20);
            this.txtBoxPassword.TabIndex = 9;
            this.txtBoxPassword.UseSystemPasswordChar = true;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(10, 36);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(0, 13);
            this.lblPassword.TabIndex = 8;
            // 
            // txtBoxUsername
            // 
            this.txtBoxUsername.Location = new System.Drawing.Point(73, 6);
            this.txtBoxUsername.Name = "txtBoxUsername";
            this.txtBoxUsername.Size = new System.Drawing.Size(190, 20);
            this.txtBoxUsername.TabIndex = 7;
            // 
            // rbUsername
            // 
            this.rbUsername.AutoSize = true;
            this.rbUsername.Location = new System.Drawing.Point(20, 60);
            this.rbUsername.Name = "rbUsername";
            this.rbUsername.Size = new System.Drawing.Size(14, 13);
            this.rbUsername.TabIndex = 9;
            this.rbUsername.UseVisualStyleBackColor = true;
            // 
            // rbWindows
            // 
            this.rbWindows.AutoSize = true;
            this.rbWindows.Checked = true;
            this.rbWindows.Location = new System.Drawing.Point(20, 35);
            this.rbWindows.Name = "rbWindows";
            this.rbWindows.Size = new System.Drawing.Size(14, 13);
            this.rbWindows.TabIndex = 8;
            this.rbWindows.TabStop = true;
            this.rbWindows.UseVisualStyleBackColor = true;
            this.rbWindows.CheckedChanged += new System.EventHandler(this.rbWindows_CheckedChanged);
            // 
            // errorProviderRoot
            // 
            this.errorProviderRoot.ContainerControl = this;
            // 
            // errorProviderUserName
            // 
            this.errorProviderUserName.ContainerControl = this;
            // 
            // errorProviderPswd
            // 
            this.errorProviderPswd.ContainerControl = this;
            // 
            // FrmConfig
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(527, 383);
            this.Controls.Add(this.tbCtrlConfig);
            this.Controls.Add(this.headerPanel);
            this.Controls.Add(this.line);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmConfig";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.FrmConfig_Load);
            this.headerPanel.ResumeLayout(false);
            this.headerPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.tbCtrlConfig.ResumeLayout(false);
            this.tbPageData.ResumeLayout(false);
            this.tbPageData.PerformLayout();
            this.panelOpsServer.ResumeLayout(false);
            this.groupBoxManagementServer.ResumeLayout(false);
            this.groupBoxManagementServer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maxServersUpDwn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpuThresholdUpDwn)).EndInit();
            this.tbPageLogin.ResumeLayout(false);
            this.tbPageLogin.PerformLayout();
            this.panelCredentials.ResumeLayout(false);
            this.panelCredentials.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderRoot)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderUserName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderPswd)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox line;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Panel headerPanel;
        private System.Windows.Forms.Label lblDesc;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.TabControl tbCtrlConfig;
        private System.Windows.Forms.TabPage tbPageData;
        private System.Windows.Forms.TextBox txtBoxSCOMRoot;
        private System.Windows.Forms.RadioButton rbCPUDuration;
        private System.Windows.Forms.TabPage tbPageLogin;
        private System.Windows.Forms.RadioButton rbCPUCurrent;
        private System.Windows.Forms.TextBox txtBoxPassword;
        private System.Windows.Forms.TextBox txtBoxUsername;
        private System.Windows.Forms.RadioButton rbUsername;
        private System.Windows.Forms.RadioButton rbWindows;
        private System.Windows.Forms.Label lblUsername;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Panel panelCredentials;
        private System.Windows.Forms.Label lblCpuThreshold;
        private System.Windows.Forms.NumericUpDown cpuThresholdUpDwn;
        private System.Windows.Forms.NumericUpDown maxServersUpDwn;
        private System.Windows.Forms.Label lblNoOfServers;
        private System.Windows.Forms.ErrorProvider errorProviderRoot;
        private System.Windows.Forms.Panel panelOpsServer;
        private System.Windows.Forms.Label lblSCOMRoot;
        private System.Windows.Forms.PictureBox pictureBoxIcon;
        private System.Windows.Forms.ErrorProvider errorProviderUserName;
        private System.Windows.Forms.ErrorProvider errorProviderPswd;
        private System.Windows.Forms.GroupBox groupBoxManagementServer;
        private System.Windows.Forms.Label lblNoScomErrMsg;
    }
}
