/*
 * Bottom sheet that shows dog awareness text, a button that opens a dog awareness URL, and a close
 * button that logs an analytics event and dismisses the sheet. OnCreateView styles the views and
 * wires the buttons. OnViewCreated then fixes the sheet in its half-expanded state at half the
 * screen height and turns off dragging. OnDestroyView removes the close handler.
 */
using Android.OS;
using Android.Views;
using Google.Android.Material.BottomSheet;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Enums;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    public class TrackAnItemDogAwarenessFragment : BottomSheetDialogFragment
    {
        private ButtonNoBackground btnClose;
        private RMButtonPrimary btn_primary_link;
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.layout_track_an_item_dog_awareness_fragment, container, false);
            btnClose = view.FindViewById<ButtonNoBackground>(Resource.Id.btn_close);
            FontHelper.SetStyle(view?.Context, btnClose, StringResource.close, FontSizeType.Small,
                FontFaceType.Regular, ColorHelper.RedHexD40918);
            btnClose.ContentDescription = AccessibilityResource.close;
            // This subscription is removed again in OnDestroyView.
            btnClose.Click += OnCloseClicked;

            var tvTitle = view.FindViewById<TextviewPrimary>(Resource.Id.txt_dog_awareness_title);
            FontHelper.SetStyle(view.Context, tvTitle, StringResource.dog_awareness_title, FontSizeType.XLarge,
                FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);

            var tvMessage = view.FindViewById<TextviewPrimary>(Resource.Id.txt_dog_awareness_message);
            FontHelper.SetStyle(view.Context, tvMessage, StringResource.fragment_if_you_have_a_dog_, FontSizeType.XSmall,
                FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            btn_primary_link = view.FindViewById<RMButtonPrimary>(Resource.Id.btn_primary_link);
            btn_primary_link.Text = StringResource.find_out_more;
            btn_primary_link.Click += BtnPrimaryLink;
            return view;
        }
        private void BtnPrimaryLink(object sender, System.EventArgs e)
        {
            LinkHelper.OpenUrl(this.Activity, UrlStringResource.find_out_more_about_dog_awareness);
        }
        
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            if (Dialog is BottomSheetDialog dialog)
            {
                BottomSheetBehavior behavior = dialog.Behavior;

                // Opens half-expanded instead of fully expanded.
                behavior.State = BottomSheetBehavior.StateHalfExpanded;
        
                // The sheet's height is set to half the screen height in pixels, using integer
                // division. For example, a 2400 px screen gives 1200 px, and a 2401 px screen also
                // gives 1200.
                if (view != null && Resources != null && Resources.DisplayMetrics != null)
                {
                    var layoutParams = view.LayoutParameters;
                    var deviceHeight = Resources.DisplayMetrics.HeightPixels;
                    layoutParams.Height = deviceHeight / 2;
                    view.LayoutParameters = layoutParams;
                }
                
                // With dragging off, the user cannot drag the sheet to expand or collapse it.
                behavior.Draggable = false;
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            if (btnClose != null)
            {
                btnClose.Click -= OnCloseClicked;
            }
        }


        private void OnCloseClicked(object sender, System.EventArgs e)
        {
            // RequireActivity throws if the fragment is no longer attached to an activity.
            TealiumHelper.TrackEvent(RequireActivity().Application, TealiumViewType.TrackAnItem_Result.CloseEvent);
            Dismiss();
        }
    }
}
