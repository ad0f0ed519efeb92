/*
 * Holds the plugin configuration as one Json.NET object: only members marked JsonProperty are
 * serialized, under the names given there. Each wrapped property raises a BaseNotifier change
 * notification only when the new value differs from the stored one, so bound views refresh without
 * redundant events; LastSettingsTabIndex is a plain auto-property and raises nothing. The
 * constructor gives every collection an empty instance, while the id storage, the version and the
 * second player id start null.
 */
using CommonUtils;

using Newtonsoft.Json;
using System.Collections.ObjectModel;

using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using ExternalConditions = VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;


namespace VisualRadioPlugin.BL.Models
{
	/// <summary>
	/// Модель конфигурации плагина
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class PluginConfig : BaseNotifier
	{
		/// <summary>
		/// Актуальная версия конфигурации
		/// </summary>
		public const string CONFIG_VERSION = "1";

		/// <summary>
		/// Starts null, so a config built by the constructor has no version until ConfigVersion is
		/// set; CONFIG_VERSION is not applied here.
		/// </summary>
		private string _configVersion;
		/// <summary>
		/// No storage is created here; IdStorage stays null until something assigns it, for example
		/// deserialization.
		/// </summary>
		private ModelIdStorage _idStorage;
		/// <summary>
		/// Player 1 has a default id and is serialized under the key playerId, not player1Id.
		/// </summary>
		private string _player1Id = "NotifyPlayer";
		private string _player2Id;
		private ObservableCollection<SceneConfig> _scenes;
		private ObservableCollection<MixerConfig> _mixers;
		private ObservableCollection<DetectorConfig> _detectors;
		private ObservableCollection<ActionSequenceConfig> _actionSequences;
		private ObservableCollection<ExternalConditions.ExternalConditionConfig> _externalConditions;
		private ObservableCollection<DeviceConfig> _devices;
		/// <summary>
		/// Конструктор класса
		/// </summary>
		public PluginConfig()
		{
			// Assigned through the setters, so each line also raises a change notification for its
			// property.
			Scenes = new ObservableCollection<SceneConfig>();
			Mixers = new ObservableCollection<MixerConfig>();
			Detectors = new ObservableCollection<DetectorConfig>();
			ActionSequences = new ObservableCollection<ActionSequenceConfig>();
			ExternalConditions = new ObservableCollection<ExternalConditions.ExternalConditionConfig>();
			Devices = new ObservableCollection<DeviceConfig>();
		}

		/// <summary>
		/// Значение версии конфигурации
		/// </summary>
		[JsonProperty(PropertyName = "configVersion")]
		public string ConfigVersion
		{
			get => _configVersion;
			set
			{
				// Strings compare by value, so setting identical text again raises nothing.
				if (value == _configVersion)
					return;
				_configVersion = value;
				OnPropertyChanged(nameof(ConfigVersion));
			}
		}

		/// <summary>
		/// Хранилище идентификаторов моделей
		/// </summary>
		[JsonProperty(PropertyName = "idStorage")]
		public ModelIdStorage IdStorage
		{
			get => _idStorage;
			set
			{
				// Object.Equals falls back to reference equality, since ModelIdStorage does not
				// override Equals: the same instance is ignored, but a new instance with equal
				// counters still notifies.
				if (Equals(value, _idStorage))
					return;
				_idStorage = value;
				OnPropertyChanged(nameof(IdStorage));
			}
		}

		/// <summary>
		/// Идентификатор плеера 1
		/// </summary>
		[JsonProperty(PropertyName = "playerId")]
		public string Player1Id
		{
			get => _player1Id;
			set
			{
				if (value == _player1Id)
					return;
				_player1Id = value;
				OnPropertyChanged(nameof(Player1Id));
			}
		}

		/// <summary>
		/// Идентификатор плеера 2
		/// </summary>
		[JsonProperty(PropertyName = "player2Id")]
		public string Player2Id
		{
			get => _player2Id;
			set
			{
				if (value == _player2Id)
					return;
				_player2Id = value;
				OnPropertyChanged(nameof(Player2Id));
			}
		}

		/// <summary>
		/// Индекс последней настройки области
		/// </summary>
		[JsonProperty(PropertyName = "lastSettingsTabIndex")]
		public int LastSettingsTabIndex { get; set; }

		/// <summary>
		/// Сцены
		/// </summary>
		[JsonProperty(PropertyName = "scenes")]
		public ObservableCollection<SceneConfig> Scenes
		{
			get => _scenes;
			set
			{
				// Same reference check for collections: a replacement list with equal contents
				// still notifies, while adding or removing items raises only the collection's own
				// events, not a change of this property.
				if (Equals(value, _scenes))
					return;
				_scenes = value;
				OnPropertyChanged(nameof(Scenes));
			}
		}

		/// <summary>
		/// Микшеры
		/// </summary>
		[JsonProperty(PropertyName = "mixers")]
		public ObservableCollection<MixerConfig> Mixers
		{
			get => _mixers;
			set
			{
				if (Equals(value, _mixers))
					return;
				_mixers = value;
				OnPropertyChanged(nameof(Mixers));
			}
		}

		/// <summary>
		/// Детекторы
		/// </summary>
		[JsonProperty(PropertyName = "detectors")]
		public ObservableCollection<DetectorConfig> Detectors
		{
			get => _detectors;
			set
			{
				if (Equals(value, _detectors))
					return;
				_detectors = value;
				OnPropertyChanged(nameof(Detectors));
			}
		}

		/// <summary>
		/// Последовательности действий
		/// </summary>
		[JsonProperty(PropertyName = "actionSequences")]
		public ObservableCollection<ActionSequenceConfig> ActionSequences
		{
			get => _actionSequences;
			set
			{
				if (Equals(value, _actionSequences))
					return;
				_actionSequences = value;
				OnPropertyChanged(nameof(ActionSequences));
			}
		}

		/// <summary>
		/// Внешние условия
		/// </summary>
		[JsonProperty(PropertyName = "externalConditions")]
		public ObservableCollection<ExternalConditions.ExternalConditionConfig> ExternalConditions
		{
			get => _externalConditions;
			set
			{
				if (Equals(value, _externalConditions))
					return;
				_externalConditions = value;
				OnPropertyChanged(nameof(ExternalConditions));
			}
		}

		/// <summary>
		/// Устройства
		/// </summary>
		[JsonProperty(PropertyName = "devices")]
		public ObservableCollection<DeviceConfig> Devices
		{
			get => _devices;
			set
			{
				if (Equals(value, _devices))
					return;
				_devices = value;
				OnPropertyChanged(nameof(Devices));
			}
		}
	}
}
