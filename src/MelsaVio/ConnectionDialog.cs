/*
 * Lets the user choose a networked device and connect to it. On first load it restores the last
 * saved device IP into the manual box and starts a network scan. The scan callback rebuilds the
 * tabs, one per adapter IP, each holding a DeviceList. Manual connect, the Connect button and a
 * double-click in a list all end in ConnectDevice. Each path reads the adapter IP back from the
 * selected tab's text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using MelsaVio.Device;

namespace MelsaVio
{
    public partial class ConnectionDialog : Form
    {
        Icon _3GImage = MelsaVio.Properties.Resources.Icon3g;
        Icon octoImage = MelsaVio.Properties.Resources.octo;
        ImageList deviceImageList = new ImageList();

        private bool loaded = false;

        #region Constructors

        public ConnectionDialog()
        {
            InitializeComponent();

            ShowInTaskbar = false;
        }

        #endregion

        #region Public Methods

        protected override void OnLoad(EventArgs e)
        {
            // The flag keeps the registry restore and the initial scan to the first load only.
            if (!this.loaded)
            {
                this.loaded = true;

                MinimizeBox = false;

                IPAddress ipValue;
                // If the saved value does not parse as an IP address, the box keeps its current
                // value.
                if (IPAddress.TryParse(RegistryHelper.GetSetting(TelvoTixRegistryFolder.RemoteIP, "RecentDeviceIP", "0.0.0.0"), out ipValue))
                {
                    ipTextboxRemoteIP.IPAddress = ipValue;
                }

                btnScanNetwork_Click(null, EventArgs.Empty);
            }
        }

        #endregion

        #region Button Handlers

        private void btnManualConnect_Click(object sender, EventArgs e)
        {
            var devIP = ipTextboxRemoteIP.IPAddress;
            if (devIP != null)
            {
                IPAddress adapterIP;
                // Tab captions are the adapter IPs written at 264, so parsing the caption recovers
                // the local adapter. With no tab selected, or an unparsable caption, nothing
                // happens.
                if (IPAddress.TryParse(this.adapterTabControl.SelectedTab?.Text, out adapterIP))
                {
                    ConnectDevice(adapterIP, devIP);
                }
            }
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            // Each tab page holds exactly one control, the DeviceList added at 265, so Controls[0]
            // is that list.
            var selectedDevice = this.adapterTabControl.SelectedTab?.Controls[0] as DeviceList;
            if (selectedDevice != null)
            {
                var selectedItem = selectedDevice.Selected;
                if (selectedItem != null)
                {
                    // List items carry a Tuple of IP address and DeviceInfo in Tag; only Item1,
                    // the device IP, is used.
                    var devInfo = selectedItem.Tag as Tuple<System.Net.IPAddress, MelsaVio.Device.DeviceInfo>;
                    if (devInfo != null)
                    {
                        IPAddress adapterIP;
                        if (IPAddress.TryParse(this.adapterTabControl.SelectedTab.Text, out adapterIP))
                        {
                            ConnectDevice(adapterIP, devInfo.Item1);
                        }
                    }
                }
            }
        }

        private void btnScanNetwork_Click(object sender, EventArgs e)
        {
            Comms.ScanNetworkDevices(500, () =>
            {
                try
                {
                    // Invoke runs the rebuild on the form's UI thread, whatever thread raises the
                    // scan callback.
                    Invoke(new Action(() =>
            {
                SuspendLayout();
                // All old tabs are dropped, so adapters missing from the new scan disappear.
                adapterTabControl.TabPages.Clear();

                foreach (var adapterIp in Comms.NetworkDevices.Keys)
                {
                    var deviceUi = new DeviceList(adapterIp);
                    deviceUi.DoubleClickEvent += ConnectDevice;
                    deviceUi.Dock = DockStyle.Fill;

                    var tabPage = new TabPage(adapterIp.ToString());
                    tabPage.Controls.Add(deviceUi);
                    adapterTabControl.TabPages.Add(tabPage);
                }
            }));
                }
                finally
                {
                    // ResumeLayout sits in finally so layout is resumed even if the rebuild
                    // throws.
                    Invoke(new Action(() => ResumeLayout()));
                }
            });
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #endregion

        private void ConnectDevice(IPAddress adapterIP, IPAddress deviceIP)
        {
            Cursor = Cursors.WaitCursor;

            object dlgLock = new object();
            // The same token object is passed to lock and unlock so the two calls pair up.
            IDE.LockEnvironment(true, dlgLock);

            var connected = Session.Connect(adapterIP, deviceIP);

            if (connected)
            {
                this.DialogResult = DialogResult.OK;
                // This saves the address in the manual IP box, even when the device was chosen
                // from a list.
                if (ipTextboxRemoteIP.IPAddress != null)
                    RegistryHelper.SaveString(TelvoTixRegistryFolder.RemoteIP, "RecentDeviceIP", ipTextboxRemoteIP.IPAddress.ToString());
                this.Close();
            }
            else
            {
                IDE.NotifyUser(NotifyType.ERROR_CONNECTION_FAILED, "Failed to connect to selected device on this network.");
            }

            IDE.LockEnvironment(false, dlgLock);
            Cursor = Cursors.Default;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Comms.AutoConfigureNetwork();
            IDE.NotifyUser(NotifyType.INFO_MISC, "Please cycle power of all SmartASI devices on the network for the IP changes to take effect.");
        }
    }
}
