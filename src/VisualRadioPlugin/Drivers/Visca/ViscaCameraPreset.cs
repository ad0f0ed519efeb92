using Newtonsoft.Json;
using System;

namespace VisualRadioPlugin.Drivers.Visca
{
    /// <summary>
    /// OptIn means only members marked with JsonProperty are read or written, so a new property
    /// without the attribute is silently dropped. The obsolete AutoMode keeps its attribute, so
    /// "autoMode" is still read and written alongside automaticExposureMode.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ViscaCameraPreset : BaseCameraPreset
    {
        /// <summary>
        /// Конструктор пресета
        /// </summary>
        public ViscaCameraPreset()
        {
            // Every construction assigns a fresh GUID. Json.NET also calls this constructor before
            // filling properties, so JSON without an Id gets a new one on each load.
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Позиция по вертикали
        /// </summary>
        [JsonProperty(PropertyName = "tiltPosition")]
        public int TiltPosition { get; set; }

        /// <summary>
        /// Скорость поворота камеры по вертикали
        /// </summary>
        [JsonProperty(PropertyName = "tiltSpeed")]
        public int TiltSpeed { get; set; }

        /// <summary>
        /// Положение по горизонтали
        /// </summary>
        [JsonProperty(PropertyName = "panPosition")]
        public int PanPosition { get; set; }

        /// <summary>
        /// Скорость горизонтального поворота камеры
        /// </summary>
        [JsonProperty(PropertyName = "panSpeed")]
        public int PanSpeed { get; set; }


        /// <summary>
        /// Соотвествует значению zoom камеры
        /// </summary>
        [JsonProperty(PropertyName = "zoomPosition")]
        public int ZoomPosition { get; set; }

        /// <summary>
        /// Скорость приближения камеры
        /// </summary>
        [JsonProperty(PropertyName = "zoomSpeed")]
        public int ZoomSpeed { get; set; }

        /// <summary>
        /// Автоматическая установка фокуса камеры
        /// </summary>
        [JsonProperty(PropertyName = "focusAuto")]
        public bool FocusAuto { get; set; }

        /// <summary>
        /// Установка фокуса камеры
        /// </summary>
        [JsonProperty(PropertyName = "focusPosition")]
        public int FocusPosition { get; set; }

        /// <summary>
        /// Скорость установки фокуса
        /// </summary>
        [JsonProperty(PropertyName = "focusSpeed")]
        public int FocusSpeed { get; set; }

        /// <summary>
        /// Автоматическая установка диафрагмы камеры
        /// </summary>
        [JsonProperty(PropertyName = "irisAuto")]
        public bool IrisAuto { get; set; }

        /// <summary>
        /// Положение диафрагмы камеры
        /// </summary>
        [JsonProperty(PropertyName = "irisPosition")]
        public int IrisPosition { get; set; }

        /// <summary>
        /// Автоматическая установка экспозиции камеры
        /// </summary>
        [JsonProperty(PropertyName = "automaticExposureMode")]
        public CameraExposureMode AutomaticExposureMode { get; set; }

        /// <summary>
        /// Не используется, нужно перезаписать на AutomaticExposureMode
        /// </summary>
        [JsonProperty(PropertyName = "autoMode")]
        [Obsolete("Use AutomaticExposureMode instead")]
        public bool AutoMode { get; set; }

        /// <summary>
        /// Значение настройки экспозиции камеры
        /// </summary>
        [JsonProperty(PropertyName = "shutterValue")]
        public int ShutterValue { get; set; }

        /// <summary>
        /// Значение настройки усиления камеры
        /// </summary>
        [JsonProperty(PropertyName = "gainValue")]
        public int GainValue { get; set; }

        /// <summary>
        /// Тип баланса белого камеры
        /// </summary>
        [JsonProperty(PropertyName = "whiteBalanceType")]
        public CameraWhiteBalanceType WhiteBalanceType { get; set; }

        /// <summary>
        /// Цветовая температура баланса белого
        /// </summary>
        [JsonProperty(PropertyName = "colorTempValue")]
        public int ColorTempValue { get; set; }

        /// <summary>
        /// Значение красного усиления при Manual WB
        /// </summary>
        [JsonProperty(PropertyName = "redGainValue")]
        public int RedGainValue { get; set; }

        /// <summary>
        /// Значение синего усиления при Manual WB
        /// </summary>
        [JsonProperty(PropertyName = "blueGainValue")]
        public int BlueGainValue { get; set; }
    }
}
