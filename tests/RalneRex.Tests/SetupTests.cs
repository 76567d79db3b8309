/*
 * Covers the camera's key and sensor buttons on the Setup tab. Every test here shares one local
 * key path under the temporary DataFolder. So each test deletes or writes that key before it
 * connects, and the checksum colour starts from a known state. The checksum turns green once the
 * local key matches the device's. Sensor files come from a sensors folder next to the test
 * binaries.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using RalneRex.Models;
using RalneRex.ViewModels;
using RalneRex.Views;
using Xunit;

namespace RalneRex.Tests;

public class SetupTests
{
    /// <summary>
    /// Same path that Download writes and Upload reads.
    /// </summary>
    private static readonly string LocalKey = Path.Combine(TestApp.DataFolder, "RalneRex", "keys", "drone.key");

    [AvaloniaFact]
    public async Task DownloadingTheDroneKeyCopiesItExactlyAndTurnsTheChecksumGreen()
    {
        // With no local key there is nothing to match, so the checksum starts red.
        File.Delete(LocalKey);
        var (device, view, setup) = await TestApp.OpenAsync<SetupCameraButtonsView, SetupTabViewModel>("camera", DeviceType.Camera);
        using var _ = device;
        Assert.True(setup.IsCamera && !setup.IsRadxa);
        Assert.Equal(Brushes.Red, setup.ChkSumStatusColor);

        setup.SelectedKeyManagementAction = "Download drone.key";
        await view.ClickAsync("Execute");

        Assert.Equal(File.ReadAllBytes(device.PathOf("/etc/drone.key")), File.ReadAllBytes(LocalKey));
        // ChkSum is the lowercase hex MD5 of the key's bytes.
        Assert.Equal(Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(LocalKey))), setup.ChkSum);
        Assert.Equal((Brushes.Green, Brushes.Green), (setup.ChkSumStatusColor, setup.KeyStatusColor));
    }

    [AvaloniaFact]
    public async Task UploadingADifferentLocalKeyReplacesTheDevicesKey()
    {
        // 64 bytes of i*7 cast to byte, so values wrap: i = 37 gives 259, stored as 3. Red below
        // shows this key differs from the device's.
        var key = Enumerable.Range(0, 64).Select(i => (byte)(i * 7)).ToArray();
        Directory.CreateDirectory(Path.GetDirectoryName(LocalKey)!);
        File.WriteAllBytes(LocalKey, key);
        var (device, view, setup) = await TestApp.OpenAsync<SetupCameraButtonsView, SetupTabViewModel>("camera", DeviceType.Camera);
        using var _ = device;
        Assert.Equal(Brushes.Red, setup.ChkSumStatusColor);

        setup.SelectedKeyManagementAction = "Upload drone.key";
        await view.ClickAsync("Execute");

        Assert.Equal(key, File.ReadAllBytes(device.PathOf("/etc/drone.key")));
        Assert.Equal(Brushes.Green, setup.ChkSumStatusColor);
    }

    [AvaloniaFact]
    public async Task WithoutALocalKeyTheChecksumIsRedAndUploadOnlySaysSo()
    {
        File.Delete(LocalKey);
        var (device, view, setup) = await TestApp.OpenAsync<SetupCameraButtonsView, SetupTabViewModel>("camera", DeviceType.Camera);
        using var _ = device;
        var deviceKey = File.ReadAllBytes(device.PathOf("/etc/drone.key"));

        // With no action chosen, Execute only reports that one is needed.
        await view.ClickAsync("Execute");
        Assert.Equal("Select a key action first.", setup.KeyStatusMessage);

        setup.SelectedKeyManagementAction = "Upload drone.key";
        await view.ClickAsync("Execute");

        // The upload is refused: both indicators stay red and the device's key is left byte for
        // byte as it was.
        Assert.Equal((Brushes.Red, Brushes.Red), (setup.ChkSumStatusColor, setup.KeyStatusColor));
        Assert.Contains("no local drone.key", setup.KeyStatusMessage);
        Assert.Equal(deviceKey, File.ReadAllBytes(device.PathOf("/etc/drone.key")));
    }

    [AvaloniaFact]
    public async Task ApplyingASensorUploadsItAndPointsMajesticAtIt()
    {
        var (device, view, setup) = await TestApp.OpenAsync<SetupCameraButtonsView, SetupTabViewModel>("camera", DeviceType.Camera);
        using var _ = device;

        // Apply without a selected sensor only posts a message to the status bar.
        await view.ClickAsync("Apply");
        Assert.Equal("Select a sensor file first.", TestApp.Get<StatusBarViewModel>().LastMessage);

        // Exactly one local sensor file is expected.
        setup.SelectedSensor = Assert.Single(setup.LocalSensors);
        await view.ClickAsync("Apply");

        Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "sensors", setup.SelectedSensor)),
            File.ReadAllBytes(device.PathOf("/etc/sensors/" + setup.SelectedSensor)));
        // Majestic is pointed at the uploaded path through sensorConfig and then reloaded with
        // HUP.
        Assert.Contains($"\n  sensorConfig: /etc/sensors/{setup.SelectedSensor}\n", device.Read("/etc/majestic.yaml"));
        Assert.Equal("killall -HUP majestic\n", device.Read("/commands.log"));
    }
}
