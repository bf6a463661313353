using System.Runtime.CompilerServices;

namespace MelsaVio.ViewModel
{
    /// <summary>
    /// Base of the view models: reports property changes to bindings and listeners.
    /// </summary>
    public abstract class BaseVM : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Called from a property setter, the name defaults to that property.
        /// </summary>
        protected void Raise([CallerMemberName] string? name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Drops every listener, so a disposed view model no longer notifies anyone.
        /// </summary>
        public virtual void Dispose()
        {
            PropertyChanged = null;
        }
    }

    /// <summary>
    /// View model that knows its own concrete type T and owns the bindings it holds to other view
    /// models.
    /// </summary>
    public abstract class BaseVM<T> : BaseVM where T : BaseVM<T>
    {
        /// <summary>
        /// The view model itself, typed as T.
        /// </summary>
        protected abstract T Derived { get; }

        private PropertyBindingList bindings = new();

        /// <summary>
        /// Bindings to other view models' properties. Assigning a new list disposes the old one,
        /// which unhooks its handlers.
        /// </summary>
        public PropertyBindingList Bindings
        {
            get => bindings;
            set
            {
                if (bindings != value)
                {
                    bindings.Dispose();
                }
                bindings = value;
            }
        }

        public override void Dispose()
        {
            bindings.Dispose();
            base.Dispose();
        }
    }
}
