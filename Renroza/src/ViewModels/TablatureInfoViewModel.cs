/*
 * Each setter raises PropertyChanged only when the value really changes, comparing strings
 * ordinally. The full constructor copies the name, artist and comment text from a
 * TablatureViewModel and keeps a reference to it. The parameterless constructor leaves the
 * reference and the text unset and is used by the design subclass.
 */
using Renroza.Localization;

namespace Renroza.ViewModels;

/// <summary>
/// Dialog view model showing a tablature's title, artist, transcriber and comment, optionally
/// read-only.
/// </summary>
public class TablatureInfoViewModel : BaseViewModel, IDialogContent
{
    private TablatureViewModel _tablature;

    private bool _isReadOnly;
    public bool IsReadOnly
    {
        get => _isReadOnly;
        set
        {
            if (_isReadOnly == value)
                return;
            _isReadOnly = value;
            OnPropertyChanged();
        }
    }

    private string _title;
    public string Title
    {
        get => _title;
        set
        {
            // With an ordinal comparison, "abc" and "ABC" differ, so a change of letter case alone
            // still raises PropertyChanged. Two nulls count as equal and raise nothing.
            if (string.Equals(_title, value, StringComparison.Ordinal))
                return;

            _title = value;
            OnPropertyChanged();
        }
    }

    private string _artist;
    public string Artist
    {
        get => _artist;
        set
        {
            if (string.Equals(_artist, value, StringComparison.Ordinal))
                return;

            _artist = value;
            OnPropertyChanged();
        }
    }

    private string _transcribedBy;
    public string TranscribedBy
    {
        get => _transcribedBy;
        set
        {
            if (string.Equals(_transcribedBy, value, StringComparison.Ordinal))
                return;

            _transcribedBy = value;
            OnPropertyChanged();
        }
    }

    private string _comment;
    public string Comment
    {
        get => _comment;
        set
        {
            if (string.Equals(_comment, value, StringComparison.Ordinal))
                return;

            _comment = value;
            OnPropertyChanged();
        }
    }
    public TablatureInfoViewModel()
    {
    }

    /// <summary>
    /// Values are copied from the tablature. TranscribedBy is not filled here and starts as null.
    /// </summary>
    public TablatureInfoViewModel(TablatureViewModel tab, bool isReadOnly)
    {
        // Kept for the handler below, which renames the tablature's Name and Artist objects in
        // place through ChangeName.
        _tablature = tab;
        Title = tab.Name.Name;
        Artist = tab.Artist.Name;
        Comment = tab.Comment;
        IsReadOnly = isReadOnly;
    }

    private void TablatureInfoViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // The match is on literal property names, so renaming Title or Artist means updating these
        // strings too. Changes to Comment and TranscribedBy are not passed on to the tablature.
        if (e.PropertyName == "Title")
            _tablature.Name.ChangeName(this.Title);
        else if (e.PropertyName == "Artist")
            _tablature.Artist.ChangeName(this.Artist);
    }
}


public class DesignTablatureInfoViewModel : TablatureInfoViewModel
{
    public DesignTablatureInfoViewModel()
    {
        Title = "Endless Annaziska";
        Artist = "Lena Marlow";
        // Two Environment.NewLine values give a blank line, so the designer shows a multi-line
        // comment.
        Comment = "Test test some random comment " + Environment.NewLine + Environment.NewLine + " avec des sauts de lignes";
    }
}
