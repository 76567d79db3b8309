using System;
using Avalonia.Media;
using Avalonia.Media.Immutable;

public partial class StylesBuilder
{
    private static class DeferredResources
    {
        // CalviRelBlueBrush: a brush of the CalviRelBlue colour (0xFF4C61D8) that PopulateStyles adds.
        public static object? BuildCalviRelBlueBrush(IServiceProvider? serviceProvider) =>
            new ImmutableSolidColorBrush(Color.FromUInt32(4283195864u));
    }
}
