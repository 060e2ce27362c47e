/*
 * Shows one page per QR code in a horizontal ViewPager2, with a dot page control and close and
 * share buttons. The argument constructor shows the dialog at once through a fragment transaction
 * that first removes any earlier dialog with the same tag. QRCodePagerCallback keeps
 * pageControl.CurrentPage in step with the pager through UpdatePageControl. The share handler uses
 * that index to find the visible QRCodeViewHolder, draws its ll_share_wrapper into bytes and
 * shares them with the matching shipment's identifier.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomSheet;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;
using Shared.Helper;


namespace SelveTor.Droid.Dialogs
{
    public class QRCodeCarouselDialog : AndroidX.Fragment.App.DialogFragment
    {
        public bool isPrint;
        private readonly string QRDialogTag = "qr_code_carousel_dialog";
        private readonly string[] base64EncodedQrCodes;
        private readonly Shipment[] shipments;
        private PageControl pageControl;
        private AndroidX.ViewPager2.Widget.ViewPager2 viewPager;

        /// <summary>
        /// Used when the fragment framework recreates the dialog; the arrays then stay null and the
        /// adapter reports no pages.
        /// </summary>
        public QRCodeCarouselDialog() { }
        public QRCodeCarouselDialog(bool isPrint, AndroidX.Fragment.App.FragmentManager fm, string[] base64EncodedQrCodes, Shipment[] shipments)
        {
            this.isPrint = isPrint;
            this.base64EncodedQrCodes = base64EncodedQrCodes;
            this.shipments = shipments;

            // With a null manager no transaction exists, and the dialog is never shown.
            AndroidX.Fragment.App.FragmentTransaction fragmentTransaction = fm?.BeginTransaction();
            AndroidX.Fragment.App.Fragment prev = fm?.FindFragmentByTag(QRDialogTag);
            // Removing the earlier dialog in the same transaction keeps only one carousel under
            // this tag.
            if (prev != null && fragmentTransaction != null)
                fragmentTransaction.Remove(prev);

            // On the back stack, pressing back pops this transaction, which removes the dialog.
            fragmentTransaction?.AddToBackStack(null);

            if (fragmentTransaction != null)
                Show(fragmentTransaction, QRDialogTag);
        }


        public Android.Views.View ShareWrapperView { get; set; }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Activity?.Application?.TrackView(TealiumViewType.PurchaseHistoryViewQrCodeDialog);

            // No title bar and a custom bottom-dialog theme; Cancelable lets back or an outside
            // touch dismiss it.
            SetStyle(StyleNoTitle, Resource.Style.CustomBottomViewDialogFragment);
            Cancelable = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.qr_code_carousel_dialogfragment, container, false);

            if (view != null)
            {
                view.SetBackgroundColor(Color.Transparent);
            }

            (view?.FindViewById<ImageView>(Resource.Id.imageview_close)).Click += delegate
            {
                Activity?.Application?.TrackEvent(TealiumViewType.PurchaseHistoryViewQrCodeDialog.CloseEvent);
                Dismiss();
            };

            viewPager = view?.FindViewById<AndroidX.ViewPager2.Widget.ViewPager2>(Resource.Id.viewpager);
            viewPager.Orientation = AndroidX.ViewPager2.Widget.ViewPager2.OrientationHorizontal;
            // The callback is registered before the adapter is set.
            viewPager.RegisterOnPageChangeCallback(new QRCodePagerCallback(this));
            QRCodeAdapter adapter = new QRCodeAdapter(this, viewPager, base64EncodedQrCodes, shipments);

            viewPager.Adapter = adapter;


            pageControl = view.FindViewById<PageControl>(Resource.Id.pagecontrol);
            pageControl.CurrentPage = 0;

            // Dot count follows the QR codes: 3 codes give 3 dots, while 0 or 1 code hides the
            // control below.
            if (adapter?._base64EncodedQrCodes is  not null &&
              adapter._base64EncodedQrCodes.Any())
            {
                pageControl.Pages = adapter._base64EncodedQrCodes.Length;
            }
            else
            {
                pageControl.Pages = 0;
            }

            if (pageControl.Pages <= 1)
            {
                pageControl.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                // Both tints are white; the grey and white dot images are what tell the selected
                // page apart.
                pageControl.PageIndicatorTintColor = ColorHelper.WhiteHexFFFFFF;
                pageControl.CurrentPageIndicatorTintColor = ColorHelper.WhiteHexFFFFFF;
                pageControl.normal_dot = Resource.Mipmap.dot_small_gray;
                pageControl.selected_dot = Resource.Mipmap.dot_small_white;
            }

            view.FindViewById<ImageView>(Resource.Id.imageview_share).Click += delegate
            {
                Activity?.Application?.TrackEvent(TealiumViewType.PurchaseHistoryViewQrCodeDialog.ShareEvent);
                // The page on screen is captured; the pager also binds pages beside it.
                ShareWrapperView = ((viewPager.GetChildAt(0) as AndroidX.RecyclerView.Widget.RecyclerView)?.FindViewHolderForAdapterPosition(pageControl.CurrentPage) as QRCodeViewHolder)?.ll_share_wrapper;

                // Lifted comparisons with a null array are false, so null arrays pass this check
                // and are caught by the null test below; with 2 shipments and 3 codes, page 2
                // fails here and shows the error.
                if (pageControl.CurrentPage >= shipments?.Length
                  || pageControl.CurrentPage >= base64EncodedQrCodes?.Length
                  || ShareWrapperView == null)
                {
                    TooltipDialog.ShowOkDialog(Activity, null, Library.SelveTor.Portable.SharedResources.StringResource.sorry_there_was_a_problem_, null);
                    Dismiss();
                    return;
                }

                Shipment shipment = shipments?[pageControl.CurrentPage];
                string qrCode = base64EncodedQrCodes?[pageControl.CurrentPage];

                if (shipment == null || qrCode == null)
                {
                    TooltipDialog.ShowOkDialog(Activity, null, Library.SelveTor.Portable.SharedResources.StringResource.sorry_there_was_a_problem_, null);
                    Dismiss();
                    return;
                }

                // The visible page's wrapper is drawn to a bitmap, converted to bytes and shared
                // under that shipment's identifier.
                Library.SelveTor.Portable.Utils.TrackingResultsPoDHelper.ShareContent(ShareWrapperView.CreateBitmapFromView().ConvertBitmapToByteArray(), shipment.ShipmentIdentifier);

            };

            return view;
        }

        /// <summary>
        /// Called by QRCodePagerCallback; before OnCreateView sets pageControl it does nothing.
        /// </summary>
        public void UpdatePageControl(int index)
        {
            if (pageControl != null)
            {
                pageControl.CurrentPage = index;
            }
        }

    }
}
