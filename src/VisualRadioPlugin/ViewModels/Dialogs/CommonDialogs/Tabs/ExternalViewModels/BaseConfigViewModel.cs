/*
 * Supplies shared list editing for a tab: a derived class names the backing collection and the
 * editor dialog, and this class wires commands that add, edit, clone, delete and reorder items
 * while tracking the selection. Add and Edit go through ShowEditorDialog and apply nothing when it
 * returns false. Edit pairs that dialog with UpdateModel so the live item stays untouched until
 * the dialog is confirmed. Each completed add, edit, clone or delete ends by setting HasChanges,
 * which nothing here resets.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommonUtils;
using CommonUtils.Collections;
using CommonUtils.ModelProviders;
using Newtonsoft.Json;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.Properties;
using WpfUtils.Notifiers;
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels
{
    public abstract class BaseConfigViewModel<TModel> : BaseNotifier where TModel : BaseModel, new()
    {
        private TModel _selectedItem;

        protected readonly ModelIdProvider ModelIDProvider;
        public ICommand AddCommand { get; }
        public ICommand EditCommand { get; }
        public ICommand CloneCommand { get; set; }
        public ICommand DeleteCommand { get; }
        public ICommand SetUpClickCommand { get; }
        public ICommand SetDownClickCommand { get; }

        public virtual TModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Skips the assignment and the notification when the new value equals the current
                // one by the default comparer.
                if (EqualityComparer<TModel>.Default.Equals(value, _selectedItem)) return;
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        public BaseConfigViewModel(ModelIdProvider model_id_provider)
        {
            ModelIDProvider = model_id_provider;

            AddCommand = new RelayCommand(Add);
            // Edit, clone and delete can run only while an item is selected; moving up or down
            // depends on the collection helpers.
            EditCommand = new RelayCommand(Edit, () => SelectedItem != null);
            CloneCommand = new RelayCommand(Clone, () => SelectedItem != null);
            DeleteCommand = new RelayCommand(Delete, () => SelectedItem != null);
            SetUpClickCommand = new RelayCommand(SetUpClick, CanSetUpClick);
            SetDownClickCommand = new RelayCommand(SetDownClick, CanSetDownClick);
        }

        #region public properties

        public abstract ObservableCollection<TModel> Items { get; }

        #endregion public properties

        #region private methods

        private void SetUpClick()
        {
            // The selection is set to the value MoveItemUp returns.
            SelectedItem = Items.MoveItemUp(SelectedItem);
        }

        private bool CanSetUpClick()
        {
            return Items.CanMoveItemUp(SelectedItem);
        }

        private void SetDownClick()
        {
            SelectedItem = Items.MoveItemDown(SelectedItem);
        }

        private bool CanSetDownClick()
        {
            return Items.CanMoveItemDown(SelectedItem);
        }

        protected abstract TModel UpdateModel(TModel dst, TModel src);

        protected abstract bool ShowEditorDialog(TModel model, EditorDialogMode mode);

        protected virtual void Add()
        {
            var model = new TModel();
            // The id is generated only after the dialog is confirmed, so a cancelled add changes
            // neither Items nor HasChanges.
            if (!ShowEditorDialog(model, EditorDialogMode.Add)) return;

            model.Id = ModelIDProvider.GenerateId(model);
            Items.Add(model);
            SelectedItem = model;

            HasChanges = true;
        }

        protected virtual void Edit()
        {
            var model = SelectedItem;
            if (model == null) return;

            // The dialog edits a fresh model filled from the selected item; cancelling discards it
            // and the original stays as it was.
            var clone_model = UpdateModel(new TModel(), model);
            if (!ShowEditorDialog(clone_model, EditorDialogMode.Edit)) return;

            // On confirm the edits are copied back into the same instance, so it keeps its place
            // in Items and stays selected.
            UpdateModel(model, clone_model);
            HasChanges = true;
        }

        protected virtual void Clone()
        {
            var edited_model = SelectedItem;
            if (edited_model == null) return;

            // A JSON round trip yields a separate copy of the serialized state, which then gets
            // its own new id instead of the original's.
            var model = JsonConvert.DeserializeObject<TModel>(JsonConvert.SerializeObject(edited_model));
            model.Id = ModelIDProvider.GenerateId(model);

            // Named models get the localized copy suffix appended after a space, so a model named
            // Intro becomes Intro followed by a space and that suffix.
            if (model is BaseNamedModel named_model)
                named_model.Name = $"{named_model.Name} {Resources.TheCopy}";

            Items.Add(model);
            SelectedItem = model;

            HasChanges = true;
        }

        protected virtual void Delete()
        {
            if (SelectedItem == null) return;

            if (Items.Contains(SelectedItem))
                Items.Remove(SelectedItem);

            // Selects the first remaining item, or null once the list is empty, which disables
            // edit, clone and delete.
            SelectedItem = Items.FirstOrDefault();

            HasChanges = true;
        }

        #endregion private methods

        #region public properties

        private bool _hasChanges;
        /// <summary>
        /// Set to true by add, edit, clone and delete; reordering does not set it.
        /// </summary>
        public bool HasChanges
        {
            get => _hasChanges;
            set
            {
                if (value == _hasChanges) return;
                _hasChanges = value;
                OnPropertyChanged(nameof(HasChanges));
            }
        }

        #endregion public properties
    }
}
