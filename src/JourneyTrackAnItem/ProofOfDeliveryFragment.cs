/*
 * Shows a list of proofs of delivery, handed in by the caller, in a bottom sheet through
 * ProofOfDeliveryAdapter. Choosing a proof closes the sheet and then passes that proof to the
 * caller's share action; the close button only dismisses.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.BottomSheet;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    /// <summary>
    /// Sheet listing an item's proofs of delivery (signature, safe-place photo); each can be
    /// shared.
    /// </summary>
    public class ProofOfDeliveryFragment : BottomSheetDialogFragment
    {
        /// <summary>
        /// Holds the caller's list instance itself, not a copy. It is read when the view is
        /// created, so entries the caller added before then are handed to the adapter.
        /// </summary>
        private readonly List<ProofOfDeliveryInfo> proofs;
        /// <summary>
        /// May be null; the invoke in the row handler then does nothing, and a tap only closes the
        /// sheet.
        /// </summary>
        private readonly Action<ProofOfDeliveryInfo> shareAction;

        public ProofOfDeliveryFragment(List<ProofOfDeliveryInfo> proofs, Action<ProofOfDeliveryInfo> shareAction)
        {
            this.proofs = proofs;
            this.shareAction = shareAction;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_proof_of_delivery, container, false);
            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_title), StringResource.proof_of_delivery, FontSizeType.Large_Twenty_Four, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            var list = view.FindViewById<RecyclerView>(Resource.Id.rv_proofs);
            list.SetLayoutManager(new LinearLayoutManager(view.Context));
            // Dismiss runs before the share action, so the sheet is already closing when the share
            // flow the caller starts takes over.
            var adapter = new ProofOfDeliveryAdapter(proof =>
            {
                Dismiss();
                shareAction?.Invoke(proof);
            });
            list.SetAdapter(adapter);
            adapter.Update(proofs);
            var close = view.FindViewById<ButtonNoBackground>(Resource.Id.btn_close);
            close.Text = StringResource.close;
            close.Click += (sender, e) => Dismiss();
            return view;
        }
    }
}
