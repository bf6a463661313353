/*
 * Lists which file types and indices the contacts of ladder programs address, in a dockable window
 * that shows one row per file type and one row per operand reference. Reload fills the program
 * picker and resets the file-type filter, then SearchReferences scans the selected program, or
 * every program when none is selected. The scan parses each contact operand and records indices in
 * fileUsageTable and locators in contactUsageTable, then fills both list views from them. A single
 * window is kept in a static field: the constructor sets it, OnClosed clears it and
 * GetCrossRefWindow reuses it. Changing either combo box re-runs the scan.
 */
using WeifenLuo.WinFormsUI.Docking;
using MelsaVio.Ladder;
namespace MelsaVio
{
    public partial class CrossRefWindow : DockContent
    {
        private readonly Size CELL_SIZE = new(25, 25);

        /// <summary>
        /// Set by the constructor and cleared in OnClosed, so while a window is open any second
        /// construction throws.
        /// </summary>
        static CrossRefWindow instance;
        public static CrossRefWindow Instance => instance;

        /// <summary>
        /// Null means every ladder in the active project is scanned.
        /// </summary>
        LadderProgram selectedLadderProgram = null;
        /// <summary>
        /// For each file type, the distinct indices used, kept in ascending order by
        /// AddUsageReference.
        /// </summary>
        Dictionary<FileType, List<uint>> fileUsageTable = new();
        /// <summary>
        /// Keyed by the file type's ToString() text, with one locator for each distinct operand
        /// address of each contact.
        /// </summary>
        Dictionary<string, List<DebugLocator>> contactUsageTable = new();
        /// <summary>
        /// Makes every OnLoad after the first return at once, so the scan and the float pane resize
        /// happen only once.
        /// </summary>
        bool loaded = false;

        /// <summary>
        /// Empty means no filter; otherwise it is compared case-insensitively with
        /// FileType.ToString().
        /// </summary>
        string selectedFilter = "";

        public LadderProgram SelectedLadderProgram => selectedLadderProgram;
        public string FileTypeFilter => selectedFilter;

        /// <summary>
        /// Returns null when no project is open. An open window is reused; otherwise a new one is
        /// constructed.
        /// </summary>
        public static CrossRefWindow GetCrossRefWindow(LadderProgram ladderProgram, bool displayInEnvironment = false)
        {
            // A null return means no project is open, and no window is created.
            if (FileManager.ActiveProject is null) return null;

            CrossRefWindow crossRefWindow = null;

            // A reused window keeps its own program selection; ladderProgram only applies when a
            // new window is built.
            if (Instance is not null)
            {
                crossRefWindow = Instance;
            }
            else
            {
                crossRefWindow = new CrossRefWindow(ladderProgram);
            }

            if (crossRefWindow is not null && displayInEnvironment)
            {
                // A window not yet attached to a dock panel is shown floating in the main form's
                // panel when one exists; otherwise it is simply shown.
                if (crossRefWindow.DockPanel is null && MainForm.Instance?.dockPanel is not null)
                    crossRefWindow.Show(MainForm.Instance.dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.Float);
                else
                    crossRefWindow.Show();
            }

            return crossRefWindow;
        }

        public CrossRefWindow(LadderProgram ladderProgram = null, string fileTypeFilter = "")
        {
            InitializeComponent();
            Icon = Properties.Resources.crossref1;

            // The check runs after InitializeComponent, so a rejected second window has already
            // built its controls.
            if (instance is not null) throw new Exception("Only one cross ref window can be opened");

            instance = this;
            selectedLadderProgram = ladderProgram;
            fileTypeCombobox.Text = fileTypeFilter;
        }

        protected override void OnLoad(EventArgs e)
        {
            if (loaded)
            {
                return;
            }

            loaded = true;
            if (FloatPane!=null)
                FloatPane.Size = new Size(400, 500);
            Reload();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }

