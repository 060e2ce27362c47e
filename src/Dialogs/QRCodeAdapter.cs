/*
 * Supplies the pages of the QR carousel's ViewPager2, pairing the QR code string and the Shipment
 * at the same index. Each QRCodeViewHolder is inflated from qr_code_page_view and bound with the
 * recipient name, the postcode, the decoded QR bitmap and today's date. The dialog reads the
 * public code array to size its page dots.
 */
using System.Runtime.Versioning;
using SelveTor.Droid.HelperUI;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Shared.Helper;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using System;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.SharedResources;

namespace SelveTor.Droid.Dialogs
{
    internal class QRCodeAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Public so QRCodeCarouselDialog can count pages; indexes match those of _shipments.
        /// </summary>
        public readonly string[] _base64EncodedQrCodes;
        private readonly Shipment[] _shipments;
        private readonly ViewPager2 _viewPager;
        private readonly QRCodeCarouselDialog _qRCodeCarouselDialog;

        public QRCodeAdapter(QRCodeCarouselDialog qRCodeCarouselDialog, ViewPager2 viewPager, string[] base64EncodedQrCodes, Shipment[] shipments)
        {
            _viewPager = viewPager;
            _qRCodeCarouselDialog = qRCodeCarouselDialog;
            _base64EncodedQrCodes = base64EncodedQrCodes;
            _shipments = shipments;
        }

        /// <summary>
        /// The page count comes only from the QR code array; a null array gives no pages, and extra
        /// shipments are ignored.
        /// </summary>
        public override int ItemCount => _base64EncodedQrCodes?.Length ?? 0;



        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Passing the parent with attach set to false lets the page's layout parameters
            // resolve against the pager while RecyclerView attaches the page itself.
            return new QRCodeViewHolder(LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.qr_code_page_view, parent, false));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // A page is bound only when its index exists in both arrays; otherwise the holder is
            // left as it was.
            if (holder is QRCodeViewHolder qRCodeViewHolder
                && _shipments != null
                && _base64EncodedQrCodes != null
                && position < _shipments.Length
                && position < _base64EncodedQrCodes.Length)
            {
                Shipment shipment = _shipments[position];
                string qrCode = _base64EncodedQrCodes[position];

                // First and last names are trimmed, joined by a space and trimmed again, so
                // FirstName " X " with a null LastName shows "X".
                FontHelper.SetStyle(_qRCodeCarouselDialog.Activity, qRCodeViewHolder.textview_recipient_name, $"{shipment?.Recipient?.Address?.FirstName?.Trim()} {shipment?.Recipient?.Address?.LastName?.Trim()}".Trim(), FontSizeType.Size18, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
                FontHelper.SetStyle(_qRCodeCarouselDialog.Activity, qRCodeViewHolder.textview_recipient_postcode, shipment?.Recipient?.Address?.Postcode, FontSizeType.Size18, FontFaceType.Medium, ColorHelper.DarkGreyHex6C6C6C);




                var qrBitmap = ConvertionHelper.ConvertImageBase64ToImage(qrCode);
                qRCodeViewHolder.image_view_qr_code.SetImageBitmap(qrBitmap);


                // The printed date is the time of binding, so a page bound again later shows the
                // new date.
                FontHelper.SetStyle(_qRCodeCarouselDialog.Activity, qRCodeViewHolder.textview_date_printed, DateHelper.LongDateWithoutDaySuffix(DateTime.Now), FontSizeType.Size16, FontFaceType.Bold, ColorHelper.RedHexD40918);

            }
        }

        /// <summary>
        /// Only indexes from 0 to ItemCount - 1 move the pager; with 3 codes, position 3 or -1 is
        /// ignored, and a valid move is animated.
        /// </summary>
        private void NavigateTo(int position)
        {
            if (position >= 0 && position <= ItemCount - 1)
                _viewPager.SetCurrentItem(position, true);
        }

    }
}
