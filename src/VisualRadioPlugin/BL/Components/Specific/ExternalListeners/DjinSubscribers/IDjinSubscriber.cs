/*
 * Contract for disposable handlers that subscribe to an event server connection and receive its
 * events.
 */
using System;
using Solrovan.Events;

namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers
{
	public interface IDjinSubscriber : IDisposable
	{
		void OnEvent(IEvent evt);
		void Subscribe(IEventServerConnection connection);
	}
}
