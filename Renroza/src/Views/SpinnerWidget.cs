using Avalonia;
using Avalonia.Controls.Primitives;

namespace Renroza.Views
{
    /// <summary>
    /// Templated control whose spinning state is carried by IsSpinning for the template to react
    /// to.
    /// </summary>
    public class SpinnerWidget : TemplatedControl
    {
        public static readonly StyledProperty<bool> IsSpinningProperty =
            AvaloniaProperty.Register<SpinnerWidget, bool>(nameof(IsSpinning));

        public bool IsSpinning
        {
            get => GetValue<bool>(IsSpinningProperty);
            set => SetValue(IsSpinningProperty, value);
        }

        public SpinnerWidget()
            : base()
        {
        }
    }
}
