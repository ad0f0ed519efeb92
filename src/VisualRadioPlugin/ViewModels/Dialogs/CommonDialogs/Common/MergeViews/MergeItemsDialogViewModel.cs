/*
 * Lets a user pair each new item with at most one old item and shows which old items would be left
 * without a partner. The dialog listens to every MergeItemViewModel it is given. When a row
 * changes its SelectedOldModel, the dialog rebuilds the text of unpaired names and clears that
 * same old item from any other row that held it, so a new choice takes the old item away from its
 * previous row. The selections live in the rows, and the dialog's model hooks do nothing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CommonUtils;
using CommonUtils.ModelProviders;
using WpfUtils.Common;
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Common.MergeViews
{
    public class MergeItemsDialogViewModel<TModel> : BaseEditorDialogViewModel where TModel : BaseNamedModel
    {
        public List<MergeItemViewModel<TModel>> MergeModels { get; }
        public List<TModel> OldModels { get; }

        public override string WindowTitle { get; set; } = "Merge Dialog (ToDo)";
        public string NewModelsHeader { get; set; } = "New items (ToDo)";
        public string OldModelsHeader { get; set; } = "Old items matching (ToDo)";
        public string OldUnusedModelsText { get; set; } = "Old unused items (ToDo)";

        private string _deletedOldModelsText;
        public string DeletedOldModelsText
        {
            get
            {
                return _deletedOldModelsText;
            }
            set
            {
                if (value == _deletedOldModelsText)
                {
                    return;
                }

                _deletedOldModelsText = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// The rows are subscribed only after they were built, so selections passed to their
        /// constructors raise no handler call, and the text is computed once here by hand.
        /// </summary>
        public MergeItemsDialogViewModel(List<MergeItemViewModel<TModel>> merge_models, List<TModel> old_models)
        {
            MergeModels = merge_models;
            OldModels = old_models;

            foreach (MergeItemViewModel<TModel> vm in MergeModels)
            {
                vm.PropertyChanged += VmOnPropertyChanged;
            }

            UpdateDeletedOldModelsText();
        }

        /// <summary>
        /// Only SelectedOldModel changes count. Clearing another row re-enters this handler for
        /// that row, which recomputes the text and stops at the null check. Example: row B holds
        /// old item X and the user picks X in row A, so B is set to null and X is no longer listed
        /// as unused.
        /// </summary>
        private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is MergeItemViewModel<TModel> vm))
            {
                return;
            }

            if (e.PropertyName != nameof(vm.SelectedOldModel))
            {
                return;
            }

            UpdateDeletedOldModelsText();

            if (vm.SelectedOldModel == null)
            {
                return;
            }

            foreach (MergeItemViewModel<TModel> model in MergeModels)
            {
                if (model != vm && model.SelectedOldModel == vm.SelectedOldModel)
                {
                    model.SelectedOldModel = null;
                }
            }
        }

        private void UpdateDeletedOldModelsText()
        {
            // An old item counts as unused when no row selects it, compared by reference. With old
            // items X, Y and Z and only X selected, the text is "Y, Z". When every old item is
            // selected the text is null rather than empty.
            List<TModel> deleted_old_models = OldModels.Where(x => MergeModels.All(y => y.SelectedOldModel != x)).ToList();
            DeletedOldModelsText = deleted_old_models.Any() ? string.Join(", ", deleted_old_models.Select(x => x.Name)) : null;
        }

        protected override void ModelToViewModel() { }
        protected override bool CheckViewModel() => true;
        protected override bool ViewModelToModel() => true;
    }

    public class MergeItemViewModel<TModel> : BaseNotifier where TModel : BaseNamedModel
    {
        public TModel NewModel { get; }
        public List<ItemViewModel<TModel>> OldModels { get; }

        private TModel _selectedOldModel;
        public TModel SelectedOldModel
        {
            get
            {
                return _selectedOldModel;
            }
            set
            {
                if (EqualityComparer<TModel>.Default.Equals(value, _selectedOldModel))
                {
                    return;
                }

                _selectedOldModel = value;
                OnPropertyChanged();
            }
        }


        public MergeItemViewModel(TModel new_model, List<TModel> old_models, TModel selected_old_model = null)
        {
            OldModels = old_models.BuildListWithFirstNullItem();
            SelectedOldModel = selected_old_model;
            NewModel = new_model;
        }
    }
}
