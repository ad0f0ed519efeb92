/*
 * Hands out sequential integer ids for configuration models: the model's runtime type picks one
 * counter in the shared ModelIdStorage, which is incremented and returned, so each kind of model
 * is numbered separately.
 */
using CommonUtils.ModelProviders;

using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using ExternalConditions = VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;
using System;


namespace VisualRadioPlugin.BL.Models
{
	/// <summary>
	/// Поставщик номера идентификаторов
	/// </summary>
	public class ModelIdProvider
	{
		private readonly ModelIdStorage _storage;

		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="storage">Хранилище идентификаторов</param>
		public ModelIdProvider(ModelIdStorage storage)
		{
			// Kept by reference, so generated ids advance the counters seen by every holder of
			// this storage.
			_storage = storage;
		}

		/// <summary>
		/// Сгенерировать следующий идентификатор
		/// </summary>
		/// <param name="model">Модель для генерации идентификатора</param>
		/// <returns>Следующий идентификатор</returns>
		public int GenerateId(BaseModel model)
		{
			switch (model)
			{
				case SceneConfig _:
					// Pre-increment: a counter at 0 returns 1 and is left at 1, so a fresh storage
					// numbers each kind from 1.
					return ++_storage.SceneConfigId;

				case SceneSourceConfig _:
					return ++_storage.SceneSourceConfigId;

				case MixerConfig _:
					return ++_storage.MixerConfigId;

				case VideoSourceConfig _:
					return ++_storage.VideoSourceConfigId;

				case DetectorConfig _:
					return ++_storage.DetectorConfigId;

				// This is the ActionSequenceConfig from the Actions namespace and it uses
				// ExternalActionId; the one from Conditions below uses ActionSequenceConfigId.
				case ActionSequenceConfig _:
					return ++_storage.ExternalActionId;

				case ExternalConditions.ExternalConditionConfig _:
					return ++_storage.ExternalConditionId;

				case ExternalConditions.ActionSequenceConfig _:
					return ++_storage.ActionSequenceConfigId;

				case DeviceConfig _:
					return ++_storage.DeviceConfigId;

				case DevicePresetConfig _:
					return ++_storage.DevicePresetConfigId;

				// Reached by any other type and by a null model, since no type pattern matches
				// null.
				default:
					throw new ArgumentException();
			}
		}
	}
}
