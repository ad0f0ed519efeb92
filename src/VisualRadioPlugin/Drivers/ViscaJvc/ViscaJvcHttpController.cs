using Solrovan.Sys;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CommonUtils.Exceptions;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;

namespace VisualRadioPlugin.Drivers.ViscaJvc
{
    /// <summary>
    /// Talks to the camera's JSON API over HTTP with Digest auth. Every POST carries a session ID
    /// read from the SESSIONID cookie of a GET to /api.php. Only QueryAsync is supported.
    /// </summary>
    public class ViscaJvcHttpController : ICameraController<ViscaJvcCommandRequest, ViscaJvcCommandResponse>, IDisposable
    {
        /// <summary>
        /// IP адрес соекдинения прибора
        /// </summary>
        private readonly string _ipAddress;

        /// <summary>
        /// Порт подключения
        /// </summary>
        private readonly string _port;

        /// <summary>
        /// Настройка разрешения/запрета логирования ошибок при общении с камерой
        /// </summary>
        private readonly bool _errorLog;

        /// <summary>
        /// Объект работы с логами
        /// </summary>
        private readonly IDebugLog _logger;

        /// <summary>
        /// Клиент http соединения
        /// </summary>
        private readonly HttpClient _client;

        /// <summary>
        /// ID запущенной сессии jvc
        /// </summary>
        private volatile string _sessionId;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="config">Конфигурационный класс работы камеры</param>
        /// <param name="logger">Объект логирования</param>
        /// <param name="user_name">Логин пользователя</param>
        /// <param name="password">Пароль пользователя</param>
        public ViscaJvcHttpController(DeviceConfig config, IDebugLog logger, string user_name, string password)
        {
            _ipAddress = config.IpAddress;
            _port = config.Port;
            _errorLog = config.ErrorLog;
            _logger = logger;
            // This is a process-wide ServicePointManager setting, so it applies to every
            // connection in the process, not just this camera's. A POST sends its body at once
            // instead of waiting for a 100-continue reply.
            ServicePointManager.Expect100Continue = false;
            var uri = new Uri($"http://{_ipAddress}:{_port}");
            // These credentials are offered only for URIs under this host and port, and only when
            // the camera asks for Digest.
            var credentials = new CredentialCache { { uri, "Digest", new NetworkCredential(user_name, password, "KY-PZ100") } };
            var handler = new HttpClientHandler { Credentials = credentials };
            // A request taking longer than 5 seconds throws TaskCanceledException rather than
            // returning a failed result.
            _client = new HttpClient(handler) { BaseAddress = uri, Timeout = TimeSpan.FromSeconds(5) };
        }

        public Task SendAsync(ViscaJvcCommandRequest command, CancellationToken token)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws BusinessException for any result other than Success, including SessionError and a
        /// missing session. A SessionError also clears the cached ID, so the next call fetches a
        /// fresh session.
        /// </summary>
        public async Task<ViscaJvcCommandResponse> QueryAsync(ViscaJvcCommandRequest request, CancellationToken token)
        {
            var result = await PostSyncRequestUnsafe(request, token).ConfigureAwait(false);

            if(!result.IsSuccess)
                throw new BusinessException($"Failed to POST command '{request.Command}' to '{_client.BaseAddress}' - returned result '{result.Result}'");
            
            return result;
        }

