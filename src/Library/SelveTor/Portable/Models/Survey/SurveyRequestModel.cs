/*
 * Carries one survey answer: the app version, screen size, platform and page it came from, plus
 * the chosen option id and any free text.
 */
namespace Library.SelveTor.Portable.Models.Survey
{
    /// <summary>
    /// An answer of the booking-abandonment survey.
    /// </summary>
    public class SurveyRequestModel
    {
        public string ApplicationVersion { get; set; }

        public string DeviceScreenSize { get; set; }

        public string PageName { get; set; }

        public string Platform { get; set; }

        public string FreeTextAnswer { get; set; }

        public int SurveyOptionId { get; set; }
    }
}
