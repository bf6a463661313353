using System.Drawing;
using System.Windows.Forms;

namespace MelsaVio
{
    partial class ConveyorLayoutEditor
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
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ConveyorLayoutEditor));
            timer = new Timer(components);
            toolStrip1 = new ToolStrip();
            toolStripButton1 = new ToolStripButton();
            drawPanel1 = new DrawPanel();
            contextMenuCreateInstance = new ContextMenuStrip(components);
            panelScroller = new Panel();
            sectionToolTip = new ToolTip(components);
            toolStrip1.SuspendLayout();
            panelScroller.SuspendLayout();
            SuspendLayout();
            // 
            // timer
            // 
            timer.Interval = 50;
            timer.Tick += OnTimerTick;
            // 
            // toolStrip1
            // 
            toolStrip1.Items.AddRange(new ToolStripItem[] { toolStripButton1 });
            toolStrip1.Location = new Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.RightToLeft = RightToLeft.Yes;
            toolStrip1.Size = new Size(456, 25);
            toolStrip1.TabIndex = 1;
            toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton1.Image = (Image)resources.GetObject("toolStripButton1.Image");
            toolStripButton1.ImageTransparentColor = Color.Magenta;
            toolStripButton1.Name = "toolStripButton1";
            toolStripButton1.Size = new Size(23, 22);
            toolStripButton1.Text = "toolStripButton1";
            toolStripButton1.Click += toolStripButton1_Click;
            // 
            // drawPanel1
            // 
            drawPanel1.AllowDrop = true;
            drawPanel1.Canvas = (Bitmap)resources.GetObject("drawPanel1.Canvas") ?? new Bitmap(1, 1);
            drawPanel1.Location = new Point(0, 0);
            drawPanel1.Name = "drawPanel1";
            drawPanel1.Size = new Size(456, 349);
            drawPanel1.TabIndex = 2;
            drawPanel1.DragDrop += drawPanel1_DragDrop;
            drawPanel1.DragEnter += drawPanel1_DragEnter;
            drawPanel1.DragOver += drawPanel1_DragOver;
            drawPanel1.MouseDoubleClick += drawPanel1_MouseDoubleClick;
            drawPanel1.MouseDown += drawPanel1_MouseDown;
            drawPanel1.MouseMove += drawPanel1_MouseMove;
            drawPanel1.MouseUp += drawPanel1_MouseUp;
            // 
            // contextMenuCreateInstance
            // 
            contextMenuCreateInstance.Name = "contextMenuCreateInstance";
            contextMenuCreateInstance.Size = new Size(61, 4);
            contextMenuCreateInstance.Text = "Create Instance";
            contextMenuCreateInstance.Opening += contextMenuCreateInstance_Opening;
            // 
            // panelScroller
            // 
            panelScroller.AutoScroll = true;
            panelScroller.Controls.Add(drawPanel1);
            panelScroller.Dock = DockStyle.Fill;
            panelScroller.Location = new Point(0, 25);
            panelScroller.Name = "panelScroller";
            panelScroller.Size = new Size(456, 349);
            panelScroller.TabIndex = 0;
            // 
            // ConveyorLayoutEditor
            // 
            AutoScaleMode = AutoScaleMode.None;
            AutoScroll = false;
            BackColor = SystemColors.Control;
            ClientSize = new Size(456, 374);
            Controls.Add(panelScroller);
            Controls.Add(toolStrip1);
            Font = new Font("Segoe UI", 9F);
            Name = "ConveyorLayoutEditor";
            TabText = "InterlockLayoutEditor";
            Text = "InterlockLayoutEditor";
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            panelScroller.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Timer timer;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButton1;
        private DrawPanel drawPanel1;
        private Panel panelScroller;
        private ContextMenuStrip contextMenuCreateInstance;
        private ToolTip sectionToolTip;
        private ToolStripLabel createText = new ToolStripLabel("Create Section") { Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold | FontStyle.Underline) };
    }
}
