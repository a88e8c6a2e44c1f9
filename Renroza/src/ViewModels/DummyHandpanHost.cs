/*
 * An IHandpanHost whose PlayNote ignores the note, so nothing plays.
 */
namespace Renroza.ViewModels;

public class DummyHandpanHost : IHandpanHost
{
    public void PlayNote(HandpanNoteViewModel note)
    {
        
    }
}
