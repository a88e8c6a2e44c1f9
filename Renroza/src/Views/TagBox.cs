using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Renroza.Core;
using Renroza.ViewModels;
using System.Collections.Generic;

namespace Renroza.Views
{
    /// <summary>
    /// Text box that turns its typed text into a tag on the host in DataContext, which must be an
    /// ITagsHost.
    /// </summary>
    public class TagBox : TextBox
    {
        protected override Type StyleKeyOverride => typeof(TextBox);

        public static readonly StyledProperty<ICollection<string>> ItemsProperty =
            AvaloniaProperty.Register<TagBox, ICollection<string>>(nameof(Items));

        public ICollection<string> Items
        {
            get => GetValue<ICollection<string>>(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Empty text never creates a tag, so these keys fall through to normal TextBox
            // handling.
            if (!string.IsNullOrEmpty(Text) && !e.Handled)
            {
                if (e.Key == Key.Return ||
                    e.Key == Key.OemComma ||
                    e.Key == Key.Enter)
                {
                    if (DataContext is ITagsHost)
                    {
                        e.Handled = AddTag();
                        // Returns early so the base handler does not also process the key.
                        if (e.Handled) return;
                    }
                }
            }

            base.OnKeyDown(e);
        }

        protected override void OnTextInput(TextInputEventArgs e)
        {
            if (!e.Handled)
            {
                // Comma typed as text input is caught here as well as via the key, so it never
                // ends up inside a tag.
                if (e.Text == ",")
                {
                    e.Handled = AddTag() || DataContext is ITagsHost;
                    if (e.Handled) return;
                }
            }

            base.OnTextInput(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Pending text becomes a tag when the user leaves the box.
            AddTag();
        }

        /// <summary>
        /// Returns true only when a tag was handed to the host and the text cleared.
        /// </summary>
        public bool AddTag()
        {
            if (DataContext is ITagsHost tagHost && !string.IsNullOrEmpty(Text))
            {
                tagHost.AddTag(Text);
                Clear();
                return true;
            }
            return false;
        }

        public void RemoveTag(string tag)
        {
            if (DataContext is ITagsHost tagHost && !string.IsNullOrEmpty(tag))
            {
                tagHost.RemoveTag(tag);
            }
        }
    }

    /// <summary>
    /// Tag shown inside a TagBox; clicking it removes it from the enclosing box.
    /// </summary>
    public class TagBoxItem : Tag
    {
        /// <summary>
        /// Reuses the Tag styles and template.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(Tag);

        protected override void OnClick()
        {
            if (IsEffectivelyEnabled)
            {
                // Only removable when clickable or closable; a command-only tag does nothing here
                // on click.
                if (IsClickable || CanClose)
                {
                    var tagBox = AvaloniaHelpers.FindAncestorOfType<TagBox>(this, false);
                    // Outside a TagBox the click has no effect.
                    if (tagBox != null)
                    {
                        tagBox.RemoveTag(Text);
                    }
                }
            }
        }
    }
}
