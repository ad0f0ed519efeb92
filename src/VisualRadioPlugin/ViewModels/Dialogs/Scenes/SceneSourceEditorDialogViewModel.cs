/*
 * Backs a dialog that edits one SceneSourceConfig. The constructor copies the model's lower-third
 * texts, video source, device, default preset, device presets and detector ids into bindable
 * properties. ViewModelToModel writes the texts, device, default preset and device presets back.
 * Setter chains keep dependent state consistent: choosing a SourceDevice rebuilds its preset list,
 * which resets the default preset, and replaces the device preset collection, which clears its
 * selection. Camera presets and the image are edited through nested dialogs shown over
 * CurrentWindow, and a change is applied only when that dialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CommonUtils.ModelProviders;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Properties;
using VisualRadioPlugin.Utils.Helpers;
using VisualRadioPlugin.ViewModels.Dialogs.Configs;
using VisualRadioPlugin.ViewModels.ResourceManagers;
using WpfUtils.Common;
using WpfUtils.CustomControls.Xceed;
using WpfUtils.Notifiers;
using WpfUtils.Windows;
using WpfUtils.Windows.BaseViewModels;
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace VisualRadioPlugin.ViewModels.Dialogs.Scenes
{
  public class SceneSourceEditorDialogViewModel : BaseEditorDialogViewModel
  {
    public sealed override string        WindowTitle          { get; set; }
    public                 SceneSourceConfig                     Model                { get; }
    public                 List<VideoSourceConfig>               VideoSourceConfigs   { get; }


    /// <summary>
    /// Preview size handed to the image selector dialog; both default to 64.
    /// </summary>
    public int ImageWidth                       { get; set; }           = 64;
    public int ImageHeight                      { get; set; }           = 64;

    public SceneSourceEditorDialogViewModel( EditorDialogMode                  mode
                                             , SceneSourceConfig               model
                                             , IEnumerable<VideoSourceConfig>  video_source_configs
                                             , ICollection<DetectorConfig>     detector_configs
                                             , ICollection<DeviceConfig>       device_configs )
    {
      // Any mode other than Add gets the Edit wording in the title.
      string mode_string = mode == EditorDialogMode.Add
                             ? Resources.Add
                             : Resources.Edit;
      WindowTitle = string.Format( Resources.SceneSourceTitle
                                   , mode_string );

      AddCameraPresetCommand      = new RelayCommand( AddCameraPreset );
      EditCameraPresetCommand     = new RelayCommand( EditCameraPreset    , CanEditCameraPreset );
      DeleteCameraPresetCommand   = new RelayCommand( DeleteCameraPreset  , CanDeleteCameraPreset );
      AddLowerThirdTextCommand    = new RelayCommand( AddLowerThirdText    );
      DeleteLowerThirdTextCommand = new RelayCommand( DeleteLowerThirdText , CanDeleteLowerThirdText );
      SelectImageCommand          = new RelayCommand( SelectImage );

      Model = model;
      // Texts are wrapped so the dialog edits the wrappers; Model.LowerThirdTexts is only
      // rewritten in ViewModelToModel.
      Model.LowerThirdTexts.ForEach( x => LowerThirdTexts.Add( new ItemViewModel< string >( x ) ) );
      VideoSourceConfigs = video_source_configs.ToList();
      // Assigned through the setter, so a match also writes Model.VideoSourceId and fills
      // Model.Name if it is empty. With no match the selection stays null and CheckViewModel
      // refuses to save.
      SelectedVideoSourceConfig = VideoSourceConfigs.FirstOrDefault( x => x.Id == Model.VideoSourceId );
      
      Devices                       = device_configs.BuildListWithFirstNullItem();
      // Order matters here: setting SourceDevice rebuilds the preset list, which resets
      // SourceDefaultPreset, and replaces SourceDevicePresets with an empty collection. The
      // default preset and the device presets must therefore be restored after this line, or they
      // would be wiped.
      SourceDevice                  = Devices.FirstOrDefault( x => x.Item?.Id == Model.DeviceId )?.Item;
      SourceDefaultPreset           = SourceDeviceAllPresetsWithEmpty.FirstOrDefault( x => x.Item?.Id == Model.DeviceDefaultPresetId )?.Item ;
      // Presets with a null PresetIdModel are not shown. Because ViewModelToModel clears and
      // refills Model.DevicePresets, they are also not kept on save.
      Model.DevicePresets.Where( x => x.PresetIdModel != null ).ForEach( SourceDevicePresets.Add );


      DetectorsCheckComboBoxViewModel = new CheckComboBoxViewModel< DetectorConfig >( detector_configs, Model.DetectorIds );

      // Loads the preview for the model's current ImageId.
      UpdateImage();
    }
    public IList< ItemViewModel< DeviceConfig > > Devices { get; }

    private DeviceConfig _sourceDevice;

    public DeviceConfig SourceDevice
    {
      get => _sourceDevice;
      set
      {
        // The dependent lists are rebuilt before the new device is stored and before the
        // notification is raised.
        if ( Equals( value, _sourceDevice ) ) return;
        // A null device yields an empty list rather than null, so the default-preset lookup below
        // gets null.
        SourceDeviceAllPresetsWithEmpty = value?.Presets.BuildListWithFirstNullItem() ?? new List< ItemViewModel< DevicePresetConfig > >();
        SourceDevicePresets             = new ObservableCollection< DevicePreset >();
        _sourceDevice  = value;
        OnPropertyChanged();
      }
    }
    private IList< ItemViewModel< DevicePresetConfig > > _sourceDeviceAllPresetsWithEmpty = new List< ItemViewModel< DevicePresetConfig > >();

    public IList< ItemViewModel< DevicePresetConfig > > SourceDeviceAllPresetsWithEmpty
    {
      get => _sourceDeviceAllPresetsWithEmpty;
      set
      {
        if ( Equals( value, _sourceDeviceAllPresetsWithEmpty ) ) return;
        _sourceDeviceAllPresetsWithEmpty = value;
        // Every new preset list resets the default preset to the Item of its first entry, or to
        // null when the list is empty.
        SourceDefaultPreset              = _sourceDeviceAllPresetsWithEmpty.FirstOrDefault()?.Item;
        OnPropertyChanged();
      }
    }
    private DevicePresetConfig _sourceDefaultPreset;

    public DevicePresetConfig SourceDefaultPreset
    {
      get => _sourceDefaultPreset;
      set
      {
        if ( Equals( value, _sourceDefaultPreset ) ) return;
        _sourceDefaultPreset = value;
        OnPropertyChanged();
      }
    }
    public ICommand AddCameraPresetCommand    { get; }
    public ICommand EditCameraPresetCommand    { get; }
    public ICommand DeleteCameraPresetCommand { get; }

    private VideoSourceConfig _selectedVideoSourceConfig;

    public VideoSourceConfig SelectedVideoSourceConfig
    {
      get => _selectedVideoSourceConfig;
      set
      {
        if ( Equals( value, _selectedVideoSourceConfig ) ) return;
        // A name that equals the previous source's name is treated as auto-filled and cleared, so
        // the new source's name can replace it. For example, with old source "Cam A", Model.Name
        // "Cam A" and new source "Cam B", the name becomes "Cam B". A name of "Studio" would stay.
        // Selecting null clears such a name and leaves VideoSourceId unchanged.
        if (  _selectedVideoSourceConfig?.Name == Model.Name
              && _selectedVideoSourceConfig != null )
        {
          Model.Name = null;
        }
        _selectedVideoSourceConfig = value;
        if ( _selectedVideoSourceConfig != null )
        {
          Model.VideoSourceId = _selectedVideoSourceConfig.Id;
          if ( string.IsNullOrEmpty( Model.Name ) )
          {
            Model.Name = _selectedVideoSourceConfig.Name;
          }
        }

        OnPropertyChanged();
      }
    }
    private ObservableCollection< DevicePreset > _sourceDevicePresets = new ObservableCollection< DevicePreset >();

    public ObservableCollection< DevicePreset > SourceDevicePresets
    {
      get => _sourceDevicePresets;
      set
      {
        if ( Equals( value, _sourceDevicePresets ) ) return;
        _sourceDevicePresets      = value;
        // Clears the selection so it never points into the replaced collection.
        SelectedSourceDevicePreset = null;
        OnPropertyChanged();
      }
    }
    private DevicePreset _selectedSourceDevicePreset;

    public DevicePreset SelectedSourceDevicePreset
    {
      get => _selectedSourceDevicePreset;
      set
      {
        if ( Equals( value, _selectedSourceDevicePreset ) ) return;
        _selectedSourceDevicePreset = value;
        OnPropertyChanged();
      }
    }

    private void AddCameraPreset()
    {
      // The nested dialog lists the chosen device's presets, so nothing can be added without a
      // device.
      if ( SourceDevice == null ) return;
      CameraPresetEditorDialogViewModel model = new CameraPresetEditorDialogViewModel(
                                                         SourceDevice.Presets );
      if ( VisualRadioDialogManager.ShowDialog( model
                                                , CurrentWindow
                                                , false ) != true ) return;

      // The new entry stores both the preset id and the preset object, then is appended and
      // selected.
      DevicePreset devicePreset = new DevicePreset
                                  {
                                    PresetId         = model.SelectedPresetConfig.Id
                                    , PresetIdModel  = model.SelectedPresetConfig
                                    , ActivateLogicType = model.ActivateLogicType
                                  };
      SourceDevicePresets.Add( devicePreset );
      SelectedSourceDevicePreset = devicePreset;
    }
    private void EditCameraPreset()
    {
      if ( SelectedSourceDevicePreset == null ) return;
      if ( SourceDevice == null ) return;
      CameraPresetEditorDialogViewModel model = new CameraPresetEditorDialogViewModel(
                                                         SourceDevice.Presets );
      // Preselects the preset whose Id matches the stored PresetId; if none matches, the dialog
      // opens with no preset selected.
      model.SelectedPresetConfig = model.PresetConfigs?.FirstOrDefault( x => x.Id == SelectedSourceDevicePreset.PresetId );
      model.ActivateLogicType    = SelectedSourceDevicePreset.ActivateLogicType;
      if ( VisualRadioDialogManager.ShowDialog( model
                                                , CurrentWindow
                                                , false ) != true ) return;


      SelectedSourceDevicePreset.PresetIdModel         = model.SelectedPresetConfig;
      // Edits are made in place on the selected entry; -1 is stored when the dialog returns no
      // preset.
      SelectedSourceDevicePreset.PresetId              = SelectedSourceDevicePreset.PresetIdModel?.Id ?? -1;
      SelectedSourceDevicePreset.ActivateLogicType     = model.ActivateLogicType;
    }
    private bool CanEditCameraPreset() { return SelectedSourceDevicePreset != null; }

    private void DeleteCameraPreset()
    {
      // The Contains guard makes deleting a null or foreign selection a no-op.
      if ( SourceDevicePresets.Contains( SelectedSourceDevicePreset ) )
      {
        SourceDevicePresets.Remove( SelectedSourceDevicePreset );
      }

      // Selection moves to the first remaining preset, or to null, which disables edit and delete
      // through their CanExecute checks.
      SelectedSourceDevicePreset = SourceDevicePresets.FirstOrDefault();
    }
    private bool CanDeleteCameraPreset() { return SelectedSourceDevicePreset != null; }

    public ICommand          AddLowerThirdTextCommand    { get; }
    public ICommand          DeleteLowerThirdTextCommand { get; }

    private ItemViewModel< string > _selectedLowerThirdText;

    public ItemViewModel< string > SelectedLowerThirdText
    {
      get => _selectedLowerThirdText;
      set
      {
        // Compared by reference, so two wrappers holding the same text are still distinct
        // selections.
        if ( ReferenceEquals( value, _selectedLowerThirdText ) ) return;
        _selectedLowerThirdText = value;
        OnPropertyChanged();
      }
    }
    private void AddLowerThirdText()
    {
      // This command adds only while fewer than four texts exist: with 3 it adds a fourth, with 4
      // it returns. Texts loaded from the model are not capped.
      if ( LowerThirdTexts.Count > 3 ) return;
      LowerThirdTexts.Add( new ItemViewModel< string >( string.Empty ) );
    }
    private void DeleteLowerThirdText()
    {
      if ( LowerThirdTexts.Contains( SelectedLowerThirdText ) )
      {
        LowerThirdTexts.Remove( SelectedLowerThirdText );
      }

      // After a delete, the last remaining text becomes selected, or null if the list is empty.
      SelectedLowerThirdText = LowerThirdTexts.LastOrDefault();
    }
    private bool CanDeleteLowerThirdText() { return SelectedLowerThirdText != null; }

    public CheckComboBoxViewModel< DetectorConfig > DetectorsCheckComboBoxViewModel { get; }
    public ObservableCollection<ItemViewModel<string>> LowerThirdTexts        { get; } = new ObservableCollection<ItemViewModel<string>>();

    private BitmapSource _image;

    public BitmapSource Image
    {
      get => _image;
      set
      {
        if ( Equals( value, _image ) ) return;
        _image = value;
        OnPropertyChanged();
      }
    }
    public ICommand SelectImageCommand { get; }

    private void SelectImage()
    {
      // Without a repository or its items, no dialog is shown.
      IReadOnlyDictionary< string, BitmapSource > items = VisualRadioImageRepository.SceneSourceImageRepository?.GetAll();
      if ( items == null ) return;

      var model = new ImageSelectorDialogViewModel( items
                                                    , Model.ImageId )
                  {
                    ImageWidth  = ImageWidth
                    , ImageHeight = ImageHeight
                  };

      if ( VisualRadioDialogManager.ShowDialog( model
                                                , CurrentWindow
                                                , true ) != true ) return;
      // Stores the key picked in the selector and refreshes the preview from it.
      Model.ImageId = model.SelectedItem;
      UpdateImage();
    }
    private void UpdateImage() { Image = VisualRadioImageRepository.SceneSourceImageRepository.Get( Model.ImageId ); }

    /// <summary>
    /// Loading happens in the constructor, so this override has nothing to do.
    /// </summary>
    protected override void ModelToViewModel() { }

    /// <summary>
    /// A video source must be selected before the dialog can be saved.
    /// </summary>
    protected override bool CheckViewModel() { return SelectedVideoSourceConfig != null; }

    protected override bool ViewModelToModel()
    {
      // Rebuilds the model list in the current order, including texts left empty after
      // AddLowerThirdText.
      Model.LowerThirdTexts.Clear();
      LowerThirdTexts.ForEach( x => Model.LowerThirdTexts.Add( x.Item ) );

      Model.DeviceIdModel              = SourceDevice;
      Model.DeviceDefaultPresetIdModel = SourceDefaultPreset;
      // Replaces the model's device presets with exactly the entries in the editable collection.
      Model.DevicePresets.Clear();
      SourceDevicePresets.ForEach( Model.DevicePresets.Add );

      return true;
    }
  }
}
