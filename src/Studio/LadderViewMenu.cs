/*
 * Adds a top-level menu item whose only child is Compile; both are created disabled. Clicking
 * Compile does nothing without a project. A project that was never saved must first be saved
 * through the main form. Only then is the ladder compiler run on the view's project.
 */
using System.ComponentModel;

using MelsaVio.Ladder;

namespace MelsaVio
{
    public class LadderViewMenu : ToolStripMenuItem
    {
        private ToolStripMenuItem menuItemCompile = new ToolStripMenuItem();

        private LadderView ladderView;

        private System.ComponentModel.IContainer? components;

        public LadderViewMenu( LadderView ladderView )
        {
            Enabled = false;

            InitializeComponent();

            Text = "SmartASI";

            menuItemCompile.Text = "Compile";
            menuItemCompile.Click += new EventHandler(OnCompileClicked);
            DropDownItems.Add(menuItemCompile);
            menuItemCompile.Enabled = false;

            this.ladderView = ladderView;
        }

        private void OnCompileClicked(object? sender, EventArgs e)
        {
            if (ladderView.Project != null)
            {
                if (FileManager.IsNewProject)
                {
                    // `!= true` stops the compile both when there is no main form (null) and when
                    // SaveProject returns false.
                    if (MainForm.Instance?.SaveProject(false) != true)
                    {
                        return;
                    }
                }

                Ladder.Compiler.Instance.CompileLadders(ladderView.Project);
            }
        }

        /// <summary>
        /// components holds only the container made in InitializeComponent, and it is disposed
        /// before the base item.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
