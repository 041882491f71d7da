/*
 * Adapts a delegate, and an optional predicate, to WPF's ICommand so view-model methods taking a
 * parameter can be bound to controls.
 */
using System;
using System.Windows.Input;

namespace AppStore.ViewModels
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        // 构造函数，接受执行逻辑和可选的可执行条件逻辑
        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        // 可执行状态改变时触发的事件
        public event EventHandler CanExecuteChanged;

        // 判断命令是否可以执行
        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always executable.
            return _canExecute == null || _canExecute(parameter);
        }

        // 执行命令
        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        // 通知可执行状态已改变
        public void RaiseCanExecuteChanged()
        {
            // Nothing raises this automatically; callers must invoke RaiseCanExecuteChanged after
            // state the predicate reads changes.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

}
