// Stand-in for WpfUtils (the maker's private WPF library): view model bases, editor and select dialogs.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using WpfUtils.Notifiers;

namespace WpfUtils.Windows.BaseViewModels
{
    public abstract class BaseViewModel : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public IntPtr ParentWindow { get; set; }

        protected void OnPropertyChanged([CallerMemberName] string property_name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public abstract class BaseWindowViewModel : BaseViewModel
    {
        public abstract string WindowTitle { get; set; }

        /// <summary>The window that shows this view model, set by the dialog manager.</summary>
        public virtual Window CurrentWindow { get; set; }

        public virtual bool CanCloseWindow => true;
    }
}

namespace WpfUtils.Windows.BaseViewModels.Dialogs
{
    public enum EditorDialogMode
    {
        Add,
        Edit
    }

    /// <summary>A dialog that edits a model: OK checks the view model, writes it to the model and closes with true.</summary>
    public abstract class BaseEditorDialogViewModel : BaseWindowViewModel
    {
        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        protected BaseEditorDialogViewModel()
        {
            OkCommand = new RelayCommand(OkClick);
            CancelCommand = new RelayCommand(() => CloseWindow(false));
        }

        protected abstract void ModelToViewModel();

        protected abstract bool CheckViewModel();

        protected abstract bool ViewModelToModel();

        private void OkClick()
        {
            if (!CheckViewModel() || !ViewModelToModel()) return;
            CloseWindow(true);
        }

        protected void CloseWindow(bool result)
        {
            if (CurrentWindow == null) return;
            CurrentWindow.DialogResult = result;
        }
    }

    /// <summary>A dialog that selects one item: Select closes with true, Reset (where allowed) clears the selection.</summary>
    public abstract class BaseSelectDialogViewModel : BaseWindowViewModel
    {
        public bool CanReset { get; }

        public ICommand SelectCommand { get; }

        public ICommand ResetCommand { get; }

        public ICommand CancelCommand { get; }

        protected BaseSelectDialogViewModel(bool can_reset)
        {
            CanReset = can_reset;
            SelectCommand = new RelayCommand(SelectClick, CanSelectClick);
            ResetCommand = new RelayCommand(() => { ResetSelectedItem(); SelectClick(); }, () => CanReset);
            CancelCommand = new RelayCommand(() => { if (CurrentWindow != null) CurrentWindow.DialogResult = false; });
        }

        protected abstract bool CanSelectClick();

        protected virtual void ResetSelectedItem()
        {
        }

        public void SelectClick()
        {
            if (!CanSelectClick() || CurrentWindow == null) return;
            CurrentWindow.DialogResult = true;
        }
    }
}
