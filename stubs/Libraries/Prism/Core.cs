// Stand-in for the rest of Prism.Core that the app uses: DelegateCommand (Prism.Commands),
// BindableBase (Prism.Mvvm), the event aggregator (Prism.Events) and the module catalogue types
// the app registers (Prism.Modularity).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;
using Prism.Ioc;

namespace Prism.Commands
{
    /// <summary>CanExecuteChanged is raised on the synchronization context the command was created on.</summary>
    public abstract class DelegateCommandBase : ICommand
    {
        readonly SynchronizationContext _context = SynchronizationContext.Current;

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            if (_context != null && _context != SynchronizationContext.Current)
                _context.Post(_ => CanExecuteChanged?.Invoke(this, EventArgs.Empty), null);
            else
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

        void ICommand.Execute(object parameter) => Execute(parameter);

        protected abstract bool CanExecute(object parameter);

        protected abstract void Execute(object parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        readonly Action _execute;
        readonly Func<bool> _canExecute;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecute = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute() => _execute();

        public bool CanExecute() => _canExecute();

        protected override void Execute(object parameter) => Execute();

        protected override bool CanExecute(object parameter) => CanExecute();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        readonly Action<T> _execute;
        readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecute = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute(T parameter) => _execute(parameter);

        public bool CanExecute(T parameter) => _canExecute(parameter);

        protected override void Execute(object parameter) => Execute(parameter == null ? default : (T)parameter);

        protected override bool CanExecute(object parameter) => CanExecute(parameter == null ? default : (T)parameter);
    }
}

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Sets the field and raises PropertyChanged when the value differs.</summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

namespace Prism.Events
{
    public interface IEventAggregator
    {
        /// <summary>The one instance of the event type held by this aggregator.</summary>
        TEventType GetEvent<TEventType>() where TEventType : new();
    }

    public class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, object> _events = new Dictionary<Type, object>();

        public TEventType GetEvent<TEventType>() where TEventType : new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                    _events[typeof(TEventType)] = existing = new TEventType();
                return (TEventType)existing;
            }
        }
    }
}

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
        void OnInitialized(IContainerProvider containerProvider);
    }

    /// <summary>The module types to load; the app adds none.</summary>
    public interface IModuleCatalog
    {
        IReadOnlyList<Type> Modules { get; }
        IModuleCatalog AddModule(Type moduleType);
    }

    public class ModuleCatalog : IModuleCatalog
    {
        readonly List<Type> _modules = new List<Type>();

        public IReadOnlyList<Type> Modules => _modules;

        public IModuleCatalog AddModule(Type moduleType)
        {
            _modules.Add(moduleType);
            return this;
        }
    }

    public interface IModuleInitializer
    {
        void Initialize(Type moduleType);
    }

    /// <summary>Creates a module and lets it register its types and initialise.</summary>
    public class ModuleInitializer : IModuleInitializer
    {
        readonly IContainerExtension _container;

        public ModuleInitializer(IContainerExtension container)
        {
            _container = container;
        }

        public void Initialize(Type moduleType)
        {
            var module = (IModule)Activator.CreateInstance(moduleType);
            module.RegisterTypes(_container);
            module.OnInitialized(_container);
        }
    }

    public interface IModuleManager
    {
        /// <summary>Initialises every module of the catalogue.</summary>
        void Run();
    }

    public class ModuleManager : IModuleManager
    {
        readonly IModuleInitializer _initializer;
        readonly IModuleCatalog _catalog;

        public ModuleManager(IModuleInitializer initializer, IModuleCatalog catalog)
        {
            _initializer = initializer;
            _catalog = catalog;
        }

        public void Run()
        {
            foreach (var module in _catalog.Modules) _initializer.Initialize(module);
        }
    }
}
