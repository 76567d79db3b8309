using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace RalneRex.Converters;

/// <summary>A tab's CanConnect as a bool: true only while it is true.</summary>
public class CanConnectConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is true;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => value is true;
}
