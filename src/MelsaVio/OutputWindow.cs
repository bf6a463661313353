/*
 * A dockable output pane that lists debug messages one row per line, keeping at most 200 rows, and
 * can slide itself into view with Display. Write and WriteLine marshal onto the UI thread, colour
 * error rows red and restart Counter, a countdown of timer ticks. The timer also restarts the
 * countdown while the mouse is over the pane. When the countdown reaches zero, focus moves to the
 * main form's first control unless LockOpen is set.
 */
using System.Diagnostics;
using WeifenLuo.WinFormsUI.Docking;

namespace MelsaVio
{
	
	public partial class OutputWindow : ToolWindow, IDebuggerDisplay
	{
		#region Properties and Fields
		/// <summary>
		/// -1 means no countdown is running. At the default 100 ms timer interval, a value of 10 is
		/// about one second.
		/// </summary>
		public int Counter { get; set; } = -1;
		private static OutputWindow? instance;
		/// <summary>
		/// The constructor also assigns instance, so whichever window was built last is the one
		/// returned here.
		/// </summary>
		public static OutputWindow Instance => instance ??= new();
		private bool lockOpen = false;
		public bool LockOpen
		{
			get => lockOpen;
			set
			{
				// Releasing the lock restarts the countdown, so focus is not pulled away on the
				// very next tick.
				if (lockOpen && !value)
					Counter = 10;
				lockOpen = value;
			}
		}
		#endregion

		public OutputWindow()
		{
			InitializeComponent();
			categoryColumn.Width = 50;
			// With the designer's 255-pixel client width, this gives 255 - 50 - 25 = 180.
			descriptionColumn.Width = ClientSize.Width - categoryColumn.Width - 25;
			instance = this;
			Debugger.outputWindow = this;
		}
		private bool loaded = false;
		protected override void OnLoad(EventArgs e)
		{
			if (loaded)
				return;
			loaded = true;
			UIUtility.SetDoubleBuffered(outputListView, true);
		}
		protected override void OnSizeChanged(EventArgs e)
		{
			// This can run before InitializeComponent has created the list view.
			if (outputListView == null)
				return;

			outputListView.Location = Point.Empty;
			outputListView.Size = ClientSize;
			descriptionColumn.Width = ClientSize.Width - categoryColumn.Width - 25;
		}
		public void Display()
		{
			// An empty list is never brought into view.
			if (outputListView.Items == null || outputListView.Items.Count == 0)
				return;
			UIExtension.SafeInvoke(this, 
				() =>
				{
					if (!Visible || DockPanel is null)
					{
						Show(MainForm.Instance?.dockPanel);
						Focus();
						Select();
					}
					// When the pane sits in an auto-hide state, making it the active auto-hide
					// content slides it out.
					if (DockPanel is not null && DockPanel.ActiveAutoHideContent != this)
					{
						if (DockState == DockState.DockLeftAutoHide || DockState == DockState.DockBottomAutoHide || DockState == DockState.DockTopAutoHide || DockState == DockState.DockRightAutoHide)
							DockPanel.ActiveAutoHideContent = this;
					}
				}
			);
		}
		public void WriteLine(DebugMessage debugMessage)
		{
			Write(debugMessage);
		}
		public void WriteError(DebugLocator locator)
		{
			Write(locator.Message);
		}

		public void Write(DebugMessage debugMessage)
		{
			// Messages that arrive before the window handle exists are dropped.
			if (!IsHandleCreated)
				return;
			try
			{
				UIExtension.SafeInvoke(this, () =>
				{
					var messages = debugMessage.MessageString.Split('\n');

					// A message "a\nb" of type ERROR becomes two red rows, ("ERROR", "a") and ("",
					// "b").
					var (category, color) = debugMessage.Type switch
					{
						MessageType.ERROR   => ("ERROR", System.Drawing.Color.Red),
						MessageType.WARNING => ("WARNING", System.Drawing.Color.Black),
						MessageType.INFO    => ("INFO", System.Drawing.Color.Black),
						_                   => ("", System.Drawing.Color.Black)
					};
					var firstMessage = true;
					foreach (var message in messages)
					{
						// Remove the oldest message once 200 are in the list.
						if (outputListView.Items.Count >= 200)
							outputListView.Items.RemoveAt(0);
						// Tag keeps the bare line text without its category, and the Copy command
						// reads it from there.
						var item = new ListViewItem([firstMessage ? category : "", message]) { Tag = message, ForeColor = color };
						outputListView.Items.Add(item);

						if (outputListView.Columns[0].Width != 75)
							outputListView.Columns[0].Width = 75;

						firstMessage = false;
					}

					outputListView.EnsureVisible(outputListView.Items.Count - 1);
					Select();
					Focus();
				});
			}
			catch (InvalidOperationException) { }
			// This runs even when the invoke threw InvalidOperationException.
			Counter = 10;
		}
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
		}
		public void Clear()
		{
			if (outputListView.Items.Count == 0)
				return;
			outputListView.Items.Clear();
		}
		public void clearToolStripMenuItem_Click(object? sender, EventArgs e)
		{
			outputListView.Items.Clear();
		}

		private void copyToolStripMenuItem_Click(object? sender, EventArgs e)
		{
			if (outputListView.SelectedItems == null || outputListView.SelectedItems.Count == 0)
				return;
			var text = "";
			foreach (ListViewItem item in outputListView.SelectedItems)
				text += item.Tag?.ToString() + Environment.NewLine;
			Clipboard.SetText(text);
		}

		private void contextMenuStrip_Opening(object? sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void timer1_Tick(object? sender, EventArgs e)
		{
			if (ClientRectangle.Contains(PointToClient(Control.MousePosition)))
				Counter = 10;
			if (lockOpen)
			{
				Select();
				Focus();
			}
			// Counter only reaches 0 once per countdown, because the decrement below stops at -1.
			if (Visible && Counter == 0 && !lockOpen)
			{
				UIExtension.SafeInvoke(this, () => MainForm.Instance?.Controls[0].Select());
			}
			if (Counter >= 0)
				Counter--;
		}
	}
}
