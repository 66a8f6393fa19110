namespace MusicalBells.Songs
{
    /// <summary>
    /// The catalogue. Every member but Invalid has a case in SongFactory.Create.
    /// </summary>
    public enum SongList
    {
        Invalid,
        TwinkleTwinkle,
        HickoryDickory,
        MaryHadALittleLamb,
        PopGoesTheWeasel,
        LavenderBlue,
        BillyBoy
    }
}
