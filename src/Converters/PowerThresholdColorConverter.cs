/*
 * Maps a bound number to a red or green brush by comparing it with the Threshold property set on
 * the converter.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace RalneRex.Converters;

/// <summary>A TX power above Threshold shows red, any other green.</summary>
public class PowerThresholdColorConverter : IValueConverter
{
    /// <summary>
    /// Defaults to 0, so without a set Threshold every positive value shows red.
    /// </summary>
    public double Threshold { get; set; }

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        System.Convert.ToDouble(value ?? 0, culture) > Threshold ? Brushes.Red : Brushes.Green;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
