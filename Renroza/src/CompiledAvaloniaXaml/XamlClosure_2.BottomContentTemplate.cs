/*
 * Builds the visual tree for a ComboBox template: an outer Border holding a four-column Grid with
 * placeholder text, the selected item's content, two chevron glyphs and a dropdown Popup. Most
 * children are wired by TemplateBinding to the templated parent, so its background, padding,
 * fonts, alignment and dropdown state flow into the parts. Named elements are registered in the
 * INameScope taken from the service provider, so they can be found by name afterwards. Values set
 * directly use Template priority. The method returns the root Border, with the popup's contents
 * reachable only through that tree.
 */
namespace CompiledAvaloniaXaml {
  public partial class AppStyles {
    private partial class XamlClosure_2 {
      public static object Build_9(global::System.IServiceProvider serviceProvider) {
        // The provider may be null or lack an INameScope; nameScope is then null and every later
        // Register call is skipped through the null-conditional operator, leaving the parts
        // unregistered.
        global::Avalonia.Controls.INameScope nameScope = serviceProvider?.GetService(typeof(global::Avalonia.Controls.INameScope)) as global::Avalonia.Controls.INameScope;
        global::Avalonia.Data.BindingPriority priority = global::Avalonia.Data.BindingPriority.Template;

        global::Avalonia.Controls.Border background = new global::Avalonia.Controls.Border();
        background.Name = "Background";
        nameScope?.Register("Background", background);
        // With ClipToBounds off, anything children draw outside the border's rectangle is not cut
        // off.
        background.SetValue(global::Avalonia.Visual.ClipToBoundsProperty, false, priority);
        // The frame's background, border thickness, corner radius and border brush all come from
        // the templated parent, so setting those on the control restyles this outer border.
        background.Bind(global::Avalonia.Controls.Border.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue());
        background.Bind(global::Avalonia.Controls.Border.BorderThicknessProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue());
        background.Bind(global::Avalonia.Controls.Border.CornerRadiusProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty).ProvideValue());
        background.Bind(global::Avalonia.Controls.Border.BorderBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue());

        global::Avalonia.Controls.Grid grid = new global::Avalonia.Controls.Grid();
        background.Child = grid;
        grid.SetValue(global::Avalonia.Visual.ClipToBoundsProperty, false, priority);
        // Column 1 takes the remaining width and holds both the placeholder and the content.
        // Column 2 sizes to the chevrons, and column 3 is a fixed 12-unit gutter on the right. No
        // child sets column 0, so only the popup, which defaults to it and spans three columns,
        // starts there.
        grid.ColumnDefinitions = new global::Avalonia.Controls.ColumnDefinitions("Auto,*,Auto,12");
        // The grid copies the control's MinWidth instead of relying only on the control's own
        // constraint.
        grid.Bind(global::Avalonia.Layout.Layoutable.MinWidthProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Layout.Layoutable.MinWidthProperty).ProvideValue());

