/*
 * Wraps a parameterless Action as a WPF ICommand: Execute ignores its parameter and runs the
 * action, and CanExecute always returns true, so the command is never disabled.
 */
using System;
using System.Windows.Input;

namespace WinOfflineReader.BaseViewModel
{
    class DelegateCommand : ICommand
    {
        private readonly Action _action;

        public DelegateCommand(Action action)
        {
            _action = action; 
        }

        public void Execute(object parameter)
        {
            _action();
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        //not being used. 
        public event EventHandler CanExecuteChanged;
    }
}
