/*
 * Drives an image picker over named bitmaps. The items are copied into a list of key/bitmap pairs,
 * and setting a key looks up its bitmap, so SelectedImage follows SelectedItem.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using VisualRadioPlugin.Properties;
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace VisualRadioPlugin.ViewModels.Dialogs.Configs
{
  public class ImageSelectorDialogViewModel : BaseSelectDialogViewModel
  {
    public List<KeyValuePair< string, BitmapSource >> Items          { get; }
    private string    _selectedItem;

    public string SelectedItem
    {
      get => _selectedItem;
      set
      {
        // A null value never takes the early return, so setting null always re-raises the
        // notification and clears the image.
        if ( value?.Equals( _selectedItem ) == true ) return;
        _selectedItem = value;
        OnPropertyChanged();
        // An unknown key yields the default pair, whose Value is null; for example, a selected_key
        // absent from items leaves SelectedImage null.
        SelectedImage = Items.FirstOrDefault( x => x.Key == SelectedItem ).Value;
        OnPropertyChanged( nameof( SelectedImage ) );
      }
    }
    public BitmapSource                       SelectedImage { get; private set; }
    public override string WindowTitle    { get; set; }   = Resources.SelectImage;
    public int             ImageWidth     { get; set; }   = 64;
    public int             ImageHeight    { get; set; }   = 64;
    public ImageSelectorDialogViewModel( IReadOnlyDictionary< string, BitmapSource > items , string selected_key  ) : base( true ) 
    { 
      Items = items.ToList();
      SelectedItem = selected_key;
    }
    protected override bool CanSelectClick() { return true; }

    /// <summary>
    /// Going through the setter clears SelectedImage along with the key.
    /// </summary>
    protected override void ResetSelectedItem() { SelectedItem = null; }
  }
}
