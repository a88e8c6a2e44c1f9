/*
 * A templated control that shows a name and, when IsRenaming is true at template application,
 * takes the template's PART_TextBox, focuses it and selects all its text for editing. Key presses
 * and focus loss on that box become confirm or cancel calls on an EditableNameViewModel taken from
 * the DataContext, and a press on BackgroundBorder asks the same view model to start renaming when
 * EditOnClick is set. With UseDefaultCharactersValidation on, typed text containing any character
 * from Paths.InvalidCharactersMap is blocked and a flyout attached to the text box is shown;
 * Delete or Backspace hides it. After confirm or cancel, focus moves to an
 * IEditableNameFocusFallback ancestor, or else to the parent.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Renroza.ViewModels;
using System;
using System.Collections.Generic;

namespace Renroza.Views;

public class EditableName : TemplatedControl
{
    /// <summary>
    /// The template's text box, kept so its handlers can be detached on the next template
    /// application and its text read on confirm; it is only fetched when IsRenaming is true at that
    /// point.
    /// </summary>
    private TextBox? _tb;

    /// <summary>
    /// BackgroundBorder from the template, fetched only when EditOnClick is true and held so its
    /// PointerPressed handler can be detached later.
    /// </summary>
    private Border? _border;

    /// <summary>
    /// Read in OnApplyTemplate to decide whether to wire up the text box, and checked again by the
    /// handlers, so events arriving while it is false do nothing.
    /// </summary>
    public static readonly StyledProperty<bool> IsRenamingProperty = AvaloniaProperty.Register<EditableName, bool>(nameof(IsRenaming));

    public bool UseDefaultCharactersValidation
    {
        get { return GetValue(UseDefaultCharactersValidationProperty); }
        set { SetValue(UseDefaultCharactersValidationProperty, value); }
    }


    public TextAlignment TextAlignment
    {
        get { return GetValue(TextAlignmentProperty); }
        set { SetValue(TextAlignmentProperty, value); }
    }


    public TextTrimming TextTrimming
    {
        get { return GetValue(TextTrimmingProperty); }
        set { SetValue(TextTrimmingProperty, value); }
    }


    public TextWrapping TextWrapping
    {
        get { return GetValue(TextWrappingProperty); }
        set { SetValue(TextWrappingProperty, value); }
    }


    public VerticalAlignment VerticalContentAlignment
    {
        get { return GetValue(VerticalContentAlignmentProperty); }
        set { SetValue(VerticalContentAlignmentProperty, value); }
    }

    public HorizontalAlignment HorizontalContentAlignment
    {
        get => GetValue(HorizontalContentAlignmentProperty);
        set => SetValue(HorizontalContentAlignmentProperty, value);
    }


    public bool NoEditBorder
    {
        get { return GetValue(NoEditBorderProperty); }
        set { SetValue(NoEditBorderProperty, value); }
    }


    public int MaxLength
    {
        get => GetValue(MaxLengthProperty);
        set => SetValue(MaxLengthProperty, value);
    }


    public CornerRadius TextBoxCornerRadius
    {
        get => GetValue(TextBoxCornerRadiusProperty);
        set => SetValue(TextBoxCornerRadiusProperty, value);
    }


    public bool EditOnClick
    {
        get { return GetValue(EditOnClickProperty); }
        set { SetValue(EditOnClickProperty, value); }
    }


    public IBrush SelectionBrush
    {
        get => GetValue(SelectionBrushProperty);
        set => SetValue(SelectionBrushProperty, value);
    }


    public IBrush SelectionForegroundBrush
    {
        get => GetValue(SelectionForegroundBrushProperty);
        set => SetValue(SelectionForegroundBrushProperty, value);
    }


    public IBrush TextBoxForeground
    {
        get => GetValue(TextBoxForegroundProperty);
        set => SetValue(TextBoxForegroundProperty, value);
    }


    public bool IsRenaming
    {
        get { return GetValue(IsRenamingProperty); }
        set { SetValue(IsRenamingProperty, value); }
    }

    public static readonly StyledProperty<IBrush> TextBoxForegroundProperty = AvaloniaProperty.Register<EditableName, IBrush>("TextBoxForeground");

    public static readonly StyledProperty<IBrush> SelectionForegroundBrushProperty = TextBox.SelectionForegroundBrushProperty.AddOwner<EditableName>();

    public static readonly StyledProperty<IBrush> SelectionBrushProperty = TextBox.SelectionBrushProperty.AddOwner<EditableName>();

    public static readonly StyledProperty<CornerRadius> TextBoxCornerRadiusProperty = AvaloniaProperty.Register<EditableName, CornerRadius>(nameof(TextBoxCornerRadius));

    public static readonly StyledProperty<int> MaxLengthProperty = TextBox.MaxLengthProperty.AddOwner<EditableName>();

    public static readonly StyledProperty<bool> EditOnClickProperty = AvaloniaProperty.Register<EditableName, bool>(nameof(EditOnClick), false);

    public static readonly StyledProperty<bool> NoEditBorderProperty = AvaloniaProperty.Register<EditableName, bool>(nameof(NoEditBorder), false);

    public static readonly StyledProperty<HorizontalAlignment> HorizontalContentAlignmentProperty = ContentControl.HorizontalContentAlignmentProperty.AddOwner<EditableName>();

    public static readonly StyledProperty<VerticalAlignment> VerticalContentAlignmentProperty = ContentControl.VerticalContentAlignmentProperty.AddOwner<EditableName>();

    public static readonly StyledProperty<TextWrapping> TextWrappingProperty = TextBlock.TextWrappingProperty.AddOwner<EditableName>();

    public static readonly StyledProperty<TextTrimming> TextTrimmingProperty = TextBlock.TextTrimmingProperty.AddOwner<EditableName>();

    public static readonly StyledProperty<TextAlignment> TextAlignmentProperty = TextBlock.TextAlignmentProperty.AddOwner<EditableName>();

    /// <summary>
    /// Registered with default false, not inherited and OneTime binding by default; OnApplyTemplate
    /// reads it only inside the IsRenaming branch to add the input filter.
    /// </summary>
    public static readonly StyledProperty<bool> UseDefaultCharactersValidationProperty = AvaloniaProperty.Register<EditableName, bool>("UseDefaultCharactersValidation", false, false, BindingMode.OneTime);
    #region Methods

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        // Wiring waits until the template's name scope is complete, so the named parts can be
        // looked up below.
        if (!e.NameScope.IsCompleted)
        {
            return;
        }

        // unsubscribe before subscribing
        if (_border != null)
        {
            // Detaching from previously captured parts first keeps repeated template applications
            // from leaving duplicate handlers attached.
            _border.PointerPressed -= Border_PointerPressed;
        }

        if (_tb != null)
        {
            // The routed-event handlers were added with AddHandler, so they are removed with
            // RemoveHandler, while LostFocus uses the plain event.
            _tb.RemoveHandler(KeyDownEvent, TextBox_KeyDown);
            _tb.LostFocus -= TextBox_LostFocus;
            _tb.RemoveHandler(TextInputEvent, TextBox_TextInput);
        }

        // subscribe
        if (EditOnClick)
        {
            _border = e.NameScope.Get<Border>("BackgroundBorder");
            _border.PointerPressed += Border_PointerPressed;
        }

        if (IsRenaming)
        {
            _tb = e.NameScope.Get<TextBox>("PART_TextBox");
            // Tunnel routing lets this control see Enter, Tab and Escape before the TextBox's own
            // key handling, so marking them handled keeps the box from acting on them.
            _tb.AddHandler(KeyDownEvent, TextBox_KeyDown, RoutingStrategies.Tunnel);
            _tb.LostFocus += TextBox_LostFocus;
            if (UseDefaultCharactersValidation)
            {
                // Also tunneled, so rejected input is marked handled before the TextBox inserts
                // it.
                _tb.AddHandler(TextInputEvent, TextBox_TextInput, RoutingStrategies.Tunnel);
            }
            // Selecting all lets the user overwrite the whole name with the first keystroke.
            _tb.Focus();
            _tb.SelectAll();
        }

    }

    /// <summary>
    /// Losing focus counts as confirming: the current text is passed to ConfirmRenameCommand.
    /// Nothing happens when IsRenaming is already false or the DataContext is not an
    /// EditableNameViewModel.
    /// </summary>
    private void TextBox_LostFocus(object? sender, RoutedEventArgs e)
    {
        if (IsRenaming)
        {
            if (DataContext is EditableNameViewModel vm)
            {
                vm.ConfirmRenameCommand?.Execute(_tb.Text ?? "");
            }
        }
    }

    /// <summary>
    /// Starts a rename through the view model's RenameCommand and marks the press handled so it
    /// does not route further; it does nothing if EditOnClick has since been turned off.
    /// </summary>
    private void Border_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (EditOnClick)
        {
            if (this.DataContext is EditableNameViewModel vm)
            {
                vm.RenameCommand.Execute(null);
                e.Handled = true;
            }
        }
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);

        // While renaming, releases are marked handled so they stop routing to ancestors; otherwise
        // Handled is set back to false.
        e.Handled = IsRenaming;
    }


    /// <summary>
    /// Rejects the whole input chunk if any of its characters is in Paths.InvalidCharactersMap. For
    /// input "ab" where only 'b' is in the map, the loop reaches 'b', marks the event handled and
    /// stops, so neither character is inserted. The attached flyout, if any, is shown on rejection
    /// and hidden on accepted input.
    /// </summary>
    private void TextBox_TextInput(object? sender, TextInputEventArgs e)
    {
        HashSet<char> lookup = Paths.InvalidCharactersMap;
        foreach (var letter in e.Text)
        {
            if (lookup.Contains(letter))
            {
                e.Handled = true;
                break;
            }
        }

        var flyout = FlyoutBase.GetAttachedFlyout(_tb);
        
        if (e.Handled)
        {
            flyout?.ShowAt(_tb);
        }
        else
        {
            flyout?.Hide();
        }

    }

    private void TextBox_KeyDown(object? sender, KeyEventArgs e)
    {
        if (IsRenaming)
        {
            if (DataContext is EditableNameViewModel vm) 
            {
                // Return, Enter and Tab all confirm with the box's text, or an empty string if it
                // is null; the key is marked handled before focus is moved away.
                if (e.Key == Key.Return || e.Key == Key.Enter || e.Key == Key.Tab)
                {
                    e.Handled = true;
                    vm.ConfirmRenameCommand?.Execute(_tb?.Text ?? "");
                    FocusFallback();
                }
                else if (e.Key == Key.Escape)
                {
                    // Escape cancels through CancelRenameCommand without passing any text.
                    vm.CancelRenameCommand?.Execute(null);
                    e.Handled = true;
                    FocusFallback();
                }
                else if (UseDefaultCharactersValidation)
                {
                    // Deleting characters hides the invalid-character warning, since the user is
                    // correcting the input.
                    if (e.Key == Key.Delete || e.Key == Key.Back)
                    {

                        var flyout = FlyoutBase.GetAttachedFlyout(_tb);
                        flyout?.Hide();
                    }
                }

            } 
        }
    }

    /// <summary>
    /// The nearest ancestor implementing IEditableNameFocusFallback takes focus if it is a Control;
    /// otherwise the direct parent does, if it is a Control, and if neither applies focus is left
    /// where it is.
    /// </summary>
    private void FocusFallback()
    {
        if (this.FindAncestorOfType<IEditableNameFocusFallback>() is Control fallback)
        {
            fallback.Focus();
        }
        else
        {
            (Parent as Control)?.Focus();
        }
    }

    #endregion
}
