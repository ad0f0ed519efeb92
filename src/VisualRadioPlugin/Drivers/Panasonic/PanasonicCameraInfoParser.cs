/*
 * Turns the text returned by a camera status query into a lookup from parameter type to raw value
 * string. The constructor splits the reply into lines and matches each line against a static
 * prefix table, storing whatever follows the prefix. TryGetParameterValue then only reads those
 * stored results. Every defined type except Undefined needs a prefix entry, or parsing throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VisualRadioPlugin.Drivers.Panasonic
{
    /// <summary>
    /// 状態問い合わせの戻り値を解釈する。
    /// </summary>
    internal class PanasonicCameraInfoParser
    {
        /// <summary>
        /// パラメータ情報型から対応するパラメータ値を解釈するコードのプレフィクスを取得するためのコレクション。
        /// </summary>
        private static readonly Dictionary<PanasonicCameraParameterInfoType, string> _parameterPrefixDictionary = new Dictionary<PanasonicCameraParameterInfoType, string>()
        {
            [PanasonicCameraParameterInfoType.PowerOnOffStatus] = "p",
            [PanasonicCameraParameterInfoType.ModelName] = "OID:",
            [PanasonicCameraParameterInfoType.Frequency] = "OSE:77:",
            [PanasonicCameraParameterInfoType.ZoomPosition] = "axz",
            [PanasonicCameraParameterInfoType.FocusAutoManual] = "OAF:",
            [PanasonicCameraParameterInfoType.FocusMode] = "d1",
            [PanasonicCameraParameterInfoType.FocusPosition] = "axf",
            [PanasonicCameraParameterInfoType.Scene] = "OSF:",
            [PanasonicCameraParameterInfoType.IrisAutoManual] = "ORS:",
            [PanasonicCameraParameterInfoType.IrisMode] = "d3",
            [PanasonicCameraParameterInfoType.IrisPosition] = "axi",
            [PanasonicCameraParameterInfoType.ShutterPosition] = "OSH:",
            [PanasonicCameraParameterInfoType.ShutterSyncPosition] = "OMS:",
            [PanasonicCameraParameterInfoType.ShutterMode] = "OSJ:03:",
            [PanasonicCameraParameterInfoType.ShutterStepValue] = "OSJ:06:",
            [PanasonicCameraParameterInfoType.ShutterSyncValue] = "OSJ:09:",
            [PanasonicCameraParameterInfoType.Gain] = "OGU:",
            [PanasonicCameraParameterInfoType.AwbMode] = "OAW:",
            [PanasonicCameraParameterInfoType.RGain] = "ORG:",
            [PanasonicCameraParameterInfoType.BGain] = "OBG:",
            [PanasonicCameraParameterInfoType.RGain39] = "OSG:39:",
            [PanasonicCameraParameterInfoType.BGain3A] = "OSG:3A:",
            [PanasonicCameraParameterInfoType.ColorTemperatureOsdB1] = "OSD:B1:",
            [PanasonicCameraParameterInfoType.ColorTemperatureOsi20] = "OSI:20:",
        };

        /// <summary>
        /// The constructor fills this once and it is only read afterwards; types whose prefix
        /// appeared on no line have no entry.
        /// </summary>
        private readonly Dictionary<PanasonicCameraParameterInfoType, string> _parameterDictionary = new Dictionary<PanasonicCameraParameterInfoType, string>();

        /// <summary>
        /// <see cref="PanasonicCameraInfoParser"/> の新しいインスタンスを初期化する。
        /// </summary>
        /// <param name="camera_state">状態問い合わせの戻り値。</param>
        /// <exception cref="ArgumentNullException">camera_stateがnullもしくは空文字列であるとき。</exception>
        public PanasonicCameraInfoParser(string camera_state)
        {
            // An empty reply is rejected with ArgumentNullException, the same as null.
            if (string.IsNullOrEmpty(camera_state))
            {
                throw new ArgumentNullException(nameof(camera_state));
            }

            // Lines are separated by CRLF and empty entries are dropped, so blank lines never
            // reach TryParseParameterValue, which would throw on them.
            var lines = camera_state.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // Candidate types follow enum declaration order, so when several prefixes match one
            // line, the earliest declared type wins.
            var parameter_list = Enum.GetValues(typeof(PanasonicCameraParameterInfoType)).Cast<PanasonicCameraParameterInfoType>().Where(x => x != PanasonicCameraParameterInfoType.Undefined).ToList();
            foreach (var line in lines)
            {
                // Each line is tested only against the types still unmatched; a line that matches
                // none is ignored.
                for (var i = 0; i < parameter_list.Count; i++)
                {
                    if (TryParseParameterValue(line, parameter_list[i], out var value))
                    {
                        _parameterDictionary[parameter_list[i]] = value;
                        // Removing the matched type means only the first line carrying a given
                        // prefix is stored, and later lines with that prefix are tested against
                        // the other types. Breaking right after the removal keeps the shifted
                        // index from skipping an element.
                        parameter_list.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// パラメータ情報型からパラメータ値を取得する。
        /// </summary>
        /// <param name="type">パラメータ情報型。</param>
        /// <param name="value">パラメータ値。</param>
        /// <returns>パラメータ情報型に対応するパラメータ値が存在するならばtrue。</returns>
        public bool TryGetParameterValue(PanasonicCameraParameterInfoType type, out string value) =>
            _parameterDictionary.TryGetValue(type, out value);

        /// <summary>
        /// Checks whether the line begins with the type's prefix and, if it does, returns the rest
        /// of the line; for example "OAF:1" with FocusAutoManual gives a prefix length of 4 and the
        /// value "1".
        /// </summary>
        private static bool TryParseParameterValue(string line, PanasonicCameraParameterInfoType type, out string value)
        {
            if (string.IsNullOrEmpty(line))
            {
                throw new ArgumentNullException(nameof(line));
            }
            // IsDefined also rejects values cast from integers outside the enum.
            if (type == PanasonicCameraParameterInfoType.Undefined || !Enum.IsDefined(typeof(PanasonicCameraParameterInfoType), type))
            {
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            // A defined type missing from the prefix table makes this indexer throw
            // KeyNotFoundException.
            var prefix = _parameterPrefixDictionary[type];
            var result = line.StartsWith(prefix);
            // The value is an empty string when the line is exactly the prefix.
            value = result ? line.Substring(prefix.Length) : null;
            return result;
        }
    }
}
