/*
 * Builds the dependency-injection container that views take their view models from. It then
 * installs the Fluent theme, the app's own styles and two shared resources, and opens the main
 * window once Avalonia has initialized. Every view model is a singleton, so the connect bar and
 * the tabs all share one DeviceConnection and one StatusBarViewModel.
 */
using System;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Layout;
using Avalonia.Themes.Fluent;
using Microsoft.Extensions.DependencyInjection;
using RalneRex.Services;
using RalneRex.ViewModels;
using RalneRex.Views;

namespace RalneRex;

public class App : Application
{
    /// <summary>The services every view takes its view model from.</summary>
    public static IServiceProvider ServiceProvider { get; private set; } = null!;

    public override void Initialize()
    {
        var services = new ServiceCollection()
            .AddSingleton<DeviceConnection>()
            .AddSingleton<StatusBarViewModel>()
            .AddSingleton<ConnectControlsViewModel>()
            .AddSingleton<WfbTabViewModel>()
            .AddSingleton<CameraSettingsTabViewModel>()
            .AddSingleton<TelemetryTabViewModel>()
            .AddSingleton<SetupTabViewModel>()
            .AddSingleton<PresetsTabViewModel>()
            .AddSingleton<WfbGSTabViewModel>();
        // The connect bar tells each tab which device type is connected.
        services.AddSingleton<DeviceTabViewModel>(provider => provider.GetRequiredService<WfbTabViewModel>())
            .AddSingleton<DeviceTabViewModel>(provider => provider.GetRequiredService<CameraSettingsTabViewModel>())
            .AddSingleton<DeviceTabViewModel>(provider => provider.GetRequiredService<TelemetryTabViewModel>())
            .AddSingleton<DeviceTabViewModel>(provider => provider.GetRequiredService<SetupTabViewModel>())
            .AddSingleton<DeviceTabViewModel>(provider => provider.GetRequiredService<PresetsTabViewModel>())
            .AddSingleton<DeviceTabViewModel>(provider => provider.GetRequiredService<WfbGSTabViewModel>());
        // Assigned before the styles are built and before OnFrameworkInitializationCompleted
        // creates MainWindow; until this line the property holds null.
        ServiceProvider = services.BuildServiceProvider();

        Styles.Add(new FluentTheme());
        // The theme goes in first, so these styles follow it in the collection.
        StylesBuilder.PopulateStyles(ServiceProvider, Styles);
        // Application-wide resources that XAML can look up by key.
        Resources["PlatformOrientation"] = Orientation.Horizontal;
        Resources["SelectResolutionToolTip"] = "Select the resolution the camera streams in.";
    }

    public override void OnFrameworkInitializationCompleted()
    {
        // Only a classic desktop lifetime gets a main window; under any other lifetime none is set
        // here.
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            desktop.MainWindow = new MainWindow();
        base.OnFrameworkInitializationCompleted();
    }
}
