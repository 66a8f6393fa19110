using System.Collections.Generic;
using Android.Media;
using Xamarin.Forms;

namespace MusicalBells.Songs
{
    /// <summary>
    /// Sounds the notes from the resources that the note map names (raw resource ids on Android).
    /// </summary>
    public class Player
    {
        Dictionary<Scale, object> NoteResMap;
        Dictionary<Scale, MediaPlayer> Sounds = new Dictionary<Scale, MediaPlayer>();
        MediaPlayer Applause;

        public Player(Dictionary<Scale, object> noteResMap)
        {
            NoteResMap = noteResMap;
        }

        public void Play(Note note)
        {
            if (Sounds.TryGetValue(note.Value, out var last))
            {
                last.Release();
            }
            var sound = MediaPlayer.Create(Forms.Context, (int)NoteResMap[note.Value]);
            Sounds[note.Value] = sound;
            sound.Start();
        }

        /// <summary>
        /// Stops the note's sound if it is sounding; a null note does nothing.
        /// </summary>
        public void Stop(Note note)
        {
            if (note != null && Sounds.TryGetValue(note.Value, out var sound) && sound.IsPlaying)
            {
                sound.Stop();
            }
        }

        public void PlayApplause()
        {
            Applause?.Release();
            Applause = MediaPlayer.Create(Forms.Context, Droid.Resource.Raw.applause);
            Applause.Start();
        }
    }
}
