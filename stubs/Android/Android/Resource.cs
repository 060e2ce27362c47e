// Stand-in for the Android platform: android.R, the framework's resource ids the app names.
namespace Android
{
    public sealed partial class Resource
    {
        public sealed class Animation
        {
            public const int FadeIn = 0x010a0000;
            public const int FadeOut = 0x010a0001;
        }

        public sealed class Attribute
        {
            public const int StatePressed = 0x010100a7;
        }

        public sealed class Id
        {
            public const int Content = 0x01020002;
        }
    }
}
