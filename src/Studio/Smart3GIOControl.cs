/*
 * Shows the live state of one I/O slot as a WinForms panel: eight output LEDs, eight input LEDs,
 * network and I/O-power lamps, and the device ID. Device status and PLC file updates come in
 * through OnStatusUpdate and OnPLCUpdate. Status updates are passed to the UI thread. Clicking an
 * output LED writes a value back through the current Session. ID and Slot come from the
 * two-argument constructor; the parameterless one leaves both zero.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using Device;
using Ladder;

namespace Studio
{
    public class Smart3GIOControl : UserControl
    {
        /// <summary>
        /// Guards OnLoad so that a second load cannot subscribe OnOutputLEDChanged twice, which
        /// would send each click twice.
        /// </summary>
        private bool loaded;
        public byte ID { get; private set; }
        public byte Slot { get; private set; }

        public Smart3GIOControl()
        {
            InitializeComponent();
        }

        public Smart3GIOControl( byte id, byte slot )
        {
            InitializeComponent();
            ID = id;
            Slot = slot;
        }

        protected override void OnLoad( EventArgs e )
        {
            if( loaded ) return;
            loaded = true;

            deviceIDLabel.Text = ID.ToString();

            ledGridOutputs.ViewValueChanged += OnOutputLEDChanged;
        }

        public void OnStatusUpdate( global::Device.MasterStatus status )
        {
            // BeginInvoke queues the LED changes onto the UI thread without blocking the caller,
            // since status can arrive from another thread.
            BeginInvoke((Action)delegate {
                LEDNetwork.State = status.IsJALDANIXDetected( Slot );
                LEDIOPower.State = status.IsJALDANIXPowered( Slot );
            });
        }

        public void OnPLCUpdate( global::Device.PLCUpdate update )
        {
            FileScope scope = new FileScope( ScopeType.Software, Slot );

            // Only the low byte of word 0 is shown. For example, 0x1A5 becomes 0xA5, which lights
            // bits 0, 2, 5 and 7. A missing key leaves that grid as it was.
            if( update.Files.TryGetValue( new FileAddress( scope, FileType.Input, 0, FileAttribute.Word ), out int value ) )
                ledGridInputs.SetValue( 0, value & 0xFF );

            if( update.Files.TryGetValue( new FileAddress( scope, FileType.Output, 0, FileAttribute.Word ), out value ) )
                ledGridOutputs.SetValue( 0, value & 0xFF );
        }

        protected override CreateParams CreateParams
        {
            get{
                CreateParams cp = base.CreateParams;
                // A composited window paints itself and its children in one buffered pass, which
                // cuts flicker when many LEDs repaint.
                cp.ExStyle |= 0x02000000;  // Turn on WS_EX_COMPOSITED
                return cp;
            }
        }

        private void OnOutputLEDChanged( int index, LED led )
        {
            if( Session.Get( out Session s ) )
            {
                // The word index wraps modulo 8, so grid index 10 writes word 2.
                FileAddress newAddr = new FileAddress( new FileScope( ScopeType.Software, Slot ), FileType.Output, (byte)( index % 8 ), FileAttribute.Word );

                // An LED whose state is on writes 0, and one that is off writes 1.
                s.SetFile( newAddr, led.State ? 0 : 1 );
            }
        }

        private void addOverrideToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The override address is 64 plus the slot, so slot 3 gives 67.
            SlaveOverrideWindow.AddOverride((byte)(64+Slot), ID);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.ioIndexLabel = new System.Windows.Forms.Label();
            this.deviceIDLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.ledGridOutputs = new Studio.LEDGrid();
            this.ledGridInputs = new Studio.LEDGrid();
            this.LEDIOPower = new Studio.LEDControl();
            this.LEDNetwork = new Studio.LEDControl();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addOverrideToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("OCR A Extended", 10F);
            this.label1.ForeColor = System.Drawing.Color.Yellow;
            this.label1.Location = new System.Drawing.Point(6, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(63, 47);
            this.label1.TabIndex = 0;
            this.label1.Text = "OUTPUTS\r\n\r\nINPUTS";
            // 
            // ioIndexLabel
            // 
            this.ioIndexLabel.AutoSize = true;
            this.ioIndexLabel.Font = new System.Drawing.Font("OCR A Extended", 11.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ioIndexLabel.ForeColor = System.Drawing.Color.Yellow;
            this.ioIndexLabel.Location = new System.Drawing.Point(70, 20);
            this.ioIndexLabel.Name = "ioIndexLabel";
            this.ioIndexLabel.Size = new System.Drawing.Size(158, 17);
            this.ioIndexLabel.TabIndex = 2;
            this.ioIndexLabel.Text = "8 7 6 5 4 3 2 1";
            // 
            // deviceIDLabel
            // 
            this.deviceIDLabel.BackColor = System.Drawing.Color.Navy;
            this.deviceIDLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.deviceIDLabel.Font = new System.Drawing.Font("Quartz MS", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceIDLabel.ForeColor = System.Drawing.Color.White;
            this.deviceIDLabel.Location = new System.Drawing.Point(231, 13);
            this.deviceIDLabel.Margin = new System.Windows.Forms.Padding(0);
            this.deviceIDLabel.Name = "deviceIDLabel";
            this.deviceIDLabel.Size = new System.Drawing.Size(62, 31);
            this.deviceIDLabel.TabIndex = 5;
            this.deviceIDLabel.Text = "0";
            this.deviceIDLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("OCR A Extended", 10F);
            this.label3.ForeColor = System.Drawing.Color.Yellow;
            this.label3.Location = new System.Drawing.Point(318, 6);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(49, 47);
            this.label3.TabIndex = 6;
            this.label3.Text = "NET\r\n\r\nIOPWR";
            // 
            // ledGridOutputs
            // 
            this.ledGridOutputs.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(64)))), ((int)(((byte)(84)))));
            this.ledGridOutputs.CellCount = 8;
            this.ledGridOutputs.ColumnCount = 8;
            this.ledGridOutputs.ColumnHeader = Studio.HeaderType.None;
            this.ledGridOutputs.ColumnText = new string[0];
            this.ledGridOutputs.ForeColor = System.Drawing.Color.Lime;
            this.ledGridOutputs.GridPadding = new System.Drawing.Size(0, 0);
            this.ledGridOutputs.LEDActiveColor = System.Drawing.Color.Lime;
            this.ledGridOutputs.LEDInactiveColor = System.Drawing.Color.DarkSlateGray;
            this.ledGridOutputs.LEDSize = new System.Drawing.Size(14, 14);
            this.ledGridOutputs.Location = new System.Drawing.Point(72, 0);
            this.ledGridOutputs.Margin = new System.Windows.Forms.Padding(0);
            this.ledGridOutputs.Name = "ledGridOutputs";
            this.ledGridOutputs.ReverseOrder = true;
            this.ledGridOutputs.RowHeader = Studio.HeaderType.None;
            this.ledGridOutputs.RowText = new string[0];
            this.ledGridOutputs.Size = new System.Drawing.Size(160, 20);
            this.ledGridOutputs.TabIndex = 12;
            // 
            // ledGridInputs
            // 
            this.ledGridInputs.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(64)))), ((int)(((byte)(84)))));
            this.ledGridInputs.CellCount = 8;
            this.ledGridInputs.ColumnCount = 8;
            this.ledGridInputs.ColumnHeader = Studio.HeaderType.None;
            this.ledGridInputs.ColumnText = new string[0];
            this.ledGridInputs.ForeColor = System.Drawing.Color.Lime;
            this.ledGridInputs.GridPadding = new System.Drawing.Size(0, 0);
            this.ledGridInputs.LEDActiveColor = System.Drawing.Color.Lime;
            this.ledGridInputs.LEDInactiveColor = System.Drawing.Color.DarkSlateGray;
            this.ledGridInputs.LEDSize = new System.Drawing.Size(14, 14);
            this.ledGridInputs.Location = new System.Drawing.Point(72, 37);
            this.ledGridInputs.Margin = new System.Windows.Forms.Padding(0);
            this.ledGridInputs.Name = "ledGridInputs";
            this.ledGridInputs.ReverseOrder = true;
            this.ledGridInputs.RowHeader = Studio.HeaderType.None;
            this.ledGridInputs.RowText = new string[0];
            this.ledGridInputs.Size = new System.Drawing.Size(160, 20);
            this.ledGridInputs.TabIndex = 11;
            // 
            // LEDIOPower
            // 
            this.LEDIOPower.ActiveColor = System.Drawing.Color.Lime;
            this.LEDIOPower.ForeColor = System.Drawing.Color.Yellow;
            this.LEDIOPower.InactiveColor = System.Drawing.Color.DarkSlateGray;
            this.LEDIOPower.Location = new System.Drawing.Point(300, 37);
            this.LEDIOPower.Name = "LEDIOPower";
            this.LEDIOPower.Shape = Studio.LED.DrawShape.Square;
            this.LEDIOPower.Size = new System.Drawing.Size(16, 16);
            this.LEDIOPower.State = false;
            this.LEDIOPower.TabIndex = 7;
            // 
            // LEDNetwork
            // 
            this.LEDNetwork.ActiveColor = System.Drawing.Color.Lime;
            this.LEDNetwork.ForeColor = System.Drawing.Color.Yellow;
            this.LEDNetwork.InactiveColor = System.Drawing.Color.DarkSlateGray;
            this.LEDNetwork.Location = new System.Drawing.Point(300, 6);
            this.LEDNetwork.Name = "LEDNetwork";
            this.LEDNetwork.Shape = Studio.LED.DrawShape.Square;
            this.LEDNetwork.Size = new System.Drawing.Size(16, 16);
            this.LEDNetwork.State = false;
            this.LEDNetwork.TabIndex = 5;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addOverrideToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(145, 26);
            // 
            // addOverrideToolStripMenuItem
            // 
            this.addOverrideToolStripMenuItem.Name = "addOverrideToolStripMenuItem";
            this.addOverrideToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.addOverrideToolStripMenuItem.Text = "Add Override";
            this.addOverrideToolStripMenuItem.Click += new System.EventHandler(this.addOverrideToolStripMenuItem_Click);
            // 
            // Smart3GIOControl
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(64)))), ((int)(((byte)(84)))));
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.Controls.Add(this.deviceIDLabel);
            this.Controls.Add(this.ledGridOutputs);
            this.Controls.Add(this.ledGridInputs);
            this.Controls.Add(this.LEDIOPower);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.LEDNetwork);
            this.Controls.Add(this.ioIndexLabel);
            this.Controls.Add(this.label1);
            this.MinimumSize = new System.Drawing.Size(365, 60);
            this.Name = "Smart3GIOControl";
            this.Size = new System.Drawing.Size(370, 65);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label ioIndexLabel;
        private System.Windows.Forms.Label deviceIDLabel;
        private Studio.LEDControl LEDNetwork;
        private System.Windows.Forms.Label label3;
        private Studio.LEDControl LEDIOPower;
        private Studio.LEDGrid ledGridInputs;
        private Studio.LEDGrid ledGridOutputs;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem addOverrideToolStripMenuItem;
    }
}
