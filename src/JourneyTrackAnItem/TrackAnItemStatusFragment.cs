/*
 * Shows a mail piece's status in a bottom sheet. The sheet shows the status category as its title,
 * a fixed explanatory text, an icon picked from the category and a close button. _mailPieces must
 * be assigned before the view is created. OnCreateView builds the content and calls
 * GetDrawableResourceId once iv_status exists. OnViewCreated then expands the sheet, fixes its
 * height to half the screen and turns off dragging.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.BottomSheet;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using System;
using System.Linq;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    public class TrackAnItemStatusFragment : BottomSheetDialogFragment
    {
        private View _rootView;
        public ImageView iv_status;
        /// <summary>
        /// Must be set before the fragment's view is created, because OnCreateView reads its
        /// Summary without checking it for null.
        /// </summary>
        public MailPieces _mailPieces
        {
            get; set;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _rootView = inflater.Inflate(Resource.Layout.track_an_item_fragment_status, container, false);
            TextviewPrimary tv_track_an_item_status_dialog_title = _rootView.FindViewById<TextviewPrimary>(Resource.Id.tv_track_an_item_status_dialog_title);

            // The ?. lets a missing Summary pass a null title instead of throwing.
            FontHelper.SetStyle(inflater.Context, tv_track_an_item_status_dialog_title, _mailPieces.Summary?.StatusCategory, FontSizeType.Large_Twenty_Four, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);

            TextviewPrimary tv_track_an_item_status_dialog_text = _rootView.FindViewById<TextviewPrimary>(Resource.Id.tv_track_an_item_status_dialog_text);
            FontHelper.SetStyle(inflater.Context, tv_track_an_item_status_dialog_text, StringResource.this_graphic_is_intended_, FontSizeType.Regular_Sixteen, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
            iv_status = _rootView.FindViewById<ImageView>(Resource.Id.iv_track_an_item_status_dialog_icon);
            // Must come after iv_status is found, because the method writes the icon straight into
            // it.
            GetDrawableResourceId();

            ButtonNoBackground btn_track_an_item_status_dialog_close = _rootView.FindViewById<ButtonNoBackground>(Resource.Id.btn_track_an_item_status_dialog_close);
            btn_track_an_item_status_dialog_close.Text = StringResource.close;
            FontHelper.SetStyle(inflater.Context, btn_track_an_item_status_dialog_close, StringResource.close, FontSizeType.Regular_Eighteen, FontFaceType.Regular, ColorHelper.RedHexD40918);
            btn_track_an_item_status_dialog_close.ContentDescription = AccessibilityResource.close;
            // The close button is the only exit this fragment adds, since dragging is turned off
            // in OnViewCreated.
            btn_track_an_item_status_dialog_close.Click += (object c, System.EventArgs e) =>
            {
                Dismiss();
            };
            return _rootView;
        }

        /// <summary>
        /// Sets the icon on iv_status instead of returning an id. The category is lowercased and
        /// tested in a fixed order, and the first match wins. "delivered" and "collected" use the
        /// delivered icon. Text containing "ready for", or exactly "redelivery booked", uses the
        /// post office icon. Text containing "got it" uses got_it, exactly "on its way" uses
        /// posting_now, and text containing "expecting it" uses the expecting icon. Anything else
        /// hides the icon. For example, "Ready For Collection" becomes "ready for collection" and
        /// gets the post office icon.
        /// </summary>
        public void GetDrawableResourceId()
        {
            if (_mailPieces != null && _mailPieces.Summary?.StatusCategory != null)
            {
                // The exact-match cases are written in lowercase, so the category must be
                // lowercased first for them to match.
                string StatusCategory = _mailPieces.Summary.StatusCategory.ToLower();

                switch (StatusCategory)
                {
                    case "delivered":
                        iv_status.SetImageResource(Resource.Drawable.permanent_delivered);
                        break;
                    case "collected":
                        iv_status.SetImageResource(Resource.Drawable.permanent_delivered);
                        break;
                    default:
                        // This substring check runs before the later ones, so a category
                        // containing both "ready for" and "got it" gets the post office icon.
                        if (StatusCategory.Contains("ready for", StringComparison.OrdinalIgnoreCase))
                        {
                            iv_status.SetImageResource(Resource.Drawable.permanent_post_office);
                        }
                        else
                        {
                            switch (StatusCategory)
                            {
                                case "redelivery booked":
                                    iv_status.SetImageResource(Resource.Drawable.permanent_post_office);
                                    break;
                                default:
                                    if (StatusCategory.Contains("got it", StringComparison.OrdinalIgnoreCase))
                                    {
                                        iv_status.SetImageResource(Resource.Drawable.got_it);
                                    }
                                    else
                                    {
                                        switch (StatusCategory)
                                        {
                                            case "on its way":
                                                iv_status.SetImageResource(Resource.Drawable.posting_now);
                                                break;
                                            default:
                                                if (StatusCategory.Contains("expecting it", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    iv_status.SetImageResource(Resource.Drawable.expecting_item_icon);
                                                }
                                                else
                                                {
                                                    // An unrecognised category removes the icon instead
                                                    // of showing a default one.
                                                    iv_status.Visibility = Android.Views.ViewStates.Gone;
                                                }
                                                break;
                                        }
                                    }

                                    break;
                            }
                        }
                        break;
                }
            }
            else
            {
                // The icon is also hidden when the item or its status category is missing.
                iv_status.Visibility = Android.Views.ViewStates.Gone;
            }

        }

        /// <summary>
        /// Sizing is done here because the dialog and the inflated view both exist by this point.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Expand the dialog to 50% of the screen height
            if (Dialog is BottomSheetDialog dialog)
            {
                var bottomSheetBehavior = dialog.Behavior;
                bottomSheetBehavior.State = BottomSheetBehavior.StateExpanded;

                // For example, a 2001-pixel-high screen gives 1000.5, which the cast truncates to
                // 1000.
                int viewHeight = (int)(Resources.DisplayMetrics.HeightPixels * .5); // Set height to 50% of the screen

                var layoutParams = view.LayoutParameters;
                // This sets the fragment's own root view to that height, which overrides whatever
                // height the layout declared.
                layoutParams.Height = viewHeight;  // Set the height to 50% of the screen height
                view.LayoutParameters = layoutParams;

                // Without dragging, a swipe can neither collapse nor dismiss the sheet.
                bottomSheetBehavior.Draggable = false;
            }
        }
    }
}
