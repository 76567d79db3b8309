using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

[EditorBrowsable(EditorBrowsableState.Never)]
public partial class StylesBuilder
{
    /// <summary>
    /// Runs from App.Initialize after FluentTheme is added, so these styles override the theme
    /// where they overlap. Among styles of equal specificity here, the later one wins.
    /// </summary>
    public static void PopulateStyles(IServiceProvider serviceProvider, Styles styles)
    {
        // The colour and its brush are both added by name, so XAML can look up either.
        styles.Resources.Add("CalviRelBlue", Color.FromUInt32(4283195864u));
        ((ResourceDictionary)styles.Resources).AddDeferred("CalviRelBlueBrush", DeferredResources.BuildCalviRelBlueBrush);

        // Every window opens at 1100×715 in the light theme, whatever the system theme is.
        styles.Add(new Style(x => x.OfType<Window>())
        {
            Setters =
            {
                new Setter(Layoutable.WidthProperty, 1100d),
                new Setter(Layoutable.HeightProperty, 715d),
                new Setter(TopLevel.RequestedThemeVariantProperty, ThemeVariant.Light),
            }
        });

        // A second Label style further down also applies. For any property both set, the later one
        // is used.
        styles.Add(new Style(x => x.OfType<Label>())
        {
            Setters =
            {
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
            }
        });

        // Each item gets padding of 5 and a margin of 1, so neighbouring items sit 2 apart.
        styles.Add(new Style(x => x.OfType<ListBoxItem>())
        {
            Setters =
            {
                new Setter(TemplatedControl.PaddingProperty, new Thickness(5d, 5d, 5d, 5d)),
                new Setter(Layoutable.MarginProperty, new Thickness(1d, 1d, 1d, 1d)),
                new Setter(Layoutable.MinHeightProperty, 10d),
            }
        });

        // No padding or margin, so a label takes only the space of its text.
        styles.Add(new Style(x => x.OfType<Label>())
        {
            Setters =
            {
                new Setter(TemplatedControl.ForegroundProperty, new ImmutableSolidColorBrush(4283782485u)),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(0d, 0d, 0d, 0d)),
                new Setter(Layoutable.MarginProperty, new Thickness(0d, 0d, 0d, 0d)),
            }
        });

        styles.Add(new Style(x => x.OfType<TextBlock>())
        {
            Setters =
            {
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
            }
        });

        styles.Add(new Style(x => x.OfType<RadioButton>())
        {
            Setters =
            {
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
            }
        });

        // The margin is 5 left, top and right, with 0 below. Text boxes stacked vertically are
        // therefore 5 apart, and side by side 10 apart.
        styles.Add(new Style(x => x.OfType<TextBox>())
        {
            Setters =
            {
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                new Setter(Layoutable.MinHeightProperty, 10d),
                new Setter(TemplatedControl.FontSizeProperty, 14d),
                new Setter(Layoutable.MarginProperty, new Thickness(5d, 5d, 5d, 0d)),
            }
        });

