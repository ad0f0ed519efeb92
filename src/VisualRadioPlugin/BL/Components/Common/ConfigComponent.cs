/*
 * Holds the currently applied scene configuration and raises a property-change notification only
 * when a different configuration object is assigned.
 */
using System.Runtime.CompilerServices;
using VisualRadioPlugin.BL.Models.Configs;
using CommonUtils;
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Components.Common
{
	public class ConfigComponent : BaseNotifier
	{


		private SceneConfig _sceneConfig;
		public SceneConfig SceneConfig
		{
			get { return _sceneConfig; }
			set
			{
				if (Equals( value, _sceneConfig ))
					return;

				_sceneConfig = value;
				OnPropertyChanged();
			}
		}
	}
}
