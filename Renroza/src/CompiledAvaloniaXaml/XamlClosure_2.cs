using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace CompiledAvaloniaXaml
{
    public partial class AppStyles
    {
        /// <summary>
        /// The deferred parts of Styles/ComboBox.axaml (AppStyles.PopulateComboBox): items panels, the two control
        /// templates (Build_2 here from XamlClosure_2.ComboBoxTemplate.cs, Build_9 in XamlClosure_2.BottomContentTemplate.cs) and the
        /// item and selection-box templates of the sortOptions and numberingConvention variants.
        /// </summary>
        private partial class XamlClosure_2
        {
            // Items panel of every ComboBox.
            public static object Build_1(IServiceProvider serviceProvider) => new VirtualizingStackPanel();

            // The ComboBox control template. Its lookups go to the application's resources, where
            // the theme dictionary sits.
            public static object Build_2(IServiceProvider serviceProvider)
                => Build(Application.Current!, (INameScope)serviceProvider.GetService(typeof(INameScope))!);

            // A sort option in the open list: its name.
            public static object Build_4(IServiceProvider serviceProvider)
            {
                var name = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
                name.Bind(TextBlock.TextProperty, new Binding("Name"));
                return name;
            }

            // The chosen sort option in the closed box (the template held in Tag): a sort icon
            // before its name.
            public static object Build_5(IServiceProvider serviceProvider)
            {
                var panel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
                var icon = new TextBlock { Text = "arrow-down-wide-short", VerticalAlignment = VerticalAlignment.Center };
                icon.Classes.Add("icon");
                panel.Children.Add(icon);
                var name = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
                name.Bind(TextBlock.TextProperty, new Binding("Name"));
                panel.Children.Add(name);
                return panel;
            }

            // A numbering convention in the open list: its name over its description.
            public static object Build_6(IServiceProvider serviceProvider)
            {
                var panel = new StackPanel { Spacing = 2 };
                var name = new TextBlock { FontWeight = FontWeight.SemiBold };
                name.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
                panel.Children.Add(name);
                var description = new TextBlock { TextWrapping = TextWrapping.Wrap };
                description.Classes.Add("discrete");
                description.Bind(TextBlock.TextProperty, new Binding("Description"));
                panel.Children.Add(description);
                return panel;
            }

            // Items panel of the numberingConvention variant: the entries spaced apart.
            public static object Build_7(IServiceProvider serviceProvider) => new StackPanel { Spacing = 4 };

            // The chosen numbering convention in the closed box: its name only.
            public static object Build_8(IServiceProvider serviceProvider)
            {
                var name = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
                name.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
                return name;
            }
        }
    }
}
