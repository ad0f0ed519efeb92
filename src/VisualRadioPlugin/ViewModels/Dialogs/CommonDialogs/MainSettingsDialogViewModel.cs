/*
 * Builds the plugin settings dialog as a list of tab view models that all share one PluginConfig
 * and one ModelIdProvider. The constructor always creates the mixer, detector and plugin-settings
 * tabs. It adds the camera, scene and external-action tabs only when the matching license check
 * passes, then loads the model and picks the starting tab. Loading, validation and saving are
 * handed to each tab. Validation and saving succeed only if every tab agrees. Closing asks for
 * confirmation when the dialog was not accepted and some tab reports unsaved changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WpfUtils.Windows.BaseViewModels.Dialogs;
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs
{
	/// <summary>
	/// Окно настроек.
	/// </summary>
	public sealed class MainSettingsDialogViewModel : BaseEditorDialogViewModel
	{
		private Window _currentWindow;
		private BaseTabEditorDialogViewModel _selectedTab;

		/// <inheritdoc />
		/// <summary>
		/// Модель настроек.
		/// </summary>
		public PluginConfig Model { get; }

		public override string WindowTitle { get; set; }

		/// <summary>
		/// Вкладки.
		/// </summary>
		public List<BaseTabEditorDialogViewModel> Tabs { get; }

		/// <summary>
		/// Выбранная вкладка.
		/// </summary>
		public BaseTabEditorDialogViewModel SelectedTab
		{
			get => _selectedTab;
			set
			{
				// Reassigning the tab that is already selected returns here, so it is not reloaded
				// and no notification is raised.
				if (Equals(value, _selectedTab))
				{
					return;
				}

				_selectedTab = value;
				// Every real change of selection calls TabModelToViewModel on the newly selected
				// tab before the UI is notified.
				_selectedTab.TabModelToViewModel();
				OnPropertyChanged();
			}
		}

		public override Window CurrentWindow
		{
			get => _currentWindow;
			set
			{
				_currentWindow = value;
				// Every tab gets the same window as the dialog.
				Tabs.ForEach(x => x.CurrentWindow = value);
			}
		}

		public override bool CanCloseWindow
		{
			get
			{
				// An accepted dialog closes without asking.
				if (CurrentWindow?.DialogResult == true)
				{
					return true;
				}

				if (Tabs.All(x => !x.HasChanges))
				{
					return true;
				}

				// The default button is No, so the dialog closes only when the user explicitly
				// answers Yes.
				return MessageBox.Show(Properties.Resources.СloseWithoutSavingQuestion,
					       Properties.Resources.Warning, MessageBoxButton.YesNo,
					       MessageBoxImage.Question, MessageBoxResult.No)
				       == MessageBoxResult.Yes;
			}
		}

        /// <inheritdoc />
        public MainSettingsDialogViewModel(string window_title, PluginConfig plugin_config, StateComponent state_component, ILocalEventManager event_manager)
		{
			Model = plugin_config;
			WindowTitle = window_title;

			// A missing id storage is created before the provider is built, so every tab shares
			// one provider over the same storage.
			if (Model.IdStorage is null)
			{
				Model.IdStorage = new ModelIdStorage();
			}

			var idProvider = new ModelIdProvider(Model.IdStorage);

			Tabs = new List<BaseTabEditorDialogViewModel>
			{
				new MixersSettingTabViewModel(Properties.Resources.VideoMixers, Model, idProvider),
				new DetectorSettingTabViewModel(Properties.Resources.AudioDetectors, Model, idProvider)
			};

			if (VisualRadioPluginLicenseChecker.HasCameraControlLicense)
			{
				Tabs.Add(new DeviceSettingTabViewModel(Properties.Resources.Cameras, Model, idProvider, state_component, event_manager));
			}

			if (VisualRadioPluginLicenseChecker.HasSceneManagerLicense)
			{
				Tabs.Add(new ScenesSettingTabViewModel(Properties.Resources.Scenes, Model, idProvider));
			}

			if (VisualRadioPluginLicenseChecker.HasActionManagerLicense)
			{
				Tabs.Add(new ExternalActionSettingTabViewModel(Properties.Resources.ExternalActions, Model, event_manager, idProvider));
			}

			Tabs.Add(new PluginSettingTabViewModel(Properties.Resources.PluginSettings, Model));

			ModelToViewModel();
		}

		/// <inheritdoc />
		protected override void ModelToViewModel()
		{
			Tabs.ForEach(x => x.TabModelToViewModel());

			// Index 0 also falls to the else branch, which picks Tabs[0] anyway. For example,
			// LastSettingsTabIndex 5 with only four tabs (unlicensed tabs omitted) also selects
			// the first tab, as does a negative index.
			if (0 < Model.LastSettingsTabIndex && Model.LastSettingsTabIndex < Tabs.Count)
			{
				SelectedTab = Tabs[Model.LastSettingsTabIndex];
			}
			else
			{
				SelectedTab = Tabs.FirstOrDefault();
			}
		}

		/// <inheritdoc />
		protected override bool CheckViewModel()
		{
			// All stops at the first tab that returns false, so later tabs are not checked.
			return Tabs.All(x => x.TabCheckViewModel());
		}

		/// <inheritdoc />
		protected override bool ViewModelToModel()
		{
			// All stops at the first failing tab, so later tabs are not saved.
			return Tabs.All(x => x.TabViewModelToModel());
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			// Tabs are disposed only on an explicit Dispose, not on the finalizer path. Null
			// entries are skipped.
			if (!disposing)
			{
				return;
			}

			foreach (var tab in Tabs)
			{
				tab?.Dispose();
			}
		}
	}
}
