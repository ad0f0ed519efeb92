/*
 * Drives each camera protocol's driver over loopback against a camera served by ViscaCamera,
 * PanasonicCamera or JvcCamera, or against the emulated driver. Most preset tests go through
 * DevicesComponent. They store a device with a preset, fire a DeviceSetPresetEvent request and
 * expect a Done or Failed reply with the same Guid. Then they check that the camera holds the
 * positions from Preset. Other tests build drivers directly with DeviceDriverFactory to check
 * connection, apply and save-and-read-back. The last region exercises SocketClient,
 * ViscaTcpController and SonyUdpController without a driver. Device and Preset supply the fixed
 * config and values that every assertion compares against.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CommonUtils.Exceptions;
using Devices;
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Components.Specific.Devices;
using VisualRadioPlugin.BL.Components.Specific.Devices.Brains;
using VisualRadioPlugin.BL.Components.Specific.Devices.Events;
using VisualRadioPlugin.BL.Components.Specific.Devices.Utils;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers;
using VisualRadioPlugin.Drivers.Panasonic;
using VisualRadioPlugin.Drivers.Sony;
using VisualRadioPlugin.Drivers.Visca;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;
using Xunit;

namespace VisualRadioPlugin.Tests
{
    /// <summary>Each protocol's driver, reached as the program reaches it, against its device stand-in on loopback.</summary>
    public class CameraTests : TestHost
    {
        /// <summary>
        /// Keys passed to ViscaCamera.Value in the assertions; the values expected under them are
        /// the preset's ZoomPosition and FocusPosition.
        /// </summary>
        private const byte ZOOM = 0x47, FOCUS = 0x48;

        /// <summary>
        /// Every device has Id 7 and address 127.0.0.1. EmulationPresetMovesItsOwnState looks the
        /// driver up as devices[7], so that id must stay. The port is stored as text. CameraId
        /// defaults to 1; PresetOfAnUnknownDeviceFails passes 9 and 0 to get its failing cases.
        /// </summary>
        private static DeviceConfig Device(CameraProtocolType protocol, int port, int camera_id = 1)
        {
            var config = new DeviceConfig { Id = 7, Name = protocol.ToString(), ProtocolType = protocol, IpAddress = "127.0.0.1", ErrorLog = true };
            config.Port = port.ToString();
            config.CameraId = camera_id;
            return config;
        }

        /// <summary>
        /// The positions set here are what every read-back assertion expects: pan 0x1234, tilt
        /// 0x0567, zoom 0x0890 and manual focus at 0x0345. Changing one means changing the expected
        /// values in each test. With panasonic true, a PanasonicCameraPreset with manual white
        /// balance is built instead, and the shared fields are set on it the same way.
        /// </summary>
        private static ViscaCameraPreset Preset(bool panasonic = false)
        {
            var preset = panasonic ? new PanasonicCameraPreset { PlaybackSpeed = 10, WhiteBalanceType = CameraWhiteBalanceType.Manual } : new ViscaCameraPreset();
            preset.Id = "p1";
            preset.Name = "Close-up";
            (preset.PanPosition, preset.TiltPosition, preset.ZoomPosition) = (0x1234, 0x0567, 0x0890);
            (preset.PanSpeed, preset.TiltSpeed, preset.ZoomSpeed, preset.FocusSpeed) = (5, 5, 3, 1);
            (preset.FocusAuto, preset.FocusPosition) = (false, 0x0345);
            return preset;
        }

        /// <summary>Stores the device with its preset, starts DevicesComponent and asks for the preset; returns the reply.</summary>
        private DeviceSetPresetEvent ApplyThroughDevicesComponent(DeviceConfig device, BaseCameraPreset preset, out DevicesComponent component)
        {
            var event_manager = new LocalEventManager();
            var repository = new ConfigRepository(event_manager);
            // The preset is stored under id 70, the id the request below names together with the
            // device's Id.
            device.Presets.Add(new DevicePresetConfig { Id = 70, Preset = preset });
            var config = new PluginConfig();
            config.Devices.Add(device);
            repository.StorePluginConfig(config);

            // The recorder is made from the event manager before the component exists and before
            // the request is fired.
            var recorder = new EventRecorder(event_manager);
            // Handed out so the caller can dispose the component after its own assertions, which
            // may need the running drivers.
            component = new DevicesComponent(event_manager, repository);
            var request = new DeviceSetPresetEvent(this, LocalEventType.Request, Guid.NewGuid(), device.Id, 70);
            event_manager.FireEvent(request);
            // The request itself carries the same Guid, so the filter on Type skips it and returns
            // the first reply.
            return recorder.WaitFor<DeviceSetPresetEvent>(x => x.Guid == request.Guid && x.Type != LocalEventType.Request);
        }

        [Theory]
        [InlineData(CameraProtocolType.Visca, 4)]
        [InlineData(CameraProtocolType.DataVideo, 5)]
        [InlineData(CameraProtocolType.TeleView, 4)]
        [InlineData(CameraProtocolType.PtzOptics, 4)]
        [InlineData(CameraProtocolType.Canon, 5)]
        public void ViscaPresetMovesTheCamera(CameraProtocolType protocol, int pan_nibbles)
        {
            // The argument comes from InlineData: 5 for DataVideo and Canon, 4 for the other
            // protocols.
            var camera = new ViscaCamera(pan_nibbles);
            // PtzOptics and Canon are served over UDP, differing only in the second argument;
            // every other protocol is served over TCP. The returned port is the one given to the
            // device config, and stop ends the serving.
            var (port, stop) = protocol switch
            {
                CameraProtocolType.PtzOptics => camera.ServeUdp(0, false),
                CameraProtocolType.Canon => camera.ServeUdp(0, true),
                _ => camera.ServeTcp(0)
            };
            using (stop)
            {
                var reply = ApplyThroughDevicesComponent(Device(protocol, port), Preset(), out var component);
                using (component)
                {
                    Assert.Equal(LocalEventType.Done, reply.Type);
                    // The reply can be Done before the camera holds the values, so the check goes
                    // through Eventually. The message prints all four values in hex to show what
                    // the camera held on failure.
                    Assert.True(Eventually(() => (camera.Pan, camera.Tilt, camera.Value(ZOOM), camera.Value(FOCUS)) == (0x1234, 0x0567, 0x0890, 0x0345)),
                        $"{camera.Pan:X} {camera.Tilt:X} {camera.Value(ZOOM):X} {camera.Value(FOCUS):X}");
                }
            }
        }

        [Fact]
        public void PanasonicPresetMovesTheCamera()
        {
            using var camera = new PanasonicCamera(0);
            var reply = ApplyThroughDevicesComponent(Device(CameraProtocolType.Panasonic, camera.Port), Preset(panasonic: true), out var component);
            using (component)
            {
                Assert.Equal(LocalEventType.Done, reply.Type);
                // The expected texts trace the preset's numbers. "aPC" holds pan 0x1234 and tilt
                // 0x0567 as four hex digits each: "12340567". Zoom 0x0890 and focus 0x0345 are
                // expected as three digits: "890" and "345".
                Assert.True(Eventually(() => camera.Value("aPC") == "12340567" && camera.Value("axz") == "890" && camera.Value("axf") == "345"),
                    $"{camera.Value("aPC")} {camera.Value("axz")} {camera.Value("axf")}");
            }
        }

        [Fact]
        public void JvcPresetMovesTheCamera()
        {
            // The same third argument, "0000", is used in ConnectionCheckAndReadBack, where a
            // different one leaves the camera without a session.
            using var camera = new JvcCamera(0, "jvc", "0000");
            var reply = ApplyThroughDevicesComponent(Device(CameraProtocolType.ViscaJvc, camera.Port), Preset(), out var component);
            using (component)
            {
                Assert.Equal(LocalEventType.Done, reply.Type);
                // Focus is checked only as the "Focus" button reading "Manual", because the preset
                // has FocusAuto false; the focus position is not compared.
                Assert.True(Eventually(() => (camera.Pan, camera.Tilt, camera.Zoom, camera.Buttons["Focus"]) == (0x1234, 0x0567, 0x0890, "Manual")));
            }
        }

        [Fact]
        public void EmulationPresetMovesItsOwnState()
        {
            var reply = ApplyThroughDevicesComponent(Device(CameraProtocolType.Emulation, 0), Preset(), out var component);
            using (component)
            {
                Assert.Equal(LocalEventType.Done, reply.Type);
                // Reaches the driver's state through the private fields _devices, _cameraDriver
                // and State. Renaming any of them makes GetField return null, and the test then
                // fails with a NullReferenceException.
                var devices = (ConcurrentDictionary<int, Device>)typeof(DevicesBrain).GetField("_devices", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(component.Brain);
                var driver = (BaseCameraDriver)typeof(Device).GetField("_cameraDriver", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(devices[7]);
                var state = (ICameraState)typeof(BaseCameraDriver).GetField("State", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(driver);
                Assert.True(Eventually(() => (state.PanValue, state.TiltValue, state.ZoomValue) == (0x1234, 0x0567, 0x0890)));
            }
        }

        [Fact]
        public void PresetOfAnUnknownDeviceFails()
        {
            // Nothing in this test serves the free port, and the camera id is 9; the component is
            // still expected to reply, with Failed.
            var reply = ApplyThroughDevicesComponent(Device(CameraProtocolType.Visca, ViscaCamera.FreeUdpPort(), camera_id: 9), Preset(), out var component);
            using (component)
                Assert.Equal(LocalEventType.Failed, reply.Type);
            // With camera id 0, the factory is expected to build no driver at all.
            Assert.Null(DeviceDriverFactory.Build(Device(CameraProtocolType.Visca, 1, camera_id: 0), TimeSpan.Zero, TimeSpan.Zero));
        }

        [Fact]
        public async Task EmulatedCameraKeepsWhatItIsSet()
        {
            // Built directly, without DevicesComponent, so the private handlers can be called one
            // by one and their effect on State observed.
            using var driver = DeviceDriverFactory.Build(Device(CameraProtocolType.Emulation, 0), TimeSpan.Zero, TimeSpan.Zero);
            var state = (ICameraState)typeof(BaseCameraDriver).GetField("State", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(driver);
            // Calls a private handler by name through CallPrivate, adding CancellationToken.None
            // as the last argument, and awaits the Task it returns.
            Task Run(string handler, params object[] args) => (Task)CallPrivate(driver, handler, args.Append(CancellationToken.None).ToArray());
            var preset = Preset();
            (preset.AutomaticExposureMode, preset.ShutterValue, preset.WhiteBalanceType) = (CameraExposureMode.ShutterPriority, 0x21, CameraWhiteBalanceType.Manual);

            await Run("ExecuteApplyPresetAsync", preset);
            Assert.Equal((CameraExposureMode.ShutterPriority, 0x21), (state.ExposureMode, state.ShutterValue));
            // The red gain is only asserted after ExecuteUpdateStateAsync.
            await Run("ExecuteRedGainAsync", 200);
            await Run("ExecuteFocusAsync", CameraFocusType.Up);   // the preset's focus is manual: the lens may be driven
            await Run("ExecuteUpdateStateAsync");
            Assert.Equal(200, state.RedGainValue);

            // Switching to auto focus makes the next manual move, Up, fail with a
            // BusinessException.
            await Run("ExecuteFocusAsync", CameraFocusType.Auto);
            await Run("ExecuteUpdateStateAsync");
            await Assert.ThrowsAsync<BusinessException>(() => Run("ExecuteFocusAsync", CameraFocusType.Up));
        }

        #region Job 12: connection check and read-back, one protocol per transport

        /// <summary>
        /// Returns IsConnected from the first StateChanged, or null when none comes within 10 s.
        /// Callers use Assert.NotEqual(true, ...) for unreachable cameras, so both false and a
        /// timeout count as a failed connection.
        /// </summary>
        private static bool? ConnectionCheck(DeviceConfig device)
        {
            using var driver = DeviceDriverFactory.Build(device, TimeSpan.Zero, TimeSpan.FromSeconds(1));
            var result = new TaskCompletionSource<bool>();
            driver.StateChanged += (sender, state) => result.TrySetResult(state.IsConnected);
            driver.StartAsync();
            return result.Task.Wait(10000) ? result.Task.Result : null;
        }

        /// <summary>
        /// Returns the preset it was given, after the first StateChanged following SavePreset; the
        /// assertions expect SavePreset to have filled it from the camera.
        /// </summary>
        private static ViscaCameraPreset SaveFromCamera(DeviceConfig device, ViscaCameraPreset preset)
        {
            using var driver = DeviceDriverFactory.Build(device, TimeSpan.Zero, TimeSpan.Zero);
            var done = new TaskCompletionSource<bool>();
            driver.StateChanged += (sender, state) => done.TrySetResult(true);
            driver.SavePreset(preset);
            Assert.True(done.Task.Wait(10000));
            return preset;
        }

        [Theory]
        [InlineData(CameraProtocolType.Visca)]
        [InlineData(CameraProtocolType.DataVideo)]
        [InlineData(CameraProtocolType.Canon)]
        [InlineData(CameraProtocolType.Panasonic)]
        [InlineData(CameraProtocolType.ViscaJvc)]
        public void ConnectionCheckAndReadBack(CameraProtocolType protocol)
        {
            // Only the VISCA camera is always made: it is unused for Panasonic and JVC, whose own
            // cameras are made below and are null for the other protocols.
            var visca = new ViscaCamera(protocol is CameraProtocolType.Canon or CameraProtocolType.DataVideo ? 5 : 4);
            var visca_protocol = protocol is CameraProtocolType.Visca or CameraProtocolType.DataVideo or CameraProtocolType.Canon;
            using var panasonic = protocol == CameraProtocolType.Panasonic ? new PanasonicCamera(0) : null;
            using var jvc = protocol == CameraProtocolType.ViscaJvc ? new JvcCamera(0, "jvc", "0000") : null;
            // For Panasonic and JVC, the camera objects own their port, so stop is null; using
            // (stop) accepts null.
            var (port, stop) = protocol switch
            {
                CameraProtocolType.Visca or CameraProtocolType.DataVideo => visca.ServeTcp(0),
                CameraProtocolType.Canon => visca.ServeUdp(0, true),
                CameraProtocolType.Panasonic => (panasonic.Port, null),
                _ => (jvc.Port, (IDisposable)null)
            };
            using (stop)
            {
                Assert.True(ConnectionCheck(Device(protocol, port)));

                // the camera is moved, then its position is saved as a preset
                var moved = Preset(protocol == CameraProtocolType.Panasonic);
                // Only the VISCA-based protocols are given a colour temperature of 0x25 to read
                // back.
                if (visca_protocol)
                    (moved.WhiteBalanceType, moved.ColorTempValue) = (CameraWhiteBalanceType.ColorTemperature, 0x25);
                ApplyDirectly(Device(protocol, port), moved);
                // A separate check per protocol, because each camera exposes what it holds
                // differently; only the VISCA camera's check includes the focus position.
                Func<bool> camera_holds_it = protocol switch
                {
                    CameraProtocolType.Panasonic => () => panasonic.Value("aPC") == "12340567" && panasonic.Value("axz") == "890" && panasonic.Value("axf") == "345",
                    CameraProtocolType.ViscaJvc => () => (jvc.Pan, jvc.Tilt, jvc.Zoom) == (0x1234, 0x0567, 0x0890),
                    _ => () => (visca.Pan, visca.Tilt, visca.Value(ZOOM), visca.Value(FOCUS)) == (0x1234, 0x0567, 0x0890, 0x0345)
                };
                Assert.True(Eventually(camera_holds_it));
                // Saving into a fresh, empty preset ensures that every compared value has come
                // from the camera.
                var saved = SaveFromCamera(Device(protocol, port), protocol == CameraProtocolType.Panasonic ? new PanasonicCameraPreset() : new ViscaCameraPreset());
                // For JVC, moved.FocusPosition is put in place of the saved one, so only FocusAuto
                // is compared for focus. White balance is also left out for JVC.
                Assert.Equal((moved.PanPosition, moved.TiltPosition, moved.ZoomPosition, moved.FocusAuto, moved.FocusPosition),
                             (saved.PanPosition, saved.TiltPosition, saved.ZoomPosition, saved.FocusAuto, protocol == CameraProtocolType.ViscaJvc ? moved.FocusPosition : saved.FocusPosition));
                if (protocol != CameraProtocolType.ViscaJvc)
                    Assert.Equal((moved.WhiteBalanceType, moved.ColorTempValue), (saved.WhiteBalanceType, saved.ColorTempValue));
            }

            // By now the using block has stopped the served camera, and the device is pointed at a
            // port where nothing is served.
            var nothing = visca_protocol ? ViscaCamera.FreeUdpPort() : VmixStandIn.FreePort();
            Assert.NotEqual(true, ConnectionCheck(Device(protocol, nothing)));
            if (protocol == CameraProtocolType.ViscaJvc)
            {
                using var locked = new JvcCamera(0, "jvc", "another password");   // answers, but opens no session
                Assert.NotEqual(true, ConnectionCheck(Device(protocol, locked.Port)));
            }
        }

        /// <summary>
        /// Uses a longer 15 s wait than SaveFromCamera and ConnectionCheck.
        /// </summary>
        private static void ApplyDirectly(DeviceConfig device, ViscaCameraPreset preset)
        {
            using var driver = DeviceDriverFactory.Build(device, TimeSpan.Zero, TimeSpan.Zero);
            var done = new TaskCompletionSource<bool>();
            var changes = 0;
            driver.StateChanged += (sender, state) => { if (++changes == 2) done.TrySetResult(true); };   // before and after ApplyPreset
            driver.ApplyPreset(preset);
            Assert.True(done.Task.Wait(15000));
        }

        #endregion

        #region The transports under the drivers

        [Fact]
        public void ConnectionClosedByTheCameraIsDisposedQuietly()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new SocketClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, SocketProtocol.TCP);
            Assert.True(client.Connect());
            // The camera side accepts and closes at once, then stops listening, so the client is
            // left holding a connection the peer has closed.
            listener.AcceptTcpClient().Close();
            listener.Stop();

            // The client must notice the closed connection by itself, and the Dispose that follows
            // must not throw.
            Assert.True(Eventually(() => !client.IsConnected));
            client.Dispose();
        }

        [Fact]
        public async Task TcpQueryReturnsOnceTheCameraHasAnswered()
        {
            var (port, stop) = new ViscaCamera().ServeTcp(0);   // keeps the connection open, as cameras do
            using (stop)
            {
                // The controller gets a 3 s timeout; the query must return with the camera's
                // answer.
                using var controller = new ViscaTcpController(Device(CameraProtocolType.Visca, port), TimeSpan.FromSeconds(3));
                var reply = await controller.QueryAsync(ViscaPacketHelper.PrepareCameraInfoPacket(), CancellationToken.None);
                Assert.Equal(new byte[] { 0x90, 0x50, 0x00, 0x01 }, reply.Bytes.Take(4));
            }
        }

        [Fact]
        public async Task SonyCameraGetsTheSequenceResetWhileAQueryWaits()
        {
            // The test plays the camera with a raw UdpClient on a system-chosen loopback port, so
            // it controls every datagram the controller receives.
            using var camera = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            using var controller = new SonyUdpController(Device(CameraProtocolType.Canon, ((IPEndPoint)camera.Client.LocalEndPoint).Port), 1000, Solrovan.Sys.DebugLog.Implementation);
            UdpReceiveResult Receive()
            {
                var received = camera.ReceiveAsync();
                Assert.True(received.Wait(2000));   // the query itself waits 5 s
                return received.Result;
            }

            // Started on the thread pool, so the test can receive the request and answer it while
            // the query waits.
            var query = Task.Run(() => controller.QueryAsync(ViscaPacketHelper.PrepareCameraInfoPacket(), CancellationToken.None));
            var request = Receive();
            camera.Send(new byte[] { 0x02, 0x01, 0x00, 0x02, 0, 0, 0, 0, 0x0F, 0x01 }, 10, request.RemoteEndPoint);   // abnormal sequence number
            // In reply to the abnormal packet, the controller's next datagram must be exactly the
            // reset packet.
            Assert.Equal(SonyPacket.BuildResetPacket().Bytes, Receive().Buffer);
            // The query that was waiting fails instead of returning.
            await Assert.ThrowsAsync<BusinessException>(() => query);

            // the old request's late completion is dropped, and the next query is answered
            camera.Send(new byte[] { 0x01, 0x11, 0x00, 0x03, 0, 0, 0, 1, 0x90, 0x50, 0xFF }, 11, request.RemoteEndPoint);
            // Waits on the controller's private _autoEvent, so the next query starts only after
            // the controller has set it. Renaming that field breaks this step.
            var handled = (AutoResetEvent)typeof(SonyUdpController).GetField("_autoEvent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
            Assert.True(handled.WaitOne(2000));
            var next = Task.Run(() => controller.QueryAsync(ViscaPacketHelper.PrepareCameraInfoPacket(), CancellationToken.None));
            // Receive() runs before Send, so the next request is taken first and its sender is
            // answered.
            camera.Send(new byte[] { 0x01, 0x11, 0x00, 0x04, 0, 0, 0, 2, 0x90, 0x50, 0x07, 0xFF }, 12, Receive().RemoteEndPoint);
            // The assertion expects the reply to start at the ninth byte of the datagram, so its
            // 0x07 arrives as Bytes[2].
            Assert.Equal(0x07, (await next).Bytes[2]);
        }

        #endregion
    }
}
