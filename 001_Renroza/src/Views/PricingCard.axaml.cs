using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Controls;
using Avalonia.Media;
using System.Reactive.Linq;
using Avalonia.Layout;

namespace Renroza.Views
{
    /// <summary>
    /// Templated card whose three brushes are styled properties, so styles and theme setters can
    /// supply them and a local set overrides those values.
    /// </summary>
    public class PricingCard: TemplatedControl
    {
        public PricingCard()
        {
           
        }


        /// <summary>
        /// Reads and writes go through the property system rather than a field, so bindings and
        /// change notification keep working.
        /// </summary>
        public IBrush TitleForeground
        {
            get
            {
                return GetValue(TitleForegroundProperty);
            }
            set
            {
                SetValue(TitleForegroundProperty, value);
            }

        }

        public IBrush DescriptionForeground
        {
            get
            {
                return GetValue(DescriptionForegroundProperty);
            }
            set
            {
                SetValue(DescriptionForegroundProperty, value);
            }

        }

        public IBrush DiscountedForeground
        {
            get
            {
                return GetValue(DiscountedForegroundProperty);
            }
            set
            {
                SetValue(DiscountedForegroundProperty, value);
            }

        }
        /// <summary>
        /// Registered with no default value, so each brush is null until a style, binding or local
        /// value provides one.
        /// </summary>
        public static readonly StyledProperty<IBrush> TitleForegroundProperty =
          AvaloniaProperty.Register<PricingCard, IBrush>(nameof(TitleForeground));

        public static readonly StyledProperty<IBrush> DescriptionForegroundProperty =
          AvaloniaProperty.Register<PricingCard, IBrush>(nameof(DescriptionForeground));

        public static readonly StyledProperty<IBrush> DiscountedForegroundProperty =
          AvaloniaProperty.Register<PricingCard, IBrush>(nameof(DiscountedForeground));

    }
}
