/*
 * Lists scene configurations for selection, sorted by name and then by Id, so scenes that share a
 * name keep a stable order.
 */
using System.Collections.Generic;
using System.Linq;
using CommonUtils.ModelProviders;
using VisualRadioPlugin.BL.Models.Configs;
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace VisualRadioPlugin.ViewModels.Dialogs.Scenes
{
  public class SceneSelectorDialogViewModel : BaseSelectDialogViewModel
  {
    public sealed override string                WindowTitle { get; set; }
    public                 List<SceneConfig> Items       { get; set; }
    /// <summary>
    /// A plain auto-property with no change notification; the constructor accepts a selection that
    /// need not be one of the Items.
    /// </summary>
    public                 SceneConfig     SelectedItem { get; set; }

    public SceneSelectorDialogViewModel( string                         window_title
                                         , IEnumerable< SceneConfig > scenes
                                         , SceneConfig              selected = null ) : base( false )
    {
      WindowTitle = window_title;
      Items = scenes.OrderBy( x => x.Name ).ThenBy( x => x.Id ).ToList();
      SelectedItem = selected;
    }
    protected override bool CanSelectClick() { return true; }
  }
}
