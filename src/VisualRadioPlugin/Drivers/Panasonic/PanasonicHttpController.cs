/*
 * Sends status queries to a camera as HTTP GET requests and passes the response body to the
 * command, which extracts the value. Sending commands without a reply is not supported.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;

namespace VisualRadioPlugin.Drivers.Panasonic
{
    /// <summary>
    /// HTTP通信を使用してパナソニック製カメラを制御するためのクラス。
    /// </summary>
    public sealed class PanasonicHttpController : ICameraController<PanasonicCommand, string>, IDisposable
    {
        private readonly HttpClient _client;

        /// <summary>
        /// <see cref="PanasonicHttpController"/> の新しいインスタンスを初期化する。
        /// </summary>
        /// <param name="config">使用するHTTPの設定を含めたデバイス設定。</param>
        public PanasonicHttpController(DeviceConfig config)
        {
            // The base address combines the configured IP address and port; a non-numeric port
            // makes int.Parse throw FormatException here.
            _client = new HttpClient
            {
                BaseAddress = new UriBuilder("http", config.IpAddress, int.Parse(config.Port)).Uri
            };
        }

        /// <inheritdoc/>
        /// <remarks>
        /// ※未対応。
        /// </remarks>
        public Task SendAsync(PanasonicCommand command, CancellationToken token)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public async Task<string> QueryAsync(PanasonicCommand command, CancellationToken token)
        {
            // RequestUri is resolved against the base address, and ConfigureAwait(false) keeps
            // continuations off the caller's synchronization context.
            var result = await _client.GetAsync(command.RequestUri, token).ConfigureAwait(false);
            // Non-success status codes throw HttpRequestException before the body is read.
            result.EnsureSuccessStatusCode();
            var content = await result.Content.ReadAsStringAsync().ConfigureAwait(false);
            // The command decides how the returned value is taken from the response body.
            return command.GetResponseValue(content);
        }

        /// <summary>
        /// <see cref="PanasonicHttpController"/> クラスが使用しているリソースを解放する。
        /// </summary>
        public void Dispose() =>
            _client.Dispose();
    }
}
