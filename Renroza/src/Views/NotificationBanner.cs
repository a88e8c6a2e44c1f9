/*
 * Defines a templated banner control that only holds state for its template and styles to read: a
 * title, an optional message, an icon with its font size, a command with its button text, a hover
 * brush, a colour choice and a spinning flag. Each value is an Avalonia styled property, so it can
 * be set directly, bound or styled. Each CLR property reads and writes that property through
 * GetValue and SetValue. The class itself runs no logic; how the values are drawn is left to the
 * control template.
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using System.Windows.Input;

namespace Renroza.Views
{
    public class NotificationBanner : TemplatedControl
    {
        public static readonly StyledProperty<ICommand?> CommandProperty =
            AvaloniaProperty.Register<NotificationBanner, ICommand?>(nameof(Command));

        public static readonly StyledProperty<string?> CommandTextProperty =
            AvaloniaProperty.Register<NotificationBanner, string?>(nameof(CommandText));

        public static readonly StyledProperty<string> TitleProperty =
            AvaloniaProperty.Register<NotificationBanner, string>(nameof(Title));

        public static readonly StyledProperty<string?> MessageProperty =
            AvaloniaProperty.Register<NotificationBanner, string?>(nameof(Message));

        public static readonly StyledProperty<string?> IconProperty =
            AvaloniaProperty.Register<NotificationBanner, string?>(nameof(Icon));

        /// <summary>
        /// Registered with a default of 0, so a banner that never sets IconFontSize reports a size
        /// of zero rather than inheriting one.
        /// </summary>
        public static readonly StyledProperty<double> IconFontSizeProperty =
            AvaloniaProperty.Register<NotificationBanner, double>(nameof(IconFontSize), 0);

        /// <summary>
        /// Nullable brush with no default; when it is left unset, GetValue returns null.
        /// </summary>
        public static readonly StyledProperty<IBrush?> PointeroverBrushProperty =
            AvaloniaProperty.Register<NotificationBanner, IBrush?>(nameof(PointeroverBrush));

        /// <summary>
        /// Defaults to BannerColor.None, so a banner with no Color set carries that value rather
        /// than any other colour.
        /// </summary>
        public static readonly StyledProperty<BannerColor> ColorProperty =
            AvaloniaProperty.Register<NotificationBanner, BannerColor>(nameof(Color), BannerColor.None);

        /// <summary>
        /// Starts false and is only ever changed from outside, by a setter, binding or style.
        /// </summary>
        public static readonly StyledProperty<bool> IsSpinningProperty =
            AvaloniaProperty.Register<NotificationBanner, bool>(nameof(IsSpinning), false);

        /// <summary>
        /// Like every wrapper below, this property holds no field of its own; the value lives in
        /// the control's property store under the registered key.
        /// </summary>
        public ICommand? Command
        {
            get => GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public string? CommandText
        {
            get => GetValue(CommandTextProperty);
            set => SetValue(CommandTextProperty, value);
        }

        public string Title
        {
            get => GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string? Message
        {
            get => GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public string? Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public double IconFontSize
        {
            get => GetValue(IconFontSizeProperty);
            set => SetValue(IconFontSizeProperty, value);
        }

        public IBrush? PointeroverBrush
        {
            get => GetValue(PointeroverBrushProperty);
            set => SetValue(PointeroverBrushProperty, value);
        }

        public BannerColor Color
        {
            get => GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public bool IsSpinning
        {
            get => GetValue(IsSpinningProperty);
            set => SetValue(IsSpinningProperty, value);
        }
    }
}
