/*
 * Sets up the condition editor dialog. The constructor fills three combo boxes with every value
 * and description of the media type, block media type and condition type enums.
 * IsElemConditionConverter turns a condition type into a visibility, showing content only for the
 * any-element condition.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CommonUtils.Helpers;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions;
using WpfUtils.Windows.BaseViews;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs.ExternalViews.Dialogs
{
    public partial class ExternalConditionEditorDialogView
    {
        public ExternalConditionEditorDialogView()
        {
            InitializeComponent();

            // These assignments must follow InitializeComponent, because the named combo boxes
            // exist only once the XAML has loaded.
            ElementMediaTypeComboBox.ItemsSource = EnumHelper.GetAllValuesAndDescriptions(typeof(MediaType));
            BlockMediaTypeComboBox.ItemsSource = EnumHelper.GetAllValuesAndDescriptions(typeof(BlockMediaType));
            ConditionTypeComboBox.ItemsSource = EnumHelper.GetAllValuesAndDescriptions(typeof(ExternalConditionType));
        }
    }

    public class IsElemConditionConverter : IValueConverter
    {
        public object Convert(object value, Type target_type, object parameter, CultureInfo culture)
        {
            // A null value, or one that is not a condition type, falls through and collapses the
            // element.
            if (value is ExternalConditionType)
            {
                var type = (ExternalConditionType)value;
                return type == ExternalConditionType.AnyElement ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type target_type, object parameter, CultureInfo culture)
        {
            // The converter works in one direction only, from condition type to visibility.
            throw new NotImplementedException();
        }
    }
}
