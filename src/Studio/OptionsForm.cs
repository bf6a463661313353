/*
 * A dialog that edits two settings: the project's target platform and the static grid resolution
 * of InterlockLayoutEditor. The constructor loads the current values into the controls, and OnLoad
 * centres the dialog over its owner. Only the OK handler writes values back; Cancel closes without
 * touching either setting.
 */
using Device;

namespace Studio
{
    public class OptionsForm : Form
    {
        private Project project;

        private System.ComponentModel.IContainer components = null;
        private Button buttonOK;
        private Button buttonCancel;
        private TextBox textboxGridResolution;
        private Label label1;
        private ComboBox comboBoxPlatform;
        private Label label2;

        #region Constructors

        /// <summary>
        /// The combo lists every entry of Platform.All by Name. It preselects the project's
        /// platform when the list contains it, and otherwise the first entry.
        /// </summary>
        public OptionsForm(Project project)
        {
            this.InitializeComponent();

            this.project = project;
            this.comboBoxPlatform.DisplayMember = "Name";
            this.comboBoxPlatform.Items.AddRange(Device.Platform.All);
            if (project.TargetPlatform != null && this.comboBoxPlatform.Items.Contains(project.TargetPlatform))
            {
                this.comboBoxPlatform.Text = project.TargetPlatform;
            }
            else
            {
                this.comboBoxPlatform.SelectedIndex = 0;
            }
            this.textboxGridResolution.Text = InterlockLayoutEditor.GridResolution.ToString();
        }

        #endregion

        #region Events

        private bool loaded = false;
        protected override void OnLoad(EventArgs e)
        {
            // OnLoad can be raised again for the same form, so this flag limits the recentring to
            // the first load.
            if (this.loaded) return;
            this.loaded = true;

            if (this.Owner != null)
            {
                // This is the owner's centre minus half this dialog's size. For an owner at
                // (100,100) sized 800x600 and a 300x260 dialog, the result is (350,270).
                this.DesktopLocation = (this.Owner.DesktopLocation + new Size(this.Owner.Size.Width / 2, this.Owner.Size.Height / 2))
                    - new Size(this.Width / 2, this.Height / 2);
            }
            base.OnLoad(e);
        } // End of OnLoad

        private void OnOKButtonClick(object sender, EventArgs e)
        {
            int templayoutGridResolution = 0;
            // Text that does not parse as an integer leaves the current resolution unchanged and
            // shows no message. Any parsed integer, including zero or a negative, is stored.
            if (int.TryParse(this.textboxGridResolution.Text.Trim(), out templayoutGridResolution))
            {
                InterlockLayoutEditor.GridResolution = templayoutGridResolution;
            }

            // SetPlatform runs only when the chosen text differs from the stored platform, so
            // pressing OK with no change leaves the platform alone.
            if(!this.comboBoxPlatform.Text.Equals(project.TargetPlatform))
            {
                project.TargetPlatform = this.comboBoxPlatform.Text;
                Platform.SetPlatform(project.TargetPlatform);
            }

            this.Close();
        } // End of OnOKButtonClick

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            this.Close();
        } // End of OnCancelButtonClick

        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.textboxGridResolution = new TextBox();
            this.label1 = new Label();
            this.comboBoxPlatform = new ComboBox();
            this.label2 = new Label();
            this.SuspendLayout();
            //
            // buttonOK
            //
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Location = new Point(122, 186);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.OnOKButtonClick);
            //
            // buttonCancel
            //
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.Location = new Point(203, 186);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.OnCancelButtonClick);
            //
            // textboxGridResolution
            //
            this.textboxGridResolution.Location = new Point(141, 101);
            this.textboxGridResolution.Name = "textboxGridResolution";
            this.textboxGridResolution.Size = new Size(100, 20);
            this.textboxGridResolution.TabIndex = 4;
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new Point(22, 104);
            this.label1.Name = "label1";
            this.label1.Size = new Size(114, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Layout Grid Resolution";
            //
            // comboBoxPlatform
            //
            this.comboBoxPlatform.FormattingEnabled = true;
            this.comboBoxPlatform.Location = new Point(120, 40);
            this.comboBoxPlatform.Name = "comboBoxPlatform";
            this.comboBoxPlatform.Size = new Size(121, 21);
            this.comboBoxPlatform.TabIndex = 6;
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new Point(22, 43);
            this.label2.Name = "label2";
            this.label2.Size = new Size(79, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Target Platform";
            //
            // OptionsForm
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(290, 221);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxPlatform);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textboxGridResolution);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "OptionsForm";
            this.Text = "SmartASI Options";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
