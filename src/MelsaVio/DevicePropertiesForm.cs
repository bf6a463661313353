/*
 * A dockable window that shows a device's status as colored indicator boxes and text labels, all
 * built by InitializeComponent. Open forms are tracked in a static name-to-form dictionary shared
 * by every instance. Each form removes its own entry under its Name when it closes. Dispose
 * releases the component container, which holds the update timer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using System.Collections.Generic;

namespace MelsaVio
{
  /// <summary>
  /// Description of DevicePropertiesForm.
  /// </summary>
  public class DevicePropertiesForm : DockContent
  {
    #region Public Data
    /// <summary>
    /// Shared by all instances. OnClosing removes the entry under the form's Name, so an entry
    /// added under any other key stays after the form closes.
    /// </summary>
    public static Dictionary<string, DevicePropertiesForm> DisplayedDeviceProperties = new Dictionary<string, DevicePropertiesForm>();
    #endregion  // Public Data

    #region Private Variables
    /// <summary>
    /// Set by the first OnLoad, so base.OnLoad and its Load handlers run at most once per instance,
    /// even if OnLoad is called again.
    /// </summary>
    private bool loaded = false;
    #endregion // Private Variables

    #region Form Management
    /// <summary>
    /// On Load
    /// </summary>
    /// <param name="e">Event args</param>
    protected override void OnLoad(EventArgs e)
    {
      if (loaded)
        return;

      loaded = true;
      base.OnLoad(e);
    }
    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
    }
    protected override void OnClosing(CancelEventArgs e)
    {
      // This runs before base.OnClosing, so the entry is removed even if a Closing handler then
      // sets Cancel and the form stays open.
      DisplayedDeviceProperties.Remove(Name);
      base.OnClosing(e);
    }

    public void UpdateStates(Dictionary<uint, object> updates)
    {
    }
    #region Dispose
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Only an explicit Dispose passes true. Only then are managed components such as the timer
      // released. The null check covers a form whose components were never created.
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
    #endregion // Dispose
    #endregion // Form Management
    /// <summary>
    /// This method is required for Windows Forms designer support.
    /// Do not change the method contents inside the source code editor. The Forms designer might
    /// not be able to load this method if it was changed manually.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DevicePropertiesForm));
      this.deviceStatusGroup = new System.Windows.Forms.GroupBox();
      this.inputLEDImg8 = new System.Windows.Forms.PictureBox();
      this.inputLEDImg4 = new System.Windows.Forms.PictureBox();
      this.inputLEDImg6 = new System.Windows.Forms.PictureBox();
      this.inputLEDImg7 = new System.Windows.Forms.PictureBox();
      this.inputLEDImg3 = new System.Windows.Forms.PictureBox();
      this.inputLEDImg5 = new System.Windows.Forms.PictureBox();
      this.inputLEDImg2 = new System.Windows.Forms.PictureBox();
      this.inputLEDImg1 = new System.Windows.Forms.PictureBox();
      this.outputLEDImg8 = new System.Windows.Forms.PictureBox();
      this.outputLEDImg4 = new System.Windows.Forms.PictureBox();
      this.outputLEDImg6 = new System.Windows.Forms.PictureBox();
      this.outputLEDImg7 = new System.Windows.Forms.PictureBox();
      this.outputLEDImg3 = new System.Windows.Forms.PictureBox();
      this.outputLEDImg5 = new System.Windows.Forms.PictureBox();
      this.outputLEDImg2 = new System.Windows.Forms.PictureBox();
      this.outputLEDImg1 = new System.Windows.Forms.PictureBox();
      this.label12 = new System.Windows.Forms.Label();
      this.label11 = new System.Windows.Forms.Label();
      this.label8 = new System.Windows.Forms.Label();
      this.label10 = new System.Windows.Forms.Label();
      this.label7 = new System.Windows.Forms.Label();
      this.label9 = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.offlineCountLabel = new System.Windows.Forms.Label();
      this.label15 = new System.Windows.Forms.Label();
      this.outputPowerLED = new System.Windows.Forms.PictureBox();
      this.label14 = new System.Windows.Forms.Label();
      this.GatewayLED = new System.Windows.Forms.PictureBox();
      this.onlineLED = new System.Windows.Forms.PictureBox();
      this.label13 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.rxRPILabel = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.updateTimer = new System.Windows.Forms.Timer(this.components);
      this.firmwareLabel = new System.Windows.Forms.Label();
      this.gatewayLabel = new System.Windows.Forms.Label();
      this.subnetMaskLabel = new System.Windows.Forms.Label();
      this.deviceStatusGroup.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.inputLEDImg8)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.inputLEDImg4)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.inputLEDImg6)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.inputLEDImg7)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.inputLEDImg3)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.inputLEDImg5)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.inputLEDImg2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.inputLEDImg1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.outputLEDImg8)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.outputLEDImg4)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.outputLEDImg6)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.outputLEDImg7)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.outputLEDImg3)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.outputLEDImg5)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.outputLEDImg2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.outputLEDImg1)).BeginInit();
      this.groupBox1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.outputPowerLED)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.GatewayLED)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.onlineLED)).BeginInit();
      this.SuspendLayout();
      // 
      // deviceStatusGroup
      // 
      this.deviceStatusGroup.Controls.Add(this.inputLEDImg8);
      this.deviceStatusGroup.Controls.Add(this.inputLEDImg4);
      this.deviceStatusGroup.Controls.Add(this.inputLEDImg6);
      this.deviceStatusGroup.Controls.Add(this.inputLEDImg7);
      this.deviceStatusGroup.Controls.Add(this.inputLEDImg3);
      this.deviceStatusGroup.Controls.Add(this.inputLEDImg5);
      this.deviceStatusGroup.Controls.Add(this.inputLEDImg2);
      this.deviceStatusGroup.Controls.Add(this.inputLEDImg1);
      this.deviceStatusGroup.Controls.Add(this.outputLEDImg8);
      this.deviceStatusGroup.Controls.Add(this.outputLEDImg4);
      this.deviceStatusGroup.Controls.Add(this.outputLEDImg6);
      this.deviceStatusGroup.Controls.Add(this.outputLEDImg7);
      this.deviceStatusGroup.Controls.Add(this.outputLEDImg3);
      this.deviceStatusGroup.Controls.Add(this.outputLEDImg5);
      this.deviceStatusGroup.Controls.Add(this.outputLEDImg2);
      this.deviceStatusGroup.Controls.Add(this.outputLEDImg1);
      this.deviceStatusGroup.Controls.Add(this.label12);
      this.deviceStatusGroup.Controls.Add(this.label11);
      this.deviceStatusGroup.Controls.Add(this.label8);
      this.deviceStatusGroup.Controls.Add(this.label10);
      this.deviceStatusGroup.Controls.Add(this.label7);
      this.deviceStatusGroup.Controls.Add(this.label9);
      this.deviceStatusGroup.Controls.Add(this.label6);
      this.deviceStatusGroup.Controls.Add(this.label5);
      this.deviceStatusGroup.Controls.Add(this.label2);
      this.deviceStatusGroup.Controls.Add(this.label1);
      this.deviceStatusGroup.Location = new System.Drawing.Point(13, 68);
      this.deviceStatusGroup.Name = "deviceStatusGroup";
      this.deviceStatusGroup.Size = new System.Drawing.Size(252, 90);
      this.deviceStatusGroup.TabIndex = 6;
      this.deviceStatusGroup.TabStop = false;
      // 
      // inputLEDImg8
      // 
      this.inputLEDImg8.BackColor = System.Drawing.Color.Red;
      this.inputLEDImg8.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.inputLEDImg8.Location = new System.Drawing.Point(53, 60);
      this.inputLEDImg8.Name = "inputLEDImg8";
      this.inputLEDImg8.Size = new System.Drawing.Size(17, 19);
      this.inputLEDImg8.TabIndex = 15;
      this.inputLEDImg8.TabStop = false;
      // 
      // inputLEDImg4
      // 
      this.inputLEDImg4.BackColor = System.Drawing.Color.Red;
      this.inputLEDImg4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.inputLEDImg4.Location = new System.Drawing.Point(145, 60);
      this.inputLEDImg4.Name = "inputLEDImg4";
      this.inputLEDImg4.Size = new System.Drawing.Size(17, 19);
      this.inputLEDImg4.TabIndex = 14;
      this.inputLEDImg4.TabStop = false;
      // 
      // inputLEDImg6
      // 
      this.inputLEDImg6.BackColor = System.Drawing.Color.Red;
      this.inputLEDImg6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.inputLEDImg6.Location = new System.Drawing.Point(99, 60);
      this.inputLEDImg6.Name = "inputLEDImg6";
      this.inputLEDImg6.Size = new System.Drawing.Size(17, 19);
      this.inputLEDImg6.TabIndex = 17;
      this.inputLEDImg6.TabStop = false;
      // 
      // inputLEDImg7
      // 
      this.inputLEDImg7.BackColor = System.Drawing.Color.Red;
      this.inputLEDImg7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.inputLEDImg7.Location = new System.Drawing.Point(76, 60);
      this.inputLEDImg7.Name = "inputLEDImg7";
      this.inputLEDImg7.Size = new System.Drawing.Size(17, 19);
      this.inputLEDImg7.TabIndex = 16;
      this.inputLEDImg7.TabStop = false;
      // 
      // inputLEDImg3
      // 
      this.inputLEDImg3.BackColor = System.Drawing.Color.Red;
      this.inputLEDImg3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.inputLEDImg3.Location = new System.Drawing.Point(168, 60);
      this.inputLEDImg3.Name = "inputLEDImg3";
      this.inputLEDImg3.Size = new System.Drawing.Size(17, 19);
      this.inputLEDImg3.TabIndex = 11;
      this.inputLEDImg3.TabStop = false;
      // 
      // inputLEDImg5
      // 
      this.inputLEDImg5.BackColor = System.Drawing.Color.Red;
      this.inputLEDImg5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.inputLEDImg5.Location = new System.Drawing.Point(122, 60);
      this.inputLEDImg5.Name = "inputLEDImg5";
      this.inputLEDImg5.Size = new System.Drawing.Size(17, 19);
      this.inputLEDImg5.TabIndex = 10;
      this.inputLEDImg5.TabStop = false;
      // 
      // inputLEDImg2
      // 
      this.inputLEDImg2.BackColor = System.Drawing.Color.Red;
      this.inputLEDImg2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.inputLEDImg2.Location = new System.Drawing.Point(191, 60);
      this.inputLEDImg2.Name = "inputLEDImg2";
      this.inputLEDImg2.Size = new System.Drawing.Size(17, 19);
      this.inputLEDImg2.TabIndex = 13;
      this.inputLEDImg2.TabStop = false;
      // 
      // inputLEDImg1
      // 
      this.inputLEDImg1.BackColor = System.Drawing.Color.Red;
      this.inputLEDImg1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.inputLEDImg1.Location = new System.Drawing.Point(214, 60);
      this.inputLEDImg1.Name = "inputLEDImg1";
      this.inputLEDImg1.Size = new System.Drawing.Size(17, 19);
      this.inputLEDImg1.TabIndex = 12;
      this.inputLEDImg1.TabStop = false;
      // 
      // outputLEDImg8
      // 
      this.outputLEDImg8.BackColor = System.Drawing.Color.Red;
      this.outputLEDImg8.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.outputLEDImg8.Location = new System.Drawing.Point(53, 30);
      this.outputLEDImg8.Name = "outputLEDImg8";
      this.outputLEDImg8.Size = new System.Drawing.Size(17, 19);
      this.outputLEDImg8.TabIndex = 9;
      this.outputLEDImg8.TabStop = false;
      // 
      // outputLEDImg4
      // 
      this.outputLEDImg4.BackColor = System.Drawing.Color.Red;
      this.outputLEDImg4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.outputLEDImg4.Location = new System.Drawing.Point(145, 30);
      this.outputLEDImg4.Name = "outputLEDImg4";
      this.outputLEDImg4.Size = new System.Drawing.Size(17, 19);
      this.outputLEDImg4.TabIndex = 9;
      this.outputLEDImg4.TabStop = false;
      // 
      // outputLEDImg6
      // 
      this.outputLEDImg6.BackColor = System.Drawing.Color.Red;
      this.outputLEDImg6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.outputLEDImg6.Location = new System.Drawing.Point(99, 30);
      this.outputLEDImg6.Name = "outputLEDImg6";
      this.outputLEDImg6.Size = new System.Drawing.Size(17, 19);
      this.outputLEDImg6.TabIndex = 9;
      this.outputLEDImg6.TabStop = false;
      // 
      // outputLEDImg7
      // 
      this.outputLEDImg7.BackColor = System.Drawing.Color.Red;
      this.outputLEDImg7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.outputLEDImg7.Location = new System.Drawing.Point(76, 30);
      this.outputLEDImg7.Name = "outputLEDImg7";
      this.outputLEDImg7.Size = new System.Drawing.Size(17, 19);
      this.outputLEDImg7.TabIndex = 9;
      this.outputLEDImg7.TabStop = false;
      // 
      // outputLEDImg3
      // 
      this.outputLEDImg3.BackColor = System.Drawing.Color.Red;
      this.outputLEDImg3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.outputLEDImg3.Location = new System.Drawing.Point(168, 30);
      this.outputLEDImg3.Name = "outputLEDImg3";
      this.outputLEDImg3.Size = new System.Drawing.Size(17, 19);
      this.outputLEDImg3.TabIndex = 9;
      this.outputLEDImg3.TabStop = false;
      // 
      // outputLEDImg5
      // 
      this.outputLEDImg5.BackColor = System.Drawing.Color.Red;
      this.outputLEDImg5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.outputLEDImg5.Location = new System.Drawing.Point(122, 30);
      this.outputLEDImg5.Name = "outputLEDImg5";
      this.outputLEDImg5.Size = new System.Drawing.Size(17, 19);
      this.outputLEDImg5.TabIndex = 9;
      this.outputLEDImg5.TabStop = false;
      // 
      // outputLEDImg2
      // 
      this.outputLEDImg2.BackColor = System.Drawing.Color.Red;
      this.outputLEDImg2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.outputLEDImg2.Location = new System.Drawing.Point(191, 30);
      this.outputLEDImg2.Name = "outputLEDImg2";
      this.outputLEDImg2.Size = new System.Drawing.Size(17, 19);
      this.outputLEDImg2.TabIndex = 9;
      this.outputLEDImg2.TabStop = false;
      // 
      // outputLEDImg1
      // 
      this.outputLEDImg1.BackColor = System.Drawing.Color.Red;
      this.outputLEDImg1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.outputLEDImg1.Location = new System.Drawing.Point(214, 30);
      this.outputLEDImg1.Name = "outputLEDImg1";
      this.outputLEDImg1.Size = new System.Drawing.Size(17, 19);
      this.outputLEDImg1.TabIndex = 9;
      this.outputLEDImg1.TabStop = false;
      // 
      // label12
      // 
      this.label12.AutoSize = true;
      this.label12.Location = new System.Drawing.Point(53, 15);
      this.label12.Name = "label12";
      this.label12.Size = new System.Drawing.Size(13, 13);
      this.label12.TabIndex = 9;
      this.label12.Text = "8";
      this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // label11
      // 
      this.label11.AutoSize = true;
      this.label11.Location = new System.Drawing.Point(76, 15);
      this.label11.Name = "label11";
      this.label11.Size = new System.Drawing.Size(13, 13);
      this.label11.TabIndex = 9;
      this.label11.Text = "7";
      this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // label8
      // 
      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(145, 15);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(13, 13);
      this.label8.TabIndex = 9;
      this.label8.Text = "4";
      this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // label10
      // 
      this.label10.AutoSize = true;
      this.label10.Location = new System.Drawing.Point(99, 15);
      this.label10.Name = "label10";
      this.label10.Size = new System.Drawing.Size(13, 13);
      this.label10.TabIndex = 9;
      this.label10.Text = "6";
      this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(168, 15);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(13, 13);
      this.label7.TabIndex = 9;
      this.label7.Text = "3";
      this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // label9
      // 
      this.label9.AutoSize = true;
      this.label9.Location = new System.Drawing.Point(122, 15);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(13, 13);
      this.label9.TabIndex = 9;
      this.label9.Text = "5";
      this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // label6
      // 
      this.label6.AutoSize = true;
      this.label6.Location = new System.Drawing.Point(191, 15);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(13, 13);
      this.label6.TabIndex = 9;
      this.label6.Text = "2";
      this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(214, 15);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(13, 13);
      this.label5.TabIndex = 9;
      this.label5.Text = "1";
      this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(12, 63);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(31, 13);
      this.label2.TabIndex = 8;
      this.label2.Text = "Input";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(10, 33);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(39, 13);
      this.label1.TabIndex = 7;
      this.label1.Text = "Output";
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.offlineCountLabel);
      this.groupBox1.Controls.Add(this.label15);
      this.groupBox1.Controls.Add(this.outputPowerLED);
      this.groupBox1.Controls.Add(this.label14);
      this.groupBox1.Controls.Add(this.GatewayLED);
      this.groupBox1.Controls.Add(this.onlineLED);
      this.groupBox1.Controls.Add(this.label13);
      this.groupBox1.Controls.Add(this.label4);
      this.groupBox1.Controls.Add(this.rxRPILabel);
      this.groupBox1.Controls.Add(this.label3);
      this.groupBox1.Location = new System.Drawing.Point(13, 159);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(252, 97);
      this.groupBox1.TabIndex = 11;
      this.groupBox1.TabStop = false;
      // 
      // offlineCountLabel
      // 
      this.offlineCountLabel.AutoSize = true;
      this.offlineCountLabel.Location = new System.Drawing.Point(176, 40);
      this.offlineCountLabel.Name = "offlineCountLabel";
      this.offlineCountLabel.Size = new System.Drawing.Size(0, 13);
      this.offlineCountLabel.TabIndex = 23;
      // 
      // label15
      // 
      this.label15.AutoSize = true;
      this.label15.Location = new System.Drawing.Point(99, 40);
      this.label15.Name = "label15";
      this.label15.Size = new System.Drawing.Size(71, 13);
      this.label15.TabIndex = 22;
      this.label15.Text = "Offline Count:";
      // 
      // outputPowerLED
      // 
      this.outputPowerLED.BackColor = System.Drawing.Color.Red;
      this.outputPowerLED.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.outputPowerLED.Location = new System.Drawing.Point(11, 69);
      this.outputPowerLED.Name = "outputPowerLED";
      this.outputPowerLED.Size = new System.Drawing.Size(17, 19);
      this.outputPowerLED.TabIndex = 21;
      this.outputPowerLED.TabStop = false;
      // 
      // label14
      // 
      this.label14.AutoSize = true;
      this.label14.Location = new System.Drawing.Point(30, 72);
      this.label14.Name = "label14";
      this.label14.Size = new System.Drawing.Size(45, 13);
      this.label14.TabIndex = 20;
      this.label14.Text = "Out Pwr";
      // 
      // GatewayLED
      // 
      this.GatewayLED.BackColor = System.Drawing.Color.Red;
      this.GatewayLED.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.GatewayLED.Location = new System.Drawing.Point(11, 44);
      this.GatewayLED.Name = "GatewayLED";
      this.GatewayLED.Size = new System.Drawing.Size(17, 19);
      this.GatewayLED.TabIndex = 19;
      this.GatewayLED.TabStop = false;
      // 
      // onlineLED
      // 
      this.onlineLED.BackColor = System.Drawing.Color.Red;
      this.onlineLED.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.onlineLED.Location = new System.Drawing.Point(11, 19);
      this.onlineLED.Name = "onlineLED";
      this.onlineLED.Size = new System.Drawing.Size(17, 19);
      this.onlineLED.TabIndex = 18;
      this.onlineLED.TabStop = false;
      // 
      // label13
      // 
      this.label13.AutoSize = true;
      this.label13.Location = new System.Drawing.Point(30, 47);
      this.label13.Name = "label13";
      this.label13.Size = new System.Drawing.Size(55, 13);
      this.label13.TabIndex = 4;
      this.label13.Text = "Gateway";
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(30, 22);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(37, 13);
      this.label4.TabIndex = 3;
      this.label4.Text = "Online";
      // 
      // rxRPILabel
      // 
      this.rxRPILabel.AutoSize = true;
      this.rxRPILabel.Location = new System.Drawing.Point(149, 20);
      this.rxRPILabel.Name = "rxRPILabel";
      this.rxRPILabel.Size = new System.Drawing.Size(0, 13);
      this.rxRPILabel.TabIndex = 2;
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(99, 20);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(44, 13);
      this.label3.TabIndex = 1;
      this.label3.Text = "Rx RPI:";
      // 
      // updateTimer
      // 
      this.updateTimer.Interval = 250;
      // 
      // firmwareLabel
      // 
      this.firmwareLabel.AutoSize = true;
      this.firmwareLabel.Location = new System.Drawing.Point(10, 10);
      this.firmwareLabel.Name = "firmwareLabel";
      this.firmwareLabel.Size = new System.Drawing.Size(52, 13);
      this.firmwareLabel.TabIndex = 12;
      this.firmwareLabel.Text = "Firmware:";
      // 
      // gatewayLabel
      // 
      this.gatewayLabel.AutoSize = true;
      this.gatewayLabel.Location = new System.Drawing.Point(10, 50);
      this.gatewayLabel.Name = "gatewayLabel";
      this.gatewayLabel.Size = new System.Drawing.Size(92, 13);
      this.gatewayLabel.TabIndex = 13;
      this.gatewayLabel.Text = "Network Gateway";
      // 
      // subnetMaskLabel
      // 
      this.subnetMaskLabel.AutoSize = true;
      this.subnetMaskLabel.Location = new System.Drawing.Point(10, 30);
      this.subnetMaskLabel.Name = "subnetMaskLabel";
      this.subnetMaskLabel.Size = new System.Drawing.Size(73, 13);
      this.subnetMaskLabel.TabIndex = 14;
      this.subnetMaskLabel.Text = "Subnet Mask:";
      // 
      // DevicePropertiesForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(277, 263);
      this.Controls.Add(this.subnetMaskLabel);
      this.Controls.Add(this.gatewayLabel);
      this.Controls.Add(this.firmwareLabel);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.deviceStatusGroup);
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "DevicePropertiesForm";
      this.Text = "DevicePropertiesForm";
      this.deviceStatusGroup.ResumeLayout(false);
      this.deviceStatusGroup.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.inputLEDImg8)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.inputLEDImg4)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.inputLEDImg6)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.inputLEDImg7)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.inputLEDImg3)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.inputLEDImg5)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.inputLEDImg2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.inputLEDImg1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.outputLEDImg8)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.outputLEDImg4)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.outputLEDImg6)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.outputLEDImg7)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.outputLEDImg3)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.outputLEDImg5)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.outputLEDImg2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.outputLEDImg1)).EndInit();
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.outputPowerLED)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.GatewayLED)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.onlineLED)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    /// <summary>
    /// Owns updateTimer, which was constructed with this container, so disposing the container
    /// releases the timer too.
    /// </summary>
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Holds output boxes at y=30 and input boxes at y=60. Channel n sits at x = 214 − 23·(n−1):
    /// channel 1 at 214, channel 4 at 214 − 69 = 145, channel 8 at 53.
    /// </summary>
    private System.Windows.Forms.GroupBox deviceStatusGroup;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.PictureBox outputLEDImg8;
    private System.Windows.Forms.PictureBox outputLEDImg4;
    private System.Windows.Forms.Label label12;
    private System.Windows.Forms.Label label11;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.PictureBox outputLEDImg7;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.PictureBox outputLEDImg6;
    private System.Windows.Forms.PictureBox outputLEDImg3;
    private System.Windows.Forms.PictureBox outputLEDImg5;
    private System.Windows.Forms.PictureBox outputLEDImg2;
    private System.Windows.Forms.PictureBox outputLEDImg1;
    private System.Windows.Forms.PictureBox inputLEDImg8;
    private System.Windows.Forms.PictureBox inputLEDImg4;
    private System.Windows.Forms.PictureBox inputLEDImg6;
    private System.Windows.Forms.PictureBox inputLEDImg7;
    private System.Windows.Forms.PictureBox inputLEDImg3;
    private System.Windows.Forms.PictureBox inputLEDImg5;
    private System.Windows.Forms.PictureBox inputLEDImg2;
    private System.Windows.Forms.PictureBox inputLEDImg1;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Timer updateTimer;
    private System.Windows.Forms.Label rxRPILabel;
    private System.Windows.Forms.Label label3;
    /// <summary>
    /// This box, onlineLED and outputPowerLED share the left column of groupBox1 and all start with
    /// a red background.
    /// </summary>
    private System.Windows.Forms.PictureBox GatewayLED;
    private System.Windows.Forms.PictureBox onlineLED;
    private System.Windows.Forms.Label label13;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.PictureBox outputPowerLED;
    private System.Windows.Forms.Label label14;
    private System.Windows.Forms.Label offlineCountLabel;
    private System.Windows.Forms.Label label15;
    private System.Windows.Forms.Label firmwareLabel;
    private System.Windows.Forms.Label gatewayLabel;
    private System.Windows.Forms.Label subnetMaskLabel;
  }
}
