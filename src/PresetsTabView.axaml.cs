/*
 * Hooks the presets view to a PresetsTabViewModel resolved from App.ServiceProvider when not in
 * the designer. It reports the view model's CanConnect and passes the preset behind a clicked
 * button to the view model.
 */
using System;
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using RalneRex.ViewModels;
using Avalonia.Interactivity;

namespace RalneRex.Views
{
    public partial class PresetsTabView : UserControl
    {
        public PresetsTabView()
        {
            InitializeComponent();
            // In the designer the service provider is not consulted, so DataContext stays unset
            // there.
            if (!Avalonia.Controls.Design.IsDesignMode)
            {
                try
                {
                    var viewModel = App.ServiceProvider.GetService<PresetsTabViewModel>();
                    // GetService returns null for an unregistered type, so this fails loudly
                    // instead of leaving the view unbound.
                    if (viewModel == null)
                        throw new InvalidOperationException("Failed to resolve PresetsTabViewModel from the service provider.");
                    DataContext = viewModel;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public bool GetCanConnect()
        {
            // Yields false when DataContext is null or not a PresetsTabViewModel.
            return (DataContext as PresetsTabViewModel)?.CanConnect ?? false;
        }

        private void OnShowPresetDetailsClicked(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext is the preset it shows; a non-Button sender or
            // non-Preset item yields null, which is still forwarded.
            var preset = (sender as Button)?.DataContext as RalneRex.Models.Presets.Preset;
            (DataContext as PresetsTabViewModel)?.ShowPresetDetails(preset);
        }

        private void OnApplyPresetClicked(object sender, RoutedEventArgs e)
        {
            var preset = (sender as Button)?.DataContext as RalneRex.Models.Presets.Preset;
            (DataContext as PresetsTabViewModel)?.ApplyPresetAsync(preset);
        }
    }
}
