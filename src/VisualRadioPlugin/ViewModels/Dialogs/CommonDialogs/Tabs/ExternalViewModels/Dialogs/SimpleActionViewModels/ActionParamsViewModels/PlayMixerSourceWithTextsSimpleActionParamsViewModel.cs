/*
 * Extends the mixer-source editor with an editable list of text lines. The lines are held as items
 * in TextItems and written to Texts only when UpdateParamsFromViewModel runs. The selected index
 * drives Add, Delete and InsertText. SelectedTextSelectionStart gives the offset where InsertText
 * puts a string.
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
	public class PlayMixerSourceWithTextsSimpleActionParamsViewModel : PlayMixerSourceSimpleActionParamsViewModel
	{
		public ObservableCollection<GenericItem<string>> TextItems { get; }

		public ICommand AddCommand { get; }
		public ICommand DeleteCommand { get; }
		public ICommand InsertTextClickCommand { get; }

		private readonly PlayMixerSourceWithTextsSimpleActionParams _actionParamsWithText;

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
	            // The old caret offset may not fit the newly selected line, so it is reset to the
	            // start.
	            SelectedTextSelectionStart = 0;
	            OnPropertyChanged(nameof(SelectedTextItemIndex));
	        }
	    }

		/// <summary>
		/// Has no change notification. InsertText reads it as the insertion offset.
		/// </summary>
		public int SelectedTextSelectionStart { get; set; }

		public PlayMixerSourceWithTextsSimpleActionParamsViewModel(PlayMixerSourceWithTextsSimpleActionParams action_params, PluginConfig plugin_config)
			: base(action_params, plugin_config)
		{
			_actionParamsWithText = action_params;

			TextItems = new ObservableCollection<GenericItem<string>>(_actionParamsWithText.Texts.Select(x => new GenericItem<string>(x)));
			// The list always starts with at least one line to edit.
			if (TextItems.Count is 0)
			{
				TextItems.Add(new GenericItem<string>(string.Empty));
			}

			AddCommand = new RelayCommand(Add);
			DeleteCommand = new RelayCommand(Delete, CanDelete);
			InsertTextClickCommand = new RelayCommand(new Action<object>(InsertText));

			// Overlay is forced to 1 when unset, so EnableOverlay reads true whenever this editor
			// opens.
			if (!action_params.Overlay.HasValue)
			{
				action_params.Overlay = 1;
			}
		}

		private void InsertText(object obj)
		{
			string text = obj as string;
			if (text == null)
			{
				return;
			}

			// Nothing is inserted when no valid line is selected.
			if (TextItems.Count == 0 || SelectedTextItemIndex < 0 || SelectedTextItemIndex >= TextItems.Count)
			{
				return;
			}

			GenericItem<string> text_item = TextItems[SelectedTextItemIndex];
			// SelectedTextSelectionStart must lie between 0 and the line's length, or
			// string.Insert throws.
			string new_text = text_item.Value.Insert(SelectedTextSelectionStart, text);
			text_item.Value = new_text;
		}

		private void Add()
		{
			GenericItem<string> item = new GenericItem<string>(string.Empty);
			// The new line goes just after the selection. With three lines, index 1 inserts at 2,
			// and index 2 appends. With index -1, the line is inserted at 0.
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
			// The selection moves to the previous line. With three lines, deleting index 2 selects
			// 1, and deleting index 0 selects 0. An emptied list gives -1.
			SelectedTextItemIndex = TextItems.Any() ? Math.Max(cur - 1, 0) : -1;
		}

		public bool CanDelete()
		{
			// Uses the same bounds as the guard in Delete.
			return SelectedTextItemIndex >= 0 && TextItems.Count > SelectedTextItemIndex;
		}

		public override void UpdateParamsFromViewModel()
		{
			// Replaces Texts with a new list built from the current line values.
			_actionParamsWithText.Texts = TextItems.Select(x => x.Value).ToList();
		}
	}
}
