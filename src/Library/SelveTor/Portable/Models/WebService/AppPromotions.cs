using System.Collections.Generic;
using System.Text.Json.Serialization;
using Library.SelveTor.Portable.Enums;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>
    /// The promotion pages of the app config; an advert opens the set its PromotionSetId names.
    /// </summary>
    public class AppPromotions
    {
        public List<Promotion> Promotions { get; set; }
    }

    /// <summary>
    /// One page of a promotion set, with an optional button that opens a link or a journey.
    /// </summary>
    public class Promotion
    {
        public int PromotionId { get; set; }

        public int PromotionSetId { get; set; }

        public int PositionIndex { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        public string ImageUrl { get; set; }

        public PromotionButtonType ButtonTypeId { get; set; }

        public string ButtonText { get; set; }

        /// <summary>
        /// A web link, or two links "app|web" of older promotions.
        /// </summary>
        public string ButtonNavigationUrl { get; set; }

        public JourneyType? ButtonJourneyTypeId { get; set; }

        [JsonIgnore]
        public byte[] ImageBytes { get; set; }
    }
}
