/*
 * A lookless card control: it holds only styled properties and no logic, so its look depends
 * entirely on its control template. Each CLR property wraps GetValue/SetValue on a static
 * StyledProperty registered against PricingCard, so a value can come from a style, a binding or a
 * local set, and changes are raised to observers. Three brush properties color the card's text,
 * and the string, content, flag and command properties carry its data.
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Controls;
using Avalonia.Media;
using System.Reactive.Linq;
using Avalonia.Layout;
using System.Windows.Input;

namespace Renroza.Views
{
    public class PricingCard: TemplatedControl
    {
        /// <summary>
        /// Empty on purpose: every default comes from the property registrations, so unset strings
        /// and brushes read as null and ShowAsCurrent reads as false.
        /// </summary>
        public PricingCard()
        {
           
        }


        public IBrush TitleForeground
        {
            get
            {
                // GetValue returns the effective value after local values, bindings and styles are
                // resolved, not just what was last assigned here.
                return GetValue(TitleForegroundProperty);
            }
            set
            {
                // SetValue stores a local value, which outranks values from styles for this
                // property.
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
        /// No default is passed to Register, so each brush stays null until a style, binding or
        /// caller sets it.
        /// </summary>
        public static readonly StyledProperty<IBrush> TitleForegroundProperty =
          AvaloniaProperty.Register<PricingCard, IBrush>(nameof(TitleForeground));

        public static readonly StyledProperty<IBrush> DescriptionForegroundProperty =
          AvaloniaProperty.Register<PricingCard, IBrush>(nameof(DescriptionForeground));

        public static readonly StyledProperty<IBrush> DiscountedForegroundProperty =
          AvaloniaProperty.Register<PricingCard, IBrush>(nameof(DiscountedForeground));

        // What the card shows and what buying it does, read by its template.
        public static readonly StyledProperty<string> TitleProperty =
          AvaloniaProperty.Register<PricingCard, string>(nameof(Title));

        public static readonly StyledProperty<string> PriceProperty =
          AvaloniaProperty.Register<PricingCard, string>(nameof(Price));

        public static readonly StyledProperty<string> CurrencyPriceProperty =
          AvaloniaProperty.Register<PricingCard, string>(nameof(CurrencyPrice));

        public static readonly StyledProperty<string> NumberPriceProperty =
          AvaloniaProperty.Register<PricingCard, string>(nameof(NumberPrice));

        /// <summary>
        /// Typed object? rather than string, so the button can take any content, not only text.
        /// </summary>
        public static readonly StyledProperty<object?> BuyButtonTextProperty =
          AvaloniaProperty.Register<PricingCard, object?>(nameof(BuyButtonText));

        /// <summary>
        /// A bool registered with no default, so it is false unless set.
        /// </summary>
        public static readonly StyledProperty<bool> ShowAsCurrentProperty =
          AvaloniaProperty.Register<PricingCard, bool>(nameof(ShowAsCurrent));

        public static readonly StyledProperty<object?> ProductProperty =
          AvaloniaProperty.Register<PricingCard, object?>(nameof(Product));

        /// <summary>
        /// Nullable: when no command is set, nothing is assigned for a click to run.
        /// </summary>
        public static readonly StyledProperty<ICommand?> CommandProperty =
          AvaloniaProperty.Register<PricingCard, ICommand?>(nameof(Command));

        /// <summary>
        /// Like the other wrappers, it just forwards to the registered property and keeps no field
        /// of its own.
        /// </summary>
        public string Title
        {
            get => GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>The former price, shown struck through.</summary>
        public string Price
        {
            get => GetValue(PriceProperty);
            set => SetValue(PriceProperty, value);
        }

        public string CurrencyPrice
        {
            get => GetValue(CurrencyPriceProperty);
            set => SetValue(CurrencyPriceProperty, value);
        }

        public string NumberPrice
        {
            get => GetValue(NumberPriceProperty);
            set => SetValue(NumberPriceProperty, value);
        }

        public object? BuyButtonText
        {
            get => GetValue(BuyButtonTextProperty);
            set => SetValue(BuyButtonTextProperty, value);
        }

        /// <summary>The plan is the user's: a "current plan" badge replaces the buy button.</summary>
        public bool ShowAsCurrent
        {
            get => GetValue(ShowAsCurrentProperty);
            set => SetValue(ShowAsCurrentProperty, value);
        }

        /// <summary>The parameter of Command when the buy button is clicked.</summary>
        public object? Product
        {
            get => GetValue(ProductProperty);
            set => SetValue(ProductProperty, value);
        }

        public ICommand? Command
        {
            get => GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

    }
}
