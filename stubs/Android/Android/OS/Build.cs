// Stand-in for the Android platform: android.os.Build. The stand-in device reports StandIn.Device.SdkInt.
namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)StandIn.Device.SdkInt;
        }
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19,
        M = 23,
        N = 24,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33,
        UpsideDownCake = 34,
    }
}
