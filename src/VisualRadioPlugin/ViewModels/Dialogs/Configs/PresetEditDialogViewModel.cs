/*
 * Holds the name and speed being edited for a preset. The constructor seeds both through their
 * setters, and CheckViewModel decides whether the current values are acceptable.
 */
using System.Collections.Generic;
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace VisualRadioPlugin.ViewModels.Dialogs.Configs
{
  public class PresetEditDialogViewModel : BaseEditorDialogViewModel
  {
    public sealed override string WindowTitle { get; set; }

    /// <summary>
    /// Offered only as choices; SelectedSpeed is not checked against this list.
    /// </summary>
    public IReadOnlyList< int > SpeedList { get; }

    public PresetEditDialogViewModel( string title
                                      , IReadOnlyList<int> speed_values
                                      , int                speed
                                      , string             name )
    {
      WindowTitle = title;
      SpeedList   = speed_values;
      SelectedSpeed  = speed;
      Name = name;
    }
    private string _name;

    public string Name
    {
      get => _name;
      set
      {
        if ( value == _name ) return;
        _name = value;
        OnPropertyChanged();
      }
    }
    private int _selectedSpeed;

    public int SelectedSpeed
    {
      get => _selectedSpeed;
      set
      {
        if ( value == _selectedSpeed ) return;
        _selectedSpeed = value;
        OnPropertyChanged();
      }
    }
    protected override void ModelToViewModel() { }

    /// <summary>
    /// Rejects a null, empty or whitespace-only name such as "  ", and a speed of zero; any other
    /// integer speed passes.
    /// </summary>
    protected override bool CheckViewModel()
    {
      if ( string.IsNullOrWhiteSpace( Name ) ) return false;
      return _selectedSpeed != 0;
    }

    /// <summary>
    /// Returns true without writing anything; the edited values stay in Name and SelectedSpeed.
    /// </summary>
    protected override bool ViewModelToModel() { return true; }
  }
}
