using System.Linq;

namespace RalneRex.Models;

/// <summary>The wireless channels, shown as "&lt;MHz&gt; MHz [&lt;channel&gt;]".</summary>
public static class WifiChannels
{
    public static readonly string[] Band24 = Enumerable.Range(1, 14).Select(Format).ToArray();

    public static readonly string[] Band58 = Enumerable.Range(36, 29).Concat(Enumerable.Range(100, 45))
        .Concat(Enumerable.Range(149, 17)).Where(channel => channel % 4 == (channel < 149 ? 0 : 1))
        .Select(Format).ToArray();

    public static string Format(int channel) =>
        $"{(channel == 14 ? 2484 : channel < 36 ? 2407 + 5 * channel : 5000 + 5 * channel)} MHz [{channel}]";

    /// <summary>The channel number between the brackets of a shown frequency.</summary>
    public static string Channel(string frequency) => frequency.Split('[', ']')[1];
}
