namespace MelsaVio
{
    partial class ConnectionDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionDialog));
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnAutoConnectCancel = new System.Windows.Forms.Button();
            this.grpBxAutoConnect = new System.Windows.Forms.GroupBox();
            this.button1 = new System.Windows.Forms.Button();
            this.adapterTabControl = new System.Windows.Forms.TabControl();
            this.btnScanNetwork = new System.Windows.Forms.Button();
            this.btnManualConnect = new System.Windows.Forms.Button();
            this.ipTextboxRemoteIP = new IPAddressControl();
            this.grpBxAutoConnect.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnConnect
            // 
            this.btnConnect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnConnect.Location = new System.Drawing.Point(185, 222);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(58, 23);
            this.btnConnect.TabIndex = 4;
            this.btnConnect.Text = "Connect";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnAutoConnectCancel
            // 
            this.btnAutoConnectCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAutoConnectCancel.Location = new System.Drawing.Point(200, 331);
            this.btnAutoConnectCancel.Name = "btnAutoConnectCancel";
            this.btnAutoConnectCancel.Size = new System.Drawing.Size(59, 23);
            this.btnAutoConnectCancel.TabIndex = 5;
            this.btnAutoConnectCancel.Text = "Cancel";
            this.btnAutoConnectCancel.UseVisualStyleBackColor = true;
            this.btnAutoConnectCancel.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // grpBxAutoConnect
            // 
            this.grpBxAutoConnect.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpBxAutoConnect.Controls.Add(this.button1);
            this.grpBxAutoConnect.Controls.Add(this.adapterTabControl);
            this.grpBxAutoConnect.Controls.Add(this.btnScanNetwork);
            this.grpBxAutoConnect.Controls.Add(this.btnConnect);
            this.grpBxAutoConnect.Location = new System.Drawing.Point(16, 65);
            this.grpBxAutoConnect.Name = "grpBxAutoConnect";
            this.grpBxAutoConnect.Size = new System.Drawing.Size(258, 260);
            this.grpBxAutoConnect.TabIndex = 12;
            this.grpBxAutoConnect.TabStop = false;
            this.grpBxAutoConnect.Text = "Network Map";
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button1.Location = new System.Drawing.Point(7, 221);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(84, 23);
            this.button1.TabIndex = 14;
            this.button1.Text = "Auto-Assign IP";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // adapterTabControl
            // 
            this.adapterTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.adapterTabControl.Location = new System.Drawing.Point(6, 19);
            this.adapterTabControl.Name = "adapterTabControl";
            this.adapterTabControl.SelectedIndex = 0;
            this.adapterTabControl.Size = new System.Drawing.Size(243, 198);
            this.adapterTabControl.TabIndex = 13;
            // 
            // btnScanNetwork
            // 
            this.btnScanNetwork.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnScanNetwork.Location = new System.Drawing.Point(121, 222);
            this.btnScanNetwork.Name = "btnScanNetwork";
            this.btnScanNetwork.Size = new System.Drawing.Size(58, 23);
            this.btnScanNetwork.TabIndex = 12;
            this.btnScanNetwork.Text = "Scan";
            this.btnScanNetwork.UseVisualStyleBackColor = true;
            this.btnScanNetwork.Click += new System.EventHandler(this.btnScanNetwork_Click);
            // 
            // btnManualConnect
            // 
            this.btnManualConnect.Location = new System.Drawing.Point(175, 23);
            this.btnManualConnect.Name = "btnManualConnect";
            this.btnManualConnect.Size = new System.Drawing.Size(100, 23);
            this.btnManualConnect.TabIndex = 6;
            this.btnManualConnect.Text = "Manual Connect";
            this.btnManualConnect.UseVisualStyleBackColor = true;
            this.btnManualConnect.Click += new System.EventHandler(this.btnManualConnect_Click);
            // 
            // ipTextboxRemoteIP
            // 
            this.ipTextboxRemoteIP.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ipTextboxRemoteIP.BackColor = System.Drawing.Color.White;
            this.ipTextboxRemoteIP.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ipTextboxRemoteIP.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.ipTextboxRemoteIP.ForeColor = System.Drawing.Color.Black;
            this.ipTextboxRemoteIP.Location = new System.Drawing.Point(18, 21);
            this.ipTextboxRemoteIP.MinimumSize = new System.Drawing.Size(135, 25);
            this.ipTextboxRemoteIP.Name = "ipTextboxRemoteIP";
            this.ipTextboxRemoteIP.Padding = new System.Windows.Forms.Padding(2);
            this.ipTextboxRemoteIP.Readonly = false;
            this.ipTextboxRemoteIP.Size = new System.Drawing.Size(151, 25);
            this.ipTextboxRemoteIP.TabIndex = 11;
            // 
            // ConnectionDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(286, 370);
            this.Controls.Add(this.ipTextboxRemoteIP);
            this.Controls.Add(this.btnManualConnect);
            this.Controls.Add(this.btnAutoConnectCancel);
            this.Controls.Add(this.grpBxAutoConnect);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(302, 409);
            this.Name = "ConnectionDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Connection Settings";
            this.grpBxAutoConnect.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Button btnAutoConnectCancel;
        private System.Windows.Forms.GroupBox grpBxAutoConnect;
        private System.Windows.Forms.Button btnScanNetwork;
        private System.Windows.Forms.Button btnManualConnect;
        private IPAddressControl ipTextboxRemoteIP;
        private System.Windows.Forms.TabControl adapterTabControl;
        private System.Windows.Forms.Button button1;
    }
}
