/*
 * Lets the user force single inputs and outputs of network slaves through the session, from one
 * floating window. AddOverride creates and shows a shared window on first use, then opens or
 * selects one tab per slave, each with an input and an output LED grid. A click on an LED goes to
 * OnLedChanged, which keeps a point's ON/OFF pair from both being lit and sends the resulting
 * force state to the session. Removing a tab or closing the window sends uint.MaxValue overrides
 * to release the forces.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MelsaVio.Device;
using MelsaVio.Ladder;
using WeifenLuo.WinFormsUI.Docking;

namespace MelsaVio
{
    public class SlaveOverrideWindow : Form
    {
        /// <summary>
        /// The shared window, or null while none is open; AddOverride builds a new one whenever
        /// this is null.
        /// </summary>
        static SlaveOverrideWindow _instance;

        public SlaveOverrideWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Reset here so the next AddOverride call builds a new window rather than reusing the
            // closed one.
            _instance = null;
            // Clear all overrides
            if (Session.Get(out var session))
                session.SetSlaveOverride(FileType.BIN, uint.MaxValue, uint.MaxValue, uint.MaxValue);
        }

        public static void AddOverride(byte slaveID, byte ip)
        {
            if(_instance == null)
            {
                _instance = new SlaveOverrideWindow();
                _instance.Show();
            }
            var tabs =  _instance.slaveTabs;

            // IDs below 64 map to a number and bank, so 5 gives "5A" and 37 gives "5B". Any higher
            // ID gives "3G" plus ip and gets 8 points per grid instead of 4.
            var tabText = slaveID < 64 ? $"{slaveID % 32}" + (slaveID < 32 ? "A" : "B") : $"3G {ip}";
            var columns = slaveID < 64 ? 4 : 8;

            // Check for existing tab
            foreach (TabPage page in tabs.TabPages)
            {
                // The tab text is the slave's key, so a second call for the same slave only brings
                // its tab forward.
                if (page.Text.Equals(tabText))
                {
                    tabs.SelectTab(page);
                    return;
                }
            }

            // Tag must stay a byte, because OnLedChanged reads it back with an "is byte" pattern
            // and ignores clicks otherwise.
            var tab = new TabPage()
            {
                BackColor = Color.FromArgb(10, 64, 84),
                Text = tabText,
                Tag = slaveID
            };
            _instance.slaveTabs.TabPages.Add(tab);

            var removeButton = new Button()
            {
                Text = "Remove",
                Location = new Point(20,100),
                BackColor = Color.LightGray
            };
            // Sends uint.MaxValue as point and state for this slave only, releasing its forces
            // before the tab is dropped.
            removeButton.Click += (sender, e) =>
            {
                if (Session.Get(out var session))
                    session.SetSlaveOverride(FileType.BIN, slaveID, uint.MaxValue, uint.MaxValue);
                // Another page is shown first: Mono shows none after the selected page is
                // removed, and moves the focus on before it lets go of the page's index.
                _instance.slaveTabs.DeselectTab(tab);
                _instance.slaveTabs.TabPages.Remove(tab);
                tab.Dispose();
            };

            var rowLabel = new Label()
            {
                Text = "Inputs",
                ForeColor = Color.Lime,
                Location = new Point(60,7)
            };
            var columnLabel = new Label()
            {
                Text = "Outputs",
                ForeColor = Color.Lime,
                Location = new Point(200,7)
            };
            // The name "InputGrid" is what OnLedChanged tests to pick FileType.IN; the unnamed
            // output grid falls through to FileType.OUT. Each grid has an ON row and an OFF row,
            // so cell i and cell i + columns form the pair for point i.
            var inputGrid = new LEDGrid()
            {
                Name = "InputGrid",
               
                Size = new Size(tab.Size.Width / 2, 50),
                ColumnCount = columns,
                CellCount = columns * 2,
                RowHeader = HeaderType.Text,
                RowText = new string[] { "ON", "OFF" },
                ForeColor = Color.Lime,
                LEDActiveColor = Color.Lime,
                LEDInactiveColor = Color.DarkSlateGray,
                BackColor = Color.FromArgb(10, 64, 84),
                GridPadding = new Size(30,20),
                Location = new Point(0, 30),
                BorderStyle = BorderStyle.FixedSingle
            };
            var outputGrid = new LEDGrid()
            {
                Size = new Size(tab.Size.Width / 2, 50),
                ColumnCount = columns,
                CellCount = columns * 2,
                RowHeader = HeaderType.Text,
                RowText = new string[] { "ON", "OFF" },
                ForeColor = Color.Lime,
                LEDActiveColor = Color.Lime,
                LEDInactiveColor = Color.DarkSlateGray,
                BackColor = Color.FromArgb(10, 64, 84),
                GridPadding = new Size(30, 20),
                Location = new Point(tab.Size.Width / 2, 30),
                BorderStyle = BorderStyle.FixedSingle
            };
            inputGrid.ViewValueChanged += (int index, LED led) =>
            {
                _instance.OnLedChanged(inputGrid, index, led);
            };
            outputGrid.ViewValueChanged += (int index, LED led) =>
            {
                _instance.OnLedChanged(outputGrid, index, led);
            };

            tab.Controls.Add(columnLabel);
            tab.Controls.Add(rowLabel);
            tab.Controls.Add(inputGrid);
            tab.Controls.Add(outputGrid);
            tab.Controls.Add(removeButton);
            inputGrid.CreateGrid();
            outputGrid.CreateGrid();
        }

        void OnLedChanged(LEDGrid grid, int index, LED led)
        {
            // The clicked grid lies on the visible tab, so the selected tab's Tag gives the slave
            // that owns it.
            if (slaveTabs.SelectedTab?.Tag is byte slaveID)
            {
                var columns = slaveID < 64 ? 4 : 8;
                if(Session.Get(out var session))
                {
                    // Set state for grid
                    grid.SetValue(index, !led.State);
                    // Clear other inv
                    grid.SetValue((index + columns) % (columns * 2), false);

                    // Get pair
                    var distGrid = index % columns;
                    // With 4 columns, clicking cell 6 (OFF row, point 2) toggles cell 6 and clears
                    // cell (6+4)%8 = 2. Then distGrid = 2 and inverseGrid = 6. Cell 2 lit sends
                    // state 1, cell 6 lit sends 0, and both unlit sends uint.MaxValue.
                    var inverseGrid = distGrid + columns;
                    var led1 = grid[distGrid];
                    var led2 = grid[inverseGrid];
                    if (led1 == null || led2 == null)
                        return;
                    // If both leds are in default, position, clear the slave override forcing a reset to default
                    uint state = (uint)(led1.State ? 1 : 0);
                    if(led1.State == led2.State)
                        state = uint.MaxValue;

                    // Set force
                    session.SetSlaveOverride(grid.Name.Equals("InputGrid") ? FileType.IN : FileType.OUT, slaveID, (uint)distGrid, state);
                }
            }
        }

        #region Designer generated

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the one TabControl, docked to fill a fixed, topmost tool window. AddOverride adds
        /// all of its pages at run time.
        /// </summary>
        private void InitializeComponent()
        {
            slaveTabs = new TabControl();
            SuspendLayout();
            // 
            // slaveTabs
            // 
            slaveTabs.Dock = DockStyle.Fill;
            slaveTabs.Location = new Point(0, 0);
            slaveTabs.Name = "slaveTabs";
            slaveTabs.SelectedIndex = 0;
            slaveTabs.Size = new Size(308, 183);
            slaveTabs.TabIndex = 0;
            // 
            // SlaveOverrideWindow
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(308, 183);
            Controls.Add(slaveTabs);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "SlaveOverrideWindow";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "SlaveOverrideWindow";
            TopMost = true;
            ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds one page per slave, each tagged with its slave ID as a byte.
        /// </summary>
        private TabControl slaveTabs;

        #endregion
    }
}
