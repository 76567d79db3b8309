using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using RalneRex.Models;
using RalneRex.Services;

namespace RalneRex.ViewModels;

/// <summary>A tab that works on the connected device: enabled while a device of the type it serves is
/// connected, and loading its files on each connect.</summary>
public abstract partial class DeviceTabViewModel(DeviceConnection device, StatusBarViewModel statusBar) : ObservableObject
{
    protected DeviceConnection Device { get; } = device;
    protected StatusBarViewModel StatusBar { get; } = statusBar;

    [ObservableProperty] private bool canConnect;

    /// <summary>Told after every connect attempt which device type is connected (None on failure).</summary>
    public async Task ConnectedAsync(DeviceType deviceType)
    {
        CanConnect = Serves(deviceType);
        if (!CanConnect) return;
        try { await LoadAsync(); }
        catch (Exception e) { StatusBar.LastMessage = e.Message; }
    }

    protected virtual bool Serves(DeviceType deviceType) => deviceType == DeviceType.Camera;

    /// <summary>Reads the tab's files from the device into its properties.</summary>
    public virtual Task LoadAsync() => Task.CompletedTask;

    /// <summary>The combo items from one whole number to another.</summary>
    protected static string[] Numbers(int from, int to) =>
        Enumerable.Range(from, to - from + 1).Select(n => n.ToString()).ToArray();

    /// <summary>Runs a device action and puts its result, or the error, in the status bar.</summary>
    protected async Task RunAsync(Func<Task<string>> action)
    {
        try { StatusBar.LastMessage = await action(); }
        catch (Exception e) { StatusBar.LastMessage = e.Message; }
    }
}
