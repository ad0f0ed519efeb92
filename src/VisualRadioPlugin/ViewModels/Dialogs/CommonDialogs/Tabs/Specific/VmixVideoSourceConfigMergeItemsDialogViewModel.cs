/*
 * Subclasses the generic merge dialog for VmixVideoSourceConfig items, passing the new merge
 * models and old models to the base class and setting only the window title and the three caption
 * texts it shows.
 */
using System.Collections.Generic;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerSourceConfigs;
using VisualRadioPlugin.Properties;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Common.MergeViews;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.Specific
{
	public sealed class VmixVideoSourceConfigMergeItemsDialogViewModel : MergeItemsDialogViewModel<VmixVideoSourceConfig>
	{
		public VmixVideoSourceConfigMergeItemsDialogViewModel(List<MergeItemViewModel<VmixVideoSourceConfig>> merge_models, List<VmixVideoSourceConfig> old_models) : base(merge_models, old_models)
		{
			base.WindowTitle = Resources.VideoSourceMatching;
			NewModelsHeader = Resources.NewVideoSources;
			OldModelsHeader = Resources.MatchedOldVideoSources;
			OldUnusedModelsText = Resources.OldUnmathcedSourcesDD;
		}
	}
}
