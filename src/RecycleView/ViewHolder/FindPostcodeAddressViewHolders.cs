/*
 * Two row holders for the postcode address search list: one for the form at the top and one for
 * each address found. The form holder styles its fixed texts and sets up the postcode field and
 * find button once, when it is created. Here, the find button only runs the hide-keyboard handler;
 * DisplaySearchLimit and the results-text methods are for the code that runs searches. The count
 * of searches left is a static on FindPostcodeAddressActivity, so every holder shares it and it
 * outlives any single holder.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.TextField;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Activities;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// The header of the find-address-by-postcode list: page title, postcode input, find button,
    /// searches left and the "select your address" line over the results.
    /// </summary>
    public class FindPostcodeAddressContentAreaViewHolder : RecyclerView.ViewHolder
    {
        private readonly Activity activity;

        public TextviewPrimary PageTitle { get; }
        public MaterialTextInput PostCode { get; }
        public TextInputEditText et_searchbar { get; }
        public ButtonPrimary btn_find_address { get; }
        public TextviewPrimary tv_limit_message { get; }
        /// <summary>
        /// Private, unlike the other views; it is shown or hidden only through ShowResultsText and
        /// HideResultsText.
        /// </summary>
        private readonly TextviewPrimary tv_results;

        public FindPostcodeAddressContentAreaViewHolder(View itemView, EventHandler hideKeyboardHandler, Activity activity, string pageTitle) : base(itemView)
        {
            this.activity = activity;
            PageTitle = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_find_postcode_page_title);
            FontHelper.SetStyle(activity, PageTitle, pageTitle, FontSizeType.Title, FontFaceType.Bold, ColorHelper.BlackHex000000);
            FontHelper.SetStyle(activity, itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_find_postcode_label), StringResource.postcode, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            et_searchbar = itemView.FindViewById<TextInputEditText>(Resource.Id.tie_find_postcode);
            // Wraps the input layout and its edit text; the settings that follow go through this
            // wrapper or its Input.
            PostCode = new MaterialTextInput(itemView.FindViewById<TextInputLayout>(Resource.Id.til_find_postcode), et_searchbar);
            // Limited to 10 characters by SetMaxLength, with the all-caps input and keyboard
            // settings applied next.
            PostCode.SetMaxLength(10);
            PostCode.SetInputAllCaps();
            PostCode.SetKeyboardAllCaps();
            PostCode.Input.Hint = StringResource.eg_eh1_1aa;
            // Gives the keyboard a search action key. This holder attaches no editor-action
            // handler to it.
            PostCode.Input.ImeOptions = Android.Views.InputMethods.ImeAction.Search;

            btn_find_address = itemView.FindViewById<ButtonPrimary>(Resource.Id.btn_find_postcode_address);
            btn_find_address.Text = StringResource.find_address;
            // Here the button only hides the keyboard; other listeners can be added through the
            // public btn_find_address.
            btn_find_address.Click += (s, e) => hideKeyboardHandler?.Invoke(this, EventArgs.Empty);

            tv_limit_message = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_find_postcode_limit);
            tv_results = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_find_postcode_results);
            FontHelper.SetStyle(activity, tv_results, StringResource.select_your_address, FontSizeType.Medium, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            // Runs with false, so creating the holder shows the current limit without using up a
            // search.
            DisplaySearchLimit(false);
        }

        /// <summary>
        /// Counts a search when asked to, then shows how many are left once few remain, and that
        /// none are left when the limit is reached.
        /// </summary>
        public void DisplaySearchLimit(bool updateSearchCounter)
        {
            // The counter stops at 0 and never goes negative, so a count requested at the limit
            // changes nothing.
            if (updateSearchCounter && FindPostcodeAddressActivity.RemainingSearches > 0)
            {
                FindPostcodeAddressActivity.RemainingSearches--;
            }
            int left = FindPostcodeAddressActivity.RemainingSearches;
            // The warning shows only at or below the threshold. If SearchesLeftForWarning were 3,
            // then 4 left hides it and 3 left shows it.
            tv_limit_message.Visibility = left <= FindPostcodeAddressActivity.SearchesLeftForWarning ? ViewStates.Visible : ViewStates.Gone;
            // The text is set even while hidden, so it is ready once the view shows. A count of 0
            // picks the no-searches message instead of the formatted count.
            FontHelper.SetStyle(activity, tv_limit_message, left == 0 ? StringResource.you_have_no_searches_left_ : string.Format(StringResource.you_have_n_searches_left, left), FontSizeType.Medium, FontFaceType.Regular, ColorHelper.DarkRedHexD31820);
            // At 0 the find button is disabled, so no further search can start from it.
            btn_find_address.Enabled = left > 0;
        }

        public void ShowResultsText() => tv_results.Visibility = ViewStates.Visible;

        /// <summary>
        /// Gone rather than Invisible, so the heading takes no space while there are no results.
        /// </summary>
        public void HideResultsText() => tv_results.Visibility = ViewStates.Gone;
    }

    /// <summary>
    /// A found address: first line, the rest, and an arrow while it can be chosen.
    /// </summary>
    public class FindPostcodeAddressResultsViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout ll_selector_card { get; }
        public TextviewPrimary tv_address_1 { get; }
        public TextviewPrimary tv_address_2 { get; }
        public ImageView iv_arrow { get; }

        /// <summary>
        /// Takes the activity first, the reverse of the content area holder's order.
        /// </summary>
        public FindPostcodeAddressResultsViewHolder(Activity activity, View itemView) : base(itemView)
        {
            ll_selector_card = itemView.FindViewById<LinearLayout>(Resource.Id.ll_find_postcode_result);
            tv_address_1 = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_find_postcode_address_1);
            tv_address_2 = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_find_postcode_address_2);
            iv_arrow = itemView.FindViewById<ImageView>(Resource.Id.iv_find_postcode_arrow);
            // The same for every row, so it is set once at creation rather than on each bind.
            iv_arrow.SetImageResource(Resource.Drawable.chevron_right);
            // Styled with empty text, so the font and colour are in place before the address lines
            // arrive.
            FontHelper.SetStyle(activity, tv_address_1, string.Empty, FontSizeType.Medium, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(activity, tv_address_2, string.Empty, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
        }
    }
}
