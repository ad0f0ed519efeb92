/*
 * Serves camera preset requests from the local event bus on thread pool tasks. Each request
 * fetches its device from a cache keyed by id, or builds it from the cached config. The preset is
 * then looked up and applied, and a Done or Failed reply with the request Guid is fired. The cache
 * follows the config lazily: a device dropped from config is disposed on its next request. A
 * connection change rebuilds the device, and a preset change only updates it.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

using CommonUtils.Annotations;

using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Components.Specific.Devices.Events;
using VisualRadioPlugin.BL.Components.Specific.Devices.Utils;
using VisualRadioPlugin.Drivers;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.Devices.Brains
{
    public class DevicesBrain : BaseEventSubscriber
    {
        public override string LocalSubscriberName => nameof(DevicesBrain);

        private readonly ConfigRepository _configRepository;

        private readonly ConcurrentDictionary<int, Device> _devices = new ConcurrentDictionary<int, Device>();

        public DevicesBrain(ILocalEventManager event_manager, [NotNull] ConfigRepository config_repository) : base(event_manager)
        {
            _configRepository = config_repository;
        }

        public override void OnLocalEvent(ILocalEvent incoming)
        {
            if (incoming is DeviceSetPresetEvent device_set_preset_event && incoming.Type == LocalEventType.Request)
            {
                // Running on a pool task means the event publisher does not wait for driver start
                // or preset application.
                System.Threading.Tasks.Task.Run(() => OnDeviceSetPresetEvent(device_set_preset_event));
            }
        }

        private void OnDeviceSetPresetEvent(DeviceSetPresetEvent evt)
        {
            var device              = GetOrBuildDevice(evt.DeviceId);
            var event_type          = LocalEventType.Failed;
            // A missing device, an unknown preset id, or a device without a driver all leave
            // is_preset_activated false and produce a Failed reply.
            var preset              = device?.Config.Presets.FirstOrDefault(x => x.Id == evt.PresetId)?.Preset;
            var is_preset_activated = device?.ApplyPreset(preset) == true;
            if (is_preset_activated)
                event_type = LocalEventType.Done;
            else
            {
                PluginLog.LogWarning($"Failed to activate camera preset. Preset not found: " +
                                     $"{nameof(evt.DeviceId)}={evt.DeviceId}, {nameof(evt.PresetId)}={evt.PresetId}");
            }

            var response = new DeviceSetPresetEvent(this, event_type, evt.Guid, evt.DeviceId, evt.PresetId);
            EventManager.FireEvent(response);
        }

        private Device GetOrBuildDevice(int device_id)
        {
            // The lock makes lookup, rebuild and disposal one step per call, so two concurrent
            // requests for one device cannot both build a driver.
            lock (_devices)
            {
                var device_config = _configRepository.CachedConfig?.Devices?.FirstOrDefault(x => x.Id == device_id);
                if (device_config == null)
                {
                    // A device no longer in config is removed and disposed here, and the request
                    // fails.
                    if (_devices.TryRemove(device_id, out var old_device))
                        old_device.Dispose();

                    return null;
                }

                var device = _devices.GetOrAdd(device_id, (i => BuildDevice(device_config)));
                // The cached Device keeps the config it was built with. A differing connection
                // hash means its driver targets old settings, so a new device replaces it and the
                // old one is disposed in the update callback.
                if (device.Config.GetFullConnectionHashCode() != device_config.GetFullConnectionHashCode())
                {
                    device = BuildDevice(device_config);
                    _devices.AddOrUpdate(device_id, i => device, (i, old_device) =>
                    {
                        old_device.Dispose();
                        return device;
                    });
                }

                // Presets are compared separately and swapped in place, so the running driver is
                // kept.
                if (device.Config.GetPresetsHashCode() != device_config.GetPresetsHashCode())
                {
                    device.UpdatePresets(device_config);
                }

                return device;
            }
        }

        private static Device BuildDevice(BL.Models.Configs.DeviceConfigs.DeviceConfig device_config)
        {
            var camera_driver = DeviceDriverFactory.BuildAndStartBrainCameraDriver(device_config);

            return new Device(device_config, camera_driver);
        }

        /// <summary>
        /// Disposes every cached device regardless of the disposing flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            foreach (var device in _devices.Values.ToList())
            {
                device.Dispose();
            }
        }
    }
}
