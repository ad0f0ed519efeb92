/*
 * Shows a list of integers as comma-separated text for editing and parses the edited text back
 * into a list. The constructor stores the list and fills TextValues through ModelToViewModel.
 * CheckViewModel and ViewModelToModel both split the text with GetStringValues, so they accept the
 * same separators. ViewModelToModel replaces Values only when every piece parses as an int.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace VisualRadioPlugin.ViewModels.Dialogs.Scenes;

public class EditListOfIntValuesDialogViewModel : BaseEditorDialogViewModel
{
    #region Properties

    public sealed override string WindowTitle { get; set; }

    [NotNull]
    // ReSharper disable once AutoPropertyCanBeMadeGetOnly.Global
    public List<int> Values { get; private set; }

    public string TextValues { get; set; }

    #endregion

    #region Constructors

    public EditListOfIntValuesDialogViewModel([NotNull] string window_title, [NotNull] List<int> values)
    {
        WindowTitle = window_title;

        Values = values;

        ModelToViewModel();
    }

    #endregion

    #region Processing logic

    protected sealed override void ModelToViewModel()
    {
        TextValues = string.Join(", ", Values);
    }

    protected override bool CheckViewModel()
    {
        foreach (var item in GetStringValues(TextValues))
        {
            // One bad piece rejects the whole text, while empty text has no pieces and passes.
            if (!int.TryParse(item, out _))
            {
                return false;
            }
        }

        return true;
    }

    protected override bool ViewModelToModel()
    {
        // The values are collected in a separate list, so a failure partway through leaves Values
        // unchanged.
        var new_values = new List<int>();

        foreach (var item in GetStringValues(TextValues))
        {
            if (!int.TryParse(item, out var int_value))
            {
                return false;
            }

            new_values.Add(int_value);
        }

        // A new list is assigned rather than filling the constructor's list, so callers must read
        // Values back to see the result.
        Values = new_values;
        
        return true;
    }

    private static IEnumerable<string> GetStringValues(string text_values)
    {
        // Semicolons and spaces become commas and empty pieces are dropped, so "1, 2;3" becomes
        // "1,,2,3" and then "1", "2", "3".
        return new StringBuilder(text_values).Replace(';', ',').Replace(' ', ',').ToString().Split(',').Where(x => !string.IsNullOrEmpty(x));
    }

    #endregion
}
