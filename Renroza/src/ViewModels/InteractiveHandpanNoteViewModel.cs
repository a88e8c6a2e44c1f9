/*
 * A handpan note view model with extra state for playback, chord and animation highlighting, plus
 * a design-time sample. The highlight and animation flags are marked to stay out of JSON.
 * AnimationId is kept. A static counter gives each instance its own AnimationId. Copy rebuilds a
 * note from its geometry, part, type and custom notation, with a new sample only on request.
 */
using System.Text.Json.Serialization;
using System.Threading;
using Renroza.Core;
using Renroza.Core.Handpans;

namespace Renroza.ViewModels;

public class InteractiveHandpanNoteViewModel : HandpanNoteViewModel
{
    /// <summary>
    /// A nullable flag where null means not played. HandpanViewModel sets true or false from the
    /// hand that played the note.
    /// </summary>
    private bool? _IsPlayed;
    [JsonIgnore]
    public bool? IsPlayed
    {
        get => _IsPlayed;
        set
        {
            if (Equals(_IsPlayed, value)) return;
            _IsPlayed = value;
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Null means no chord highlight. For chord members, true marks the root and false the other
    /// notes.
    /// </summary>
    private bool? _ShowChord;
    [JsonIgnore]
    public bool? ShowChord
    {
        get => _ShowChord;
        set
        {
            if (Equals(_ShowChord, value)) return;
            _ShowChord = value;
            OnPropertyChanged();
        }
    }

    private bool _PlayAnimation;
    [JsonIgnore]
    public bool PlayAnimation
    {
        get => _PlayAnimation;
        set
        {
            if (_PlayAnimation == value) return;
            _PlayAnimation = value;
            OnPropertyChanged();
        }
    }
    
    private int _AnimationId;
    public int AnimationId
    {
        get => _AnimationId;
        set
        {
            if (_AnimationId == value) return;
            _AnimationId = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Shared by all instances. Interlocked makes the increments atomic, so instances created on
    /// different threads still get distinct ids.
    /// </summary>
    private static int _id;

    /// <summary>
    /// The first instance gets 1, the next 2, and so on.
    /// </summary>
    public InteractiveHandpanNoteViewModel()
    {
        AnimationId = Interlocked.Increment(ref _id);
    }
    
    public InteractiveHandpanNoteViewModel(HandpanNote note) : base(note)
    {
        AnimationId = Interlocked.Increment(ref _id);
    }

    /// <summary>
    /// Highlight, chord and notation state is not copied, and the copy gets a new AnimationId. Its
    /// sample is a new object, so changes to it do not touch this note.
    /// </summary>
    public InteractiveHandpanNoteViewModel Copy(bool copySample)
    {
        var result = new InteractiveHandpanNoteViewModel()
        {
            X = X,
            Y = Y,
            Width = Width,
            Height = Height,
            Rotation = Rotation,
            HandpanPart = HandpanPart,
            NoteType = NoteType,
            CustomNotation = CustomNotation
        };

        if (copySample && NoteSample != null)
        {
            result.NoteSample = new NoteSampleViewModel(NoteSample.Note, NoteSample.Octave, NoteSample.IsDingPitch);
        }

        return result;
    }
}

/// <summary>
/// Fills in a played, chord-highlighted circle note for the designer, wired to a host that plays
/// nothing.
/// </summary>
public class DesignInteractiveHandpanNoteViewModel : InteractiveHandpanNoteViewModel
{
    public DesignInteractiveHandpanNoteViewModel()
    {
        Host = new DummyHandpanHost();
        NoteType = EHandpanNoteType.CircleNote;
        Width = 42;
        Height = 42;
        IsPlayed = true;
        Notation = "12";
        NoteSample = new(ENote.Csharp, 3, false);
        ShowChord = true;
    }
}
