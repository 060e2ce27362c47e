using System.Collections.Generic;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>Documents sent under one passport application number (PAN).</summary>
    public class TrackingHmpoApiModel
    {
        public string PanNumber { get; set; }
        public List<TrackingHmpoDetailsModel> Documents { get; set; } = new List<TrackingHmpoDetailsModel>();
    }

    public class TrackingHmpoDetailsModel
    {
        public string TrackingId { get; set; }
        public string DocumentType { get; set; }
        public string StatusDescription { get; set; }
        public string LastEventDateTime { get; set; }
    }

    /// <summary>Answer of the PAN check; a PAN that is not known fails with E1671.</summary>
    public class TrackingHmpoErrorModel
    {
        public string PanNumber { get; set; }
    }
}
