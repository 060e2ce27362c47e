using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Library.SelveTor.Portable.Enums;

namespace Library.SelveTor.Portable.Models.WebService.AppConfig
{
    /// <summary>
    /// The home carousel's adverts, as the app config sends them.
    /// </summary>
    public class AppAdverts
    {
        /// <summary>
        /// When set, cards show their bundled image (ImageResourceName) instead of a download.
        /// </summary>
        public bool UseLocalImages { get; set; }

        public List<Advert> Adverts { get; set; }
    }

    /// <summary>
    /// One carousel card: it opens a journey of the app, a promotion set or a web link.
    /// </summary>
    public class Advert
    {
        public int Id { get; set; }

        public int Position { get; set; }

        public string Text { get; set; }

        public AdvertType AdvertType { get; set; }

        public JourneyType? JourneyType { get; set; }

        public int? PromotionSetId { get; set; }

        public string Link { get; set; }

        public string ImageUrl { get; set; }

        public string ImageResourceName { get; set; }

        public bool ImageScaleAspectFit { get; set; }

        /// <summary>
        /// False for cards that show a bundled image.
        /// </summary>
        public bool IsOnline { get; set; }

        /// <summary>
        /// "0xff" and six hex digits, like the hosted theme's colours.
        /// </summary>
        public string ForegroundColor { get; set; }

        public string GradientColor { get; set; }

        /// <summary>
        /// Filled by the app once the image is downloaded.
        /// </summary>
        [JsonIgnore]
        public byte[] ImageBytes { get; set; }

        /// <summary>
        /// What a tap does; set by the app.
        /// </summary>
        [JsonIgnore]
        public Action Action { get; set; }
    }
}
