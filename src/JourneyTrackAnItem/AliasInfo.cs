/*
 * Carries one mail piece id with its edited alias for the previous screen.
 */
namespace SelveTor.Droid.JourneyTrackAnItem
{
    public class AliasInfo
    {
        public string MailPieceId { get; set; }
        public string Alias { get; set; }
    }
}
