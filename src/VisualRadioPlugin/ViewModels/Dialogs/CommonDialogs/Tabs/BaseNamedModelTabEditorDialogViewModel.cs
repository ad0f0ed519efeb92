using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommonUtils.ModelProviders;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs
{
    /// <summary>
    /// Базовая вьюмодель диалогового окна с набором закладок, где набор конфигурационных данных - именованные модели.
    /// </summary>
    public abstract class BaseNamedModelTabEditorDialogViewModel<TModel> : BaseTabEditorDialogViewModel
    where TModel : BaseNamedModel
    {
        public override string WindowTitle { get; set; }

        /// <summary>
        /// Выбранный элемент в списке.
        /// </summary>
        public abstract TModel SelectedItem { get; set; }

        /// <summary>
        /// Команда добавления нового элемента в список.
        /// </summary>
        public ICommand AddItemClickCommand { get; protected set; }

        /// <summary>
        /// Команда копирования выделенного элемента.
        /// </summary>
        public ICommand CloneItemClickCommand { get; protected set; }

        /// <summary>
        /// Команда удаления выделенного элемента.
        /// </summary>
        public ICommand DeleteItemClickCommand { get; protected set; }

        /// <summary>
        /// Элементы.
        /// </summary>
        public ObservableCollection<TModel> Items { get; protected set; }

        /// <inheritdoc />
        protected BaseNamedModelTabEditorDialogViewModel(string tab_header)
            : base(tab_header)
        {
        }

        /// <summary>
        /// Выделить первый элемент в списке.
        /// </summary>
        protected void SelectedFirstItem()
        {
            // Picks the alphabetically first name, not the first in collection order. Gives null
            // when Items is empty.
            SelectedItem = Items
                .OrderBy(x => x.Name)
                .FirstOrDefault();
        }

        /// <inheritdoc />
        protected override void ModelToViewModel()
        {
            SelectedFirstItem();
        }

        /// <inheritdoc />
        protected override bool CheckViewModel()
        {
            // The base has no validation of its own. Derived tabs must override this to reject
            // input.
            return true;
        }

        /// <inheritdoc />
        protected override bool ViewModelToModel()
        {
            // The selection is cleared before the base reports success. The base always returns
            // true and leaves saving to derived tabs.
            SelectedItem = null;

            return true;
        }
    }
}
