/*
 * Builds a two-tab dialog that edits a copy of the project's SlaveLibrary and, for a section with
 * a ladder, copies of its placeholder mappings kept in slaveMappings. Both child editors get only
 * these copies. OK copies the changed parts back to the project and the instance, then calls
 * project.Update and sets FileManager.SaveRequired once if either part changed. Cancel discards
 * the copies.
 */
using System.Diagnostics.CodeAnalysis;
using MelsaVio.Controls;
using MelsaVio.Device;
using MelsaVio.Ladder;

namespace MelsaVio
{
    /// <summary>
    /// Device editor dialog: the EtherCAT device list of the project and, when opened for a
    /// section, that section's device map. Both are edited on copies, which are written back to the
    /// project only when OK is pressed.
    /// </summary>
    public class SlaveEditor : Form
    {
        private TabControl tabControl;
        private TabPage tabPageList;
        private TabPage tabPageMap;
        private SlaveListEditor slaveListEditor;
        private SlaveMapEditor slaveMapEditor;
        private Panel buttonPanel;
        private Button okButton;
        private Button cancelButton;
        private Button helpButton;

        private readonly Project project;
        private readonly LadderInstance? instance;
        private readonly SlaveLibrary slaveLibrary;
        /// <summary>
        /// Keyed by protocol; each inner list maps a placeholder index to a slave index, both kept
        /// sorted.
        /// </summary>
        private readonly SortedList<SlaveProtocol, SortedList<PlaceholderIndex, SlaveIndex>> slaveMappings = new();

        public SlaveEditor(Project project, LadderInstance? instance)
        {
            InitializeComponent();

            this.project = project;
            this.instance = instance;
            // The list editor receives the project and this copy; the project's own library is
            // written only in okButton_Click.
            slaveLibrary = project.SlaveLibrary.Copy();

            slaveListEditor.OnLoad(project, slaveLibrary);
            slaveListEditor.Initialize();

            // The map tab is only there for a section with a ladder; it then opens first.
            if (instance?.Ladder != null)
            {
                foreach (var mappings in instance.PlaceholderMappings)
                {
                    // Each inner list is a new SortedList built from the instance's entries, so
                    // edits stay off the instance until OK.
                    slaveMappings[mappings.Key] = new SortedList<PlaceholderIndex, SlaveIndex>(mappings.Value);
                }
                slaveMapEditor.OnLoad(slaveMappings, slaveLibrary, instance.Ladder);
                Text = $"Device Editor : {instance.Name}";
                tabControl.SelectedTab = tabPageMap;
            }
            else
            {
                tabControl.TabPages.Remove(tabPageMap);
                Text = "Device Editor";
            }
        }

        private void tabControl_SelectedIndexChanged(object? sender, EventArgs e)
        {
            // Devices mapped in the list since the map was filled become choices in the map.
            if (tabControl.SelectedTab == tabPageMap)
            {
                slaveMapEditor.Initialize();
            }
        }

        private void okButton_Click(object? sender, EventArgs e)
        {
            bool changed = false;

            if (slaveListEditor.SaveRequired)
            {
                // Configs are matched by position over the copy's length, and only Profile and
                // Description are written back; any other field changed in the copy is dropped.
                for (int i = 0; i < slaveLibrary.ECATConfigs.Length; i++)
                {
                    project.SlaveLibrary.ECATConfigs[i].Profile = slaveLibrary.ECATConfigs[i].Profile;
                    project.SlaveLibrary.ECATConfigs[i].Description = slaveLibrary.ECATConfigs[i].Description;
                }
                changed = true;
            }

            if (instance != null && slaveMapEditor.SaveRequired)
            {
                foreach (var mappings in slaveMappings)
                {
                    // Each protocol's entry is replaced by the edited list object itself, so the
                    // instance holds the editor's lists from here on.
                    instance.PlaceholderMappings[mappings.Key] = mappings.Value;
                }
                changed = true;
            }

            if (changed)
            {
                // Update runs once, even when both the list and the map changed.
                project.Update();
                FileManager.SaveRequired = true;
            }
        }

        private void helpButton_Click(object? sender, EventArgs e)
        {
            IDE.ShowHelp(IDE.Help_SlaveEditor);
        }

        [MemberNotNull(nameof(tabControl), nameof(tabPageList), nameof(tabPageMap), nameof(slaveListEditor), nameof(slaveMapEditor), nameof(buttonPanel), nameof(okButton), nameof(cancelButton), nameof(helpButton))]
        private void InitializeComponent()
        {
            tabControl = new TabControl();
            tabPageList = new TabPage();
            tabPageMap = new TabPage();
            slaveListEditor = new SlaveListEditor();
            slaveMapEditor = new SlaveMapEditor();
            buttonPanel = new Panel();
            okButton = new Button();
            cancelButton = new Button();
            helpButton = new Button();
            tabControl.SuspendLayout();
            tabPageList.SuspendLayout();
            tabPageMap.SuspendLayout();
            buttonPanel.SuspendLayout();
            SuspendLayout();
            // 
            // tabControl
            // 
            tabControl.Controls.Add(tabPageList);
            tabControl.Controls.Add(tabPageMap);
            tabControl.Dock = DockStyle.Fill;
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.TabIndex = 0;
            tabControl.SelectedIndexChanged += tabControl_SelectedIndexChanged;
            // 
            // tabPageList
            // 
            tabPageList.Controls.Add(slaveListEditor);
            tabPageList.Name = "tabPageList";
            tabPageList.Text = "Device List";
            tabPageList.UseVisualStyleBackColor = true;
            // 
            // tabPageMap
            // 
            tabPageMap.Controls.Add(slaveMapEditor);
            tabPageMap.Name = "tabPageMap";
            tabPageMap.Text = "Device Map";
            tabPageMap.UseVisualStyleBackColor = true;
            // 
            // slaveListEditor
            // 
            slaveListEditor.Dock = DockStyle.Fill;
            slaveListEditor.Name = "slaveListEditor";
            // 
            // slaveMapEditor
            // 
            slaveMapEditor.Dock = DockStyle.Fill;
            slaveMapEditor.Name = "slaveMapEditor";
            // 
            // buttonPanel
            // 
            buttonPanel.Controls.Add(helpButton);
            buttonPanel.Controls.Add(okButton);
            buttonPanel.Controls.Add(cancelButton);
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Name = "buttonPanel";
            buttonPanel.Size = new Size(700, 40);
            // 
            // helpButton
            // 
            helpButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            helpButton.Location = new Point(8, 8);
            helpButton.Name = "helpButton";
            helpButton.Size = new Size(75, 23);
            helpButton.TabIndex = 3;
            helpButton.Text = "Help";
            helpButton.Click += helpButton_Click;
            // 
            // okButton
            // 
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(536, 8);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 1;
            okButton.Text = "OK";
            okButton.Click += okButton_Click;
            // 
            // cancelButton
            // 
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(617, 8);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 2;
            cancelButton.Text = "Cancel";
            // 
            // SlaveEditor
            // 
            CancelButton = cancelButton;
            ClientSize = new Size(700, 620);
            Controls.Add(tabControl);
            Controls.Add(buttonPanel);
            MinimizeBox = false;
            Name = "SlaveEditor";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Device Editor";
            tabControl.ResumeLayout(false);
            tabPageList.ResumeLayout(false);
            tabPageMap.ResumeLayout(false);
            buttonPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
