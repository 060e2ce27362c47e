using Android.Graphics;

namespace Library.SelveTor.Shared.Models
{
    /// <summary>
    /// A page of an onboarding or guide carousel.
    /// </summary>
    public class OnboardingModel
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string Message2 { get; set; }

        /// <summary>
        /// The part of Message shown in bold.
        /// </summary>
        public string BoldMessage { get; set; }

        public int Image { get; set; }

        public int ImageLarge { get; set; }

        public Color TextColor { get; set; }

        public Color BackgroundColor { get; set; }
    }
}
