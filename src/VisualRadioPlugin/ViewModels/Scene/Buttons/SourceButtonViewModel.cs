/*
 * Backs one scene-source button with a click command, a border colour and a three-state microphone
 * indicator derived from detector states. The constructor keeps only the detectors whose config id
 * is listed in the source's DetectorIds and subscribes to their PropertyChanged events. Any change
 * from those detectors recomputes IsMicActive, and Dispose(true) removes the subscriptions.
 * IsActive is set from outside and raises a notification only when its value changes. Image and
 * BorderBrush raise no change notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.States.DetectorStates;
using WpfUtils.Helpers;
using WpfUtils.Notifiers;
using WpfUtils.Windows.BaseViewModels;

namespace VisualRadioPlugin.ViewModels.Scene.Buttons;

public class SourceButtonViewModel : BaseViewModel
{
    #region Fields

    private bool _isActive;
    private bool? _isMicActive;

    private readonly List<DetectorState> _detectorStates;

    #endregion

    #region Properties

    public ICommand ButtonClickCommand { get; }

    public SceneSourceConfig Config { get; }

    public bool IsActive
    {
        get => _isActive;
        set
        {
            if (value == _isActive)
            {
                return;
            }

            _isActive = value;
            OnPropertyChanged();
        }
    }

    public BitmapSource Image { get; set; }

    public Brush BorderBrush { get; set; }

    public bool? IsMicActive
    {
        get => _isMicActive;
        private set
        {
            if (value == _isMicActive)
            {
                return;
            }

            _isMicActive = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region Constructors

    public SourceButtonViewModel(SceneSourceConfig source_config,
        IEnumerable<DetectorState> detector_states,
        Action<SourceButtonViewModel> on_click_action,
        Func<SourceButtonViewModel, bool> can_click_action)
    {
        // ToList takes a snapshot, so detectors added to the source sequence later are not
        // tracked.
        _detectorStates = detector_states.Where(x => source_config.DetectorIds.Contains(x.Config.Id)).ToList();
        _detectorStates.ForEach(x => x.PropertyChanged += DetectorOnPropertyChanged);

        Config = source_config;
        // Both delegates receive this button, so a single handler can serve many buttons.
        ButtonClickCommand = new RelayCommand(() => on_click_action(this), () => can_click_action(this));

        // A colour value of 0 gives a null brush, and any other value is converted to a solid
        // brush.
        BorderBrush = Config.ColorRgb == 0 ? null : ColorHelper.RgbToSolidBrush(Config.ColorRgb);

        UpdateIsMicActive();
    }

    #endregion

    #region Events handling

    private void DetectorOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Every property change triggers a recompute, not only changes to IsActive, and the setter
        // ignores values that stay the same.
        UpdateIsMicActive();
    }

    #endregion

    #region Message processing

    private void UpdateIsMicActive()
    {
        // The result is null when no detector matched and true when at least one is active. For
        // example, two detectors with one active give true, and none active give false.
        IsMicActive = _detectorStates.Any() ? _detectorStates.Any(x => x.IsActive) : null;
    }

    #endregion

    #region Cleanup

    protected override void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        // The detectors hold references to this handler, so they keep the button reachable and
        // keep calling it until it is removed here.
        _detectorStates.ForEach(x => x.PropertyChanged -= DetectorOnPropertyChanged);
    }

    #endregion
}