        public void Reload()
        {
            ladderProgramCombobox.Items.Clear();
            rungReferenceListView.Items.Clear();
            fileUsageListView.Items.Clear();

            if (FileManager.ActiveProject is null)
            {
                return;
            }

            // Index 0 is a plain string, so reading SelectedItem as a LadderProgram gives null for
            // it, which means "all sources".
            ladderProgramCombobox.Items.Add("[All Sources]");
            ladderProgramCombobox.Items.AddRange(FileManager.ActiveProject.LadderLibrary.Ladders.ToArray());

            fileTypeCombobox.Items.Clear();
            fileTypeCombobox.Items.Add("ALL");
            fileTypeCombobox.Text = "ALL";

            // Keeps the earlier program if it is still in the project; otherwise falls back to all
            // sources.
            if (selectedLadderProgram is not null && ladderProgramCombobox.Items.Contains(selectedLadderProgram))
                ladderProgramCombobox.SelectedItem = selectedLadderProgram;
            else
                ladderProgramCombobox.SelectedIndex = 0;

            // Clears the filter to match the "ALL" text just set, so the scan below covers every
            // file type.
            selectedFilter = "";

            SearchReferences();

        }

        protected override void OnClosed(EventArgs e)
        {
            instance = null;
        }

        public void SearchReferences()
        {
            if(FileManager.ActiveProject is null)
                return;

            fileUsageTable.Clear();
            contactUsageTable.Clear();
            rungReferenceListView.Items.Clear();
            fileUsageListView.Items.Clear();

            List<LadderProgram> allLadders = new List<LadderProgram>();

            if (selectedLadderProgram is null)
                allLadders.AddRange(FileManager.ActiveProject.LadderLibrary.Ladders);
            else
                allLadders.Add(selectedLadderProgram);

            HashSet<string> tags = new();

            foreach (LadderProgram ladderProgram in allLadders)
            {
                foreach (Rung rung in ladderProgram.Rungs)
                {
                    foreach (Contact contact in rung.Contacts)
                    {
                        // Short contacts carry no operands to index.
                        if (contact.ContactType == ContactType.Short || contact.ContactType == ContactType.ShortOutput)
                            continue;

                        HashSet<AddressSource> validSources;

                        // A contact type with no AddressSources entry has no operand roles, so it
                        // is skipped.
                        if (!Contact.AddressSources.TryGetValue(contact.ContactType, out validSources))
                            continue;

                        // Reset for each contact, so an address used by two operands of one
                        // contact is listed once, but the same address in other contacts is listed
                        // again.
                        tags.Clear();

                        contact.UpdateAddresses(ladderProgram);

                        // Pairs each raw operand with its role, so roles the contact type does not
                        // use are dropped by the validSources check.
                        foreach (var sources in new (AddressSource AddressSource, string Text)[]
                        {
                            new (AddressSource.Source1, contact.RawSource1),
                            new (AddressSource.Source2, contact.RawSource2),
                            new (AddressSource.Destination, contact.RawDestination)
                        })
                        {
                            string address = sources.Text;

                            if (string.IsNullOrEmpty(address) || tags.Contains(address)) continue;

                            if (!validSources.Contains(sources.AddressSource)) continue;

                            // Parsed the way the contact parses it, so a constant operand is
                            // not taken for an address.
                            if (!LadderSymbol.TryParse(address, ladderProgram.TagDB, out var symbol, out _) || symbol is not LogicalAddress logicalAddress) continue;

                            var fileType = logicalAddress.Type;
                            var fileIndex = logicalAddress.Index;

                            // With a filter such as "x", only operands whose file type text equals
                            // it, ignoring case, are kept.
                            if (!string.IsNullOrEmpty(selectedFilter) && string.Compare(fileType.ToString(), selectedFilter, true) != 0) continue;

                            // Recorded only after the filter passes, so a skipped operand does not
                            // hide a later duplicate.
                            tags.Add(address);

                            AddUsageReference(fileType, fileIndex);

                            if (!contactUsageTable.ContainsKey(fileType.ToString()))
                                contactUsageTable.Add(fileType.ToString(), new List<DebugLocator>());

                            contactUsageTable[fileType.ToString()].Add(new DebugLocator(Compiler.INFO(address), new DebugLocation(ladderProgram, rung, contact)));
                        }
                    }
                }
            }

            foreach (var usageEntry in fileUsageTable)
            {
                if (usageEntry.Value.Count == 0)
                    continue;

                string fileList = "";

                // Joins the sorted indices, so indices 3, 7 and 12 become "3, 7, 12".
                for (int i = 0; i < usageEntry.Value.Count; i++)
                    fileList += $"{usageEntry.Value[i]}{(i < usageEntry.Value.Count - 1 ? ", " : "")}";

                var usageItem = new ListViewItem(new[] { usageEntry.Key.ToString(), fileList });
                fileUsageListView.Items.Add(usageItem);
            }

            foreach (var refEntry in contactUsageTable)
            {
                foreach(var debugLocator in refEntry.Value)
                {
                    if (debugLocator.Contact is not null)
                    {
                        string comment = debugLocator.Contact.Comment;

                        var refItem = new ListViewItem(new[] { debugLocator.Description, comment, debugLocator.ProgramLocation, debugLocator.Ladder?.Name??"" }) { Tag = debugLocator };
                        rungReferenceListView.Items.Add(refItem);
                    }
                }
            }

            // Sorts rows ascending by their first column, the address description, across all file
            // types.
            rungReferenceListView.Sort();
        }

