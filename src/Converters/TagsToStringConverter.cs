/*
 * One-way converter that joins a sequence of strings for display.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;

namespace RalneRex.Converters;

/// <summary>A preset's tags as one comma-separated string.</summary>
public class TagsToStringConverter : IValueConverter
{
    /// <summary>
    /// Anything that is not a string sequence, null included, gives an empty string; ["fpv",
    /// "720p"] gives "fpv, 720p".
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is IEnumerable<string> tags ? string.Join(", ", tags) : "";

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
