/*
 * Holds the bindable state of one published tablature, filled from either a minimized or a full
 * DTO through the matching SetValues overload. Each overload copies its fields and sets
 * IsMinimized. It then derives VersionedTitle, turns the comma-separated scale list into a display
 * string and a short form, and deserializes the transposition data. Every property setter raises
 * change notification only when the new value differs from the stored one. ToggleLike updates the
 * like count and flag in memory. DesignPublishedTablatureViewModel fills sample values and dummy
 * hosts through the parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Avalonia;
using Avalonia.Media.Imaging;
using Renroza.Core;
using Renroza.ViewModels;
using ReactiveUI;
using System.Reactive;
using Renroza.Services;
using Renroza.Core.Services;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using DynamicData;
using Avalonia.Controls.Documents;
using Avalonia.Media;

namespace Renroza.ViewModels
{
    public class PublishedTablatureViewModel : BaseViewModel, IClickableItem
    {
        #region Properties

        private bool _isMinimized;
        /// <summary>
        /// This starts at -1 rather than 0. Neither SetValues overload assigns it, so it stays -1
        /// unless set from outside.
        /// </summary>
        private int _transpositionResult = -1;

        private IClickableItemHost _clickableHost;
        private IPublishedTablatureHost _host;
        private string _id;
        private int _number;
        private string _title;
        private string _artist;
        private string _author;
        private string _authorId;
        private bool _isOfficialTab;
        private string _scale;
        private bool _isNew;
        private bool _isFree;
        private bool _isHiddenGem;
        private string _comment;
        private int _version;
        private bool _isVisible;
        private Difficulty _difficulty;
        private int _downloads;
        private int _likes;
        private bool _likedByMe;
        private DateTime _createdAt;
        private string _scaleFilter;
        private List<string> _tags;
        private bool _canUpdate;
        private int _duration;
        private int _barsCount;
        private int _tracksCount;
        private int _tablaturesCount;
        private string _versionedTitle;
        private string _scaleShort;
        private List<TranspositionPreviewItem> _transpositionPreview;
        private bool _showScaleTooltip;
        private PanFileTranspositionData _transpositionData;
        private ICommand _manageHandpansCommand;
        /// <summary>
        /// Neither SetValues overload touches the thumbnail, so every instance keeps this default
        /// unless ThumbnailLink is assigned.
        /// </summary>
        private string _thumbnailLink = "https://img.youtube.com/vi/zBhLVQdi3iQ/maxresdefault.jpg";

        /// <summary>
        /// The minimized overload of SetValues sets this to true and the full overload sets it to
        /// false.
        /// </summary>
        public bool IsMinimized { get => _isMinimized; set { if (_isMinimized != value) { _isMinimized = value; OnPropertyChanged(); } } }

        /// <summary>
        /// Reference-typed properties compare with static Equals, so assigning null or a different
        /// instance notifies, and reassigning the same instance does not.
        /// </summary>
        public IClickableItemHost ClickableHost { get => _clickableHost; set { if (!Equals(_clickableHost, value)) { _clickableHost = value; OnPropertyChanged(); } } }
        public IPublishedTablatureHost Host { get => _host; set { if (!Equals(_host, value)) { _host = value; OnPropertyChanged(); } } }
        public string Id { get => _id; set { if (!string.Equals(_id, value)) { _id = value; OnPropertyChanged(); } } }
        public int Number { get => _number; set { if (_number != value) { _number = value; OnPropertyChanged(); } } }
        public string Title { get => _title; set { if (!string.Equals(_title, value)) { _title = value; OnPropertyChanged(); } } }
        public string Artist { get => _artist; set { if (!string.Equals(_artist, value)) { _artist = value; OnPropertyChanged(); } } }
        public string Author { get => _author; set { if (!string.Equals(_author, value)) { _author = value; OnPropertyChanged(); } } }
        public string AuthorId { get => _authorId; set { if (!string.Equals(_authorId, value)) { _authorId = value; OnPropertyChanged(); } } }
        public bool IsOfficialTab { get => _isOfficialTab; set { if (_isOfficialTab != value) { _isOfficialTab = value; OnPropertyChanged(); } } }
        public string Scale { get => _scale; set { if (!string.Equals(_scale, value)) { _scale = value; OnPropertyChanged(); } } }
        public bool IsNew { get => _isNew; set { if (_isNew != value) { _isNew = value; OnPropertyChanged(); } } }
        public bool IsFree { get => _isFree; set { if (_isFree != value) { _isFree = value; OnPropertyChanged(); } } }
        public bool IsHiddenGem { get => _isHiddenGem; set { if (_isHiddenGem != value) { _isHiddenGem = value; OnPropertyChanged(); } } }
        public string Comment { get => _comment; set { if (!string.Equals(_comment, value)) { _comment = value; OnPropertyChanged(); } } }
        public int Version { get => _version; set { if (_version != value) { _version = value; OnPropertyChanged(); } } }
        public bool IsVisible { get => _isVisible; set { if (_isVisible != value) { _isVisible = value; OnPropertyChanged(); } } }
        public Difficulty Difficulty { get => _difficulty; set { if (_difficulty != value) { _difficulty = value; OnPropertyChanged(); } } }
        public int Downloads { get => _downloads; set { if (_downloads != value) { _downloads = value; OnPropertyChanged(); } } }
        public int Likes { get => _likes; set { if (_likes != value) { _likes = value; OnPropertyChanged(); } } }
        public bool LikedByMe { get => _likedByMe; set { if (_likedByMe != value) { _likedByMe = value; OnPropertyChanged(); } } }
        /// <summary>
        /// DateTime.Equals compares ticks only, so a value that differs only in Kind raises no
        /// notification.
        /// </summary>
        public DateTime CreatedAt { get => _createdAt; set { if (!DateTime.Equals(_createdAt, value)) { _createdAt = value; OnPropertyChanged(); } } }
        public string ScaleFilter { get => _scaleFilter; set { if (!string.Equals(_scaleFilter, value)) { _scaleFilter = value; OnPropertyChanged(); } } }
        /// <summary>
        /// List does not override Equals. Mutating the current list and assigning it again raises
        /// no change notification; only a new list instance does.
        /// </summary>
        public List<string> Tags { get => _tags; set { if (!Equals(_tags, value)) { _tags = value; OnPropertyChanged(); } } }
        public bool CanUpdate { get => _canUpdate; set { if (_canUpdate != value) { _canUpdate = value; OnPropertyChanged(); } } }
        public int Duration { get => _duration; set { if (_duration != value) { _duration = value; OnPropertyChanged(); } } }
        public int BarsCount { get => _barsCount; set { if (_barsCount != value) { _barsCount = value; OnPropertyChanged(); } } }
        public int TracksCount { get => _tracksCount; set { if (_tracksCount != value) { _tracksCount = value; OnPropertyChanged(); } } }
        public int TablaturesCount { get => _tablaturesCount; set { if (_tablaturesCount != value) { _tablaturesCount = value; OnPropertyChanged(); } } }
        public int TranspositionResult { get => _transpositionResult; set { if (_transpositionResult != value) { _transpositionResult = value; OnPropertyChanged(); } } }
        public string VersionedTitle { get => _versionedTitle; set { if (!string.Equals(_versionedTitle, value)) { _versionedTitle = value; OnPropertyChanged(); } } }
        public string ScaleShort { get => _scaleShort; set { if (!string.Equals(_scaleShort, value)) { _scaleShort = value; OnPropertyChanged(); } } }
        public List<TranspositionPreviewItem> TranspositionPreview { get => _transpositionPreview; set { if (!Equals(_transpositionPreview, value)) { _transpositionPreview = value; OnPropertyChanged(); } } }
        public bool ShowScaleTooltip { get => _showScaleTooltip; set { if (_showScaleTooltip != value) { _showScaleTooltip = value; OnPropertyChanged(); } } }
        public PanFileTranspositionData TranspositionData { get => _transpositionData; set { if (!Equals(_transpositionData, value)) { _transpositionData = value; OnPropertyChanged(); } } }
        public ICommand ManageHandpansCommand { get => _manageHandpansCommand; set { if (!Equals(_manageHandpansCommand, value)) { _manageHandpansCommand = value; OnPropertyChanged(); } } }
        public string ThumbnailLink { get => _thumbnailLink; set { if (!string.Equals(_thumbnailLink, value)) { _thumbnailLink = value; OnPropertyChanged(); } } }

        #endregion

        #region Constructors

        /// <summary>
        /// This leaves Host, ClickableHost and ManageHandpansCommand null. The design subclass runs
        /// it implicitly and then assigns those itself.
        /// </summary>
        public PublishedTablatureViewModel()
        { }
        /// <summary>
        /// The hosts and CanUpdate are stored before SetValues copies the DTO, and the navigation
        /// command is created last. The same order is used for both DTO types.
        /// </summary>
        public PublishedTablatureViewModel(MinimizedTablatureDto model, bool canUpdate, IPublishedTablatureHost host, IClickableItemHost clickableHost)
        {
            Host = host;
            ClickableHost = clickableHost;

            CanUpdate = canUpdate;

            SetValues(model);
            ManageHandpansCommand = new RelayCommand(ManageHandpans);
        }
        public PublishedTablatureViewModel(PublishedTablatureDto model, bool canUpdate, IPublishedTablatureHost host, IClickableItemHost clickableHost)
        {
            Host = host;
            ClickableHost = clickableHost;

            CanUpdate = canUpdate;

            SetValues(model);
            ManageHandpansCommand = new RelayCommand(ManageHandpans);
        }

        /// <summary>
        /// NavigateAsync is not awaited, so the command returns without waiting for the navigation
        /// to finish.
        /// </summary>
        private void ManageHandpans()
        {
            NavigationService.NavigateAsync(AppPage.HandpanCollection);
        }

        #endregion

        #region Methods

        /// <summary>
        /// String concatenation treats null as empty. For example, Title "Song" with a null Artist
        /// gives "Song - ".
        /// </summary>
        public string GetDefaultFileName()
        {
            return Title + " - " + Artist;
        }

        /// <summary>
        /// The count moves according to the flag's state before the toggle. With Likes 53 and
        /// LikedByMe true, the result is 52 and false; with Likes 0 and LikedByMe true, Math.Max
        /// keeps the count at 0.
        /// </summary>
        public void ToggleLike()
        {
            if(LikedByMe)
                Likes = Math.Max(0, Likes - 1);
            else
                Likes++;

            LikedByMe = !LikedByMe;
        }

        #endregion

        #region Setters

        /// <summary>
        /// This copies only a subset of the fields. IsOfficialTab, ScaleFilter, IsHiddenGem,
        /// Comment, Tags, Duration and the counts are left as they were, so an instance reused
        /// after a full load keeps those earlier values.
        /// </summary>
        public void SetValues(MinimizedTablatureDto model)
        {
            IsMinimized = true;

            Id = model.Id;
            Title = model.Title;
            Artist = model.Artist;
            Difficulty = model.Difficulty;
            Version = model.Version;
            Author = model.Author;
            AuthorId = model.AuthorId;
            // The displayed download count is taken from the DTO's Views field.
            Downloads = model.Views;
            Likes = model.Likes;
            LikedByMe = model.LikedByMe;
            CreatedAt = model.CreatedAt;
            IsFree = model.IsFree;
            IsVisible = model.IsVisible;

            // SetTitle reads Title and Version, so it must run after both are assigned. SetScale
            // calls Split on its argument, so model.Scale must not be null here.
            SetTitle();
            SetScale(model.Scale);
            DeserializeTranspositionData(model.TranspositionData);
        }

        public void SetValues(PublishedTablatureDto model)
        {
            // The full overload also fills the detail fields that the minimized overload skips.
            IsMinimized = false;

            Id = model.Id;
            Title = model.Title;
            Artist = model.Artist;
            Difficulty = model.Difficulty;
            Version = model.Version;
            Author = model.Author;
            AuthorId = model.AuthorId;
            IsOfficialTab = model.IsOfficialTab;
            ScaleFilter = model.ScaleFilter;
            Downloads = model.Views;
            CreatedAt = model.CreatedAt;
            IsFree = model.IsFree;
            IsHiddenGem = model.IsHiddenGem;
            // A null comment is stored as an empty string, so bindings always receive a string.
            Comment = model.Comment ?? "";
            Likes = model.Likes;
            LikedByMe = model.LikedByMe;
            Tags = model.Tags;
            IsVisible = model.IsVisible;
            Duration = model.Duration;
            BarsCount = model.BarsCount;
            TracksCount = model.TracksCount;
            TablaturesCount = model.TablaturesCount;

            SetTitle();
            SetScale(model.Scale);
            DeserializeTranspositionData(model.TranspositionData);
        }

        protected void SetTitle()
        {
            // Version 0 shows the bare title. With Title "Endless Annaziska" and Version 2, the
            // result is "Endless Annaziska (ver 2)".
            VersionedTitle = Version == 0 ? Title : $"{Title} (ver {Version})";
        }
        protected void SetScale(string scale)
        {
            // Input "C# Annaziska 10, D Kurd 10, F# Low Pygmy 21" splits into three trimmed parts.
            // Scale becomes "C# Annaziska 10 | D Kurd 10 | F# Low Pygmy 21" and ScaleShort "C#
            // Annaziska 10 (+2)", with the tooltip shown. RemoveEmptyEntries drops only truly
            // empty parts: " " between two commas survives and becomes an empty segment after
            // trimming. An empty input yields an empty Scale and ScaleShort with no tooltip.
            var separated = scale.Split(',', StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < separated.Length; i++)
                separated[i] = separated[i].Trim();

            Scale = string.Join(" | ", separated);

            // With exactly one scale, the short form is the full string and no tooltip is needed.
            if (separated.Count() > 1)
            {
                ScaleShort = $"{separated[0].Trim()} (+{separated.Count() - 1})";
                ShowScaleTooltip = true;
            }
            else
            {
                ScaleShort = Scale;
                ShowScaleTooltip = false;
            }
        }

        /// <summary>
        /// Null or empty data yields a default PanFileTranspositionData, so TranspositionData is
        /// never left null after SetValues. Otherwise the serializer's result is stored as
        /// returned.
        /// </summary>
        private void DeserializeTranspositionData(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                TranspositionData = new PanFileTranspositionData();
                return;
            }

            TranspositionData = TranspositionDataSerializer.Deserialize(data);
        }
        #endregion
    }

    /// <summary>
    /// Supplies sample content for the designer through the parameterless base constructor. It also
    /// sets TranspositionResult and TranspositionPreview, which SetValues never fills.
    /// </summary>
    public class DesignPublishedTablatureViewModel : PublishedTablatureViewModel
    {
        public DesignPublishedTablatureViewModel()
        {
            CanUpdate = true;
            Host = new DummyPublishedTablatureHost();
            ClickableHost = new DummyClickableItemHost();

            Title = "Endless Annaziska";
            Artist = "Sample Artist";
            Author = "Renroza";
            Downloads = 1318;
            Difficulty = Difficulty.Easy;
            Comment = "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. Duis aute irure dolor in reprehenderit in voluptate velit esse cillum dolore eu fugiat nulla pariatur. Excepteur sint occaeca";
            BarsCount = 67;
            Duration = 126;
            TracksCount = 1;
            TablaturesCount = 1;
            Version = 2;
            TranspositionResult = 98;
            Likes = 53;
            TranspositionPreview = [
                new TranspositionPreviewItem("D Kurd 10", 100),
                new TranspositionPreviewItem("C# Annaziska 9", 88),
                new TranspositionPreviewItem("F Low Pygmy 19", 50),
                new TranspositionPreviewItem("E Amara 20", 20)
                ];
            Tags = ["Rock", "Relaxation", "Piano", "Test", "Arrangement"];
            // This runs after Version = 2 is set, giving VersionedTitle "Endless Annaziska (ver
            // 2)". The three-scale string produces ScaleShort "C# Annaziska 10 (+2)" with the
            // tooltip shown.
            SetTitle();
            SetScale("C# Annaziska 10, D Kurd 10, F# Low Pygmy 21");

            // The parameterless base constructor leaves this command null, so a do-nothing command
            // is supplied.
            ManageHandpansCommand = new DummyCommand();
        }
    }
}
