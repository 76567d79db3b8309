/*
 * Drives the connect bar: address, port, password and device type, preloaded from settings.json,
 * plus a light that pings the address every two seconds. Connecting opens the shared SSH session,
 * fills the status bar with the device's host name and OS name, and saves the address on success.
 * After every attempt, each device tab is told which device type is now connected.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Avalonia.Media;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using RalneRex.Models;
using RalneRex.Services;
using Renci.SshNet.Common;

namespace RalneRex.ViewModels;

public partial class ConnectControlsViewModel : ObservableObject
{
    private readonly DeviceConnection connection;
    private readonly StatusBarViewModel statusBar;
    private readonly IServiceProvider services;
    /// <summary>
    /// Loaded once when the view model is built; only a successful connect writes it back, and the
    /// password is never stored in it.
    /// </summary>
    private readonly Settings settings = Settings.Load();

    public ObservableCollection<string> DevicesList { get; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(ConnectButtonEnabled))]
    private string ipAddress;

    [ObservableProperty] private string? device;
    [ObservableProperty] private int port;
    [ObservableProperty] private string password = "";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(ConnectButtonEnabled))]
    private DeviceType deviceType;

    /// <summary>The ping light: green while IpAddress answers a ping, red otherwise.</summary>
    [ObservableProperty] private IBrush isDeviceConnected = Brushes.Red;

    public bool ConnectButtonEnabled => !string.IsNullOrWhiteSpace(IpAddress) && DeviceType != DeviceType.None;

    public ConnectControlsViewModel(DeviceConnection connection, StatusBarViewModel statusBar, IServiceProvider services)
    {
        this.connection = connection;
        this.statusBar = statusBar;
        this.services = services;
        DevicesList = new(settings.Devices);
        // Backing fields are set directly, so no change notifications fire during construction.
        ipAddress = settings.IpAddress;
        port = settings.Port;
        deviceType = settings.DeviceType;
        // Returning true keeps the timer running; the ping is not awaited, and PingAsync catches
        // its own errors.
        DispatcherTimer.Run(() => { _ = PingAsync(); return true; }, TimeSpan.FromSeconds(2));
    }

    partial void OnDeviceChanged(string? value)
    {
        // Picking a saved device copies it into IpAddress; a cleared selection (null) leaves the
        // address as typed.
        if (value != null) IpAddress = value;
    }

    [RelayCommand]
    private async Task ConnectAsync()
    {
        // Captured before the awaits, so the tabs are told the type this attempt used.
        var connected = DeviceType;
        try
        {
            await connection.ConnectAsync(IpAddress, Port, Password);
            statusBar.HostName = (await connection.RunAsync("hostname")).Trim();
            // PRETTY_NAME="Example OS 1.0" shows as Example OS 1.0; a missing key shows empty.
            statusBar.SbcVersion = KeyValueConfig.Get(await connection.ReadTextAsync("/etc/os-release"), "PRETTY_NAME")?.Trim('"') ?? "";
            statusBar.Status = "Connected";
            statusBar.LastMessage = $"Connected to {IpAddress}";
            if (!DevicesList.Contains(IpAddress)) DevicesList.Add(IpAddress);
            (settings.IpAddress, settings.Port, settings.DeviceType, settings.Devices) = (IpAddress, Port, DeviceType, DevicesList.ToList());
            settings.Save();
        }
        catch (Exception e)
        {
            // Also reached when connecting worked but the hostname or os-release read failed, so
            // the session is closed and the tabs get None.
            connection.Disconnect();
            connected = DeviceType.None;
            (statusBar.Status, statusBar.HostName, statusBar.SbcVersion) = ("Disconnected", "", "");
            statusBar.LastMessage = (e is SshAuthenticationException ? "Login failed: " : "Connection failed: ") + e.Message;
        }
        foreach (var tab in services.GetServices<DeviceTabViewModel>())
            await tab.ConnectedAsync(connected);
    }

    private async Task PingAsync()
    {
        try
        {
            using var ping = new Ping();
            var reply = await ping.SendPingAsync(IpAddress, 1000);
            IsDeviceConnected = reply.Status == IPStatus.Success ? Brushes.Green : Brushes.Red;
        }
        catch (Exception)
        {
            IsDeviceConnected = Brushes.Red;
        }
    }
}
