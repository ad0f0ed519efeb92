/*
 * Picks a toggle button's background from exactly two bound values, the first of which must be a
 * ToggleButtonViewModel. Its State chooses between the view model's active and inactive brushes.
 * When the chosen brush is null, the shared ButtonBrushes default is used instead. A wrong value
 * count or first value gives DeepPink.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using VisualRadioPlugin.ViewModels.Scene.Buttons;
using VisualRadioPlugin.Views.Scene.Buttons;

namespace VisualRadioPlugin.Views.SpecificConverters
{
    public class ToggleButtonBackgroundBrushMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type target_type, object parameter, CultureInfo culture)
        {
            if (values.Length != 2)
                return Brushes.DeepPink;
            if (!(values[0]is ToggleButtonViewModel vm))
                return Brushes.DeepPink;
            if (vm.State)
            {
                return vm.BackgroundActiveBrush ?? ButtonBrushes.ActiveBrush;
            }

            return vm.BackgroundNotActiveBrush ?? ButtonBrushes.NotActiveBrush; 
        }

        public object[] ConvertBack(object value, Type[] target_types, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
