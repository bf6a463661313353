/*
 * Shows a small topmost window with a progress bar while an action runs on a thread-pool task. The
 * constructor wraps the action so that the callback and then Terminate run after it, even when
 * either one throws. OnLoad starts the task and a 20 ms UI timer that polls the progress function,
 * scaled to the bar's 0–10000 range. Terminate is called either when the timer reaches full scale
 * or when the wrapped action finishes.
 */
namespace Studio
{
    public class ProgressDialog : Form
    {
        private Action Action;
        private Func<float> progressFunction;
        private uint progressValue;
        private const int CP_NOCLOSE_BUTTON = 0x200;

        private bool closing = false;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Timer progressTimer;
        private ProgressBar progressBar;
        private Label messageLabel;

        /// <summary>
        /// The method waits in 10 ms sleeps and reports counter/waitCounts as progress. For 500 ms
        /// there are 50 steps, so after 20 steps the bar shows 0.4. The background loop and the
        /// UI-thread progress function share the captured counter.
        /// </summary>
        public static void MonitorWaitProgress(int milliseconds, Action callback = null, string text="")
        {
            int counter = 0;
            int waitCounts = milliseconds / 10;
            Action action = new (() =>
            {
                while (counter++ < waitCounts)
                {
                    System.Threading.Thread.Sleep(10);
                }
                counter = -waitCounts;
                return;
            });

            Func<float> progressFunction = new(() => { return (float)counter / waitCounts; });

            MonitorActionProgress(action, progressFunction, callback, text);
        }
        
        public static void MonitorActionProgress(Action action, Func<float> progressFunction, Action callback = null, string text="")
        {
            // Show is modeless and returns at once. The action only starts when the form loads.
            ProgressDialog dialog = new ProgressDialog(action, progressFunction, callback, text);
            Cursor.Current = Cursors.WaitCursor;
            dialog.Show();
        }
        
        public ProgressDialog(Action action, Func<float> progressFunction, Action callback, string message="")
        {
            this.InitializeComponent();
            this.messageLabel.Text = message;

            this.Action = new(() =>
            {
                try
                {
                    action.Invoke();
                }
                finally
                {
                    try
                    {
                        callback?.Invoke();
                    }
                    finally
                    {
                        this.Terminate();
                    }
                }
                return;
            });
            this.progressFunction = progressFunction;

            base.ShowInTaskbar = false;
        }

        private bool loaded = false;
        protected override void OnLoad(EventArgs e)
        {
            if (this.loaded) return;
            this.loaded = true;

            this.progressBar.Value = 0;
            this.progressTimer.Start();
            // The action runs on a thread-pool thread, so the timer keeps ticking while it works.
            Task.Run(Action);

            base.OnLoad(e);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams myCp = base.CreateParams;
                // The Win32 CS_NOCLOSE class style disables the window's close button.
                myCp.ClassStyle |= CP_NOCLOSE_BUTTON;
                return myCp;
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
           base.OnClosing(e);
            
        }


        public void Terminate()
        {
            // BeginInvoke posts the close to the UI thread, which lets the background task call
            // this method. The bar is then set to full and held for 200 ms before closing.
            this.BeginInvoke(new Action(() =>
            {
                this.progressBar.Value = this.progressBar.Maximum;
                this.progressBar.Value = this.progressBar.Maximum - 1;
                Thread.Sleep(200);
                this.Close();
            }));
        }


        private void OnProgressTimerTick(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            // A progress of 0.25 maps to 2500 of 10000, and values above full are clamped.
            // Reaching 10000 stops the timer and calls Terminate.
            this.progressValue = (uint)(this.progressFunction.Invoke() * this.progressBar.Maximum);
            this.progressBar.Value = (int)(this.progressValue > this.progressBar.Maximum ? (uint)this.progressBar.Maximum : this.progressValue);

            if (closing || this.progressBar.Maximum <= this.progressValue)
            {
                this.progressTimer.Stop();
                this.Terminate();
            }
        }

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
            this.components = new System.ComponentModel.Container();
            this.progressTimer = new System.Windows.Forms.Timer(this.components);
            this.progressBar = new ProgressBar();
            this.messageLabel = new Label();
            this.SuspendLayout();
            //
            // progressTimer
            //
            this.progressTimer.Interval = 20;
            this.progressTimer.Tick += new EventHandler(this.OnProgressTimerTick);
            //
            // progressBar
            //
            this.progressBar.Location = new Point(14, 14);
            this.progressBar.Margin = new Padding(4, 3, 4, 3);
            this.progressBar.MarqueeAnimationSpeed = 0;
            this.progressBar.Maximum = 10000;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(303, 27);
            this.progressBar.Style = ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 0;
            this.progressBar.Value = 50;
            //
            // messageLabel
            //
            this.messageLabel.AutoSize = true;
            this.messageLabel.Location = new Point(14, 44);
            this.messageLabel.Margin = new Padding(4, 0, 4, 0);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new Size(53, 15);
            this.messageLabel.TabIndex = 1;
            this.messageLabel.Text = "message";
            //
            // ProgressDialog
            //
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(331, 82);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Margin = new Padding(4, 3, 4, 3);
            this.Name = "ProgressDialog";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
