/*
 * Builds a scrolling form with one titled ListView per device profile in the slave library, plus a
 * button that exports every table to a single CSV file. Each Entry holds a table's model, view and
 * sort state, which both the column-click handler and the save handler use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using MelsaVio.Device;

namespace MelsaVio
{
	public partial class SlaveReport : Form
	{
		public class Entry
		{
			public string model;
			public ListView view;
			public int sortedColumn;
			public SortOrder order;
		}
		SlaveLibrary library;
		List<Entry> listViews = new List<Entry>();

		public SlaveReport(SlaveLibrary library)
		{
			InitializeComponent();
			// The profile list is refreshed before the library is stored, but the parameterless
			// constructor skips this step.
			library.UpdateProfileList();
			this.library = library;
		}


		public SlaveReport()
		{
			InitializeComponent();
			this.library = new SlaveLibrary();
		}

		bool loaded = false;

		protected override void OnLoad(EventArgs e)
		{
			// Without this guard, a second OnLoad would add every control again.
			if (loaded) return;
			this.loaded = true;


			SuspendLayout();
			this.AutoScroll = true;
			this.DoubleBuffered = true;

			Button save = new Button()
			{
				Text = "Save as CSV",
				Location = new System.Drawing.Point(10, 10),
				AutoSize = true
			};

			save.Click += (object sender, EventArgs arg) =>
			{
				string file = "";
				using (SaveFileDialog fileDlg = new SaveFileDialog())
				{
					fileDlg.Filter = "CSV(*.csv)|*.csv";
					if (fileDlg.ShowDialog() == DialogResult.Cancel)
						return;
					file = fileDlg.FileName;
				}
				var all = "";
				foreach (var x in listViews)
				{
					if (x.view == null)
						continue;
					// Each table is written as its model name on one line, then its CSV text and a
					// blank line.
					all += x.model + "\n";
					all += CSVHelper.ListViewToCSV(x.view, file, false) +"\n\n";
				}
				try
				{
					// A failed write is reported to the user rather than thrown.
					File.WriteAllText(file, all);
				}
				catch
				{
					IDE.NotifyUser(NotifyType.ERROR_MISC, "Failed to write file. Either invalid path, or cannot overwrite existing file.");
				}
			};

			this.Controls.Add(save);


			{
				IEnumerable<string> profiles = library.MappedECAT.Select(x => x.Profile);
				// Duplicate profiles are removed so each model gets exactly one table.
				var n = new HashSet<string>(profiles);
				var last = save.Bottom + 10;
				// One table per device model: its devices, their descriptions and the sections
				// mapped to them. A column click sorts the table by that column, and a second
				// click on the same column reverses the order.
				foreach (var model in n)
				{
					Label title = new Label() { Text = model, Location = new System.Drawing.Point(10, last), AutoSize = true };
					this.Controls.Add(title);
					ListView view = new ListView()
					{
						View = View.Details,
						FullRowSelect = true,
						GridLines = true,
						Location = new System.Drawing.Point(10, title.Bottom + 5),
						Width = this.ClientSize.Width - 20
					};
					view.Columns.Add("Address", 80);
					view.Columns.Add("Description", 250);
					// The sections column takes the width left after the 80 and 250 pixel columns,
					// minus another 10 pixels.
					view.Columns.Add("Sections", view.Width - 340);
					foreach (var slave in library.MappedECAT.Where(x => x.Profile == model))
					{
						view.Items.Add(new ListViewItem(new[] { slave.SlaveIndex.ToECATAddress(), slave.Description, string.Join(", ", slave.MappedSections.Select(x => x.Name)) }));
					}
					// The height allows 20 pixels per row plus two extra rows, so 3 devices give
					// 100 pixels.
					view.Height = (view.Items.Count + 2) * 20;
					Entry entry = new Entry() { model = model, view = view, sortedColumn = -1, order = SortOrder.None };
					view.ColumnClick += (object sender, ColumnClickEventArgs arg) =>
					{
						// Clicking the sorted column while it is ascending switches it to
						// descending, and any other click sorts ascending. Assigning the new
						// sorter re-sorts the items.
						entry.order = entry.sortedColumn == arg.Column && entry.order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
						entry.sortedColumn = arg.Column;
						view.ListViewItemSorter = new ListViewItemComparer(entry.sortedColumn, entry.order);
					};
					this.Controls.Add(view);
					listViews.Add(entry);
					last = view.Bottom + 10;
				}
				// The form height is capped at 800 pixels, and AutoScroll reaches the tables below
				// that.
				this.Height = Math.Min(800, last);
			}

			ResumeLayout();
		}
	}
}
