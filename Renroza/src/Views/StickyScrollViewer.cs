using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Media;

namespace Renroza.Views
{
    /// <summary>
    /// ScrollViewer with a header that scrolls up by at most StickyScrollableHeight, then stays
    /// pinned.
    /// </summary>
    public class StickyScrollViewer : ScrollViewer
    {
        public static readonly StyledProperty<object> StickyContentProperty =
            AvaloniaProperty.Register<StickyScrollViewer, object>(nameof(StickyContent));

        public static readonly StyledProperty<string> StickyBoxShadowProperty =
            AvaloniaProperty.Register<StickyScrollViewer, string>(nameof(StickyBoxShadow));

        public static readonly StyledProperty<bool> UseBoxShadowProperty =
            AvaloniaProperty.Register<StickyScrollViewer, bool>(nameof(UseBoxShadow));

        public static readonly StyledProperty<Thickness> StickyBorderThicknessProperty =
            AvaloniaProperty.Register<StickyScrollViewer, Thickness>(nameof(StickyBorderThickness));

        public static readonly StyledProperty<IBrush> StickyBorderBrushProperty =
            AvaloniaProperty.Register<StickyScrollViewer, IBrush>(nameof(StickyBorderBrush));

        public object StickyContent
        {
            get { return GetValue<object>(StickyContentProperty); }
            set { SetValue(StickyContentProperty, value); }
        }

        public string StickyBoxShadow
        {
            get { return GetValue<string>(StickyBoxShadowProperty); }
            set { SetValue(StickyBoxShadowProperty, value); }
        }

        public bool UseBoxShadow
        {
            get { return GetValue<bool>(UseBoxShadowProperty); }
            set { SetValue(UseBoxShadowProperty, value); }
        }

        public Thickness StickyBorderThickness
        {
            get { return GetValue<Thickness>(StickyBorderThicknessProperty); }
            set { SetValue(StickyBorderThicknessProperty, value); }
        }

        public IBrush StickyBorderBrush
        {
            get { return GetValue<IBrush>(StickyBorderBrushProperty); }
            set { SetValue(StickyBorderBrushProperty, value); }
        }

        /// <summary>
        /// How far the sticky header may move before it stops; a plain field, so changing it does
        /// not raise property notifications.
        /// </summary>
        public double StickyScrollableHeight;

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);
            // The wheel over the pinned header scrolls the content under it.
            if (_stickyBorder != null)
                _stickyBorder.PointerWheelChanged -= _stickyBorder_PointerWheelChanged;
            _stickyBorder = e.NameScope.Get<Border>("PART_StickyBorder");
            _stickyBorder.PointerWheelChanged += _stickyBorder_PointerWheelChanged;
        }

        void _stickyBorder_PointerWheelChanged(object? sender, PointerWheelEventArgs e)
        {
            e.Handled = true;
            var offset = Offset.Y - e.Delta.Y * 50;
            Offset = Offset.WithY(offset);
        }

        double _currentTranslation;
        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);
            // Header moves with the content until StickyScrollableHeight, e.g. offset 30 with
            // limit 80 moves it up 30, offset 200 moves it up 80.
            var translation = System.Math.Min(StickyScrollableHeight, Offset.Y);

            // A new transform is only built when the clamped value actually changes.
            if (translation != _currentTranslation)
            {
                // The template's PART_StickyBorder.
                _stickyBorder.RenderTransform = new TranslateTransform(0, -translation);
                _currentTranslation = translation;
            }

            if (UseBoxShadow)
            {
                // The "shadow" class is only on while content has scrolled beyond the header's
                // travel, so it marks content passing under the pinned header.
                if (Offset.Y > StickyScrollableHeight)
                {
                    Classes.Add("shadow");
                }
                else
                {
                    Classes.Remove("shadow");
                }
            }
        }

        Border _stickyBorder = null!;
    }
}