        global::Avalonia.Controls.TextBlock placeholder = new global::Avalonia.Controls.TextBlock();
        grid.Children.Add(placeholder);
        placeholder.Name = "Placeholder";
        nameScope?.Register("Placeholder", placeholder);
        // The placeholder and the content share column 1 and overlap; the visibility binding below
        // decides whether the placeholder shows over the content.
        placeholder.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 1, priority);
        placeholder.SetValue(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Center, priority);
        // The control's Padding becomes this margin, matching the content's margin so both texts
        // line up.
        placeholder.Bind(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue());
        placeholder.Bind(global::Avalonia.Controls.TextBlock.ForegroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ComboBox.PlaceholderForegroundProperty).ProvideValue());
        placeholder.Bind(global::Avalonia.Controls.TextBlock.FontSizeProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty).ProvideValue());
        placeholder.Bind(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ComboBox.HorizontalContentAlignmentProperty).ProvideValue());
        // ObjectConverters.IsNull yields true only while SelectedItem is null. For example, before
        // any selection the placeholder shows; once an item is chosen SelectedItem is non-null,
        // the converter yields false, and the placeholder hides.
        placeholder.Bind(global::Avalonia.Visual.IsVisibleProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.SelectingItemsControl.SelectedItemProperty) {
          Converter = global::Avalonia.Data.Converters.ObjectConverters.IsNull
        }.ProvideValue());
        placeholder.Bind(global::Avalonia.Controls.TextBlock.TextProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ComboBox.PlaceholderTextProperty).ProvideValue());

        // A ContentControl shows SelectionBoxItem through the control's ItemTemplate, so the
        // closed box renders the selection with the same template used for the items.
        global::Avalonia.Controls.ContentControl contentPresenter = new global::Avalonia.Controls.ContentControl();
        grid.Children.Add(contentPresenter);
        contentPresenter.Name = "ContentPresenter";
        nameScope?.Register("ContentPresenter", contentPresenter);
        contentPresenter.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 1, priority);
        contentPresenter.SetValue(global::Avalonia.Visual.ClipToBoundsProperty, false, priority);
        contentPresenter.Bind(global::Avalonia.Controls.ContentControl.ContentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ComboBox.SelectionBoxItemProperty).ProvideValue());
        contentPresenter.Bind(global::Avalonia.Controls.ContentControl.ContentTemplateProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ItemsControl.ItemTemplateProperty).ProvideValue());
        contentPresenter.Bind(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue());
        // FontSize and Foreground are forwarded explicitly so the displayed selection uses the
        // control's text settings.
        contentPresenter.Bind(global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty).ProvideValue());
        contentPresenter.Bind(global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty).ProvideValue());
        contentPresenter.Bind(global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ComboBox.HorizontalContentAlignmentProperty).ProvideValue());
        contentPresenter.Bind(global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ComboBox.VerticalContentAlignmentProperty).ProvideValue());

        global::Avalonia.Controls.TextBlock chevronDown = new global::Avalonia.Controls.TextBlock();
        grid.Children.Add(chevronDown);
        // The look of these glyphs depends on styles matching the "icon" and "lighticon" classes.
        chevronDown.Classes.Add("icon");
        chevronDown.Classes.Add("lighticon");
        chevronDown.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 2, priority);
        // Font size is a fixed 15 and does not follow the control's FontSize.
        chevronDown.SetValue(global::Avalonia.Controls.TextBlock.FontSizeProperty, 15d, priority);
        // BoolConverters.Not shows this glyph only while the dropdown is closed; the chevron-up
        // glyph below binds the same flag without a converter, so the two swap in column 2 as the
        // dropdown opens and closes.
        chevronDown.Bind(global::Avalonia.Visual.IsVisibleProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ComboBox.IsDropDownOpenProperty) {
          Converter = global::Avalonia.Data.Converters.BoolConverters.Not
        }.ProvideValue());
        chevronDown.SetValue(global::Avalonia.Controls.TextBlock.TextProperty, "chevron-down", priority);
        chevronDown.SetValue(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Center, priority);

        global::Avalonia.Controls.TextBlock chevronUp = new global::Avalonia.Controls.TextBlock();
        grid.Children.Add(chevronUp);
        chevronUp.Classes.Add("icon");
        chevronUp.Classes.Add("lighticon");
        chevronUp.Bind(global::Avalonia.Visual.IsVisibleProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ComboBox.IsDropDownOpenProperty).ProvideValue());
        chevronUp.SetValue(global::Avalonia.Controls.TextBlock.TextProperty, "chevron-up", priority);
        chevronUp.SetValue(global::Avalonia.Controls.TextBlock.FontSizeProperty, 15d, priority);
        chevronUp.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 2, priority);
        chevronUp.SetValue(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Center, priority);

        global::Avalonia.Controls.Primitives.Popup popup = new global::Avalonia.Controls.Primitives.Popup();
        grid.Children.Add(popup);
        popup.Name = "PART_Popup";
        nameScope?.Register("PART_Popup", popup);
        popup.SetValue(global::Avalonia.Controls.Grid.ColumnSpanProperty, 3, priority);
        popup.SetValue(global::Avalonia.Controls.Primitives.Popup.WindowManagerAddShadowHintProperty, false, priority);
        // TwoWay lets the popup write back. When light dismiss closes it, IsOpen becomes false,
        // IsDropDownOpen follows, and the chevrons switch back.
        popup.Bind(global::Avalonia.Controls.Primitives.Popup.IsOpenProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ComboBox.IsDropDownOpenProperty) {
          Mode = global::Avalonia.Data.BindingMode.TwoWay
        }.ProvideValue());
        // An ordinary Binding to the templated parent's Bounds.Width keeps the popup at least as
        // wide as the control as layout changes it. For example, a control laid out 200 wide gives
        // the popup a MinWidth of 200.
        popup.Bind(global::Avalonia.Layout.Layoutable.MinWidthProperty, new global::Avalonia.Data.Binding("Bounds.Width") {
          RelativeSource = new global::Avalonia.Data.RelativeSource(global::Avalonia.Data.RelativeSourceMode.TemplatedParent)
        });
        popup.Bind(global::Avalonia.Layout.Layoutable.MaxWidthProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Layout.Layoutable.MaxWidthProperty).ProvideValue());
        // MaxDropDownHeight caps the popup's height; longer lists scroll inside the ScrollViewer
        // instead of growing the popup.
        popup.Bind(global::Avalonia.Layout.Layoutable.MaxHeightProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ComboBox.MaxDropDownHeightProperty).ProvideValue());
        // The popup is placed relative to the outer border, the whole control frame, rather than
        // relative to a single child.
        popup.SetValue(global::Avalonia.Controls.Primitives.Popup.PlacementTargetProperty, background, priority);
        popup.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Stretch, priority);
        popup.SetValue(global::Avalonia.Layout.Layoutable.MinHeightProperty, 24d, priority);
        // Light dismiss closes the popup on a click outside it; through the TwoWay binding above,
        // this also clears IsDropDownOpen.
        popup.SetValue(global::Avalonia.Controls.Primitives.Popup.IsLightDismissEnabledProperty, true, priority);

        global::Avalonia.Controls.Border popupBorder = new global::Avalonia.Controls.Border();
        popup.Child = popupBorder;
        popupBorder.Name = "PopupBorder";
        nameScope?.Register("PopupBorder", popupBorder);
        // The 6-unit top and bottom margin leaves a gap between the control and the popup's
        // visible border.
        popupBorder.SetValue(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0D, 6D, 0D, 6D), priority);
        popupBorder.SetValue(global::Avalonia.Controls.Border.CornerRadiusProperty, new global::Avalonia.CornerRadius(10D, 10D, 10D, 10D), priority);
        // This brush is a fixed value and is not bound to the control's Background, so changing
        // the control's background leaves the dropdown unchanged.
        popupBorder.SetValue(global::Avalonia.Controls.Border.BackgroundProperty, (global::Avalonia.Media.IBrush)(new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(4294967295U)), priority);
        // The border brush follows the "ControlBorderBrush" resource as an observable, so a later
        // change to that resource updates the popup border.
        popupBorder.Bind(global::Avalonia.Controls.Border.BorderBrushProperty, global::Avalonia.Controls.ResourceNodeExtensions.GetResourceObservable(popupBorder, "ControlBorderBrush"), priority);
        popupBorder.SetValue(global::Avalonia.Controls.Border.BorderThicknessProperty, new global::Avalonia.Thickness(1D, 1D, 1D, 1D), priority);
        popupBorder.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Stretch, priority);

        global::Avalonia.Controls.Grid popupGrid = new global::Avalonia.Controls.Grid();
        popupBorder.Child = popupGrid;
        // Row 0 takes the space left for the scrolling list, and row 1 sizes to the footer
        // content.
        popupGrid.RowDefinitions = new global::Avalonia.Controls.RowDefinitions("*,Auto");

        global::Avalonia.Controls.ScrollViewer scrollViewer = new global::Avalonia.Controls.ScrollViewer();
        popupGrid.Children.Add(scrollViewer);
        // Scroll bar visibility is read from the ScrollViewer properties set on the control
        // itself, so the control decides whether the list shows scroll bars.
        scrollViewer.Bind(global::Avalonia.Controls.ScrollViewer.HorizontalScrollBarVisibilityProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ScrollViewer.HorizontalScrollBarVisibilityProperty).ProvideValue());
        scrollViewer.Bind(global::Avalonia.Controls.ScrollViewer.VerticalScrollBarVisibilityProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ScrollViewer.VerticalScrollBarVisibilityProperty).ProvideValue());
        scrollViewer.SetValue(global::Avalonia.Controls.Grid.RowProperty, 0, priority);

        global::Avalonia.Controls.Presenters.ItemsPresenter itemsPresenter = new global::Avalonia.Controls.Presenters.ItemsPresenter();
        scrollViewer.Content = itemsPresenter;
        // Registered as PART_ItemsPresenter so it can be found by that name in the name scope. Its
        // 6-unit margin insets the items from the rounded popup border.
        itemsPresenter.Name = "PART_ItemsPresenter";
        nameScope?.Register("PART_ItemsPresenter", itemsPresenter);
        itemsPresenter.SetValue(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(6D, 6D, 6D, 6D), priority);
        // The items panel comes from the control's ItemsPanel, so a custom panel set on the
        // control lays out the dropdown items.
        itemsPresenter.Bind(global::Avalonia.Controls.Presenters.ItemsPresenter.ItemsPanelProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ItemsControl.ItemsPanelProperty).ProvideValue());

        global::Avalonia.Controls.Presenters.ContentPresenter footer = new global::Avalonia.Controls.Presenters.ContentPresenter();
        popupGrid.Children.Add(footer);
        // The footer shows whatever is stored in the control's Tag, below the list. With a null
        // Tag the presenter has nothing to show and the Auto row sizes to it.
        footer.Bind(global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Control.TagProperty).ProvideValue());
        footer.SetValue(global::Avalonia.Controls.Grid.RowProperty, 1, priority);

        // Only the root Border is returned; the popup and its contents are reachable through the
        // tree or the name scope.
        return background;
      }
    }
  }
}
