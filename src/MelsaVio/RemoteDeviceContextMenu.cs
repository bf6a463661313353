/*
 * Gives one remote device in the layout a right-click menu with Properties, Delete and Help. The
 * three-argument constructor stores the library and device, hides the editing items in read-only
 * mode and hooks OnOpened. Properties opens a RemoteDeviceView dialog on the same device object.
 * Delete changes the library first and then refreshes the layout editor if one exists. The
 * parameterless constructor only builds the items and leaves both fields unset.
 */
using System.Diagnostics.CodeAnalysis;
using MelsaVio.Device;
using MelsaVio.Ladder;
using MelsaVio.Views;

namespace MelsaVio
{
    /// <summary>
    /// Right-click menu for one remote device in the conveyor layout. Which items show is fixed at
    /// construction; which are enabled is worked out again each time it opens.
    /// </summary>
    internal class RemoteDeviceContextMenu : ContextMenuStrip
    {
        private ToolStripMenuItem menuProperties;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem menuDelete;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem menuHelp;

        RemoteDevice remoteDevice;
        InstanceLibrary library;

        public RemoteDeviceContextMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read-only mode hides the editing items and their separators.
        /// </summary>
        public RemoteDeviceContextMenu(InstanceLibrary library, RemoteDevice remoteDevice, bool readOnly) : this()
        {
            this.remoteDevice = remoteDevice;
            this.library = library;

            if (readOnly)
            {
                menuProperties.Visible = false;
                toolStripSeparator1.Visible = false;
                menuDelete.Visible = false;
                toolStripSeparator2.Visible = false;
            }

            Opened += new EventHandler(this.OnOpened);
        }

        public void OnOpened(object sender, EventArgs args)
        {
            // While monitoring, Properties and Delete stay visible but greyed out; Help is never
            // disabled.
            menuProperties.Enabled = !Monitor.Monitoring;
            menuDelete.Enabled = !Monitor.Monitoring;
        }

        public void EditProperties(object sender, EventArgs e)
        {
            new RemoteDeviceView(remoteDevice).ShowDialog();
        }

        public void DeleteRemoteDevice(object sender, EventArgs e)
        {
            // Same as the Delete key in the layout editor: the device goes together with every
            // remote interlock that uses it, and the layout is rebuilt.
            library.RemoteDevices.Remove(remoteDevice);
            library.RemoteInterlocks.RemoveWhere(x => x.RemoteDevice == remoteDevice);

            // The library has already been changed at this point; with no editor instance only the
            // view refresh is skipped.
            ConveyorLayoutEditor editor = ConveyorLayoutEditor.Instance;
            if (editor != null)
            {
                // The selection is dropped before the layout is rebuilt from a library that no
                // longer holds the device.
                editor.SelectedControl = null;
                editor.CreateLayout();
                editor.SaveRequired = true;
                editor.Redraw = true;
            }
        }

        public void Help(object sender, EventArgs e)
        {
            IDE.ShowHelp(IDE.Help_ConveyorLayout);
        }

        /// <summary>
        /// MemberNotNull tells the nullable analysis that these fields are set here, so
        /// constructors that call this method need no null initializers.
        /// </summary>
        [MemberNotNull(nameof(menuProperties), nameof(toolStripSeparator1), nameof(menuDelete), nameof(toolStripSeparator2), nameof(menuHelp))]
        private void InitializeComponent()
        {
            menuProperties = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            menuDelete = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            menuHelp = new ToolStripMenuItem();
            SuspendLayout();
            // 
            // menuProperties
            // 
            menuProperties.Name = "menuProperties";
            menuProperties.Size = new Size(153, 22);
            menuProperties.Text = "Properties";
            menuProperties.Click += EditProperties;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(150, 6);
            // 
            // menuDelete
            // 
            menuDelete.Name = "menuDelete";
            menuDelete.Size = new Size(153, 22);
            menuDelete.Text = "Delete";
            menuDelete.Click += DeleteRemoteDevice;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(150, 6);
            // 
            // menuHelp
            // 
            menuHelp.Name = "menuHelp";
            menuHelp.Size = new Size(153, 22);
            menuHelp.Text = "Help";
            menuHelp.Click += Help;
            // 
            // RemoteDeviceContextMenu
            // 
            Items.AddRange(new ToolStripItem[] { menuProperties, toolStripSeparator1, menuDelete, toolStripSeparator2, menuHelp });
            Size = new Size(154, 82);
            ResumeLayout(false);
        }
    }
}
