/*
 * Shows a NotificationToast that is taken from DataContext and runs a two-step close. When the
 * toast raises Closing, the view sets IsClosing. Once IsClosed changes while IsClosing or IsClosed
 * is true, the view detaches its handler and calls Close on the toast. Clicking the view also
 * calls Close.
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Renroza.Services.Notification;
using System;

namespace Renroza.Views
{
    public class NotificationToastView : TemplatedControl
    {
        public static readonly StyledProperty<bool> IsClosingProperty =
            AvaloniaProperty.Register<NotificationToastView, bool>(nameof(IsClosing));

        public static readonly StyledProperty<bool> IsClosedProperty =
            AvaloniaProperty.Register<NotificationToastView, bool>(nameof(IsClosed));

        public bool IsClosing
        {
            get => GetValue(IsClosingProperty);
            set => SetValue(IsClosingProperty, value);
        }

        public bool IsClosed
        {
            get => GetValue(IsClosedProperty);
            set => SetValue(IsClosedProperty, value);
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);

            if (DataContext is NotificationToast toast)
            {
                // Removing the handler before adding it keeps exactly one subscription when the
                // same toast is assigned again.
                toast.Closing -= OnClosing;
                toast.Closing += OnClosing;
            }
        }

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromVisualTree(e);

            // Detaches from the toast that is current when the view leaves the tree, so that toast
            // no longer holds a handler pointing at this view.
            if (DataContext is NotificationToast toast)
            {
                toast.Closing -= OnClosing;
            }
        }

        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            base.OnPointerPressed(e);

            // Any pointer press anywhere on the view closes the toast, whatever element inside the
            // template was hit.
            if (DataContext is NotificationToast toast)
            {
                toast.Close();
            }
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == IsClosedProperty)
            {
                // This runs on every change of IsClosed, even a change back to false, as long as
                // IsClosing is still true.
                if (IsClosing ||
                    IsClosed)
                {
                    if (DataContext is NotificationToast toast)
                    {
                        // The handler is detached before Close so this view stops reacting to that
                        // toast's Closing event.
                        toast.Closing -= OnClosing;
                        toast.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Only marks the view as closing. Finishing the close is left to whatever later sets
        /// IsClosed.
        /// </summary>
        private void OnClosing()
        {
            IsClosing = true;
        }
    }
}
