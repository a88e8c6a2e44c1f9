/*
 * Provides a templated control with label, secondary label and difficulty styled properties that a
 * control template can bind to. A change handler registered once in the static constructor ties
 * Text to Difficulty, so each new difficulty value replaces the label. The instance constructor
 * starts Text at the localized easy label, so the control shows that text until Difficulty
 * changes.
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using Renroza.Core;
using Renroza.Core.Localization;

namespace Renroza.Views;

public class DifficultyFilter : TemplatedControl
{
    public static readonly StyledProperty<string> TextProperty =
        AvaloniaProperty.Register<DifficultyFilter, string>(nameof(Text));

    public static readonly StyledProperty<string> SubTextProperty =
        AvaloniaProperty.Register<DifficultyFilter, string>(nameof(SubText));

    public static readonly StyledProperty<Difficulty> DifficultyProperty =
        AvaloniaProperty.Register<DifficultyFilter, Difficulty>(nameof(Difficulty));

    public string Text
    {
        get => GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public string SubText
    {
        get => GetValue(SubTextProperty);
        set => SetValue(SubTextProperty, value);
    }

    public Difficulty Difficulty
    {
        get => GetValue(DifficultyProperty);
        set => SetValue(DifficultyProperty, value);
    }

    static DifficultyFilter()
    {
        // A class handler runs for every instance and passes the change event to that instance's
        // DifficultyChanged.
        DifficultyProperty.Changed.AddClassHandler<DifficultyFilter>((x, e) => x.DifficultyChanged(e));
    }

    public DifficultyFilter()
    {
        Text = Library.Difficulty_Easy;
    }

    private void DifficultyChanged(AvaloniaPropertyChangedEventArgs e)
    {
        // The new value arrives untyped, so the pattern match skips anything that is not a
        // Difficulty and Text stays unchanged.
        if (e.NewValue is not Difficulty diff)
            return;

        Text = TabLibraryHelpers.GetDisplayName(diff, false);
    }
}
