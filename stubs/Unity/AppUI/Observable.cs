// Stand-in for Unity.AppUI.MVVM's observable objects, relay commands and the [ICommand] attribute.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Unity.AppUI.MVVM
{
    public partial class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e) => PropertyChanged?.Invoke(this, e);
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue)) return false;
            field = newValue;
            OnPropertyChanged(propertyName);
            return true;
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class ICommandAttribute : Attribute { }

    public partial class RelayCommand : System.Windows.Input.ICommand
    {
        readonly Action _execute;
        readonly Func<bool> _canExecute;
        /// <summary>
        /// Nothing in this stub's RelayCommand ever raises CanExecuteChanged, because it has no
        /// NotifyCanExecuteChanged method. The library's RelayCommand raises the event from that
        /// method.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute() => _canExecute?.Invoke() ?? true;
        public void Execute() { if (CanExecute()) _execute(); }
        bool System.Windows.Input.ICommand.CanExecute(object parameter) => CanExecute();
        void System.Windows.Input.ICommand.Execute(object parameter) => Execute();
    }

    public partial class RelayCommand<T> : System.Windows.Input.ICommand
    {
        readonly Action<T> _execute;
        readonly Predicate<T> _canExecute;
        public event EventHandler CanExecuteChanged;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => _canExecute?.Invoke(parameter) ?? true;
        public void Execute(T parameter) { if (CanExecute(parameter)) _execute(parameter); }
        bool System.Windows.Input.ICommand.CanExecute(object parameter) => CanExecute(Cast(parameter));
        void System.Windows.Input.ICommand.Execute(object parameter) => Execute(Cast(parameter));
        static T Cast(object parameter) => parameter is null ? default : (T)parameter;
    }

    // Runs the task at once; the task is kept (ExecutionTask) and a fault is logged when it completes.
    public partial class AsyncRelayCommand : System.Windows.Input.ICommand
    {
        readonly Func<Task> _execute;
        readonly Func<bool> _canExecute;
        public event EventHandler CanExecuteChanged;
        public Task ExecutionTask { get; private set; }
        public bool IsRunning => ExecutionTask is { IsCompleted: false };

        public AsyncRelayCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute() => !IsRunning && (_canExecute?.Invoke() ?? true);
        public void Execute() { if (CanExecute()) _ = ExecuteAsync(); }

        public Task ExecuteAsync()
        {
            var task = _execute() ?? Task.CompletedTask;
            ExecutionTask = task;
            CommandTasks.Observe(task, NotifyCanExecuteChanged);
            return task;
        }

        public void NotifyCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        bool System.Windows.Input.ICommand.CanExecute(object parameter) => CanExecute();
        void System.Windows.Input.ICommand.Execute(object parameter) => Execute();
    }

    static class CommandTasks
    {
        internal static void Observe(Task task, Action changed)
        {
            if (task.IsCompleted) { Report(task); return; }
            changed();
            var scheduler = System.Threading.SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default;
            task.ContinueWith(t => { Report(t); changed(); }, scheduler);
        }

        static void Report(Task task)
        {
            if (task.IsFaulted) UnityEngine.Debug.LogException(task.Exception?.InnerException ?? task.Exception);
        }
    }
}
