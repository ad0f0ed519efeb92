using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace VisualRadioPlugin.Drivers
{
    /// <summary>
    /// Wraps one TCP or UDP socket: Connect resolves the host, connects with a one-second timeout
    /// per address and starts a receive loop that reads at most 24 bytes at a time; both events are
    /// raised on socket callback threads.
    /// </summary>
    public sealed class SocketClient : IDisposable
    {
        /// <summary>
        /// Объект синхронизации центрального входа в синхронную секцию при обращении к сокету
        /// </summary>
        private readonly object _socketSyncObject = new object();

        /// <summary>
        /// Адрес узла для подключения
        /// </summary>
        private readonly string _host;

        /// <summary>
        /// Порт узла для подключения
        /// </summary>
        private readonly int _port;
        
        /// <summary>
        /// Протокол сокета
        /// </summary>
        private readonly SocketProtocol _protocol;

        /// <summary>
        /// Текущий подключенный сокет
        /// </summary>
        private Socket _connSocket;

        /// <summary>
        /// Event for incoming data being received by the socket
        /// </summary>
        public EventHandler<byte[]> OnReceiveData;

        /// <summary>
        /// Event happened error from socket
        /// </summary>
        public EventHandler<Exception> OnErrorMessage;
        
        /// <summary>
        /// Подключено ли сейчас
        /// </summary>
		public bool IsConnected => _connSocket != null && _connSocket.Connected;

		/// <summary>
		/// The host is not checked here; parsing and DNS resolution happen only in Connect.
		/// </summary>
		public SocketClient(string host, int port, SocketProtocol protocol)
		{
			_host = host;
			_port = port;
			_protocol = protocol;
		}

		/// <summary>
		/// Make connection to socket point (host:port)
		/// </summary>
		/// <returns>IsConnected</returns>
		public bool Connect()
        {
            _connSocket = BuildSocket();
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (_connSocket == null)
            {
				return false;
            }

			// ReSharper disable once HeuristicUnreachableCode
			if (!IsConnected)
			{
				// The receive loop is started only once the socket reports Connected.
				return IsConnected;
			}

			try
			{
				var state = new StateObject(_connSocket);
				// Arms the first read; each completed read re-arms the next one from
				// ReceiveAsyncCallback.
				_connSocket.BeginReceive(state.Buffer, 0, StateObject.BUFFER_SIZE, SocketFlags.None, ReceiveAsyncCallback, state);
			}
			catch (Exception ex)
			{
				OnErrorMessage?.Invoke(this, ex);
			}

			return IsConnected;
		}

        /// <summary>
        /// Отправить данные по сокету
        /// </summary>
        /// <param name="buffer">Блок данных</param>
        /// <param name="length">Длина блока данных</param>
        /// <returns>Успешная или нет отправка</returns>
        public bool SendData(byte[] buffer, int length)
        {
            if (!IsConnected)
            {
                return false;
            }

			SocketError socketError;

            try
            {
                // BeginSend only queues the data, so the result below reflects only the immediate
                // socket error; errors at completion reach only OnErrorMessage. The socket is
                // passed as state so EndSend runs on the socket that began the send.
                _connSocket.BeginSend(buffer, 0, length, SocketFlags.None, out socketError, EndSendAsyncCallback, _connSocket);
			}
            catch (Exception ex)
            {
                OnErrorMessage?.Invoke(this, ex);
                return false;
            }

			return socketError == SocketError.Success;
		}

        private void EndSendAsyncCallback(IAsyncResult ar)
        {
            if (!(ar.AsyncState is Socket socket))
            {
                return;
            }

            try
            {
                socket.EndSend(ar);
            }
            catch (Exception ex)
            {
                OnErrorMessage?.Invoke(this, ex);
            }
		}

        /// <summary>
		/// Обработчик асинхронной работы с сокетом - чтение
		/// </summary>
		/// <param name="ar">Асинхронный результат ожидания для сокета</param>
		private void ReceiveAsyncCallback(IAsyncResult ar)
        {
            // The state carries the socket captured when the loop started, so the loop keeps
            // reading from that socket.
            var state = (StateObject)ar.AsyncState;
            var socket = state.WorkSocket;
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (socket == null)
			{
				return;
			}

			// Handlers run inside this lock and the next read is armed only after they return, so
			// a slow OnReceiveData handler holds up receiving and chunks arrive one at a time, in
			// order.
			lock (_socketSyncObject)
            {
                try
                {
					var bytes_read = socket.EndReceive(ar);
                    // If no data was received, the connection is probably dead
                    if (bytes_read == 0)
                    {
                        // Zero bytes means the peer closed the connection. Shutdown can throw on a
                        // socket that is already disconnected; it is ignored so Close always runs,
                        // and the loop is not re-armed.
                        try
                        {
                            try
                            {
                                socket.Shutdown(SocketShutdown.Both);
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                        finally
                        {
                            socket.Close();
                        }
                    }
                    else
                    {
                        // The handler gets a new array holding only the bytes read, so the shared
                        // buffer can be reused for the next read.
                        OnReceiveData?.Invoke(this, state.Buffer.Take(bytes_read).ToArray());

                        Array.Clear(state.Buffer, 0, state.Buffer.Length);

                        try
                        {
                            socket.BeginReceive(state.Buffer, 0, StateObject.BUFFER_SIZE, SocketFlags.None, ReceiveAsyncCallback, state);
                        }
                        catch (Exception ex)
                        {
                            OnErrorMessage?.Invoke(this, ex);
                        }
                    }
				}
                catch (Exception ex)
                {
					// After Dispose closes the socket, EndReceive throws here, which ends the loop
					// with one error notification.
					OnErrorMessage?.Invoke(this, ex);
				}
			}
		}

        #region building

        private Socket BuildSocket()
        {
            // A literal IP address is tried first, without a DNS lookup; the error below is raised
            // only when both attempts return null.
            var socket = BuildSocketFromIpAddress();
            if (socket != null)
            {
                return socket;
            }

            socket = BuildSocketFromIPHostEntry();
            if (socket != null)
            {
                return socket;
            }

            OnErrorMessage?.Invoke(this, new Exception("Can`t resolve a host name or IP address to IPHostEntry instance"));
            return null;
        }

        /// <summary>
        /// Разобрать строку хоста (адреса) как адрес и попробовать подключиться.
        /// </summary>
        /// <returns>Сокет или нулевая ссылка.</returns>
        private Socket BuildSocketFromIpAddress()
        {
            IPAddress ip_address = null;
            try
            {
                // A host name makes Parse throw; the exception is swallowed so resolution falls
                // through to DNS.
                ip_address = IPAddress.Parse(_host);
            }
            catch
            {
            }

            if (ip_address == null)
            {
                return null;
            }

            try
            {
                return BuildSocketAndConnect(ip_address, _port, _protocol);
            }
            catch (Exception ex)
            {
                OnErrorMessage?.Invoke(this, ex);
            }

            return null;
        }

        /// <summary>
        /// Попробовать подключиться к хосту, разрешая адрес через Dns.GetHostEntry(_host).
        /// </summary>
        /// <returns>Сокет или нулевая ссылка.</returns>
        private Socket BuildSocketFromIPHostEntry()
        {
            IPHostEntry host_entry = null;
            try
            {
                host_entry = Dns.GetHostEntry(_host);
            }
            catch
            {
            }

            if (host_entry == null)
            {
                return null;
            }

            var exceptions = new List<Exception>();
            // Addresses are tried in order and the first that connects wins. A timeout returns
            // null without an exception, so if every address times out nothing is aggregated and
            // only the generic error in BuildSocket is raised.
            foreach (var address in host_entry.AddressList)
            {
                try
                {
					var socket = BuildSocketAndConnect(address, _port, _protocol);
                    if (socket != null)
                    {
                        return socket;
                    }
                }
                catch (Exception ex)
				{
					exceptions.Add(ex);
				}
            }

            if (exceptions.Any())
            {
                OnErrorMessage?.Invoke(this, new AggregateException(exceptions));
            }

            return null;
        }

        /// <summary>
        /// Сконструировать сокет и подключиться к endpoint.
        /// </summary>
        private static Socket BuildSocketAndConnect(IPAddress ip_address, int port, SocketProtocol protocol)
        {
            var endpoint = new IPEndPoint(ip_address, port);

            // Any protocol value other than TCP produces a UDP socket.
            var socket = new Socket(
                endpoint.AddressFamily,
                protocol == SocketProtocol.TCP ? SocketType.Stream : SocketType.Dgram,
                protocol == SocketProtocol.TCP ? ProtocolType.Tcp : ProtocolType.Udp);

            // The timeout applies per address, so a host with three addresses can take up to three
            // seconds to fail.
            if (!Connect(socket, endpoint, TimeSpan.FromMilliseconds(1000)))
            {
                return null;
            }

            return socket;
        }

        /// <summary>
        /// Попытаться установить соединение к endpoint-у в течение timeout времени.
        /// </summary>
        /// <param name="socket">Сокет</param>
        /// <param name="endpoint">Endpoint для подключения</param>
        /// <param name="timeout">Таймаут подключения</param>
        /// <returns>Попытка была успешна или нет</returns>
        private static bool Connect(Socket socket, EndPoint endpoint, TimeSpan timeout)
        {
            //http ://stackoverflow.com/questions/1001138/c-sharp-socket-programming-with-timeout
            var result = socket.BeginConnect(endpoint, null, null);

            // A refused connection also signals the wait handle, but Connected is then false, so
            // it is handled like a timeout: the socket is closed and false is returned without an
            // exception.
            if (result.AsyncWaitHandle.WaitOne(timeout, true) && socket.Connected)
            {
                socket.EndConnect(result);
                return true;
            }

            socket.Close();
            return false;

        }

        #endregion

        /// <inheritdoc cref="IDisposable"/>
        public void Dispose()
        {
            if (_connSocket == null)
            {
                return;
            }

            try
            {
                // Shutdown throws if the receive callback has already closed the socket. Any other
                // exception from Shutdown still propagates, after the finally block has released
                // the socket.
                _connSocket.Shutdown(SocketShutdown.Both);
            }
            catch (ObjectDisposedException)
            {
                // already closed by the receive callback when the peer went away
            }
            finally
            {
                _connSocket.Close();
                _connSocket.Dispose();
                // Clearing the field makes a second Dispose a no-op and makes IsConnected false.
                _connSocket = null;
			}
		}

        /// <summary>
		/// Объект состояния для чтения в асинхронном режиме
		/// </summary>
		private class StateObject
		{
			/// <summary>
			/// размер блока данных
			/// </summary>
			public const int BUFFER_SIZE = 24;

			/// <summary>
			/// Pairs the socket with its own 24-byte buffer, the same as
			/// SonyPacket.MAX_MESSAGE_BUFFER_SIZE; longer data arrives over several OnReceiveData
			/// calls.
			/// </summary>
			public StateObject(Socket work_socket)
			{
				WorkSocket = work_socket;
			}

			/// <summary>
			/// Рабочий сокет
			/// </summary>
			public readonly Socket WorkSocket;

			/// <summary>
			/// Блок данных
			/// </summary>
			public readonly byte[] Buffer = new byte[BUFFER_SIZE];
		}
	}
}
