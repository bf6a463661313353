/*
 * Context-menu kinds, with None at -1 and PLC_Control at 0xFF.
 */
using System.Windows.Forms;

namespace MelsaVio.Studio
{
    public enum ContextMenuType
    {
        None = -1,
        Contact,
        Branch,
        Rung,
        PLC_Control = 0xFF
    }

    public delegate void LadderViewEventHandler (LadderView ladderView);
}
