/*
 * Edits an action sequence whose steps are the simple actions in Items, which is the model's own
 * SimpleActions collection, so adding, deleting and moving steps change the model directly.
 * Selecting a step builds an ExternalSimpleActionConfigViewModel for its parameters, and replacing
 * that view model first writes its edits back into the step. On accept, ViewModelToModel clears
 * the selection to flush the open editor, then serializes every step's parameters. A test run
 * wraps the current steps in a temporary sequence and sends it as a request through the local
 * event manager, and the image command lets the user pick an image id for the model.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using VisualRadioPlugin.BL.Components.Specific.ActionSequences.Events;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs.SimpleActionViewModels;
using VisualRadioPlugin.ViewModels.Dialogs.Configs;
using VisualRadioPlugin.ViewModels.ResourceManagers;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;
using CommonUtils.Collections;
using WpfUtils.Notifiers;
using WpfUtils.Windows.BaseViewModels.Dialogs;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs
{
    public sealed class ExternalActionEditorDialogViewModel : BaseEditorDialogViewModel
    {
        public override string WindowTitle { get; set; }
        /// <summary>
        /// Used only to send the test execution request for the current steps.
        /// </summary>
        private readonly ILocalEventManager _eventManager;
        /// <summary>
        /// Step currently chosen in the list. Changing it also replaces _selectedItemViewModel.
        /// </summary>
        private SimpleActionConfig _selectedItem;
        /// <summary>
        /// Parameter editor for _selectedItem. It is null when nothing is selected.
        /// </summary>
        private ExternalSimpleActionConfigViewModel _selectedItemViewModel;

        /// <summary>
        /// Конфигурация внешнего решения
        /// </summary>
        public PluginConfig PluginConfig { get; set; }

        /// <summary>
        /// Добавить
        /// </summary>
        public ICommand AddCommand { get; }
        /// <summary>
        /// Удалить
        /// </summary>
        public ICommand DeleteCommand { get; }
        /// <summary>
        /// Подвинуть выше
        /// </summary>
        public ICommand SetUpActionClickCommand { get; }
        /// <summary>
        /// Подвинуть ниже
        /// </summary>
        public ICommand SetDownActionClickCommand { get; }
        /// <summary>
        /// Выполнить серию действий
        /// </summary>
        public ICommand ExecuteActionSequenceClickCommand { get; }

        #region -- Методы модели --

        public ActionSequenceConfig Model { get; }

        #endregion

        /// <summary>
        /// Текущий выбранный элемент
        /// </summary>
        public SimpleActionConfig SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Reselecting the same step keeps the existing parameter view model and the
                // unsaved edits it holds.
                if (Equals(value, _selectedItem)) return;
                _selectedItem = value;
                // Assigning here runs the SelectedItemViewModel setter, which flushes the previous
                // editor before the new one is stored; a null selection flushes without opening a
                // new editor.
                SelectedItemViewModel = value == null ? null : new ExternalSimpleActionConfigViewModel(value, PluginConfig);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Модель для выбранного действия
        /// </summary>
        public ExternalSimpleActionConfigViewModel SelectedItemViewModel
        {
            get => _selectedItemViewModel;
            set
            {
                if (Equals(value, _selectedItemViewModel)) return;

                // Перед закрытием предыдущей модели обновление параметров действия из них
                _selectedItemViewModel?.UpdateParamsFromViewModel();

                _selectedItemViewModel = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Элементы представления
        /// </summary>
        public ObservableCollection<SimpleActionConfig> Items { get; set; }

        public ExternalActionEditorDialogViewModel(EditorDialogMode mode, ActionSequenceConfig model, PluginConfig plugin_config, ILocalEventManager event_manager)
        {
            // PluginConfig must be set before SelectedItem is assigned below, because the
            // SelectedItem setter passes it into the new parameter view model.
            PluginConfig = plugin_config;
            _eventManager = event_manager;
            var mode_name = mode == EditorDialogMode.Add ? Resources.Add : Resources.Edit;
            WindowTitle = string.Format(Resources.ExternalActionTitle, mode_name);
            AddCommand = new RelayCommand(Add);
            // Delete is enabled only while a step is selected.
            DeleteCommand = new RelayCommand(Delete, () => SelectedItem != null);
            SetUpActionClickCommand = new RelayCommand(SetUpSourceClick, CanSetUpSourceClick);
            SetDownActionClickCommand = new RelayCommand(SetDownSourceClick, CanSetDownSourceClick);
            // Test execution is enabled only when at least one step exists; Items is read each
            // time the command is queried.
            ExecuteActionSequenceClickCommand = new RelayCommand(ExecuteActionSequenceClick, () => Items.Any());
            SelectImageCommand = new RelayCommand(SelectImage);

            Model = model;
            if (mode == EditorDialogMode.Add)
            {
                // A new sequence gets the default name. In Edit mode the existing name is kept.
                Model.Name = Resources.NewExternalAction;
            }
            // Items refers to the same collection as Model.SimpleActions, so list changes are
            // model changes.
            Items = Model.SimpleActions;
            // Opens the first step for editing, or leaves the selection null when the sequence has
            // no steps.
            SelectedItem = Items.FirstOrDefault();

            ModelToViewModel();
        }

        #region -- General actions --

        /// <summary>
        /// Выполнить последовательность действий
        /// </summary>
        private void ExecuteActionSequenceClick()
        {
            // Anything other than a Yes answer cancels the run.
            if (System.Windows.MessageBox.Show(Resources.AreYouSureWantToExecuteThisActionSequenceNow, Resources.Warning, MessageBoxButton.YesNo,
                    MessageBoxImage.Warning) != MessageBoxResult.Yes) return;
            // the steps run as they stand in the editor, unsaved edits included
            SelectedItemViewModel?.UpdateParamsFromViewModel();
            // Serializing each step writes its current parameters into the stored form before the
            // temporary sequence is built.
            foreach (var item in Items)
                item.SerializeActionParams();
            // The run uses a separate sequence with Id -1 built from the current steps; Model
            // itself is not sent.
            var action_sequence = new ActionSequenceConfig()
            {
                Id = -1,
                Name = "TestExecute",
                SimpleActions = new TrulyObservableCollection<SimpleActionConfig>(Items)
            };
            _eventManager.FireEvent(new ExecuteSpecificActionSequenceEvent(this, LocalEventType.Request, action_sequence, null));
        }

        /// <summary>
        /// Добавление элемента
        /// </summary>
        private void Add()
        {
            // Every new step starts as a SetScene action.
            var new_item = SimpleActionConfigFactory.BuildByType(SimpleActionType.SetScene);
            // The new id is one above the largest existing id, for example ids 1, 4 and 2 give 5.
            // An empty list gives 1, and gaps are never reused.
            new_item.Id = Items.Any() ? Items.Max(x => x.Id) + 1 : 1;
            Items.Add(new_item);
            // Selecting the new step opens its parameter editor right away.
            SelectedItem = new_item;
        }

        /// <summary>
        /// Удаление элемента
        /// </summary>
        private void Delete()
        {
            if (SelectedItem == null) return;
            if (Items.Contains(SelectedItem)) Items.Remove(SelectedItem);
            // The selection falls back to the first remaining step, or null when none remain. The
            // setter flushes the removed step's editor into that removed step.
            SelectedItem = Items.FirstOrDefault();
        }

        /// <summary>
        /// Сдвиг вверх действия
        /// </summary>
        private void SetUpSourceClick()
        {
            // MoveItemUp returns the step to keep selected; if it is the same object, the setter's
            // equality check leaves the editor untouched.
            SelectedItem = Items.MoveItemUp(SelectedItem);
        }

        /// <summary>
        /// Возможность сдвига вверх действия
        /// </summary>
        private bool CanSetUpSourceClick()
        {
            // Up is enabled only as far as the collection helper allows for the current selection.
            return Items.CanMoveItemUp(SelectedItem);
        }

        /// <summary>
        /// Сдвиг вниз действия
        /// </summary>
        private void SetDownSourceClick()
        {
            SelectedItem = Items.MoveItemDown(SelectedItem);
        }

        /// <summary>
        /// Возможность сдвига вниз действия
        /// </summary>
        private bool CanSetDownSourceClick()
        {
            // Down is enabled only as far as the collection helper allows for the current
            // selection.
            return Items.CanMoveItemDown(SelectedItem);
        }

        #endregion

        /// <summary>
        /// Preview size in pixels, 32 by 32 unless changed. It is handed to the image picker
        /// dialog.
        /// </summary>
        public int ImageWidth { get; set; } = 32;
        public int ImageHeight { get; set; } = 32;

        private BitmapSource _image;
        public BitmapSource Image
        {
            get => _image;
            set
            {
                if (Equals(value, _image)) return;
                _image = value;
                OnPropertyChanged();
            }
        }

        public ICommand SelectImageCommand { get; }
        private void SelectImage()
        {
            // If the fast action image repository is missing or returns no names, the command does
            // nothing.
            var image_names = VisualRadioImageRepository.FastActionImageRepository?.GetAll();
            if (image_names == null) return;
            // The picker opens with the model's current ImageId as its starting choice.
            var editor = new ImageSelectorDialogViewModel(image_names, Model.ImageId)
            {
                ImageWidth = ImageWidth,
                ImageHeight = ImageHeight,
            };
            // Only a true dialog result changes ImageId; cancel or close leaves the model as it
            // was.
            if (VisualRadioDialogManager.ShowDialog(editor, CurrentWindow, true) != true) return;
            Model.ImageId = editor.SelectedItem;
            UpdateImage();
        }

        #region -- Image --

        private void UpdateImage()
        {
            // Reloads the preview for the newly stored ImageId from the same repository the picker
            // listed.
            Image = VisualRadioImageRepository.FastActionImageRepository.Get(Model.ImageId);
        }

        #endregion

        #region -- Методы модели --

        protected override void ModelToViewModel()
        {
            return;
        }

        protected override bool CheckViewModel()
        {
            // A sequence with no steps fails validation; at least one step is required.
            if (Model.SimpleActions.Count <= 0)
            {
                return false;
            }
            return true;
        }

        protected override bool ViewModelToModel()
        {
            // Clearing the selection runs the SelectedItemViewModel setter with null, which writes
            // the open editor's parameters into its step before the serialization loop below.
            SelectedItem = null;

            foreach (var item in Items)
            {
                item.SerializeActionParams();
            }

            return true;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
        }
    }
}
