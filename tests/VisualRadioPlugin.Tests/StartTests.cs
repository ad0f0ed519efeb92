/*
 * Tests that start VisualRadioComponent against a PluginSite and check its hot-key actions. The
 * actions' UIDs must come back unchanged, in the same order, from a second component on the same
 * site. Other tests cover LocalEventManager unsubscribing and an enum converter that reads its
 * text from resources. The user settings node is read only after the first component's using block
 * has disposed it, so the stored value checked is the one present after disposal.
 */
using System.ComponentModel;
using System.Linq;
using Solrovan;
using Solrovan.Plugins;
using VisualRadioPlugin.BL.Components;
using VisualRadioPlugin.BL.Components.Specific.HotKeyActions.Events;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;
using Xunit;

namespace VisualRadioPlugin.Tests
{
    public class StartTests : TestHost
    {
        [Fact]
        public void ComponentStartsOffersHotKeysKeptInUserSettingsAndFiresThem()
        {
            var site = new PluginSite();
            string[] first_ids;
            using (var component = new VisualRadioComponent(site))
            {
                var actions = component.DjinHotKeysComponent.HotKeyActions.ToList();
                Assert.Equal(20, actions.Count);
                // The UIDs are copied to an array so that they can still be compared after the
                // first component is disposed.
                first_ids = actions.Cast<IUnique>().Select(x => x.UID).ToArray();
                Assert.Equal(20, first_ids.Distinct().Count());

                var recorder = new EventRecorder(component.EventManager);
                // Index 2 is the third action, and the event it fires carries SourceIndex 3, so
                // source indexes count from 1.
                actions[2].Do(null, null);
                var evt = recorder.WaitFor<HotKeySourceEvent>();
                Assert.Equal(3, evt.SourceIndex);
                Assert.Equal(LocalEventType.Request, evt.Type);
            }

            var node = site.GetSettingsNode(SettingsScope.User).FindNode("DjinHotKeysComponent");
            // The thirteenth UID (index 12) is expected under key "3" of the FastAction node.
            Assert.Equal(first_ids[12], node.FindNode("FastAction").GetValue("3"));
            using var second = new VisualRadioComponent(site);
            Assert.Equal(first_ids, second.DjinHotKeysComponent.HotKeyActions.Cast<IUnique>().Select(x => x.UID).ToArray());
        }

        [Fact]
        public void LocalEventManagerDeliversToSubscribersButNotToOneThatLeft()
        {
            using var event_manager = new LocalEventManager();
            var staying = new EventRecorder(event_manager);
            var leaving = new EventRecorder(event_manager);
            // The unsubscribe happens before the event is fired, so only the staying recorder
            // should get it.
            event_manager.Unsubscribe(leaving);

            event_manager.FireEvent(new HotKeySourceEvent(this, LocalEventType.Request, 1));

            staying.WaitFor<HotKeySourceEvent>();
            // Saw waits its default 500 ms before it answers false.
            Assert.False(leaving.Saw<HotKeySourceEvent>());
        }

        [Fact]
        public void LocalizedDescriptionComesFromResources()
        {
            var converter = TypeDescriptor.GetConverter(typeof(CameraProtocolType));

            Assert.Equal(Properties.Resources.Emulation, converter.ConvertToString(CameraProtocolType.Emulation));
            // Without this check, the equality above would also pass if both strings were empty.
            Assert.False(string.IsNullOrEmpty(Properties.Resources.Emulation));
        }
    }
}
