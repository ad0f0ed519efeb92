/*
 * Wraps a single value so bound views are told when it changes. The setter ignores values that are
 * equal under the default comparer.
 */
using System.Collections.Generic;
using CommonUtils;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs.SimpleActionViewModels.ActionParamsViewModels.Utils
{
    public class GenericItem<T> : BaseNotifier
    {
        private T _value;
        public T Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (EqualityComparer<T>.Default.Equals(value, _value))
                {
                    return;
                }

                _value = value;
                OnPropertyChanged();
            }
        }

        public GenericItem(T value)
        {
            // The value is assigned through the setter, so a notification is raised only when it
            // differs from default(T).
            Value = value;
        }
    }
}
