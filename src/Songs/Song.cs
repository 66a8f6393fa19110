using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MusicalBells.Songs
{
    public class Song
    {
        public List<Note> Notes { get; set; }
        public string Name { get; set; }
        public int CurrentNoteIdx { get; set; }
        public Note CurrentNote => Notes[CurrentNoteIdx];
        public SongList SongId { get; set; }
        /// <summary>
        /// Quarter-note beats per minute.
        /// </summary>
        public int Bpm { get; set; } = 100;
        public string DefaultBackgroundImage { get; set; }
        public string DefaultThumbnailImage { get; set; }
        public string iOSBackgroundImage { get; set; }
        public string iOSThumbnailImage { get; set; }
        public string BackgroundImage => Device.RuntimePlatform == Device.iOS ? iOSBackgroundImage : DefaultBackgroundImage;
        public bool Playing { get; private set; }

        public event EventHandler<Note> NotePlayed;
        public event EventHandler SongEnded;

        CancellationTokenSource StopSource;

        /// <summary>
        /// Moves to the next note. Past the last note it goes back to the first and raises SongEnded.
        /// </summary>
        public void Advance()
        {
            CurrentNoteIdx++;
            if (CurrentNoteIdx >= Notes.Count)
            {
                CurrentNoteIdx = 0;
                SongEnded?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Plays the song from its first note, each note for its beats at Bpm, until the end or Stop.
        /// </summary>
        public async Task Play(Player player)
        {
            Playing = true;
            StopSource = new CancellationTokenSource();
            CurrentNoteIdx = 0;
            try
            {
                do
                {
                    var note = CurrentNote;
                    NotePlayed?.Invoke(this, note);
                    player.Play(note);
                    await Task.Delay((int)(60000.0 / Bpm * note.Duration.ToBeats()), StopSource.Token);
                    Advance();
                } while (CurrentNoteIdx != 0);
            }
            catch (TaskCanceledException)
            {
            }
            finally
            {
                Playing = false;
            }
        }

        public void Stop()
        {
            StopSource?.Cancel();
        }
    }
}
