/*
 * Builds, in code, the styles for ComboBox and ComboBoxItem and adds them to the given Styles
 * collection. These are a base ComboBox style with nested styles for interaction, popup and
 * disabled states, an item style with pointer-over and selected states, and three styles for the
 * classes sortOptions, numberingConvention and bottomContent. A single XamlIlContext keeps a stack
 * of parent objects through PushParent and PopParent, and the local helpers rely on that stack
 * being correct when resources are looked up and deferred templates capture the context. Resource
 * keys are resolved at once while the styles are built. Template content comes later from the
 * Build functions on XamlClosure_2. Last, the context's name scope is attached to root when root
 * is a StyledElement, and then it is completed.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Primitives.PopupPositioning;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Renroza.ViewModels;

namespace CompiledAvaloniaXaml
{
    public partial class AppStyles
    {
        /// <summary>
        /// Fills root in place and returns nothing. root serves as both RootObject and
        /// IntermediateRoot of the context, and provider is handed to the context as its parent
        /// service provider.
        /// </summary>
        public static unsafe void PopulateComboBox(IServiceProvider provider, Styles root)
        {
            // The object array supplies namespace information through
            // ComboBoxNamespaceInfo.Singleton, and the string is the document URI that the context
            // reports for these styles.
            var context = new XamlIlContext.Context<Styles>(provider, new object[] { ComboBoxNamespaceInfo.Singleton }, "avares://Notepan/Styles/ComboBox.axaml");
            context.RootObject = root;
            context.IntermediateRoot = root;
            // root sits at the bottom of the parent stack, and the PopParent just before the
            // name-scope step removes it. Every PushParent below needs a matching PopParent in
            // reverse order, or later lookups see the wrong parent.
            context.PushParent(root);

            // Sets ProvideTargetProperty to Setter.Value before calling ProvideValue, so the
            // extension knows it is filling a setter value. The property is then cleared so that
            // no later provider sees a stale target. The lookup runs immediately against whatever
            // the parent stack holds at that moment.
            object StaticResource(string key)
            {
                var extension = new StaticResourceExtension(key);
                context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
                var value = extension.ProvideValue(context);
                context.ProvideTargetProperty = null;
                return value;
            }

            // Pushes the new Setter before the lookup so it is the innermost parent, then pops it.
            // For example, ResourceSetter(FontSizeProperty, "M") returns a Setter whose Value is
            // the resource found under "M" through that parent chain.
            Setter ResourceSetter(AvaloniaProperty property, string key)
            {
                var setter = new Setter();
                context.PushParent(setter);
                setter.Property = property;
                setter.Value = StaticResource(key);
                context.PopParent();
                return setter;
            }

            // The unmanaged function pointer is cast to nint for the factory, which also captures
            // context. The control tree is built by calling that function whenever the template is
            // applied, not here.
            object Deferred(delegate*<IServiceProvider, object> build) =>
                XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)build, context);

            // Pushes the Setter and then the ControlTemplate, so both are on the stack when
            // Deferred captures the context, and pops them in reverse. The template is assigned to
            // setter.Value only after its content is set.
            Setter ControlTemplateSetter(delegate*<IServiceProvider, object> build)
            {
                var setter = new Setter();
                context.PushParent(setter);
                setter.Property = TemplatedControl.TemplateProperty;
                var template = new ControlTemplate();
                context.PushParent(template);
                template.Content = Deferred(build);
                context.PopParent();
                setter.Value = template;
                context.PopParent();
                return setter;
            }

            // Sets DataType before Content. A DataTemplate with a DataType matches only data of
            // that type, so each template here applies only to its own item class.
            Setter DataTemplateSetter(AvaloniaProperty property, Type dataType, delegate*<IServiceProvider, object> build)
            {
                var setter = new Setter();
                context.PushParent(setter);
                setter.Property = property;
                var template = new DataTemplate();
                context.PushParent(template);
                template.DataType = dataType;
                template.Content = Deferred(build);
                context.PopParent();
                setter.Value = template;
                context.PopParent();
                return setter;
            }

            // No parent is pushed here because the only setter holds a literal value and needs no
            // resource lookup.
            var comboBoxItemHeightStyle = new Style { Selector = Selectors.OfType(null, typeof(ComboBoxItem)) };
            comboBoxItemHeightStyle.Add(new Setter { Property = Layoutable.MinHeightProperty, Value = 24d });
            root.Add(comboBoxItemHeightStyle);

            // Stays pushed until every nested style is added, so that their resource lookups
            // include the ComboBox style in the parent chain.
            var comboBoxStyle = new Style();
            context.PushParent(comboBoxStyle);
            comboBoxStyle.Selector = Selectors.OfType(null, typeof(ComboBox));
            comboBoxStyle.Add(ResourceSetter(TemplatedControl.FontFamilyProperty, "Regular"));
            comboBoxStyle.Add(new Setter { Property = TemplatedControl.FontWeightProperty, Value = FontWeight.Normal });
            // Uses a fixed brush instead of a resource key, so changing a resource does not change
            // this background.
            comboBoxStyle.Add(new Setter { Property = TemplatedControl.BackgroundProperty, Value = new ImmutableSolidColorBrush(0xFFFFFFFF) });
            comboBoxStyle.Add(ResourceSetter(TemplatedControl.FontSizeProperty, "M"));
            comboBoxStyle.Add(ResourceSetter(TemplatedControl.ForegroundProperty, "ControlForeground"));
            comboBoxStyle.Add(ResourceSetter(TemplatedControl.BorderBrushProperty, "ControlBorderBrush"));
            comboBoxStyle.Add(new Setter { Property = InputElement.CursorProperty, Value = new Cursor(StandardCursorType.Hand) });
            comboBoxStyle.Add(new Setter { Property = TemplatedControl.BorderThicknessProperty, Value = new Thickness(1d, 1d, 1d, 1d) });
            comboBoxStyle.Add(ResourceSetter(TemplatedControl.CornerRadiusProperty, "ControlCornerRadius"));
            comboBoxStyle.Add(new Setter { Property = ComboBox.VerticalContentAlignmentProperty, Value = VerticalAlignment.Center });
            comboBoxStyle.Add(new Setter { Property = ComboBox.HorizontalContentAlignmentProperty, Value = HorizontalAlignment.Center });
            comboBoxStyle.Add(new Setter { Property = Layoutable.HorizontalAlignmentProperty, Value = HorizontalAlignment.Left });
            comboBoxStyle.Add(new Setter { Property = Layoutable.VerticalAlignmentProperty, Value = VerticalAlignment.Center });
            // Thickness takes left, top, right, bottom, giving 24 on each side and 7 above and
            // below.
            comboBoxStyle.Add(new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(24d, 7d, 24d, 7d) });
            comboBoxStyle.Add(ResourceSetter(ComboBox.PlaceholderForegroundProperty, "ControlForegroundLighter"));
            comboBoxStyle.Add(new Setter { Property = ScrollViewer.HorizontalScrollBarVisibilityProperty, Value = ScrollBarVisibility.Disabled });
            comboBoxStyle.Add(new Setter { Property = ScrollViewer.VerticalScrollBarVisibilityProperty, Value = ScrollBarVisibility.Auto });
            // The items panel comes from Build_1 and is created for each items control that uses
            // this template.
            comboBoxStyle.Add(new Setter { Property = ItemsControl.ItemsPanelProperty, Value = new ItemsPanelTemplate { Content = Deferred(&XamlClosure_2.Build_1) } });
            // The nested styles below find template parts by type and name: a Border named
            // Background and a ContentControl named ContentPresenter. A template from Build_2
            // without those names leaves those styles with nothing to match.
            comboBoxStyle.Add(ControlTemplateSetter(&XamlClosure_2.Build_2));

            // Matches a Popup inside the template of the ComboBox. With AnchorAndGravity, anchor
            // Bottom and gravity Bottom, the drop-down is placed against the bottom edge of its
            // target and extends downward.
            var popupStyle = new Style { Selector = Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(Popup)) };
            popupStyle.Add(new Setter { Property = Popup.PlacementProperty, Value = PlacementMode.AnchorAndGravity });
            popupStyle.Add(new Setter { Property = Popup.PlacementGravityProperty, Value = PopupGravity.Bottom });
            popupStyle.Add(new Setter { Property = Popup.PlacementAnchorProperty, Value = PopupAnchor.Bottom });
            comboBoxStyle.Add(popupStyle);

            var activeStyle = new Style();
            context.PushParent(activeStyle);
            // An Or selector, so any one of pointer-over, pressed or drop-down-open turns on all
            // three nested styles.
            activeStyle.Selector = Selectors.Or(new List<Selector>
            {
                Selectors.Class(Selectors.Nesting(null), ":pointerover"),
                Selectors.Class(Selectors.Nesting(null), ":pressed"),
                Selectors.Class(Selectors.Nesting(null), ":dropdownopen")
            });

            var activeBackgroundStyle = new Style();
            context.PushParent(activeBackgroundStyle);
            // Targets only the Border named Background in the template, not every Border.
            activeBackgroundStyle.Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(Border)), "Background");
            activeBackgroundStyle.Add(ResourceSetter(Border.BackgroundProperty, "ControlBackgroundPointerover"));
            activeBackgroundStyle.Add(ResourceSetter(Border.BorderBrushProperty, "ControlBorderBrushPointerover"));
            context.PopParent();
            activeStyle.Add(activeBackgroundStyle);

            var activeTextStyle = new Style();
            context.PushParent(activeTextStyle);
            activeTextStyle.Selector = Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(TextBlock));
            activeTextStyle.Add(ResourceSetter(TextBlock.ForegroundProperty, "ControlForegroundPointerover"));
            context.PopParent();
            activeStyle.Add(activeTextStyle);

            var activeContentStyle = new Style();
            context.PushParent(activeContentStyle);
            // Sets Foreground on the ContentControl named ContentPresenter as well as on the
            // template TextBlocks above.
            activeContentStyle.Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(ContentControl)), "ContentPresenter");
            activeContentStyle.Add(ResourceSetter(TemplatedControl.ForegroundProperty, "ControlForegroundPointerover"));
            context.PopParent();
            activeStyle.Add(activeContentStyle);
            context.PopParent();
            comboBoxStyle.Add(activeStyle);

            var disabledStyle = new Style();
            context.PushParent(disabledStyle);
            disabledStyle.Selector = Selectors.Class(Selectors.Nesting(null), ":disabled");
            // This opacity applies to the whole ComboBox while it is disabled, together with the
            // nested colour changes below.
            disabledStyle.Add(new Setter { Property = Visual.OpacityProperty, Value = 0.8 });

            var disabledBackgroundStyle = new Style();
            context.PushParent(disabledBackgroundStyle);
            disabledBackgroundStyle.Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(Border)), "Background");
            disabledBackgroundStyle.Add(ResourceSetter(Border.BackgroundProperty, "Raven50"));
            disabledBackgroundStyle.Add(ResourceSetter(Border.BorderBrushProperty, "Raven200"));
            context.PopParent();
            disabledStyle.Add(disabledBackgroundStyle);

            var disabledTextStyle = new Style();
            context.PushParent(disabledTextStyle);
            // Covers two cases: TextBlocks in the template, and TextBlocks anywhere below the
            // named ContentPresenter, which reaches text produced by the content it shows.
            disabledTextStyle.Selector = Selectors.Or(new List<Selector>
            {
                Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(TextBlock)),
                Selectors.OfType(Selectors.Descendant(Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(ContentControl)), "ContentPresenter")), typeof(TextBlock))
            });
            disabledTextStyle.Add(ResourceSetter(TextBlock.ForegroundProperty, "ControlForeground"));
            context.PopParent();
            disabledStyle.Add(disabledTextStyle);
            context.PopParent();
            comboBoxStyle.Add(disabledStyle);
            context.PopParent();
            root.Add(comboBoxStyle);

            // A second style for ComboBoxItem. Because it sets resource-backed values, it pushes
            // itself as a parent, unlike the MinHeight style above.
            var comboBoxItemStyle = new Style();
            context.PushParent(comboBoxItemStyle);
            comboBoxItemStyle.Selector = Selectors.OfType(null, typeof(ComboBoxItem));
            comboBoxItemStyle.Add(new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(0d, 0d, 0d, 0d) });
            comboBoxItemStyle.Add(new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(12d, 8d, 12d, 8d) });
            comboBoxItemStyle.Add(ResourceSetter(TemplatedControl.ForegroundProperty, "ControlForeground"));
            comboBoxItemStyle.Add(ResourceSetter(TemplatedControl.CornerRadiusProperty, "ControlCornerRadius"));

            var itemPointerOverStyle = new Style();
            context.PushParent(itemPointerOverStyle);
            // Matches the ContentPresenter in an item's template only while that item has the
            // pointer-over pseudo-class. The selected style below targets the same presenter for
            // the selected state.
            itemPointerOverStyle.Selector = Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":pointerover")), typeof(ContentPresenter));
            itemPointerOverStyle.Add(ResourceSetter(ContentPresenter.BackgroundProperty, "ControlItemPointerover"));
            itemPointerOverStyle.Add(ResourceSetter(ContentPresenter.ForegroundProperty, "ControlForeground"));
            context.PopParent();
            comboBoxItemStyle.Add(itemPointerOverStyle);

            var itemSelectedStyle = new Style();
            context.PushParent(itemSelectedStyle);
            itemSelectedStyle.Selector = Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":selected")), typeof(ContentPresenter));
            itemSelectedStyle.Add(ResourceSetter(ContentPresenter.BackgroundProperty, "ControlItemSelected"));
            itemSelectedStyle.Add(ResourceSetter(ContentPresenter.ForegroundProperty, "ControlForeground"));
            context.PopParent();
            comboBoxItemStyle.Add(itemSelectedStyle);
            context.PopParent();
            root.Add(comboBoxItemStyle);

            var sortOptionsStyle = new Style();
            context.PushParent(sortOptionsStyle);
            // Two templates for BaseSortOptionItem are set: one as ItemTemplate for the rows, and
            // one stored in Tag. The nested presenter style then gives the named ContentPresenter
            // the Tag template in place of ItemTemplate.
            sortOptionsStyle.Selector = Selectors.Class(Selectors.OfType(null, typeof(ComboBox)), "sortOptions");
            sortOptionsStyle.Add(DataTemplateSetter(ItemsControl.ItemTemplateProperty, typeof(BaseSortOptionItem), &XamlClosure_2.Build_4));
            sortOptionsStyle.Add(DataTemplateSetter(Control.TagProperty, typeof(BaseSortOptionItem), &XamlClosure_2.Build_5));
            var sortOptionsPresenterStyle = new Style { Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(ContentControl)), "ContentPresenter") };
            // TemplateBinding on Tag links the presenter's ContentTemplate to the templated
            // ComboBox's Tag. Changing Tag on a given control therefore changes what its presenter
            // uses.
            sortOptionsPresenterStyle.Add(new Setter { Property = ContentControl.ContentTemplateProperty, Value = new TemplateBinding(Control.TagProperty).ProvideValue() });
            sortOptionsStyle.Add(sortOptionsPresenterStyle);
            context.PopParent();
            root.Add(sortOptionsStyle);

            var numberingConventionStyle = new Style();
            context.PushParent(numberingConventionStyle);
            // Overrides base values for this class: stretched up to a MaxWidth of 500, content
            // aligned left, padding of 16 by 12, and its own item template, items panel from
            // Build_7, and Tag template.
            numberingConventionStyle.Selector = Selectors.Class(Selectors.OfType(null, typeof(ComboBox)), "numberingConvention");
            numberingConventionStyle.Add(new Setter { Property = Layoutable.MaxWidthProperty, Value = 500d });
            numberingConventionStyle.Add(new Setter { Property = Layoutable.HorizontalAlignmentProperty, Value = HorizontalAlignment.Stretch });
            numberingConventionStyle.Add(new Setter { Property = ComboBox.HorizontalContentAlignmentProperty, Value = HorizontalAlignment.Left });
            numberingConventionStyle.Add(new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(16d, 12d, 16d, 12d) });
            numberingConventionStyle.Add(DataTemplateSetter(ItemsControl.ItemTemplateProperty, typeof(NumberingConventionItem), &XamlClosure_2.Build_6));
            numberingConventionStyle.Add(new Setter { Property = ItemsControl.ItemsPanelProperty, Value = new ItemsPanelTemplate { Content = Deferred(&XamlClosure_2.Build_7) } });
            // Used together with the presenter style below, in the same way as sortOptions, so the
            // named ContentPresenter renders NumberingConventionItem with this template.
            numberingConventionStyle.Add(DataTemplateSetter(Control.TagProperty, typeof(NumberingConventionItem), &XamlClosure_2.Build_8));
            var numberingPresenterStyle = new Style { Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(ContentControl)), "ContentPresenter") };
            numberingPresenterStyle.Add(new Setter { Property = ContentControl.ContentTemplateProperty, Value = new TemplateBinding(Control.TagProperty).ProvideValue() });
            numberingConventionStyle.Add(numberingPresenterStyle);
            // Sets the ComboBox's own Background while it is disabled, which is not the Border
            // named Background that the base disabled style recolours.
            var numberingDisabledStyle = new Style { Selector = Selectors.Class(Selectors.Nesting(null), ":disabled") };
            numberingDisabledStyle.Add(new Setter { Property = TemplatedControl.BackgroundProperty, Value = new ImmutableSolidColorBrush(0xFFFFFFFF) });
            numberingConventionStyle.Add(numberingDisabledStyle);
            context.PopParent();
            root.Add(numberingConventionStyle);

            var bottomContentStyle = new Style();
            context.PushParent(bottomContentStyle);
            // Replaces the whole control template with Build_9. The base nested styles reach parts
            // of it only where that template uses the same types and names.
            bottomContentStyle.Selector = Selectors.Class(Selectors.OfType(null, typeof(ComboBox)), "bottomContent");
            bottomContentStyle.Add(ControlTemplateSetter(&XamlClosure_2.Build_9));
            context.PopParent();
            root.Add(bottomContentStyle);

            // Pops root and balances the first PushParent, leaving the stack empty.
            context.PopParent();
            // The check through object happens at run time, and the name scope is attached only
            // when root really is a StyledElement. Complete is called in either case, after all
            // styles have been built.
            if ((object)root is StyledElement element)
            {
                NameScope.SetNameScope(element, context.AvaloniaNameScope);
            }
            context.AvaloniaNameScope.Complete();
        }
    }
}
