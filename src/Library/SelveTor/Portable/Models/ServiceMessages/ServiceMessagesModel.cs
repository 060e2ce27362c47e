using System;
using System.Collections.Generic;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;

namespace Library.SelveTor.Portable.Models.ServiceMessages
{
    /// <summary>
    /// The answer of the service messages request.
    /// </summary>
    public class ServiceMessagesModel
    {
        public List<ServiceMessage> ServiceMessages { get; set; }

        public AppReviewInfo AppReview { get; set; }
    }

    /// <summary>
    /// A message about the service, shown on the pages it names and kept in the message centre.
    /// </summary>
    public class ServiceMessage
    {
        public int ServiceMessageId { get; set; }

        public string Title { get; set; }

        public string ShortBody { get; set; }

        public DateTime StartTime { get; set; }

        public string MoreInformationUrl { get; set; }

        public bool MessageUnread { get; set; }

        /// <summary>
        /// The pages whose message slot shows it.
        /// </summary>
        public List<InformationMessagePageIds> PageIds { get; set; } = new();

        /// <summary>
        /// False for messages meant only for logged-in users.
        /// </summary>
        public bool ShowToGuests { get; set; } = true;

        public List<ServiceMessageButtonConfig> Buttons { get; set; } = new();
    }

    public class ServiceMessageButtonConfig
    {
        public ServiceMessageRenderType RenderTypeId { get; set; }

        public string Text { get; set; }

        public string Url { get; set; }
    }
}
