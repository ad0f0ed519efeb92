/*
 * Edits the plugin's detector list inside a dialog tab. One command adds a detector with a default
 * name and a generated id. Another deletes the selected detector after warning about scenes that
 * use it and asking for confirmation. Adding, deleting or editing any property of the selected
 * detector sets HasChanges.
 */
using System.ComponentModel;
using System.Linq;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Common;
using WpfUtils.Notifiers;
using WpfUtils.Windows.BaseViewModels.Dialogs;
using WpfUtils.Windows.Helpers;
using Resources = VisualRadioPlugin.Properties.Resources;
// ReSharper disable ArrangeThisQualifier

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs
{
    public class DetectorSettingTabViewModel : BaseNamedModelTabEditorDialogViewModel<DetectorConfig>,
        IModelCollectionViewModel<DetectorConfig>
    {
        private readonly PluginConfig _config;
        private readonly ModelIdProvider _idProvider;

        public DetectorSettingTabViewModel(string tab_header, PluginConfig config, ModelIdProvider id_provider) :
            base(tab_header)
        {
            _config = config;
            _idProvider = id_provider;
            Items = _config.Detectors;

            AddItemClickCommand = new RelayCommand(AddItemClick);
            // Delete is enabled only while a detector is selected.
            DeleteItemClickCommand = new RelayCommand(DeleteItemClick, () => SelectedItem != null);
        }

        private DetectorConfig _selectedItem;
        public override DetectorConfig SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(value, _selectedItem)) return;
                // Detaching from the old item before attaching to the new one keeps only the
                // selected item feeding HasChanges. The early return above stops a repeated
                // assignment from attaching the handler twice.
                if(_selectedItem != null)
                    _selectedItem.PropertyChanged -= SelectedItemOnPropertyChanged;
                _selectedItem = value;
                if(_selectedItem != null)
                    _selectedItem.PropertyChanged += SelectedItemOnPropertyChanged;
                OnPropertyChanged();
            }
        }

        private void SelectedItemOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HasChanges = true;
        }

        private void AddItemClick()
        {
            var config = new DetectorConfig { Name = Resources.NewDetector };
            // The id is generated from the already-named config object. Selecting the new item
            // afterwards means its later edits are tracked.
            config.Id = _idProvider.GenerateId(config);
            Items.Add(config);
            SelectedItem = config;
            HasChanges = true;
        }

        private void DeleteItemClick()
        {
            var config = SelectedItem;
            // Quits silently, before any prompt is shown, if there is no selection or the
            // selection is not part of Items.
            if (config == null || Items.Contains(config) == false) return;
            // The first prompt lists the scenes linked to this detector, and a false answer
            // cancels before the confirmation question is asked.
            if (MessageBoxHelper.AskToContinueIfErrors(Resources.ThisDetectorIsUsedInScenesDD,
                _config.GetRelationScenes(config)) == false) return;
            MessageBoxHelper.AskToExecuteAction(Resources.DeleteDetectorQuestion, () =>
            {
                Items.Remove(config);
                SelectedFirstItem();
                HasChanges = true;
            });
        }
    }
}
