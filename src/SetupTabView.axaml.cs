/*
 * Code-behind for the setup tab: it loads its markup, then at run time binds to a
 * SetupTabViewModel resolved from the service provider.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using RalneRex.Assets;
using RalneRex.ViewModels;

namespace RalneRex.Views;

[ExcludeFromCodeCoverage]
public partial class SetupTabView : UserControl
{
    public SetupTabView()
    {
        InitializeComponent();

        // Get viewModel from service provider first.
        if (!Design.IsDesignMode)
        {
            // Done only outside design mode, so the previewer never reads App.ServiceProvider.
            DataContext = App.ServiceProvider.GetService<SetupTabViewModel>();
        }
    }
}
