// Stand-in for the rest of Prism.Core that the app uses: DelegateCommand (Prism.Commands),
// BindableBase (Prism.Mvvm), and the event aggregator (Prism.Events) and module catalogue types
// (Prism.Modularity) that the app only registers, so they are empty.
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;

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
    /// <summary>PropertyChanged is there for bindings; nothing in the app raises it.</summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
    }
}

namespace Prism.Events
{
    /// <summary>Registered but never asked for an event.</summary>
    public interface IEventAggregator
    {
    }

    public class EventAggregator : IEventAggregator
    {
    }
}

namespace Prism.Modularity
{
    /// <summary>The module catalogue types, registered but never used: the app has no modules.</summary>
    public interface IModuleCatalog
    {
    }

    public class ModuleCatalog : IModuleCatalog
    {
    }

    public interface IModuleInitializer
    {
    }

    public class ModuleInitializer : IModuleInitializer
    {
    }

    public interface IModuleManager
    {
    }

    public class ModuleManager : IModuleManager
    {
    }
}
