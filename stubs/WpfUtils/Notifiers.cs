// Stand-in for WpfUtils' commands, helpers and small view models.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using CommonUtils;
using CommonUtils.ModelProviders;

namespace WpfUtils.Notifiers
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public RelayCommand(Action execute, Func<bool> can_execute = null)
            : this(_ => execute(), can_execute == null ? null : _ => can_execute())
        {
        }

        public RelayCommand(Action<object> execute, Func<object, bool> can_execute = null)
        {
            _execute = execute;
            _canExecute = can_execute;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => _execute(parameter);
    }

    public class AsyncCommand : ICommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;
        private readonly Action<Exception> _onError;
        private bool _running;

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public AsyncCommand(Func<Task> execute, Func<bool> can_execute = null, Action<Exception> on_error = null)
        {
            _execute = execute;
            _canExecute = can_execute;
            _onError = on_error;
        }

        public bool CanExecute(object parameter) => !_running && (_canExecute?.Invoke() ?? true);

        public async void Execute(object parameter)
        {
            _running = true;
            try
            {
                await _execute();
            }
            catch (Exception ex)
            {
                _onError?.Invoke(ex);
            }
            finally
            {
                _running = false;
                CommandManager.InvalidateRequerySuggested();
            }
        }
    }

    public class RelayCommandAsync : AsyncCommand
    {
        public RelayCommandAsync(Func<Task> execute, Func<bool> can_execute = null) : base(execute, can_execute)
        {
        }
    }
}

namespace WpfUtils.Helpers
{
    public static class ColorHelper
    {
        public static SolidColorBrush RgbToSolidBrush(int rgb)
        {
            return new SolidColorBrush(Color.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb));
        }
    }
}

namespace WpfUtils.Common
{
    public class ItemViewModel<T> : BaseNotifier
    {
        private T _item;

        public T Item
        {
            get => _item;
            set
            {
                _item = value;
                OnPropertyChanged();
            }
        }

        public ItemViewModel(T item)
        {
            _item = item;
        }
    }

    public static class ItemViewModelExtensions
    {
        /// <summary>The items wrapped for a combo box, behind a first item that wraps null ("none").</summary>
        public static List<ItemViewModel<T>> BuildListWithFirstNullItem<T>(this IEnumerable<T> items)
        {
            var list = new List<ItemViewModel<T>> { new ItemViewModel<T>(default) };
            list.AddRange(items.Select(x => new ItemViewModel<T>(x)));
            return list;
        }
    }
}

namespace WpfUtils.CustomControls.Xceed
{
    /// <summary>Items with check boxes whose checked ids are kept in the given id list.</summary>
    public class CheckComboBoxViewModel<T> : BaseNotifier where T : BaseNamedModel
    {
        public class CheckItem : BaseNotifier
        {
            private readonly CheckComboBoxViewModel<T> _owner;
            private bool _isChecked;

            public T Item { get; }

            public bool IsChecked
            {
                get => _isChecked;
                set
                {
                    if (value == _isChecked) return;
                    _isChecked = value;
                    _owner.OnItemChecked(this);
                    OnPropertyChanged();
                }
            }

            public CheckItem(CheckComboBoxViewModel<T> owner, T item, bool is_checked)
            {
                _owner = owner;
                Item = item;
                _isChecked = is_checked;
            }
        }

        private readonly ObservableCollection<int> _selectedIds;

        public List<CheckItem> Items { get; }

        public CheckComboBoxViewModel(IEnumerable<T> items, ObservableCollection<int> selected_ids)
        {
            _selectedIds = selected_ids;
            Items = items.Select(x => new CheckItem(this, x, selected_ids.Contains(x.Id))).ToList();
        }

        private void OnItemChecked(CheckItem item)
        {
            if (item.IsChecked && !_selectedIds.Contains(item.Item.Id)) _selectedIds.Add(item.Item.Id);
            if (!item.IsChecked) _selectedIds.Remove(item.Item.Id);
        }
    }
}
