/*
 * Holds a named video source whose mixer-specific settings travel as a JSON string in ConfigJson,
 * which VmixVideoSourceConfig parses and rewrites. Opt-in serialization writes only members marked
 * JsonProperty.
 */
using CommonUtils.Helpers.JsonHelpers;
using CommonUtils.ModelProviders;
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs
{
    [JsonObject(MemberSerialization.OptIn)]
    public class VideoSourceConfig : BaseNamedModel
    {
        #region Fields



        #endregion

        #region Properties

        [JsonProperty(PropertyName = "config")]
        [JsonConverter(typeof(JsonObjectToStringJsonConverter))]
        public string ConfigJson { get; set; }

        #endregion

        #region Commands
        #endregion

        #region Constructors
        #endregion
    }
}
