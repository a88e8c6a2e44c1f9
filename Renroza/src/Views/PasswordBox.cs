using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
namespace Renroza.Views
{
    /// <summary>
    /// Text box that keeps RevealPassword across focus loss and is styled exactly like a plain
    /// TextBox.
    /// </summary>
    public class PasswordBox : TextBox
    {
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Captured before the base call, since the base handler resets the flag.
            bool revealPassword = RevealPassword;
            base.OnLostFocus(e);

            // workaround bug in TextBox that turns off password revealing when focus lost
            RevealPassword = revealPassword;
        }

        /// <summary>
        /// Without this override the control would look for a PasswordBox style and get no TextBox
        /// template.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(TextBox);
    }
}
