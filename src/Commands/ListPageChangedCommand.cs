/*
 * Passes a clicked page entry of the bookshelf pagination list to
 * BSPaginationViewModel.ListSelectionChanged; null and the "..." entry cannot run.
 */
using System;
using System.Windows.Input;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    class ListPageChangedCommand : ICommand
    {
        private BSPaginationViewModel viewModel;

        public ListPageChangedCommand(BSPaginationViewModel mainViewModel)
        {
            this.viewModel = mainViewModel;
        }

        public bool CanExecute(object parameter)
        {
            // A null parameter is not a page, so it cannot be executed.
            if (parameter == null || parameter.ToString() == "...") return false;
            return true;
        }

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            viewModel.ListSelectionChanged(parameter);
        }

        #endregion
    }
}
