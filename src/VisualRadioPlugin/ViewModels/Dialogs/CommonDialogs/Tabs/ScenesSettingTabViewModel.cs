/*
 * Edits the scene list of the plugin configuration: Items is the same collection as
 * PluginConfig.Scenes, so adding or removing a scene changes the configuration in place. Selecting
 * a scene finds its mixer by MixerId, builds a mixer-specific settings object from the scene and
 * that mixer, and subscribes to the scene's change notifications to raise HasChanges. Choosing
 * another mixer writes its Id into the scene and rebuilds the specific settings. Commands add,
 * clone and delete scenes, and add, edit, delete and reorder the selected scene's sources through
 * dialogs, taking new ids from the shared id provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommonUtils;
using CommonUtils.Collections;
using CommonUtils.Helpers;
using Newtonsoft.Json;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.SpecificSceneConfigs;
using VisualRadioPlugin.Properties;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Common;
using VisualRadioPlugin.ViewModels.Dialogs.Scenes;
using WpfUtils.Notifiers;
using WpfUtils.Windows.BaseViewModels.Dialogs;
using WpfUtils.Windows.Helpers;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs
{
	public class ScenesSettingTabViewModel : BaseNamedModelTabEditorDialogViewModel<SceneConfig>, IModelCollectionViewModel<SceneConfig>
	{
		private readonly ModelIdProvider _idProvider;
		private SceneConfig _selectedItem;
		private MixerConfig _selectedMixerConfig;
		private SceneSourceConfig _selectedSourceConfig;
		private BaseSpecificSceneConfig _specificSceneConfig;

		public ScenesSettingTabViewModel(string tab_header, PluginConfig plugin_config, ModelIdProvider id_provider) : base(tab_header)
		{
			_idProvider = id_provider;
			PluginConfig = plugin_config;
			Items = PluginConfig.Scenes;

			AddItemClickCommand = new RelayCommand(AddItemClick);
			CloneItemClickCommand = new RelayCommand(CloneItemClick, () => SelectedItem != null);
			DeleteItemClickCommand = new RelayCommand(DeleteItemClick, () => SelectedItem != null);
			AddSourceClickCommand = new RelayCommand(AddSourceClick, CanAddSourceClick);
			EditSourceClickCommand = new RelayCommand(EditSourceClick, () => SelectedSourceConfig != null);
			DeleteSourceClickCommand = new RelayCommand(DeleteSourceClick, () => SelectedSourceConfig != null);
			SetUpSourceClickCommand = new RelayCommand(SetUpSourceClick, CanSetUpSourceClick);
			SetDownSourceClickCommand = new RelayCommand(SetDownSourceClick, CanSetDownSourceClick);
			AutoCreateSceneSourcesClickCommand = new RelayCommand(AutoCreateSceneSourcesClick, CanAutoCreateSceneSourcesClick);
			EditWideshotViewRetentionClickCommand = new RelayCommand(EditWideshotViewRetentionClick, () => SelectedItem != null);
			EditCloseViewRetentionClickCommand = new RelayCommand(EditCloseViewRetentionClick, () => SelectedItem != null);
			SceneSourceTransitionActions = EnumHelper.GetAllValuesAndDescriptions(typeof(SceneSourceTransitionAction)).ToList();
			SourceTransitions = EnumHelper.GetAllValuesAndDescriptions(typeof(SourceTransition)).ToList();
		}

		#region Commands

		public ICommand AddSourceClickCommand { get; }
		public IReadOnlyList<ValueDescription> SceneSourceTransitionActions { get; }
		public IReadOnlyList<ValueDescription> SourceTransitions { get; }
		public ICommand EditSourceClickCommand { get; }
		public ICommand DeleteSourceClickCommand { get; }
		public ICommand SetUpSourceClickCommand { get; }
		public ICommand SetDownSourceClickCommand { get; }
		public ICommand AutoCreateSceneSourcesClickCommand { get; }
		public ICommand EditWideshotViewRetentionClickCommand { get; }
		public ICommand EditCloseViewRetentionClickCommand { get; }

		#endregion

		public PluginConfig PluginConfig { get; }

		public MixerConfig SelectedMixerConfig
		{
			get => _selectedMixerConfig;
			set
			{
				if (Equals(value, _selectedMixerConfig))
				{
					return;
				}
				
				// A null mixer clears only this selection; the scene keeps its previous MixerId.
				if (SelectedItem != null && value != null)
				{
					SelectedItem.MixerId = value.Id;
				}

				_selectedMixerConfig = value;
				OnPropertyChanged();

				// Rebuilt after each mixer change so the specific settings follow the newly chosen
				// mixer.
				SpecificSceneConfig = SpecificSceneConfigBuilder.BuildConfig(SelectedItem, _selectedMixerConfig);
			}
		}

		public SceneSourceConfig SelectedSourceConfig
		{
			get => _selectedSourceConfig;
			set
			{
				if (Equals(value, _selectedSourceConfig))
				{
					return;
				}
				_selectedSourceConfig = value;
				OnPropertyChanged();
			}
		}

		public override SceneConfig SelectedItem
		{
			get => _selectedItem;
			set
			{
				if (Equals(value, _selectedItem))
				{
					return;
				}
				// Must run while _selectedItem still holds the old scene, so its specific settings
				// are written back and its handler is detached from that scene and not the new
				// one.
				BeforeSetSelectItem();
				_selectedItem = value;
				AfterSetSelectItem();
				OnPropertyChanged();
				// SelectedSceneSourcesIsEmpty depends on SelectedItem, so the view must re-read
				// it.
				OnPropertyChanged(nameof(SelectedSceneSourcesIsEmpty));
			}
		}

		private void BeforeSetSelectItem()
		{ 
			// Обновление конфига специфических настроек в модели сцены.
			SpecificSceneConfig?.UpdateBaseConfig();

			// The null check covers the first selection and a cleared selection.
			if (_selectedItem != null)
			{
				_selectedItem.PropertyChanged -= SelectedItemOnPropertyChanged;
			}
		}

		private void AfterSetSelectItem()
		{
			// A scene whose MixerId matches no mixer gets a null mixer here; for example MixerId 7
			// with mixers 1 and 2 gives null. The mixer setter then writes the same Id back, so
			// MixerId is unchanged.
			SelectedMixerConfig = _selectedItem == null ? null : PluginConfig.Mixers.FirstOrDefault(x => x.Id == _selectedItem.MixerId);
			// Needed as well as the build in the mixer setter, because that setter returns early
			// when the new scene uses the same mixer as the old one.
			SpecificSceneConfig = SelectedMixerConfig == null ? null : SpecificSceneConfigBuilder.BuildConfig(SelectedItem, SelectedMixerConfig);
			
			if (_selectedItem != null)
			{
				// Subscribed only after the mixer has been set above, so selecting a scene does
				// not by itself set HasChanges.
				_selectedItem.PropertyChanged += SelectedItemOnPropertyChanged;
			}
		}

		private void SelectedItemOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Any property change on the selected scene marks the tab as modified.
			HasChanges = true;
			if (e.PropertyName == nameof(SceneConfig.Sources))
			{
				OnPropertyChanged(nameof(SelectedSceneSourcesIsEmpty));
			}
		}

		/// <summary>
		/// Gives false, not true, when no scene is selected or its Sources is null, because null ==
		/// 0 is false.
		/// </summary>
		public bool SelectedSceneSourcesIsEmpty => SelectedItem?.Sources?.Count == 0;

		public BaseSpecificSceneConfig SpecificSceneConfig
		{
			get => _specificSceneConfig;
			set
			{
				if (Equals(value, _specificSceneConfig))
				{
					return;
				}

				_specificSceneConfig = value;
				OnPropertyChanged();
			}
		}

		#region Manipulate SceneConfigs

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (!disposing)
			{
				return;
			}

			// Clearing the selection runs BeforeSetSelectItem, which writes the specific settings
			// back into the last scene and unsubscribes from it.
			SelectedItem = null;
		}

		private void AutoCreateSceneSourcesClick()
		{
			// Any answer other than Yes leaves the sources untouched.
			if(MessageBox.Show(Resources.SceneSourceAutoRebuildQuestion, Resources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
			{
				return;
			}

			SpecificSceneConfig?.AutoCreateSceneSources(_idProvider);
		}

		private bool CanAutoCreateSceneSourcesClick()
		{
			// Without specific settings (no mixer found) the command is disabled.
			return SpecificSceneConfig?.CanAutoCreateSceneSources() ?? false;
		}

		private void EditWideshotViewRetentionClick()
		{
			// The dialog gets a copy of the list, so cancelling leaves the scene's list as it was;
			// OK replaces it with a new list.
			var dialog_vm = new EditListOfIntValuesDialogViewModel("Edit Wideshot View Retention Times", SelectedItem.WideshotViewRetentionTimes.ToList());
			var result = VisualRadioDialogManager.ShowDialog(dialog_vm, CurrentWindow, true);
			if (result != true)
			{
				return;
			}
			
			SelectedItem.WideshotViewRetentionTimes = dialog_vm.Values.ToList();
		}

		private void EditCloseViewRetentionClick()
		{
			// Same copy-then-replace pattern as the wideshot times.
			var dialog_vm = new EditListOfIntValuesDialogViewModel("Edit Close View Retention Times", SelectedItem.CloseViewRetentionTimes.ToList());
			var result = VisualRadioDialogManager.ShowDialog(dialog_vm, CurrentWindow, true);
			if (result != true)
			{
				return;
			}
			
			SelectedItem.CloseViewRetentionTimes = dialog_vm.Values.ToList();
		}

		private void SetUpSourceClick()
		{
			// The result of the move becomes the selection; if the scene or its Sources is null,
			// the selection becomes null.
			SelectedSourceConfig = SelectedItem?.Sources?.MoveItemUp(SelectedSourceConfig);
		}

		private bool CanSetUpSourceClick()
		{
			// Comparing with true turns a null from the null-conditional chain into false.
			return SelectedItem?.Sources?.CanMoveItemUp(SelectedSourceConfig) == true;
		}

		private void SetDownSourceClick()
		{
			SelectedSourceConfig = SelectedItem?.Sources?.MoveItemDown(SelectedSourceConfig);
		}

		private bool CanSetDownSourceClick()
		{
			return SelectedItem?.Sources?.CanMoveItemDown(SelectedSourceConfig) == true;
		}

		private void AddItemClick()
		{
			var value = new SceneConfig
			{
				Name = Resources.NewScene,
			}.SetDefaultValues();
			// The id is generated after SetDefaultValues, on the fully initialised scene.
			value.Id = _idProvider.GenerateId(value);

			Items.Add(value);
			// Selecting the new scene runs the mixer lookup and specific-settings build for it.
			SelectedItem = value;
			HasChanges = true;
		}

		private void CloneItemClick()
		{
			var scene_cfg = SelectedItem;
			if (scene_cfg == null)
			{
				return;
			}

			// Копируем через JSON, чтобы копия не ссылалась на вложенные объекты исходной сцены.
			string json = JsonConvert.SerializeObject(scene_cfg);
			var clone_cfg = JsonConvert.DeserializeObject<SceneConfig>(json);
			// The clone and every one of its sources get fresh ids, so none share an id with the
			// original; a scene named "Studio" becomes "Studio " followed by the copy suffix.
			clone_cfg.Id = _idProvider.GenerateId(clone_cfg);
			clone_cfg.Name += " " + Resources.TheCopy;

			foreach (var source in clone_cfg.Sources)
			{
				source.Id = _idProvider.GenerateId(source);
				source.AfterBuildConfig(PluginConfig);
			}
			
			Items.Add(clone_cfg);
			SelectedItem = clone_cfg;
			HasChanges = true;
		}

		private void DeleteItemClick()
		{
			var config = SelectedItem;
			// Guards against a selection that is no longer in the list.
			if (config == null  || !Items.Contains(config))
			{
				return;
			}

			// Two confirmations: first about external actions that reference the scene, then the
			// delete question; the scene is removed only if both pass, and the first item is then
			// selected.
			if (!MessageBoxHelper.AskToContinueIfErrors(Resources.ThisSceneIsUsedInExternalActionsDD,
				PluginConfig.GetRelationExternalActions(config)))
			{
				return;
			}

			MessageBoxHelper.AskToExecuteAction(Resources.DeleteSceneQuestion, () =>
			{
				Items.Remove(config);
				SelectedFirstItem();
				HasChanges = true;
			});
		}

		private void AddSourceClick()
		{
			if (SelectedMixerConfig == null || SelectedItem == null)
			{
				return;
			}

			// Mixer sources not yet used by the scene: mixer sources 1, 2, 3 with scene sources
			// pointing to 1 and 3 leave only 2.
			var available_sources = SelectedMixerConfig.Sources.Where(vs => SelectedItem.Sources.All(ss => ss.VideoSourceId != vs.Id)).ToList();
			var scene_source = new SceneSourceConfig();
			var dialog_vm = new SceneSourceEditorDialogViewModel(EditorDialogMode.Add, scene_source, available_sources, PluginConfig.Detectors, PluginConfig.Devices);
			var result = VisualRadioDialogManager.ShowDialog(dialog_vm, CurrentWindow, false);

			if (result != true)
			{
				return;
			}

			// The id is assigned only after OK, so a cancelled dialog uses no id.
			scene_source.Id = _idProvider.GenerateId(scene_source);
			SelectedItem.Sources.Add(scene_source);
			SelectedSourceConfig = scene_source;
			HasChanges = true;
		}

		private bool CanAddSourceClick()
		{
			if (SelectedMixerConfig == null || SelectedItem == null)
			{
				return false;
			}

			// The same filter as in AddSourceClick; the command is disabled once every mixer
			// source is used by the scene.
			var available_sources = SelectedMixerConfig.Sources.Where(vs => SelectedItem.Sources.All(ss => ss.VideoSourceId != vs.Id)).ToList();
			return available_sources.Any();
		}

		private void EditSourceClick()
		{
			if(SelectedSourceConfig == null || SelectedMixerConfig == null)
			{
				return;
			}

			// The dialog edits a copy; on OK the values are copied back, so the same object stays
			// in the list and stays selected.
			var edited_source = new SceneSourceConfig().UpdateFrom(SelectedSourceConfig);
			// Unlike adding, the edit dialog is given all mixer sources, not only the unused ones.
			var dialog_vm = new SceneSourceEditorDialogViewModel(EditorDialogMode.Edit, edited_source, SelectedMixerConfig.Sources, PluginConfig.Detectors, PluginConfig.Devices);
			var result = VisualRadioDialogManager.ShowDialog(dialog_vm, CurrentWindow, false);

			if (result != true)
			{
				return;
			}

			SelectedSourceConfig.UpdateFrom(edited_source);
			HasChanges = true;
		}

		private void DeleteSourceClick()
		{
			var source = SelectedSourceConfig;
			if (source == null || SelectedItem == null || !SelectedItem.Sources.Contains(source))
			{
				return;
			}

			SelectedItem.Sources.Remove(source);
			// Selection moves to the first remaining source, or null when none are left.
			SelectedSourceConfig = SelectedItem.Sources.FirstOrDefault();
			HasChanges = true;
		}

		#endregion
	}
}
