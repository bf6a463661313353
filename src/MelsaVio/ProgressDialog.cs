/*
 * Shows a small non-modal progress window while an action runs on a thread-pool task. A 20 ms
 * timer polls a progress function and maps its 0–1 result onto the bar. When the action ends, the
 * window disposes itself and then runs the caller's callback.
 */
using System.Threading;

namespace MelsaVio
{
	public partial class ProgressDialog : Form
	{
		private Action Action;
		private Func<float> progressFunction;
		private uint progressValue;

		private const int CP_NOCLOSE_BUTTON = 0x200;

		#region Static Stuff
		#region Wait
		public static void MonitorWaitProgress(int milliseconds, Action callback = null, string text = "")
		{
			var counter = 0;
			// For 500 ms this gives 50 sleeps of 10 ms, and the progress reported is counter / 50.
			var waitCounts = milliseconds / 10;
			MonitorActionProgress(() =>
			{
				while (counter++ < waitCounts)
					Thread.Sleep(10);
				counter = -waitCounts;
			}, () => (float)counter / waitCounts, callback, text);
		}
		#endregion

		#region MonitorActionProgress
		public static void MonitorActionProgress(Action action, Func<float> progressFunction, Action callback = null, string text = "")
		{
			var dialog = new ProgressDialog(action, progressFunction, callback, text);
			Cursor.Current = Cursors.WaitCursor;
			// Show returns at once, and the action only starts in OnLoad.
			dialog.Show();
		}
		#endregion
		#endregion

		#region Constructor
		public ProgressDialog(Action action, Func<float> progressFunction, Action callback, string message = "")
		{
			InitializeComponent();
			messageLabel.Text = message;
			// Terminate and the callback run whether the action returns or throws. The callback
			// runs on the worker thread, possibly before the queued disposal has happened.
			Action = () =>
			{
				try
				{
					action();
				}
				finally
				{
					Terminate();
					callback?.Invoke();
				}
			};
			this.progressFunction = progressFunction;
			ShowInTaskbar = false;
		}
		#endregion

		#region Overrides
		private bool loaded = false;
		protected override void OnLoad(EventArgs e)
		{
			// Guards against starting the worker task twice.
			if (loaded)
				return;
			loaded = true;
			progressBar.Value = 0;
			progressTimer.Start();
			Task.Run(Action);
			base.OnLoad(e);
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ClassStyle |= CP_NOCLOSE_BUTTON;
				return cp;
			}
		}
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
		}
		#endregion

		#region Additional Methods
		public void Terminate()
		{
			// Terminate is called from the worker task, so the bar update and disposal are
			// marshalled onto the UI thread.
			BeginInvoke(() =>
			{
				progressBar.Value = progressBar.Maximum;
				progressBar.Value = progressBar.Maximum - 1;
				Thread.Sleep(200);
				// Dispose, not Close: Mono ignores Close on a form while another modal form (the
				// connect dialog) is active, which left this window open.
				Dispose();
			});
		}
		#endregion

		#region Events
		private void OnProgressTimerTick(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			// Against the designer's Maximum of 10000, a progress of 0.25 becomes 2500. Values
			// above Maximum are clamped on the next line.
			progressValue = (uint)(progressFunction.Invoke() * progressBar.Maximum);
			progressBar.Value = progressValue > progressBar.Maximum ? progressBar.Maximum : (int)progressValue;
		}
		#endregion
	}
}
