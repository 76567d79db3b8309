using Avalonia.Headless.XUnit;
using RalneRex.Models;
using RalneRex.ViewModels;
using RalneRex.Views;
using Xunit;

namespace RalneRex.Tests;

public class CameraTests
{
    [AvaloniaFact]
    public async Task TheCameraTabShowsMajesticYamlAndSavesItBackWithARestart()
    {
        var (device, view, camera) = await TestApp.OpenAsync<CameraSettingsTabView, CameraSettingsTabViewModel>("camera", DeviceType.Camera);
        using var _ = device;

        Assert.Equal(("1920x1080", "60", "h265", "8"), (camera.SelectedResolution, camera.SelectedFps, camera.SelectedCodec, camera.SelectedExposure));
        Assert.Equal((true, false, true), (camera.FpvEnabled, camera.FlipEnabled, camera.RecordNoTimeEnabled));
        Assert.Equal(["0", "0", "480", "1080"], new[] { camera.FpvRoiRectLeft[0], camera.FpvRoiRectTop[0], camera.FpvRoiRectWidth[0], camera.FpvRoiRectHeight[0] });

        (camera.SelectedResolution, camera.FlipEnabled, camera.FpvRoiRectLeft[0]) = ("1280x720", true, "16");
        await view.ClickAsync("Save & Restart Majestic");

        var yaml = device.Read("/etc/majestic.yaml");
        Assert.Contains("  size: 1280x720\n", yaml);
        Assert.Contains("  flip: true\n", yaml);
        Assert.Contains("  roiRect: 16,0,480,1080\n", yaml);
        Assert.StartsWith("system:\n  webPort: 80\n", yaml);
        Assert.DoesNotContain("...", yaml);
        Assert.Equal("killall -HUP majestic\n", device.Read("/commands.log"));
        Assert.Equal("majestic.yaml saved, majestic restarted", TestApp.Get<StatusBarViewModel>().LastMessage);
    }

    [AvaloniaFact]
    public async Task ASaveThatFailsSaysWhyAndRestartsNothing()
    {
        var (device, window) = await TestApp.ConnectAsync("camera", DeviceType.Camera);
        using var _ = device;
        File.Delete(device.PathOf("/etc/majestic.yaml"));

        await window.Find<CameraSettingsTabView>().ClickAsync("Save & Restart Majestic");

        Assert.Contains("'cat /etc/majestic.yaml' failed", TestApp.Get<StatusBarViewModel>().LastMessage);
        Assert.False(File.Exists(device.PathOf("/etc/majestic.yaml")));
        Assert.False(File.Exists(device.PathOf("/commands.log")));
    }
}
