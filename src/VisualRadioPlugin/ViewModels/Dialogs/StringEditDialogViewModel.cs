/*
 * Backs a dialog that edits one string under a label and a window title. The edited text stays in
 * Value, and the check step passes only when the supplied validator accepts it.
 */
using System;
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace VisualRadioPlugin.ViewModels.Dialogs;

public class StringEditDialogViewModel : BaseEditorDialogViewModel
{
    private readonly Func<string, bool> _validator;

    #region Properties

    public sealed override string WindowTitle { get; set; }

    public string Label { get; }

    public string Value { get; set; }

    #endregion

    #region Constructors

    public StringEditDialogViewModel(string window_title, string value, string label, Func<string, bool> validator)
    {
        WindowTitle = window_title;
        Value = value;
        Label = label;
        _validator = validator;
    }

    #endregion

    #region Processing logic

    protected override void ModelToViewModel()
    {
    }

    protected override bool CheckViewModel()
    {
        return _validator(Value);
    }

    protected override bool ViewModelToModel()
    {
        // Nothing is copied anywhere; the result is whatever Value holds.
        return true;
    }

    #endregion
}
