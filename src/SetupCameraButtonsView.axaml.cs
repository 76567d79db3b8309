/*
 * Loads this control's XAML, stores its two named combo boxes in fields, and at run time takes a
 * SetupTabViewModel from the application's service provider as the data context; in the designer
 * the data context stays unset.
 */
#pragma warning disable 436

using System.CodeDom.Compiler;
using Avalonia;
using Avalonia.Media;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media.Fonts;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Styling;
using Microsoft.Extensions.DependencyInjection;
using RalneRex.ViewModels;
using RalneRex.Assets;
namespace RalneRex.Views
{
    public class SetupCameraButtonsView : UserControl
    {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.2.3.0")]
        internal global::Avalonia.Controls.ComboBox KeyManagementActionComboBox;

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.2.3.0")]
        internal global::Avalonia.Controls.ComboBox SensorsComboBox;

        public SetupCameraButtonsView()
        {
            // This must run first, because both combo box fields stay null until
            // InitializeComponent looks them up.
            InitializeComponent();
            if (!Design.IsDesignMode)
            {
                // GetService returns null when no SetupTabViewModel is registered, which leaves
                // the view without a data context.
                DataContext = App.ServiceProvider.GetService<SetupTabViewModel>();
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.2.3.0")]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml) {
                AvaloniaXamlLoader.Load(this);
            }
            var nameScope = this.FindNameScope();
            KeyManagementActionComboBox = nameScope?.Find<global::Avalonia.Controls.ComboBox>("KeyManagementActionComboBox");
            SensorsComboBox = nameScope?.Find<global::Avalonia.Controls.ComboBox>("SensorsComboBox");
        }
    }
}

#pragma warning restore 436
