using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.LogicalTree;
using CommunityToolkit.Mvvm.Input;
using DeviceStandIn;
using Microsoft.Extensions.DependencyInjection;
using RalneRex;
using RalneRex.Models;
using RalneRex.ViewModels;
using RalneRex.Views;
using Xunit;

[assembly: Avalonia.Headless.AvaloniaTestApplication(typeof(RalneRex.Tests.TestApp))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalneRex.Tests;

/// <summary>Builds the real App, with the app-data folder in a temporary folder, and joins the views
/// as the program does: a MainWindow whose views take their view models from App.ServiceProvider.</summary>
public static class TestApp
{
    public const string Password = "12345";
    public static readonly string DataFolder = Directory.CreateTempSubdirectory("ralnerex-tests-").FullName;

    public static AppBuilder BuildAvaloniaApp()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", DataFolder);
        return AppBuilder.Configure<App>().UseSkia().WithInterFont().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });
    }

    public static T Get<T>() where T : notnull => App.ServiceProvider.GetRequiredService<T>();

    public static MainWindow OpenWindow()
    {
        var window = new MainWindow();
        window.Show();
        return window;
    }

    /// <summary>The first control of a type among the window's logical descendants.</summary>
    public static T Find<T>(this ILogical root) => root.GetLogicalDescendants().OfType<T>().First();

    /// <summary>Runs the Command of the button with this content, as a click does.</summary>
    public static Task ClickAsync(this ILogical root, string content)
    {
        var button = root.GetLogicalDescendants().OfType<Button>().First(button => button.Content as string == content);
        if (button.Command is IAsyncRelayCommand command)
            return command.ExecuteAsync(button.CommandParameter);
        button.Command!.Execute(button.CommandParameter);
        return Task.CompletedTask;
    }

    /// <summary>Starts a stand-in on a copy of stubs/device/&lt;device&gt;, opens the window and connects
    /// to it through the connect bar's Connect button.</summary>
    public static async Task<(DeviceServer Device, MainWindow Window)> ConnectAsync(string device, DeviceType type, string password = Password)
    {
        var server = DeviceServer.Start(device, 0, Password);
        var window = OpenWindow();
        var connect = (ConnectControlsViewModel)window.Find<ConnectControlsView>().DataContext!;
        (connect.Device, connect.Port, connect.Password, connect.DeviceType) = ("127.0.0.1", server.Port, password, type);
        await window.Find<ConnectControlsView>().ClickAsync("Connect");
        return (server, window);
    }

    /// <summary>Connects as <see cref="ConnectAsync"/> does and returns one view with its view model.</summary>
    public static async Task<(DeviceServer Device, TView View, TViewModel ViewModel)> OpenAsync<TView, TViewModel>(string device, DeviceType type)
        where TView : Control
    {
        var (server, window) = await ConnectAsync(device, type);
        var view = window.Find<TView>();
        return (server, view, (TViewModel)view.DataContext!);
    }

    public static string Read(this DeviceServer device, string path) => File.ReadAllText(device.PathOf(path));
}
