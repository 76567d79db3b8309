/*
 * One-way converter from a bound number to whether it exceeds the converter parameter.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace RalneRex.Converters;

/// <summary>Whether a number is greater than the converter parameter.</summary>
public class BooleanGreaterThanConverter : IValueConverter
{
    /// <summary>
    /// Null counts as 0, and the parameter is parsed with the invariant culture, so a value of 3
    /// with the parameter "2" gives true.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        System.Convert.ToDouble(value ?? 0, culture) > System.Convert.ToDouble(parameter ?? 0, CultureInfo.InvariantCulture);

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
