/*
 * Edits a PlayMixerSourceSimpleActionParams: mixer, mixer source, transition and optional overlay
 * number. Each setter writes straight into ActionParams, so ActionParams must be set before any
 * property is assigned. The mixer must be chosen before the source, because changing the mixer
 * clears the source.
 */
using System.Collections.Generic;
using System.Linq;
using CommonUtils.Helpers;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs.SimpleActionViewModels.ActionParamsViewModels
{
	public class PlayMixerSourceSimpleActionParamsViewModel : BaseActionParamsViewModel
	{
		public PlayMixerSourceSimpleActionParams ActionParams { get; }

		public List<int> Overlays { get; }

		public List<ValueDescription> TransitionDescriptions { get; }

		private ValueDescription _selectedTransition;
		public ValueDescription SelectedTransition
		{
			get => _selectedTransition;
			set
			{
				if (Equals(value, _selectedTransition))
				{
					return;
				}

				_selectedTransition = value;
				// A null selection falls back to SourceTransition.Cut.
				ActionParams.Transition = (SourceTransition)(_selectedTransition?.Value ?? SourceTransition.Cut);
				OnPropertyChanged(nameof(SelectedTransition));
			}
		}

		public bool EnableOverlay
		{
			get => ActionParams.Overlay.HasValue;
			set
			{
				// Turning the overlay off sets Overlay to null. Turning it on keeps an existing
				// number, or uses 1 if there is none.
				ActionParams.Overlay = value == false ? (int?)null : ActionParams.Overlay ?? 1;
				OnPropertyChanged(nameof(EnableOverlay));
			}
		}

		private MixerConfig _selectedMixerConfig;
		public MixerConfig SelectedMixerConfig
		{
			get => _selectedMixerConfig;
			set
			{
				if (Equals(value, _selectedMixerConfig))
				{
					return;
				}

				_selectedMixerConfig = value;
				// Sources belong to a mixer, so the old source is dropped. When a source was
				// selected, this sets MixerSourceId to -1 and MixerSourceName to null.
				SelectedSourceConfig = null;
				ActionParams.MixerId = value?.Id ?? -1;
				OnPropertyChanged(nameof(SelectedMixerConfig));
			}
		}

		private VideoSourceConfig _selectedSourceConfig;
		public VideoSourceConfig SelectedSourceConfig
		{
			get => _selectedSourceConfig;
			set
			{
				if (Equals(value, _selectedSourceConfig))
				{
					return;
				}

				_selectedSourceConfig = value;
				ActionParams.MixerSourceId = value?.Id ?? -1;
				ActionParams.MixerSourceName = value?.Name;
				OnPropertyChanged(nameof(SelectedSourceConfig));
			}
		}

		public PlayMixerSourceSimpleActionParamsViewModel(PlayMixerSourceSimpleActionParams action_params, PluginConfig plugin_config)
			: base(plugin_config)
		{
			// Fixed overlay numbers offered for selection.
			Overlays = new List<int> { 1, 2, 3, 4 };

			ActionParams = action_params;

			// If the saved MixerId matches no mixer, null equals the current null field, so the
			// setter returns and MixerId keeps its loaded value. The same holds for the source on
			// the next line.
			SelectedMixerConfig = PluginConfig.Mixers.FirstOrDefault(x => x.Id == action_params.MixerId);
			SelectedSourceConfig = SelectedMixerConfig?.Sources.FirstOrDefault(x => x.Id == action_params.MixerSourceId);

			TransitionDescriptions = EnumHelper.GetAllValuesAndDescriptions(typeof(SourceTransition)).ToList();
			// The description's value is converted to an unsigned number and compared with the
			// transition's integer value.
			SelectedTransition = TransitionDescriptions.FirstOrDefault(x => System.Convert.ToUInt32(x.Value) == (int)ActionParams.Transition);
		}

		/// <summary>
		/// The setters have already written every change, so nothing is copied here.
		/// </summary>
		public override void UpdateParamsFromViewModel()
		{

		}
	}
}
