/*
 * Shows office locations as rows and hands the tapped location back to the owning screen. The
 * screen replaces the whole list through UpdateOffices, which redraws every row.
 * OnCreateViewHolder inflates a row and wires its tap once, and OnBindViewHolder fills in the
 * icon, name, address, opening state, time and distance for one position. The two static helpers
 * map an opening state to a colour and a location type code to a list icon, and need no adapter
 * instance.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter.Base;
using SelveTor.Droid.RecycleView.ViewHolder;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// The locations found near the search, nearest first; a tap on one passes it to the screen.
    /// </summary>
    public class ServicesNearYouAdapter : RecyclerViewAdapterBase
    {
        /// <summary>
        /// Icon drawables for the location kinds, static and public, so GetImageResource and other
        /// code read the same values without an adapter.
        /// </summary>
        public static readonly int ResourcePostbox = Resource.Drawable.icon_list_postbox;
        public static readonly int ResourceLockerbank = Resource.Drawable.icon_list_lockerbank;
        public static readonly int ResourceParcelforce = Resource.Drawable.icon_list_parcelforce;
        public static readonly int ResourcePostOffice = Resource.Drawable.icon_list_postoffice;
        public static readonly int ResourceDeliveryOffice = Resource.Drawable.icon_list_deliveryoffice;
        public static readonly int ResourceCollectPlus = Resource.Drawable.icon_list_collectplus;

        private readonly Action<OfficeLocation> onOfficeClick;
        /// <summary>
        /// Starts empty, so ItemCount is 0 before the first UpdateOffices. The caller's list is
        /// kept itself rather than copied.
        /// </summary>
        private List<OfficeLocation> offices = new List<OfficeLocation>();

        public ServicesNearYouAdapter(Activity activity, Action<OfficeLocation> onOfficeClick)
        {
            // activity is a field of the base class; binding passes it to FontHelper for every
            // text.
            this.activity = activity;
            this.onOfficeClick = onOfficeClick;
        }

        public override int ItemCount => offices.Count;

        /// <summary>Green while open, orange when closing soon, red when closed.</summary>
        public static Color GetOpeningColor(ServicesNearYouOpeningType type)
        {
            // Any state other than Open and ClosesSoon falls through to red, including closed.
            return type switch
            {
                ServicesNearYouOpeningType.Open => ColorHelper.GoGreenContrastHex008A00,
                ServicesNearYouOpeningType.ClosesSoon => ColorHelper.OrangeHexF19A3E,
                _ => ColorHelper.RedHexD40918
            };
        }

        /// <summary>The list icon of a location type; none for a type without one.</summary>
        public static int? GetImageResource(string type)
        {
            // Postbox and priority postbox are checked first and share one icon, so they win over
            // the later checks.
            if (ServicesNearYouHelper.IsPostbox(type) || ServicesNearYouHelper.IsPostboxPriority(type))
            {
                return ResourcePostbox;
            }
            // Parcel postboxes come next. The remaining codes are matched exactly and
            // case-sensitively: "PO" gives the post office icon, while "po" or an unknown code
            // gives null.
            return ServicesNearYouHelper.IsParcelPostbox(type) ? ResourceLockerbank : type switch
            {
                "PFWD" => ResourceParcelforce,
                "PO" => ResourcePostOffice,
                "DO" => ResourceDeliveryOffice,
                "CP" => ResourceCollectPlus,
                _ => null
            };
        }

        public void UpdateOffices(List<OfficeLocation> officeLocations)
        {
            // A null list becomes an empty one, so ItemCount and binding never meet null.
            // NotifyDataSetChanged redraws every row, because no difference between the old and
            // new lists is worked out.
            offices = officeLocations ?? new List<OfficeLocation>();
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.recycler_row_services_near_you, parent, false);
            var vh = new ServicesNearYouViewHolder(view);
            // Attached once per created holder, not per bind, so the handler reads the holder's
            // current position at tap time instead of capturing one.
            vh.ll_row.Click += (s, e) =>
            {
                // BindingAdapterPosition is -1 while a row is being removed, and the list may have
                // been replaced by a shorter one, so both bounds are checked.
                if (vh.BindingAdapterPosition >= 0 && vh.BindingAdapterPosition < offices.Count)
                {
                    onOfficeClick?.Invoke(offices[vh.BindingAdapterPosition]);
                }
            };
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // Any other holder type is left untouched.
            if (viewHolder is not ServicesNearYouViewHolder vh)
            {
                return;
            }
            var office = offices[position];
            var icon = GetImageResource(office.Type);
            // Invisible rather than Gone keeps the icon's space, so text lines up in rows with and
            // without an icon.
            vh.iv_icon.Visibility = icon.HasValue ? ViewStates.Visible : ViewStates.Invisible;
            if (icon.HasValue)
            {
                vh.iv_icon.SetImageResource(icon.Value);
            }
            // Computed once and used for the opening text, its colour, the time text and the
            // accessibility description.
            var opening = ServicesNearYouHelper.GetOpeningMessageAndTime(office);
            FontHelper.SetStyle(activity, vh.tv_name, office.OfficeDetails?.Name ?? string.Empty, FontSizeType.Font16, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(activity, vh.tv_address, ServicesNearYouHelper.GetAddress(office, ", "), FontSizeType.Font14, FontFaceType.Regular, ColorHelper.RMGreyHex333333);
            FontHelper.SetStyle(activity, vh.tv_opening, opening.message, FontSizeType.Font14, FontFaceType.Medium, GetOpeningColor(opening.locationType));
            FontHelper.SetStyle(activity, vh.tv_time, opening.time, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            // Without location details the distance is blank instead of formatted.
            FontHelper.SetStyle(activity, vh.tv_distance, office.LocationDetails == null ? string.Empty : ServicesNearYouHelper.GetDistanceFormatted(office.LocationDetails.Distance),
                FontSizeType.Font14, FontFaceType.Regular, ColorHelper.RMGreyHex333333);
            // Builds one spoken description for the whole row. string.Join treats a null name as
            // an empty part, so the text can then start with ", ". It reads tv_distance.Text back,
            // so it must come after the SetStyle call that fills that view.
            vh.ll_row.ContentDescription = string.Join(", ", office.OfficeDetails?.Name, opening.message, opening.time, vh.tv_distance.Text);
        }
    }
}
