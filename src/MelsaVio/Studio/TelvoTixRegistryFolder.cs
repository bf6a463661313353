/*
 * Three named folders, numbered 0 to 2 in order.
 */
using System.Windows.Forms;

namespace MelsaVio.Studio
{
    public enum TelvoTixRegistryFolder
    {
        Recent,
        Activation,
        RemoteIP
    }
}
