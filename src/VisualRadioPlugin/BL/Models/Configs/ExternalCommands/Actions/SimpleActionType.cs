/*
 * Ten kinds of simple actions covering scene activation, mode switches, mixer source playback,
 * custom vMix commands and device presets, each labelled by a localized resource description.
 */
using Solrovan.Helpers;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    public enum SimpleActionType
    {
        /// <summary>
        /// SetScene displays as ActivateScene, its resource key differing from the member name.
        /// </summary>
        [LocalizedDescription(nameof(Resources.ActivateScene), typeof(Resources))]
        SetScene,
        [LocalizedDescription(nameof(Resources.SetSceneAutoMode), typeof(Resources))]
        SetAutoMode,

        [LocalizedDescription(nameof(Resources.SetGraphicsMode), typeof(Resources))]
        SetGraphicsMode,
        [LocalizedDescription(nameof(Resources.SetLowerThirdMode), typeof(Resources))]
        SetLowerThirdMode,
        [LocalizedDescription(nameof(Resources.SetStreamMode), typeof(Resources))]
        SetStreamMode,
        [LocalizedDescription(nameof(Resources.SetRecordMode), typeof(Resources))]
        SetRecordMode,
        [LocalizedDescription(nameof(Resources.PlayMixerSource), typeof(Resources))]
        PlayMixerSource,
        [LocalizedDescription(nameof(Resources.PlayMixerSourceWithTexts), typeof(Resources))]
        PlayMixerSourceWithTexts,
        
		/// <summary>
		/// Values are implicit ordinals, so reordering or inserting members changes the numbers of
		/// those that follow.
		/// </summary>
		[LocalizedDescription(nameof(Resources.SendCustomVmixCommand), typeof(Resources))]
        SendCustomVmixCommand,
		
		[LocalizedDescription(nameof(Resources.ActivateDevicePreset), typeof(Resources))]
		ActivateDevicePreset
    }
}
