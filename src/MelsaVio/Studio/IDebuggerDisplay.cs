/*
 * Sink for debugger text, located errors and clearing the display.
 */
namespace MelsaVio.Studio
{
    public interface IDebuggerDisplay
    {
        void Write(string text);
        void WriteLine(string text);
        void WriteError(DebugLocator locator);
        void Clear();
    }
}
