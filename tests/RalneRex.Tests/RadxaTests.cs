/*
 * Connects to a DeviceServer for the radxa device and checks the views that only a Radxa enables.
 * The WFB GS tab reads and rewrites wifibroadcast.cfg and the driver's modprobe options, then
 * restarts one unit. The Setup buttons regenerate both keys and download drone.key. The assertions
 * read the device's files through DeviceServer.PathOf, so they see exactly what the app wrote.
 */
using Avalonia.Headless.XUnit;
using RalneRex.Models;
using RalneRex.ViewModels;
using RalneRex.Views;
using Xunit;

namespace RalneRex.Tests;

public class RadxaTests
{
    [AvaloniaFact]
    public async Task TheWfbGsTabShowsTheRadxaLinkAndSavesBothFilesWithARestart()
    {
        var (device, view, gs) = await TestApp.OpenAsync<WfbGSTabView, WfbGSTabViewModel>("radxa", DeviceType.Radxa);
        using var _ = device;
        // On a Radxa the WFB tab is off and WFB GS is on, the reverse of a camera connection.
        Assert.Equal([false, true], new[] { TestApp.Get<WfbTabViewModel>().CanConnect, gs.CanConnect });

        Assert.Equal(("5805 MHz [161]", "45", "BO"), (gs.SelectedFrequency, gs.SelectedPower, gs.WifiRegion));
        Assert.Equal(("connect://127.0.0.1:14550", "connect://127.0.0.1:5600"), (gs.GsMavlink, gs.GsVideo));

        (gs.SelectedFrequency, gs.SelectedPower, gs.WifiRegion) = ("2412 MHz [1]", "30", "US");
        // Saving takes the channel from the bracketed number, so "2412 MHz [1]" becomes
        // wifi_channel = 1. It also quotes the region and writes the power into the driver option.
        await view.ClickAsync("Restart WFB");

        var cfg = device.Read("/etc/wifibroadcast.cfg");
        Assert.StartsWith("[common]\n; wireless link of the ground station\nwifi_channel = 1\nwifi_region = 'US'\n", cfg);
        Assert.Contains("[gs_video]\npeer = 'connect://127.0.0.1:5600'\n", cfg);
        Assert.Equal("options 88XXau_wfb rtw_tx_pwr_idx_override=30\n", device.Read("/etc/modprobe.d/wfb.conf"));
        // Exactly one command runs: the gs instance of the wifibroadcast unit.
        Assert.Equal("systemctl restart wifibroadcast@gs\n", device.Read("/commands.log"));
    }

    [AvaloniaFact]
    public async Task GeneratingKeysThenDownloadingLeavesTheNewDroneKeyInTheKeysFolder()
    {
        var (device, view, setup) = await TestApp.OpenAsync<SetupRadxaButtonsView, SetupTabViewModel>("radxa", DeviceType.Radxa);
        using var _ = device;
        Assert.True(setup.IsRadxa && !setup.IsCamera);
        // Both keys are captured as bytes before generating, so the NotEqual checks show that each
        // file was rewritten.
        var (droneKey, gsKey) = (File.ReadAllBytes(device.PathOf("/etc/drone.key")), File.ReadAllBytes(device.PathOf("/etc/gs.key")));

        setup.SelectedDroneKeyActionItem = "Generate keys";
        await view.ClickAsync("Execute");
        Assert.NotEqual(droneKey, File.ReadAllBytes(device.PathOf("/etc/drone.key")));
        Assert.NotEqual(gsKey, File.ReadAllBytes(device.PathOf("/etc/gs.key")));

        // Download copies the device's drone.key into the keys folder under the temporary
        // DataFolder.
        setup.SelectedDroneKeyActionItem = "Download drone.key";
        await view.ClickAsync("Execute");
        Assert.Equal(File.ReadAllBytes(device.PathOf("/etc/drone.key")),
            File.ReadAllBytes(Path.Combine(TestApp.DataFolder, "RalneRex", "keys", "drone.key")));
        Assert.Equal("Download drone.key: done", TestApp.Get<StatusBarViewModel>().LastMessage);
    }
}
