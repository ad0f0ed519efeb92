using System.Collections.Generic;
using System.Linq;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;

namespace VisualRadioPlugin.BL.Models
{
	/// <summary>
	/// Класс расширения для модели конфигурации плагина
	/// </summary>
	public static class PluginConfigExtensions
	{
		/// <summary>
		/// Сцены, к которым привязан микшер
		/// </summary>
		/// <param name="plugin_config">Конфигурация плагина</param>
		/// <param name="config">Конфигурация микшера</param>
		/// <returns>Список сцен</returns>
		public static IReadOnlyList<string> GetRelationScenes(this PluginConfig plugin_config, MixerConfig config)
		{
			// Every method here returns names and gives an empty list when the collection is null.
			// Only the top-level collection is null-checked, so each scene's Sources and each
			// sequence's SimpleActions must be non-null. Ids are unique only within one model
			// type, so each query compares an id of the matching kind.
			return plugin_config.Scenes?.Where(x => x.MixerId == config.Id).Select(x => x.Name).ToList() ?? new List<string>();
		}

		/// <summary>
		/// Внешние действия, к которым привязан микшер
		/// </summary>
		/// <param name="plugin_config">Конфигурация плагина</param>
		/// <param name="config">Конфигурация микшера</param>
		/// <returns>Список действий</returns>
		public static IReadOnlyList<string> GetRelationExternalActions(this PluginConfig plugin_config, MixerConfig config)
		{
			// Actions whose parameters do not implement IMixerBaseAction are skipped by the type
			// pattern.
			return plugin_config.ActionSequences?
					   .Where(x => x.SimpleActions.Any(y => y.ActionParams is IMixerBaseAction z && z.MixerId == config.Id))
					   .Select(x => x.Name)
					   .ToList() ??
				   new List<string>();
		}

		/// <summary>
		/// Внешние действия, к которым привязана сцена
		/// </summary>
		/// <param name="plugin_config">Конфигурация плагина</param>
		/// <param name="config">Конфигурация сцены</param>
		/// <returns>Список действий</returns>
		public static IReadOnlyList<string> GetRelationExternalActions(this PluginConfig plugin_config, SceneConfig config)
		{
			return plugin_config.ActionSequences?
					   .Where(x => x.SimpleActions.Any(y => y.ActionParams is ISceneBaseAction z && z.SceneId == config.Id))
					   .Select(x => x.Name)
					   .ToList() ??
				   new List<string>();
		}

		/// <summary>
		/// Сцены, к которым привязан детектор
		/// </summary>
		/// <param name="plugin_config">Конфигурация плагина</param>
		/// <param name="config">Конфигурация детектора</param>
		/// <returns>Список сцен</returns>
		public static IReadOnlyList<string> GetRelationScenes(this PluginConfig plugin_config, DetectorConfig config)
		{
			// Any stops at the first matching source, so a scene is listed once even if several of
			// its sources use the detector.
			return plugin_config.Scenes?
					   .Where(x => x.Sources.Any(s => s.DetectorIds.Contains(config.Id)))
. Select(x => x.Name)
					   .ToList() ??
				   new List<string>();
		}

		/// <summary>
		/// Сцены, к которым привязано устройство
		/// </summary>
		/// <param name="plugin_config">Конфигурация плагина</param>
		/// <param name="config">Конфигурация устройства</param>
		/// <returns>Список сцен</returns>
		public static IReadOnlyList<string> GetRelationScenes(this PluginConfig plugin_config, DeviceConfig config)
		{
			// A source without DeviceIdModel gives null here, which never equals a non-null Id.
			return plugin_config.Scenes?
					   .Where(x => x.Sources.Any(s => s.DeviceIdModel?.Id == config.Id))
					   .Select(x => x.Name)
					   .ToList() ??
				   new List<string>();
		}

		/// <summary>
		/// Внешние действия, к которым привязано устройство
		/// </summary>
		/// <param name="plugin_config">Конфигурация плагина</param>
		/// <param name="config">Конфигурация устройства</param>
		/// <returns>Список действий</returns>
		public static IReadOnlyList<string> GetRelationExternalActions(this PluginConfig plugin_config, DeviceConfig config)
		{
			return plugin_config.ActionSequences?
					   .Where(x => x.SimpleActions.Any(y => y.ActionParams is IDeviceBaseAction z && z.DeviceId == config.Id))
					   .Select(x => x.Name)
					   .ToList() ??
				   new List<string>();
		}

		/// <summary>
		/// Сцены, к которым привязана настройка устройства
		/// </summary>
		/// <param name="plugin_config">Конфигурация плагина</param>
		/// <param name="config">Конфигурация настройки устройства</param>
		/// <returns>Список сцен</returns>
		public static IReadOnlyList<string> GetRelationScenes(this PluginConfig plugin_config, DevicePresetConfig config)
		{
			// A scene counts if the preset is a source's default or appears among that source's
			// presets.
			return plugin_config.Scenes?
					   .Where(x => x.Sources.Any(s => s.DeviceDefaultPresetId == config.Id || s.DevicePresets.Any(p => p.PresetIdModel?.Id == config.Id)))
					   .Select(x => x.Name)
					   .ToList() ??
				   new List<string>();
		}

		/// <summary>
		/// Внешние действия, к которым привязана настройка устройства
		/// </summary>
		/// <param name="plugin_config">Конфигурация плагина</param>
		/// <param name="config">Конфигурация устройства</param>
		/// <returns>Список действий</returns>
		public static IReadOnlyList<string> GetRelationExternalActions(this PluginConfig plugin_config, DevicePresetConfig config)
		{
			// This matches on PresetId, while the device overload matches on DeviceId of the same
			// interface.
			return plugin_config.ActionSequences?
					   .Where(x => x.SimpleActions.Any(y => y.ActionParams is IDeviceBaseAction z && z.PresetId == config.Id))
					   .Select(x => x.Name)
					   .ToList() ??
				   new List<string>();
		}
	}
}
