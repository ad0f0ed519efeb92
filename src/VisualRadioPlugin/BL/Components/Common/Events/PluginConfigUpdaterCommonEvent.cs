/*
 * Event carrying a plugin config, an Info event with no guid by default; ConfigRepository raises
 * it whenever its cached config changes.
 */
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Common.Events
{
	public class PluginConfigUpdaterCommonEvent : BaseLocalEvent
	{
		public PluginConfig PluginConfig { get; }

		public PluginConfigUpdaterCommonEvent(object sender, PluginConfig plugin_config, LocalEventType type = LocalEventType.Info, System.Guid? guid = null)
			: base(sender, type, guid)
		{
			PluginConfig = plugin_config;
		}
	}
}
