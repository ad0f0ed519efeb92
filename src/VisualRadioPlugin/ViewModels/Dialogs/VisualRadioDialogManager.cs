/*
 * Maps each dialog view-model type to the kind of window and the view used to show it, behind a
 * static facade. Both ShowDialog overloads forward to one shared DialogManager that is created on
 * first use. The overloads differ only in whether the owner is a native window handle or a WPF
 * Window. The nested DialogManager supplies the table through its ViewInfoDictionary override.
 * Showing a new dialog type through this manager means adding an entry keyed by its view-model
 * type.
 */
using System;
using System.Collections.Generic;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.Specific;
using VisualRadioPlugin.ViewModels.Dialogs.Configs;
using VisualRadioPlugin.ViewModels.Dialogs.Scenes;
using VisualRadioPlugin.Views.Dialogs.CommonDialogs;
using VisualRadioPlugin.Views.Dialogs.CommonDialogs.Common.MergeViews;
using VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs.ExternalViews.Dialogs;
using VisualRadioPlugin.Views.Dialogs.Configs;
using VisualRadioPlugin.Views.Dialogs.Scenes;
using WpfUtils.Windows.BaseViewModels;
using WpfUtils.Windows.BaseViewModels.Dialogs;
using WpfUtils.Windows.BaseViews.Dialogs;
using WpfUtils.Windows.Utils;

namespace VisualRadioPlugin.ViewModels.Dialogs;

public static class VisualRadioDialogManager
{
    /// <summary>
    /// Lazy in its default thread-safe mode creates exactly one DialogManager, even if the first
    /// calls arrive on several threads.
    /// </summary>
    private static readonly Lazy<DialogManager> _instance = new(() => new DialogManager());

    /// <summary>
    /// The nullable result is passed straight through from the base manager, and
    /// restore_window_position defaults to true in both overloads.
    /// </summary>
    public static bool? ShowDialog<T>(T dialog_view_model, IntPtr parent_window, bool restore_window_position = true)
        where T : BaseWindowViewModel => _instance.Value.ShowDialog(dialog_view_model, parent_window, restore_window_position);

    public static bool? ShowDialog<T>(T dialog_view_model, System.Windows.Window parent_window, bool restore_window_position = true)
        where T : BaseWindowViewModel => _instance.Value.ShowDialog(dialog_view_model, parent_window, restore_window_position);

    private class DialogManager : BaseDialogManager
    {
        /// <summary>
        /// The entries are keyed by the exact view-model type. Each factory lambda builds a new
        /// view every time it is invoked. Only the scene selector and main settings entries pass
        /// true as the third argument, and only main settings passes a fourth argument. The merge
        /// view model maps to the general MergeItemsDialogView rather than to a view of its own.
        /// The selector dialogs use ModelessWindow, and all the others use DialogWindow.
        /// </summary>
        public override Dictionary<Type, DialogInfo> ViewInfoDictionary { get; } = new()
        {
            { typeof(SceneSelectorDialogViewModel), new DialogInfo(DialogType.ModelessWindow, () => new SceneSelectorDialogView(), true, false) },
            { typeof(MainSettingsDialogViewModel), new DialogInfo(DialogType.DialogWindow, () => new MainSettingsDialogView { CanFireOkCommandOnEnterKey = false }, true, true) },
            { typeof(StringSelectorDialogViewModel), new DialogInfo(DialogType.ModelessWindow, () => new StringSelectorDialogView(), false) },
            { typeof(ImageSelectorDialogViewModel), new DialogInfo(DialogType.ModelessWindow, () => new ImageSelectorDialogView(), false) },
            { typeof(SceneSourceEditorDialogViewModel), new DialogInfo(DialogType.DialogWindow, () => new SceneSourceEditorDialogView(), false) },
            { typeof(EditListOfIntValuesDialogViewModel), new DialogInfo(DialogType.DialogWindow, () => new EditListOfIntValuesDialogView(), false) },
            { typeof(ExternalActionEditorDialogViewModel), new DialogInfo(DialogType.DialogWindow, () => new ExternalActionEditorDialogView(), false) },
            { typeof(ActionSequenceEditorDialogViewModel), new DialogInfo(DialogType.DialogWindow, () => new ActionSequenceEditorDialogView(), false) },
            { typeof(ExternalConditionEditorDialogViewModel), new DialogInfo(DialogType.DialogWindow, () => new ExternalConditionEditorDialogView(), false) },
            { typeof(DeviceConnectionEditDialogViewModel), new DialogInfo(DialogType.DialogWindow, () => new DeviceConnectionEditDialogView(), false) },
            { typeof(CameraPresetEditorDialogViewModel), new DialogInfo(DialogType.DialogWindow, () => new CameraPresetEditorDialogView(), false) },
            { typeof(PresetEditDialogViewModel), new DialogInfo(DialogType.DialogWindow, () => new PresetEditDialogView(), false) },
            { typeof(StringEditDialogViewModel), new DialogInfo(DialogType.DialogWindow, () => new StringEditDialogView(), false) },
            { typeof(VmixVideoSourceConfigMergeItemsDialogViewModel), new DialogInfo(DialogType.DialogWindow, () => new MergeItemsDialogView(), false) },
        };
    }
}
