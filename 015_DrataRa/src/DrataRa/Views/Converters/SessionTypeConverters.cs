/*
 * Turns a session type into its localized display name, or into a status brush for the test list.
 */
using BradeRio;
using System.Windows.Media;
using System;
using Properties = DrataRa.Properties;

namespace DrataRa.Views.Converters;

public class SessionTypeToLocalizedStringConverter : BaseConverter<SessionType, string>
{
    /// <summary>
    /// Only the two listed types are handled; any other value makes the switch expression throw.
    /// </summary>
    public override string Convert(SessionType value, object? parameter) =>
        value switch
        {
            SessionType.Spirometry => Properties.AppResources.Spirometry,
            SessionType.Oximetry => Properties.AppResources.Oximetry
        };
}

public class SessionTypeToTestListColorConverter : BaseConverter
{
    public override object Convert(object value, object? parameter)
    {
        // A value that is not a boxed SessionType throws on this cast.
        Brush ret = (SessionType)value switch
        {
            SessionType.Spirometry => ResourcesUtility.ThirdStatusBrush,
            SessionType.Oximetry => ResourcesUtility.FourthStatusBrush
        };

        return ret;
    }
}
