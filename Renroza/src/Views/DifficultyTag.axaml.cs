/*
 * Templated control that only stores a Difficulty styled property for templates and bindings, with
 * no change handler and no text derived from the value.
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using Renroza.Core;

namespace Renroza.Views;

public class DifficultyTag : TemplatedControl
{
    public Difficulty Difficulty
    {
        get => GetValue(DifficultyProperty);
        set => SetValue(DifficultyProperty, value);
    }

    public static readonly StyledProperty<Difficulty> DifficultyProperty =
        AvaloniaProperty.Register<DifficultyTag, Difficulty>(nameof(Difficulty));
}