        // TryGetResource runs the deferred factory, so this must stay after AddDeferred. Before
        // it, blueBrush would be null and buttons would get no background.
        styles.TryGetResource("CalviRelBlueBrush", null, out var blueBrush);
        // Every button gets the blue brush found above, a radius of 10 and white text.
        // uint.MaxValue is opaque white in ARGB.
        styles.Add(new Style(x => x.OfType<Button>())
        {
            Setters =
            {
                new Setter(TemplatedControl.FontSizeProperty, 14d),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(10d, 10d, 10d, 10d)),
                new Setter(TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(4291611852u)),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d)),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(10d, 5d, 10d, 5d)),
                new Setter(TemplatedControl.BackgroundProperty, blueBrush),
                new Setter(TemplatedControl.ForegroundProperty, new ImmutableSolidColorBrush(uint.MaxValue)),
                new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
            }
        });

        // AutoCompleteBox and ComboBox share the button border, radius and padding, plus the text
        // box margin of 5, 5, 5, 0.
        styles.Add(new Style(x => x.OfType<AutoCompleteBox>())
        {
            Setters =
            {
                new Setter(TemplatedControl.FontSizeProperty, 14d),
                new Setter(TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(4291611852u)),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(10d, 10d, 10d, 10d)),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d)),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(10d, 5d, 10d, 5d)),
                new Setter(Layoutable.MarginProperty, new Thickness(5d, 5d, 5d, 0d)),
            }
        });

        // Every ComboBox is 150 wide; the WfbComboBox class below adds its own width rules.
        styles.Add(new Style(x => x.OfType<ComboBox>())
        {
            Setters =
            {
                new Setter(TemplatedControl.FontSizeProperty, 14d),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(10d, 10d, 10d, 10d)),
                new Setter(TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(4291611852u)),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d)),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(10d, 5d, 10d, 5d)),
                new Setter(Layoutable.MarginProperty, new Thickness(5d, 5d, 5d, 0d)),
                new Setter(Layoutable.WidthProperty, 150d),
            }
        });

        // Tabs are listed down the left edge.
        styles.Add(new Style(x => x.OfType<TabControl>())
        {
            Setters =
            {
                new Setter(TabControl.TabStripPlacementProperty, Dock.Left),
                new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(4283782485u)),
            }
        });

        // A TabControl with class "collapsed" is 40 wide, and one with "expanded" is 180. If both
        // are set, "expanded" wins because it comes later.
        styles.Add(new Style(x => x.OfType<TabControl>().Class("collapsed"))
        {
            Setters =
            {
                new Setter(Layoutable.WidthProperty, 40d),
            }
        });

        styles.Add(new Style(x => x.OfType<TabControl>().Class("expanded"))
        {
            Setters =
            {
                new Setter(Layoutable.WidthProperty, 180d),
            }
        });

        // The bottom border of 1 draws a line between tabs. The right padding of 40 leaves room
        // beyond the header text.
        styles.Add(new Style(x => x.OfType<TabItem>())
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(4285098345u)),
                new Setter(TemplatedControl.ForegroundProperty, new ImmutableSolidColorBrush(4278190080u)),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(10d, 10d, 40d, 10d)),
                new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 1d)),
                new Setter(TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(4291611852u)),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(5d, 5d, 5d, 5d)),
                new Setter(Layoutable.MarginProperty, new Thickness(0d, 0d, 0d, 0d)),
            }
        });

        // Template selectors reach the Border named PART_LayoutRoot inside TabItem's template.
        // That name must match the theme's template, or the setter never applies.
        styles.Add(new Style(x => x.OfType<TabItem>().Class(":pointerover").Template().OfType<Border>().Name("PART_LayoutRoot"))
        {
            Setters =
            {
                new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(4292072403u)),
            }
        });

        styles.Add(new Style(x => x.OfType<TabItem>().Class(":pressed").Template().OfType<Border>().Name("PART_LayoutRoot"))
        {
            Setters =
            {
                new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(4283195864u)),
            }
        });

        styles.Add(new Style(x => x.OfType<TabItem>().Class(":selected").Template().OfType<Border>().Name("PART_LayoutRoot"))
        {
            Setters =
            {
                new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(4283195864u)),
            }
        });

        // When :pointerover and :selected both hold, this selector is more specific than plain
        // :pointerover. A hovered selected tab therefore keeps the selected colour.
        styles.Add(new Style(x => x.OfType<TabItem>().Class(":pointerover").Class(":selected").Template().OfType<Border>().Name("PART_LayoutRoot"))
        {
            Setters =
            {
                new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(4283195864u)),
            }
        });

        // Gives a hovered selected tab the same white text that :selected sets below.
        styles.Add(new Style(x => x.OfType<TabItem>().Class(":pointerover").Class(":selected").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"))
        {
            Setters =
            {
                new Setter(ContentPresenter.ForegroundProperty, new ImmutableSolidColorBrush(uint.MaxValue)),
            }
        });

        styles.Add(new Style(x => x.OfType<TabItem>().Class(":selected"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(4283195864u)),
                new Setter(TemplatedControl.ForegroundProperty, new ImmutableSolidColorBrush(uint.MaxValue)),
            }
        });

        // Sets no margin, so the plain TextBox margin of 5, 5, 5, 0 still applies.
        styles.Add(new Style(x => x.OfType<TextBox>().Class("InputBox"))
        {
            Setters =
            {
                new Setter(TemplatedControl.FontSizeProperty, 14d),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(10d, 10d, 10d, 10d)),
                new Setter(TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(4291611852u)),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d)),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(10d, 5d, 10d, 5d)),
                new Setter(TextBox.VerticalContentAlignmentProperty, VerticalAlignment.Center),
            }
        });

        // A corner radius of 30 fully rounds a button up to 60 wide and high. The background
        // replaces the shared button brush.
        styles.Add(new Style(x => x.OfType<Button>().Class("CircularButton"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(4283195864u)),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(30d, 30d, 30d, 30d)),
                new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
            }
        });

        styles.Add(new Style(x => x.OfType<Button>().Class("CircularButton").Class(":pressed"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(4278212275u)),
            }
        });

        // Stretches to fill its column but is never narrower than 180.
        styles.Add(new Style(x => x.OfType<ComboBox>().Class("WfbComboBox"))
        {
            Setters =
            {
                new Setter(Layoutable.MinWidthProperty, 180d),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
                new Setter(ComboBox.HorizontalContentAlignmentProperty, HorizontalAlignment.Left),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
            }
        });

        styles.Add(new Style(x => x.OfType<TextBox>().Class("WfbTextBox"))
        {
            Setters =
            {
                new Setter(TemplatedControl.FontSizeProperty, 14d),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(10d, 10d, 10d, 10d)),
                new Setter(TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(4291611852u)),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d)),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(10d, 5d, 10d, 5d)),
                new Setter(TextBox.VerticalContentAlignmentProperty, VerticalAlignment.Center),
            }
        });

        styles.Add(new Style(x => x.OfType<Border>().Class("BoxShadow"))
        {
            Setters =
            {
                new Setter(Border.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d)),
            }
        });

        // The same background is set on its PART_ContentPresenter while hovered, below, so the
        // presenter keeps it under the pointer.
        styles.Add(new Style(x => x.OfType<Button>().Class("DrawerButton"))
        {
            Setters =
            {
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(10d, 10d, 10d, 10d)),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(0d, 0d, 0d, 0d)),
                new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(16777215u)),
            }
        });

        // Class order in a selector does not matter: this matches a StackPanel with class
        // DrawerStackPanel while the pointer is over it.
        styles.Add(new Style(x => x.OfType<StackPanel>().Class(":pointerover").Class("DrawerStackPanel"))
        {
            Setters =
            {
                new Setter(Panel.BackgroundProperty, new ImmutableSolidColorBrush(uint.MaxValue)),
            }
        });

        styles.Add(new Style(x => x.OfType<Button>().Class(":pointerover").Class("DrawerButton").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"))
        {
            Setters =
            {
                new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(16777215u)),
            }
        });
    }
}
