/*
 * Runs a small dialog where the user picks a save path for a new project file and a target
 * platform. The path comes from a save-file dialog, and the platform name follows the combo box
 * selection. The create button stays disabled until a path is chosen. It then closes the dialog
 * with an OK result, so the caller can read ProjectPath and PlatformName afterward.
 */
using System;
using System.Windows.Forms;
using MelsaVio.Device;

namespace MelsaVio.Studio.Windows
{
    public class CreateProjectForm : Form
    {
        /// <summary>
        /// Set only when the save dialog returns OK, so it stays empty until the user picks a file.
        /// </summary>
        public string ProjectPath { get; private set; } = "";
        /// <summary>
        /// Follows the platform list's selection from the time the form is loaded.
        /// </summary>
        public string PlatformName { get; private set; } = IntellECAT.IntellECAT256Def.Name;

        public CreateProjectForm()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            //Go through all of our platorm definitions and add them into the combo box
            platformComboBox.DisplayMember = "Name";
            // The data source is bound before the change handler is attached. Filling the list
            // therefore cannot overwrite PlatformName with whatever item binding selects first.
            platformComboBox.DataSource = PlatformDefinition.All;

            platformComboBox.SelectedValueChanged += (obj, evt) =>
            {
                if (obj is ComboBox comboBox)
                    PlatformName = comboBox.Text;
            };
            // Assigning the item after the handler is attached fires SelectedValueChanged. That
            // syncs PlatformName with the list's displayed text.
            platformComboBox.SelectedItem = IntellECAT.IntellECAT256Def;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // A second check behind the disabled button, in case the handler runs with an empty
            // path or platform.
            if (string.IsNullOrEmpty(ProjectPath) || string.IsNullOrEmpty(PlatformName))
            {
                MessageBox.Show("You must fill all the properties in order to create the project.");
                return;
            }

            // DialogResult is set before Close so the caller sees OK. Closing any other way leaves
            // the result as not OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape closes the form but still passes the key on to the base handler.
            if (keyData == Keys.Escape)
            {
                Close();
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            using var sv = new SaveFileDialog
            {
                FileName = "New Project",
                Filter = FileManager.ProjectFilter,
                DefaultExt = "vslgx",
                AddExtension = true
            };

            if (sv.ShowDialog() == DialogResult.OK)
            {
                button2.Text = sv.FileName;
                ProjectPath = sv.FileName;

                button1.Enabled = true;
            }
        }

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private Label label2;
        private ComboBox platformComboBox;
        private Button button1;
        private Button button2;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            label1 = new Label();
            label2 = new Label();
            platformComboBox = new ComboBox();
            button1 = new Button();
            button2 = new Button();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 66.66667F));
            tableLayoutPanel1.Controls.Add(label1, 0, 0);
            tableLayoutPanel1.Controls.Add(label2, 0, 1);
            tableLayoutPanel1.Controls.Add(platformComboBox, 1, 1);
            tableLayoutPanel1.Controls.Add(button1, 1, 2);
            tableLayoutPanel1.Controls.Add(button2, 1, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(5, 5);
            tableLayoutPanel1.Margin = new Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 3;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 33.333332F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 33.333332F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 33.333332F));
            tableLayoutPanel1.Size = new System.Drawing.Size(427, 112);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Dock = DockStyle.Fill;
            label1.Location = new System.Drawing.Point(3, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(136, 37);
            label1.TabIndex = 0;
            label1.Text = "Project Name:";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Dock = DockStyle.Fill;
            label2.Location = new System.Drawing.Point(3, 37);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(136, 37);
            label2.TabIndex = 1;
            label2.Text = "Target Device:";
            label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // platformComboBox
            // 
            platformComboBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            platformComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            platformComboBox.FormattingEnabled = true;
            platformComboBox.Location = new System.Drawing.Point(145, 44);
            platformComboBox.Name = "platformComboBox";
            platformComboBox.Size = new System.Drawing.Size(279, 23);
            platformComboBox.TabIndex = 3;
            // 
            // button1
            // 
            button1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            button1.Enabled = false;
            button1.Location = new System.Drawing.Point(145, 81);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(279, 23);
            button1.TabIndex = 4;
            button1.Text = "Create Project";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;
            // 
            // button2
            // 
            button2.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            button2.Location = new System.Drawing.Point(145, 7);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(279, 23);
            button2.TabIndex = 5;
            button2.Text = "Select File Path";
            button2.UseVisualStyleBackColor = true;
            button2.Click += button2_Click;
            // 
            // CreateProjectForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(437, 122);
            Controls.Add(tableLayoutPanel1);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "CreateProjectForm";
            Padding = new Padding(5);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Create Project";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
