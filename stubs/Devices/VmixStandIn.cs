// Stand-in for vMix's HTTP API on loopback: functions change a small mixer state that GET /api reports as XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Devices
{
    public class VmixStandIn : IDisposable
    {
        public class Input
        {
            public int Number;
            public string Title;
            public string Type;
            public SortedDictionary<int, string> Texts = new SortedDictionary<int, string>();
        }

        public const int OVERLAY_COUNT = 4;

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();

        public int Port { get; }
        public string Uri => $"http://127.0.0.1:{Port}";
        public List<Input> Inputs { get; } = new List<Input>();
        public int Active { get; private set; }
        public int Preview { get; private set; }
        public int?[] Overlays { get; } = new int?[OVERLAY_COUNT + 1];
        public bool Recording { get; private set; }
        public bool Streaming { get; private set; }
        public string TransitionEffect { get; private set; } = "Fade";
        public int TransitionDuration { get; private set; } = 500;
        /// <summary>Every function called, in order, as "Name" or "Name:input".</summary>
        public List<string> Calls { get; } = new List<string>();

        /// <summary>Listens on 127.0.0.1:port (0 = any free port) with the given inputs as (title, type), numbered from 1.</summary>
        public VmixStandIn(int port, IEnumerable<(string Title, string Type)> inputs)
        {
            var number = 1;
            foreach (var (title, type) in inputs)
                Inputs.Add(new Input { Number = number++, Title = title, Type = type });
            Active = Inputs.Count > 0 ? 1 : 0;
            Preview = Inputs.Count > 1 ? 2 : Active;

            Port = port != 0 ? port : FreePort();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            Task.Run(Serve);
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var (status, body) = Handle(context.Request);
                var bytes = System.Text.Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/xml";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private (int, string) Handle(HttpListenerRequest request)
        {
            if (!request.Url.AbsolutePath.TrimEnd('/').Equals("/api", StringComparison.OrdinalIgnoreCase))
                return (404, "Not found");

            var query = request.QueryString;
            var function = query["function"] ?? query["Function"];
            lock (_lock)
            {
                if (string.IsNullOrEmpty(function))
                    return (200, StateXml());
                return Call(function, query["input"] ?? query["Input"], query["value"] ?? query["Value"], query["selectedindex"] ?? query["SelectedIndex"])
                    ? (200, "Function completed successfully.")
                    : (500, "Function failed.");
            }
        }

        private bool Call(string function, string input_name, string value, string selected_index)
        {
            Calls.Add(input_name == null ? function : $"{function}:{input_name}");
            var input = FindInput(input_name);
            var overlay = Regex.Match(function, @"^OverlayInput(\d)(In|Out|Off)?$", RegexOptions.IgnoreCase);
            if (overlay.Success)
            {
                var index = int.Parse(overlay.Groups[1].Value);
                if (index < 1 || index > OVERLAY_COUNT) return false;
                var action = overlay.Groups[2].Value.ToLowerInvariant();
                if (action == "" || action == "in")
                {
                    if (input == null) return false;
                    Overlays[index] = action == "" && Overlays[index] == input.Number ? null : input.Number;
                }
                else
                    Overlays[index] = null;
                return true;
            }

            switch (function.ToLowerInvariant())
            {
                case "cutdirect":
                    if (input == null) return false;
                    Active = input.Number;
                    return true;
                case "previewinput":
                    if (input == null) return false;
                    Preview = input.Number;
                    return true;
                // Swaps program and preview at once and ignores TransitionEffect and
                // TransitionDuration, while the mixer plays the set effect over the set duration
                // before the swap.
                case "transition1":
                    (Active, Preview) = (Preview, Active);
                    return true;
                case "settransitioneffect1":
                    TransitionEffect = value;
                    return true;
                case "settransitionduration1":
                    if (!int.TryParse(value, out var duration)) return false;
                    TransitionDuration = duration;
                    return true;
                case "settext":
                    // Only SelectedIndex chooses the text field, defaulting to 0 when absent; a
                    // SelectedName argument is never read here, though the mixer also accepts one.
                    if (input == null || !int.TryParse(selected_index ?? "0", out var text_index)) return false;
                    input.Texts[text_index] = value ?? string.Empty;
                    return true;
                case "startstreaming": Streaming = true; return true;
                case "stopstreaming": Streaming = false; return true;
                case "startrecording": Recording = true; return true;
                case "stoprecording": Recording = false; return true;
                default:
                    return false;
            }
        }

        private Input FindInput(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            return Inputs.FirstOrDefault(x => x.Number.ToString() == name)
                   ?? Inputs.FirstOrDefault(x => string.Equals(x.Title, name, StringComparison.OrdinalIgnoreCase));
        }

        private string StateXml()
        {
            // vMix lists the overlays, then the preview and the program as two more overlay entries.
            var overlays = Enumerable.Range(1, OVERLAY_COUNT)
                                     .Select(i => new XElement("overlay", new XAttribute("number", i), Overlays[i]?.ToString() ?? ""))
                                     .Append(new XElement("overlay", new XAttribute("number", OVERLAY_COUNT + 1)))
                                     .Append(new XElement("overlay", new XAttribute("number", OVERLAY_COUNT + 2)));
            // The version element is fixed text here, and only inputs, overlays, preview, active,
            // recording and streaming are listed; the mixer's own XML reports its version number
            // and more state, such as transitions and audio.
            var root = new XElement("vmix",
                new XElement("version", "stand-in"),
                new XElement("inputs", Inputs.Select(x => new XElement("input",
                    new XAttribute("number", x.Number), new XAttribute("title", x.Title), new XAttribute("type", x.Type),
                    x.Texts.Select(t => new XElement("text", new XAttribute("index", t.Key), t.Value))))),
                new XElement("overlays", overlays),
                new XElement("preview", Preview),
                new XElement("active", Active),
                new XElement("recording", Recording ? "True" : "False"),
                new XElement("streaming", Streaming ? "True" : "False"));
            return root.ToString();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
