/*
 * Moves the bookshelf pagination back one page and is disabled on the first page, index 0; WPF
 * rechecks this whenever CommandManager raises RequerySuggested.
 */
using System;
using System.Windows.Input;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    class PreviousPageCommand:ICommand
    {
        private BSPaginationViewModel viewModel;

        public PreviousPageCommand(BSPaginationViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            // Any index other than 0, including a negative one, leaves the command enabled.
            return viewModel.CurrentPageIndex != 0;
        }

        #region ICommand Members

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            viewModel.ShowPreviousPage();
        }

        #endregion

    }
}
