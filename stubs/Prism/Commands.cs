// Stand-in for Prism's DelegateCommand (Prism.Core package), which NuGet does not serve here.
using System;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        // CanExecuteChanged is raised on the thread that created the command (the UI thread for view models).
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler == null)
                return;
            if (_context != null && _context != SynchronizationContext.Current)
                _context.Post(_ => handler(this, EventArgs.Empty), null);
            else
                handler(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        protected abstract bool CanExecute(object parameter);

        protected abstract void Execute(object parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        protected override bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        protected override void Execute(object parameter)
        {
            _execute();
        }
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        protected override bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter == null ? default(T) : (T)parameter);
        }

        protected override void Execute(object parameter)
        {
            _execute(parameter == null ? default(T) : (T)parameter);
        }
    }
}
