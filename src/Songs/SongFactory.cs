/*
 * Builds the app's catalogue of playable songs from the SongList enum. CreateSongList walks every
 * enum value except Invalid and passes each to Create, which maps the id to a new Song with a
 * display name, image names, a tempo and one of the static note lists below. Those note lists are
 * shared static state: every Song built for the same id points at the same List<Note> instance, so
 * a change to a Song's Notes shows up in every other copy and in later calls. Adding an enum value
 * needs a matching case in Create, or CreateSongList will throw.
 */
using System;
using System.Collections.Generic;
namespace MusicalBells.Songs
{
	public class SongFactory
	{
		/// <summary>
		/// Returns a new list with one freshly built Song per SongList value other than Invalid.
		/// Songs come out in the order Enum.GetValues yields them, which is sorted by the enum's
		/// underlying numeric value rather than by declaration order. Because Create throws on any
		/// value it has no case for, a single unhandled enum member makes this whole call fail
		/// instead of returning a shorter list.
		/// </summary>
		public static List<Song> CreateSongList()
		{
			var songList = new List<Song>();

			// GetValues returns a fresh array each call, so enumerating it here is unaffected by
			// anything done to songList.
			foreach (SongList songValue in Enum.GetValues(typeof(SongList)))
			{
				// Invalid is skipped before calling Create, because Create would throw for it
				// through its default branch.
				if (songValue == SongList.Invalid)
				{
					continue;
				}

				songList.Add(Create(songValue));
			}
			return songList;
		}

		/// <summary>
		/// Maps one song id to a newly allocated Song. The Song object is new on every call, but
		/// its Notes property receives a reference to one of the static lists below, not a copy.
		/// CurrentNoteIdx is set to 0 in every case, and SongId echoes the argument back. Any value
		/// without a case, including Invalid or an integer cast to SongList that names no member,
		/// throws.
		/// </summary>
		public static Song Create(SongList name)
		{
			switch (name)
			{
				// The Default image names carry a .png extension and the iOS names do not. The two
				// sets are kept as separate properties, so renaming an asset means changing both
				// forms.
				case SongList.TwinkleTwinkle:
					return new Song
					{
						Notes = SongFactory.TwinkleTwinkle,
						Name = "Twinkle Twinkle Little Star",
						CurrentNoteIdx = 0,
						DefaultBackgroundImage = "twinkle_twinkle_background.png",
						DefaultThumbnailImage = "twinkle_twinkle_thumbnail.png",
						iOSBackgroundImage = "TwinkleBackground",
						iOSThumbnailImage = "TwinkleThumbnail",
						SongId = name,
					    Bpm = 100
					};

				// No Bpm is assigned here, unlike the other five cases, so this Song keeps
				// whatever default the Song type gives that property.
				case SongList.MaryHadALittleLamb:
					return new Song
					{
						Notes = SongFactory.MaryHadALittleLamb,
						Name = "Mary Had A Little Lamb",
						CurrentNoteIdx = 0,
						DefaultBackgroundImage = "mary_background.png",
						DefaultThumbnailImage = "mary_thumbnail.png",
						iOSBackgroundImage = "MaryBackground",
						iOSThumbnailImage = "MaryThumbnail",
						 SongId = name,
					};

				// The tempo here is 120, the highest of the values set in this method. Lavender's
				// Blue is the lowest at 92.
				case SongList.HickoryDickory:
					return new Song
					{
						Notes = SongFactory.HickoryDickory,
						Name = "Hickory Dickory Dock",
						CurrentNoteIdx = 0,
						DefaultBackgroundImage = "hickory_background.png",
						DefaultThumbnailImage = "hickory_thumbnail.png",
						iOSBackgroundImage = "HickoryBackground",
						iOSThumbnailImage = "HickoryThumbnail",
						 SongId = name,
						Bpm = 120
					};

				case SongList.LavenderBlue:
					return new Song
					{
						Notes = SongFactory.LavenderBlue,
						Name = "Lavender's Blue",
						CurrentNoteIdx = 0,
						DefaultBackgroundImage = "lavender_background.png",
						DefaultThumbnailImage = "lavender_thumbnail.png",
						iOSBackgroundImage = "LavenderBackground",
						iOSThumbnailImage = "LavenderThumbnail",
						 SongId = name,
						Bpm = 92
					};

				case SongList.BillyBoy:
					return new Song
					{
						Notes = SongFactory.BillyBoy,
						Name = "Billy Boy",
						CurrentNoteIdx = 0,
						DefaultBackgroundImage = "billyboy_background.png",
						DefaultThumbnailImage = "billyboy_thumbnail.png",
						iOSBackgroundImage = "BillyboyBackground",
						iOSThumbnailImage = "BillyboyThumbnail",
						 SongId = name,
						Bpm = 100
					};

				case SongList.PopGoesTheWeasel:
					return new Song
					{
						Notes = SongFactory.PopGoesTheWeasel,
						Name = "Pop Goes The Weasel",
						CurrentNoteIdx = 0,
						DefaultBackgroundImage = "weasel_background.png",
						DefaultThumbnailImage = "weasel_thumbnail.png",
						iOSBackgroundImage = "WeaselBackground",
						iOSThumbnailImage = "WeaselThumbnail",
						 SongId = name,
						Bpm = 100
					};

				// This branch is reached by Invalid, by any SongList member added without a case,
				// and by undefined numeric values. The message interpolates the enum value, which
				// is its member name or, for an undefined value, its number.
				default:
					throw new Exception($"Unknown song: {name}");
			}
		}

