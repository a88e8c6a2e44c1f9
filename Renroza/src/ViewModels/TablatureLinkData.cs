/*
 * Turns a link string into display data for a link button. The command opens the link. The link's
 * host then picks the localized label, an icon name, a font size and either brand or solid
 * styling. Recognized video and music hosts with their own icon get brand styling, and every other
 * link gets solid styling.
 */
using System;
using System.Windows.Input;
using Avalonia;
using Avalonia.Data;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using Renroza.Core.Localization;
using Renroza.Services;
using Renroza.ViewModels;
using Renroza.Views;
using ReactiveUI;

namespace Renroza.ViewModels
{
    public class TablatureLinkData : BaseViewModel
    {
        private ICommand _openLinkCommand;
        private string _text;
        private string _icon;
        private double _fontSize;
        private bool _isSolidStyle;
        private bool _isBrandStyle;
        public ICommand OpenLinkCommand { get => _openLinkCommand; set { if (!Equals(_openLinkCommand, value)) { _openLinkCommand = value; OnPropertyChanged(); } } }
        public string Text { get => _text; set { if (!string.Equals(_text, value)) { _text = value; OnPropertyChanged(); } } }
        public string Icon { get => _icon; set { if (!string.Equals(_icon, value)) { _icon = value; OnPropertyChanged(); } } }
        public double FontSize { get => _fontSize; set { if (_fontSize != value) { _fontSize = value; OnPropertyChanged(); } } }
        public bool IsSolidStyle { get => _isSolidStyle; set { if (_isSolidStyle != value) { _isSolidStyle = value; OnPropertyChanged(); } } }
        public bool IsBrandStyle { get => _isBrandStyle; set { if (_isBrandStyle != value) { _isBrandStyle = value; OnPropertyChanged(); } } }

        public TablatureLinkData(string link)
        {
            OpenLinkCommand = new UriCommand(link);

            IsBrandStyle = true;
            // The Uri constructor throws for a relative or malformed string. That happens after
            // OpenLinkCommand is set, and the exception leaves the constructor. The link must
            // therefore be an absolute URI.
            var uri = new Uri(link);
            var host = uri.Host.ToLower();

            // The branches are tested in order and the first match wins, so a host containing two
            // of these names takes the earlier branch.
            if (host.Contains("youtube.com") || host.Contains("youtu.be") || host.Contains("vimeo.com") || host.Contains("facebook.com"))
            {
                Text = Library.Link_Video;
                Icon = "youtube";
                FontSize = 21;
            }
            else if (host.Contains("instagram.com"))
            {
                Text = Library.Link_Video;
                Icon = "instagram";
                FontSize = 22;
            }
            else if (host.Contains("tiktok.com"))
            {
                Text = Library.Link_Video;
                Icon = "tiktok";
                FontSize = 19;
            }
            else if (host.Contains("spotify.com"))
            {
                Text = Library.Link_Listen;
                Icon = "spotify";
                FontSize = 20;
            }
            else if (host.Contains("soundcloud.com") || host.Contains("bandcamp.com"))
            {
                // FontSize is not assigned in this branch, so it keeps its default of 0.
                Text = Library.Link_Listen;
                Icon = "headphones";
                IsBrandStyle = false;
            }
            else
            {
                Text = Library.Link_External;
                IsBrandStyle = false;
                Icon = "link";
                FontSize = 18;
            }

            // Solid styling is always the exact inverse of brand styling. Only the
            // SoundCloud/Bandcamp branch and the fallback end up solid.
            IsSolidStyle = !IsBrandStyle;
        }
    }
}
