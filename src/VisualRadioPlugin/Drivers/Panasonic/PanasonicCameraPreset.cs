/*
 * Extends the VISCA preset with a playback speed and a shutter sync-scan flag plus its value, each
 * under a fixed JSON name. Opt-in mode serializes only members marked with JsonProperty.
 */
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Newtonsoft.Json;
using VisualRadioPlugin.Drivers.Visca;

namespace VisualRadioPlugin.Drivers.Panasonic
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PanasonicCameraPreset : ViscaCameraPreset
    {
        [JsonPropertyAttribute(PropertyName = "playbackSpeed")]
        public int PlaybackSpeed { get; set; }

        [JsonPropertyAttribute(PropertyName = "shutterSyncScan")]
        public bool ShutterSyncScan { get; set; }

        [JsonPropertyAttribute(PropertyName = "shutterSyncScanValue")]
        public int ShutterSyncScanValue { get; set; }
    }
}
