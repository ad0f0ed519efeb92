// Stand-in for a Panasonic AW PTZ camera's HTTP CGI on 127.0.0.1: aw_ptz "#CMDvalue" and aw_cam "CMD:value" set a small
// state that queries and /live/camdata.html read back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Devices
{
    public class PanasonicCamera : IDisposable
    {
        /// <summary>aw_ptz commands: request prefix -> the reply prefix under which the value is kept.</summary>
        private static readonly Dictionary<string, string> _ptzCommands = new Dictionary<string, string>
        {
            ["#O"] = "p", ["#APC"] = "aPC", ["#APS"] = "aPS", ["#P"] = "pS", ["#T"] = "tS", ["#PTS"] = "pTS",
            ["#AXZ"] = "axz", ["#Z"] = "zS", ["#AXF"] = "axf", ["#F"] = "fS", ["#D1"] = "d1", ["#AXI"] = "axi", ["#D3"] = "d3",
        };

        /// <summary>aw_ptz queries whose reply differs from the command: query -> (kept under, reply prefix).</summary>
        private static readonly Dictionary<string, (string Key, string Prefix)> _ptzQueries = new Dictionary<string, (string, string)>
        {
            ["#GZ"] = ("axz", "gz"), ["#GF"] = ("axf", "gf"),
        };

        /// <summary>aw_cam queries: query -> (kept under, reply prefix).</summary>
        private static readonly Dictionary<string, (string Key, string Prefix)> _camQueries = new Dictionary<string, (string, string)>
        {
            ["QID"] = ("OID:", "OID:"), ["QSV"] = ("QSV:", "QSV:"), ["QSF"] = ("OSF:", "OSF:"), ["QSH"] = ("OSH:", "OSH:"),
            ["QMS"] = ("OMS:", "OMS:"), ["QSJ:03"] = ("OSJ:03:", "OSJ:03:"), ["QSJ:06"] = ("OSJ:06:", "OSJ:06:"),
            ["QSJ:09"] = ("OSJ:09:", "OSJ:09:"), ["QGU"] = ("OGU:", "OGU:"), ["QAW"] = ("OAW:", "OAW:"), ["QGB"] = ("OBG:", "OBG:"),
            ["QSG:3A"] = ("OSG:3A:", "OSG:3A:"), ["QGR"] = ("ORG:", "ORG:"), ["QSG:39"] = ("OSG:39:", "OSG:39:"),
            ["QSD:B1"] = ("OSD:B1:", "OSD:B1:"), ["QSI:20"] = ("OSI:20:", "OSI:20:"),
        };

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        /// <summary>Values by the prefix they are reported under ("axz", "OSH:", ...), as camdata.html lists them.</summary>
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public int Port { get; }

        public PanasonicCamera(int port, string model = "AW-HE130")
        {
            _values["p"] = "1";
            _values["OID:"] = model;
            _values["aPC"] = "80008000";
            Port = port != 0 ? port : VmixStandIn.FreePort();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The value kept under a reply prefix, e.g. "axz" (zoom) or "aPC" (pan+tilt), or null.</summary>
        public string Value(string prefix)
        {
            lock (_lock)
                return _values.TryGetValue(prefix, out var value) ? value : null;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }

                string body;
                lock (_lock)
                    body = Handle(context.Request.Url.AbsolutePath, context.Request.QueryString["cmd"]);
                var bytes = Encoding.ASCII.GetBytes(body ?? "Not found");
                context.Response.StatusCode = body == null ? 404 : 200;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Handle(string path, string cmd)
        {
            switch (path)
            {
                case "/live/camdata.html":
                    // Lists only the values stored so far, starting from the three the constructor
                    // seeds, while the camera's own page reports its full state.
                    return string.Join("\r\n", _values.Select(x => x.Key + x.Value)) + "\r\n";
                case "/cgi-bin/aw_ptz":
                    return cmd == null ? "ER1" : Ptz(cmd);
                case "/cgi-bin/aw_cam":
                    return cmd == null ? "ER1" : Cam(cmd);
                default:
                    return null;
            }
        }

        private string Ptz(string cmd)
        {
            if (_ptzQueries.TryGetValue(cmd, out var query))
                return query.Prefix + Value(query.Key);
            var command = _ptzCommands.Keys.Where(cmd.StartsWith).OrderByDescending(x => x.Length).FirstOrDefault();
            if (command == null)
                return "ER1";
            var key = _ptzCommands[command];
            var value = cmd.Substring(command.Length);
            if (value.Length == 0)
                return key + Value(key);
            if (!Regex.IsMatch(value, "^[0-9A-Fa-f]+$"))
                return "ER3";
            // Each value is stored at once, unlike the camera, which drives its axes over time: an
            // absolute move (#APS, #AXZ, #AXF) reads back as already reached, and a speed command
            // (#P, #T, #Z, #F) changes no position, so #GZ, #GF and aPC stay as they were.
            _values[key] = value;
            if (command == "#APS")
                _values["aPC"] = value.Substring(0, 8);   // pan and tilt, then speed and table
            return key + value;
        }

        private string Cam(string cmd)
        {
            if (_camQueries.TryGetValue(cmd, out var query))
                return query.Prefix + Value(query.Key);
            var separator = cmd.LastIndexOf(':');
            if (separator <= 0 || !(cmd.StartsWith("O") || cmd.StartsWith("X")))
                return "ER1";
            var key = cmd.Substring(0, separator + 1);
            _values[key == "XSF:" ? "OSF:" : key] = cmd.Substring(separator + 1);
            return cmd;
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
