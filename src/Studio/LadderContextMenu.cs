/*
 * Right-click menu for ladder programs in the project explorer, offering View (Ladder Editor,
 * Cross Reference), Rename, Copy, Delete and Compile. Rename acts on the selected explorer node
 * itself; the other handlers read that node's Tag as a ladder program and return quietly when
 * there is none. Copy and Delete change the project held by this menu and flag the file as needing
 * a save. Subclasses reach the items through protected properties and can append one platform
 * category at the end.
 */
using MelsaVio.Ladder;
using System;
using System.Windows.Forms;
using LadderObj = MelsaVio.Ladder.LadderProgram;

namespace MelsaVio {
    public class LadderContextMenu : ContextMenuStrip {
        private ToolStripMenuItem menuCategoryView;
        private ToolStripMenuItem menuCategoryPlatform;
        private ToolStripMenuItem menuItemCopy;
        private ToolStripMenuItem menuItemDelete;
        private ToolStripMenuItem menuItemRename;
        private ToolStripMenuItem menuItemCompile;
        private ToolStripMenuItem menuItemCrossReference;
        private ToolStripMenuItem menuItemLadderEditor;

        protected ToolStripMenuItem MenuCategoryView {
            get { return menuCategoryView; }
        }

        /// <summary>
        /// Calling set will remove old MenuCategoryPlatform and associated separator,
        /// Then insert a separator and set the new ToolStripMenuItem
        /// </summary>
        protected ToolStripMenuItem MenuCategoryPlatform {
            get { return menuCategoryPlatform; }
            set {
                if (menuCategoryPlatform != null) {
                    // Relies on this setter having placed a separator directly before the old
                    // item; e.g. an item at index 9 drops the separator at index 8. Removing the
                    // separator first is harmless because the next Remove finds the item by
                    // reference, not index.
                    Items.RemoveAt(Items.IndexOf(menuCategoryPlatform) - 1); //separator
                    Items.Remove(menuCategoryPlatform);
                }

                if (value != null) {
                    // The new category is always appended last, after a fresh separator, so the
                    // pair stays adjacent for the next replacement to remove.
                    Items.Add(new ToolStripSeparator());
                    Items.Add(value);
                }

                menuCategoryPlatform = value;
            }
        }

        protected ToolStripMenuItem MenuItemCopy {
            get { return menuItemCopy; }
        }

        protected ToolStripMenuItem MenuItemDelete {
            get { return menuItemDelete; }
        }

        protected ToolStripMenuItem MenuItemRename {
            get { return menuItemRename; }
        }

        protected ToolStripMenuItem MenuItemCompile {
            get { return menuItemCompile; }
        }

        protected ToolStripMenuItem MenuItemCrossReference {
            get { return menuItemCrossReference; }
        }

        protected ToolStripMenuItem MenuItemLadderEditor {
            get { return menuItemLadderEditor; }
        }

        private Project project;

        public LadderContextMenu() {
            // Falls back to a newly created project when none is active; the overload taking a
            // project runs this first and then overwrites the field.
            project = FileManager.ActiveProject ?? Project.Create();

            menuCategoryView = new ToolStripMenuItem("View");
            Items.Add(menuCategoryView);

            menuItemLadderEditor = new ToolStripMenuItem("Ladder Editor");
            menuItemLadderEditor.Click += OnLadderEditorClicked;
            menuCategoryView.DropDownItems.Add(menuItemLadderEditor);

            menuItemCrossReference = new ToolStripMenuItem("Cross Reference");
            menuItemCrossReference.Click += OnCrossReferenceClicked;
            menuCategoryView.DropDownItems.Add(menuItemCrossReference);
            
            Items.Add(new ToolStripSeparator());

            menuItemRename = new ToolStripMenuItem("Rename");
            menuItemRename.Click += OnRenameClicked;
            Items.Add(menuItemRename);

            menuItemCopy = new ToolStripMenuItem("Copy");
            menuItemCopy.Click += OnCopyClicked;
            Items.Add(menuItemCopy);

            menuItemDelete = new ToolStripMenuItem("Delete");
            menuItemDelete.Click += OnDeleteClicked;
            Items.Add(menuItemDelete);

            Items.Add(new ToolStripSeparator());

            menuItemCompile = new ToolStripMenuItem("Compile");
            menuItemCompile.Click += OnCompileClicked;
            Items.Add(menuItemCompile);
        }

        /// <summary>
        /// Chaining to this() builds and wires every menu item before the given project replaces
        /// the default one.
        /// </summary>
        public LadderContextMenu(Project project) : this() {
            this.project = project;
        }

        /// <summary>
        /// Yields null both when the selection is not an ExplorerNode and when its Tag is not a
        /// ladder program; every caller treats null as "do nothing".
        /// </summary>
        protected LadderObj GetSelectedLadderProgram() {
            ExplorerNode node = ProjectExplorer.Instance.SelectedNode as ExplorerNode;
            if (node == null) {
                return null;
            }

            return node.Tag as LadderObj;
        }

        /// <summary>
        /// Compile is enabled only while a ladder program is selected.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e) {
            // Re-evaluated on each visibility change, so the state matches the selection at the
            // moment the menu opens.
            menuItemCompile.Enabled = GetSelectedLadderProgram() != null;
        }

        private void OnRenameClicked(object sender, EventArgs e) {
            // Unlike the other handlers, this does not require a ladder program: any ExplorerNode
            // can enter in-place label editing.
            ExplorerNode node = ProjectExplorer.Instance.SelectedNode as ExplorerNode;
            if (node == null) {
                return;
            }

            node.BeginEdit();
        }

        private void OnCopyClicked(object sender, EventArgs e) {
            LadderObj program = GetSelectedLadderProgram();
            if (program == null) {
                return;
            }

            // The copy goes into the project's ladder library, and no confirmation is asked.
            project.LadderLibrary.DuplicateLadder(project, program);
            FileManager.SaveRequired = true;
        }

        private void OnDeleteClicked(object sender, EventArgs e) {
            LadderObj program = GetSelectedLadderProgram();
            if (program == null) {
                return;
            }

            // The notification's return value is cast to DialogResult; only Yes proceeds, so
            // closing or refusing the prompt leaves the program in place.
            DialogResult result = (DialogResult)IDE.NotifyUser(NotifyType.REQUEST_MISC, "Permanently delete " + program.Name + "?");
            if (result != DialogResult.Yes) {
                return;
            }

            project.LadderLibrary.RemoveLadder(program);
            FileManager.SaveRequired = true;
        }

        private void OnCrossReferenceClicked(object sender, EventArgs e) {
            LadderObj program = GetSelectedLadderProgram();
            if (program == null) {
                return;
            }

            // The returned window is not kept by the menu.
            CrossRefWindow.GetCrossRefWindow(program, true);
        }

        private void OnLadderEditorClicked(object sender, EventArgs e) {
            LadderObj program = GetSelectedLadderProgram();
            if (program == null) {
                return;
            }

            LadderView.GetLadderEditor(project, program, true);
        }

        private void OnCompileClicked(object sender, EventArgs e) {
            LadderObj program = GetSelectedLadderProgram();
            if (program == null) {
                return;
            }

            // A never-saved project must be saved before compiling; if there is no main form or
            // the save reports failure, compilation is skipped.
            if (FileManager.IsNewProject) {
                bool saveComplete = MainForm.Instance?.SaveProject(false) ?? false;
                if (!saveComplete) {
                    return;
                }
            }

            // The selected program only gates this step; the whole project is passed to the
            // compiler.
            Compiler.Instance.CompileLadders(project);
        }
    }
}
