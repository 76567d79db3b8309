/*
 * Avalonia tab view whose view model comes from the app's service container.
 */
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using RalneRex.ViewModels;

namespace RalneRex.Views;

public partial class WfbGSTabView : UserControl
{
    public WfbGSTabView()
    {
        InitializeComponent();
        // GetService returns null if the view model is unregistered.
        DataContext = App.ServiceProvider.GetService<WfbGSTabViewModel>();
    }
}
