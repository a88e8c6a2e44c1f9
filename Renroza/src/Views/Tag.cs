using Avalonia;
using Avalonia.Controls;
using Renroza.Core;

namespace Renroza.Views
{
    /// <summary>
    /// Button used as a coloured label; it is enabled only while it has something to do.
    /// </summary>
    public class Tag : Button
    {
        public static readonly StyledProperty<string> TextProperty =
            AvaloniaProperty.Register<Tag, string>(nameof(Text));
        
        public static readonly StyledProperty<RenrozaColor> ColorProperty =
            AvaloniaProperty.Register<Tag, RenrozaColor>(nameof(Color), RenrozaColor.None);

        public static readonly StyledProperty<bool> IsClickableProperty =
            AvaloniaProperty.Register<Tag, bool>(nameof(IsClickable));
        
        public static readonly StyledProperty<bool> CanCloseProperty =
            AvaloniaProperty.Register<Tag, bool>(nameof(CanClose));

        public static readonly StyledProperty<bool> OutlineProperty =
            AvaloniaProperty.Register<Tag, bool>(nameof(Outline));

        public string Text
        {
            get => GetValue<string>(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public RenrozaColor Color
        {
            get => GetValue<RenrozaColor>(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public bool IsClickable
        {
            get => GetValue<bool>(IsClickableProperty);
            set => SetValue(IsClickableProperty, value);
        }

        public bool CanClose
        {
            get => GetValue<bool>(CanCloseProperty);
            set => SetValue(CanCloseProperty, value);
        }

        public bool Outline
        {
            get => GetValue<bool>(OutlineProperty);
            set => SetValue(OutlineProperty, value);
        }

        static Tag()
        {
            // Enabled state depends on Command, CanClose and IsClickable, so any of them changing
            // must re-evaluate it.
            CommandProperty.Changed.AddClassHandler<Tag>((x, e) =>
            {
                x.SetState();
            });
            CanCloseProperty.Changed.AddClassHandler<Tag>((x, e) =>
            {
                x.SetState();
            });
            IsClickableProperty.Changed.AddClassHandler<Tag>((x, e) =>
            {
                x.SetState();
            });
        }

        public Tag()
        {
            // Sets the initial state, since the class handlers only fire on later changes.
            SetState();
        }

        private void SetState()
        {
            // A tag with no command, not clickable and not closable is disabled and ignores
            // clicks.
            IsEnabled = (Command != null || IsClickable || CanClose);
        }
    }
}
