using System.Collections.Generic;

namespace Library.SelveTor.Portable.Models.Azure
{
    /// <summary>
    /// The device's push registration: its installation id, the messaging token and the tags (the
    /// user's guid) pushes are addressed by.
    /// </summary>
    public class DeviceRegistrationModel
    {
        public string InstallationId { get; set; }

        public string Platform { get; set; }

        public string PushChannel { get; set; }

        public List<string> Tags { get; set; }
    }
}
