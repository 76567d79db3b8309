/*
 * Checks the camera's WFB tab: the values loaded from wfb.conf, the 2.4 and 5.8 GHz channel lists,
 * saving with a wifibroadcast restart, and two converters declared in the view's resources.
 */
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using RalneRex.Models;
using RalneRex.ViewModels;
using RalneRex.Views;
using Xunit;

namespace RalneRex.Tests;

public class WfbTests
{
    [AvaloniaFact]
    public async Task TheWfbTabShowsWfbConfAndSavesItBackWithALinkRestart()
    {
        var (device, view, wfb) = await TestApp.OpenAsync<WfbTabView, WfbTabViewModel>("camera", DeviceType.Camera);
        using var _ = device;

        // A 5.8 GHz channel is set, so the 2.4 GHz selection starts null.
        Assert.Equal(("5805 MHz [161]", null, 20), (wfb.SelectedFrequency58String, wfb.SelectedFrequency24String, wfb.SelectedPower));
        Assert.Equal((false, true, "1500"), (wfb.SelectedStbc, wfb.SelectedLdpc, wfb.SelectedMlink));
        Assert.Contains("2484 MHz [14]", wfb.Frequencies24GHz);
        // Indexed from the end: [^5] is fifth from last and [^1] is the last.
        Assert.Equal(["5180 MHz [36]", "5745 MHz [149]", "5825 MHz [165]"], new[] { wfb.Frequencies58GHz[0], wfb.Frequencies58GHz[^5], wfb.Frequencies58GHz[^1] });

        // Picking a 2.4 GHz channel clears the 5.8 GHz one, and it is saved as channel=6, the
        // bracketed number.
        wfb.SelectedFrequency24String = "2437 MHz [6]";
        Assert.Null(wfb.SelectedFrequency58String);
        (wfb.SelectedMcsIndex, wfb.SelectedStbc) = ("3", true);
        await view.ClickAsync("Save & Restart WFB");

        var conf = device.Read("/etc/wfb.conf");
        Assert.StartsWith("### wfb.conf: wireless link of the camera\n", conf);
        Assert.Contains("\nchannel=6\n", conf);
        Assert.Contains("\nmcs_index=3\n", conf);
        Assert.Contains("\nstbc=1\n", conf);
        // link_id was not touched here but is still written.
        Assert.Contains("\nlink_id=7669206\n", conf);
        Assert.Equal("wifibroadcast restart\n", device.Read("/commands.log"));
    }

    [AvaloniaFact]
    public void TheConvertersTheWfbViewDeclaresCompareWithTheirThreshold()
    {
        // The converters are read from the view's resources without opening a window.
        var view = new WfbTabView();
        var power = (IValueConverter)view.Resources["PowerColorConverter"]!;
        var greater = (IValueConverter)view.Resources["BooleanGreaterThanConverter"]!;

        // 25 is the highest power still green; 26 turns red.
        Assert.Equal(Brushes.Red, power.Convert(26, typeof(IBrush), null, CultureInfo.InvariantCulture));
        Assert.Equal(Brushes.Green, power.Convert(25, typeof(IBrush), null, CultureInfo.InvariantCulture));
        // The threshold arrives as the string "2" and is compared as a number, strictly: 3 gives
        // true and 2 gives false.
        Assert.Equal(true, greater.Convert(3, typeof(bool), "2", CultureInfo.InvariantCulture));
        Assert.Equal(false, greater.Convert(2, typeof(bool), "2", CultureInfo.InvariantCulture));
    }
}
