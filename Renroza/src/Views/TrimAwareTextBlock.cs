using Avalonia;
using Avalonia.Controls;
using System.Globalization;

namespace Renroza.Views
{
    /// <summary>
    /// TextBlock that exposes IsTextTrimmed so bindings can react when its text does not fit.
    /// </summary>
    public class TrimAwareTextBlock : TextBlock
    {
        public static readonly StyledProperty<bool> IsTextTrimmedProperty =
            AvaloniaProperty.Register<TrimAwareTextBlock, bool>(nameof(IsTextTrimmed));

        public bool IsTextTrimmed
        {
            get => GetValue<bool>(IsTextTrimmedProperty);
            // Private setter: the value is only ever computed from text and size.
            private set => SetValue(IsTextTrimmedProperty, value);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var result = base.ArrangeOverride(finalSize);
            // Measured after arranging, so the check uses the final width given.
            UpdateIsTextTrimmed(finalSize);
            return result;
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == TextProperty)
            {
                // Text changes use the current bounds, which may be stale until the next arrange.
                UpdateIsTextTrimmed(Bounds.Size);
            }
        }

        private void UpdateIsTextTrimmed(Size availableSize)
        {
            if (string.IsNullOrEmpty(Text))
            {
                IsTextTrimmed = false;
                return;
            }

            // Width is measured with RR.Fonts.Default and LeftToRight, not the block's own font
            // family or flow direction.
            var formattedText = new Avalonia.Media.FormattedText(
                Text ?? string.Empty,
                CultureInfo.CurrentUICulture,
                Avalonia.Media.FlowDirection.LeftToRight,
                RR.Fonts.Default,
                FontSize,
                Foreground);

            // Trimmed when the unwrapped width exceeds the width inside horizontal padding, e.g.
            // 130 wide text in 120 bounds with 5 padding each side.
            IsTextTrimmed = formattedText.Width > availableSize.Width - Padding.Left - Padding.Right;
        }
    }
}
