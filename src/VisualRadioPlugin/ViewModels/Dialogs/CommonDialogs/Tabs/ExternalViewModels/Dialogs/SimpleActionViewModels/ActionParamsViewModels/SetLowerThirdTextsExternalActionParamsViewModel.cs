/*
 * Edits the text lines of a SetLowerThirdTextsSimpleActionParams. The lines are kept as items in
 * TextItems, and Texts is replaced only when UpdateParamsFromViewModel runs. The selected index
 * decides where Add inserts and which line Delete removes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs.SimpleActionViewModels.ActionParamsViewModels.Utils;
using WpfUtils.Notifiers;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs.SimpleActionViewModels.ActionParamsViewModels
{
	public class SetLowerThirdTextsExternalActionParamsViewModel : BaseActionParamsViewModel
	{
		public SetLowerThirdTextsSimpleActionParams ActionParams { get; }

		public ObservableCollection<GenericItem<string>> TextItems { get; }

		public ICommand AddCommand { get; }
		public ICommand DeleteCommand { get; }


		private int _selectedTextItemIndex;
		public int SelectedTextItemIndex
		{
			get => _selectedTextItemIndex;
			set
			{
				if (Equals(value, _selectedTextItemIndex))
				{
					return;
				}

				_selectedTextItemIndex = value;
				OnPropertyChanged(nameof(SelectedTextItemIndex));
			}
		}

		public SetLowerThirdTextsExternalActionParamsViewModel(SetLowerThirdTextsSimpleActionParams action_params, PluginConfig plugin_config)
			: base(plugin_config)
		{
			ActionParams = action_params;

			// Each saved text is wrapped in an item, so edits stay in the view model until they
			// are copied back.
			TextItems = new ObservableCollection<GenericItem<string>>(ActionParams.Texts.Select(x => new GenericItem<string>(x)));
			// An empty saved list still yields one blank line to type into.
			if (TextItems.Count is 0)
			{
				TextItems.Add(new GenericItem<string>(string.Empty));
			}

			AddCommand = new RelayCommand(Add);
			DeleteCommand = new RelayCommand(Delete, CanDelete);
		}

		private void Add()
		{
			GenericItem<string> item = new GenericItem<string>(string.Empty);
			// New lines go right after the selection. At or past the last index they are appended,
			// and index -1 inserts at 0.
			if (SelectedTextItemIndex + 1 >= TextItems.Count)
			{
				TextItems.Add(item);
			}
			else
			{
				TextItems.Insert(SelectedTextItemIndex + 1, item);
			}
			SelectedTextItemIndex = TextItems.IndexOf(item);
		}

		private void Delete()
		{
			if (SelectedTextItemIndex < 0 || TextItems.Count <= SelectedTextItemIndex)
			{
				return;
			}

			int cur = SelectedTextItemIndex;
			TextItems?.RemoveAt(SelectedTextItemIndex);
			// The previous line is selected after a delete. Deleting index 0 keeps 0, and deleting
			// the only line leaves -1.
			SelectedTextItemIndex = TextItems.Any() ? Math.Max(cur - 1, 0) : -1;
		}

		public bool CanDelete()
		{
			return SelectedTextItemIndex >= 0 && TextItems.Count > SelectedTextItemIndex;
		}

		/// <summary>
		/// Edits made in TextItems reach ActionParams only through this copy.
		/// </summary>
		public override void UpdateParamsFromViewModel()
		{
			ActionParams.Texts = TextItems.Select(x => x.Value).ToList();
		}
	}
}
