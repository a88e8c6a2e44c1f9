using System.Collections.Generic;
using System.Windows.Input;
using Renroza.Core;

namespace Renroza.ViewModels;

/// <summary>
/// A fill colour of the editor's colour picker. Choosing it runs the editor's
/// Edition.NoteFillColorCommand with this item as parameter; IsCurrent marks the colour of the
/// selected note.
/// </summary>
public class FillColorViewModel : BaseViewModel
{
    private static readonly RenrozaColor[] _colors =
    [
        RenrozaColor.None,
        RenrozaColor.Blue,
        RenrozaColor.Orange,
        RenrozaColor.Green,
        RenrozaColor.Red,
        RenrozaColor.Grey,
        RenrozaColor.LightBlue,
        RenrozaColor.LightOrange,
        RenrozaColor.LightGreen,
        RenrozaColor.LightRed,
        RenrozaColor.LightGrey,
        RenrozaColor.Black,
    ];

    public FillColorViewModel(RenrozaColor fillColor, TablatureEditorViewModel editor)
    {
        FillColor = fillColor;
        SelectCommand = new RelayCommand(() => editor.Edition.NoteFillColorCommand.Execute(this));
    }

    /// <summary>No fill first, then the colours.</summary>
    public static List<FillColorViewModel> GetList(TablatureEditorViewModel editor)
    {
        var list = new List<FillColorViewModel>();
        foreach (var color in _colors)
            list.Add(new FillColorViewModel(color, editor));
        return list;
    }

    public RenrozaColor FillColor { get; }

    private bool _isCurrent;
    public bool IsCurrent
    {
        get => _isCurrent;
        set => Set(ref _isCurrent, value);
    }

    public ICommand SelectCommand { get; }
}
