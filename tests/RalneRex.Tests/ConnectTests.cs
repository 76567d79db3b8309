/*
 * Drives the connect bar against a DeviceServer on loopback. A correct login fills the status bar,
 * enables the camera's tabs and saves the address. A wrong password leaves every tab off. The
 * subnet scanner rejects a malformed prefix before it scans. The view models come from
 * App.ServiceProvider, the same instances the window's views bind to.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using RalneRex.Models;
using RalneRex.ViewModels;
using RalneRex.Views;
using Xunit;

namespace RalneRex.Tests;

public class ConnectTests
{
    /// <summary>
    /// Looked up on each access rather than cached; StartTests shows these are the instances the
    /// window binds to.
    /// </summary>
    private static StatusBarViewModel StatusBar => TestApp.Get<StatusBarViewModel>();
    private static ConnectControlsViewModel Connect => TestApp.Get<ConnectControlsViewModel>();

    /// <summary>
    /// Listed in header order WFB, Camera, Telemetry, Setup, Presets, WFB GS, so the boolean array
    /// below lines up tab by tab.
    /// </summary>
    private static IEnumerable<DeviceTabViewModel> Tabs() =>
    [
        TestApp.Get<WfbTabViewModel>(), TestApp.Get<CameraSettingsTabViewModel>(), TestApp.Get<TelemetryTabViewModel>(),
        TestApp.Get<SetupTabViewModel>(), TestApp.Get<PresetsTabViewModel>(), TestApp.Get<WfbGSTabViewModel>(),
    ];

    [AvaloniaFact]
    public async Task ConnectingToTheCameraFillsTheStatusBarEnablesTheCameraTabsAndSavesTheIp()
    {
        var (device, _) = await TestApp.ConnectAsync("camera", DeviceType.Camera);
        // The window from the tuple is discarded; the using stops the device server when the test
        // ends.
        using var _ = device;

        Assert.Equal("Connected", StatusBar.Status);
        Assert.Equal("calvirel-camera", StatusBar.HostName);
        Assert.Equal("Camera Linux 2.6 (stand-in)", StatusBar.SbcVersion);
        // A camera enables the first five tabs and leaves only WFB GS off.
        Assert.Equal([true, true, true, true, true, false], Tabs().Select(tab => tab.CanConnect));
        Assert.Contains("127.0.0.1", Connect.DevicesList);
        // settings.json sits under the temporary DataFolder because BuildAvaloniaApp points
        // XDG_CONFIG_HOME there.
        Assert.Contains("\"IpAddress\":\"127.0.0.1\"", File.ReadAllText(Path.Combine(TestApp.DataFolder, "RalneRex", "settings.json")));

        // The indicator turns green after the connect call returns, so this polls every 100 ms for
        // up to 60 tries, about 6 seconds; the assert below then reports a timeout as a failure.
        for (var wait = 0; wait < 60 && Connect.IsDeviceConnected == Brushes.Red; wait++)
            await Task.Delay(100);
        Assert.Equal(Brushes.Green, Connect.IsDeviceConnected);
    }

    [AvaloniaFact]
    public async Task AWrongPasswordSaysTheLoginFailedAndEnablesNoTab()
    {
        // The server still starts with TestApp.Password; only the password typed into the connect
        // bar differs.
        var (device, _) = await TestApp.ConnectAsync("camera", DeviceType.Camera, password: "wrong");
        using var _ = device;

        Assert.Equal("Disconnected", StatusBar.Status);
        Assert.StartsWith("Login failed", StatusBar.LastMessage);
        Assert.DoesNotContain(Tabs(), tab => tab.CanConnect);

        // Connect needs both a device type other than None and a non-empty IpAddress.
        Assert.True(Connect.ConnectButtonEnabled);
        Connect.DeviceType = DeviceType.None;
        Assert.False(Connect.ConnectButtonEnabled);
        (Connect.DeviceType, Connect.IpAddress) = (DeviceType.Camera, "");
        // Restoring Camera is not enough while IpAddress is empty.
        Assert.False(Connect.ConnectButtonEnabled);
    }

    [AvaloniaFact]
    public async Task ScanningLoopbackListsItsAddressesAndAMalformedPrefixOnlySaysSo()
    {
        // The scanner's DataContext is the Setup tab's view model, so its input and results are
        // read there.
        var scanner = TestApp.OpenWindow().Find<NetworkIPScannerView>();
        var setup = (SetupTabViewModel)scanner.DataContext!;

        // Three octets without a trailing dot are refused with a prompt and no results; "127.0.0."
        // is the accepted form.
        setup.ScanIp = "127.0.0";
        await scanner.ClickAsync("SCAN");
        Assert.StartsWith("Type the subnet", setup.ScanMessages);
        Assert.Equal("", setup.ScanIPResultTextBox);

        setup.ScanIp = "127.0.0.";
        await scanner.ClickAsync("SCAN");
        Assert.Equal("Scan Completed", setup.ScanMessages);
        // Results are one address per line, and any address found is also added to the connect
        // bar's device list.
        Assert.Contains("127.0.0.1", setup.ScanIPResultTextBox.Split(Environment.NewLine));
        Assert.Contains("127.0.0.1", Connect.DevicesList);
    }
}
