using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.MyAccount;
using Library.SelveTor.Portable.SharedResources;

namespace Library.SelveTor.Portable.Utils
{
    /// <summary>
    /// Rules of the delivery preferences: which kind a preference is, whether it is set, whether
    /// the address can have one, and when it is due for renewal.
    /// </summary>
    public static class DeliveryPreferenceHelper
    {
        /// <summary>
        /// A preference is offered for renewal this many days before it ends.
        /// </summary>
        public const int RenewalWindowDays = 30;

        /// <summary>
        /// One row per preference the user can set, in the order the address screen lists them.
        /// </summary>
        public static DeliveryPreferenceTopModel PreferenceNotSet => new()
        {
            DeliveryPreferenceModel = new List<DeliveryPreferenceModel>
            {
                new() { Subtype = StringResource.safeplace, Value = StringResource.choose_a_safeplace },
                new() { Type = StringResource.accessibility_needs, Value = StringResource.tell_us_about_your_accessibility_needs }
            }
        };

        /// <summary>
        /// The rows when accessibility preferences are switched off in the configuration.
        /// </summary>
        public static DeliveryPreferenceTopModel PreferenceNotSetToggleOff => new()
        {
            DeliveryPreferenceModel = new List<DeliveryPreferenceModel>
            {
                new() { Subtype = StringResource.safeplace, Value = StringResource.choose_a_safeplace }
            }
        };

        public static bool IsSafeplacePreference(DeliveryPreferenceModel model) => model?.Subtype == StringResource.safeplace;

        public static bool IsAccessibilityPreference(DeliveryPreferenceModel model) => model?.Type == StringResource.accessibility_needs;

        /// <summary>
        /// Set means saved on the server, which is when it has an ID.
        /// </summary>
        public static bool IsPreferenceSet(DeliveryPreferenceModel model) => !string.IsNullOrWhiteSpace(model?.ID);

        public static bool IsKnockLouderPreference(string subtype) => string.Equals(subtype, StringResource.knock_louder, StringComparison.OrdinalIgnoreCase);

        public static bool IsWaitLongerPreference(string subtype) => string.Equals(subtype, StringResource.wait_longer, StringComparison.OrdinalIgnoreCase);

        public static bool IsOptOut(string value) => string.Equals(value?.Trim(), StringResource.opt_out, StringComparison.OrdinalIgnoreCase);

        public static bool IsSafeplaceOther(string value) => string.Equals(value?.Trim(), StringResource.other, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// An address without a delivery point (Dps) must be updated before it can have a safe
        /// place; a delivery point with a flag (the reason it is excluded) cannot have one.
        /// </summary>
        public static SafePlaceStatus GetSafeplaceStatus(string dps, string dpsFlag)
        {
            if (string.IsNullOrWhiteSpace(dps))
            {
                return SafePlaceStatus.DpsNotSet;
            }
            return string.IsNullOrWhiteSpace(dpsFlag) ? SafePlaceStatus.Available : SafePlaceStatus.NonAvailable;
        }

        /// <summary>
        /// Add when no safe place is saved, OptOut when the saved one opts out, else Update.
        /// </summary>
        public static SafePlacePageEditMode GetSafePlacePageEditMode(DeliveryPreferenceModel model)
        {
            if (!IsPreferenceSet(model))
            {
                return SafePlacePageEditMode.Add;
            }
            return IsOptOut(model.Value) ? SafePlacePageEditMode.OptOut : SafePlacePageEditMode.Update;
        }

        /// <summary>
        /// True when the description or the instructions mention a bin, which is never a safe place.
        /// </summary>
        public static bool SafePlaceDescriptionHasBins(string description, string instructions) =>
            Regex.IsMatch($"{description} {instructions}", @"\b(wheelie\s*)?bins?\b", RegexOptions.IgnoreCase);

        /// <summary>
        /// Due when the preference ends within the renewal window (or has already ended).
        /// </summary>
        public static bool IsDueForRenewal(DateTime? endDate, DateTime now) => endDate.HasValue && endDate.Value <= now.AddDays(RenewalWindowDays);
    }
}