        /// <summary>
        /// A camera-side failure comes back as IsSuccess false instead of throwing. Network errors
        /// and unparsable replies still throw.
        /// </summary>
        private async Task<ViscaJvcCommandResponse> PostSyncRequestUnsafe(ViscaJvcCommandRequest request, CancellationToken token)
        {
            var result = new ViscaJvcCommandResponse();

            //если сессионный ID еще не сохранен - получаем
            var session_id = _sessionId ?? await GetSessionIdAsync(token).ConfigureAwait(false);

            //если не удалось получить  - значит все нехорошо
            if (string.IsNullOrEmpty(session_id))
            {
               // Result stays null here, so the QueryAsync message shows an empty result.
               result.IsSuccess = false;
               return result;
            }

            // Example body: {"Request":{"Command":"X","SessionID":"abc","Params":{...}}}. Params
            // is left out when null.
            var _params = new JObject() { { "Command", request.Command}, {"SessionID", session_id} };

            if (request.Params != null)
                _params.Add("Params", request.Params);

            var body = new JObject {{ "Request", _params }};

            var content = new StringContent(body.ToString(Formatting.None));

            //выполняем запрос к камере
            var response = await _client.PostAsync("/cgi-bin/api.cgi", content, token).ConfigureAwait(false);
            // The HTTP status is not checked; whatever body arrives goes to the parser.
            var response_string = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            //String.Format необходимо провести с помощью функции Enum.ToString("G")
            var get_cam_status_command = ViscaJvcCommands.GetCamStatusMinimum.ToString("G");

            JObject response_object;
            try
            {
                //если это GetCamStatusMinimum - тогда обрубаем и последнюю запятую чтобы получить JSON
                if (request.Command == get_cam_status_command)
                {
                    var sb = new StringBuilder(response_string);
                    // The last comma in the reply becomes '}'. A reply without any comma is parsed
                    // unchanged.
                    int i = response_string.LastIndexOf(',');
                    if (i >= 0)
                        sb[i] = '}';
                    response_object = JObject.Parse(sb.ToString());
                }
                else
                {
                    response_object = JObject.Parse(response_string);
                }
            }
            catch (JsonReaderException)
            {
                //если это GetCamStatusMinimum - значит все верно.
                if (request.Command == get_cam_status_command)
                {
                    // If the raw text also fails, the JsonReaderException escapes from here rather
                    // than a BusinessException.
                    response_object = JObject.Parse(response_string);
                }
                else
                {
                    throw new BusinessException("Failed to parse camera result for command: " + request.Command);
                }
            }

            var response_type = response_object["Response"];

            // A reply with no Response object leaves Result null, so IsSuccess is false.
            result.Result = (string)response_type?["Result"];
            // Data is set only when it is a JSON object; arrays and plain values give null.
            result.Data = response_type?["Data"] as JObject;

            //ответ успешен в случае если в поле Response.Result возвращена константа Success
            //также есть Error и SessionError (SessionError - сессия не запущена)
            result.IsSuccess = result.Result == ViscaJvcResultType.Success.ToString("G");

            //если получили ошибку по сессии - сбрасываем айди текущей сессии.
            if (result.Result == ViscaJvcResultType.SessionError.ToString("G"))
                _sessionId = null;

            return result;
        }

        /// <summary>
        /// получает ID сессии, если сессия уже есть - отдает из кэша.
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private async Task<string> GetSessionIdAsync(CancellationToken token)
        {
            //если текущая сессия закэширована - возвращаем ее, иначе - новую
            if (!string.IsNullOrEmpty(_sessionId))
                return _sessionId;

            // Only the Set-Cookie headers of this reply are used. Its status and body are ignored.
            var response = await _client.GetAsync("/api.php", token).ConfigureAwait(false);

            //получаем список хедеров
            var headers_list = response.Headers.ToList();

            //среди этих хедеров возвращается сет-кукис
            var set_cookie = headers_list.FirstOrDefault(x => x.Key.ToUpper() == "SET-COOKIE");

            //выбираем именно сессию
            var session_cookie = set_cookie.Value?.FirstOrDefault(x => x.ToUpper().StartsWith("SESSIONID="));

            // With no SESSIONID cookie this returns null, and the caller fails without posting.
            if (session_cookie == null)
                return null;

            //разделяем полученую строку по равно. Первый - имя куки, второй - сам идентификатор
            var session_id = session_cookie.Split(';')[0].Split('=');

            // A value that itself contains '=' splits into more than two parts and is rejected.
            if (session_id.Length != 2 || string.IsNullOrEmpty(session_id[1]))
            {
                return null;
            }

            _sessionId = session_id[1];

            return _sessionId;
        }
        
        /// <summary>
        /// Always writes the message. ErrorLog only chooses between error and information level.
        /// </summary>
        private void LogIfLogEnabled(string message)
        {
            _logger.DoDbgLog("VisualRadioWpfPlugin", nameof(ViscaJvcHttpController), $@"Camera with address:{_ipAddress}, port:{_port}. {message}", _errorLog ? EVT_LOG_TYPE.EVTLOG_ERROR : EVT_LOG_TYPE.EVTLOG_INFORMATION);
        }
        
        public void Dispose()
        {
            // Also disposes the handler and its credentials, since HttpClient owns the handler
            // passed to it.
            _client.Dispose();
        }
    }
}
