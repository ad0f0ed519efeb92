/*
 * Backs a dialog for choosing one of a caller-supplied set of device presets and how it activates
 * relative to the current scene source. The constructor keeps the caller's collection reference
 * rather than a copy. It preselects the collection's first preset and the first of two fixed
 * activation modes. The edit-cycle overrides only check that a preset is chosen and write nothing
 * back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Properties;
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace VisualRadioPlugin.ViewModels.Dialogs.Configs
{
  public class CameraPresetEditorDialogViewModel : BaseEditorDialogViewModel
  {
    public sealed override string                         WindowTitle       { get; set; }
    public                 ObservableCollection< DevicePresetConfig > PresetConfigs     { get; }

    public List<DevicePresetActivateLogicType>     ActivateLogicTypes { get; }

    private DevicePresetConfig _selectedPresetConfig;

    public DevicePresetConfig SelectedPresetConfig
    {
      get => _selectedPresetConfig;
      set
      {
        // object.Equals tolerates null on either side, so clearing an already empty selection or
        // re-setting the same preset raises no change notification.
        if ( Equals( value, _selectedPresetConfig ) ) return;
        _selectedPresetConfig = value;
        OnPropertyChanged();
      }
    }
    private DevicePresetActivateLogicType _activateLogicType;

    public DevicePresetActivateLogicType ActivateLogicType
    {
      get => _activateLogicType;
      set
      {
        if ( value == _activateLogicType ) return;
        _activateLogicType = value;
        OnPropertyChanged();
      }
    }

    public CameraPresetEditorDialogViewModel( ObservableCollection< DevicePresetConfig > preset_configs )
    {
      WindowTitle = Resources.CameraPresetEditorDialogTitle;

      PresetConfigs      = preset_configs;
      // With an empty collection the selection starts as null, so CheckViewModel returns false
      // until a preset is picked.
      SelectedPresetConfig = PresetConfigs.FirstOrDefault();
      ActivateLogicTypes = new List<DevicePresetActivateLogicType>
                           {
                             DevicePresetActivateLogicType.AfterCurrentSceneSource,
                             DevicePresetActivateLogicType.WithCurrentSceneSource
                           };
      // Defaults to AfterCurrentSceneSource, the first entry of the list built above.
      ActivateLogicType = ActivateLogicTypes.FirstOrDefault();
    }

    protected override void ModelToViewModel() { }

    protected override bool CheckViewModel() { return SelectedPresetConfig != null; }

    protected override bool ViewModelToModel() { return true; }
  }
}
