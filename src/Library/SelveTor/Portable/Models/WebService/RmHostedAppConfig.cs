/*
 * Holds the hosted app config as plain data: one home screen theme with an active flag, a start
 * and end time, a top image, a greeting and an accent colour, plus ticker messages, overlay images
 * and a competition, each with its own active flag and time window. Nothing here compares those
 * flags or windows with the clock.
 */
using System;
using System.Collections.Generic;
using Library.SelveTor.Portable.Enums;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>
    /// The hosted app config: a seasonal theme of the home screen.
    /// </summary>
    public class RmHostedAppConfig
    {
        public RmHostedAppConfigTheme Theme { get; set; }
    }

    public class RmHostedAppConfigTheme
    {
        public bool IsActive { get; set; }

        /// <summary>
        /// A DateTime that is not nullable, so when the config leaves it out it stays
        /// default(DateTime), which is DateTime.MinValue.
        /// </summary>
        public DateTime StartDateTime { get; set; }

        /// <summary>
        /// A missing end likewise stays DateTime.MinValue, which falls before any real start.
        /// </summary>
        public DateTime EndDateTime { get; set; }

        public string HomepageTopImageUrl { get; set; }

        public string HomepageGreeting { get; set; }

        /// <summary>
        /// "0xff" followed by six hex digits, e.g. "0xffD40918".
        /// </summary>
        public string HomepageAccentColour { get; set; }

        public List<RmHostedAppConfigHomepageTickerMessage> HomepageTickerMessages { get; set; }

        public List<RmHostedAppConfigOverlayImage> OverlayImages { get; set; }

        public RmAppHostedAppConfigCompetition Competition { get; set; }
    }

    public class RmHostedAppConfigHomepageTickerMessage
    {
        public bool IsActive { get; set; }

        public string Text { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime EndDateTime { get; set; }
    }

    /// <summary>
    /// An image laid over a page, placed from one corner by percentage offsets.
    /// </summary>
    public class RmHostedAppConfigOverlayImage
    {
        public InformationMessagePageIds PageId { get; set; }

        public bool IsStatic { get; set; }

        public bool IsActive { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime EndDateTime { get; set; }

        public string ImagePlaceholderId { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Set to 1 rather than the float default of 0, so a config that leaves it out gives a
        /// factor of 1, not 0.
        /// </summary>
        public float ScaleFactor { get; set; } = 1;

        public RmHostedAppConfigOverlayImageOriginPoint OriginPoint { get; set; }

        /// <summary>
        /// The class keeps only Android offsets. A missing offset stays 0, which leaves the image
        /// on its origin corner along that axis.
        /// </summary>
        public float XOffsetAndroid { get; set; }

        public float YOffsetAndroid { get; set; }
    }

    public class RmAppHostedAppConfigCompetition
    {
        public bool IsActive { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime EndDateTime { get; set; }

        public string Title { get; set; }
    }
}
