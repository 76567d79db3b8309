/*
 * Code-behind for a setup control: it builds its markup, then outside the designer takes a
 * SetupTabViewModel from the app's service provider as its data context.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Threading;
using RalneRex.ViewModels;
using RalneRex.Assets;
using Microsoft.Extensions.DependencyInjection;

namespace RalneRex.Views;

[ExcludeFromCodeCoverage]
public partial class SetupRadxaButtonsView : UserControl
{
    public SetupRadxaButtonsView()
    {
        InitializeComponent();

        // Get viewModel from service provider first.
        if (!Design.IsDesignMode)
        {
            // GetService returns null when no SetupTabViewModel is registered, leaving the control
            // without bindings.
            DataContext = App.ServiceProvider.GetService<SetupTabViewModel>();
        }
    }
}
