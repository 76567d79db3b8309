/*
 * Tests the Presets tab against a local HttpListener that serves the presets-repo folder as a zip.
 * Update downloads and indexes the presets, and the filters narrow them. Apply pushes a preset's
 * settings and files to a connected camera. A card's details button opens a window that lists the
 * preset's changes. The app takes the archive address from the PresetsArchiveUrl environment
 * variable, which is process-wide, so UpdateAsync sets it every time before it presses Update.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using RalneRex.Models;
using RalneRex.Models.Presets;
using RalneRex.ViewModels;
using RalneRex.Views;
using Xunit;

namespace RalneRex.Tests;

public class PresetsTests
{
    /// <summary>Serves stubs/presets-repo zipped under one top folder, as the repository host does, on
    /// 127.0.0.1, and presses Update.</summary>
    private static async Task UpdateAsync(PresetsTabView view)
    {
        // The zip is built in memory; includeBaseDirectory is what puts every entry under the
        // single top folder.
        var zip = new MemoryStream();
        ZipFile.CreateFromDirectory(Path.Combine(AppContext.BaseDirectory, "presets-repo"), zip, CompressionLevel.Fastest, includeBaseDirectory: true);
        // Binding port 0 makes the OS choose a free port, which is read and released so
        // HttpListener can claim it.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        // The using keeps the listener open until the Update command has finished and then
        // disposes it.
        using var http = new HttpListener { Prefixes = { $"http://127.0.0.1:{port}/" } };
        http.Start();
        // Not awaited: it answers exactly one request with the zip bytes, and the Update command
        // waits on that download.
        _ = Task.Run(async () =>
        {
            var context = await http.GetContextAsync();
            await context.Response.OutputStream.WriteAsync(zip.ToArray());
            context.Response.Close();
        });
        // The listener's prefix matches any path, so the file name in this URL only has to look
        // like an archive.
        Environment.SetEnvironmentVariable("PresetsArchiveUrl", $"http://127.0.0.1:{port}/presets-main.zip");
        await PressUpdateAsync(view);
    }

    /// <summary>Update is the first button of the tab; its content is an icon and a text.</summary>
    private static Task PressUpdateAsync(PresetsTabView view) =>
        ((CommunityToolkit.Mvvm.Input.IAsyncRelayCommand)view.Find<Button>().Command!).ExecuteAsync(null);

    /// <summary>
    /// Index 4 is Presets in the header order; a layout pass runs after the switch before the view
    /// is searched for.
    /// </summary>
    private static PresetsTabView ShowPresetsTab(Window window)
    {
        window.Find<TabControl>().SelectedIndex = 4;
        window.UpdateLayout();
        return window.Find<PresetsTabView>();
    }

    /// <summary>
    /// Finds the first enabled button in the visual tree whose DataContext is this preset and which
    /// the predicate accepts.
    /// </summary>
    private static Button CardButton(PresetsTabView view, Preset preset, Func<Button, bool> which) =>
        view.GetVisualDescendants().OfType<Button>().First(button => button.DataContext == preset && button.IsEnabled && which(button));

    [AvaloniaFact]
    public async Task UpdateFetchesThePresetsAndTheFiltersNarrowThem()
    {
        var view = TestApp.OpenWindow().Find<PresetsTabView>();
        var presets = (PresetsTabViewModel)view.DataContext!;
        // Port 1 on loopback is expected to refuse, so this first Update fails and reports it
        // before the real archive is served.
        Environment.SetEnvironmentVariable("PresetsArchiveUrl", "http://127.0.0.1:1/unreachable.zip");
        await PressUpdateAsync(view);
        Assert.StartsWith("Presets update failed", TestApp.Get<StatusBarViewModel>().LastMessage);

        await UpdateAsync(view);

        // After Update, the names and every facet list asserted here are in alphabetical order.
        Assert.Equal(["Cinematic 4K", "Long Range 720p", "Race Low Latency"], presets.FilteredPresets.Select(preset => preset.Name));
        Assert.Equal(["Cinematic", "FPV", "Racing"], presets.Categories);
        Assert.Equal(["4k", "720p", "long-range", "low-latency", "recording"], presets.Tags);
        Assert.Equal(["alice", "bob", "carol"], presets.Authors);
        Assert.Equal(["Community", "Experimental", "Official"], presets.StatusOptions);

        // Search ignores case. "720P" also keeps Race Low Latency, whose name lacks it, so another
        // field of that preset must match.
        presets.SearchQuery = "720P";
        Assert.Equal(["Long Range 720p", "Race Low Latency"], presets.FilteredPresets.Select(preset => preset.Name));
        // Category and search combine, so Racing cuts the two matches to one.
        presets.SelectedCategory = "Racing";
        Assert.Equal("Race Low Latency", Assert.Single(presets.FilteredPresets).Name);
        // No preset name contains this phrase, so the match again comes from a field other than
        // the name.
        presets.SearchQuery = "FOR RACING";
        Assert.Single(presets.FilteredPresets);

        // Clear Filters brings back all three presets and resets the category to null.
        await view.ClickAsync("Clear Filters");
        Assert.Equal(3, presets.FilteredPresets.Count);
        Assert.Null(presets.SelectedCategory);
    }

    [AvaloniaFact]
    public async Task ApplyOnACardChangesTheCamerasFilesUploadsItsFileAndRestartsTheServices()
    {
        var (device, window) = await TestApp.ConnectAsync("camera", DeviceType.Camera);
        using var _ = device;
        var view = ShowPresetsTab(window);
        await UpdateAsync(view);
        // Another layout pass builds the cards for the fetched presets before a button is searched
        // for.
        window.UpdateLayout();
        var preset = ((PresetsTabViewModel)view.DataContext!).FilteredPresets.First(preset => preset.Name == "Long Range 720p");

        // Apply is not awaited through the click, so the loop polls the status bar every 50 ms for
        // up to 100 tries, about 5 seconds.
        CardButton(view, preset, button => button.Content as string == "Apply").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        for (var wait = 0; wait < 100 && !TestApp.Get<StatusBarViewModel>().LastMessage.Contains("applied"); wait++)
            await Task.Delay(50);

        Assert.Equal("Preset Long Range 720p applied", TestApp.Get<StatusBarViewModel>().LastMessage);
        // Apply edits majestic.yaml keys two spaces deep and sets wfb.conf keys. It also copies
        // the sensor file, then reloads majestic before restarting wifibroadcast, in the order
        // commands.log shows.
        Assert.Contains("  size: 1280x720\n  fps: 60\n  bitrate: 3072\n", device.Read("/etc/majestic.yaml"));
        Assert.Contains("\nmcs_index=0\n", device.Read("/etc/wfb.conf"));
        Assert.Contains("\nfec_k=10\n", device.Read("/etc/wfb.conf"));
        // The uploaded sensor file must match the one in the preset's own folder.
        Assert.Equal(File.ReadAllText(Path.Combine(preset.FolderPath, "imx335.bin")), device.Read("/etc/sensors/imx335.bin"));
        Assert.Equal("killall -HUP majestic\nwifibroadcast restart\n", device.Read("/commands.log"));
    }

    [AvaloniaFact]
    public async Task ACardsDetailsOpenAWindowWithThePresetsFileChanges()
    {
        var (device, window) = await TestApp.ConnectAsync("camera", DeviceType.Camera);
        using var _ = device;
        var view = ShowPresetsTab(window);
        await UpdateAsync(view);
        window.UpdateLayout();
        var preset = ((PresetsTabViewModel)view.DataContext!).FilteredPresets.First(preset => preset.Name == "Cinematic 4K");
        // A class handler catches any window that opens; disposing it at the end keeps it from
        // catching windows in later tests.
        Window? opened = null;
        using var handler = Window.WindowOpenedEvent.AddClassHandler<Window>((details, _) => opened = details);

        // The details button is the card's button whose content is a Grid rather than text.
        CardButton(view, preset, button => button.Content is Grid).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

        Assert.NotNull(opened);
        opened.UpdateLayout();
        // A TextBlock with inlines gives its text through Inlines, and any other through Text.
        var texts = opened.Find<PresetDetailsView>().GetVisualDescendants().OfType<TextBlock>().Select(text => text.Inlines?.Text ?? text.Text).ToList();
        Assert.Contains("Name: Cinematic 4K", texts);
        Assert.Contains("File: majestic.yaml", texts);
        // Each change is shown as the dotted key path, a space, a colon, two spaces and the value.
        Assert.Contains("video0.size :  3840x2160", texts);
    }
}
