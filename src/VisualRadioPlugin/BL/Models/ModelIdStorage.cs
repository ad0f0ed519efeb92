using Newtonsoft.Json;


namespace VisualRadioPlugin.BL.Models
{
	/// <summary>
	/// Хранилище идентификаторов
	/// Должен быть гарантированна уникальность идентификаторов, хотя бы у однотипных моделей
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class ModelIdStorage
	{
		/// <summary>
		/// Конструктор класса
		/// </summary>
		public ModelIdStorage()
		{
		}


		/// <summary>
		/// Гарантирует уникальность идентификаторов SceneConfig
		/// </summary>
		[JsonProperty(PropertyName = "sceneConfigId")]
		public int SceneConfigId { get; set; }

		/// <summary>
		/// Гарантирует уникальность идентификаторов SceneSourceConfig
		/// </summary>
		[JsonProperty(PropertyName = "sceneSourceConfigId")]
		public int SceneSourceConfigId { get; set; }

		/// <summary>
		/// Гарантирует уникальность идентификаторов MixerConfig
		/// </summary>
		[JsonProperty(PropertyName = "mixerConfigId")]
		public int MixerConfigId { get; set; }

		/// <summary>
		/// Гарантирует уникальность идентификаторов VideoSourceConfig
		/// </summary>
		[JsonProperty(PropertyName = "videoSourceConfigId")]
		public int VideoSourceConfigId { get; set; }

		/// <summary>
		/// Гарантирует уникальность идентификаторов DetectorConfig
		/// </summary>
		[JsonProperty(PropertyName = "detectorConfigId")]
		public int DetectorConfigId { get; set; }

		/// <summary>
		/// Гарантирует уникальность идентификаторов ActionSequenceConfig
		/// </summary>
		[JsonProperty(PropertyName = "externalActionId")]
		public int ExternalActionId { get; set; }

		/// <summary>
		/// Гарантирует уникальность идентификаторов ExternalConditionConfig
		/// </summary>
		[JsonProperty(PropertyName = "externalConditionId")]
		public int ExternalConditionId { get; set; }

		/// <summary>
		/// Гарантирует уникальность идентификаторов ActionSequenceConfig
		/// </summary>
		[JsonProperty(PropertyName = "actionSequenceConfigId")]
		public int ActionSequenceConfigId { get; set; }

		/// <summary>
		/// Гарантирует уникальность идентификаторов DeviceConfig
		/// </summary>
		[JsonProperty(PropertyName = "deviceConfigId")]
		public int DeviceConfigId { get; set; }

		/// <summary>
		/// Гарантирует уникальность идентификаторов DevicePresetConfig
		/// </summary>
		[JsonProperty(PropertyName = "devicePresetConfigId")]
		public int DevicePresetConfigId { get; set; }
	}
}
