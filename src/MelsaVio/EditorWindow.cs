using WeifenLuo.WinFormsUI.Docking;

namespace MelsaVio
{
    /// <summary>
    /// Base of the document windows that edit part of the project (ladder editor, conveyor
    /// layout). Save writes the window's edits back into the project model.
    /// </summary>
    public class EditorWindow : DockContent
    {
        private bool saveRequired;

        /// <summary>
        /// True while the window holds edits that are not in the project yet. Setting it marks the
        /// project as changed, and a pending change shows as a trailing '*' on the window text.
        /// </summary>
        public virtual bool SaveRequired
        {
            get => saveRequired;
            set
            {
                saveRequired = value;
                if (value)
                    FileManager.SaveRequired = true;

                this.SafeInvoke(() =>
                {
                    var text = Text.TrimEnd('*');
                    Text = value ? text + "*" : text;
                });
            }
        }

        /// <summary>
        /// A docked window is no top-level form, and under Mono it is never sent Activated: focus
        /// entering it stands for that.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            OnActivated(e);
        }

        /// <summary>
        /// Under Mono a dock pane with nothing active hands the focus to the window itself, and the
        /// main form keeps the window as its ActiveControl after it has left the pane; Form.WmClose
        /// then selects the gone window again and throws. The focus goes back to the dock panel
        /// while the window is still in the main form.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DockPanel?.FindForm()?.ActiveControl == this)
                DockPanel.Select();
            base.OnFormClosed(e);
        }

        public virtual void Save()
        {
            SaveRequired = false;
        }
    }
}
