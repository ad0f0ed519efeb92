// Stand-in for WpfUtils' views and dialog manager: a view model is shown in a window that hosts the view registered for its type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using WpfUtils.Windows.BaseViewModels;
using WpfUtils.Windows.BaseViewModels.Dialogs;
using WpfUtils.Windows.BaseViews;
using WpfUtils.Windows.BaseViews.Dialogs;

namespace WpfUtils.Windows.BaseViews
{
    public class BaseView : UserControl
    {
        /// <summary>Whether Enter in the view runs its view model's OK command.</summary>
        public bool CanFireOkCommandOnEnterKey { get; set; } = true;

        public BaseView(Uri uri = null)
        {
            if (uri != null)
                Resources.MergedDictionaries.Add(new ResourceDictionary { Source = uri });
        }
    }
}

namespace WpfUtils.Windows.BaseViews.Dialogs
{
    public enum DialogType
    {
        DialogWindow,
        ModelessWindow
    }

    public class DialogInfo
    {
        public DialogType DialogType { get; }

        public Func<BaseView> ViewFactory { get; }

        public bool IsResizable { get; }

        public bool IsMaximizable { get; }

        public DialogInfo(DialogType dialog_type, Func<BaseView> view_factory, bool is_resizable, bool is_maximizable = false)
        {
            DialogType = dialog_type;
            ViewFactory = view_factory;
            IsResizable = is_resizable;
            IsMaximizable = is_maximizable;
        }
    }
}

namespace WpfUtils.Windows.Utils
{
    public abstract class BaseDialogManager
    {
        private readonly Dictionary<Type, Point> _windowPositions = new Dictionary<Type, Point>();

        public abstract Dictionary<Type, DialogInfo> ViewInfoDictionary { get; }

        public bool? ShowDialog(BaseWindowViewModel view_model, IntPtr parent_window, bool restore_window_position)
        {
            return Show(view_model, window => { if (parent_window != IntPtr.Zero) new WindowInteropHelper(window).Owner = parent_window; }, restore_window_position);
        }

        public bool? ShowDialog(BaseWindowViewModel view_model, Window parent_window, bool restore_window_position)
        {
            return Show(view_model, window => window.Owner = parent_window, restore_window_position);
        }

        private bool? Show(BaseWindowViewModel view_model, Action<Window> set_owner, bool restore_window_position)
        {
            var info = ViewInfoDictionary[view_model.GetType()];
            var view = info.ViewFactory();
            var window = new Window
            {
                Content = view,
                DataContext = view_model,
                Title = view_model.WindowTitle,
                SizeToContent = info.IsResizable ? SizeToContent.Manual : SizeToContent.WidthAndHeight,
                ResizeMode = !info.IsResizable ? ResizeMode.NoResize : info.IsMaximizable ? ResizeMode.CanResize : ResizeMode.CanResizeWithGrip,
                ShowInTaskbar = info.DialogType == DialogType.ModelessWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            set_owner(window);
            if (restore_window_position && _windowPositions.TryGetValue(view_model.GetType(), out var position))
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = position.X;
                window.Top = position.Y;
            }

            window.PreviewKeyDown += (sender, args) =>
            {
                if (args.Key == Key.Enter && view.CanFireOkCommandOnEnterKey && view_model is BaseEditorDialogViewModel editor
                    && editor.OkCommand.CanExecute(null))
                    editor.OkCommand.Execute(null);
            };
            window.Closing += (sender, args) => args.Cancel = !view_model.CanCloseWindow;
            window.Closed += (sender, args) => _windowPositions[view_model.GetType()] = new Point(window.Left, window.Top);

            view_model.CurrentWindow = window;
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                view_model.CurrentWindow = null;
            }
        }
    }
}

namespace WpfUtils.Windows.Helpers
{
    public static class MessageBoxHelper
    {
        /// <summary>Shows the errors, if any; true when there were some (the caller stops).</summary>
        public static bool ShowMessageIfErrors(string message, IEnumerable<string> errors)
        {
            var list = errors?.ToList() ?? new List<string>();
            if (!list.Any()) return false;
            MessageBox.Show(message + Environment.NewLine + string.Join(Environment.NewLine, list), "", MessageBoxButton.OK, MessageBoxImage.Warning);
            return true;
        }

        /// <summary>True when there are no errors or the user chooses to go on despite them.</summary>
        public static bool AskToContinueIfErrors(string message, IEnumerable<string> errors)
        {
            var list = errors?.ToList() ?? new List<string>();
            if (!list.Any()) return true;
            return MessageBox.Show(message + Environment.NewLine + string.Join(Environment.NewLine, list), "", MessageBoxButton.YesNo, MessageBoxImage.Question)
                   == MessageBoxResult.Yes;
        }

        public static void AskToExecuteAction(string question, Action action)
        {
            if (MessageBox.Show(question, "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                action();
        }
    }

    public static class WindowHelper
    {
        /// <summary>Closes the window that holds the element when Escape is pressed in it.</summary>
        public static void CloseWindowByEscape(this FrameworkElement element)
        {
            element.PreviewKeyDown += (sender, args) =>
            {
                if (args.Key == Key.Escape)
                    Window.GetWindow(element)?.Close();
            };
        }
    }
}
