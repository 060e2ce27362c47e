namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// The onboarding pages' view types: layout one, two (delivery preferences) and three
    /// (arranging a collection).
    /// </summary>
    public static class Page
    {
        public const int screen_1 = 1;
        public const int screen_2 = 2;
        public const int screen_3 = 3;
    }
}
