using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Library.SelveTor.Portable.Models.MyAccount
{
    /// <summary>
    /// A saved delivery preference. Type and Subtype name it (a safe place has the Subtype
    /// "Safeplace", accessibility needs the Type "Accessibility needs"); ID is set once saved.
    /// </summary>
    public class DeliveryPreferenceModel
    {
        public string ID { get; set; }
        public string Type { get; set; }
        public string Subtype { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public string Instruction { get; set; }
        public DateTime? ConsentDate { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Set on rows of the list that cannot be chosen at the user's address.
        /// </summary>
        [JsonIgnore]
        public bool NoDpAvailable { get; set; }
    }

    public class DeliveryPreferenceTopModel
    {
        public List<DeliveryPreferenceModel> DeliveryPreferenceModel { get; set; } = new List<DeliveryPreferenceModel>();
    }

    /// <summary>
    /// The answer to a create, update or delete: the preferences it saved.
    /// </summary>
    public class DeliveryPreferenceResponseModel : DeliveryPreferenceTopModel
    {
    }

    /// <summary>
    /// A kind of preference the user may set and the values it offers.
    /// </summary>
    public class DeliveryPreferencesModel
    {
        public string Type { get; set; }
        public string Subtype { get; set; }
        public List<string> Value { get; set; } = new List<string>();
    }

    /// <summary>
    /// The selections of one preference group (see DeliveryPreferenceType).
    /// </summary>
    public class DeliveryPreferenceQueryModel
    {
        public List<DeliveryPreferencesModel> Response { get; set; }
    }

    public class DeliveryPreferencePostModel
    {
        public string Type { get; set; }
        public string Subtype { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public string Instruction { get; set; }
    }

    public class DeliveryPreferencePutModel : DeliveryPreferencePostModel
    {
        public string ID { get; set; }
    }

    public class DeliveryPreferencePostTopModel
    {
        public List<DeliveryPreferencePostModel> DeliveryPreferenceModel { get; set; }
    }

    public class DeliveryPreferencePutTopModel
    {
        public List<DeliveryPreferencePutModel> DeliveryPreferenceModel { get; set; }
    }
}
