namespace Renroza.Core.Handpans.Legacy;

/// <summary>
/// Used in the tab parser to determine what sound to play back for what note
/// </summary>
public enum NoteType_Legacy
{
    //Regular notes will use the standard sample
    RegularNote = 0,

    //Ding notes have a relatively isolated but unpure and sustained sine tone. Muted by the hand. Never an issue.
    DingNote = 1,

    //Tak's have 2 playback modes
    // - one is a simple pink noise burst
    // - the other is an actual Tak sample that was played on stone
    TakOrKnock = 2,

    //Fist samples are just a more muted/sustained Tak
    Fist = 3,

    //These notes require a special sample as they have their own unique sine tone during the ding.
    //Several examples on Malakov and Nova, 3rd and 9th.
    DingShoulderTone = 4
}