		/// <summary>
		/// These are 28 notes, using only E5, F5, G5, D5, C5 and A6. The list is public, static and
		/// not readonly, so it can be reassigned or mutated from outside. Either change affects
		/// every Song already holding this reference.
		/// </summary>
		public static List<Note> HickoryDickory = new List<Note>() {
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.F5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.F5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.DottedHalf},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Half},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.F5, Duration = Duration.Half},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.DottedHalf},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Half},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Half},
			new Note() { Value = Scale.F5, Duration = Duration.Quarter},
			new Note() { Value = Scale.F5, Duration = Duration.Half},
			new Note() { Value = Scale.F5, Duration = Duration.Quarter},
			new Note() { Value = Scale.A6, Duration = Duration.DottedHalf},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.A6, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.F5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.C5, Duration = Duration.DottedHalf},
		};

		/// <summary>
		/// These are 24 notes. Entries 13 to 20 repeat entries 1 to 8, which are C5, G5, G5, G5 and
		/// then four Eighths F5 E5 D5 C5. Editing one phrase does not update the other.
		/// </summary>
		public static List<Note> LavenderBlue = new List<Note>() {
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.F5, Duration = Duration.Eighth},
			new Note() { Value = Scale.E5, Duration = Duration.Eighth},
			new Note() { Value = Scale.D5, Duration = Duration.Eighth},
			new Note() { Value = Scale.C5, Duration = Duration.Eighth},
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
			new Note() { Value = Scale.A6, Duration = Duration.Quarter},
			new Note() { Value = Scale.A6, Duration = Duration.Quarter},
			new Note() { Value = Scale.A6, Duration = Duration.DottedHalf},
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.F5, Duration = Duration.Eighth},
			new Note() { Value = Scale.E5, Duration = Duration.Eighth},
			new Note() { Value = Scale.D5, Duration = Duration.Eighth},
			new Note() { Value = Scale.C5, Duration = Duration.Eighth},
			new Note() { Value = Scale.F5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.C5, Duration = Duration.DottedHalf}
		};

		/// <summary>
		/// Billy Boy has 47 notes, the longest list here, and is built mostly from Eighth and
		/// Quarter values. Entries 13 to 18 repeat entries 1 to 6 (E5 F5 Eighths, G5 Quarter, G5 G5
		/// Eighths, C5 Quarter), and entries 7 to 9 repeat the opening E5 F5 G5.
		/// </summary>
		public static List<Note> BillyBoy = new List<Note>() {
			new Note() { Value = Scale.E5, Duration = Duration.Eighth},
			new Note() { Value = Scale.F5, Duration = Duration.Eighth},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Eighth},
			new Note() { Value = Scale.G5, Duration = Duration.Eighth},
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Eighth},
			new Note() { Value = Scale.F5, Duration = Duration.Eighth},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Eighth},
			new Note() { Value = Scale.A6, Duration = Duration.Eighth},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Eighth},
			new Note() { Value = Scale.F5, Duration = Duration.Eighth},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Eighth},
			new Note() { Value = Scale.G5, Duration = Duration.Eighth},
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
			new Note() { Value = Scale.F5, Duration = Duration.Eighth},
			new Note() { Value = Scale.E5, Duration = Duration.Eighth},
			new Note() { Value = Scale.E5, Duration = Duration.Eighth},
			new Note() { Value = Scale.D5, Duration = Duration.DottedQuarter},
			new Note() { Value = Scale.D5, Duration = Duration.Eighth},
			new Note() { Value = Scale.E5, Duration = Duration.Eighth},
			new Note() { Value = Scale.F5, Duration = Duration.Eighth},
			new Note() { Value = Scale.F5, Duration = Duration.Eighth},
			new Note() { Value = Scale.F5, Duration = Duration.Eighth},
			new Note() { Value = Scale.F5, Duration = Duration.Eighth},
			new Note() { Value = Scale.F5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Eighth},
			new Note() { Value = Scale.F5, Duration = Duration.Eighth},
			new Note() { Value = Scale.E5, Duration = Duration.Eighth},
			new Note() { Value = Scale.D5, Duration = Duration.Eighth},
			new Note() { Value = Scale.E5, Duration = Duration.Eighth},
			new Note() { Value = Scale.F5, Duration = Duration.Eighth},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.C5, Duration = Duration.Eighth},
			new Note() { Value = Scale.A6, Duration = Duration.Eighth},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Eighth},
			new Note() { Value = Scale.E5, Duration = Duration.Eighth},
			new Note() { Value = Scale.F5, Duration = Duration.Eighth},
			new Note() { Value = Scale.D5, Duration = Duration.Eighth},
			new Note() { Value = Scale.C5, Duration = Duration.Eighth},
			new Note() { Value = Scale.C5, Duration = Duration.Eighth},
			new Note() { Value = Scale.D5, Duration = Duration.Eighth},
			new Note() { Value = Scale.C5, Duration = Duration.Half},
		};

		/// <summary>
		/// Pop Goes The Weasel has 29 notes, mixing DottedQuarter, Quarter and Eighth values. Its
		/// only A6 is the DottedQuarter at entry 25.
		/// </summary>
		public static List<Note> PopGoesTheWeasel =
		new List<Note>() {
			new Note() { Value = Scale.C5, Duration = Duration.DottedQuarter},
			new Note() { Value = Scale.C5, Duration = Duration.Eighth},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Eighth},
			new Note() { Value = Scale.E5, Duration = Duration.Eighth},
			new Note() { Value = Scale.G5, Duration = Duration.Eighth},
			new Note() { Value = Scale.E5, Duration = Duration.Eighth},
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
			new Note() { Value = Scale.C5, Duration = Duration.Eighth},
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
			new Note() { Value = Scale.C5, Duration = Duration.Eighth},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Eighth},
			new Note() { Value = Scale.E5, Duration = Duration.DottedQuarter},
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
			new Note() { Value = Scale.C5, Duration = Duration.Eighth},
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
			new Note() { Value = Scale.C5, Duration = Duration.Eighth},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Eighth},
			new Note() { Value = Scale.E5, Duration = Duration.Eighth},
			new Note() { Value = Scale.G5, Duration = Duration.Eighth},
			new Note() { Value = Scale.E5, Duration = Duration.Eighth},
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
			new Note() { Value = Scale.A6, Duration = Duration.DottedQuarter},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.F5, Duration = Duration.Eighth},
			new Note() { Value = Scale.E5, Duration = Duration.DottedQuarter},
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
		};

		/// <summary>
		/// There are 42 notes, in three groups of 14. Entries 15 to 21 equal entries 22 to 28.
		/// Entries 29 to 42 repeat entries 1 to 14 except the last C5, which is Whole instead of
		/// Half, so the last note sounds longer than the matching one in the opening phrase.
		/// </summary>
		public static List<Note> TwinkleTwinkle =
		new List<Note>() {
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.A6, Duration = Duration.Quarter},
			new Note() { Value = Scale.A6, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Half},
			new Note() { Value = Scale.F5, Duration = Duration.Quarter},
			new Note() { Value = Scale.F5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.C5, Duration = Duration.Half},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.F5, Duration = Duration.Quarter},
			new Note() { Value = Scale.F5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Half},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.F5, Duration = Duration.Quarter},
			new Note() { Value = Scale.F5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Half},
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.A6, Duration = Duration.Quarter},
			new Note() { Value = Scale.A6, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Half},
			new Note() { Value = Scale.F5, Duration = Duration.Quarter},
			new Note() { Value = Scale.F5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.C5, Duration = Duration.Whole}
		};

		/// <summary>
		/// Mary Had A Little Lamb has 26 notes, using only C5, D5, E5 and G5. Entries 14 to 19
		/// repeat the opening six (E5 DottedQuarter, D5 Eighth, C5, D5, E5, E5). After that the two
		/// phrases differ: the first has an E5 Half at entry 7, and the second has Quarters at the
		/// same point.
		/// </summary>
		public static List<Note> MaryHadALittleLamb =
		new List<Note>() {
			new Note() { Value = Scale.E5, Duration = Duration.DottedQuarter},
			new Note() { Value = Scale.D5, Duration = Duration.Eighth},
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Half},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Half},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Quarter},
			new Note() { Value = Scale.G5, Duration = Duration.Half},
			new Note() { Value = Scale.E5, Duration = Duration.DottedQuarter},
			new Note() { Value = Scale.D5, Duration = Duration.Eighth},
			new Note() { Value = Scale.C5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.E5, Duration = Duration.Quarter},
			new Note() { Value = Scale.D5, Duration = Duration.Quarter},
			new Note() { Value = Scale.C5, Duration = Duration.Half}
		};



	}
}
