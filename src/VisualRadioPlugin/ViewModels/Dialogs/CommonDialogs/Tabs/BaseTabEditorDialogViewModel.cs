/*
 * Holds one tab of an editor dialog, with a fixed header plus error and unsaved-change flags that
 * notify bindings only when their value actually changes. The public Tab* wrappers let a host
 * dialog run the protected load, check and save steps.
 */
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs
{
    public abstract class BaseTabEditorDialogViewModel : BaseEditorDialogViewModel
    {
        public string TabHeader { get; }

        private bool _hasChanges;
        private bool _hasError;

        protected BaseTabEditorDialogViewModel(string tab_header)
        {
            TabHeader = tab_header;
        }

        public bool HasError
        {
            get => _hasError;
            set
            {
                if (value == _hasError) return;
                _hasError = value;
                OnPropertyChanged();
            }
        }

        public virtual bool HasChanges
        {
            get => _hasChanges;
            set
            {
                if (value == _hasChanges) return;
                _hasChanges = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// These wrappers are needed because the three wrapped steps are protected, so a host can
        /// only reach them through these public calls.
        /// </summary>
        public void TabModelToViewModel() => ModelToViewModel();

        public bool TabCheckViewModel() => CheckViewModel();

        public bool TabViewModelToModel() => ViewModelToModel();
    }
}
