namespace MelsaVio
{
    /// <summary>
    /// Application-wide message filter that remembers which keys are held down, so code can ask
    /// about a key (for example Ctrl while clicking) whichever control has focus. It only watches;
    /// every message goes on unchanged.
    /// </summary>
    public class KeyMessageFilter : IMessageFilter
    {
        const int WM_KEYDOWN = 0x0100;
        const int WM_KEYUP = 0x0101;
        const int WM_SYSKEYDOWN = 0x0104;
        const int WM_SYSKEYUP = 0x0105;
        const int WM_ACTIVATEAPP = 0x001C;

        readonly HashSet<Keys> pressedKeys = new();

        public bool PreFilterMessage(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_KEYDOWN:
                case WM_SYSKEYDOWN:
                    pressedKeys.Add(KeyOf(m));
                    break;
                case WM_KEYUP:
                case WM_SYSKEYUP:
                    pressedKeys.Remove(KeyOf(m));
                    break;
                case WM_ACTIVATEAPP:
                    // Keys released while another application had focus never send their key up.
                    pressedKeys.Clear();
                    break;
            }
            return false;
        }

        /// <summary>
        /// The modifier values Keys.Control, Keys.Shift and Keys.Alt are taken as their keys.
        /// </summary>
        public bool IsKeyPressed(Keys key)
        {
            key = key switch
            {
                Keys.Control => Keys.ControlKey,
                Keys.Shift => Keys.ShiftKey,
                Keys.Alt => Keys.Menu,
                _ => key & Keys.KeyCode,
            };
            return pressedKeys.Contains(key);
        }

        static Keys KeyOf(Message m)
        {
            var key = (Keys)(unchecked((int)(long)m.WParam)) & Keys.KeyCode;
            return key switch
            {
                Keys.LControlKey or Keys.RControlKey => Keys.ControlKey,
                Keys.LShiftKey or Keys.RShiftKey => Keys.ShiftKey,
                Keys.LMenu or Keys.RMenu => Keys.Menu,
                _ => key,
            };
        }
    }
}
