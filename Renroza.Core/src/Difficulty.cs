namespace Renroza.Core
{
    /// <summary>
    /// This is used in the filter button in the library tap. The Filter button is not exposed to the user, so this naming convention is entirely our own.
    /// (The difficulty selector button itself, just below the Tablature Title is exposed to the user in a specific way.)
    /// </summary>
    public enum Difficulty
    {
        Easy, 
    Intermediate, 
    Hard,
    AllLevel,
    Expert
    }
}
