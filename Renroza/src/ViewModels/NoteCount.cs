/*
 * Bindable count entry that pairs a number with its display text and an enabled flag, each raising
 * a change notification only when its value differs.
 */
using Renroza.Core;

namespace Renroza.ViewModels;

public class NoteCount : BaseViewModel
{
    private int _Value;

    public int Value
    {
        get => _Value;
        set
        {
            if (_Value == value) return;
            _Value = value;
            OnPropertyChanged(nameof(Value));
        }
    }

    public bool IsEnabled
    {
        get => _IsEnabled;
        set
        {
            if (_IsEnabled == value) return;
            _IsEnabled = value;
            OnPropertyChanged(nameof(IsEnabled));
        }
    }

    private bool _IsEnabled = true;

    private string _Display;

    public string Display
    {
        get => _Display;
        set
        {
            if (_Display == value) return;
            _Display = value;
            OnPropertyChanged(nameof(Display));
        }
    }

    public NoteCount(int value)
    {
        Value = value;
        // Display defaults to the number's text, so new NoteCount(9) shows "9"; the other
        // constructor lets the text differ from the number.
        Display = value.ToString();
    }
    
    public NoteCount(int value, string display)
    {
        Value = value;
        Display = display;
    }
}
