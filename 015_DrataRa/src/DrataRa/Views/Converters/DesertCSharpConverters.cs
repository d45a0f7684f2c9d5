/*
 * Binding converters for WPF views: a TurbineType becomes its custom display string, any value
 * whose text parses as a double becomes its absolute value, and a wizard step shows its element
 * only when it equals the step named in the converter parameter. Only the first converter maps
 * back, returning the parameter unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using DrataRa.ViewModels;
using System.Windows.Data;
using BradeRio;

namespace DrataRa.Views.Converters;

public class TurbineNameLocalizeedConverter : BaseConverter
{
    public override object Convert(object value, object parameter)
    => ((TurbineType)value).ToCustomString();

    public override object ConvertBack(object value, object parameter)
    => parameter;
}

public class ValueToAbsConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        // Null or unparseable input leaves dparsed at 0, so it converts to 0; "-3.5" gives 3.5.
        double.TryParse(value?.ToString(), out double dparsed);
        return Math.Abs(dparsed);
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

[ValueConversion(typeof(WizardStep), typeof(Visibility))]
public class WizardStepToVisibility : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter,
    CultureInfo culture)
    {
        WizardStep wizardstep = WizardStep.None;
        WizardStep wizardparameterstep = WizardStep.None;
        if (Enum.TryParse(value?.ToString(), out wizardstep))
        {
            if (Enum.TryParse(parameter?.ToString(), out wizardparameterstep))
            {
                return wizardstep == wizardparameterstep ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        // Reached when either the value or the parameter fails to parse as a WizardStep; Hidden
        // still reserves layout space, unlike Collapsed.
        return Visibility.Hidden;
    }

    public object ConvertBack(object value, Type targetType,
        object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
