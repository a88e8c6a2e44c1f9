/*
 * A button whose template holds a StackPanel named "panel" and a TextBlock named "IconTextBlock"
 * that shows the Icon string. OnApplyTemplate captures both parts, copies Icon into the text block
 * and places it first or last in the panel according to IconPosition. Later changes to Icon and
 * IconPosition reach the parts through class handlers registered in the static constructor; before
 * the template is applied those handlers find no parts and do nothing, and OnApplyTemplate picks
 * up the current values.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;

namespace Renroza.Views;
public class IconButton : Button
{
    #region Properties

    /// <summary>
    /// Template parts captured in OnApplyTemplate; both stay null until then, which turns the
    /// change handlers into no-ops.
    /// </summary>
    private TextBlock? _icon;

    private StackPanel? _panel;


    public static readonly StyledProperty<string?> IconProperty = AvaloniaProperty.Register<IconButton, string?>(nameof(Icon));

    public string? Icon
    {
        get => GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }


    public static readonly StyledProperty<double> SpacingProperty = StackPanel.SpacingProperty.AddOwner<IconButton>();
    public double Spacing
    {
        get => GetValue(SpacingProperty);
        set => SetValue(SpacingProperty, value);
    }


    public static readonly StyledProperty<Orientation> OrientationProperty = AvaloniaProperty.Register<IconButton, Orientation>(nameof(Orientation));
    public Orientation Orientation
    {
        get { return GetValue(OrientationProperty); }
        set { SetValue(OrientationProperty, value); }
    }


    public static readonly StyledProperty<double> IconFontSizeProperty = AvaloniaProperty.Register<IconButton, double>(nameof(IconFontSize));
    public double IconFontSize
    {
        get { return GetValue(IconFontSizeProperty); }
        set { SetValue(IconFontSizeProperty, value); }
    }


    public static readonly StyledProperty<IconType> IconTypeProperty =
        AvaloniaProperty.Register<IconButton, IconType>(nameof(IconType), defaultValue: IconType.Light);
    public IconType IconType
    {
        get { return GetValue(IconTypeProperty); }
        set { SetValue(IconTypeProperty, value); }
    }


    public static readonly StyledProperty<IconPosition> IconPositionProperty =
        AvaloniaProperty.Register<IconButton, IconPosition>(nameof(IconPosition), defaultValue: IconPosition.Start);

    public IconPosition IconPosition
    {
        get { return GetValue(IconPositionProperty); }
        set { SetValue(IconPositionProperty, value); }
    }


    /// <summary>
    /// Defaults to true; this and Spacing, Orientation, IconFontSize and IconType are not read by
    /// this class's code and exist for the template to bind.
    /// </summary>
    public static readonly StyledProperty<bool> ShowContentProperty = AvaloniaProperty.Register<IconButton, bool>(nameof(ShowContent), true);

    public bool ShowContent
    {
        get { return GetValue(ShowContentProperty); }
        set { SetValue(ShowContentProperty, value); }
    }

    #endregion

    #region Methods

    static IconButton()
    {
        IconProperty.Changed.AddClassHandler<IconButton>((x, e) => x.IconChanged(e));
        IconPositionProperty.Changed.AddClassHandler<IconButton>((x, e) => x.PositionChanged(e));
}

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        if (!e.NameScope.IsCompleted)
        {
            return;
        }

        // The current Icon is copied here because any change raised before the template existed
        // was dropped by IconChanged.
        _icon = e.NameScope.Get<TextBlock>("IconTextBlock");
        _icon.Text = Icon;
        _panel = e.NameScope.Get<StackPanel>("panel");
        UpdateIconPosition(this.IconPosition);
    }

    /// <summary>
    /// Null or empty new values are skipped, so clearing Icon leaves the previous text showing in
    /// the text block.
    /// </summary>
    private void IconChanged(AvaloniaPropertyChangedEventArgs e)
    {
        if (_icon != null && e.NewValue != null)
        {
            if (e.NewValue is string str)
            {
                if (!string.IsNullOrEmpty(str))
                {
                    _icon.Text = str;
                }
            }
        }
    }

    private void PositionChanged(AvaloniaPropertyChangedEventArgs e)
    {
        if (e.NewValue is IconPosition position)
        {
            UpdateIconPosition(position);
        }
    }

    /// <summary>
    /// Removing and then re-inserting moves the icon instead of duplicating it: Start puts it at
    /// index 0, ahead of the other children, and any other position appends it after the last
    /// child.
    /// </summary>
    private void UpdateIconPosition(IconPosition position)
    {
        if (_icon == null || _panel == null)
        {
            return;
        }

        _panel.Children.Remove(_icon);

        // Icon 위치에 따라 TextBlock을 다시 넣기
        if (position == IconPosition.Start)
        {
            _panel.Children.Insert(0, _icon);
        }
        else
        {
            _panel.Children.Add(_icon);
        }
    }
    #endregion
}
