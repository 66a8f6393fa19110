/*
 * One note of a song: which bell sounds, and for how many beats.
 */
namespace MusicalBells.Songs
{
    public class Note
    {
        public Scale Value { get; set; }
        public Duration Duration { get; set; }
    }
}