        private void AddUsageReference(FileType fileType, uint fileIndex)
        {
            // Adds each newly found file type as a filter option, so the options grow with what
            // the scans find.
            if (!fileTypeCombobox.Items.Contains(fileType))
                fileTypeCombobox.Items.Add(fileType);

            if (!fileUsageTable.ContainsKey(fileType))
            {
                fileUsageTable.Add(fileType, new List<uint>());
                fileUsageTable[fileType].Add(fileIndex);
            }
            else
            {
                // The Contains check rules out duplicates, so the <= test below only matches a
                // larger entry. For example, with [2, 5, 9] and index 6, it is inserted before 9;
                // index 12 matches nothing and is appended.
                if (!fileUsageTable[fileType].Contains(fileIndex))
                {
                    for (int i = 0; i < fileUsageTable[fileType].Count; i++)
                    {
                        if(fileIndex <= fileUsageTable[fileType][i])
                        {
                            fileUsageTable[fileType].Insert(i, fileIndex);
                            return;
                        }
                    }

                    fileUsageTable[fileType].Add(fileIndex);
                }
            }
        }

        private void OnRungReferenceDoubleClick(object sender, MouseEventArgs e)
        {
            // Acts only when exactly one row is selected and that row carries a DebugLocator.
            if (rungReferenceListView.SelectedItems == null || rungReferenceListView.SelectedItems.Count != 1)
                return;

            if (!(rungReferenceListView.SelectedItems[0].Tag is DebugLocator debugLocator))
                return;

            Project project = FileManager.ActiveProject;

            if (project is null)
                return;

            // Hands the locator to the ladder view, which finds the referenced rung and contact.
            LadderView.LocateErrorSource(project, debugLocator);
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // Refresh rebuilds everything, including the program list and the file-type options,
            // and clears the filter.
            Reload();
        }

        private void OnSelectedFileTypeChanged(object sender, EventArgs e)
        {
            // Wired to both SelectedIndexChanged and TextUpdate; "ALL" is mapped to the empty
            // filter.
            string text = fileTypeCombobox.Text;

            if(text == "ALL")
                text = "";

            // Rescans only when the filter changes, ignoring case, so firing both events for one
            // choice scans once.
            if(string.Compare(selectedFilter, text, true) != 0)
            {
                selectedFilter = text;
                SearchReferences();
            }
        }

        private void OnSelectedLadderProgramChanged(object sender, EventArgs e)
        {
            // This local shadows the field of the same name, so the field is reached through this
            // below.
            LadderProgram selectedLadderProgram = ladderProgramCombobox.SelectedItem as LadderProgram;

            // Only an item that differs from the current one triggers a rescan. "[All Sources]" is
            // not a LadderProgram, so it gives null, which scans every ladder.
            if (selectedLadderProgram != this.selectedLadderProgram)
            {
                this.selectedLadderProgram = selectedLadderProgram;
                SearchReferences();
            }
        }
    }
}
