/*
 * Describes a disposable camera link that either sends a command with no result or queries and
 * awaits a typed response; both calls take a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VisualRadioPlugin.Drivers
{
    public interface ICameraController<in TRequest, TResponse> : IDisposable
    {
        Task SendAsync(TRequest command, CancellationToken token);
        Task<TResponse> QueryAsync(TRequest command, CancellationToken token);
    }
}
