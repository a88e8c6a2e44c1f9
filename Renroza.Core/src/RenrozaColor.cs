/*
 * Byte-backed palette of named colours, with None at 0.
 */
namespace Renroza.Core
{
    public enum RenrozaColor : byte // former name = NoteColor
    {
        None,
        Blue,
        Orange,
        Green,
        Red,
        Grey,
        LightBlue,
        LightOrange,
        LightGreen,
        LightRed,
        LightGrey,
        Black,
        Beige,
        LightBeige,
        GreyBlue700,
        GreyBlue600,
        /// <summary>
        /// Declaration order sets the values, so GreyBlue400 is 16 and GreyBlue500 is 17, not
        /// ordered by shade.
        /// </summary>
        GreyBlue400,
        GreyBlue500,
        DarkBlue,
        DarkRed,
        DarkGreen,
        DarkGrey
    }
}
