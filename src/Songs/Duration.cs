/*
 * Note lengths and their size in quarter-note beats; Song.Play multiplies the beats by 60000 / Bpm
 * to get each note's wait in milliseconds.
 */
using System;

namespace MusicalBells.Songs
{
    public enum Duration
    {
        Eighth,
        Quarter,
        DottedQuarter,
        Half,
        DottedHalf,
        Whole
    }

    public static class DurationExtensions
    {
        /// <summary>
        /// The length in quarter-note beats: an Eighth is half a beat, a Whole is four.
        /// </summary>
        public static double ToBeats(this Duration duration)
        {
            switch (duration)
            {
                case Duration.Eighth:
                    return 0.5;
                case Duration.Quarter:
                    return 1;
                case Duration.DottedQuarter:
                    // At the default 100 Bpm a DottedQuarter waits 60000 / 100 * 1.5 = 900 ms.
                    return 1.5;
                case Duration.Half:
                    return 2;
                case Duration.DottedHalf:
                    return 3;
                case Duration.Whole:
                    return 4;
                // Reached only by a Duration cast from an int outside the six members.
                default:
                    throw new ArgumentOutOfRangeException(nameof(duration));
            }
        }
    }
}
