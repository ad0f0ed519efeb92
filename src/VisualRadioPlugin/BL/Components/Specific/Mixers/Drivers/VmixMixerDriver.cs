/*
 * Static helpers that drive a vMix instance over its HTTP API. Each command is a GET to
 * "{uri}/api/?function=...", and state is read by parsing the XML returned from "{uri}/api". The
 * higher-level operations map plugin source IDs to vMix input names or numbers through the mixer
 * configs, then chain these calls: switching the active source, overlays, lower thirds, emergency
 * mode, streaming and recording. HTTP and XML failures are caught and reported as false or null,
 * and most requests are logged as OK or FAILED. No state is kept between calls; the caller
 * supplies the HttpClient and the base URI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerConfigs;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerSourceConfigs;
using VisualRadioPlugin.BL.Models.Configs.SpecificSceneConfigs;
using VisualRadioPlugin.Utils;

namespace VisualRadioPlugin.BL.Components.Specific.Mixers.Drivers
{
    public static class VmixMixerDriver
    {
        /// <summary>
        /// Number of overlay channels that SetEmergencyModeAsync switches off, covering channels 1
        /// to 4.
        /// </summary>
        public const int OVERLAY_MAX_COUNT = 4;

        /// <summary>
        /// Returns null when the request fails, when vMix reports no active input, or when no
        /// configured source has that input number.
        /// </summary>
        public static async Task<int?> GetActiveSourceIdAsync(HttpClient client, VmixMixerConfig mixer_config)
        {
            var input_number = await GetActiveInputNumberAsync(client, mixer_config.SpecificConfig.VmixUri);
            if (string.IsNullOrEmpty(input_number))
                return null;

            // The number is compared as a string, exactly as vMix reports it in the active
            // element.
            var source_config = mixer_config.SourceConfigs.FirstOrDefault(x => x.SpecificConfig.Number == input_number);
            return source_config?.Config.Id;
        }

        /// <summary>
        /// Looks up the source by plugin Id and activates it by name, returning false for an
        /// unknown Id. When specific_overlay is set, the input goes to that overlay and the
        /// transition arguments are ignored.
        /// </summary>
        public static async Task<bool> SetActiveSourceRequest(HttpClient client, string vmix_uri, MixerConfig mixer_config, int video_source_id, int? specific_overlay, SourceTransition transition, int transition_duration)
        {
            var source = mixer_config.Sources.FirstOrDefault(x => x.Id == video_source_id);
            if (source == null)
                return false;

            return await ActiveInputAsync(client, vmix_uri, source.Name, specific_overlay, transition, transition_duration);
        }

        public static async Task<bool> SetStreamModeAsync(HttpClient client, string vmix_uri, bool mode)
        {
            // true starts streaming and false stops it; SetRecModeAsync below follows the same
            // pattern for recording.
            string function_name = mode ? "StartStreaming" : "StopStreaming";
            return await SendFunctionAsync(client, vmix_uri, function_name);
        }

        public static async Task<bool> SetRecModeAsync(HttpClient client, string vmix_uri, bool mode)
        {
            string function_name = mode ? "StartRecording" : "StopRecording";
            return await SendFunctionAsync(client, vmix_uri, function_name);
        }

        public static async Task<bool> SetSceneGraphicsAsync(HttpClient client, string vmix_uri, MixerConfig mixer_config, IReadOnlyList<VmixInputShowConfig> configs, bool mode)
        {
            // Starts as true, so an empty list or one where every config is skipped returns true.
            var result = true;
            foreach (var config in configs)
            {
                var source_config = mixer_config.Sources.FirstOrDefault(x => x.Id == config.VideoSourceId);
                if (source_config == null)
                    continue;

                // Configs without an overlay number or with an unknown source are skipped and do
                // not affect the result.
                if (!config.Overlay.HasValue)
                    continue;

                // For overlay 2, mode true and source name "Lower Third", this produces
                // "OverlayInput2In&input=Lower%20Third".
                var function_name = (mode ? $"OverlayInput{config.Overlay.Value}In" : $"OverlayInput{config.Overlay.Value}Out") + "&input=" + Uri.EscapeDataString(source_config.Name);
                // The &= still sends every remaining call after a failure; the method returns true
                // only if all sent calls succeed.
                result &= await SendFunctionAsync(client, vmix_uri, function_name);
            }
            return result;
        }

        public static async Task<bool> SetLowerThirdAsync(HttpClient client, string vmix_uri, MixerConfig mixer_config, int source_id, int overlay, IReadOnlyList<string> texts, bool mode)
        {
            var source_config = mixer_config.Sources.FirstOrDefault(x => x.Id == source_id);
            if (source_config == null)
                return false;

            if (mode)
            {
                // Texts are written before the input is shown. A null list skips the text update,
                // and the first failed text call aborts without showing anything.
                if (texts != null)
                {
                    var set_text_result = await SetTextToInputAsync(client, vmix_uri, source_config.Name, texts);
                    if (!set_text_result)
                        return false;
                }

                // The 100 ms pause always comes before showing, even when no text was sent.
                await Task.Delay(100);
                // Because overlay is a non-null int, ActiveInputAsync takes its overlay branch, so
                // the Cut and 0 arguments are not used.
                return await ActiveInputAsync(client, vmix_uri, source_config.Name, overlay, SourceTransition.Cut, 0);
            }
            else
            {
                // Hides the overlay channel whatever it is showing, but the source lookup above
                // must still succeed to get here.
                var function_name = $"OverlayInput{overlay}Off";
                return await SendFunctionAsync(client, vmix_uri, function_name);
            }
        }

        public static async Task<bool> SetEmergencyModeAsync(HttpClient client, string vmix_uri, MixerConfig mixer_config, VmixInputShowConfig emergency_config)
        {
            var source_config = mixer_config.Sources.FirstOrDefault(x => x.Id == emergency_config.VideoSourceId);
            if (source_config == null)
                return false;

            // Cuts straight to the emergency input, bypassing any overlay.
            var result = await ActiveInputAsync(client, vmix_uri, source_config.Name, null, SourceTransition.Cut, 0);

            for (int i = 1; i <= OVERLAY_MAX_COUNT; i++)
            {
                var function_name = $"OverlayInput{i}Off";
                // These results are ignored; the return value reflects only the cut.
                await SendFunctionAsync(client, vmix_uri, function_name);
            }

            return result;
        }

        public static async Task<bool> ActiveInputAsync(
            HttpClient client,
            string vmix_uri,
            string source_name,
            int? specific_overlay = null,
            SourceTransition transition = SourceTransition.Cut,
            int transition_duration = 0)
        {
            bool result;
            if (specific_overlay != null)
            {
                // For overlay 1 and source "Cam 2", this sends "OverlayInput1&input=Cam%202".
                var function_name = $"OverlayInput{specific_overlay}" + $"&input={Uri.EscapeDataString(source_name)}";
                result = await SendFunctionAsync(client, vmix_uri, function_name);
            }
            else
            {
                result = await ChangeInputAsync(client, vmix_uri, source_name, transition, transition_duration);
            }
            return result;
        }

        /// <summary>
        /// Sends one settext call per text, with selectedindex set to its position, for example 0
        /// for the first. It stops at the first failure. An empty list returns true, and a null
        /// list throws NullReferenceException at texts.Count.
        /// </summary>
        public static async Task<bool> SetTextToInputAsync(HttpClient client,
            string vmix_uri,
            string source_name,
            IReadOnlyList<string> texts)
        {
            for (int i = 0; i < texts.Count; i++)
            {
                var text = texts[i];
                var function_name = $"settext&input={Uri.EscapeDataString(source_name)}&selectedindex={i}&value={Uri.EscapeDataString(text)}";
                var result = await SendFunctionAsync(client, vmix_uri, function_name);
                if (!result)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a full snapshot, or null on a failed status, an empty body, a missing root, or
        /// any exception, including XML parse and boolean conversion errors. Only failures are
        /// logged here.
        /// </summary>
        public static async Task<VmixApiState> GetApiState(HttpClient client, string vmix_uri)
        {
            var url = vmix_uri + "/api";

            string response_content;
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        LogVmixGetRequest(url, false);
                        return null;
                    }

                    response_content = await response.Content.ReadAsStringAsync();
                }

                if (string.IsNullOrEmpty(response_content))
                    return null;

                var root = XDocument.Parse(response_content).Root;
                if (root == null)
                    return null;

                var result = new VmixApiState();

                // Загрузка IVideoSourceConfig'й.
                var inputs_node = root.Element("inputs");
                if (inputs_node != null)
                {
                    foreach (var input in inputs_node.Elements("input"))
                    {
                        var titles_list = input.Elements("text")
                            .Select(x => x.Value)
                            .ToList();

                        // Every text child is joined into Details; values "A" and "B" become "A,
                        // B".
                        var titles = titles_list.Any() ? string.Join(", ", titles_list) : string.Empty;

                        result.SourceConfigs.Add(new VmixVideoSourceJsonConfig
                        {
                            Name = input.Attribute("title")?.Value,
                            Number = input.Attribute("number")?.Value,
                            Type = input.Attribute("type")?.Value,
                            Details = titles,
                        });
                    }
                }

                var overlays_node = root.Element("overlays");
                if (overlays_node != null)
                {
                    foreach (var overlay in overlays_node.Elements("overlay"))
                    {
                        var number_str = overlay.Attribute("number")?.Value;
                        if (string.IsNullOrEmpty(number_str))
                            continue;

                        // Overlay entries with non-numeric numbers are skipped.
                        if (int.TryParse(number_str, out var number_int))
                        {
                            result.Overlays.Add(number_int);
                        }
                    }

                    // Drops the last two parsed numbers in document order, then sorts the rest.
                    // For example, six overlays numbered 1 to 6 keep 1 to 4. With fewer than two
                    // entries, the count is negative and Take returns an empty list.
                    result.Overlays = result.Overlays.Take(result.Overlays.Count - 2).OrderBy(x => x).ToList();    // У vMix, видимо, в список наложений включается номер основного источника и номер предварительного просмотра.
                }

                var active_node = root.Element("active");
                result.ActiveInputNumber = active_node?.Value;
                // Null when no parsed input has the active number.
                result.ActiveInputName = result.SourceConfigs.FirstOrDefault(x => x.Number == result.ActiveInputNumber)?.Name;

                var recording_node = root.Element("recording");
                // Convert.ToBoolean accepts "True" or "False" in any case. Any other text throws,
                // and the whole call then returns null through the catch.
                result.IsRecording = recording_node != null ? Convert.ToBoolean(recording_node.Value) : (bool?)null;

                var streaming_node = root.Element("streaming");
                result.IsStreaming = streaming_node != null ? Convert.ToBoolean(streaming_node.Value) : (bool?)null;

                return result;
            }
            catch
            {
                LogVmixGetRequest(url, false);
                return null;
            }
        }

        /// <summary>
        /// Fetches the same XML as GetApiState but reads only the active element. Unlike
        /// GetApiState, it logs successful requests too.
        /// </summary>
        static async Task<string> GetActiveInputNumberAsync(HttpClient client, string vmix_uri)
        {
            var url = vmix_uri + "/api";
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    LogVmixGetRequest(url, response.IsSuccessStatusCode);

                    if (!response.IsSuccessStatusCode)
                        return null;

                    var response_content = await response.Content.ReadAsStringAsync();

                    if (string.IsNullOrEmpty(response_content))
                        return null;

                    var root = XDocument.Parse(response_content).Root;
                    var active_node = root?.Element("active");
                    return active_node?.Value;
                }
            }
            catch
            {
                LogVmixGetRequest(url, false);
                return null;
            }
        }

        /// <summary>
        /// A cut is a single CutDirect call, while other transitions take four sequential calls,
        /// and the first failure ends the sequence with false.
        /// </summary>
        static async Task<bool> ChangeInputAsync(
            HttpClient client,
            string vmix_uri,
            string input_name,
            SourceTransition transition = SourceTransition.Cut,
            int transition_duration = 0)
        {
            try
            {
                switch (transition)
                {
                    case SourceTransition.Cut:
                        var function_name = "CutDirect";
                        var url_request = vmix_uri + "/api/?function=" + function_name + "&input=" + Uri.EscapeDataString(input_name);
                        return await HttpGetAsync(client, url_request);

                    // Relies on the enum's declared order: values above VerticalSlideReverse fall
                    // to default and return false. The member name is sent as the effect name.
                    case var _ when transition != SourceTransition.Cut && transition <= SourceTransition.VerticalSlideReverse:
                        var set_transition_effect_url_request = $"{vmix_uri}/api/?function=SetTransitionEffect1&value={transition}";
                        var set_effect_result = await HttpGetAsync(client, set_transition_effect_url_request);
                        if (!set_effect_result)
                            return false;

                        var set_transition_duration_url_request = $"{vmix_uri}/api/?function=SetTransitionDuration1&value={transition_duration}";
                        var set_duration_result = await HttpGetAsync(client, set_transition_duration_url_request);
                        if (!set_duration_result)
                            return false;

                        // The target goes to preview first, since Transition1 moves the previewed
                        // input to output using effect slot 1 as set above.
                        var preview_url_request = vmix_uri + "/api/?function=PreviewInput&input=" + Uri.EscapeDataString(input_name);
                        var set_preview_result = await HttpGetAsync(client, preview_url_request);
                        if (!set_preview_result)
                            return false;

                        var transition_url_request = vmix_uri + "/api/?function=Transition1";
                        return await HttpGetAsync(client, transition_url_request);

                    default:
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns whether the status code indicates success. Network errors, timeouts and
        /// malformed URLs, where new Uri throws UriFormatException, all return false and are logged
        /// as failures.
        /// </summary>
        static async Task<bool> HttpGetAsync(HttpClient client, string url)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(new Uri(url)))
                {
                    LogVmixGetRequest(url, response.IsSuccessStatusCode);
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception)
            {
                LogVmixGetRequest(url, false);
                return false;
            }
        }

        /// <summary>
        /// Сформировать url-строку с заданием для vMix Http-клиенту. Выполняется синхронно.
        /// </summary>
        /// <param name="vmix_uri">Адрес vMix.</param>
        /// <param name="request_function">Список функций для выполнения. Формат запроса Function&Param1=X&Param2=Y&Param3=Z. Например: "OverlayInput1In&value=4".</param>
        public static string BuildGetRequestString(string vmix_uri, string request_function)
        {
            // Nothing is escaped here, so parameter values inside request_function must already be
            // escaped, as the callers do with Uri.EscapeDataString.
            return vmix_uri + "/api/?function=" + request_function;
        }

        /// <summary>
        /// Собрать url-строку и выполнить http-get запрос для vMix. Пример: http://localhost:8088/API/?Function=ActiveInput&value=1.
        /// </summary>
        /// <param name="vmix_uri">Адресат vMix.</param>
        /// <param name="request_function">Запрос. В описании API задается как "Function".</param>
        public static async Task<bool> SendFunctionAsync(HttpClient client, string vmix_uri, string request_function)
        {
            try
            {
                // Builds the URL in the same format that ChangeInputAsync assembles by hand.
                var request_string = BuildGetRequestString(vmix_uri, request_function);
                return await HttpGetAsync(client, request_string);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Successes are logged at debug level and failures at warning level.
        /// </summary>
        static void LogVmixGetRequest(string url, bool result)
        {
            if (result)
                PluginLog.LogDebug($"vMix HTTP GET request: '{url}' - OK");
            else
                PluginLog.LogWarning($"vMix HTTP GET request: '{url}' - FAILED");
        }
    }
}
