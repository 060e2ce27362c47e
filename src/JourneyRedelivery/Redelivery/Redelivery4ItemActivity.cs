/*
 * The item step of a booking: it restores the item types, item count and reference number from the
 * shared RedeliveryModel singleton when the screen is built, and writes them back when the user
 * continues. Each item-type checkbox is paired by position with a key of
 * RedeliveryHelper.ItemTypes. The count comes from a dropdown that cannot be typed into, and the
 * continue handler refuses to move on until at least one type is ticked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyRedelivery.Inflight;

namespace SelveTor.Droid.JourneyRedelivery.Redelivery
{
    /// <summary>
    /// The item step of a booking: what types of item the card is for (at least one), how many
    /// items and, optionally, the reference number on the card.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class Redelivery4ItemActivity : RedeliveryDetailBaseActivity
    {
        /// <summary>
        /// The dropdown offers the counts 1 to 10 as strings.
        /// </summary>
        private const int MaxNumberOfItems = 10;

        /// <summary>
        /// The checkbox at position i is paired with the i-th key of RedeliveryHelper.ItemTypes,
        /// both here and in ButtonNextClick, so ItemTypes must have exactly as many keys as there
        /// are ids, in the matching order.
        /// </summary>
        private static readonly int[] ItemTypeCheckBoxIds =
        {
            Resource.Id.cb_item_letter, Resource.Id.cb_item_large_letter, Resource.Id.cb_item_parcel,
            Resource.Id.cb_item_signed_for, Resource.Id.cb_item_special_delivery
        };

        private CheckBox[] itemTypes;
        private TextviewPrimary tv_item_type_error;
        private MaterialAutoCompleteTextView numberOfItems;
        private MaterialTextInput itemNumber;
        private ButtonPrimary button_next;

        protected override bool DisplayWarningOnNavigateAway => true;

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.Redelivery_ItemDetails;

        protected override void SetContentView()
        {
            SetContentView(Resource.Layout.redelivery_4_item_activity);
            new CustomToolbar(this, StringResource.book_a_redelivery);

            var model = RedeliveryModel.Instance;
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_item_type_title), StringResource.what_type_of_item_is_it, FontSizeType.SECONDARY_HEADING, FontFaceType.REGULAR, ColorHelper.BlackHex2A2A2D);
            var codes = RedeliveryHelper.ItemTypes.Keys.ToArray();
            itemTypes = ItemTypeCheckBoxIds.Select((id, i) =>
            {
                var checkBox = FindViewById<CheckBox>(id);
                checkBox.Text = RedeliveryHelper.ItemTypes[codes[i]];
                // A type chosen earlier in the booking is ticked again when the screen is rebuilt.
                checkBox.Checked = model.ItemTypeNameList.Contains(codes[i]);
                // Any tick change hides the error shown by ButtonNextClick. The field is assigned
                // just below, before any change can fire.
                checkBox.CheckedChange += (s, e) => tv_item_type_error.Visibility = ViewStates.Gone;
                return checkBox;
            }).ToArray();

            tv_item_type_error = FindViewById<TextviewPrimary>(Resource.Id.tv_item_type_error);
            FontHelper.SetStyle(this, tv_item_type_error, StringResource.please_select_the_required_information, FontSizeType.Normal, FontFaceType.Regular, ColorHelper.DarkRedHexD31820);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_number_of_items), StringResource.number_of_items, FontSizeType.Normal, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            var counts = Enumerable.Range(1, MaxNumberOfItems).Select(x => x.ToString()).ToArray();
            numberOfItems = FindViewById<MaterialAutoCompleteTextView>(Resource.Id.ac_number_of_items);
            // No input type and no key listener mean the count cannot be typed, only picked from
            // the dropdown.
            numberOfItems.InputType = 0;
            numberOfItems.KeyListener = null;
            numberOfItems.Adapter = new DropDownListAdapter(this, Resource.Layout.cell_spinner, counts);
            // Passing false sets the text without filtering, so the dropdown still lists every
            // count. A stored value outside 1 to 10, such as an empty one, falls back to "1".
            numberOfItems.SetText(counts.Contains(model.NumberOfItems) ? model.NumberOfItems : counts[0], false);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_item_number), StringResource.reference_number, FontSizeType.Normal, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            itemNumber = new MaterialTextInput(FindViewById<TextInputLayout>(Resource.Id.til_item_number), FindViewById<TextInputEditText>(Resource.Id.tie_item_number));
            // The reference number is limited to 20 characters and entered in capitals.
            itemNumber.SetMaxLength(20);
            itemNumber.SetInputAllCaps();
            itemNumber.Input.Text = model.ItemNumber;

            button_next = FindViewById<ButtonPrimary>(Resource.Id.button_next);
            button_next.Text = StringResource.continue_;
            button_next.Click += ButtonNextClick;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The click handler added in SetContentView is removed again here.
            button_next.Click -= ButtonNextClick;
        }

        private void ButtonNextClick(object sender, EventArgs e)
        {
            KeyboardHelper.DismissKeyboard(this);
            var codes = RedeliveryHelper.ItemTypes.Keys.ToArray();
            // The indices of the ticked checkboxes, in checkbox order.
            var chosen = Enumerable.Range(0, codes.Length).Where(i => itemTypes[i].Checked).ToList();
            if (chosen.Count == 0)
            {
                tv_item_type_error.Visibility = ViewStates.Visible;
                AccView = tv_item_type_error;
                return;
            }
            var model = RedeliveryModel.Instance;
            // Codes and their display names are stored in the same order, so the two lists line up
            // by index.
            model.ItemTypeNameList = chosen.Select(i => codes[i]).ToList();
            model.ItemTypeNameListDisplay = chosen.Select(i => RedeliveryHelper.ItemTypes[codes[i]]).ToList();
            // The count is stored as the chosen dropdown text, not as a number.
            model.NumberOfItems = numberOfItems.Text;
            model.ItemNumber = itemNumber.Value;
            TransitionHelper.StartActivity<Redelivery5WhenActivity>(this, thisViewType, TransitionAnimationType.None);
        }
    }
}
