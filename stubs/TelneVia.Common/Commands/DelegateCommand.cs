// Stand-in for the maker's common WPF library (TelneVia.Common): commands that call delegates.
using System;
using System.Windows;
using System.Windows.Input;

namespace TelneVia.Common.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => canExecute?.Invoke(Cast(parameter)) ?? true;

        public void Execute(object parameter) => execute(Cast(parameter));

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Raises CanExecuteChanged on the application's dispatcher, for callers on other threads.
        /// </summary>
        public void RaiseCanExecuteChangedDispatched()
        {
            if (Application.Current?.Dispatcher is { } dispatcher)
                dispatcher.BeginInvoke(new Action(RaiseCanExecuteChanged));
            else
                RaiseCanExecuteChanged();
        }

        // A binding that has not resolved yet passes null.
        private static T Cast(object parameter) => parameter is T value ? value : default;
    }

    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action execute, Func<bool> canExecute = null)
            : base(_ => execute(), canExecute == null ? null : _ => canExecute())
        {
        }
    }
}
