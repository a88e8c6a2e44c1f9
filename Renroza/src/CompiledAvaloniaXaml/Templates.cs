/*
 * Registers control templates and keyed data templates into a Styles collection through three
 * static entry points that share one sequence: make a context, root it at the styles, push the
 * styles as parent, add entries, pop, and complete the name scope. Control templates are set
 * through exact-type Style setters whose content is a deferred factory, so a template's tree is
 * built when a control applies it. Parents must be pushed before a factory or static resource
 * lookup is made, and popped in reverse order.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Styling;
using Renroza.ViewModels;
using Renroza.Views;

namespace CompiledAvaloniaXaml
{
    // The compiled templates no style of their own refers to, given to the controls and lists
    // that show them. App adds these after the other styles.
    public partial class AppStyles
    {
        public static unsafe void PopulateTemplates(IServiceProvider serviceProvider, Styles styles)
        {
            var context = CreateContext(serviceProvider);
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            // Every PushParent in this method is matched by a PopParent; this first one is undone
            // just before the name scope completes.
            context.PushParent(styles);

            // Wraps a builder function pointer in a style whose Template setter holds a deferred
            // ControlTemplate; the style is pushed while the factory is made, so the parent chain
            // the factory carries includes it.
            Style TemplateStyle(Selector selector, delegate*<IServiceProvider, object> build)
            {
                var style = new Style { Selector = selector };
                context.PushParent(style);
                style.Add(new Setter(Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty, new ControlTemplate
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)build, context)
                }));
                context.PopParent();
                return style;
            }

            // A file row; in the trash ("trash" class) the row that restores or deletes for good.
            var fileRow = new Style { Selector = Selectors.OfType(null, typeof(LocalFileView)) };
            // FuncControlTemplate runs the lambda directly rather than a deferred builder, so this
            // template needs no context parents; the control argument is ignored and only the name
            // scope reaches BuildTemplate.
            fileRow.Add(new Setter(Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                new FuncControlTemplate<LocalFileView>((_, nameScope) => LocalFileView.BuildTemplate(nameScope))));
            styles.Add(fileRow);
            // A trash row matches both this style and the plain one above; because this one is
            // added later, its template wins, so the two adds must keep this order.
            styles.Add(TemplateStyle(Selectors.Class(Selectors.OfType(null, typeof(LocalFileView)), "trash"), &XamlClosure_49.Build_1));

            // A folder's header.
            styles.Add(TemplateStyle(Selectors.OfType(null, typeof(FolderView)), &XamlClosure_50.Build_1));

            // A premium plan card.
            styles.Add(TemplateStyle(Selectors.OfType(null, typeof(PricingCard)), &XamlClosure_64.Build_1));

            // The side-menu check box theme, for check boxes with the "sidemenu" class.
            ((ResourceDictionary)styles.Resources).AddDeferred("SideMenuCheckBox",
                XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<IServiceProvider, object>)&XamlClosure_1.Build_3, context));
            // The deferred theme entry must already be in styles.Resources here, since the
            // StaticResource lookup below walks the pushed parents up to the styles to find it.
            var sideMenuCheckBox = new Style { Selector = Selectors.Class(Selectors.OfType(null, typeof(CheckBox)), "sidemenu") };
            context.PushParent(sideMenuCheckBox);
            var themeSetter = new Setter { Property = StyledElement.ThemeProperty };
            context.PushParent(themeSetter);
            // Tells the extension it is supplying a Setter's Value; cleared right after so later
            // ProvideValue calls don't inherit it.
            context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
            themeSetter.Value = new StaticResourceExtension("SideMenuCheckBox").ProvideValue(context);
            context.ProvideTargetProperty = null;
            context.PopParent();
            sideMenuCheckBox.Add(themeSetter);
            context.PopParent();
            styles.Add(sideMenuCheckBox);

            // A published tablature as a card of the tab library ({StaticResource TablatureCardTemplate}).
            ((ResourceDictionary)styles.Resources).Add("TablatureCardTemplate", new DataTemplate
            {
                DataType = typeof(PublishedTablatureViewModel),
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)&XamlClosure_104.Build_3, context)
            });

            context.PopParent();
            // Marks the name scope complete only after every entry is in place and the last parent
            // is popped.
            context.AvaloniaNameScope.Complete();
        }
    }

    public partial class AvaloniaResources
    {
        /// <summary>
        /// Follows the same sequence as AppStyles.PopulateTemplates with one keyed DataTemplate;
        /// the card template there has the same DataType, so the key a list asks for decides which
        /// one it gets.
        /// </summary>
        public static unsafe void PopulateTemplates(IServiceProvider serviceProvider, Styles styles)
        {
            var context = CreateContext(serviceProvider);
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);
            // A published tablature as a row of the tab library ({StaticResource TablatureListItemTemplate}).
            ((ResourceDictionary)styles.Resources).Add("TablatureListItemTemplate", new DataTemplate
            {
                DataType = typeof(PublishedTablatureViewModel),
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)&MusicListItemTemplate.BuildItemTemplate, context)
            });
            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }
    }

    public partial class PricingPlanTemplates
    {
        public static unsafe void PopulateTemplates(IServiceProvider serviceProvider, Styles styles)
        {
            var context = CreateContext(serviceProvider);
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);
            // A premium plan to pick, as a radio item.
            var style = new Style { Selector = Selectors.OfType(null, typeof(PricingPlanRadioButton)) };
            context.PushParent(style);
            // Made while the style is the innermost parent, as in AppStyles' TemplateStyle.
            style.Add(new Setter(Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty, new ControlTemplate
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)&TemplateBuilder.BuildTemplate, context)
            }));
            context.PopParent();
            styles.Add(style);
            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }
    }
}
