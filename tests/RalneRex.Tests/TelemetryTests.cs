/*
 * Connects to a camera and drives the Telemetry tab. Saving rewrites telemetry.conf and restarts
 * telemetry. The UART0 buttons add or remove a '#' before the console getty line in inittab. The
 * extras switch the router and the msposd mode. Enable 40Mhz writes the link bandwidth into
 * wfb.conf. Each change is checked in the device's files and in commands.log, which gets one line
 * per command run.
 */
using Avalonia.Headless.XUnit;
using RalneRex.Models;
using RalneRex.ViewModels;
using RalneRex.Views;
using Xunit;

namespace RalneRex.Tests;

public class TelemetryTests
{
    /// <summary>
    /// The exact inittab line that the UART0 buttons toggle with a leading '#'.
    /// </summary>
    private const string ConsoleLine = "console::respawn:/sbin/getty -L console 0 vt100";

    [AvaloniaFact]
    public async Task TheTelemetryTabShowsTelemetryConfAndSavesItBackWithARestart()
    {
        var (device, view, telemetry) = await TestApp.OpenAsync<TelemetryTabView, TelemetryTabViewModel>("camera", DeviceType.Camera);
        using var _ = device;

        // Initial selections are read from the device's telemetry.conf.
        Assert.Equal(("/dev/ttyS2", "115200", "mavfwd", "20", "15", "8"), (telemetry.SelectedSerialPort, telemetry.SelectedBaudRate,
            telemetry.SelectedRouter, telemetry.SelectedMspFps, telemetry.SelectedAggregate, telemetry.SelectedRcChannel));
        Assert.True(telemetry.IsBaudRateEnabled && telemetry.Is40MhzEnabled);

        (telemetry.SelectedBaudRate, telemetry.SelectedRouter) = ("57600", "mavlink-routerd");
        // Only the changed keys differ; the header comment line is kept at the top.
        await view.ClickAsync("Save & Restart");

        var conf = device.Read("/etc/telemetry.conf");
        Assert.StartsWith("### telemetry.conf", conf);
        Assert.Contains("\nbaud=57600\nrouter=mavlink-routerd\n", conf);
        Assert.Equal("telemetry restart\n", device.Read("/commands.log"));
    }

    [AvaloniaFact]
    public async Task EnableUart0CommentsTheConsoleLineOutAndDisableRestoresItEachOnlyOnce()
    {
        var (device, view, _) = await TestApp.OpenAsync<TelemetryTabView, TelemetryTabViewModel>("camera", DeviceType.Camera);
        using var _ = device;
        var original = device.Read("/etc/inittab");

        // Pressing twice checks that a second Enable adds no further '#'.
        await view.ClickAsync("Enable UART0");
        await view.ClickAsync("Enable UART0");
        Assert.Equal(original.Replace(ConsoleLine, "#" + ConsoleLine), device.Read("/etc/inittab"));
        // Enabling asks for a reboot through the status bar.
        Assert.Contains("reboot", TestApp.Get<StatusBarViewModel>().LastMessage);

        // A second Disable leaves the file as the first one did, back to the original.
        await view.ClickAsync("Disable UART0");
        await view.ClickAsync("Disable UART0");
        Assert.Equal(original, device.Read("/etc/inittab"));
    }

    [AvaloniaFact]
    public async Task TheExtrasSetTheRouterAndTheMsposdModeAndTheRemovalDropsTheMode()
    {
        var (device, view, telemetry) = await TestApp.OpenAsync<TelemetryTabView, TelemetryTabViewModel>("camera", DeviceType.Camera);
        using var _ = device;

        // This sets router=msposd, appends msposd_mode=gs as the last line and updates the view
        // model's router too.
        await view.ClickAsync("MSPOSD GS Extra");
        Assert.Contains("\nrouter=msposd\n", device.Read("/etc/telemetry.conf"));
        Assert.EndsWith("\nmsposd_mode=gs\n", device.Read("/etc/telemetry.conf"));
        Assert.Equal("msposd", telemetry.SelectedRouter);

        // Removal drops the mode line. Add MAVLINK then sets the router to mavfwd, and each of the
        // three buttons restarts telemetry once.
        await view.ClickAsync("Remove MSPOSD Extra");
        Assert.DoesNotContain("msposd_mode", device.Read("/etc/telemetry.conf"));

        await view.ClickAsync("Add MAVLINK");
        Assert.Contains("\nrouter=mavfwd\n", device.Read("/etc/telemetry.conf"));
        Assert.Equal("telemetry restart\ntelemetry restart\ntelemetry restart\n", device.Read("/commands.log"));
    }

    [AvaloniaFact]
    public async Task Enable40MhzSetsTheLinkBandwidthAndTheWfbTabShowsIt()
    {
        var (device, view, _) = await TestApp.OpenAsync<TelemetryTabView, TelemetryTabViewModel>("camera", DeviceType.Camera);
        using var _ = device;

        await view.ClickAsync("Enable 40Mhz");

        Assert.Contains("\nbandwidth=40\n", device.Read("/etc/wfb.conf"));
        Assert.Equal("wifibroadcast restart\n", device.Read("/commands.log"));
        // The WFB tab's view model shows the new bandwidth without a reconnect.
        Assert.Equal("40", TestApp.Get<WfbTabViewModel>().SelectedBandwidth);
    }
}
