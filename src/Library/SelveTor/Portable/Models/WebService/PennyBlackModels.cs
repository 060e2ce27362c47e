using System.Collections.Generic;
using System.Net;
using System.Text.Json.Serialization;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>
    /// One video of the barcoded stamps' library: what a sender can attach to a stamp.
    /// </summary>
    public class PennyBlackMedia
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string EndpointUrl { get; set; }

        /// <summary>The video a stamp plays when its sender attached none.</summary>
        public bool IsDefault { get; set; }
    }

    public class PennyBlackMediasModel
    {
        public List<PennyBlackMedia> Medias { get; set; } = new();
    }

    /// <summary>
    /// The video of a scanned stamp. A stamp with no video of its own answers "not found"
    /// (httpCode 404) with the default video; EditOption is set for the sender who may change it.
    /// </summary>
    public class PennyBlackMediaSearchModel
    {
        public PennyBlackMediaSearchModel()
        {
        }

        public PennyBlackMediaSearchModel(PennyBlackMedia media)
        {
            Id = media?.Id;
            Title = media?.Title;
            EndpointUrl = media?.EndpointUrl;
        }

        public string Id { get; set; }

        public string Title { get; set; }

        public string EndpointUrl { get; set; }

        public bool EditOption { get; set; }

        [JsonIgnore]
        public HttpStatusCode httpCode { get; set; } = HttpStatusCode.OK;
    }

    /// <summary>
    /// The answer of a stamp check: its information codes and when the check was made.
    /// </summary>
    public class StampValidateResponseApiModel
    {
        public List<StampVerifyInformation> Information { get; set; }

        public string RequestDateTime { get; set; }

        /// <summary>The time of the check; now when the answer has none that reads as a date.</summary>
        [JsonIgnore]
        public System.DateTime RequestDateTimeParsed => System.DateTime.TryParse(RequestDateTime, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out var parsed)
            ? parsed.ToLocalTime()
            : System.DateTime.Now;
    }

    /// <summary>
    /// An information or error code of a stamp check; Result reads it (Unknown when it is none
    /// of the known codes).
    /// </summary>
    public class StampVerifyInformation
    {
        public string Code { get; set; }

        [JsonIgnore]
        public Enums.StampValidateResult Result => System.Enum.TryParse(Code?.Trim(), true, out Enums.StampValidateResult result) && System.Enum.IsDefined(result)
            ? result
            : Enums.StampValidateResult.Unknown;
    }

    /// <summary>
    /// The video of an AR special stamp's embedded digital message.
    /// </summary>
    public class EmbeddedDigitalMessagesResponse
    {
        public EmbeddedDigitalMessageMedia Media { get; set; }
    }

    public class EmbeddedDigitalMessageMedia
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string EndpointUrl { get; set; }
    }

    /// <summary>
    /// The message an AR special stamp's image plays, by the image's name in the app config.
    /// </summary>
    public class ApiARStampVideo
    {
        public string VideoReferenceId { get; set; }
    }
}
