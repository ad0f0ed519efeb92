/*
 * Off/On switch pinned to 0 and 1, each with a localized description from resources.
 */
using Solrovan.Helpers;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
	public enum ModeAction
	{
		[LocalizedDescription(nameof(Resources.Off), typeof(Resources))]
		Off = 0,

		[LocalizedDescription(nameof(Resources.On), typeof(Resources))]
		On = 1
	}
}
