/*
 * Exposes a list of models with a selected item, plus commands to add and delete items, for
 * binding in a dialog view.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Common {

    public interface IModelCollectionViewModel<TModel>
    {
        TModel SelectedItem { get; set; }
        ObservableCollection<TModel> Items { get; }
       
        ICommand AddItemClickCommand { get; }
        ICommand DeleteItemClickCommand { get; }
    }
}
