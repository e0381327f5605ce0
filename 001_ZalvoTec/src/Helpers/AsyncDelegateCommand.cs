/*
 * Wraps an asynchronous delegate as an ICommand that reports itself unavailable while its last
 * started task is still running. Execute starts the task and raises CanExecuteChanged before and
 * after awaiting it, so bound controls re-query CanExecute.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ZalvoTec.Helpers
{
    public class AsyncDelegateCommand : ICommand
    {
        private readonly Func<bool> _canExecute;
        private readonly Func<Task> _executionTask;

        public AsyncDelegateCommand(Func<Task> executionTask)
           : this(executionTask, () => true)
        { }

        /// <summary>
        /// Starts as a completed task so CanExecute can return true before the first run.
        /// </summary>
        private Task _executingTask = Task.CompletedTask;

        public AsyncDelegateCommand(Func<Task> executionTask, Func<bool> canExecute)
        {
            _executionTask = executionTask;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // A running task blocks execution regardless of what the caller's predicate returns.
            return _executingTask.IsCompleted && _canExecute.Invoke();
        }

        public async void Execute(object parameter)
        {
            _executingTask = _executionTask.Invoke();
            // Raised before awaiting, while the stored task is still incomplete, so listeners see
            // CanExecute return false.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            await _executingTask;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler CanExecuteChanged;
    }
}
