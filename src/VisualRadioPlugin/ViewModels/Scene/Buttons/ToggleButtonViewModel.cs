/*
 * Toggle button view models for scene screens, plus a group that holds a header and owns its
 * buttons. Each button wraps a command and a state callback; UpdateState asks the callback,
 * passing ClickCommandParam, and copies the matching active or not-active brushes into
 * BackgroundBrush and BorderBrush for binding. Owners must call UpdateState again after setting
 * the param or brushes, and whenever the state the callback reads changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using WpfUtils.Notifiers;
using WpfUtils.Windows.BaseViewModels;

namespace VisualRadioPlugin.ViewModels.Scene.Buttons
{
    public class ToggleButtonGroupViewModel : BaseViewModel
    {
        public string Header { get; }
        public List<ToggleButtonViewModel> Buttons { get; }

        public ToggleButtonGroupViewModel(string header, List<ToggleButtonViewModel> buttons)
        {
            Header = header;
            Buttons = buttons;
        }

        /// <summary>
        /// Disposes every button in the group when disposed explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            Buttons.ForEach(x => x.Dispose());
        }
    }

    public class ToggleButtonViewModel : BaseViewModel
    {
        /// <summary>
        /// Receives ClickCommandParam, which lets one callback serve several buttons that differ
        /// only by parameter.
        /// </summary>
        private readonly Func<object, bool> _getState;
        public ICommand ClickCommand { get; }
        public object ClickCommandParam { get; set; }
        public object Image { get; set; }
        public string Text { get; set; }
        public Brush BackgroundNotActiveBrush { get; set; }
        public Brush BorderNotActiveBrush { get; set; }
        /// <summary>
        /// Default active brushes; the not-active pair defaults to null.
        /// </summary>
        public Brush BackgroundActiveBrush { get; set; } = new SolidColorBrush(Color.FromRgb(byte.MaxValue, 0xCA,
                                                                                             0xD2));
        public Brush BorderActiveBrush { get; set; } = new SolidColorBrush(Color.FromRgb(0xF5, 0x84,
                                                                                         0x95));
        private Brush _backgroundBrush;

        public Brush BackgroundBrush
        {
            get { return _backgroundBrush; }
            set
            {
                if (Equals(value, _backgroundBrush))
                {
                    return;
                }
                _backgroundBrush = value;
                OnPropertyChanged(nameof(BackgroundBrush));
            }
        }
        private Brush _borderBrush;

        public Brush BorderBrush
        {
            get { return _borderBrush; }
            set
            {
                if (Equals(value, _borderBrush))
                {
                    return;
                }
                _borderBrush = value;
                OnPropertyChanged(nameof(BorderBrush));
            }
        }
        private bool _state;

        public bool State
        {
            get { return _state; }
            set
            {
                if (value == _state)
                {
                    return;
                }
                _state = value;
                OnPropertyChanged(nameof(State));
            }
        }

        /// <summary>
        /// Overload for a parameterless execute and can_execute; the next one takes the command
        /// parameter.
        /// </summary>
        public ToggleButtonViewModel(string text, Func<object, bool> get_state, Action execute, Func<bool> can_execute = null)
        {
            Text = text;
            _getState = get_state;
            ClickCommand = new RelayCommand(execute, can_execute);
            // Runs before any object initializer, so the state is computed with a null
            // ClickCommandParam and the default brushes; callers that set those afterwards call
            // UpdateState again.
            UpdateState();
        }

        public ToggleButtonViewModel(string text, Func<object, bool> get_state, Action<object> execute, Func<object, bool> can_execute = null)
        {
            Text = text;
            _getState = get_state;
            ClickCommand = new RelayCommand(execute, can_execute);
            UpdateState();
        }

        public void UpdateState()
        {
            // A callback returning true selects BackgroundActiveBrush and BorderActiveBrush; false
            // selects the not-active pair, which may be null.
            State = _getState.Invoke(ClickCommandParam);
            BackgroundBrush = State ? BackgroundActiveBrush : BackgroundNotActiveBrush;
            BorderBrush = State ? BorderActiveBrush : BorderNotActiveBrush;
        }


        protected override void Dispose(bool disposing)
        {
        }
    }
}
