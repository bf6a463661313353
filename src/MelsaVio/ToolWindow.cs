using WeifenLuo.WinFormsUI.Docking;

namespace MelsaVio
{
    /// <summary>
    /// Base of the dockable tool windows (project explorer, toolbox, output, debug).
    /// </summary>
    public class ToolWindow : DockContent
    {
    }
}
