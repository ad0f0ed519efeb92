using System;
using Newtonsoft.Json;

namespace VisualRadioPlugin.Drivers
{
	/// <summary>
	/// Базовый класс-контейнер для хранения и JSON-сериализации/десериализации параметров объектива камеры
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class BaseCameraPreset
	{
		/// <summary>
		/// Идентификатор пресета в Mongo
		/// </summary>
		[JsonProperty("id")]
		public virtual string Id { get; set; }

		/// <summary>
		/// Id пресета в MDB (из старой реализации)
		/// </summary>
		[Obsolete("Id пресета в MDB (из старой реализации)")]
		[JsonProperty("internalId")]
		public virtual string InternalId { get; set; }

		/// <summary>
		/// Наименование пресета
		/// </summary>
		[JsonProperty("name")]
		public virtual string Name { get; set; }

		/// <summary>
		/// Идентификатор камеры в Mongo
		/// </summary>
		[JsonProperty("cameraId")]
		public virtual string CameraId { get; set; }
	}
}
