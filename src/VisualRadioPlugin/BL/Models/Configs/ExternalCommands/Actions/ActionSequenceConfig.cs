/*
 * Describes a named, serializable sequence of simple actions plus display settings: whether it
 * shows on the main screen, an image id and a packed colour. Each setter returns early on an equal
 * value and otherwise raises a property change. The action list is subscribed to, so edits inside
 * it surface as a change of SimpleActions itself. UpdateFrom copies one sequence into another,
 * giving the target fresh copies of every action so the two never share a collection or its items.
 */
using System.Collections.Specialized;
using System.Linq;
using CommonUtils.Collections;
using CommonUtils.ModelProviders;
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ActionSequenceConfig : BaseNamedModel
    {
        private bool _showOnMainScreen;
        private string _imageId;
        /// <summary>
        /// Packed RGB default, kept until a value is set or loaded.
        /// </summary>
        private int _colorRgb = 16776960;
        private TrulyObservableCollection<SimpleActionConfig> _simpleActions;

        public ActionSequenceConfig()
        {
            // Going through the setter rather than the field subscribes to the list from the
            // start.
            SimpleActions = new TrulyObservableCollection<SimpleActionConfig>();
        }
        
        [JsonProperty(PropertyName = "showOnMainScreen")]
        public bool ShowOnMainScreen
        {
            get => _showOnMainScreen;
            set
            {
                if (value == _showOnMainScreen) return;
                _showOnMainScreen = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "imageId")]
        public string ImageId
        {
            get => _imageId;
            set
            {
                if (value == _imageId) return;
                _imageId = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "colorRgb")]
        public int ColorRgb
        {
            get => _colorRgb;
            set
            {
                if (value == _colorRgb) return;
                _colorRgb = value;
                OnPropertyChanged();
            }
        }
        
        [JsonProperty(PropertyName = "simpleActions")]
        public TrulyObservableCollection<SimpleActionConfig> SimpleActions
        {
            get => _simpleActions;
            set
            {
                // Reassigning the same instance returns here, so the handler is never attached
                // twice.
                if (Equals(value, _simpleActions)) return;

                // Unhook the old list first so it stops raising notices for this model; null is
                // allowed on either side.
                if (_simpleActions != null) _simpleActions.CollectionChanged -= SimpleActionsOnCollectionChanged;
                _simpleActions = value;
                if (_simpleActions != null) _simpleActions.CollectionChanged += SimpleActionsOnCollectionChanged;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Any CollectionChanged from the list is re-raised as a SimpleActions property change, so
        /// listeners on this model see list edits.
        /// </summary>
        private void SimpleActionsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(SimpleActions));
        }

    }

    public static class ExternalActionConfigExtension
    {
        /// <summary>
        /// Copies src into dst and returns dst for chaining; src.SimpleActions must not be null, or
        /// Select throws.
        /// </summary>
        public static ActionSequenceConfig UpdateFrom(this ActionSequenceConfig dst, ActionSequenceConfig src)
        {
            dst.Id = src.Id;
            dst.Name = src.Name;
            dst.ImageId = src.ImageId;
            dst.ColorRgb = src.ColorRgb;
            dst.ShowOnMainScreen = src.ShowOnMainScreen;
            // Each action is copied into a new SimpleActionConfig, so later edits to src's actions
            // never reach dst; the setter also moves the change subscription to the new list.
            dst.SimpleActions = new TrulyObservableCollection<SimpleActionConfig>(
                src.SimpleActions.Select(x =>
                    SimpleActionConfigExtensions.UpdateFrom(new SimpleActionConfig(), x)));
            return dst;
        }
    }
}
