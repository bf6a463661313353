using System.Collections;

namespace MelsaVio.ViewModel
{
    /// <summary>
    /// Callbacks on property changes of other objects. Each Add subscribes to the source's
    /// PropertyChanged; Clear and Dispose unsubscribe them all. Supports collection initializers:
    /// new() { { source, nameof(Property), callback } }.
    /// </summary>
    public class PropertyBindingList : IEnumerable<PropertyBindingList.PropertyBinding>, IDisposable
    {
        /// <summary>
        /// One subscription. Dispose unhooks it from the source.
        /// </summary>
        public sealed class PropertyBinding : IDisposable
        {
            private readonly INotifyPropertyChanged source;
            private readonly PropertyChangedEventHandler handler;

            public object Source => source;
            public string Property { get; }

            internal PropertyBinding(INotifyPropertyChanged source, string property, PropertyChangedEventHandler handler)
            {
                this.source = source;
                this.handler = handler;
                Property = property;
                source.PropertyChanged += handler;
            }

            public void Dispose()
            {
                source.PropertyChanged -= handler;
            }
        }

        private readonly List<PropertyBinding> bindings = new();

        /// <summary>
        /// Calls onChanged with the source each time the source raises PropertyChanged for the
        /// property (or for all properties, an empty name). It is not called on adding.
        /// </summary>
        public void Add<T>(T source, string property, Action<T> onChanged) where T : INotifyPropertyChanged
        {
            bindings.Add(new PropertyBinding(source, property, (sender, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == property)
                {
                    onChanged(source);
                }
            }));
        }

        public void Clear()
        {
            foreach (var binding in bindings)
            {
                binding.Dispose();
            }
            bindings.Clear();
        }

        public void Dispose()
        {
            Clear();
        }

        public IEnumerator<PropertyBinding> GetEnumerator() => bindings.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
