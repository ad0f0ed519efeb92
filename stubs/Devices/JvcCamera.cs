// Stand-in for a JVC KY-PZ100 camera's HTTP API on 127.0.0.1: Digest authentication, a session cookie from /api.php and
// JSON commands posted to /cgi-bin/api.cgi that set and read back a small state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Devices
{
    public class JvcCamera : IDisposable
    {
        public const string REALM = "KY-PZ100";

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly string _user;
        private readonly string _password;
        private readonly string _nonce = Guid.NewGuid().ToString("N");
        private readonly string _sessionId = Guid.NewGuid().ToString("N");

        public int Port { get; }
        public int Pan { get; private set; }
        public int Tilt { get; private set; }
        public int Zoom { get; private set; }
        /// <summary>
        /// No command here sets this, so GetCamStatus always reports a focus value of 0, whereas
        /// the camera reports its actual focus position.
        /// </summary>
        public int FocusValue { get; private set; }
        public int RedGain { get; private set; }
        public int BlueGain { get; private set; }
        /// <summary>The buttons last pressed, by kind: "Focus", "Exposure", "Whb".</summary>
        public Dictionary<string, string> Buttons { get; } = new Dictionary<string, string>
        {
            ["Focus"] = "Auto", ["Exposure"] = "Auto", ["Whb"] = "Faw"
        };

        public JvcCamera(int port, string user, string password)
        {
            _user = user;
            _password = password;
            Port = port != 0 ? port : VmixStandIn.FreePort();
            // Listens only on loopback, and a port of 0 is replaced by a free port found through
            // VmixStandIn.FreePort; the real camera serves on its own network address.
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }

                var request = context.Request;
                var response = context.Response;
                string body = null;
                if (!Authorized(request))
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", $"Digest realm=\"{REALM}\", nonce=\"{_nonce}\", qop=\"auth\", algorithm=MD5");
                }
                else if (request.Url.AbsolutePath == "/api.php")
                {
                    response.AddHeader("Set-Cookie", "SessionID=" + _sessionId);
                    body = "{}";
                }
                else if (request.Url.AbsolutePath == "/cgi-bin/api.cgi" && request.HttpMethod == "POST")
                {
                    using var reader = new StreamReader(request.InputStream);
                    lock (_lock)
                        body = Handle(reader.ReadToEnd()).ToJsonString();
                    response.ContentType = "application/json";
                }
                else
                    response.StatusCode = 404;

                var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
        }

        private bool Authorized(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Digest ")) return false;
            var fields = header.Substring(7).Split(',')
                               .Select(x => x.Trim().Split(new[] { '=' }, 2))
                               .Where(x => x.Length == 2)
                               .ToDictionary(x => x[0], x => x[1].Trim('"'));
            string Field(string name) => fields.TryGetValue(name, out var value) ? value : string.Empty;

            var ha1 = Md5($"{_user}:{REALM}:{_password}");
            var ha2 = Md5($"{request.HttpMethod}:{Field("uri")}");
            var expected = Field("qop") == "auth"
                ? Md5($"{ha1}:{_nonce}:{Field("nc")}:{Field("cnonce")}:auth:{ha2}")
                : Md5($"{ha1}:{_nonce}:{ha2}");
            return Field("username") == _user && Field("nonce") == _nonce && Field("response") == expected;
        }

        private static string Md5(string text) =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

        private JsonObject Handle(string json)
        {
            JsonNode request;
            try { request = JsonNode.Parse(json)?["Request"]; }
            catch (JsonException) { return Reply("Error"); }
            if ((string)request?["SessionID"] != _sessionId)
                return Reply("SessionError");

            var parameters = request["Params"];
            var kind = (string)parameters?["Kind"];
            switch ((string)request["Command"])
            {
                case "GetSystemInfo":
                    return Reply("Success", new JsonObject { ["Model"] = REALM });
                case "SetPTCtrl":
                    if ((string)parameters?["PanDirection"] == "Position") Pan = (int)parameters["PanPosition"];
                    if ((string)parameters?["TiltDirection"] == "Position") Tilt = (int)parameters["TiltPosition"];
                    return Reply("Success");
                case "GetPTPosition":
                    return Reply("Success", new JsonObject { ["Pan"] = Pan.ToString(), ["Tilt"] = Tilt.ToString() });
                case "SetWebSliderEvent" when kind == "ZoomBar":
                    Zoom = (int)parameters["Position"];
                    return Reply("Success");
                case "SetWebButtonEvent" when kind != null:
                    Buttons[kind] = (string)parameters["Button"];
                    return Reply("Success");
                case "SetWebXYFieldEvent" when kind == "WhPaintRB":
                    BlueGain = (int)parameters["XPosition"];
                    RedGain = (int)parameters["YPosition"];
                    return Reply("Success");
                // Answers Success but changes nothing, so Zoom moves only through the ZoomBar
                // slider; on the camera, this command drives the zoom.
                case "ZoomSwitchOperation":
                    return Reply("Success");
                case "GetCamStatus":
                    return Reply("Success", new JsonObject
                    {
                        ["Zoom"] = new JsonObject { ["Position"] = Zoom.ToString() },
                        ["Focus"] = new JsonObject { ["Status"] = Buttons["Focus"], ["Value"] = FocusValue.ToString() },
                        ["Exposure"] = new JsonObject { ["Status"] = Buttons["Exposure"] },
                        ["Whb"] = new JsonObject { ["Status"] = Buttons["Whb"], ["WhPRValue"] = RedGain.ToString(), ["WhPBValue"] = BlueGain.ToString() },
                    });
                default:
                    return Reply("Error");
            }
        }

        private static JsonObject Reply(string result, JsonObject data = null) =>
            new JsonObject { ["Response"] = new JsonObject { ["Result"] = result, ["Data"] = data } };

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
