/*
 * Enum of three note-naming conventions; Alphabetical is zero, the default value.
 */
namespace Renroza.Core
{
    public enum NoteNameConvention
    {
      Alphabetical,  Syllabic, GermanicHTB
    }
}
