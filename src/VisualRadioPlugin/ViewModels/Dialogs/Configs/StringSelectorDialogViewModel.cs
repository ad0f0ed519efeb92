/*
 * Dialog view model for choosing one entry from an int-keyed dictionary of strings. The first
 * enumerated entry is preselected, and selection is always allowed. PropName and the title are
 * stored as given.
 */
using System.Collections.Generic;
using System.Linq;
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace VisualRadioPlugin.ViewModels.Dialogs.Configs
{
    /// <inheritdoc />
    /// <summary>
    /// Вьюмодель диалога с выбором строкового значения.
    /// </summary>
    public class StringSelectorDialogViewModel : BaseSelectDialogViewModel
    {
        public sealed override string WindowTitle { get; set; }

        public string PropName { get; }
        public KeyValuePair<int, string> SelectedItem { get; set; }
        public Dictionary<int, string> Items { get; }

        public StringSelectorDialogViewModel(Dictionary<int, string> items, string window_title, string prop_name)
            : base(false)
        {
            Items = items;
            // On an empty dictionary this gives the default pair: key 0 and a null value.
            SelectedItem = Items.FirstOrDefault();
            WindowTitle = window_title;
            PropName = prop_name;
        }

        protected override bool CanSelectClick()
        {
            // Selection is allowed unconditionally, even when Items is empty.
            return true;
        }
    }
}
