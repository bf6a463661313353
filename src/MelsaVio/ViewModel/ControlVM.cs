using System.Runtime.CompilerServices;

namespace MelsaVio.ViewModel
{
    /// <summary>
    /// UserControl that reports its own property changes, so Windows Forms bindings to its
    /// properties update in both directions.
    /// </summary>
    public class ControlVM : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void Raise([CallerMemberName] string? name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
