/*
 * Camera control protocols, displayed through their descriptions by EnumToDescriptionConverter;
 * most descriptions are fixed text with the transport in brackets, while Emulation's comes
 * localized from resources.
 */
using System.ComponentModel;
using Solrovan.Helpers;
using VisualRadioPlugin.Converters;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.BL.Models.Configs.DeviceConfigs
{
    [TypeConverter(typeof(EnumToDescriptionConverter))]
    public enum CameraProtocolType
    {
        /// <summary>
        /// None's description is empty, so it displays as blank.
        /// </summary>
        [Description("")]
        None,
        
        [Description("PTZOptics (TCP)")]
        Visca,

        [Description("Panasonic (HTTP CGI)")]
        Panasonic,

        [Description("JVC (HTTP CGI)")]
        ViscaJvc,

        [LocalizedDescription(nameof(Resources.Emulation), typeof(Resources))]
        Emulation,

        [Description("TeleView (TCP)")]
        TeleView,

        [Description("Datavideo (TCP)")]
        DataVideo,

        [Description("Canon(Sony) Visca over IP (UDP)")]
        Canon,

        [Description("PTZOptics (UDP)")]
        PtzOptics
    }
}
