// Stand-in for ReactiveMarbles.Mvvm (not served): RxObject, the INotifyPropertyChanged base of the
// app's view models (ReactiveUI's WhenAnyValue observes it through INotifyPropertyChanged), with
// RaiseAndSetIfChanged, RaisePropertyChanged and DelayChangeNotifications. The app imports it both
// from ReactiveMarbles.Core (older releases) and ReactiveMarbles.Mvvm (newer), some files both: so
// RxObject is declared once, in ReactiveMarbles.Core, and a project using it imports that namespace
// everywhere (a global using), which leaves no ambiguity. ReactiveMarbles.Mvvm holds nothing used.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ReactiveMarbles.Core
{
    /// <summary>An object that raises property change notifications.</summary>
    public interface IRxObject : INotifyPropertyChanged, INotifyPropertyChanging
    {
    }

    public class RxObject : IRxObject
    {
        private readonly object _gate = new();
        private readonly List<string> _delayed = new();
        private int _delayCount;

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Sets the field and raises Changing/Changed when the value differs (default equality);
        /// returns the new value.
        /// </summary>
        public TRet RaiseAndSetIfChanged<TRet>(ref TRet backingField, TRet newValue, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<TRet>.Default.Equals(backingField, newValue)) return newValue;

            RaisePropertyChanging(propertyName);
            backingField = newValue;
            RaisePropertyChanged(propertyName);
            return newValue;
        }

        public void RaisePropertyChanging([CallerMemberName] string propertyName = null) =>
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

        /// <summary>Raises PropertyChanged now, or at the end of the outermost delay.</summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            lock (_gate)
            {
                if (_delayCount > 0)
                {
                    if (!_delayed.Contains(propertyName)) _delayed.Add(propertyName);
                    return;
                }
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Holds PropertyChanged back until the returned handle (the outermost one, when nested) is
        /// disposed, then raises it once for each property changed meanwhile, in order.
        /// </summary>
        public IDisposable DelayChangeNotifications()
        {
            lock (_gate) _delayCount++;
            return new DelayHandle(this);
        }

        private void EndDelay()
        {
            string[] names;
            lock (_gate)
            {
                if (--_delayCount > 0) return;
                names = _delayed.ToArray();
                _delayed.Clear();
            }

            foreach (var name in names) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private sealed class DelayHandle : IDisposable
        {
            private RxObject _owner;

            public DelayHandle(RxObject owner) => _owner = owner;

            public void Dispose() => Interlocked.Exchange(ref _owner, null)?.EndDelay();
        }
    }
}

namespace ReactiveMarbles.Mvvm
{
    /// <summary>Keeps this imported namespace in existence; RxObject is in ReactiveMarbles.Core.</summary>
    internal static class NamespacePlaceholder
    {
    }
}
