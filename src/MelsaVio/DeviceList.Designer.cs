using System;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;
using MelsaVio.Device;

namespace MelsaVio {
    public class DeviceList : UserControl {
        public event Action<IPAddress, IPAddress>? DoubleClickEvent;

        private IPAddress adapterIP;
        private IContainer? components = null;
        private ListView deviceListView;

        public DeviceList(IPAddress adapterIP) {
            InitializeComponent();
            this.adapterIP = adapterIP;
            Load += OnLoad;
            deviceListView.MouseDoubleClick += OnDoubleClick;

        }

        public void OnLoad(object? sender, EventArgs e) {
            var list = new ImageList {
                ImageSize = new System.Drawing.Size(30, 30)
            };

            list.Images.Add(Properties.Resources.Icon3g);
            list.Images.Add(Properties.Resources.octo);
            list.Images.Add(Properties.Resources.ASI);
            list.Images.Add(Properties.Resources.ECAT);
            deviceListView.LargeImageList = list;

            Populate();
        }

        public void Populate() {

            deviceListView.Items.Clear();
            if (Comms.NetworkDevices.TryGetValue(adapterIP, out var deviceDictionary)) {
                foreach (var device in deviceDictionary) {
                    ListViewItem item = new ListViewItem($"{device.Value.PlatformSig.Name} {device.Key.GetAddressBytes()[3]}", 3);
                    var tag = Tuple.Create(device.Key, device.Value);
                    item.Tag = tag;
                    deviceListView.Items.Add(item);
                }
            }
        }

        public ListViewItem Selected {
            get { return deviceListView.FocusedItem; }
        }

        public void OnDoubleClick(object? sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                if (deviceListView.FocusedItem != null) {
                    if (deviceListView.FocusedItem.Bounds.Contains(e.Location)) {
                        var value = deviceListView.FocusedItem.Tag as Tuple<IPAddress, DeviceInfo>;
                        if (value != null)
                            DoubleClickEvent?.Invoke(adapterIP, value.Item1);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            deviceListView = new ListView();
            SuspendLayout();
            // 
            // deviceListView
            // 
            deviceListView.Dock = DockStyle.Fill;
            deviceListView.HideSelection = false;
            deviceListView.Location = new System.Drawing.Point(0, 0);
            deviceListView.Name = "deviceListView";
            deviceListView.Size = new System.Drawing.Size(150, 150);
            deviceListView.TabIndex = 0;
            deviceListView.UseCompatibleStateImageBehavior = false;
            // 
            // DeviceList
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(deviceListView);
            Name = "DeviceList";
            ResumeLayout(false);
        }
    }
}
