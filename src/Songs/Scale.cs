namespace MusicalBells
{
    /// <summary>
    /// The notes of the bells. C5 to A6 are 0 to 5, the indexes of the six bells on screen; B6
    /// has a sound but no bell, and Invalid means no note.
    /// </summary>
    public enum Scale
    {
        C5,
        D5,
        E5,
        F5,
        G5,
        A6,
        B6,
        Invalid
    }
}
