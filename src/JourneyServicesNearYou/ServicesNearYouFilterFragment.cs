/*
 * Shows a bottom-sheet filter panel with three single-choice lists (location type, opening times
 * and collection times) and edits a ServicesNearYouFilterModel as the user taps items. Each
 * adapter calls back into a Select method, which rewrites the model's flags and then calls
 * UpdateDisplayFromModel, so what the lists show and which groups are enabled is always redrawn
 * from the model. The chosen location type decides which of the other two groups can be used, and
 * picking a type clears flags that type cannot use. Apply hands the model to the hosting
 * ServicesNearYouActivity, while Clear swaps in a fresh model. GetFilters must run before the view
 * is built, so that the snapshot that controls Apply reflects the incoming filters.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Content;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.ServicesNearYou;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;

namespace SelveTor.Droid.JourneyServicesNearYou
{
    public class ServicesNearYouFilterFragment : ServicesNearYouFilterBottomSheet
    {
        public const string ServicesNearYouFilterModelConst = "OutLocationsFilterModelConst";

        /// <summary>
        /// Live filter state, changed by the Select methods and by Clear. It starts as a default
        /// model unless GetFilters replaces it before OnCreateView runs.
        /// </summary>
        private ServicesNearYouFilterModel servicesNearYouFilterModel = new ServicesNearYouFilterModel();
        /// <summary>
        /// Copy taken in OnCreateView before any tap. IsValidModel compares the live model against
        /// it to decide whether Apply is enabled.
        /// </summary>
        private ServicesNearYouFilterModel oldServicesNearYouFilterModel;

        /// <summary>
        /// Texts for the location list. The adapter hands the tapped text back, and
        /// SelectLocationTypesFilter compares it with these same StringResource values to choose
        /// the location type.
        /// </summary>
        private IList<string> locationTypes = new List<string>
        {
            StringResource.postbox,
            StringResource.parcel_postbox_or_locker,
            StringResource.postbox_late_collection,
            StringResource.parcelshop,
            StringResource.delivery_office,
            StringResource.parcelforce,
        };

        /// <summary>
        /// Opening-time choices. SelectOpeningTimesFilter maps each one to a single opening-time
        /// flag on the model.
        /// </summary>
        private IList<string> openingTimes = new List<string>
        {
            StringResource.open_now,
            StringResource.before_9_am,
            StringResource.after_6_pm,
            StringResource.saturdays,
            StringResource.sundays
        };

        /// <summary>
        /// Collection-time choices. SelectCollectionTimesFilter maps each one to a single
        /// collection flag on the model.
        /// </summary>
        private IList<string> collectionTimes = new List<string>
        {
            StringResource.collecting_today,
            StringResource.collecting_within_60_minutes,
            StringResource.collecting_today_after_5pm,
            StringResource.collecting_on_saturdays,
        };

        private LinearLayout ll_root;
        private LinearLayout linear_layout_location_types_header, linear_layout_opening_times_header, linear_layout_collection_times_header;

        ImageView image_view_location_up_arrow, image_view_opening_times_up_arrow, image_view_collection_times_up_arrow;
        TextviewPrimary tv_filters_title, tv_location_types, tv_opening_times, tv_collection_times;

        /// <summary>
        /// The flags used by the header toggles are true while their list is collapsed: a tap shows
        /// the list when the flag is true and hides it otherwise. Location types starts false
        /// because SetOnStartFilter opens that list first.
        /// </summary>
        bool isFilterDeliveryOfficeExpand = true, isFilterPostOfficeExpand = true, isFilterOpeningTimesExpand = true, isFilterLocationTypesExpand = false,
            isFilterCollectionTimesSelectedExpand = true;

        ButtonPrimary button_apply;
        ButtonSecondary button_clear;
        RecyclerView rv_location_types, rv_opening_times, rv_collection_times;

        ServicesNearYouSingleFilterAdapter locationTypesAdapter, openingTimesAdapter, collectionTimesAdapter;

        bool alreadyTrackedNearbyParcelPostboxesEvent, alreadyTrackedNearbyPriorityPostboxesEvent;

        /// <summary>
        /// Builds the filter UI, wires the buttons, lists and collapsible headers, then draws the
        /// model into the lists. The adapters and button_apply must be assigned before
        /// UpdateDisplayFromModel runs near the end, because it uses all of them.
        /// </summary>
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.fragment_services_near_you_filter, container, false);

            var button_close = view.FindViewById<ButtonNoBackground>(Resource.Id.button_close);
            FontHelper.SetStyle(view.Context, button_close, StringResource.close, FontSizeType.P2,
                    FontFaceType.Regular, ColorHelper.RedHexD40918);
            button_close.ContentDescription = AccessibilityResource.close;
            // Close dismisses without calling UpdateFilter on the activity.
            button_close.Click += (o, e) =>
            {
                Dismiss();
            };

            // Snapshot of the model as it stands when the view is built, before any user tap.
            // Every later state is measured against it by IsValidModel.
            oldServicesNearYouFilterModel = new ServicesNearYouFilterModel(servicesNearYouFilterModel);

            ll_root = view.FindViewById<LinearLayout>(Resource.Id.ll_root);
            ll_root.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);

            tv_filters_title = view.FindViewById<TextviewPrimary>(Resource.Id.tv_filters_title);
            FontHelper.SetStyle(view.Context, tv_filters_title, StringResource.filters, FontSizeType.H4,
                    FontFaceType.Medium, ColorHelper.BlackHex000000);

            // Each header arrow is sized to 15 dp, converted to pixels for the device density. An
            // up_arrow marks a collapsed list and a down_arrow an expanded one, matching the start
            // state set in SetOnStartFilter.
            image_view_collection_times_up_arrow = view.FindViewById<ImageView>(Resource.Id.image_view_collection_times_up_arrow);
            ImageviewHelper.SetImageResource(image_view_collection_times_up_arrow, Resource.Drawable.up_arrow, ColorHelper.RedHexD40918);
            image_view_collection_times_up_arrow.LayoutParameters.Height = ConvertionHelper.DensityToPixels(view.Context, 15);
            image_view_collection_times_up_arrow.LayoutParameters.Width = ConvertionHelper.DensityToPixels(view.Context, 15);

            image_view_opening_times_up_arrow = view.FindViewById<ImageView>(Resource.Id.image_view_opening_times_up_arrow);
            ImageviewHelper.SetImageResource(image_view_opening_times_up_arrow, Resource.Drawable.up_arrow, ColorHelper.RedHexD40918);
            image_view_opening_times_up_arrow.LayoutParameters.Height = ConvertionHelper.DensityToPixels(view.Context, 15);
            image_view_opening_times_up_arrow.LayoutParameters.Width = ConvertionHelper.DensityToPixels(view.Context, 15);

            image_view_location_up_arrow = view.FindViewById<ImageView>(Resource.Id.image_view_location_up_arrow);
            // The location arrow starts as down_arrow because its list starts expanded.
            ImageviewHelper.SetImageResource(image_view_location_up_arrow, Resource.Drawable.down_arrow, ColorHelper.RedHexD40918);
            image_view_location_up_arrow.LayoutParameters.Height = ConvertionHelper.DensityToPixels(view.Context, 15);
            image_view_location_up_arrow.LayoutParameters.Width = ConvertionHelper.DensityToPixels(view.Context, 15);

            button_clear = view.FindViewById<ButtonSecondary>(Resource.Id.button_clear);
            button_clear.Text = StringResource.clear;
            // Clear replaces the model with a new default instance instead of resetting flags,
            // then redraws. The host activity hears nothing until Apply.
            button_clear.Click += (o, e) =>
            {
                TealiumHelper.TrackEvent(Activity?.Application, TealiumViewType.ServicesNearYouFilters.ClearEvent);
                this.servicesNearYouFilterModel = new ServicesNearYouFilterModel();
                UpdateDisplayFromModel();
            };

            button_apply = view.FindViewById<ButtonPrimary>(Resource.Id.button_apply);
            button_apply.Text = StringResource.apply;
            button_apply.Click += (o, e) =>
            {
                TealiumHelper.TrackEvent(Activity?.Application, TealiumViewType.ServicesNearYouFilters.ApplyEvent);
                // The filters event is built from the live model, so it records the choices being
                // applied.
                TealiumHelper.TrackEvent(Activity?.Application, TealiumViewType.ServicesNearYouFilters.FiltersEvent(this.servicesNearYouFilterModel));
                // Only a ServicesNearYouActivity host receives the model. Under any other host,
                // Apply just tracks the events and closes.
                if (Activity is ServicesNearYouActivity activity)
                    activity.UpdateFilter(this.servicesNearYouFilterModel);
                this.Dismiss();
            };

            tv_location_types = view.FindViewById<TextviewPrimary>(Resource.Id.tv_location_types);
            FontHelper.SetStyle(view.Context, tv_location_types, StringResource.locations_types, FontSizeType.L,
                    FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);

            tv_opening_times = view.FindViewById<TextviewPrimary>(Resource.Id.tv_opening_times);
            FontHelper.SetStyle(view.Context, tv_opening_times, StringResource.opening_times, FontSizeType.L,
                    FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);

            tv_collection_times = view.FindViewById<TextviewPrimary>(Resource.Id.tv_collection_times);
            FontHelper.SetStyle(view.Context, tv_collection_times, StringResource.collection_times, FontSizeType.L,
                    FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);

            rv_location_types = view.FindViewById<RecyclerView>(Resource.Id.rv_delivery_office_filters);
            // Each adapter gets its option list and the Select method it calls with the tapped
            // item's text.
            locationTypesAdapter = new ServicesNearYouSingleFilterAdapter(locationTypes, SelectLocationTypesFilter);
            rv_location_types.SetLayoutManager(new LinearLayoutManager(view.Context));
            rv_location_types.SetAdapter(locationTypesAdapter);

            rv_opening_times = view.FindViewById<RecyclerView>(Resource.Id.rv_opening_times_filters);
            rv_opening_times.SetLayoutManager(new LinearLayoutManager(view.Context));
            openingTimesAdapter = new ServicesNearYouSingleFilterAdapter(openingTimes, SelectOpeningTimesFilter);
            rv_opening_times.SetAdapter(openingTimesAdapter);

            rv_collection_times = view.FindViewById<RecyclerView>(Resource.Id.rv_collection_times_filters);
            collectionTimesAdapter = new ServicesNearYouSingleFilterAdapter(collectionTimes, SelectCollectionTimesFilter);
            rv_collection_times.SetLayoutManager(new LinearLayoutManager(view.Context));
            rv_collection_times.SetAdapter(collectionTimesAdapter);

            linear_layout_opening_times_header = view.FindViewById<LinearLayout>(Resource.Id.linear_layout_opening_times_header);
            linear_layout_collection_times_header = view.FindViewById<LinearLayout>(Resource.Id.linear_layout_collection_times_header);
            linear_layout_location_types_header = view.FindViewById<LinearLayout>(Resource.Id.linear_layout_location_types_header);

            rv_opening_times = view.FindViewById<RecyclerView>(Resource.Id.rv_opening_times_filters);
            // Toggles the opening-times list; the flag is true while the list is collapsed.
            // Example: the first tap sees true, shows the list, sets the flag to false and swaps
            // in down_arrow; the next tap reverses all three.
            linear_layout_opening_times_header.Click += (o, e) =>
            {
                if (isFilterOpeningTimesExpand)
                {
                    rv_opening_times.Visibility = ViewStates.Visible;
                    isFilterOpeningTimesExpand = false;
                    ImageviewHelper.SetImageResource(image_view_opening_times_up_arrow, Resource.Drawable.down_arrow, ColorHelper.RedHexD40918);
                }
                else
                {
                    rv_opening_times.Visibility = ViewStates.Gone;
                    isFilterOpeningTimesExpand = true;
                    ImageviewHelper.SetImageResource(image_view_opening_times_up_arrow, Resource.Drawable.up_arrow, ColorHelper.RedHexD40918);
                }
            };

            rv_collection_times = view.FindViewById<RecyclerView>(Resource.Id.rv_collection_times_filters);
            // The same toggle for collection times, which also starts collapsed with its flag
            // true.
            linear_layout_collection_times_header.Click += (o, e) =>
            {
                if (isFilterCollectionTimesSelectedExpand)
                {
                    rv_collection_times.Visibility = ViewStates.Visible;
                    isFilterCollectionTimesSelectedExpand = false;
                    image_view_collection_times_up_arrow.SetImageResource(Resource.Drawable.down_arrow);
                }
                else
                {
                    rv_collection_times.Visibility = ViewStates.Gone;
                    isFilterCollectionTimesSelectedExpand = true;
                    image_view_collection_times_up_arrow.SetImageResource(Resource.Drawable.up_arrow);
                }
            };

            rv_location_types = view.FindViewById<RecyclerView>(Resource.Id.rv_delivery_office_filters);
            // Location types starts expanded with its flag false, so the first tap hides the list,
            // shows up_arrow and sets the flag to true.
            linear_layout_location_types_header.Click += (o, e) =>
            {
                if (isFilterLocationTypesExpand)
                {
                    rv_location_types.Visibility = ViewStates.Visible;
                    image_view_location_up_arrow.SetImageResource(Resource.Drawable.down_arrow);
                    isFilterLocationTypesExpand = false;
                }
                else
                {
                    rv_location_types.Visibility = ViewStates.Gone;
                    image_view_location_up_arrow.SetImageResource(Resource.Drawable.up_arrow);
                    isFilterLocationTypesExpand = true;
                }
            };

            // The model's state is drawn into the lists first, and then SetOnStartFilter fixes
            // which groups start open.
            UpdateDisplayFromModel();
            SetOnStartFilter();

            TealiumHelper.TrackView(Activity?.Application, TealiumViewType.ServicesNearYouFilters);
            return view;
        }

        /// <summary>
        /// Passes the dialog's dismissal to the base handler and then dismisses the fragment.
        /// </summary>
        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            Dismiss();
        }

        public void ShowFilter()
        {
            new ServicesNearYouFilterFragment();
        }

        /// <summary>
        /// Starting layout: location types open, opening and collection times collapsed. This
        /// matches the initial expand flags and arrow images.
        /// </summary>
        void SetOnStartFilter()
        {
            rv_location_types.Visibility = ViewStates.Visible;
            rv_collection_times.Visibility = ViewStates.Gone;
            rv_opening_times.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Resets every opening-time flag. It is used when the chosen location type takes no
        /// opening times.
        /// </summary>
        void ClearOpeningTimesFilters()
        {
            servicesNearYouFilterModel.isOpenNow = false;
            servicesNearYouFilterModel.isBefore9Am = false;
            servicesNearYouFilterModel.isAfter6pm = false;
            servicesNearYouFilterModel.isSaturdays = false;
            servicesNearYouFilterModel.isSundays = false;
        }

        /// <summary>
        /// Resets every collection flag, Sundays included, for location types that take no
        /// collection times.
        /// </summary>
        void ClearCollectionTimesFilters()
        {
            servicesNearYouFilterModel.isStillCollectingToday = false;
            servicesNearYouFilterModel.isCollectingWithing60Minutes = false;
            servicesNearYouFilterModel.isCollectingTodayAfter5pm = false;
            servicesNearYouFilterModel.isCollectingOnSaturdays = false;
            servicesNearYouFilterModel.isCollectingOnSundays = false;
        }

        /// <summary>
        /// Sets the location type from the tapped text and clears the flags of groups that type
        /// disables, so after a tap the model holds no flag in a disabled group. Example: with the
        /// Saturdays opening time set, tapping Postbox sets Postbox and clears all opening-time
        /// flags and Sunday collection. UpdateDisplayFromModel then disables the opening-times
        /// group.
        /// </summary>
        void SelectLocationTypesFilter(string filter)
        {
            if (filter == StringResource.delivery_office)
            {
                servicesNearYouFilterModel.locationType = ServicesNearYouLocationType.DeliveryOffice;
                ClearCollectionTimesFilters();
            }
            else if (filter == StringResource.parcelshop)
            {
                servicesNearYouFilterModel.locationType = ServicesNearYouLocationType.ParcelShop;
                ClearCollectionTimesFilters();
            }
            else if (filter == StringResource.postbox)
            {
                servicesNearYouFilterModel.locationType = ServicesNearYouLocationType.Postbox;
                ClearOpeningTimesFilters();
                // Postboxes allow every collection time except Sundays, so only the Sunday flag is
                // dropped.
                servicesNearYouFilterModel.isCollectingOnSundays = false;
            }
            else if (filter == StringResource.parcelforce)
            {
                servicesNearYouFilterModel.locationType = ServicesNearYouLocationType.ParcelForce;
                ClearOpeningTimesFilters();
                // Parcelforce uses neither time group, so both groups are cleared.
                ClearCollectionTimesFilters();
            }
            else if (filter == StringResource.parcel_postbox_or_locker)
            {
                if (!alreadyTrackedNearbyParcelPostboxesEvent && servicesNearYouFilterModel.locationType != ServicesNearYouLocationType.ParcelPostboxOrLocker)
                {
                    alreadyTrackedNearbyParcelPostboxesEvent = true;
                }
                servicesNearYouFilterModel.locationType = ServicesNearYouLocationType.ParcelPostboxOrLocker;
                ClearOpeningTimesFilters();
                servicesNearYouFilterModel.isCollectingOnSundays = false;
            }
            else if (filter == StringResource.postbox_late_collection)
            {
                if (!alreadyTrackedNearbyPriorityPostboxesEvent && servicesNearYouFilterModel.locationType != ServicesNearYouLocationType.PriorityPostbox)
                {
                    alreadyTrackedNearbyPriorityPostboxesEvent = true;
                }
                servicesNearYouFilterModel.locationType = ServicesNearYouLocationType.PriorityPostbox;
                ClearOpeningTimesFilters();
            }
            else
            {
                // Any other text falls back to All. UpdateDisplayFromModel shows All with no
                // location highlighted and both time groups enabled.
                servicesNearYouFilterModel.locationType = ServicesNearYouLocationType.All;
            }
            UpdateDisplayFromModel();
        }

        void SelectOpeningTimesFilter(string filter)
        {
            // Opening times are single-choice: all five flags are cleared before the tapped one is
            // set, so a text matching no branch leaves none set.
            servicesNearYouFilterModel.isOpenNow = servicesNearYouFilterModel.isBefore9Am = servicesNearYouFilterModel.isAfter6pm
                = servicesNearYouFilterModel.isSaturdays = servicesNearYouFilterModel.isSundays = false;

            if (filter == StringResource.open_now)
            {
                servicesNearYouFilterModel.isOpenNow = true;
            }
            else if (filter == StringResource.before_9_am)
            {
                servicesNearYouFilterModel.isBefore9Am = true;
            }
            else if (filter == StringResource.after_6_pm)
            {
                servicesNearYouFilterModel.isAfter6pm = true;
            }
            else if (filter == StringResource.saturdays)
            {
                servicesNearYouFilterModel.isSaturdays = true;
            }
            else if (filter == StringResource.sundays)
            {
                servicesNearYouFilterModel.isSundays = true;
            }
            UpdateDisplayFromModel();
        }

        void SelectCollectionTimesFilter(string filter)
        {
            // Collection times are single-choice in the same way: every flag is cleared first, and
            // then only the matching one is set.
            servicesNearYouFilterModel.isStillCollectingToday = servicesNearYouFilterModel.isCollectingWithing60Minutes 
                = servicesNearYouFilterModel.isCollectingTodayAfter5pm = servicesNearYouFilterModel.isCollectingOnSaturdays = servicesNearYouFilterModel.isCollectingOnSundays = false;
            if (filter == StringResource.collecting_today)
            {
                servicesNearYouFilterModel.isStillCollectingToday = true;
            }
            else if (filter == StringResource.collecting_within_60_minutes)
            {
                servicesNearYouFilterModel.isCollectingWithing60Minutes = true;
            }
            else if (filter == StringResource.collecting_today_after_5pm)
            {
                servicesNearYouFilterModel.isCollectingTodayAfter5pm = true;
            }
            else if (filter == StringResource.collecting_on_saturdays)
            {
                servicesNearYouFilterModel.isCollectingOnSaturdays = true;
            }
            else if (filter == StringResource.collecting_on_sundays)
            {
                servicesNearYouFilterModel.isCollectingOnSundays = true;
            }
            UpdateDisplayFromModel();
        }

        /// <summary>
        /// Pushes the model into the three adapters. It sets Apply's enabled state, highlights the
        /// location type, enables or disables the other groups for that type, and reselects their
        /// items from the flags.
        /// </summary>
        void UpdateDisplayFromModel()
        {
            // This is evaluated on every redraw, so each Select path and Clear refresh Apply's
            // state.
            button_apply.Enabled = IsValidModel();

            switch (servicesNearYouFilterModel.locationType)
            {
                // Delivery offices and parcel shops take opening times only.
                case ServicesNearYouLocationType.DeliveryOffice:
                    locationTypesAdapter.SelectedValue = StringResource.delivery_office;
                    openingTimesAdapter.EnableItems(null);
                    collectionTimesAdapter.DisableItems(null);
                    UpdateSelectedOpeningTimes();
                    break;
                case ServicesNearYouLocationType.ParcelShop:
                    locationTypesAdapter.SelectedValue = StringResource.parcelshop;
                    openingTimesAdapter.EnableItems(null);
                    collectionTimesAdapter.DisableItems(null);
                    UpdateSelectedOpeningTimes();
                    break;
                // Postboxes take collection times except Sundays. Every item is enabled first and
                // then the Sunday item is disabled, so the two calls must stay in this order.
                case ServicesNearYouLocationType.Postbox:
                    locationTypesAdapter.SelectedValue = StringResource.postbox;
                    openingTimesAdapter.DisableItems(null);
                    collectionTimesAdapter.EnableItems(null);
                    collectionTimesAdapter.DisableItems(new List<string>
                    {
                        StringResource.collecting_on_sundays,
                    });
                    UpdateSelectedCollectionTimes();
                    break;
                // Parcelforce uses neither group. After a tap its flags are already cleared, so
                // both reselects find no flag set and set SelectedValue to null.
                case ServicesNearYouLocationType.ParcelForce:
                    locationTypesAdapter.SelectedValue = StringResource.parcelforce;
                    openingTimesAdapter.DisableItems(null);
                    collectionTimesAdapter.DisableItems(null);
                    UpdateSelectedOpeningTimes();
                    UpdateSelectedCollectionTimes();
                    break;
                // Parcel postboxes and lockers follow the postbox rules: no opening times, and
                // every collection time except Sundays.
                case ServicesNearYouLocationType.ParcelPostboxOrLocker:
                    locationTypesAdapter.SelectedValue = StringResource.parcel_postbox_or_locker;
                    openingTimesAdapter.DisableItems(null);
                    collectionTimesAdapter.EnableItems(null);
                    collectionTimesAdapter.DisableItems(new List<string>
                    {
                        StringResource.collecting_on_sundays,
                    });
                    UpdateSelectedCollectionTimes();
                    break;
                // Priority postboxes allow every collection time, Sundays included, but no opening
                // times.
                case ServicesNearYouLocationType.PriorityPostbox:
                    locationTypesAdapter.SelectedValue = StringResource.postbox_late_collection;
                    openingTimesAdapter.DisableItems(null);
                    collectionTimesAdapter.EnableItems(null);
                    UpdateSelectedCollectionTimes();
                    break;
                // All, or any other type, highlights no location and leaves both groups enabled.
                default:
                    locationTypesAdapter.SelectedValue = null;
                    openingTimesAdapter.EnableItems(null);
                    collectionTimesAdapter.EnableItems(null);
                    UpdateSelectedOpeningTimes();
                    UpdateSelectedCollectionTimes();
                    break;
            }
        }

        /// <summary>
        /// Maps the opening-time flags to the adapter's selection. Flags are checked in list order
        /// and the first true one wins; if none is set, the selection is null.
        /// </summary>
        void UpdateSelectedOpeningTimes()
        {
            if (servicesNearYouFilterModel.isOpenNow)
            {
                openingTimesAdapter.SelectedValue = StringResource.open_now;
            }
            else if (servicesNearYouFilterModel.isBefore9Am)
            {
                openingTimesAdapter.SelectedValue = StringResource.before_9_am;
            }
            else if (servicesNearYouFilterModel.isAfter6pm)
            {
                openingTimesAdapter.SelectedValue = StringResource.after_6_pm;
            }
            else if (servicesNearYouFilterModel.isSaturdays)
            {
                openingTimesAdapter.SelectedValue = StringResource.saturdays;
            }
            else if (servicesNearYouFilterModel.isSundays)
            {
                openingTimesAdapter.SelectedValue = StringResource.sundays;
            }
            else
            {
                openingTimesAdapter.SelectedValue = null;
            }
        }
        /// <summary>
        /// Maps the collection flags to the adapter's selection in the same first-true-wins order.
        /// If no flag is set, the selection ends as null.
        /// </summary>
        void UpdateSelectedCollectionTimes()
        {
            collectionTimesAdapter.SelectedValue = "";
            if (servicesNearYouFilterModel.isStillCollectingToday)
            {
                collectionTimesAdapter.SelectedValue = StringResource.collecting_today;
            }
            else if (servicesNearYouFilterModel.isCollectingWithing60Minutes)
            {
                collectionTimesAdapter.SelectedValue = StringResource.collecting_within_60_minutes;
            }
            else if (servicesNearYouFilterModel.isCollectingTodayAfter5pm)
            {
                collectionTimesAdapter.SelectedValue = StringResource.collecting_today_after_5pm;
            }
            else if (servicesNearYouFilterModel.isCollectingOnSaturdays)
            {
                collectionTimesAdapter.SelectedValue = StringResource.collecting_on_saturdays;
            }
            else if (servicesNearYouFilterModel.isCollectingOnSundays)
            {
                collectionTimesAdapter.SelectedValue = StringResource.collecting_on_sundays;
            }
            else
            {
                collectionTimesAdapter.SelectedValue = null;
            }
        }

        /// <summary>
        /// Replaces the live model with the caller's. It must be called before the view is created
        /// so that the snapshot and first display use it.
        /// </summary>
        public void GetFilters(ServicesNearYouFilterModel model)
        {
            servicesNearYouFilterModel = model;
        }

        /// <summary>
        /// Apply is enabled when the live model is not Equal to the snapshot, or when HasFilter
        /// reports a filter. Example: a model handed in through GetFilters for which HasFilter is
        /// true keeps Apply enabled even before any tap.
        /// </summary>
        bool IsValidModel()
        {
            return !servicesNearYouFilterModel.Equals(oldServicesNearYouFilterModel) || servicesNearYouFilterModel.HasFilter();
        }
    }
}
