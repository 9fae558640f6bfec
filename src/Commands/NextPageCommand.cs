/*
 * Moves the bookshelf pagination to the next page and stays enabled only while a later page
 * exists, rechecked whenever WPF raises RequerySuggested.
 */
using System;
using System.Windows.Input;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    class NextPageCommand : ICommand
    {
        private BSPaginationViewModel viewModel;

        public NextPageCommand(BSPaginationViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            // Page indexes start at 0: with 5 pages it is enabled for indexes 0 to 3, and with 0
            // pages never.
            return viewModel.TotalPages - 1 > viewModel.CurrentPageIndex;
        }

        #region ICommand Members

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            viewModel.ShowNextPage();
        }

        #endregion
    }
}
