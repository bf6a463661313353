/*
 * Delegate for events whose only argument is a LadderView.
 */
namespace MelsaVio
{
    public delegate void LadderViewEventHandler(LadderView ladderView);
}
