/*
 * Maps each command type to the pair of text prefixes the camera protocol uses, and creates
 * PanasonicCommand objects from them. Build looks up the pair and passes along the caller's
 * optional value. The PanasonicCommand constructor then validates the pairing and forms the
 * request path, so a malformed table entry only fails when its type is first built. Many queries
 * share their request prefix with the matching control and differ only in whether a value is
 * supplied, as with "#APC" for both pan-tilt entries.
 */
using System;
using System.Collections.Generic;

namespace VisualRadioPlugin.Drivers.Panasonic
{
    public static class PanasonicCommandFactory
    {
        /// <summary>
        /// Item1 is the request prefix and Item2 is the response prefix that GetResponseValue
        /// strips. Entries starting with '#' target aw_ptz and must have a response prefix without
        /// a colon; the rest must have one ending in a colon. Query entries often use a Q-prefixed
        /// request answered with an O-prefixed reply, such as "QSH" answered as "OSH:". Control
        /// entries repeat their colon-ended prefix so the value follows it directly.
        /// CameraInformation holds empty strings, which are accepted only because PanasonicCommand
        /// skips validation for that type.
        /// </summary>
        private static readonly Dictionary<PanasonicCommandType, Tuple<string, string>> _dictionary =
            new Dictionary<PanasonicCommandType, Tuple<string, string>>
            {
                [PanasonicCommandType.ModelNumberQuery] = new Tuple<string, string>("QID", "OID:"),
                [PanasonicCommandType.SoftwareVersionQuery] = new Tuple<string, string>("QSV", "QSV:"),
                [PanasonicCommandType.CameraInformation] = new Tuple<string, string>(string.Empty, string.Empty),
                
                [PanasonicCommandType.PowerOnStandbyControl] = new Tuple<string, string>("#O", "p"),
                [PanasonicCommandType.PowerOnStandbyQuery] = new Tuple<string, string>("#O", "p"),
            
                [PanasonicCommandType.PanTiltPositionControl] = new Tuple<string, string>("#APC", "aPC"),
                [PanasonicCommandType.PanTiltPositionQuery] = new Tuple<string, string>("#APC", "aPC"),
                [PanasonicCommandType.PanSpeedControl] = new Tuple<string, string>("#P", "pS"),
                [PanasonicCommandType.TiltSpeedControl] = new Tuple<string, string>("#T", "tS"),
                [PanasonicCommandType.PanAndTiltSpeedsControl] = new Tuple<string, string>("#PTS", "pTS"),
                [PanasonicCommandType.PanTiltWithSpeedControl] = new Tuple<string, string>("#APS", "aPS"),
            
                [PanasonicCommandType.ZoomPositionControl] = new Tuple<string, string>("#AXZ", "axz"),
                [PanasonicCommandType.ZoomPositionQuery] = new Tuple<string, string>("#GZ", "gz"),
                [PanasonicCommandType.ZoomSpeedControl] = new Tuple<string, string>("#Z", "zS"),
                
                [PanasonicCommandType.FocusPositionControl] = new Tuple<string, string>("#AXF", "axf"),
                [PanasonicCommandType.FocusPositionQuery] = new Tuple<string, string>("#GF", "gf"),
                [PanasonicCommandType.FocusSpeedControl] = new Tuple<string, string>("#F", "fS"),
                
                [PanasonicCommandType.AutoFocusOnOffControl] = new Tuple<string, string>("#D1", "d1"),
                [PanasonicCommandType.AutoFocusOnOffQuery] = new Tuple<string, string>("#D1", "d1"),

                [PanasonicCommandType.SceneFileControl] = new Tuple<string, string>("XSF:", "XSF:"),
                [PanasonicCommandType.SceneFileQuery] = new Tuple<string, string>("QSF", "OSF:"),

                [PanasonicCommandType.IrisPositionControl] = new Tuple<string, string>("#AXI", "axi"),
                [PanasonicCommandType.IrisPositionQuery] = new Tuple<string, string>("#AXI", "axi"),
                [PanasonicCommandType.AutoIrisOnOffControl] = new Tuple<string, string>("#D3", "d3"),
                [PanasonicCommandType.AutoIrisOnOffQuery] = new Tuple<string, string>("#D3", "d3"),
                
                [PanasonicCommandType.ShutterPositionControl] = new Tuple<string, string>("OSH:", "OSH:"),
                [PanasonicCommandType.ShutterPositionQuery] = new Tuple<string, string>("QSH", "OSH:"),
                [PanasonicCommandType.ShutterSyncPositionControl] = new Tuple<string, string>("OMS:", "OMS:"),
                [PanasonicCommandType.ShutterSyncPositionQuery] = new Tuple<string, string>("QMS", "OMS:"),
                [PanasonicCommandType.ShutterModeControl] = new Tuple<string, string>("OSJ:03:", "OSJ:03:"),
                [PanasonicCommandType.ShutterModeQuery] = new Tuple<string, string>("QSJ:03", "OSJ:03:"),
                
                [PanasonicCommandType.ShutterStepIncControl] = new Tuple<string, string>("OSJ:04:", "OSJ:04:"),
                [PanasonicCommandType.ShutterStepDecControl] = new Tuple<string, string>("OSJ:05:", "OSJ:05:"),
                [PanasonicCommandType.ShutterStepValControl] = new Tuple<string, string>("OSJ:06:", "OSJ:06:"),
                [PanasonicCommandType.ShutterStepValQuery] = new Tuple<string, string>("QSJ:06", "OSJ:06:"),
                
                [PanasonicCommandType.ShutterSyncroIncControl] = new Tuple<string, string>("OSJ:07:", "OSJ:07:"),
                [PanasonicCommandType.ShutterSyncroDecControl] = new Tuple<string, string>("OSJ:08:", "OSJ:08:"),
                [PanasonicCommandType.ShutterSyncroValControl] = new Tuple<string, string>("OSJ:09:", "OSJ:09:"),
                [PanasonicCommandType.ShutterSyncroValQuery] = new Tuple<string, string>("QSJ:09", "OSJ:09:"),
                
                [PanasonicCommandType.GainPositionControl] = new Tuple<string, string>("OGU:", "OGU:"),
                [PanasonicCommandType.GainPositionQuery] = new Tuple<string, string>("QGU", "OGU:"),

                [PanasonicCommandType.AwbModeControl] = new Tuple<string, string>("OAW:", "OAW:"),
                [PanasonicCommandType.AwbModeQuery] = new Tuple<string, string>("QAW", "OAW:"),
                [PanasonicCommandType.BlueGainControl] = new Tuple<string, string>("OBG:", "OBG:"),
                [PanasonicCommandType.BlueGainQuery] = new Tuple<string, string>("QGB", "OBG:"),
                [PanasonicCommandType.Blue3AGainControl] = new Tuple<string, string>("OSG:3A:", "OSG:3A:"),
                [PanasonicCommandType.Blue3AGainQuery] = new Tuple<string, string>("QSG:3A", "OSG:3A:"),
                [PanasonicCommandType.RedGainControl] = new Tuple<string, string>("ORG:", "ORG:"),
                [PanasonicCommandType.RedGainQuery] = new Tuple<string, string>("QGR", "ORG:"),
                [PanasonicCommandType.Red39GainControl] = new Tuple<string, string>("OSG:39:", "OSG:39:"),
                [PanasonicCommandType.Red39GainQuery] = new Tuple<string, string>("QSG:39", "OSG:39:"),
                [PanasonicCommandType.ColorTemperatureB1Control] = new Tuple<string, string>("OSD:B1:", "OSD:B1:"),
                [PanasonicCommandType.ColorTemperatureB1Query] = new Tuple<string, string>("QSD:B1", "OSD:B1:"),
                [PanasonicCommandType.ColorTemperatureOsiControl] = new Tuple<string, string>("OSI:20:", "OSI:20:"),
                [PanasonicCommandType.ColorTemperatureOsiQuery] = new Tuple<string, string>("QSI:20", "OSI:20:"),
                [PanasonicCommandType.ColorTemperatureOsiInc] = new Tuple<string, string>("OSI:1E:", "OSI:1E:"),
                [PanasonicCommandType.ColorTemperatureOsiDec] = new Tuple<string, string>("OSI:1F:", "OSI:1F:"),
            };

        /// <summary>
        /// request_value is appended raw after the request prefix, and null means no value, as for
        /// queries. Each call returns a new command and nothing is cached.
        /// </summary>
        public static PanasonicCommand Build(PanasonicCommandType command_type, string request_value = null)
        {
            // The comparison uses the enum's underlying numbers, so it depends on the declared
            // order of PanasonicCommandType. A value inside the range with no table entry would
            // make the indexer below throw KeyNotFoundException rather than
            // ArgumentOutOfRangeException.
            if (command_type >= PanasonicCommandType.ModelNumberQuery && command_type <= PanasonicCommandType.ColorTemperatureOsiDec)
            {
                (string prefix_request, string prefix_response) = _dictionary[command_type];
                // The constructor throws if a table pair breaks the colon rule. For example,
                // PowerOnStandbyQuery with no value yields /cgi-bin/aw_ptz?cmd=%23O&res=1, and its
                // reply is stripped of "p".
                return new PanasonicCommand(command_type, prefix_request, request_value, prefix_response);
            }

            // Reached for values outside the range, including arbitrary integers cast to the enum.
            throw new ArgumentOutOfRangeException(nameof(command_type), command_type, null);
        }
    }
}
