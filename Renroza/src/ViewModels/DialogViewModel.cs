/*
 * Holds the state a dialog window binds to: title, which buttons show and their captions, window
 * flags, the hosted content and the user's answer. Each property setter returns early when the new
 * value equals the old one and otherwise raises a change notification through the base class, so
 * bindings refresh only on real changes. Defaults show OK and Cancel, hide Yes and No, keep the
 * window topmost and take captions from the Common localization strings. The dialog owns its
 * content: Dispose passes disposal on to it, and a subclass supplies sample message content.
 */
using System;
using Avalonia.Layout;
using Renroza.Core.Localization;

namespace Renroza.ViewModels
{
    /// <summary>
    /// Implements IDisposable so that disposing the dialog also disposes whatever content it hosts.
    /// </summary>
    public class DialogViewModel : BaseViewModel, IDisposable
    {
        #region Properties

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                // Ordinal comparison means a change of case alone, such as "Save" to "save", still
                // notifies, while setting null over null returns early.
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;
                _title = value;
                OnPropertyChanged(nameof (Title));
            }
        }

        private bool _hideCloseButton;
        public bool HideCloseButton
        {
            get => _hideCloseButton;
            set
            {
                if (_hideCloseButton == value)
                    return;
                _hideCloseButton = value;
                OnPropertyChanged(nameof (HideCloseButton));
            }
        }

        private bool _hideButtons;
        public bool HideButtons
        {
            get => _hideButtons;
            set
            {
                if (_hideButtons == value)
                    return;
                _hideButtons = value;
                OnPropertyChanged(nameof (HideButtons));
            }
        }

        /// <summary>
        /// OK and Cancel start visible while Yes and No start hidden, so a dialog wanting only Yes
        /// and No must clear the first pair and set the second.
        /// </summary>
        private bool _hasOkButton = true;
        public bool HasOkButton
        {
            get => _hasOkButton;
            set
            {
                if (_hasOkButton == value)
                    return;
                _hasOkButton = value;
                OnPropertyChanged(nameof (HasOkButton));
            }
        }

        private bool _hasCancelButton = true;
        public bool HasCancelButton
        {
            get => _hasCancelButton;
            set
            {
                if (_hasCancelButton == value)
                    return;
                _hasCancelButton = value;
                OnPropertyChanged(nameof (HasCancelButton));
            }
        }

        private bool _hasYesButton = false;
        public bool HasYesButton
        {
            get => _hasYesButton;
            set
            {
                if (_hasYesButton == value)
                    return;
                _hasYesButton = value;
                OnPropertyChanged(nameof (HasYesButton));
            }
        }

        private bool _hasNoButton = false;
        public bool HasNoButton
        {
            get => _hasNoButton;
            set
            {
                if (_hasNoButton == value)
                    return;
                _hasNoButton = value;
                OnPropertyChanged(nameof (HasNoButton));
            }
        }

        /// <summary>
        /// Holds the chosen answer as text; AnswerIsYes matches it against the exact string "Yes",
        /// so whatever sets it must use that spelling and case.
        /// </summary>
        private string _answer;
        public string Answer
        {
            get => _answer;
            set
            {
                if (string.Equals(_answer, value, StringComparison.Ordinal))
                    return;
                _answer = value;
                OnPropertyChanged(nameof (Answer));
            }
        }

        /// <summary>
        /// Equals falls back to reference equality unless the content type overrides it, so
        /// assigning a different instance notifies even if it looks the same. Replacing the content
        /// here does not dispose the previous instance; only Dispose releases the current one.
        /// </summary>
        private IDialogContent _content;
        public IDialogContent Content
        {
            get => _content;
            set
            {
                if (Equals(_content, value))
                    return;
                _content = value;
                OnPropertyChanged(nameof (Content));
            }
        }

        private bool _topMost = true;
        public bool TopMost
        {
            get => _topMost;
            set
            {
                if (_topMost == value)
                    return;
                _topMost = value;
                OnPropertyChanged(nameof (TopMost));
            }
        }

        private bool _isOkButtonDefault = true;
        public bool IsOkButtonDefault
        {
            get => _isOkButtonDefault;
            set
            {
                if (_isOkButtonDefault == value)
                    return;
                _isOkButtonDefault = value;
                OnPropertyChanged(nameof (IsOkButtonDefault));
            }
        }

        /// <summary>
        /// Captions are copied from the Common strings when the view model is constructed, so an
        /// existing dialog keeps its captions until they are set again.
        /// </summary>
        string _okButtonText = Common.Ok;
        public string OkButtonText
        {
            get => _okButtonText;
            set
            {
                if (string.Equals(_okButtonText, value, StringComparison.Ordinal))
                    return;
                _okButtonText = value;
                OnPropertyChanged(nameof (OkButtonText));
            }
        }

        string _cancelButtonText = Common.Cancel;
        public string CancelButtonText
        {
            get => _cancelButtonText;
            set
            {
                if (string.Equals(_cancelButtonText, value, StringComparison.Ordinal))
                    return;
                _cancelButtonText = value;
                OnPropertyChanged(nameof (CancelButtonText));
            }
        }

        string _yesButtonText = Common.Yes;
        public string YesButtonText
        {
            get => _yesButtonText;
            set
            {
                if (string.Equals(_yesButtonText, value, StringComparison.Ordinal))
                    return;
                _yesButtonText = value;
                OnPropertyChanged(nameof (YesButtonText));
            }
        }

        string _noButtonText = Common.No;
        public string NoButtonText
        {
            get => _noButtonText;
            set
            {
                if (string.Equals(_noButtonText, value, StringComparison.Ordinal))
                    return;
                _noButtonText = value;
                OnPropertyChanged(nameof (NoButtonText));
            }
        }

        private bool _useRedStyle;

        public bool UseRedStyle
        {
            get => _useRedStyle;
            set
            {
                if (_useRedStyle == value)
                    return;
                _useRedStyle = value;
                OnPropertyChanged(nameof (UseRedStyle));
            }
        }

        private bool _whiteCaptionButtons;

        public bool WhiteCaptionButtons
        {
            get => _whiteCaptionButtons;
            set
            {
                if (_whiteCaptionButtons == value)
                    return;
                _whiteCaptionButtons = value;
                OnPropertyChanged(nameof (WhiteCaptionButtons));
            }
        }

        /// <summary>
        /// FillBehavior has no Equals override, so this check is reference equality: a new instance
        /// with the same MaxWidth and MaxHeight still counts as a change. The field starts as null.
        /// </summary>
        private FillBehavior _fillBehavior;
        public FillBehavior FillBehavior
        {
            get => _fillBehavior;
            set
            {
                if (Equals(_fillBehavior, value))
                    return;
                _fillBehavior = value;
                OnPropertyChanged(nameof (FillBehavior));
            }
        }

        private bool _maximizeWindow;
        public bool MaximizeWindow
        {
            get => _maximizeWindow;
            set
            {
                if (_maximizeWindow == value)
                    return;
                _maximizeWindow = value;
                OnPropertyChanged(nameof (MaximizeWindow));
            }
        }

        private string _helpLink;
        public string HelpLink
        {
            get => _helpLink;
            set
            {
                if (string.Equals(_helpLink, value, StringComparison.Ordinal))
                    return;
                _helpLink = value;
                OnPropertyChanged(nameof (HelpLink));
            }
        }

        /// <summary>
        /// Starts from the localized Common text, unlike HelpLink, which starts as null.
        /// </summary>
        string _helpText = Common.NeedHelp;
        public string HelpText
        {
            get => _helpText;
            set
            {
                if (string.Equals(_helpText, value, StringComparison.Ordinal))
                    return;
                _helpText = value;
                OnPropertyChanged(nameof (HelpText));
            }
        }

        public bool AnswerIsYes()
        {
            // string.Equals on two strings is ordinal and case-sensitive: "Yes" returns true,
            // while "yes" or a null Answer returns false.
            return string.Equals(Answer, "Yes");
        }

        #endregion

        /// <summary>
        /// A public field rather than a notifying property, so changing it raises no
        /// PropertyChanged event for bindings.
        /// </summary>
        public bool CloseOnEscape = true;

        public void Dispose()
        {
            // A null Content is skipped; the reference is kept after disposal, so Content still
            // points to the disposed object.
            Content?.Dispose();
        }
    }

    /// <summary>
    /// Plain holder with public fields and no change notification, so editing MaxWidth or MaxHeight
    /// on an instance already assigned to a dialog notifies nothing; assign a new instance to
    /// FillBehavior instead.
    /// </summary>
    public class FillBehavior
    {
        public double MaxWidth;
        public double MaxHeight;
    }

    /// <summary>
    /// Provides a parameterless dialog that already holds a MessageViewModel with placeholder
    /// strings.
    /// </summary>
    public class DesignDialogViewModel : DialogViewModel
    {
        public DesignDialogViewModel()
        {
            Content = new MessageViewModel("Some title", "some message", 500);
        }
    }
}
