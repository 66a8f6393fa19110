// Resource ids as aapt gives them for the resources under Resources/ (field names keep the file
// names' case, as the Android build writes them).
namespace MusicalBells.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int icon = 0x7f020000;
        }

        public partial class Raw
        {
            public const int A6 = 0x7f030000;
            public const int applause = 0x7f030001;
            public const int B6 = 0x7f030002;
            public const int C5 = 0x7f030003;
            public const int D5 = 0x7f030004;
            public const int E5 = 0x7f030005;
            public const int F5 = 0x7f030006;
            public const int G5 = 0x7f030007;
        }

        public partial class Style
        {
            public const int splashscreen = 0x7f040000;
        }
    }
}
